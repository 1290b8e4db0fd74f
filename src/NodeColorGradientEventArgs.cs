/*
 * Gradient event data for a node: GradientId is read-only, while a handler may replace the
 * Gradient field. The constructor sets only the node, and Initialize overwrites node, id and
 * gradient, so one instance can be reused.
 */
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Events.Nodes;

namespace QuataVik.FlexibleTreeView {

    public class NodeColorGradientEventArgs : NodeEventArgs {
        private eColorGradient pGradientId;
        public ColorGradient Gradient;

        public eColorGradient GradientId {
            get { return pGradientId; }
        }

        internal NodeColorGradientEventArgs(Node node) : base(node) {
        }

        internal void Initialize(Node p_Node, eColorGradient p_GradientId, ColorGradient p_Gradient) {
            this.PrivateSetNode(p_Node);
            pGradientId = p_GradientId;
            Gradient = p_Gradient;
        }
    }

}
