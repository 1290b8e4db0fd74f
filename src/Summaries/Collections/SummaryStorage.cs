/*
 * Summary collections as non-generic lists tied to a tree and switched on or off by Visible; the
 * multi-level kind adds a level count.
 */
using System.Collections;

namespace QuataVik.FlexibleTreeView.Summaries.Collections
{
	public interface IMultiLevelSummary : ISummaryStorage, IList, ICollection, IEnumerable
	{
		int LevelsCount { get; set; }
	}

	public interface ISummaryStorage : IList, ICollection, IEnumerable
	{
		FlexibleTreeView Treeview { get; }

		bool Visible { get; set; }
	}
}
