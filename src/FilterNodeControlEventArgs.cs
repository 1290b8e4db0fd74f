/*
 * Carries a node, a node control and a ControlVisibility field that a handler can change; Set
 * overwrites all three, so one instance can be reused.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;
    using Events.NodeControls;

    public class FilterNodeControlEventArgs : NodeControlEventArgs {
        public eNodeControlVisibility ControlVisibility;

        internal void Set(Node p_Node, NodeControl p_NodeControl, eNodeControlVisibility p_ControlVisibility) {
            this.PrivateSetNode(p_Node);
            this.PrivateSetNodeControl(p_NodeControl);
            ControlVisibility = p_ControlVisibility;
        }
    }

}
