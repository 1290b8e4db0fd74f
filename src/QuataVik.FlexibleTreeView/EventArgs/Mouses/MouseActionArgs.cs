/*
 * Extends WinForms mouse data with the node and node control under the event, the control's
 * bounds, the column, the modifier keys, and flags for node-highlight hovering and before-action
 * timing. Handlers can only read these values, which the caller fills through internal setters;
 * Handled is the only public field a handler may set.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView {

    using Column;
    using Nodes;
    using NodeControls;

    public class MouseActionArgs : MouseEventArgs {
        public bool Handled;

	    private Keys p_ModifierKeys;
        public Keys ModifierKeys {
		    get { return p_ModifierKeys ; }
	    }
	    internal void PrivateSetModifierKeys(Keys value) { p_ModifierKeys = value; }

	    private bool p_IsBeforeAction;
        public bool IsBeforeAction {
		    get { return p_IsBeforeAction ; }
	    }
	    internal void PrivateSetIsBeforeAction(bool value) { p_IsBeforeAction = value; }

	    /// <summary>
	    /// Node, NodeControl and Column stay null until their setters run, so a handler has to
	    /// allow for null.
	    /// </summary>
	    private Node p_Node;
        public Node Node {
		    get { return p_Node ; }
	    }
	    internal void PrivateSetNode(Node value) { p_Node = value; }

	    private bool p_IsMouseOverNodeHighlight;
        public bool IsMouseOverNodeHighlight {
		    get { return p_IsMouseOverNodeHighlight ; }
	    }
	    internal void PrivateSetIsMouseOverNodeHighlight(bool value) { p_IsMouseOverNodeHighlight = value; }

	    private NodeControl p_NodeControl;
        public NodeControl NodeControl {
		    get { return p_NodeControl ; }
	    }
	    internal void PrivateSetNodeControl(NodeControl value) { p_NodeControl = value; }

	    /// <summary>
	    /// Stays Rectangle.Empty until PrivateSetNodeControlBounds is called.
	    /// </summary>
	    private Rectangle p_NodeControlBounds;
        public Rectangle NodeControlBounds {
		    get { return p_NodeControlBounds ; }
	    }
	    internal void PrivateSetNodeControlBounds(Rectangle value) { p_NodeControlBounds = value; }

	    private TreeColumn p_Column;
        public TreeColumn Column {
		    get { return p_Column ; }
	    }
	    internal void PrivateSetColumn(TreeColumn value) { p_Column = value; }
    }

}
