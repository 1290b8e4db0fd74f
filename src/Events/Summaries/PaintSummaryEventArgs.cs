namespace QuataVik.FlexibleTreeView.Events.Summaries
{
  using QuataVik.FlexibleTreeView.Drawing;
  using QuataVik.FlexibleTreeView.Nodes;
  using QuataVik.FlexibleTreeView.Summaries.Items;


  /// <summary>
  /// Contains information for the <see cref="FlexibleTreeView.PaintSummary"/> event.
  /// </summary>
  public class PaintSummaryEventArgs : PaintSummaryBaseEventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PaintSummaryEventArgs"/>.
    /// </summary>
    /// <param name="summaryItem">The summary item.</param>
    /// <param name="node">The summary holder node.</param>
    /// <param name="context">The draw context of a cell.</param>
    public PaintSummaryEventArgs(ISummaryItem summaryItem, Node node, DrawContext context)
      : base(summaryItem, node, context)
    {
    }
  }
}
