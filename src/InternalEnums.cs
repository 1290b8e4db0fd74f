/*
 * Internal enums for the tree's option bits, update flags, hit-test and drawing filters, column
 * actions, mouse and selection modes, state keys and event keys, plus EventStore, which keeps one
 * combined delegate per key. Many members are aliases that share a value with another member, so
 * two names read or write one bit or one table slot, and changing the value of either changes both
 * meanings. EventStore is keyed with EventKey-style values: handlers are added and removed under a
 * key and later fetched by type through one of four equivalent getters.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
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
/// <summary>
/// Single member, 0, which is also the default value of the type.
/// </summary>
internal enum TextLineBreak : int
{
	LineBreak = 0,
}
/// <summary>
/// Numbered 0 to 2 here, so these are not the Windows handle values of those hives.
/// </summary>
internal enum RegistryHive : int
{
	HKEY_CLASSES_ROOT = 0,
	HKEY_CURRENT_USER = 1,
	HKEY_LOCAL_MACHINE = 2,
}

/// <summary>
/// Backed by ulong so that bits above 31 fit: ShowEmptyColumns, 0x10000000000, is bit 40.
/// </summary>
[Flags]
internal enum OptionFlags : ulong
{
	ShowDropMark = 0x1UL,
	AutoFitColumns = 0x2UL,
	ShowColumnHeaders = 0x4UL,
	ShowColumnSeparators = 0x8UL,
	MultiColumnSort = 0x10UL,
	CacheRowBounds = 0x20UL,
	CollapseOthers = 0x40UL,
	ShowGridLines = 0x80UL,
	/// <summary>
	/// Lines is the same bit as ShowGridLines, and likewise HotInternalColumnSplitter,
	/// SelectedNodeBorder, SelectionStripes and RootLines below each share their partner's bit, so
	/// setting or clearing one name affects the other.
	/// </summary>
	Lines = ShowGridLines,
	HighlightSelection = 0x100UL,
	RangeSelection = 0x200UL,
	HideSelection = 0x800UL,
	ShowLines = 0x1000UL,
	HotInternalColumnSplitter = ShowLines,
	ShowPlusMinus = 0x2000UL,
	ShowFocusRectangle = 0x4000UL,
	SelectedNodeBorder = ShowFocusRectangle,
	FullRowSelect = 0x8000UL,
	RootOption = 0x10000UL,
	ShowSummaries = 0x20000UL,
	WrapText = 0x40000UL,
	AlternateRowColors = 0x80000UL,
	SelectionStripes = AlternateRowColors,
	ShowNodeImages = 0x100000UL,
	SelectionMode = 0x1000000UL,
	NodeControlFilterMode = 0x4000000UL,
	SingleClickExpansion = 0x8000000UL,
	DoubleClickExpansion = 0x10000000UL,
	HighlightMode = 0x20000000UL,
	HoverStyle = 0x40000000UL,
	LineDashStyle = 0x80000000UL,
	ShowRootLines = 0x200000000UL,
	RootLines = ShowRootLines,
	AutoSort = 0x400000000UL,
	ShowEmptyColumns = 0x10000000000UL,
	NodeFilterMode = 0x40000000000UL,
	AutoScrollInterval = 0x80000000000UL,
}

/// <summary>
/// Int flags in which several names share a bit: Summaries and UnSortableColumn both equal
/// SortingColumns (4), so testing any one of the three tests all of them.
/// </summary>
[Flags]
internal enum UpdateFlags
{
	None = 0,
	SkipEvents = 1,
	InPaint = 2,
	SortingColumns = 4,
	Sorting = 8,
	AutoSize = CheckBoxAutomationDisabled, // one flag (2.8.6 eSuspendedAction.InteractiveCheckStateRecalc = 64): the CheckState setter sets it, PropagateCheckState reads it
	CheckBoxAutomationDisabled = 64,
	SuppressEvents = 128,
	IsFullExpanding = 256,
	SelectionSuppressed = 1024,
	AutoCollapseSuppressed = 2048,
	FittingColumns = 4096,
	EndingUpdate = 8192,
	UnFocusedNodeChange = 16384,
	Filtering = 16, // the NodeAttachDetachEvent bit (2.8.6 eSuspendedAction): the node-change handler reads (UpdateFlags)16 to skip NodeInserted/NodeRemoved
	/// <summary>
	/// 65536 follows 16384; no member here takes 32, 512 or 32768.
	/// </summary>
	ClearSelectionBeforeOperation = 65536,
	Summaries = SortingColumns,
	UnSortableColumn = SortingColumns, // UndoSort restores the columns' sort orders without re-sorting (RaiseColumnSortOrderChanged reads SortingColumns)
}

[Flags]
internal enum ControlPartFilter
{
	/// <summary>
	/// ContentBase and ActualBounds are 0, so (value &amp; ActualBounds) is always 0; check for
	/// them with equality.
	/// </summary>
	ContentBase = 0,
	ActualBounds = ContentBase,
	FillFreeSpace = 1,
	Foreground = FillFreeSpace,
	ForceDisplay = 2,
	TheoreticalBounds = ForceDisplay,
	ClipRight = 4,
	FirstVisibleNode = ClipRight,
	RearrangeLevels = 8,
	/// <summary>
	/// 2 | 8 = 10; because ForceDisplay and TheoreticalBounds share 2, this value carries
	/// ForceDisplay too.
	/// </summary>
	MeasurePlusTheoreticalBounds = ForceDisplay | RearrangeLevels,
	Wrap = 16,
}

[Flags]
internal enum NodeRef
{
	None = 0,
	Select = 1,
	IsNodeSelecting = Select,
	Deselect = 2,
	/// <summary>
	/// Mouse and ByMouse are one bit (4), just as Keyboard, ByKeyboard and KeyboardNavigation below
	/// are one bit (8).
	/// </summary>
	Mouse = 4,
	ByMouse = Mouse,
	Keyboard = 8,
	ByKeyboard = Keyboard,
	KeyboardNavigation = Keyboard,
}

[Flags]
internal enum HitPart
{
	None = 0,
	/// <summary>
	/// WholeRow is 0: no option bit set.
	/// </summary>
	WholeRow = None,
	IncludeIndent = 1,
	ContentArea = IncludeIndent,
	/// <summary>
	/// ContentArea and ThisVisibleNode reuse the bit of IncludeIndent (1).
	/// </summary>
	ThisVisibleNode = IncludeIndent,
	IncludeScrollShiftOnX = 2,
	IncludeOuterPadding = 4,
	/// <summary>
	/// IncludeIndent | IncludeOuterPadding = 1 | 4 = 5.
	/// </summary>
	NodeControlExpand = IncludeIndent | IncludeOuterPadding,
	IncludeVerticalCorrection = 8,
	GetScrolledOnly = IncludeVerticalCorrection,
	/// <summary>
	/// All four option bits: 1 | 2 | 4 | 8 = 15.
	/// </summary>
	All = IncludeIndent | IncludeScrollShiftOnX | IncludeOuterPadding | IncludeVerticalCorrection,
}

[Flags]
internal enum NodeControlFilter2
{
	None = 0,
	Visible = 1,
	Sortable = 2,
	InColumn = 4,
	Editable = 8,
}

/// <summary>
/// Values are taken from NodeControlFilter2, so casting between the two keeps each bit's meaning;
/// Editable (8) has no counterpart here.
/// </summary>
[Flags]
internal enum ColumnFilter
{
	None = NodeControlFilter2.None,
	Visible = NodeControlFilter2.Visible,
	Sortable = NodeControlFilter2.Sortable,
	HasColumn = NodeControlFilter2.InColumn,
	/// <summary>
	/// Visible | Sortable = 3.
	/// </summary>
	HasNodeOrContainerNodeControl = Visible | Sortable,
}

[Flags]
internal enum EditFlag
{
	None = 0,
	Internal = 1,
	SupportHtml = 2,
	WordWrap = 4,
	FixedContentAlign = 8,
	FixedPadding = 16,
	ExcludeFromSelection = 32,
	PaddingAffectMeasuring = 64,
	DrawPriority = 128,
	Editable = 256,
}

[Flags]
internal enum DrawFlags
{
	None = 0,
	ForceAntialias = 1,
	Unfocused = 4,
	IsCustomLocation = 8,
	NoWrapText = 16,
	TreeColumnOUT = 32,
}

[Flags]
internal enum ParentChangeFlags : uint
{
	None = 0u,
	FullExpand = 1u,
}

/// <summary>
/// Each action has alias names (SortOrder, SortOrderChanged and SortOrderChanging are all 9), and
/// C# rejects duplicate case values, so a switch can list only one name per value; the enum alone
/// cannot separate a changing notice from a changed one.
/// </summary>
internal enum ColumnAction
{
	Invalidated = 0,
	ColumnChanged = Invalidated,
	Added = 1,
	ColumnInserting = Added,
	Removed = 2,
	ColumnRemoving = Removed,
	IndexChanged = 3,
	ColumnMoving = IndexChanged,
	IdChanged = 4,
	Id = IdChanged,
	WidthChanged = 5,
	Width = WidthChanged,
	VisibleChanged = 6,
	Visibility = VisibleChanged,
	AutoSizeChanged = 7,
	AutoSize = AutoSizeChanged,
	FillFreeSpaceChanged = 8,
	FillFreeSpace = FillFreeSpaceChanged,
	SortOrderChanged = 9,
	SortOrder = SortOrderChanged,
	SortOrderChanging = SortOrderChanged,
}

// The scroll timer's job: the drag-and-drop callers name it None, the selection-rectangle callers SelectionRectangle.
internal enum InvalidateKind
{
	None = 0,
	/// <summary>
	/// Scroll and None are both 0, and DragOver and SelectionRectangle are both 1.
	/// </summary>
	Scroll = None,
	SelectionRectangle = 1,
	DragOver = SelectionRectangle,
}

/// <summary>
/// Plain numbered modes, not flags, so only one holds at a time.
/// </summary>
internal enum DisplayMode
{
	None = 0,
	Normal = None,
	SelectionPending = 1,
	Selecting = 2,
	/// <summary>
	/// SelectionRectangle and RectangleSelection both equal Selecting (2).
	/// </summary>
	SelectionRectangle = Selecting,
	RectangleSelection = Selecting,
	Drag = 3,
}

internal enum StateKey
{
	/// <summary>
	/// No member here uses 2, 3, 4 or 9.
	/// </summary>
	AnchorNode = 0,
	AutoCheckChildNodes = 1,
	// a node moving to another parent: NodeCollection.InsertItem sets it under this name, the binding code reads the other
	ClearSelection = AutoCheckChildNodes,
	MouseDownNode = 5,
	MouseDownNodeControl = 6,
	// EditableControl.CanStartEdit reads under these names what the mouse handlers store under the others.
	FocusedControl = MouseDownNodeControl,
	MouseDownNodeWasSelected = 7,
	IsMouseOver = MouseDownNodeWasSelected,
	SkippedSelectionNode = 8,
	SuppressNextMouseUpSelection = 10,
	/// <summary>
	/// SuppressNextMouseAction and SuppressNextMouseUpSelection are the same key, 10.
	/// </summary>
	SuppressNextMouseAction = SuppressNextMouseUpSelection,
}

internal enum ColumnAutoSizeCommand
{
	Refresh = 0,
	Visibility = 1,
}

/// <summary>
/// Expanded is 4; no member takes 1 or 2.
/// </summary>
[Flags]
internal enum NodeInitFlags
{
	None = 0,
	Expanded = 4,
}

/// <summary>
/// Keys for EventStore slots; aliases share one slot (ColumnAdded and ColumnInserted are both 43),
/// so adding under one name and fetching under the other reaches the same handlers. No member takes
/// 9.
/// </summary>
internal enum EventKey
{
	NodeExpanding = 0,
	NodeExpanded = 1,
	NodeInserted = 2,
	NodeRemoved = 3,
	NodeIndexChanged = 4,
	SelectionChanging = 5,
	SelectionChanged = 6,
	FocusedNodeChanged = 7,
	FocusChanged = FocusedNodeChanged,
	HotNodeChanged = 8,
	VertScrollPosChanged = 10,
	TopNodeChanged = VertScrollPosChanged,
	HorzScrollPosChanged = 11,
	NodeCheckStateChanging = 12,
	NodeCheckStateChanged = 13,
	NodeEditing = 14,
	NodeEdited = 15,
	NodeEditValidate = 16,
	NodeEditorShown = 17,
	NodeEditorHidden = 18,
	NodeEditorAdjust = 19,
	GetDynamicImage = 20,
	FilterDragNodeControl = 21,
	FilterNodeControl = 22,
	DragStarting = 23,
	DragGetImage = 24,
	LinkClicked = 25,
	NodeButtonClicked = 26,
	NodeComboBoxGetItems = 27,
	NodeControlColumnSpan = 28,
	NodeControlFormatValue = 29,
	NodeControlValueGet = 30,
	NodeControlValueSet = 31,
	NodeStyleGetColor = 32,
	NodeStyleGetColorGradient = 33,
	NodeStyleGetFont = 34,
	NodePostCompareAudit = 35,
	IsGroupNodes = 36,
	MeasureNodeControl = 37,
	MeasureNodeControlCustomArea = 38,
	PaintNodeControl = 39,
	PaintNodeControlCustomArea = 40,
	PaintRowBackground = 41,
	PaintSummaryBackground = 42,
	ColumnInserted = 43,
	ColumnAdded = ColumnInserted,
	ColumnRemoved = 44,
	ColumnIndexChanging = 45,
	ColumnIndexChanged = 46,
	ColumnSortOrderChanging = 47,
	ColumnSortOrderChanged = 48,
	ColumnVisibilityChanged = 49,
	ColumnVisibleChanged = ColumnVisibilityChanged,
	ColumnWidthChanged = 50,
	DataSourceChanged = 51,
	ThemeManagerChanging = 52,
	ThemeManagerChanged = 53,
	LocalizeText = 54,
	KeyDown = 55,
	KeyUp = 56,
	MouseDown = 57,
	MouseUp = 58,
	MouseDoubleClick = 59,
	TooltipPopup = 60,
	TooltipTextNeeded = TooltipPopup,
	cNodePopulating = 61,
	TreeDataNodePopulating = cNodePopulating,
	cNodeControlPopulating = 62,
	cColumnPopulating = 63,
	cFormatSummaryValue = 64,
	cPaintSummary = 65,
	cSummaryCreated = 66,
	cShowingColumnMenu = 67,
	cNcPopupShowing = 68,
	cNcPopupShown = 69,
	cNcPopupHide = 70,
}

/// <summary>
/// Keeps one multicast delegate per key in a dictionary, so listeners for many events cost nothing
/// for keys that have none.
/// </summary>
internal sealed class EventStore<TKey>
{
	private readonly Dictionary<TKey, Delegate> handlers = new Dictionary<TKey, Delegate>();

	/// <summary>
	/// For a new key TryGetValue leaves current null, and Delegate.Combine(null, handler) returns
	/// handler, so the first add needs no special case; adding the same handler twice stores it
	/// twice and it then runs twice.
	/// </summary>
	public void AddHandler(TKey key, Delegate handler)
	{
		Delegate current;
		handlers.TryGetValue(key, out current);
		handlers[key] = Delegate.Combine(current, handler);
	}

	public void RemoveHandler(TKey key, Delegate handler)
	{
		Delegate current;
		if (handlers.TryGetValue(key, out current))
		{
			// Delegate.Remove takes out the last occurrence of handler in the invocation list and
			// returns the list unchanged if handler is not in it.
			current = Delegate.Remove(current, handler);
			// When the last handler goes, the key is removed, so later lookups get null instead of
			// an empty entry.
			if (current == null)
			{
				handlers.Remove(key);
			}
			else
			{
				handlers[key] = current;
			}
		}
	}

	/// <summary>
	/// Returns null when the key has no handlers or when the stored delegate is not a T, since the
	/// as cast yields null instead of throwing.
	/// </summary>
	public T ResolveHandler<T>(TKey key) where T : class
	{
		Delegate current;
		handlers.TryGetValue(key, out current);
		return current as T;
	}

	/// <summary>
	/// GetHandler, Get and bcs are the same lookup as ResolveHandler under other names.
	/// </summary>
	public T GetHandler<T>(TKey key) where T : class
	{
		return ResolveHandler<T>(key);
	}

	public T Get<T>(TKey key) where T : class
	{
		return ResolveHandler<T>(key);
	}

	public T bcs<T>(TKey key) where T : class
	{
		return ResolveHandler<T>(key);
	}
}
