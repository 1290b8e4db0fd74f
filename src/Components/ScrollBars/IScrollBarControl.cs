/*
 * Contract through which the tree drives a scroll bar without depending on a concrete control. It
 * exposes the control behind it, its position and size, mouse capture, the usual range values and
 * a ValueChanged event, plus a read-only flag that reports a scroll in progress.
 */
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System;
using System.Windows.Forms;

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
using QuataVik.FlexibleTreeView.Events.Nodes;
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

namespace QuataVik.FlexibleTreeView.Components.ScrollBars
{
    public interface IScrollBarControl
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
                /// The Windows Forms control behind the interface, for code that needs the control
                /// itself, such as to host it in a parent.
                /// </summary>
                Control Control { get; }
			
				/// <summary>
				/// Read-only: callers can ask whether a scroll is under way but cannot start or end
				/// one through this flag.
				/// </summary>
				bool IsScrolling { get; }
			
			#endregion
			
			#region PROTECTED
			
			#endregion
			
			#region PUBLIC

                bool Visible { get; set; }
                /// <summary>
                /// Mouse capture, as on a Control, lets the bar keep getting mouse input while the
                /// button is held outside its bounds.
                /// </summary>
                bool Capture { get; set; }
			
                int Width { get; set; }
                int Height { get; set; }
                int Top { get; set; }
                int Left { get; set; }
			
                /// <summary>
                /// If the implementation is a Windows Forms ScrollBar, the highest Value a user can
                /// reach by scrolling is Maximum - LargeChange + 1: with Maximum 100 and
                /// LargeChange 10 that is 91.
                /// </summary>
                int Value { get; set; }
                int Minimum { get; set; }
                int Maximum { get; set; }
                int SmallChange { get; set; }
                int LargeChange { get; set; }
			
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
                /// A plain EventHandler carries no position, so a handler reads Value.
                /// </summary>
                event EventHandler ValueChanged;
			
			#endregion
		
		#endregion
    }
}
