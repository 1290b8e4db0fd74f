/*
 * None is 0, the default; Custom follows the five built-in aggregates.
 */
namespace QuataVik.FlexibleTreeView.Summaries
{
	public enum eSummaryOperation
	{
		None = 0,
		Count = 1,
		Max = 2,
		Min = 3,
		Average = 4,
		Sum = 5,
		Custom = 6
	}
}
