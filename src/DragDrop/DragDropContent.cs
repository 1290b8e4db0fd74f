using QuataVik.FlexibleTreeView.Nodes;
using System.Collections.Generic;

namespace QuataVik.FlexibleTreeView.DragDrop
{
    /// <summary>
    /// Represents the content of a drag-and-drop operation. 
    /// </summary>
    public sealed class DragDropContent
    {
        /// <summary>
        /// Returns the source user-interface control.
        /// </summary>
        public readonly FlexibleTreeView Treeview;
        /// <summary>
        /// Returns a list nodes being dragged away.
        /// </summary>
        public readonly List<Nodes.Node> Nodes;

        /// <summary>
        /// Both fields are readonly, so the references are fixed here, but the list's contents can
        /// still be changed.
        /// </summary>
        public DragDropContent(FlexibleTreeView treeview, List<Nodes.Node> nodes)
        {
            this.Treeview = treeview;
            this.Nodes = nodes;
        }
    }
}
