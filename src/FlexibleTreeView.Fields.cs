/*
 * Holds the instance state of a Windows Forms tree control and contains no logic of its own. Its
 * fields cover painting, mouse and drag tracking, timers, selection, editing, filtering, columns,
 * node styles, scroll bars and tooltips. Every field except Root is marked
 * DebuggerBrowsable(Never), so debugger variable windows hide them. Readonly fields are assigned
 * only during construction and keep that object for the control's lifetime, while the others can
 * be replaced at any time. Internal fields are reachable from the whole assembly with no property
 * wrapper, so writes to them run no validation or change notification.
 */
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.Components.ScrollBars;
using QuataVik.FlexibleTreeView.Components.Tooltips;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.DragDrop;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Nodes.Styles;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summaries.Collections;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Themes;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView
{
[Serializable, Description("Displays hierarchical data."), DesignerCategory("Component"), Designer("QuataVik.FlexibleTreeView.Design.Designers.TreeView.TreeviewDesigner, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811"), DefaultProperty("NodeControls"), PropertyTab("QuataVik.FlexibleTreeView.Design.Designers.TreeView.TreeviewPropGridEventsTab, QuataVik.FlexibleTreeView.Design.Client, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", PropertyTabScope.Component), LicenseProvider(typeof(ServiceLicenseProvider)), ToolboxBitmap(typeof(FlexibleTreeView), "toolbox.bmp"), ToolboxItem(true)]
public partial class FlexibleTreeView : Control, IMessageFilter
{
	/// <summary>
	/// IContainer is the Windows Forms type that groups child components so they can be disposed
	/// together.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IContainer components;

	/// <summary>
	/// Typed as object, so it accepts a value of any type, and value types stored here are boxed.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private object pendingValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool hasPendingRedraw;

	/// <summary>
	/// Both BitFlags fields are readonly, so the field itself cannot be reassigned after
	/// construction.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly BitFlags stateFlags;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly BitFlags measureCache;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Pen focusPen;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int paintSuspendCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isPainting;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isMouseDown;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isInitializing;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isLoaded;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isCheckingDrag;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isRefreshing;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool hasFocusChange;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NodeRef hitInfo;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isSelectingRange;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int clickCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private INodeMetrics boundsCalculator;

	/// <summary>
	/// Eight timers are readonly and fixed for the control's lifetime: autoScroll, tooltip,
	/// autoExpand, autoCollapse, animation, click, scroll and drag. The edit, idle and resize
	/// timers are not readonly and can be swapped.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Timer autoScrollTimer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Timer tooltipTimer;

	/// <summary>
	/// Three separate DrawContext instances are held (drawContext, hotDrawContext, drawContext2),
	/// and none of them can be reassigned after construction.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly DrawContext drawContext;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly DrawContext hotDrawContext;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly DrawContext drawContext2;

	/// <summary>
	/// Rectangle is a value type, so until assigned this field, dirtyRect and nodeDisplayBounds all
	/// hold Rectangle.Empty (all four values zero).
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Rectangle clipBounds;

	/// <summary>
	/// Internal and mutable, so any type in the assembly can replace this RangeSet directly.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal RangeSet PaintState;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal DisplayMode HitTester;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int dropIndex;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Node anchorNode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int focusedIndex;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NodeRef dropTarget;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int visibleCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private eNodeSelectionMode selectionMode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int dragStartIndex;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Point lastDragPoint;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int lastDragKeyState;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Timer autoExpandTimer;

	/// <summary>
	/// The volatile modifier makes every read see the latest write from any thread. It does not
	/// make a read-modify-write sequence such as an increment atomic.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private volatile int pendingInvalidations;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Timer autoCollapseTimer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Timer editTimer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DragDropState dragState;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int dragOffset;

	/// <summary>
	/// Holds a TreeNodeSelectionHandler, and the four readonly fields below hold column and
	/// hot-style behaviour objects. All five are fixed once the constructor finishes.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TreeNodeSelectionHandler scrolling;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly KeyboardHandler keyHandler;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly HotNodeStyleProvider mouseHandler;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly ColumnHeaderBehavior defaultMouseHandler;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly ColumnResizeBehavior animator;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly ColumnDragController autoScroller;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TreeColumnHandler hotkeys;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ChangeTracker changes;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Timer animationTimer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Node clickedNode;

	/// <summary>
	/// activeEditor and the editor field further down are two independent EditableControl
	/// references. Nothing in these declarations links them, so each must be set and cleared on its
	/// own.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EditableControl activeEditor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Timer clickTimer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Timer scrollTimer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Timer dragTimer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int pageSize;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int pageIndex;

	/// <summary>
	/// A delegate that decides per node; while it is null, invoking it directly throws
	/// NullReferenceException, so callers must check for null first.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Func<Node, bool> nodeFilter;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int pendingCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isFiltering;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isSorting;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal eNodeFilterMode FilterMode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly NodeLayoutHelper filterController;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal NodeControlProvider Selector;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private eNodeControlFilterMode controlFilterMode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private UpdateFlags stateStore;

	/// <summary>
	/// Values are stored as object keyed by StateKey, so value types are boxed and readers must
	/// cast back to the stored type.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal LookupDictionary<StateKey, object> Values;

	/// <summary>
	/// DragOrigin and DragCurrent are internal Point structs that start at (0,0) and can be written
	/// from anywhere in the assembly.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal Point DragOrigin;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal Point DragCurrent;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Node hoverNode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NodeControl hotControl;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TreeOptions options;

	/// <summary>
	/// The column and node-control collections are readonly: their contents may change, but the
	/// collection objects themselves are never replaced.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TreeColumnCollection columns;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly DragDropOptions dragOptions;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly NodeControlCollection nodeControls;

	/// <summary>
	/// The focused, selected and hot styles can be reassigned, while the soft-selected style below
	/// is readonly.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FocusedNodeStyle focusedStyle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private SelectedNodeStyle selectedStyle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private HotNodeStyle hotStyle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly SoftSelectedNodeStyle softSelectedStyle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BackgroundSettings background;

	/// <summary>
	/// Both scroll bars are typed through IScrollBarControl, so any implementation of that
	/// interface can be plugged in.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IScrollBarControl horizontalScrollBar;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IScrollBarControl verticalScrollBar;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TextStyle text;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TreeviewSummaries summaries;

	/// <summary>
	/// Root is a public readonly field, so callers can use the root node but never replace it.
	/// Browsable(false) hides it from the property grid, and DesignerSerializationVisibility.Hidden
	/// keeps the designer from writing it to generated code.
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public readonly RootNode Root;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EditorRepositoryHolder editorRepository;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EditableControl editor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NodeControlFilter controlFilter;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Node focusNode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Node dragNode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Rectangle dirtyRect;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Rectangle nodeDisplayBounds;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ThemeManager activeThemeManager;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CompareNodesHandler comparer;

	/// <summary>
	/// Revision is a plain internal int with no volatile modifier, unlike pendingInvalidations.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int Revision;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Timer idleTimer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Timer resizeTimer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Node lastSelectedNode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NodeControl pressedControl;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TreeColumn resizingColumn;

	/// <summary>
	/// The binding provider and tooltip settings are readonly, while the tooltip provider below can
	/// be swapped for any ITooltipProvider implementation.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly BindingProvider bindingProvider;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TooltipSettings tooltipOptions;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ITooltipProvider tooltipProvider;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private AboutInfo debugOverlay;
}
}
