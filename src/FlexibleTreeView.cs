/*
 * Partial class of a columned tree control that sets up its state and reacts to column changes.
 * The constructor builds option flags, helpers, node styles, timers and scroll bars. OnColumnEvent
 * is the single handler for column actions: it re-measures nodes, refits and auto-sizes columns,
 * then raises the matching registered event. Auto-sizing measures each visible node control in a
 * column across the nodes given or the root's expanded nodes. While painting is suspended, full
 * auto-size requests are queued rather than run. dragOffset goes up and down as auto-size columns
 * appear and vanish, and GetAutoSizeColumnOf looks nothing up while it is zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Components.ScrollBars;
using QuataVik.FlexibleTreeView.Components.Tooltips;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.DragDrop;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Events.Nodes;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.Exceptions;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Nodes.Styles;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Themes.ResourceCollections;

namespace QuataVik.FlexibleTreeView
{
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		/// <summary>
		/// Per-node level values, keyed by node instance.
		/// </summary>
		private Dictionary<Node, int> nodeLevels = new Dictionary<Node, int>();

		private Cursor currentCursor = Cursors.Default;

		/// <summary>
		/// Per-node height values, keyed by node instance; the reference is fixed, so entries can
		/// only be changed, not the map replaced.
		/// </summary>
		private readonly Dictionary<Node, int> nodeHeights = new Dictionary<Node, int>();

		private eNodeHighlightMode highlightMode = eNodeHighlightMode.Partial;

		private eHoverStyle hoverStyle = eHoverStyle.Standard;

		/// <summary>
		/// -1 means no column; the other column-id fields below use the same convention.
		/// </summary>
		private int hoverColumnId = -1;

		private readonly Dictionary<Node, int> autoCollapseTimes = new Dictionary<Node, int>();

		/// <summary>
		/// One column context, created in the Normal visual state, held for the life of the
		/// control.
		/// </summary>
		private readonly ColumnContext columnContext = new ColumnContext(eColumnVisualState.Normal, false);

		/// <summary>
		/// Columns whose full auto-size was requested while paintSuspendCount was above zero.
		/// ResizeColumn adds each column at most once, and it skips node-limited resizes for any
		/// column already in this list.
		/// </summary>
		private readonly IList<TreeColumn> pendingAutoSizeColumns = new List<TreeColumn>();

		private eNodeExpansionMode expansionModeSingle = eNodeExpansionMode.OnDoubleClick;

		private eNodeExpansionMode expansionModeDouble = eNodeExpansionMode.OnDoubleClick;

		private DashStyle gridDashStyle = DashStyle.Dot;

		/// <summary>
		/// Node lookup keyed by integer id, visible to the rest of the assembly.
		/// </summary>
		internal IDictionary<int, Node> nodeControlsById = new Dictionary<int, Node>();

		private int dragColumnId = -1;

		/// <summary>
		/// Each event-args field is readonly and built once, so every use goes through that one
		/// instance per control.
		/// </summary>
		private readonly NodeFontEventArgs nodeFontArgs = new NodeFontEventArgs(null, null);

		private readonly NodeColorEventArgs nodeColorArgs = new NodeColorEventArgs(null, null);

		private readonly NodeColorGradientEventArgs nodeColorGradientEventArgs = new NodeColorGradientEventArgs(null);

		private readonly NodeControlDrawEventArgs nodeControlDrawArgs = new NodeControlDrawEventArgs();

		private readonly MeasureObjectEventArgs measureObjectArgs = new MeasureObjectEventArgs();

		private readonly FilterNodeControlEventArgs filterNodeControlEventArgs = new FilterNodeControlEventArgs();

		private readonly GroupNodeEventArgs groupNodeEventArgs = new GroupNodeEventArgs();

		private readonly NodeControlValueEventArgs nodeControlValueArgs = new NodeControlValueEventArgs();

		/// <summary>
		/// Default layout sizes in pixels.
		/// </summary>
		private int defaultRowHeight = 28;

		private int defaultIndentWidth = 22;

		private string defaultText = "\\"; // PathSeparator, DefaultValue("\\")

		private int defaultMaxWidth = 600;

		private int dragScrollMargin = 5;

		private int dragScrollStep = 15;

		private eBorder borderStyle = eBorder.All;

		private readonly StateImagesCollection stateImages = new StateImagesCollection();

		private int minColumnWidth = 150;

		private int cellPaddingX = 10;

		private int cellPaddingY = 10;

		private readonly ImageCollection images = new ImageCollection();

		private readonly ColorCollection colors = new ColorCollection();

		private readonly DragDropState dragDropState = new DragDropState();

		private readonly EventStore<EventKey> eventRegistry = new EventStore<EventKey>();

		private ControlContainerTracker controlTracker = new ControlContainerTracker();

		private int lastHotColumnId = -1;

		private int lastFocusedColumnId = -1;

		/// <summary>
		/// Static, so one instance is shared by every FlexibleTreeView in the process.
		/// UpdateFirstVisibleColumn moves its ColumnId to whichever control last changed its
		/// columns.
		/// </summary>
		internal static NodePlusMinus plusMinusControl = new NodePlusMinus();

		public FlexibleTreeView()
		{
			ResetPlaceholder();
			// Owner-drawn painting with double buffering, repainting on resize, focusable, and
			// allowing a transparent back colour.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// AllowDrop is switched on only when the OLE apartment is not MTA. If the query
			// throws, the base default stays as it was.
			try
			{
				base.AllowDrop = Application.OleRequired() != System.Threading.ApartmentState.MTA; // Mono answers Unknown
			}
			catch
			{
			}
			// Initial option bits. The handlers added next route bit changes, reads, writes and
			// combined values through the option methods of this class.
			stateFlags = new BitFlags(1073752734741ul);
			stateFlags.AddBitChangedHandler(new NodeFlagChanged(ApplyFlagOption));
			stateFlags.AddBitQueryHandler(new NodeFlagPredicate(ReadBoolOption));
			stateFlags.AddBitAssignedHandler(new NodeFlagChanging(WriteBoolOption));
			stateFlags.AddBitMapHandler(new NodeValueFunc(ReadOptionValue));
			stateFlags.AddBitsCombinedHandler(new NodeValueHandler(WriteOptionValue));
			// Options wraps the same BitFlags instance, so option properties and flag bits always
			// agree.
			options = new TreeOptions(stateFlags);
			measureCache = new BitFlags(0ul);
			bindingProvider = new BindingProvider();
			// Data-source events are hooked before a change and the tree is rebuilt after it;
			// read-only changes update editable bindings.
			DataBinding.AddDataSourceChangingHandler(new EventHandler(UnhookDataSourceEvents));
			DataBinding.AddDataSourceChangedHandler(new EventHandler(RebuildFromDataSource));
			DataBinding.AddReadOnlyChangedHandler(new EventHandler(UpdateEditableBindings));
			Values = new LookupDictionary<StateKey, object>();
			boundsCalculator = new VirtualizedLayout(this);
			filterController = new NodeLayoutHelper(this);
			// The selector gets its per-node control data from the layout helper, so
			// filterController must exist before this line.
			Selector = new NodeControlProvider(filterController.GetNodeControlData);
			focusedStyle = new FocusedNodeStyle(this);
			selectedStyle = new SelectedNodeStyle(this);
			hotStyle = new HotNodeStyle(this);
			softSelectedStyle = new SoftSelectedNodeStyle(this) { SoftSelectAction = new TreeAction(ClearHotNode) };
			dragOptions = new DragDropOptions(this);
			TooltipProvider = new TooltipProvider();
			tooltipOptions = new TooltipSettings();
			text = new TextStyle { StyleChanged = new EventHandler(OnViewUpdateRequested) };
			scrolling = new TreeNodeSelectionHandler(this);
			keyHandler = new KeyboardHandler(this);
			mouseHandler = new HotNodeStyleProvider(this);
			defaultMouseHandler = new ColumnHeaderBehavior(this);
			animator = new ColumnResizeBehavior(this);
			autoScroller = new ColumnDragController(this);
			hotkeys = new TreeColumnHandler(this);
			// changes and scrolling refer to the same object.
			changes = scrolling;
			background = new BackgroundSettings(this, new TreeAction(ViewUpdate));
			columns = new TreeColumnCollection(this);
			nodeControls = new NodeControlCollection(this);
			NodeControls.AddChangeHandler(new NodeControlChanged(HandleNodeControlChange));
			UpdateNodeLinePen();
			PaintState = new RangeSet();
			drawContext = new DrawContext(this);
			hotDrawContext = new DrawContext(this);
			drawContext2 = new DrawContext(this);
			Root = new RootNode(this);
			// Interval comes from AutoScrollDelay as it stands at construction time.
			clickTimer = new Timer { Enabled = false, Interval = AutoScrollDelay };
			InitializeLicensing();
			autoExpandTimer = new Timer { Enabled = false, Interval = DragDropOptions.AutoExpandDelay };
			autoExpandTimer.Tick += new EventHandler(OnAutoExpandTimerTick);
			autoCollapseTimer = new Timer { Enabled = false, Interval = 500 };
			autoCollapseTimer.Tick += new EventHandler(OnAutoCollapseTimerTick);
			autoScrollTimer = new Timer { Enabled = false, Interval = 300 };
			autoScrollTimer.Tick += new EventHandler(OnExpandTimerTick);
			tooltipTimer = new Timer { Enabled = false, Interval = 1000 };
			tooltipTimer.Tick += new EventHandler(OnHoverTimerTick);
			// Interval is copied from defaultMaxWidth (600), so later changes to that field do not
			// change this timer.
			animationTimer = new Timer { Enabled = false, Interval = defaultMaxWidth };
			animationTimer.Tick += new EventHandler(OnEditDelayElapsed);
			// No interval is set here, so the Windows Forms Timer default of 100 ms applies.
			idleTimer = new Timer { Enabled = false };
			idleTimer.Tick += new EventHandler(OnTooltipDelayElapsed);
			resizeTimer = new Timer { Enabled = false };
			resizeTimer.Tick += new EventHandler(OnTooltipHideElapsed);
			scrollTimer = new Timer { Enabled = false, Interval = 500 };
			scrollTimer.Tick += new EventHandler(OnSmartScrollCheck);
			dragTimer = new Timer { Enabled = false, Interval = 10 };
			dragTimer.Tick += new EventHandler(OnSmartScrollStep);
			Colors.ColorChanged += new ColorChangedEventHandler(HandleThemeCommand);
			// The scroll bars are created between BeginUpdate and EndUpdate so the layout work
			// they trigger is batched.
			BeginUpdate();
			VertScrollBar = new VerticalScrollBar();
			HorzScrollBar = new HorizontalScrollBar();
			EndUpdate();
			SetThemeSubscription(true);
			Size = new Size(200, 200);
			// The control is registered as an application message filter and sees messages before
			// they are dispatched.
			Application.AddMessageFilter(this);
		}

		// The licence the control's LicenseProvider (ServiceLicenseProvider) hands out; OnPaint draws the trial text from it.
		private void InitializeLicensing()
		{
			debugOverlay = (AboutInfo)LicenseManager.Validate(typeof(FlexibleTreeView), this);
		}

		/// <summary>
		/// Handles every column action. Some actions arrive twice, once with IsChanging true
		/// (before, and open to cancel or edit) and once after. Most paths re-measure, refit when
		/// state flag 2 is set, re-apply fill-free-space, fire the user event, then schedule a view
		/// update.
		/// </summary>
		private void OnColumnEvent(object sender, ColumnChangeArgs e)
		{
			switch (e.Action)
			{
			case ColumnAction.AutoSizeChanged:
				// Turning auto-size on re-lays out the column's editable node controls, counts the
				// column in dragOffset, and measures it at once. Turning it off only decrements
				// the counter.
				if (e.Column.AutoSize)
				{
					ApplyColumnLayout(e.Column);
					dragOffset++;
					AutoSizeColumn(e.Column);
					if (e.Column.Visible && stateFlags[2ul])
					{
						FitColumns();
					}
				}
				else
				{
					dragOffset--;
				}
				break;
			case ColumnAction.FillFreeSpaceChanged:
				// Fill-free-space is refused while AutoFitColumns is on: the flag is reset and no
				// refresh is done.
				if (e.Column.FillFreeSpace && Options.Column.AutoFitColumns)
				{
					e.Column.FillFreeSpace = false;
					break;
				}
				RefreshColumn(e.Column);
				break;
			case ColumnAction.IdChanged:
				// Before the id changes, every node control on the old id is moved to the new one,
				// so the controls stay attached to the column. Once the change is done, only the
				// control flags are refreshed.
				if (e.IsChanging)
				{
					BeginUpdate();
					foreach (NodeControl nodeControl in GetColumnNodeControls(e.Column.Id, ColumnFilter.None))
					{
						nodeControl.ColumnId = (int)e.NewValue;
					}
					EndUpdate();
					break;
				}
				RefreshControlFlags();
				break;
			case ColumnAction.IndexChanged:
			{
				IndexedColumn indexed = (IndexedColumn)e;
				// In the changing phase, subscribers may cancel the move, and the result is
				// written back to the event object.
				if (e.IsChanging)
				{
					indexed.Cancel = RaiseColumnIndexChanging(e.Column, indexed.Position);
					break;
				}
				BeginUpdate();
				UpdateFirstVisibleColumn();
				ApplyColumnLayout(e.Column);
				ApplyFillFreeSpaceColumn();
				// The event is raised inside the update block, so handlers run before the batched
				// repaint.
				TreeEventHandler<ColumnIndexChangedEventArgs> handler = eventRegistry.ResolveHandler<TreeEventHandler<ColumnIndexChangedEventArgs>>(EventKey.ColumnIndexChanged);
				if (handler != null)
				{
					handler(this, new ColumnIndexChangedEventArgs(e.Column, indexed.Level, indexed.Position));
				}
				ScheduleViewUpdate();
				EndUpdate();
				break;
			}
			case ColumnAction.Added:
			{
				RefreshControlFlags();
				ResetRowCache(-1);
				UpdateFirstVisibleColumn();
				UpdateDisplayRectangle();
				MeasureNodeTree(null, false, false);
				// A new auto-size column is counted and measured whether or not it is visible.
				// ResizeColumn then ignores it if it is hidden.
				if (e.Column.AutoSize)
				{
					dragOffset++;
					AutoSizeColumn(e.Column);
				}
				if (e.Column.Visible)
				{
					RaiseColumnSortOrderChanged(e.Column, false);
					if (stateFlags[2ul])
					{
						FitColumns();
					}
				}
				ApplyFillFreeSpaceColumn();
				ColumnActionEventHandler handler = eventRegistry.ResolveHandler<ColumnActionEventHandler>(EventKey.ColumnAdded);
				if (handler != null)
				{
					handler(this, e.Column);
				}
				ScheduleViewUpdate();
				break;
			}
			case ColumnAction.Invalidated:
				ViewUpdate();
				break;
			case ColumnAction.Removed:
			{
				RefreshControlFlags();
				ResetRowCache(-1);
				// Mirrors Added: the counter is decremented only for auto-size columns.
				if (e.Column.AutoSize)
				{
					dragOffset--;
				}
				UpdateFirstVisibleColumn();
				UpdateDisplayRectangle();
				MeasureNodeTree(null, false, false);
				if (e.Column.Visible)
				{
					RaiseColumnSortOrderChanged(e.Column, false);
					if (stateFlags[2ul])
					{
						FitColumns();
					}
				}
				ApplyFillFreeSpaceColumn();
				ColumnActionEventHandler handler = eventRegistry.ResolveHandler<ColumnActionEventHandler>(EventKey.ColumnRemoved);
				if (handler != null)
				{
					handler(this, e.Column);
				}
				ScheduleViewUpdate();
				break;
			}
			case ColumnAction.SortOrderChanged:
				// Ignored while the Sorting update flag is set. In the changing phase, a
				// subscriber can replace the new sort order or cancel, and both are copied back
				// into the event object for the caller to read.
				if (!HasStateFlag(UpdateFlags.Sorting))
				{
					if (e.IsChanging)
					{
						TreeEventHandler<ColumnSortOrderChangingEventArgs> handler = eventRegistry.ResolveHandler<TreeEventHandler<ColumnSortOrderChangingEventArgs>>(EventKey.ColumnSortOrderChanging);
						if (handler != null)
						{
							SortedTreeColumn sorted = (SortedTreeColumn)e;
							ColumnSortOrderChangingEventArgs args = new ColumnSortOrderChangingEventArgs(sorted.Column, sorted.CurrentSortOrder, sorted.Cancel);
							handler(this, args);
							sorted.CurrentSortOrder = args.NewSortOrder;
							sorted.Cancel = args.Cancel;
						}
					}
					else
					{
						RaiseColumnSortOrderChanged(e.Column, false);
					}
				}
				break;
			case ColumnAction.VisibleChanged:
			{
				RefreshControlFlags();
				RefreshNodeLayout(true);
				UpdateFirstVisibleColumn();
				UpdateDisplayRectangle();
				MeasureNodeTree(null, false, false);
				// The counter follows visibility only for auto-size columns: +1 on show with an
				// immediate measure, -1 on hide.
				if (e.Column.AutoSize)
				{
					if (e.Column.Visible)
					{
						dragOffset++;
						AutoSizeColumn(e.Column);
					}
					else
					{
						dragOffset--;
					}
				}
				RaiseColumnSortOrderChanged(e.Column, false);
				if (stateFlags[2ul])
				{
					FitColumns();
				}
				ApplyFillFreeSpaceColumn();
				ColumnActionEventHandler handler = eventRegistry.ResolveHandler<ColumnActionEventHandler>(EventKey.ColumnVisibleChanged);
				if (handler != null)
				{
					handler(this, e.Column);
				}
				ScheduleViewUpdate();
				break;
			}
			case ColumnAction.WidthChanged:
			{
				MeasureNodeTree(null, false, false);
				if (stateFlags[2ul])
				{
					FitColumns();
				}
				ApplyColumnLayout(e.Column);
				ApplyFillFreeSpaceColumn();
				ColumnActionEventHandler handler = eventRegistry.ResolveHandler<ColumnActionEventHandler>(EventKey.ColumnWidthChanged);
				if (handler != null)
				{
					handler(this, e.Column);
				}
				ScheduleViewUpdate();
				break;
			}
			default:
				break;
			}
		}

		/// <summary>
		/// Re-measures, optionally refits, re-lays out the column's controls, and repaints fully,
		/// all inside one update block.
		/// </summary>
		private void RefreshColumn(TreeColumn column)
		{
			BeginUpdate();
			MeasureNodeTree(null, false, false);
			if (stateFlags[2ul])
			{
				FitColumns();
			}
			ApplyColumnLayout(column);
			FullRepaint();
			EndUpdate();
		}

		private void UpdateFirstVisibleColumn()
		{
			TreeColumn firstVisible = Columns.FirstVisible;
			// With no visible column, the shared plus-minus control gets -1.
			plusMinusControl.ColumnId = firstVisible?.Id ?? -1;
		}

		private void ApplyColumnLayout(TreeColumn column)
		{
			// Node layout is refreshed only when some node control on this column is both visible
			// and editable.
			if (column.Id != -1 && HasColumnNodeControl(column.Id, NodeControlFilter2.Visible | NodeControlFilter2.Editable))
			{
				RefreshNodeLayout(true);
			}
		}

		/// <summary>
		/// When controlFilterMode is 0, all visible controls of the column are returned. Otherwise
		/// each one must also pass the per-node visibility test. The list is new on each call.
		/// </summary>
		internal List<NodeControl> GetNodeControlsForNode(Node node, int columnId)
		{
			List<NodeControl> result = new List<NodeControl>();
			if (controlFilterMode != 0)
			{
				foreach (NodeControl nodeControl in GetColumnNodeControls(columnId, ColumnFilter.Visible))
				{
					if (IsNodeControlVisible(node, nodeControl))
					{
						result.Add(nodeControl);
					}
				}
			}
			else
			{
				result.AddRange(GetColumnNodeControls(columnId, ColumnFilter.Visible));
			}
			return result;
		}

		/// <summary>
		/// Returns true on the first node control of the column that meets every requested filter.
		/// Visible, Sortable and Editable each narrow the match. Returns false with no node
		/// controls.
		/// </summary>
		private bool HasColumnNodeControl(int columnId, NodeControlFilter2 filter)
		{
			int count = NodeControls.Count;
			if (count == 0)
			{
				return false;
			}
			bool visibleOnly = (filter & NodeControlFilter2.Visible) != 0;
			bool sortableOnly = (filter & NodeControlFilter2.Sortable) != 0;
			bool editableOnly = (filter & NodeControlFilter2.Editable) != 0;
			for (int i = 0; i < count; i++)
			{
				NodeControl nodeControl = NodeControls[i];
				if (nodeControl.ColumnId == columnId)
				{
					bool match = !visibleOnly || nodeControl.Visible;
					if (sortableOnly && match && !nodeControl.Sortable)
					{
						match = false;
					}
					if (editableOnly && match && !nodeControl.HasFlag(EditFlag.Editable))
					{
						match = false;
					}
					if (match)
					{
						return true;
					}
				}
			}
			return false;
		}

		internal bool IsPointInHeader(Point point)
		{
			return GetHeaderBounds().Contains(point);
		}

		/// <summary>
		/// Header strip: dirtyRect with its height cut to the header space. Returns Rectangle.Empty
		/// when there is no header space.
		/// </summary>
		internal Rectangle GetHeaderBounds()
		{
			if (GetColumnHeaderSpace() > 0)
			{
				Rectangle bounds = dirtyRect;
				bounds.Height = GetColumnHeaderSpace();
				return bounds;
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// Returns null with no columns. Otherwise it returns the column holding the plus-minus
		/// control, or the first visible column if there is none.
		/// </summary>
		private TreeColumn GetPrimaryColumn()
		{
			if (Columns.Count == 0)
			{
				return null;
			}
			if (NodeControls.GetPlusMinus() != null)
			{
				return NodeControls.GetPlusMinus().Column;
			}
			return Columns.FirstVisible;
		}

		/// <summary>
		/// Returns the node control's column only while dragOffset is non-zero and that column is
		/// visible and auto-sized. Otherwise it returns null.
		/// </summary>
		private TreeColumn GetAutoSizeColumnOf(NodeControl nodeControl)
		{
			if (dragOffset != 0 && nodeControl.ColumnId != -1)
			{
				TreeColumn column = Columns.Find(nodeControl.ColumnId);
				if (column != null && column.Visible && column.AutoSize)
				{
					return column;
				}
			}
			return null;
		}

		public void AutoSizeColumn(TreeColumn column)
		{
			ResizeColumn(column, null, update: true);
		}

		/// <summary>
		/// nodes null means measure over all expanded nodes; a set means measure only those nodes.
		/// With update true and painting suspended, a full request is queued and a partial one is
		/// dropped if a full one is already queued. The measured width gets 2 pixels extra, so a
		/// measure of 118 gives 120. No write happens when the width already matches.
		/// </summary>
		private void ResizeColumn(TreeColumn column, ICollection<Node> nodes, bool update)
		{
			if (DesignMode || column == null || !Columns.Contains(column) || !column.Visible || (!column.Resizable && !column.AutoSize))
			{
				return;
			}
			if (update && paintSuspendCount > 0)
			{
				if (nodes == null)
				{
					if (!pendingAutoSizeColumns.Contains(column))
					{
						pendingAutoSizeColumns.Add(column);
					}
					return;
				}
				if (pendingAutoSizeColumns.Contains(column))
				{
					return;
				}
			}
			int num = MeasureColumnWidth(column, nodes) + 2;
			if (column.Width == num)
			{
				return;
			}
			// Auto-size columns take SetWidth; others go through the Width property.
			if (column.AutoSize)
			{
				column.SetWidth(num);
			}
			else
			{
				column.Width = num;
			}
		}

		/// <summary>
		/// Measures without resizing. Throws if the column is null or not in Columns, and returns 0
		/// for a hidden column.
		/// </summary>
		public int GetPreferableColumnWidth(TreeColumn column)
		{
			ArgumentChecks.RequireNotNull(column, "column");
			if (!Columns.Contains(column))
			{
				throw new ArgumentException("The specified column is not found in the TreeColumnCollection.");
			}
			if (!column.Visible)
			{
				return 0;
			}
			return MeasureColumnWidth(column, null);
		}

		/// <summary>
		/// The widest row wins. When nodes are given, the start value is the current width, so a
		/// partial measure can only widen the column.
		/// </summary>
		private int MeasureColumnWidth(TreeColumn column, ICollection<Node> nodes)
		{
			List<NodeControl> list = new List<NodeControl>(GetColumnNodeControls(column.Id, ColumnFilter.Visible));
			int count = list.Count;
			int num = ((nodes == null) ? 0 : column.Width);
			// Unbounded measure rectangle, so controls report their natural size.
			Rectangle bounds = new Rectangle(0, 0, int.MaxValue, int.MaxValue);
			// The first visible column without a plus-minus control still needs the level indent
			// added to each row.
			bool padding = column.VisibleIndex == 0 && NodeControls.GetPlusMinus() == null;
			List<int> list3 = new List<int>(10);
			List<int> list2 = new List<int>(10);
			// With no node set given, the root's expanded nodes are walked.
			IEnumerable<Node> expandedNodes = (IEnumerable<Node>)nodes ?? Root.ExpandedNodes;
			foreach (Node item in expandedNodes)
			{
				int num2 = 0;
				int num3 = 0;
				bool flag = false;
				list3.Clear();
				list2.Clear();
				drawContext.PrepareForNode(item, -1);
				for (int i = 0; i < count; i++)
				{
					NodeControl nodeControl2 = list[i];
					// Widths are summed in two runs: num2 before the plus-minus control, and num3
					// starting at the level indent once it is met.
					if (nodeControl2 is NodePlusMinus)
					{
						flag = true;
						num3 = CalculateNodeIndent(item.Level, true);
					}
					else if (IsNodeControlVisible(item, nodeControl2))
					{
						// A wrapping control starts a new line. The finished line's width is
						// stored and its run restarts from 0.
						if (nodeControl2.Wrap)
						{
							if (flag)
							{
								list2.Add(num3);
								num3 = 0;
							}
							else
							{
								list3.Add(num2);
								num2 = 0;
							}
						}
						drawContext.Bounds = bounds;
						int width = nodeControl2.MeasurePaddedSize(item, drawContext).Width;
						if (flag)
						{
							num3 += width;
						}
						else
						{
							num2 += width;
						}
					}
				}
				// Stored line widths are folded with the last line by ClampUpward.
				if (list3.Count > 0)
				{
					num2 = NullableValues.ClampUpward(list3, num2);
				}
				if (list2.Count > 0)
				{
					num3 = NullableValues.ClampUpward(list2, num3);
				}
				if (flag)
				{
					if (num3 > num2)
					{
						num2 = num3;
					}
				}
				else if (padding)
				{
					num2 += CalculateNodeIndent(item.Level, true);
				}
				if (num2 > num)
				{
					num = num2;
				}
			}
			return num;
		}

		/// <summary>
		/// Gets whether the HTML tags under the mouse are highlighted: only while the default selection behaviour is active and nothing is dragged.
		/// </summary>
		internal bool IsTagHighlightingEnabled()
		{
			return CanStartDragDrop();
		}

		/// <summary>
		/// Each visible auto-size column goes through AutoSizeColumn, so each one is queued while
		/// painting is suspended.
		/// </summary>
		public void AutoSizeVisibleColumns()
		{
			foreach (TreeColumn visibleColumn in Columns.VisibleColumns)
			{
				if (visibleColumn.AutoSize)
				{
					AutoSizeColumn(visibleColumn);
				}
			}
		}
	}
}
