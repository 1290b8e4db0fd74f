/*
 * Carries a node, a node control, a read-only color id and a writable Color; Initialize overwrites
 * all four, so one instance can be reused.
 */
using System.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Events.NodeControls;

namespace QuataVik.FlexibleTreeView.Events.Nodes {

    public class NodeColorEventArgs : NodeControlEventArgs {
        private eColor pColorId;
        public Color Color;

        public eColor ColorId {
            get { return pColorId; }
        }

        internal NodeColorEventArgs(Node node, NodeControl nodeControl) : base(node, nodeControl) {
        }

        /// <summary>
        /// p_Color is passed by ref but only copied in, so a handler's change is read back through
        /// the Color field, not through this parameter.
        /// </summary>
        internal void Initialize(Node p_Node, NodeControl p_NodeControl, eColor p_ColorId, ref Color p_Color) {
            this.PrivateSetNode(p_Node);
            this.PrivateSetNodeControl(p_NodeControl);
            pColorId = p_ColorId;
            Color = p_Color;
        }
    }

}
