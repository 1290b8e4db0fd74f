using System;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders.Providers
{
  public class MinSummaryDataProvider : CountableSummaryDataProvider
  {
    public MinSummaryDataProvider()
			: base("Min", "Min")
    {
      Icon = Resources2.MinIcon();
    }

    public override eSummaryOperation Operation => eSummaryOperation.Min;
		
    private bool hasValue;

    protected override void StartCount()
    {
      hasValue = false;
      Value = 0;
    }
    protected override void ProcessValue(object value)
    {
			if (value != null)
			{
				decimal currentValue = Convert.ToDecimal(value);
				if (!hasValue || currentValue < Value) Value = currentValue;
				hasValue = true;
			}
    }
  }
}
