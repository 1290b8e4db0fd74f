/*
 * Carries a node, a node control and a writable Font; the constructor leaves Font null, and
 * Initialize overwrites all three, so one instance can be reused.
 */
using System.Drawing;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;
    using Events.NodeControls;

    public class NodeFontEventArgs : NodeControlEventArgs {
        private Font pFont;

        public Font Font {
            get { return pFont; }
            set { pFont = value; }
        }

        internal NodeFontEventArgs(Node node, NodeControl nodeControl) : base(node, nodeControl) {
        }

        internal void Initialize(Node p_Node, NodeControl p_NodeControl, Font p_Font) {
            this.PrivateSetNode(p_Node);
            this.PrivateSetNodeControl(p_NodeControl);
            pFont = p_Font;
        }
    }

}
