namespace QuataVik.FlexibleTreeView.Events.Treeviews
{
  using System.ComponentModel;
  using System.Drawing;

  using QuataVik.FlexibleTreeView.Columns;
  using QuataVik.FlexibleTreeView.Nodes;
  using QuataVik.FlexibleTreeView.NodeControls;


  /// <summary>
  /// Contains information for the <see cref="Treeview.TooltipShowing"/> event.
  /// </summary>
  public class TooltipEventArgs : CancelEventArgs
  {
    /// <summary>
    /// All fields have public setters, so a handler may redirect the tooltip to a different
    /// location, node, control, column, text or data.
    /// </summary>
    private Point location;
    private Node node;
    private NodeControl nodeControl;
    private TreeColumn column;
    private string text;
    /// <summary>
    /// Opaque payload; this class never reads it, only passes it through.
    /// </summary>
    private object data;


    /// <summary>
    /// Cancel, from CancelEventArgs, starts false here since the constructor does not set it.
    /// </summary>
    internal TooltipEventArgs(Point location, Node node, NodeControl nodeControl, TreeColumn column, string text, object data)
    {
      this.location = location;
      this.node = node;
      this.nodeControl = nodeControl;
      this.column = column;
      this.text = text;
      this.data = data;
    }


    /// <summary>
    /// Gets or sets the tooltip location.
    /// </summary>
    public Point Location
    {
      // Point is a struct; assign a new Point rather than changing the returned copy.
      get { return this.location; }
      set { this.location = value; }
    }


    /// <summary>
    /// Gets or sets the node for the tooltip is showed.
    /// </summary>
    public Node Node
    {
      get { return this.node; }
      set { this.node = value; }
    }


    /// <summary>
    /// Gets or sets the node control for the tooltip is showed.
    /// </summary>
    public NodeControl NodeControl
    {
      get { return this.nodeControl; }
      set { this.nodeControl = value; }
    }


    /// <summary>
    /// Gets or sets the cell for the tooltip is showed.
    /// </summary>
    public TreeColumn Column
    {
      get { return this.column; }
      set { this.column = value; }
    }
    
    /// <summary>
    /// Gets or sets the tooltip text.
    /// </summary>
    public string Text
    {
      get { return this.text; }
      set { this.text = value; }
    }
    
    /// <summary>
    /// Gets or sets the tooltip data.
    /// </summary>
    public object Data
    {
      get { return this.data; }
      set { this.data = value; }
    }
  }
}
