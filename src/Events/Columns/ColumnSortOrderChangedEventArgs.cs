/*
 * Reports a column's sort order change together with node controls grouped under SortOrder keys.
 * Both are exposed as public readonly fields.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.NodeControls;

#endregion

namespace QuataVik.FlexibleTreeView.Events.Columns
{
    public class ColumnSortOrderChangedEventArgs : EventArgs
    {
        #region Constructors
        
        internal ColumnSortOrderChangedEventArgs(TreeColumn Column, Dictionary < SortOrder, List < NodeControl > > nodeControls)
        {
            this.Column = Column;
            NodeControls = nodeControls;
        }
        #endregion

        #region Properties

        public readonly TreeColumn Column;
        /// <summary>
        /// Readonly only stops the field being reassigned. The dictionary and its lists are the
        /// objects passed in and can still be modified through this reference.
        /// </summary>
        public readonly Dictionary < SortOrder, List < NodeControl > > NodeControls;

        #endregion
    }
}
