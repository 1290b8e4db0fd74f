namespace QuataVik.FlexibleTreeView.Events.Nodes
{
  using QuataVik.FlexibleTreeView.Drawing;
  using QuataVik.FlexibleTreeView.Nodes;


  /// <summary>
  /// Contains information for the <see cref="FlexibleTreeView.PaintRowBackground"/> event.
  /// </summary>
  public class PaintRowBackgroundEventArgs : OverridableActionEventArgs
  {
    private readonly Node node;
    private readonly DrawContext context;


    /// <summary>
    /// Initializes a new instance of the <see cref="PaintRowBackgroundEventArgs"/>.
    /// </summary>
    /// <param name="node">The node whose row background is painted.</param>
    /// <param name="context">The draw context of the row.</param>
    public PaintRowBackgroundEventArgs(Node node, DrawContext context)
    {
      this.node = node;
      this.context = context;
    }


    /// <summary>
    /// Gets the node whose row background is painted.
    /// </summary>
    public Node Node
    {
      get { return this.node; }
    }


    /// <summary>
    /// Gets the draw context of the row.
    /// </summary>
    public DrawContext Context
    {
      get { return this.context; }
    }
  }
}
