using QuataVik.FlexibleTreeView.Column;
using QuataVik.FlexibleTreeView.NodeControls;
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Nodes;
using System.Drawing;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents the arguments of the Tooltip event.
    /// </summary>
    public class TooltipEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The requesting location
        /// </summary>
        public Point Location;
        /// <summary>
        /// The requesting node
        /// </summary>
        public readonly Node Node;
        /// <summary>
        /// The requesting node control
        /// </summary>
        public readonly NodeControl NodeControl;
        /// <summary>
        /// The requesting column
        /// </summary>
        public readonly TreeColumn Column;
        /// <summary>
        /// The value of the tooltip
        /// </summary>
        public string Text;
        /// <summary>
        /// The value of the node control
        /// </summary>
        public object Data;

        /// <summary>
        /// Location and Text stay writable for handlers. Node, NodeControl and Column are fixed at
        /// construction. Cancel starts false.
        /// </summary>
        internal TooltipEventArgs(Point location, Node node, NodeControl nc, TreeColumn column, string value, object data)
        {
            this.Location = location;
            this.Node = node;
            this.NodeControl = nc;
            this.Column = column;
            this.Text = value;
            this.Data = data;
        }
    }
}
