/*
 * Internal list of the four editor kinds, one for each of the combo box, text box, numeric and
 * date-time editor contracts in this namespace. The members have no explicit values, so they count
 * up from zero in order: ComboBox is 0 and DateTime is 3. Inserting a member before the end would
 * renumber every member after it, which matters wherever one of these values is stored or cast to
 * an int.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

using QuataVik.FlexibleTreeView.Components.ScrollBars;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Collections;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Controls.TabStrip;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.DragDrop;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Summaries.Collections;
using QuataVik.FlexibleTreeView.Summaries;
using QuataVik.FlexibleTreeView.Summaries.DataProviders;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Components.Tooltips;
using QuataVik.FlexibleTreeView.Columns.Controls;

namespace QuataVik.FlexibleTreeView.Components.Editors
{
    internal enum eEditorType
    {
        #region FIELDS

            #region HIDDEN
			
            #endregion

            #region PUBLIC
            
                ComboBox,
                TextBox,
                Numeric,
                DateTime
			
            #endregion
			
        #endregion
    }
}
