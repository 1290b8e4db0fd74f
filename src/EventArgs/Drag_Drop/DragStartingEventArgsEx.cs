/*
 * Holds the data for the start of a drag: the base WinForms ItemDragEventArgs supplies the button
 * and item, and this class adds a cancel flag and the drop effects a handler may change.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView {
    using Nodes;

    public class DragStartingEventArgsEx : ItemDragEventArgs {
        public bool Cancel;
        public DragDropEffects AllowedEffects;

        internal DragStartingEventArgsEx(MouseButtons mouseButton, object dragItem, DragDropEffects allowedEffects) : base(mouseButton, dragItem) {
            Cancel = false;
            AllowedEffects = allowedEffects;
        }

        /// <summary>
        /// Return a list of the dragged nodes.
        /// </summary>
        public List<Node> Nodes {
            get {
                // Item must be a List<Node>, or this cast throws InvalidCastException; a null Item
                // returns null.
                return (List<Node>)this.Item;
            }
        }
    }

}
