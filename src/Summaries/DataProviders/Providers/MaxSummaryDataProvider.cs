/*
 * Keeps the largest value seen, after converting each to decimal; for 3, 7 and 5 the result is 7.
 * It starts from decimal.MinValue so the first real value always replaces it.
 */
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
		
    protected override void StartCount()
    {
      Value = decimal.MinValue;
    }
    protected override void ProcessValue(object value)
    {
			if (value != null)
			{
				decimal currentValue = Convert.ToDecimal(value);
				if (currentValue > Value) Value = currentValue;
			}
    }
    protected override void FinishCount(int valuesCount)
    {
      // With no counted values the result is reset to 0 instead of decimal.MinValue.
      if (valuesCount == 0) Value = 0;
    }
  }
}
