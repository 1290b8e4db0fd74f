/*
 * Lets a handler change a node control's column span, starting from the control's own ColumnSpan
 * value.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;
    using Events.NodeControls;

    public class NodeControlColumnSpanEventArgs : NodeControlEventArgs {
        private int pColumnSpan;

        internal NodeControlColumnSpanEventArgs(Node node, NodeControl nodeControl) : base(node, nodeControl) {
            pColumnSpan = nodeControl.ColumnSpan;
        }

        public int ColumnSpan {
            get { return pColumnSpan; }
            // Only -1 or a positive value is stored; for example, setting 0 or -5 leaves the
            // earlier span in place.
            set { if (value == -1 || value > 0) pColumnSpan = value; }
        }
    }

}
