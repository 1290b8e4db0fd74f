/*
 * Holds a node, a node control and a DrawContext, all read-only to handlers. The internal setters
 * and Initialize let the caller fill an existing instance again instead of creating a new one for
 * each call.
 */
using System;
using QuataVik.FlexibleTreeView.Drawing;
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
        internal void SetNode(Node p) {
            pNode = p;
        }

        public NodeControl NodeControl {
            get { return pNodeControl; }
        }
        internal void SetNodeControl(NodeControl p) {
            pNodeControl = p;
        }

        public DrawContext Context {
            get { return pDrawContext; }
        }
        internal void SetDrawContext(DrawContext p) {
            pDrawContext = p;
        }

        /// <summary>
        /// Overwrites every field, so no value from an earlier use of this instance is kept.
        /// </summary>
        internal void Initialize(Node p_Node, NodeControl p_NodeControl, DrawContext p_Context) {
            this.SetNode(p_Node);
            this.SetNodeControl(p_NodeControl);
            this.SetDrawContext(p_Context);
        }
    }
}
