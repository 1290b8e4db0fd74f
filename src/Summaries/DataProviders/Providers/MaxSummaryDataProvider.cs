using System;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders.Providers
{
  public class MaxSummaryDataProvider : CountableSummaryDataProvider
  {
    public MaxSummaryDataProvider()
			: base("Max", "Max")
    {
      Icon = Resources2.MaxIcon();
    }

    public override eSummaryOperation Operation => eSummaryOperation.Max;
		
    private bool hasValue;

    protected override void StartCount()
    {
      Value = 0m;
      hasValue = false;
    }
    protected override void ProcessValue(object value)
    {
			if (value != null)
			{
				decimal currentValue = Convert.ToDecimal(value);
				if (!hasValue || currentValue > Value)
				{
					Value = currentValue;
					hasValue = true;
				}
			}
    }
  }
}
