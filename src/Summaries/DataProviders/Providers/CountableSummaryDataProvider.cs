/*
 * Shared engine for summaries that combine the values of one bound control over a node's children.
 * GetSummaryValue resets the accumulator with StartCount, walks the children (and all deeper
 * descendants when IncludeChildrenNodes is set), passes each visible value to ProcessValue, counts
 * the non-null ones, and then lets FinishCount settle Value. Subclasses supply these hooks and can
 * skip nodes through IsNodeCountable. Value is kept on the instance from StartCount until the
 * result is returned.
 */
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders.Providers
{
  public abstract class CountableSummaryDataProvider : SummaryDataProviderBase
	{
		protected CountableSummaryDataProvider(string operationName, string operationShortName)
			: base(operationName, operationShortName)
		{
		}

		#region Series
		protected abstract void ProcessValue(object value);

    protected decimal Value { get; set; }
    #endregion

    #region SummaryDataProviderBase
    public override object GetSummaryValue(Node node, ISummaryItem summary)
    {
      ArgumentChecks.RequireNotNull(node, nameof(node));
      ArgumentChecks.RequireNotNull(summary, nameof(summary));

      // With no control or no data field name the result is null. A node without children gives
      // the int 0 rather than a decimal.
      if (summary.NodeControl == null || string.IsNullOrEmpty(summary.NodeControl.DataFieldName)) return null;
      if (!node.HasChildren) return 0;

      int valuesCount = 0;

      StartCount();

      foreach (var childNode in node.Nodes)
      {
        if (IsNodeCountable(childNode))
          GetSummaryValue(childNode, summary.NodeControl, summary, ref valuesCount);
      }

      FinishCount(valuesCount);

			return Value;
    }

    protected virtual bool IsNodeCountable(Node node)
    {
      return true;
    }

    private void GetSummaryValue(Node node, BindableControl control, ISummaryItem summary, ref int valuesCount)
    {
      // Hidden values are skipped, but the node's descendants are still walked below.
      if (summary.Treeview != null && summary.Treeview.IsNodeControlVisible(node, control))
      {
        var value = control.GetValue(node);

        // A value that ProcessValue cannot convert is ignored, and because the counter is raised
        // only after ProcessValue succeeds, that value is not counted.
        try
        {
          ProcessValue(value);
          if (value != null) ++valuesCount;
        }
        catch { }
      }

      if (summary.IncludeChildrenNodes && node.HasChildren)
      {
        // The child count is read once, before the loop.
        int count = node.ChildrenCount;
        Node.NodeCollection childNodes = node.Nodes;

        for (int i = 0; i < count; i++)
        {
          Node item = childNodes[i];

          if (IsNodeCountable(item))
            GetSummaryValue(item, control, summary, ref valuesCount);
        }
      }
    }

    protected virtual void StartCount()
    {
      Value = 0;
    }
    protected virtual void FinishCount(int valuesCount) { }
    #endregion

    #region NodeSummaryDataProviderBase
    public override bool IsNodeControlSupported(NodeControl control)
    {
      return control is NodeNumeric;
    }
    #endregion
  }
}
