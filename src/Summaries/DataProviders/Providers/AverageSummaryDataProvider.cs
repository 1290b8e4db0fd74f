/*
 * Averages the non-null values gathered by the countable base. Each value is added as a decimal
 * and the total is divided by how many values were counted, so 2, 4 and null give 6 / 2 = 3. With
 * no values the result stays 0.
 */
using System;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView.Summaries.DataProviders.Providers
{
  public class AverageSummaryDataProvider : CountableSummaryDataProvider
  {
    public AverageSummaryDataProvider()
			: base("Average", "AVERAGE")
    {
      Icon = Resources2.AverageIcon();
    }

		public override eSummaryOperation Operation => eSummaryOperation.Average;

		protected override void ProcessValue(object value)
		{
			if (value != null) Value += Convert.ToDecimal(value);
		}

		protected override void FinishCount(int valuesCount)
		{
			if (valuesCount > 0) Value /= valuesCount;
		}
	}
}
