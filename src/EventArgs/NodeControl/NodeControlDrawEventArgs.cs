using System;
using QuataVik.FlexibleTreeView.Column;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView {
    using NodeControls;

    public class NodeControlDrawEventArgs : EventArgs {
        private Node pNode;
        private NodeControl pNodeControl;
        private DrawContext pDrawContext;

        public Node Node {
            get { return pNode; }
        }
        internal void PrivateSetNode(Node p) {
            pNode = p;
        }

        public NodeControl NodeControl {
            get { return pNodeControl; }
        }
        internal void PrivateSetNodeControl(NodeControl p) {
            pNodeControl = p;
        }

        public DrawContext Context {
            get { return pDrawContext; }
        }
        internal void PrivateSetDrawContext(DrawContext p) {
            pDrawContext = p;
        }

        internal void Set(Node p_Node, NodeControl p_NodeControl, DrawContext p_Context) {
            this.PrivateSetNode(p_Node);
            this.PrivateSetNodeControl(p_NodeControl);
            this.PrivateSetDrawContext(p_Context);
        }
    }
}
