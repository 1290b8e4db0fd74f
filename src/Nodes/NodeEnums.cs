/*
 * Public node enums for check state and check type, interactive checking, change notifications,
 * expansion, filtering, highlighting, selection mode and selection state.
 */
using System;

namespace QuataVik.FlexibleTreeView.Nodes
{
	public enum eCheckState
	{
		/// <summary>
		/// Starts at 1, so a default eCheckState, which is 0, matches no member.
		/// </summary>
		Checked = 1,
		Unknown = 2,
		Unchecked = 3
	}

	public enum eCheckType
	{
		CheckBox = 0,
		RadioButton = 1
	}

	public enum eInteractiveCheckMode
	{
		Disabled = 0,
		ManualChangeDenied = 1,
		ManualChangeAllowed = 2
	}

	public enum eNodeChangeType
	{
		Attach = 0,
		Detach = 1,
		ClearChildrenNodes = 2,
		Content = 3,
		Look = 4,
		ExpandedState = 5,
		Parent = 6,
		Selectable = 7,
		Hoverable = 8,
		CheckStateChanging = 9,
		CheckStateChanged = 10,
		InteractiveCheckMode = 11,
		Index = 12,
		Enabled = 13,
		Selected = 14,
		Deselected = 15,
		/// <summary>
		/// Font reports as Content and Style reports as Look, so a handler cannot tell them apart
		/// by value.
		/// </summary>
		Font = Content,
		Style = Look
	}

	public enum eNodeExpansionMode
	{
		Disabled = 0,
		OnClick = 1,
		OnDoubleClick = 2,
		OnMouseHover = 3
	}

	public enum eNodeFilterMode
	{
		Disabled = 0,
		Enabled = 1
	}

	public enum eNodeHighlightMode
	{
		FullRow = 0,
		Partial = 1,
		ContentOnly = 2
	}

	public enum eNodeSelectionMode
	{
		Single = 0,
		MultiSameLevel = 1,
		MultiSameParent = 2,
		Multi = 3
	}

	/// <summary>
	/// Each Is- member joins a state with its Inactive variant: IsSelected = 4 | 8 = 12, so (state
	/// &amp; IsSelected) != 0 matches either one.
	/// </summary>
	[Flags]
	public enum eNodeSelectionState
	{
		None = 0,
		Selected = 4,
		SelectedInactive = 8,
		IsSelected = 12,
		Focused = 1,
		FocusedInactive = 2,
		IsFocused = 3,
		Hot = 16,
		HotInactive = 32,
		IsHot = 48,
		SoftSelect = 64,
		SoftSelectInactive = 128,
		IsSoftSelect = 192
	}
}
