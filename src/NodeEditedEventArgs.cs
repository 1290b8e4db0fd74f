/*
 * Adds the old and new values of an edit to the node and node control of the base; all of them are
 * set at construction and are read-only afterwards.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;
    using Events.NodeControls;

    public class NodeEditedEventArgs : NodeControlEventArgs {
        private object pOldValue;
        private object pNewValue;

        internal NodeEditedEventArgs(Node node, NodeControl nodeControl, object oldValue, object newValue) : base(node, nodeControl) {
            pOldValue = oldValue;
            pNewValue = newValue;
        }

        public object OldValue {
            get { return pOldValue; }
        }

        public object NewValue {
            get { return pNewValue; }
        }
    }

}
