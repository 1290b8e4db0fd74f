/*
 * Public option enums for comparison results, drag auto-expansion, drop position, alignment, hover
 * style, image placement, localizable strings, object visibility, smart scrolling, text colors and
 * text wrapping.
 */
using System;

namespace QuataVik.FlexibleTreeView.Enums
{
	public enum eCompareResult
	{
		/// <summary>
		/// Higher is -1 and Lower is 1, the signs of a usual integer comparison; cast to int, Equal
		/// gives 0.
		/// </summary>
		Higher = -1,
		Equal = 0,
		Lower = 1
	}

	public enum eDragAutoExpandMode
	{
		Disabled = 0,
		PlusMinus = 1,
		PlusMinusAndNodeBody = 2
	}

	public enum eDropPosition
	{
		Inside = 0,
		Before = 1,
		After = 2
	}

	public enum eHorizontalAlignment
	{
		/// <summary>
		/// No member is 0, so a default eHorizontalAlignment, which is 0, matches neither Left nor
		/// Right.
		/// </summary>
		Left = 1,
		Right = 2
	}

	public enum eHoverStyle
	{
		None = 0,
		Standard = 1,
		SoftSelect = 2
	}

	public enum eImageAlign
	{
		Left = 0,
		Right = 1
	}

	public enum eImageLayout
	{
		Normal = 0,
		Stretch = 1,
		Tile = 2
	}

	public enum eLocalizableResource
	{
		ColumnMenuSortAsc = 0,
		ColumnMenuSortDesc = 1,
		ColumnMenuClearSorting = 2,
		ColumnMenuClearAllSorting = 3,
		ColumnMenuFitColumn = 4,
		ColumnMenuFitAllColumns = 5,
		ColumnMenuColumnChooser = 6,
		ColumnMenuAutoFitColumns = 7,
		ColumnChooserCaption = 8,
		ColumnChooserMoveUp = 9,
		ColumnChooserMoveDown = 10,
		ColumnChooserShowColumn = 11,
		ColumnChooserHideColumn = 12,
		ColumnChooserOkButton = 13,
		SummaryOperationName = 14,
		SummaryOperationShortName = 15,
		SummaryShowEditor = 16,
		SummaryEditorFormCaption = 17,
		SummaryEditorSummaryType = 18,
		SummaryEditorAlignmentGroupCaption = 19,
		SummaryEditorSummaryAlignment = 20,
		SummaryEditorTextAlignment = 21,
		SummaryEditorStretchSummary = 22,
		SummaryEditorWrapSummary = 23,
		SummaryEditorIncludeChildrenNodes = 24,
		SummaryEditorLevelsCount = 25,
		SummaryEditorOkButton = 26,
		SummaryEditorCancelButton = 27
	}

	/// <summary>
	/// Never is 0, and HasFlag(Never) is true for any value, so test it with equality; the other
	/// members combine, e.g. SelectedNode | HotNode = 10.
	/// </summary>
	[Flags]
	public enum eObjectVisibility
	{
		Never = 0,
		Always = 1,
		SelectedNode = 2,
		FocusedNode = 4,
		HotNode = 8,
		SoftSelectedNode = 16,
		GeneralNode = 32
	}

	public enum eSmartVerticalScrollMode
	{
		Disabled = 0,
		OnMouseHold = 1,
		OnScroll = 2
	}

	/// <summary>
	/// Twelve states: each of the four enabled states comes with an Inactive variant, and the four
	/// disabled states have none.
	/// </summary>
	public enum eTextColor
	{
		TextEnabled = 0,
		TextEnabledInactive = 1,
		TextEnabledSelected = 2,
		TextEnabledSelectedInactive = 3,
		TextEnabledFocused = 4,
		TextEnabledFocusedInactive = 5,
		TextEnabledHot = 6,
		TextEnabledHotInactive = 7,
		TextDisabled = 8,
		TextDisabledSelected = 9,
		TextDisabledFocused = 10,
		TextDisabledHot = 11
	}

	public enum eTextWrapMode
	{
		Disabled = 0,
		WordWrap = 1
	}
}
