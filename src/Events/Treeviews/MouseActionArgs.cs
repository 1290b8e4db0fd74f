/*
 * Carries a mouse event together with hit-test details that internal code fills in after
 * construction: node, node control, its bounds, column, modifier keys and whether the event
 * precedes the action. The constructor copies only button, clicks, position and delta, so every
 * other value keeps its default (null, false, Rectangle.Empty, Keys.None) until its internal
 * setter runs. Handled is the only member with a public setter.
 */
using System.Drawing;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;


namespace QuataVik.FlexibleTreeView.Events.Treeviews
{
  /// <summary>
  /// Contains information for the <see cref="Treeview.NodeMouseClick"/>, <see cref="Treeview.NodeMouseDoubleClick"/> and <see cref="Treeview.NodeControlMouseClick"/> events.
  /// </summary>
  public class MouseActionArgs : MouseEventArgs
  {
    private bool handled;
    private Keys modifierKeys;
    private bool isBeforeAction;
    private Node node;
    private bool isMouseOverNodeHighlight;
    private NodeControl nodeControl;
    private Rectangle nodeControlBounds;
    private TreeColumn column;


    /// <summary>
    /// The source event is read field by field, so a null e throws NullReferenceException here.
    /// </summary>
    internal MouseActionArgs(MouseEventArgs e)
      : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
    {
    }


    /// <summary>
    /// Starts false; handlers may set it, unlike the other properties.
    /// </summary>
    public bool Handled
    {
      get { return this.handled; }
      set
      { 
        this.handled = value; 
      }
    }


    public Keys ModifierKeys
    {
      get { return this.modifierKeys; }
    }
    internal void SetModifierKeys(Keys modifierKeys)
    {
      this.modifierKeys = modifierKeys;
    }


    public bool IsBeforeAction
    {
      get { return this.isBeforeAction; }
    }
    internal void SetIsBeforeAction(bool isBeforeAction)
    {
      this.isBeforeAction = isBeforeAction;
    }


    public Node Node
    {
      get { return this.node; }
    }
    internal void SetNode(Node node)
    {
      this.node = node;
    }


    public bool IsMouseOverNodeHighlight
    {
      get { return this.isMouseOverNodeHighlight; }
    }
    internal void SetIsMouseOverNodeHighlight(bool isMouseOverNodeHighlight)
    {
      this.isMouseOverNodeHighlight = isMouseOverNodeHighlight;
    }


    public NodeControl NodeControl
    {
      get { return this.nodeControl; }
    }
    internal void SetNodeControl(NodeControl nodeControl)
    {
      this.nodeControl = nodeControl;
    }


    /// <summary>
    /// Rectangle is a struct, so callers get a copy; it stays Rectangle.Empty if never set.
    /// </summary>
    public Rectangle NodeControlBounds
    {
      get { return this.nodeControlBounds; }
    }
    internal void SetNodeControlBounds(Rectangle nodeControlBounds)
    {
      this.nodeControlBounds = nodeControlBounds;
    }


    public TreeColumn Column
    {
      get { return this.column; }
    }
    internal void SetColumn(TreeColumn column)
    {
      this.column = column;
    }
  }
}
