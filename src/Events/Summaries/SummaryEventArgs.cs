namespace QuataVik.FlexibleTreeView.Events.Summaries
{
  using System;

  using QuataVik.FlexibleTreeView.Summaries.Items;


  /// <summary>
  /// Contains information for the summary events.
  /// </summary>
  public class SummaryEventArgs : EventArgs
  {
    /// <summary>
    /// Readonly; derived args pass the item through their base call, so it is fixed for the event's
    /// lifetime.
    /// </summary>
    private readonly ISummaryItem summaryItem;


    /// <summary>
    /// Initializes a new instance of the <see cref="SummaryEventArgs"/>.
    /// </summary>
    /// <param name="summaryItem">The summary item.</param>
    public SummaryEventArgs(ISummaryItem summaryItem)
    {
      this.summaryItem = summaryItem;
    }


    /// <summary>
    /// Gets the summary item.
    /// </summary>
    public ISummaryItem SummaryItem
    {
      get { return this.summaryItem; }
    }
  }
}
