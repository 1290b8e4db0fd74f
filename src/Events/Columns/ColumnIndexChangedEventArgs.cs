/*
 * Reports a column index change as an old/new pair, for example 2 and 0 for a column moved to the
 * front. Both values are readonly fields fixed at construction, and there is no Cancel member.
 */
#region Using directives

using QuataVik.FlexibleTreeView.Columns;

#endregion

namespace QuataVik.FlexibleTreeView.Events.Columns
{
    public class ColumnIndexChangedEventArgs : ColumnEventArgs
    {
		#region Constructors

		internal ColumnIndexChangedEventArgs(TreeColumn Column, int oldIndex, int newIndex) : base (Column)
		{
			OldIndex = oldIndex;
			NewIndex = newIndex;
		}
		#endregion

        #region Properties

        public readonly int OldIndex;
        public readonly int NewIndex;

        #endregion
    }
}
