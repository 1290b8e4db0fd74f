/*
 * Carries a node, a node control and a field name that handlers can only read, plus a writable
 * Value field.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;
    using Events.NodeControls;

    public class NodeControlValueEventArgs : NodeControlEventArgs {
        private string pFieldName;
        public object Value;

        public string FieldName {
            get { return pFieldName; }
        }
        internal void PrivateSetFieldName(string p) {
            pFieldName = p;
        }

        /// <summary>
        /// Value goes back to null on each refill, so a value a handler set on an earlier use is
        /// not returned again.
        /// </summary>
        internal void Initialize(Node p_Node, NodeControl p_NodeControl, string p_FieldName) {
            this.PrivateSetNode(p_Node);
            this.PrivateSetNodeControl(p_NodeControl);
            this.PrivateSetFieldName(p_FieldName);
            Value = null;
        }
    }

}
