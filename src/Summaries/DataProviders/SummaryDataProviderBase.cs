/*
 * Shared state for summary data providers: operation names, delimiter, icon and display format.
 * Each raises ProviderChanged only when its value actually changes. Subclasses supply the
 * operation kind, how a node's summary value is computed and which node controls they accept.
 */
using System.Drawing;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders
{
  public abstract class SummaryDataProviderBase : ISummaryDataProvider
	{
		#region Series
		protected SummaryDataProviderBase(string operationName, string operationShortName)
    {
      this.operationName = operationName;
      this.operationShortName = operationShortName;
    }

		/// <summary>
		/// This field backs the ProviderChanged event so that OnProviderChanged can invoke it
		/// directly.
		/// </summary>
		TreeAction providerChanged;
    string operationName;
    string operationShortName;
    string operationNameDelimiter = ",";
    Image icon;
    DisplayFormat displayFormat;

    #region ISummaryDataProvider
    public event TreeAction ProviderChanged { add { providerChanged += value; } remove { providerChanged -= value; } }
    public string OperationName
    {
      get { return operationName; }
      set
      {
        // An equal value is ignored, so listeners are not told about a change that did not happen.
        if (operationName != value)
        {
          operationName = value;
          OnProviderChanged();
        }
      }
    }
    public string OperationShortName
    {
      get { return operationShortName; }
      set
      {
        if (operationShortName != value)
        {
          operationShortName = value;
          OnProviderChanged();
        }
      }
    }
    public virtual string OperationNameDelimiter
    {
      get { return operationNameDelimiter; }
      set
      {
        if (operationNameDelimiter != value)
        {
          operationNameDelimiter = value;
          OnProviderChanged();
        }
      }
    }
    public Image Icon
    {
      get { return icon; }
      // Images are compared by reference, so setting the same instance again raises nothing.
      set { if (icon != value) { icon = value; OnProviderChanged(); } }
    }
    /// <summary>
    /// The format is created on first access and given OnProviderChanged, so it can report its own
    /// changes through the provider event.
    /// </summary>
    public DisplayFormat DisplayFormat => displayFormat ?? (displayFormat = new DisplayFormat(OnProviderChanged));
		#endregion

		public abstract eSummaryOperation Operation { get; }

		protected void OnProviderChanged()
    {
      providerChanged?.Invoke();
    }
    #endregion

    #region SummaryDataProviderBase
    public abstract object GetSummaryValue(Node node, ISummaryItem summary);
    #endregion

    #region NodeSummaryDataProviderBase
    public abstract bool IsNodeControlSupported(NodeControl control);
    #endregion
  }
}
