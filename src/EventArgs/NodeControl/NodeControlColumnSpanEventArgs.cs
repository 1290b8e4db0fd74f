using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;

    public class NodeControlColumnSpanEventArgs : NodeControlEventArgs {
        private int pColumnSpan;

        public int ColumnSpan {
            get { return pColumnSpan; }
            set { if (value == -1 || value > 0) pColumnSpan = value; }
        }
    }

}
