/*
 * Event data for populating a column from a field name. It adds that name to the column and Cancel
 * flag inherited from ColumnCancelableEventArgs.
 */
#region Using directives

using System.Diagnostics;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Events.Columns;

#endregion

namespace QuataVik.FlexibleTreeView.Events.DataBinding
{
    public class ColumnPopulatingEventArgs : ColumnCancelableEventArgs
    {
        #region Constructors

        /// <summary>
        /// The field name is stored once and exposed read-only.
        /// </summary>
        internal ColumnPopulatingEventArgs(string fieldName, TreeColumn Column) : base (Column)
            => _FieldName = fieldName;
		#endregion
		#region Properties

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private readonly string _FieldName;
		public string FieldName => _FieldName;

        #endregion
    }
}
