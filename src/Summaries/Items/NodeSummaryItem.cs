using System.ComponentModel;
using System.Diagnostics;

using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.Summaries.Items
{
    /// <summary>
    /// A summary shown for one node only.
    /// </summary>
    public sealed class NodeSummaryItem : SummaryItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Node _Node;

        /// <summary>
        /// SummaryItem.Clone builds instances through Activator.CreateInstance, which needs this
        /// public parameterless constructor.
        /// </summary>
        public NodeSummaryItem()
        {
        }

        public NodeSummaryItem(Node node)
        {
            // Set through the field so no ItemChanged is raised during construction.
            this._Node = node;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Node Node
        {
            get { return this._Node; }
            set
            {
                if (this._Node != value)
                {
                    this._Node = value;
                    this.OnItemChanged();
                }
            }
        }

        public override object Clone()
        {
            var current = (NodeSummaryItem)base.Clone();
            // The clone refers to the same node as the original.
            current._Node = this._Node;
            return current;
        }
    }

    /// <summary>
    /// A summary shown for the nodes that have no summaries of their own.
    /// </summary>
    public sealed class NodesSummaryItem : SummaryItem
    {
    }

    /// <summary>
    /// A summary shown at the bottom of the tree view for the root nodes.
    /// </summary>
    public sealed class TreeviewSummaryItem : SummaryItem
    {
    }
}
