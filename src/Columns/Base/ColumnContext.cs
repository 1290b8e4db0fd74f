using System.Diagnostics;

using QuataVik.FlexibleTreeView.Columns.Controls;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Columns.Base
{
	/// <summary>
	/// Holds a column's visual state, its sort-mark flag and the hovered column control. Every
	/// member is a plain get/set over a field, with no validation or change notification.
	/// </summary>
	public sealed class ColumnContext
	{
        #region Internal fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private eColumnVisualState _visualState;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _showSortMark;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TreeColumnControl _hoverColumnControl;
        #endregion


		/// <summary>
		/// Only code in this assembly can create it. HoverColumnControl is left null, meaning no
		/// column control is hovered until one is assigned.
		/// </summary>
		internal ColumnContext(eColumnVisualState visualState, bool showSortMark)
		{
			VisualState = visualState;
			ShowSortMark = showSortMark;
		}



        #region Public methods
		/// <summary>
		/// Gets or sets the visual state of the column.
		/// </summary>
		public eColumnVisualState VisualState
		{
			get { return _visualState; }
			set { _visualState = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show/hide the column sort mark.
		/// </summary>
		public bool ShowSortMark
		{
			get { return _showSortMark; }
			set { _showSortMark = value; }
		}

		/// <summary>
		/// Gets or sets the column control that is being hovered by the mouse.
		/// </summary>
		public TreeColumnControl HoverColumnControl
		{
			get { return _hoverColumnControl; }
			set { _hoverColumnControl = value; }
		}
        #endregion
    }
}
