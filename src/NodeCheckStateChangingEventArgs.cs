/*
 * Cancelable event data for a node's check state: Node is readonly, but NewCheckState is a
 * writable field, so a handler can change the proposed state as well as set Cancel.
 */
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {
    public class NodeCheckStateChangingEventArgs : CancelEventArgs {
        #region Constructors

        internal NodeCheckStateChangingEventArgs(Node p_Node, eCheckState p_NewCheckState) {
            Node = p_Node;
            NewCheckState = p_NewCheckState;
        }

        #endregion

        #region Public Properties

        public readonly Node Node;
        public eCheckState NewCheckState;

        #endregion
    }
}
