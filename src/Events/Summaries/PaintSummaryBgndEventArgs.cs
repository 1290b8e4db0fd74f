namespace QuataVik.FlexibleTreeView.Events.Summaries
{
  using QuataVik.FlexibleTreeView.Drawing;
  using QuataVik.FlexibleTreeView.Nodes;
  using QuataVik.FlexibleTreeView.Summaries.Items;


  /// <summary>
  /// Contains information for the <see cref="FlexibleTreeView.PaintSummaryBackground"/> event.
  /// </summary>
  public class PaintSummaryBgndEventArgs : PaintSummaryBaseEventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PaintSummaryBgndEventArgs"/>.
    /// </summary>
    /// <param name="summaryItem">The summary item.</param>
    /// <param name="node">The summary holder node.</param>
    /// <param name="context">The draw context of a cell.</param>
    public PaintSummaryBgndEventArgs(ISummaryItem summaryItem, Node node, DrawContext context)
      : base(summaryItem, node, context)
    {
    }
  }
}
