/*
 * Adds a level count to a summary-item collection and counts those levels when deciding whether
 * the collection is empty.
 */
namespace QuataVik.FlexibleTreeView.Summaries.Collections
{
    using QuataVik.FlexibleTreeView.Summaries;
    using QuataVik.FlexibleTreeView.Summaries.Items;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Windows.Forms;

    public abstract class MultiLevelSummaryItemsCollection<T> : SummaryItemsCollectionBase<T>, IMultiLevelSummary, ISummaryStorage, IList, ICollection, IEnumerable where T: SummaryItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int levelsCount;

        protected MultiLevelSummaryItemsCollection(FlexibleTreeView treeview) : base(treeview)
        {
        }

        [DefaultValue(0), Description("Gets or sets the summaries levels count.")]
        public int LevelsCount
        {
            get
            {
                return levelsCount;
            }
            set
            {
                // Negative values are clamped to 0, and OnListChanged is raised after a change.
                // Setting 3 twice stores 3 and raises the event only once.
                if (levelsCount != value)
                {
                    levelsCount = Math.Max(value, 0);
                    OnListChanged();
                }
            }
        }

        /// <summary>
        /// Both the items and LevelsCount must be zero for the collection to be empty, so a
        /// collection with no items and LevelsCount 2 is not empty.
        /// </summary>
        public override bool IsEmpty()
        {
            return base.IsEmpty() && (LevelsCount == 0);
        }

    }
}
