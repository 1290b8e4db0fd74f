/*
 * Carries a node and a node control, plus a public Cancel flag that starts false and that a
 * handler may set.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;
    using Events.NodeControls;

    public class NodeEditingEventArgs : NodeControlEventArgs {
        public bool Cancel;

        internal NodeEditingEventArgs(Node node, NodeControl nodeControl) : base(node, nodeControl) {
            Cancel = false;
        }
    }

}
