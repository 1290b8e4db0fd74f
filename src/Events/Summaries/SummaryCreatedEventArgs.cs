namespace QuataVik.FlexibleTreeView.Events.Summaries
{
  using QuataVik.FlexibleTreeView.Summaries.Collections;
  using QuataVik.FlexibleTreeView.Summaries.Items;


  /// <summary>
  /// Contains information for the <see cref="Treeview.SummaryCreated"/> event.
  /// </summary>
  public class SummaryCreatedEventArgs : SummaryEventArgs
  {
    /// <summary>
    /// Readonly reference to the storage; the args keep the reference and do not copy its contents.
    /// </summary>
    private readonly ISummaryStorage summaryStorage;


    /// <summary>
    /// Initializes a new instance of the <see cref="SummaryCreatedEventArgs"/>.
    /// </summary>
    /// <param name="summaryItem">The summary item.</param>
    /// <param name="summaryStorage">The storage summary items are holded in.</param>
    public SummaryCreatedEventArgs(ISummaryItem summaryItem, ISummaryStorage summaryStorage)
      : base(summaryItem)
    {
      // The summary item itself is stored by the SummaryEventArgs base constructor.
      this.summaryStorage = summaryStorage;
    }


    /// <summary>
    /// Gets the storage summary items are holded in.
    /// </summary>
    public ISummaryStorage SummaryStorage
    {
      get { return this.summaryStorage; }
    }
  }
}
