using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Runtime.Remoting;

using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Nodes
{
    public partial class Node : IComparable<Node>, ICloneable
    {
        #region Enumerators
        /// <summary>
        /// Enumerates nodes above the current node, in UP order.
        /// </summary>
        IEnumerable<Node> EnumerateParents
        {
            get
            {
                // Nothing is yielded while the node is not attached, regardless of Parent.
                if (IsAttached)
                {
                    Node node = Parent;
                    while (node != null)
                    {
                        // Yields the nearest parent first, then climbs until Parent is null.
                        yield return node;
                        node = node.Parent;
                    }
                }
                yield break;
            }
        }
        #endregion
    }
    [Serializable]
    public class RootNode : Node
    {
        /// <summary>
        /// The treeview is not serialized, so after deserialization Treeview returns null.
        /// </summary>
        [NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FlexibleTreeView treeview;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool alwaysExpanded;

        /// <summary>
        /// Receives every change of the nodes attached below this root (set by the owning treeview).
        /// </summary>
        [NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ItemCallback evOnNodeUpdate;

        /// <summary>
        /// Creates the root node of the given treeview.
        /// </summary>
        public RootNode(FlexibleTreeView treeview) : base(NodeInitFlags.Expanded)
        {
            this.treeview = treeview;
            IsTreeRoot = true;
        }

        /// <summary>
        /// Gets the <see cref="FlexibleTreeView"/> which owns this root node.
        /// </summary>
        public override FlexibleTreeView Treeview
        {
            get { return treeview; }
        }

        /// <summary>
        /// Gets whether all nodes of the treeview are kept expanded.
        /// </summary>
        internal bool IsAlwaysExpanded()
        {
            return alwaysExpanded;
        }

        /// <summary>
        /// Returns the same value as IsAlwaysExpanded.
        /// </summary>
        internal bool GetOption()
        {
            return IsAlwaysExpanded();
        }

        /// <summary>
        /// Sets whether all nodes of the treeview are kept expanded; setting it expands all nodes.
        /// </summary>
        internal void SetOption(bool value)
        {
            alwaysExpanded = value;
            // Clearing the flag collapses nothing; only setting it expands existing children.
            if (value && HasChildren)
            {
                // The update bracket is skipped when no treeview is attached.
                if (treeview != null) treeview.BeginUpdate();
                ExpandChildren(false);
                if (treeview != null) treeview.EndUpdate();
            }
        }

        /// <summary>
        /// Gets the first node (at any level) of the given type whose Id equals the given id.
        /// </summary>
        public T FindChildNodeById<T, TId>(TId id) where T : Node, IIndexable<TId>
        {
            // object.Equals handles null ids and boxed value types. The first match in depth-first
            // order is returned.
            foreach (T node in FindNodes<T>(this, n => object.Equals(n.Id, id), false))
            {
                return node;
            }
            return null;
        }

        #region "Enumerator"
        // Enumerates the nodes from the first to the last visible node of the tree view.
        IEnumerable<Node> VisibleNodes
        {
            get
            {
                if (HasChildren)
                {
                    Node node = Treeview.FirstVisibleNode,
                        end = Treeview.LastVisibleNode;
                    // The end node is yielded after the loop, so the range includes both first and
                    // last visible nodes.
                    for (; node != end; node = node.NextExpandedNode) yield return node;
                    yield return node;
                }
                yield break;
            }
        }

        #endregion       
    }
}
