/*
 * Passes an item list with a node and node control; Items is a public field, so a handler may fill
 * it or assign another list.
 */
using System.Collections;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;
    using Events.NodeControls;

    public class NodeComboBoxGetItemsEventArgs : NodeControlEventArgs {
        public IList Items;

        internal NodeComboBoxGetItemsEventArgs(Node node, NodeControl nodeControl, IList items) : base(node, nodeControl) {
            Items = items;
        }
    }

}
