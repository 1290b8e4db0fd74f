/*
 * Carries the same column and old/new index pair as ColumnIndexChangedEventArgs, plus a writable
 * Cancel flag.
 */
#region Using directives

using QuataVik.FlexibleTreeView.Columns;

#endregion

namespace QuataVik.FlexibleTreeView.Events.Columns
{
    public class ColumnIndexChangingEventArgs : ColumnEventArgs
    {
        #region Constructors

        internal ColumnIndexChangingEventArgs(TreeColumn Column, int oldIndex, int newIndex) : base (Column)
		{
			OldIndex = oldIndex;
			NewIndex = newIndex;
			// Cancel is always reset to false here, so every instance starts uncancelled whatever
			// the caller intends.
			Cancel = false;
		}
        #endregion

        #region Properties

        public readonly int OldIndex;
        public readonly int NewIndex;

        public bool Cancel;
		
        #endregion
    }
}
