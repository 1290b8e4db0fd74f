/*
 * Holds a field name and a node control, plus the column passed to the ColumnCancelableEventArgs
 * base; all are set at construction and can only be read afterwards.
 */
using QuataVik.FlexibleTreeView.Column;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;

    public class NodeControlPopulatingEventArgs : ColumnCancelableEventArgs {
        private NodeControl pNodeControl;
        private string pFieldName;

        internal NodeControlPopulatingEventArgs(string fieldName, TreeColumn column, NodeControl nodeControl) : base(column) {
            pNodeControl = nodeControl;
            pFieldName = fieldName;
        }

        public NodeControl NodeControl {
            get { return pNodeControl; }
        }

        public string FieldName {
            get { return pFieldName; }
        }
    }

}
