/*
 * Stores tree columns in order and offers lazy queries that yield the visible, sorted, or
 * flag-matching columns in collection order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Column
{
    /// <summary>
    /// Provides members that dimension and store Columns.
    /// </summary>
    public class TreeColumnCollection : Collection<TreeColumn>
    {
        /// <summary>
        /// Runs lazily, so each enumeration reads the collection's current Visible values.
        /// </summary>
        public IEnumerable<TreeColumn> GetVisibleColumns()
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Visible)
                    yield return this[i];
            }
        }

        /// <summary>
        /// Yields every column whose SortOrder is not None, so the result can hold zero, one or
        /// several columns.
        /// </summary>
        public IEnumerable<TreeColumn> GetSortColumn()
        {
            foreach (TreeColumn col in this)
            {
                if (col.SortOrder != SortOrder.None)
                    yield return col;
            }
        }

        public IEnumerable<TreeColumn> GetColumns(eColumnFilter filter)
        {
            foreach (TreeColumn col in this)
            {
                // A column is skipped if it fails any requested flag, so flags combine as AND:
                // Sortable | Visible yields only columns that are both, and a zero filter yields
                // every column.
                if (((filter & eColumnFilter.Sortable) != 0 && !col.Sortable) ||
                    ((filter & eColumnFilter.Sorted) != 0 && col.SortOrder == SortOrder.None) ||
                    ((filter & eColumnFilter.Visible) != 0 && !col.Visible) ||
                    ((filter & eColumnFilter.AutoSized) != 0 && !col.AutoSize))
                    continue;
                yield return col;
            }
        }
    }
}
