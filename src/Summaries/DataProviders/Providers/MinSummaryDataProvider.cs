/*
 * Keeps the smallest value seen, after converting each to decimal; for 3, 7 and 5 the result is 3.
 * It starts from decimal.MaxValue so the first real value always replaces it.
 */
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
		
    protected override void StartCount()
    {
      Value = decimal.MaxValue;
    }
    protected override void ProcessValue(object value)
    {
			if (value != null)
			{
				decimal currentValue = Convert.ToDecimal(value);
				if (currentValue < Value) Value = currentValue;
			}
    }
    protected override void FinishCount(int valuesCount)
    {
      // With no counted values the result is reset to 0 instead of decimal.MaxValue.
      if (valuesCount == 0) Value = 0;
    }
  }
}
