namespace QuataVik.FlexibleTreeView.Events.Summaries
{
  using QuataVik.FlexibleTreeView.Helpers;
  using QuataVik.FlexibleTreeView.Nodes;
  using QuataVik.FlexibleTreeView.Summaries.Items;


  /// <summary>
  /// Contains information for the <see cref="Treeview.FormatSummaryValue"/> event.
  /// </summary>
  public class FormatSummaryValueEventArgs : SummaryEventArgs
  {
    /// <summary>
    /// Node and summary value are readonly; handlers can change the pattern, operation name,
    /// delimiter and formatted value.
    /// </summary>
    private readonly Node node;
    private string formatPattern;
    private readonly object summaryValue;
    /// <summary>
    /// Never set by the constructor, so it starts null until a handler assigns it.
    /// </summary>
    private string formattedValue;
    private string operationName;
    private string operationDelimiter;


    /// <summary>
    /// Initializes a new instance of the <see cref="FormatSummaryValueEventArgs"/>.
    /// </summary>
    /// <param name="summaryItem">The summary item.</param>
    /// <param name="node">The node that formats a summary value.</param>
    /// <param name="formatPattern">The summary format pattern.</param>
    /// <param name="operationName">The summary operation name.</param>
    /// <param name="operationDelimiter">The summary operation delimiter.</param>
    /// <param name="summaryValue">The summary value.</param>
    public FormatSummaryValueEventArgs(ISummaryItem summaryItem, Node node, string formatPattern, string operationName, string operationDelimiter, object summaryValue)
      : base(summaryItem)
    {
      this.node = node;
      // The value is kept as given; no formatting or conversion happens here.
      this.summaryValue = summaryValue;

      // These go through the public setters, unlike node and value, which are set once as readonly
      // fields.
      this.FormatPattern = formatPattern;
      this.OperationName = operationName;
      this.OperationDelimiter = operationDelimiter;
    }


    /// <summary>
    /// Gets the node that can format a summary value.
    /// </summary>
    public Node Node
    {
      get { return this.node; }
    }


    /// <summary>
    /// Gets or sets the summary format pattern.
    /// </summary>
    public string FormatPattern
    {
      get { return this.formatPattern; }
      set { this.formatPattern = value; }
    }


    /// <summary>
    /// Gets the summary value.
    /// </summary>
    public object SummaryValue
    {
      get { return this.summaryValue; }
    }


    /// <summary>
    /// Gets or sets the formatted summary value.
    /// </summary>
    public string FormattedValue
    {
      get { return this.formattedValue; }
      // Setting this does not change SummaryValue, which stays the raw value.
      set { this.formattedValue = value; }
    }


    /// <summary>
    /// Gets or sets the name of the summary operation.
    /// </summary>
    public string OperationName
    {
      get { return this.operationName; }
      set { this.operationName = value; }
    }


    /// <summary>
    /// Gets or sets the delimiter between items in the summary operation.
    /// </summary>
    public string OperationDelimiter
    {
      get { return this.operationDelimiter; }
      set { this.operationDelimiter = value; }
    }
  }
}
