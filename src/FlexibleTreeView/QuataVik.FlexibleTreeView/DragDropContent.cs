using System.Collections.Generic;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Provides data associated with a DragDropNodes event.
    /// </summary>
    public sealed class DragDropContent
    {
        /// <summary>
        /// A TreeView where the drag drop operation was initiated.
        /// </summary>
        public readonly FlexibleTreeView Treeview;

        /// <summary>
        /// Nodes being dragged.
        /// </summary>
        public readonly List<Node> Nodes;

        /// <summary>
        /// Initializes a new instance of the DragDropContent class.
        /// </summary>
        public DragDropContent(FlexibleTreeView pTreeview, List<Node> pNodes)
        {
            // The list is stored by reference, so later changes to the caller's list show through
            // Nodes.
            this.Treeview = pTreeview;
            this.Nodes = pNodes;
        }
    }
}
