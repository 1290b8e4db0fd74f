using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;

    public class NodeEditingEventArgs : NodeControlEventArgs {
        public bool Cancel;

        internal NodeEditingEventArgs(Node node, NodeControl nodeControl) : base(node, nodeControl) {
            Cancel = false;
        }
    }

}
