/*
 * Adds up the non-null values as decimals, so 1.5 and 2 give 3.5. It starts from 0 through the
 * base StartCount, so with no values the result is 0.
 */
using System;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders.Providers
{
  public class SumSummaryDataProvider : CountableSummaryDataProvider
  {
    public SumSummaryDataProvider()
			: base("Sum", "Sum")
    {
      Icon = Resources2.SumIcon();
    }

    public override eSummaryOperation Operation => eSummaryOperation.Sum;

		protected override void ProcessValue(object value)
		{
			if (value != null) Value += Convert.ToDecimal(value);
		}
	}
}
