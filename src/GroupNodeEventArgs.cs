/*
 * Holds two nodes that handlers can only read, and two public flags that a handler can set to mark
 * either node as a group.
 */
using System;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView {

    public class GroupNodeEventArgs : EventArgs {
        #region Public Properties

	    private Node p_Node1;
        /// <summary>
        /// Read-only property, this property is set internally
        /// </summary>
        public Node Node1 {
		    get { return p_Node1 ; }
	    }
	    internal void PrivateSetNode1(Node value) { p_Node1 = value; }

	    public bool IsNode1Group;

	    private Node p_Node2;
        /// <summary>
        /// Read-only property, this property is set internally
        /// </summary>
        public Node Node2 {
		    get { return p_Node2 ; }
	    }
	    internal void PrivateSetNode2(Node value) { p_Node2 = value; }

        public bool IsNode2Group;

        #endregion

        #region Private Routines

        /// <summary>
        /// Both flags go back to false each time new nodes are set, so a flag left by a handler on
        /// a reused instance does not carry over to the next pair.
        /// </summary>
        internal void SetNodesForGroupSorting(Node node1, Node node2) {
            PrivateSetNode1(node1);
            IsNode1Group = false;
            PrivateSetNode2(node2);
            IsNode2Group = false;
        }

        #endregion
    }

}
