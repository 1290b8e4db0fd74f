using System.Drawing;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;

    public class NodeColorEventArgs : NodeControlEventArgs {
        private eTextColor pColorId;
        public Color Color;

        public eTextColor ColorId {
            get { return pColorId; }
        }

        internal void Set(Node p_Node, NodeControl p_NodeControl, eTextColor p_ColorId, ref Color p_Color) {
            this.PrivateSetNode(p_Node);
            this.PrivateSetNodeControl(p_NodeControl);
            pColorId = p_ColorId;
            Color = p_Color;
        }
    }

}
