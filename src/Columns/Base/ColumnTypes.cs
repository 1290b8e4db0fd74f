/*
 * Small column types: a struct that pairs a column with its header control and a resize-line hit
 * flag, a flags enum for picking columns (Sortable | Visible = 5), and enums for image alignment
 * and header visual state.
 */
using System;

using QuataVik.FlexibleTreeView.Columns.Controls;

namespace QuataVik.FlexibleTreeView.Columns.Base
{
	public struct ColumnTracking
	{
		public TreeColumn Column;

		public TreeColumnControl ColumnControl;

		public bool IsOnResizeLine;
	}

	[Flags]
	public enum eColumnFilter
	{
		Sortable = 1,
		Sorted = 2,
		Visible = 4,
		AutoSized = 8
	}

	public enum eColumnImageAlign
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public enum eColumnVisualState
	{
		Normal = 0,
		Hot = 1,
		Pressed = 2
	}
}
