/*
 * Cancelable event data with a node control, a node, and its old and new values; all four are
 * readonly, so Cancel is the only thing a handler can set here.
 */
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    using NodeControls;

    public class NodeControlEditValidateEventArgs : CancelEventArgs {
        public readonly NodeControl NodeControl;
        public readonly Node Node;
        public readonly object OldValue;
        public readonly object NewValue;

        internal NodeControlEditValidateEventArgs(NodeControl nodeControl, Node node, object oldValue, object newValue) {
            NodeControl = nodeControl;
            Node = node;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

}
