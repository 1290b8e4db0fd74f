/*
 * Keeps tree columns in order and offers three private lazy sequences over them: visible columns,
 * columns with a sort order, and columns matching a set of filter flags. Each sequence yields
 * columns in collection order and is rebuilt on every enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Enum;

namespace QuataVik.FlexibleTreeView.Column
{
    public class TreeColumnCollection : Collection<TreeColumn>
    {
        private IEnumerable<TreeColumn> GetEnumeratorVisible()
        {
            for (int i = 0; i < Count; i++)
                if (this[i].Visible)
                    yield return this[i];
        }

        /// <summary>
        /// Both ascending and descending columns are yielded; only SortOrder.None is skipped.
        /// </summary>
        private IEnumerable<TreeColumn> GetEnumeratorSorted()
        {
            foreach (var column in this)
                if (column.SortOrder != SortOrder.None)
                    yield return column;
        }

        /// <summary>
        /// A column is yielded only if it meets every flag set in the filter, so Sortable|Visible
        /// returns columns that are both sortable and visible.
        /// </summary>
        private IEnumerable<TreeColumn> GetEnumeratorByFilter(eColumnFilter ecolumnFilter)
        {
            foreach (var @object in this)
                if ((ecolumnFilter & eColumnFilter.Sortable) == eColumnFilter.Sortable && @object.Sortable == false)
                    continue;
                else if ((ecolumnFilter & eColumnFilter.Sorted) == eColumnFilter.Sorted && @object.SortOrder == SortOrder.None)
                    continue;
                else if ((ecolumnFilter & eColumnFilter.Visible) == eColumnFilter.Visible && @object.Visible == false)
                    continue;
                else if ((ecolumnFilter & eColumnFilter.AutoSized) == eColumnFilter.AutoSized && @object.AutoSize == false)
                    continue;
                else
                    yield return @object;
        }
    }
}
