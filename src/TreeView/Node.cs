using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;

using QuataVik.FlexibleTreeView.Rendering;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Nodes
{
    [Serializable]
    public partial class Node : IComparable<Node>, ICloneable
    {
        #region Enumerators
        /// <summary>
        /// Enumerates nodes below the current node.
        /// </summary>
        IEnumerable<Node> AllNodes
        {
            get
            {
                if (m_Nodes == null) yield break;
                foreach (Node node in Nodes)
                {
                    yield return node;
                    foreach (Node _ in node.AllNodes)
                        yield return _;
                }
            }
        }
        /// <summary>
        /// Enumerates expanded nodes below the current node.
        /// </summary>
        IEnumerable<Node> ExpandedNodes
        {
            get
            {
                if (m_Nodes == null) yield break;
                foreach (Node node in Nodes)
                {
                    yield return node;
                    if (node.Expanded)
                    {
                        foreach (Node _ in node.ExpandedNodes)
                            yield return _;
                    }
                }
            }
        }
        /// <summary>
        /// Enumerates nodes above the current node, in UP order.
        /// </summary>
        IEnumerable<Node> EnumerateParents
        {
            get
            {
                if (IsAttached)
                {
                    Node node = Parent;
                    while (node != null)
                    {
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
                    for (; node != end; node = node.NextExpandedNode) yield return node;
                    yield return node;
                }
                yield break;
            }
        }

        #endregion       
    }
}
