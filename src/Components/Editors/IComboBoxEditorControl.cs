/*
 * Contract for a drop-down list editor, built on the base editor contract. It adds a non-generic
 * item list, an open or closed drop-down state, the selected index, a limit on the entries shown
 * at once, and an event when the selected index changes. The region blocks with no members in them
 * declare nothing.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Collections;

using QuataVik.FlexibleTreeView.Components.ScrollBars;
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
    public interface IComboBoxEditorControl : IEditorControl
    {
        #region FIELDS

            #region VAR
			
            #endregion
			
        #endregion
		
		#region PROPERTIES
			
			#region PROTECTED READ-ONLY
			
			#endregion
			
			#region PUBLIC READ-ONLY
			
                /// <summary>
                /// A non-generic IList, so the entries may be of any type, and nothing in this
                /// contract fixes how they are turned into display text.
                /// </summary>
                System.Collections.IList Items { get; }
			
			#endregion
			
			#region PROTECTED
			
			#endregion
			
			#region PUBLIC
			
                /// <summary>
                /// Readable and writable, so a caller can both check whether the list is open and
                /// open or close it.
                /// </summary>
                bool DroppedDown { get; set; }
			
                /// <summary>
                /// Index into Items of the chosen entry.
                /// </summary>
                int SelectedIndex { get; set; }
			
                /// <summary>
                /// Caps how many entries the open list shows at once.
                /// </summary>
                int MaxDropDownItems { get; set; }
			
            #endregion
			
		#endregion
		
        #region METHODS
			
			#region PROTECTED
			
			#endregion
			
			#region PUBLIC
			
			#endregion
			
		#endregion
		
		#region EVENTS

            #region PROTECTED
			
			#endregion
			
			#region PUBLIC

                /// <summary>
                /// The sender is the editor itself, typed as this interface, so a handler can read
                /// SelectedIndex and Items from it without a cast.
                /// </summary>
                event TreeAction<IComboBoxEditorControl> SelectedItemIndexChanged;
			
			#endregion
		
		#endregion
    }
}
