using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView {

    public class NodeColorGradientEventArgs : NodeEventArgs {
        private eColorGradient pGradientId;
        public ColorGradient Gradient;

        public eColorGradient GradientId {
            get { return pGradientId; }
        }

        internal void Set(Node p_Node, eColorGradient p_GradientId, ColorGradient p_Gradient) {
            this.PrivateSetNode(p_Node);
            pGradientId = p_GradientId;
            Gradient = p_Gradient;
        }
    }

}
