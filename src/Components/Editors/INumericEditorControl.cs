/*
 * Contract for a numeric editor, built on the text editor contract. It adds a decimal value with a
 * lower and upper bound, a step amount, a count of decimal places, and a value change event.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using QuataVik.FlexibleTreeView.NodeControls;
using System.Drawing.Drawing2D;

using QuataVik.FlexibleTreeView.Components.ScrollBars;
using QuataVik.FlexibleTreeView.Components.Editors;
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
    public interface INumericEditorControl : ITextEditorControl, IEditorControl
    {
        #region FIELDS

            #region VAR
			
            #endregion
			
        #endregion
        #region PROPERTIES
			
			#region PROTECTED READ-ONLY
			
			#endregion
			
			#region PUBLIC READ-ONLY
			
			#endregion
			
			#region PROTECTED
			
			#endregion
			
			#region PUBLIC
			
                /// <summary>
                /// Decimal, not double, so base-ten steps stay exact: ten steps of 0.1 from 0 give
                /// exactly 1.0.
                /// </summary>
                decimal Value { get; set; }

                /// <summary>
                /// Lower and upper bounds for Value.
                /// </summary>
                decimal Minimum { get; set; }
                decimal Maximum { get; set; }

                /// <summary>
                /// Amount by which one step changes Value.
                /// </summary>
                decimal Increment { get; set; }

                /// <summary>
                /// Number of digits after the decimal point.
                /// </summary>
                int DecimalPlaces { get; set; }
			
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
                /// A plain EventHandler carries no number, so a handler reads Value from the
                /// editor.
                /// </summary>
                event EventHandler ValueChanged;
			
			#endregion
		
		#endregion
    }
}
