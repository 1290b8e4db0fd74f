#region Usings
using System;
#endregion

namespace QuataVik.FlexibleTreeView.Summary.Providers
{
    /// <summary>
    /// Implements a SUM operation
    /// </summary>
    public class SumSummaryDataProvider : CountableSummaryDataProvider
    {
        /// <summary>
        /// Returns eSummaryOperation.Sum
        /// </summary>
        public override eSummaryOperation Operation
        {
            get
            {
                return eSummaryOperation.Sum;
            }
        }

        /// <summary>
        /// Performs the addition operation
        /// </summary>
        /// <param name="pValue">A value to add of a decimal type</param>
        protected override void ProcessValue(object pValue)
        {
            // Null values are skipped, so inputs 2, null and 3.5 add 5.5. A value
            // Convert.ToDecimal cannot convert makes this throw.
            if (pValue != null) this.Value += Convert.ToDecimal(pValue);
        }
    }
}
