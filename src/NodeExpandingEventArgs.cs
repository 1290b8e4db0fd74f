/*
 * Cancelable event data naming a node and the expanded state it would take; both are readonly, so
 * a handler acts only through Cancel.
 */
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {
    public class NodeExpandingEventArgs : CancelEventArgs {
        public readonly Node Node;
        public readonly bool NewExpandedState;

        internal NodeExpandingEventArgs(Node node, bool newExpandedState) {
            this.Node = node;
            this.NewExpandedState = newExpandedState;
        }
    }
}
