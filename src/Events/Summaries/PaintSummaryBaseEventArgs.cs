namespace QuataVik.FlexibleTreeView.Events.Summaries
{
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;

  using QuataVik.FlexibleTreeView.Drawing;
  using QuataVik.FlexibleTreeView.Nodes;
  using QuataVik.FlexibleTreeView.Summaries.Items;


  /// <summary>
  /// Contains information for the paint summary events.
  /// </summary>
  public class PaintSummaryBaseEventArgs : OverridableActionEventArgs
  {
    /// <summary>
    /// All three fields are readonly and are set once by the constructor; the args expose no
    /// setters for them.
    /// </summary>
    private readonly Node node;
    private readonly ISummaryItem summaryItem;
    /// <summary>
    /// The draw context describes a single cell, as given by the caller.
    /// </summary>
    private readonly DrawContext context;


    /// <summary>
    /// Initializes a new instance of the <see cref="PaintSummaryBaseEventArgs"/>.
    /// </summary>
    /// <param name="summaryItem">The summary item.</param>
    /// <param name="node">The summary holder node.</param>
    /// <param name="context">The draw context of a cell.</param>
    public PaintSummaryBaseEventArgs(ISummaryItem summaryItem, Node node, DrawContext context)
    {
      // No null checks are made; each argument is stored as passed.
      this.node = node;
      this.summaryItem = summaryItem;
      this.context = context;
    }


    /// <summary>
    /// Gets the summary holder node.
    /// </summary>
    public Node Node
    {
      get { return this.node; }
    }


    /// <summary>
    /// Gets the summary item.
    /// </summary>
    public ISummaryItem SummaryItem
    {
      get { return this.summaryItem; }
    }


    /// <summary>
    /// Gets the context of a cell.
    /// </summary>
    public DrawContext Context
    {
      get { return this.context; }
    }
  }
}
