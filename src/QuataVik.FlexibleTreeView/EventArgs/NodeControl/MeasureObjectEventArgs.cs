/*
 * Adds a writable Size to draw event data; Set overwrites node, control, context and Size, so one
 * instance can be reused, and a handler's new size is read back from Size.
 */
using System.Drawing;

namespace QuataVik.FlexibleTreeView {

    using Nodes;
    using NodeControls;

    public class MeasureObjectEventArgs : NodeControlDrawEventArgs {
        public Size Size;

        internal void Set(Node p_Node, NodeControl p_NodeControl, DrawContext p_Context, ref Size p_Size) {
            this.PrivateSetNode(p_Node);
            this.PrivateSetNodeControl(p_NodeControl);
            this.PrivateSetDrawContext(p_Context);
            Size = p_Size;
        }
    }

}
