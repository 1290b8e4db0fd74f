/*
 * Exposes the tree view's appearance and behavior settings, plus read-only views of its nodes,
 * focus, hover and selection. Setters clamp or check their input and store it in a backing field.
 * They then refresh the display through column auto-size, a frame change, or an immediate or
 * scheduled view update. Row-based properties turn rows into nodes with GetNodeByRow, using
 * DisplayRevision as the first displayed row and PaintState as the set of selected row ranges.
 * Summaries, the editor repository and the control filter are created on first read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Security;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Themes.ResourceCollections;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Components.ScrollBars;
using QuataVik.FlexibleTreeView.Summaries;
using QuataVik.FlexibleTreeView.Summaries.Collections;
using QuataVik.FlexibleTreeView.Components;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.Text;
namespace QuataVik.FlexibleTreeView
{
	/// <summary>
	/// Represents a Flexible Treeview control which allows us to load and manipulete with hierarchical data.
	/// </summary>
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		/// <summary>
		/// Gets or sets the indentation amount in pixels for root nodes in the treeview.
		/// </summary>
		/// <value>
		/// The RootIndent. The default is 5.
		/// </value>
		[Localizable(true), Category("Appearance"), DefaultValue(5), Description("Gets or sets the indentation amount in pixels for root nodes in the treeview.")]
		public int RootIndent
		{
			get
			{
				return dragScrollMargin;
			}
			// Negative values are stored as 0, so setting -3 stores 0. Only a real change calls
			// HandleColumnAutoSizeCommand with Refresh, which recomputes column widths for the new
			// root indent.
			set
			{
				if (value < 0) value = 0;
				if (dragScrollMargin != value)
				{
					dragScrollMargin = value;
					HandleColumnAutoSizeCommand(ColumnAutoSizeCommand.Refresh);
				}
			}
		}
		/// <summary>
		/// Gets or sets the indentation amount in pixels for the every child node in the treeview.
		/// </summary>
		/// <value>
		/// The NodeIndent. The default is 15.
		/// </value>
		[Localizable(true), Category("Appearance"), DefaultValue(15), Description("Gets or sets the indentation amount in pixels for the every child node in the treeview.")]
		public int NodeIndent
		{
			get
			{
				return dragScrollStep;
			}
			// Clamped and applied like RootIndent: negative values become 0, and only a change
			// triggers the column auto-size refresh.
			set
			{
				if (value < 0) value = 0;
				if (dragScrollStep != value)
				{
					dragScrollStep = value;
					HandleColumnAutoSizeCommand(ColumnAutoSizeCommand.Refresh);
				}
			}
		}
		/// <summary>
		/// The value is kept in currentCursor only while IsSettingCursor() returns false, so
		/// cursors assigned while that returns true are not remembered as the control's own cursor.
		/// </summary>
		public override Cursor Cursor { get { return base.Cursor; } set { base.Cursor = value; if (!IsSettingCursor()) currentCursor = value; } }
		/// <summary>
		/// Follows the designer ShouldSerialize convention: Border is written to designer code only
		/// when it differs from eBorder.All.
		/// </summary>
		private bool ShouldSerializeBorder()
		{
			return Border != eBorder.All;
		}
		[Description("Gets or sets the treeview border visible sides."), Category("Appearance"), Editor("QuataVik.FlexibleTreeView.Design.Editors.BorderEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public eBorder Border
		{
			set
			{
				// ApplyFrameChanged runs only when the new sides differ from the stored ones, so
				// assigning the same value causes no frame update.
				if (!borderStyle.Equals(value))
				{
					borderStyle = value;
					ApplyFrameChanged();
				}
			}
			get
			{
				return borderStyle;
			}
		}
		/// <summary>
		/// The collection is written to designer code only when it holds at least one image.
		/// </summary>
		private bool ShouldSerializeStateImages()
		{
			return !StateImages.IsEmpty();
		}
		[TypeConverter(typeof(ExpandableObjectConverter)), Category("Appearance"), Description("Get the images that describes the node or treeview different states that are used by NodeImage node control when UseStateImages property is enabled."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public StateImagesCollection StateImages
		{
			get
			{
				return stateImages;
			}
		}
		/// <summary>
		/// The setter compares references, so it repaints only when a different BackgroundSettings
		/// instance is assigned; edits made inside the same instance do not pass through it.
		/// </summary>
		[Description("Gets or sets the treeview background settings."), Category("Appearance"), TypeConverter(typeof(ExpandableObjectConverter)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BackgroundSettings Background { get { return background; } set { if (background != value) { background = value; ViewUpdate(); } } }
		[Description("Gets or sets the treeview vertical scroll bar control."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("Appearance")]
		public IScrollBarControl VertScrollBar
		{
			get
			{
				return horizontalScrollBar;
			}
			// Null is rejected. The previous bar's ValueChanged and MouseLeave handlers are
			// removed and it is taken out of Controls before the new bar is wired, so the old bar
			// no longer drives scrolling. The width comes from the system scroll bar width.
			// UpdateDisplayRectangle is called only when verticalScrollBar is also set, so the
			// first of the two scroll bar assignments skips it.
			set
			{
				ArgumentChecks.RequireNotNull(value, ResourceStrings.afh(-552959144));
				if (horizontalScrollBar != value)
				{
					if (horizontalScrollBar != null)
					{
						horizontalScrollBar.ValueChanged -= OnVerticalScrollValueChanged;
						horizontalScrollBar.Control.MouseLeave -= CheckMouseOutsideDisplay;
						Controls.Remove(horizontalScrollBar.Control);
					}
					horizontalScrollBar = value;
					horizontalScrollBar.Width = SystemInformation.VerticalScrollBarWidth;
					horizontalScrollBar.ValueChanged += OnVerticalScrollValueChanged;
					horizontalScrollBar.Control.MouseLeave += CheckMouseOutsideDisplay;
					Controls.Add(horizontalScrollBar.Control);
					if (verticalScrollBar != null) UpdateDisplayRectangle();
					ScheduleViewUpdate();
				}
			}
		}
		[Browsable(false), Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets the treeview horizontal scroll bar control.")]
		public IScrollBarControl HorzScrollBar
		{
			get
			{
				return verticalScrollBar;
			}
			// Mirrors the VertScrollBar setter with the roles swapped. Assigning the same instance
			// returns at once, the height comes from the system setting, and the display rectangle
			// is updated only when horizontalScrollBar already exists.
			set
			{
				ArgumentChecks.RequireNotNull(value, ResourceStrings.afh(-552959144));
				if (verticalScrollBar == value) return;
				if (verticalScrollBar != null)
				{
					verticalScrollBar.ValueChanged -= this.OnHorizontalScrollChanged;
					verticalScrollBar.Control.MouseLeave -= CheckMouseOutsideDisplay;
					Controls.Remove(verticalScrollBar.Control);
				}
				verticalScrollBar = value;
				verticalScrollBar.Height = SystemInformation.HorizontalScrollBarHeight;
				verticalScrollBar.ValueChanged += this.OnHorizontalScrollChanged;
				verticalScrollBar.Control.MouseLeave += CheckMouseOutsideDisplay;
				Controls.Add(verticalScrollBar.Control);
				if (horizontalScrollBar != null) UpdateDisplayRectangle();
				ScheduleViewUpdate();
			}
		}
		[Description("Gets or sets a text content style."), Category("Appearance"), TypeConverter(typeof(ExpandableObjectConverter)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TextStyle TextStyle { get { return text; } }
		/// <summary>
		/// The text style is written to designer code only when it is not empty.
		/// </summary>
		private bool ShouldSerializeTextStyle()
		{
			return !TextStyle.IsEmpty();
		}
		[Description("Gets or sets how long (in milliseconds) to wait before scroll the treeview when the mouse pointer is near to borders."), Category("Behavior"), DefaultValue(150)]
		public int AutoScrollDelay
		{
			get
			{
				return minColumnWidth;
			}
			// Values of zero or less are stored as 1, and the stored value is copied to
			// clickTimer.Interval, because a Windows Forms timer does not accept an interval below
			// 1. For example, setting 0 stores 1 and sets the interval to 1. The comparison uses
			// the raw value, so setting 0 while 1 is stored assigns 1 again.
			set
			{
				if (minColumnWidth != value)
				{
					minColumnWidth = value > 0 ? value : 1;
					clickTimer.Interval = minColumnWidth;
				}
			}
		}
		[Description("Gets or sets the value that is used to control the smart vertical scroll speed."), Category("Behavior"), DefaultValue(10)]
		public int SmartVerticalScrollSpeedFactor
		{
			get
			{
				return cellPaddingX;
			}
			// The value is stored as given, with no range check.
			set
			{
				cellPaddingX = value;
			}
		}
		[Description("Gets or sets the amount of rows to scroll when the PageUp or PageDown keys was pressed."), Category("Behavior"), DefaultValue(10)]
		public int PageScrollRowCount
		{
			get
			{
				return cellPaddingY;
			}
			// Values below 1 are raised to 1, so setting 0 or -5 stores 1 and PageUp or PageDown
			// always moves at least one row.
			set
			{
				if (value < 1) value = 1;
				cellPaddingY = value;
			}
		}
		[Category("Theme"), Description("Gets the treeview personal images collection which can override the global theme manager's images."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), TypeConverter(typeof(ExpandableObjectConverter))]
		public ImageCollection Images { get { return images; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Theme"), Description("Gets the treeview personal colors collection which can override the global theme manager's colors."), TypeConverter(typeof(ExpandableObjectConverter))]
		public ColorCollection Colors { get { return colors; } }
		/// <summary>
		/// Created on the first read with this tree as its owner, so reading this property never
		/// yields null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Appearance"), Description("Gets the treeview summaries."), TypeConverter(typeof(ExpandableObjectConverter))]
		public TreeviewSummaries Summaries { get { return summaries == null ? summaries = new TreeviewSummaries(this) : summaries; } }
		/// <summary>
		/// Checks the field before the property, so asking whether to serialize never creates the
		/// summaries object. It returns true when any of the three kinds of summary exists.
		/// </summary>
		private bool ShouldSerializeSummaries() { return summaries != null && (Summaries.HasTreeviewSummaries() || Summaries.HasNodesSummaries() || Summaries.HasNodeSummary()); }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Node.NodeCollection Nodes { get { return Root.Nodes; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Node FirstVisibleNode
		{
			// Resolves the node at row DisplayRevision, the first displayed row.
			get
			{
				return GetNodeByRow(DisplayRevision);
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Node LastVisibleNode
		{
			// Uses the value of GetVisibleRowCount directly as a row index.
			get
			{
				return GetNodeByRow(GetVisibleRowCount());
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int VisibleNodesCount
		{
			// Counts rows inclusively from DisplayRevision to the value of GetVisibleRowCount. For
			// rows 4 through 13 this gives 13 - 4 + 1 = 10.
			get
			{
				int x = GetVisibleRowCount();
				return x - DisplayRevision + 1;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int LastRow { get { return Root.ExpandedChildrenCount - 1; } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Node LastNode { get { return GetNodeByRow(LastRow); } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool IsEmpty { get { return !Root.HasChildren; } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public EditorRepositoryHolder EditorRepository
		{
			get
			{
				// Created lazily on the first read, with false passed to the
				// EditorRepositoryHolder constructor.
				return editorRepository == null ? editorRepository = new EditorRepositoryHolder(false) : editorRepository;
			}
		}
		[Browsable(false)]
		public EditableControl CurrentEditor
		{
			get
			{
				return editor;
			}
		}
		/// <summary>
		/// Sets the editor behind the read-only CurrentEditor property.
		/// </summary>
		private void SetCurrentEditor(EditableControl x)
		{
			editor = x;
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public NodeControlFilter NodeControlFilter
		{
			get
			{
				// The onCleared handler is attached only when the filter is created, so it is
				// subscribed once and clearing the filter calls ResetFilterAndRepaint.
				if (controlFilter == null)
				{
					controlFilter = new NodeControlFilter();
					controlFilter.onCleared += ResetFilterAndRepaint;
				}
				return controlFilter;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Node FocusedNode
		{
			// Reassigning the focused node does nothing. A non-null node must belong to this tree
			// and its row must already be selected, or ArgumentException is thrown, so callers
			// select before focusing. The old and new rows are refreshed within BeginUpdate and
			// EndUpdate. When stateFlags bit 64 is set, CollapseFocusedOrAll runs. With no columns
			// and an expand control, a re-measure can schedule an update. FocusChanged is raised
			// unless SuppressEvents is set. Columns are auto-sized when focus is cleared or the
			// node's style has its own font.
			set
			{
				if (focusNode == value) return;
				if (value != null)
				{
					if (!IsTreeNode(value)) throw new ArgumentException(ResourceStrings.afh(-552955019));
					if (!IsRowSelected(value.Row)) throw new ArgumentException(ResourceStrings.afh(-552955055));
				}
				Node o = focusNode;
				focusNode = value;
				BeginUpdate();
				if (o != null) RefreshNodeRow(o, -1);
				if (focusNode != null) RefreshNodeRow(focusNode, -1);
				if (stateFlags[64ul] && focusNode != null)
					CollapseFocusedOrAll();
				if (Columns.Count == 0 && UsesExpandControl() && MeasureNodeTree(null, false, false)) ScheduleViewUpdate();
				TreeEventHandler e = eventRegistry.bcs<TreeEventHandler>(EventKey.FocusChanged);
				if (e != null && !HasStateFlag(UpdateFlags.SuppressEvents)) e(this);
				if (focusNode == null || (focusNode.HasStyle() && focusNode.Style.Font != null)) AutoSizeVisibleColumns2();
				ViewUpdate();
				EndUpdate();
			}
			get
			{
				return focusNode;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Node SelectedNode
		{
			set
			{
				// Assigning the node that is already focused returns at once. Otherwise
				// ValidateSelectionChange can refuse the change. When it allows it, every row
				// except value.Row is deselected, the node is selected, and it is scrolled into
				// view. Assigning null clears the whole selection.
				if (value != null && FocusedNode == value) return;
				if (value != null)
				{
					if (ValidateSelectionChange(value, NodeRef.Select))
					{
						BeginUpdate();
						DeselectRows(false, false, value.Row);
						TrySelectNode(value, false, true, true);
						value.EnsureVisible();
						EndUpdate();
					}
				}
				else
					DeselectRows(true, true, -1);
			}
			get
			{
				// The focused node wins. With no focus, the lowest selected row is used, and null
				// is returned when nothing is selected.
				return FocusedNode ?? FirstSelectedNode;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Node HotNode
		{
			get
			{
				return dragNode;
			}
			private set
			{
				// A change always ends in ViewUpdate. The previous hot row is repainted only under
				// SoftSelect hover or when ShouldPaintNodes() is true, and a failed TrySoftSelect
				// clears the hot node again.
				if (dragNode != value)
				{
					Node o = dragNode;
					dragNode = value;
					if (hoverStyle == eHoverStyle.SoftSelect || ShouldPaintNodes())
					{
						if (o != null) RefreshNodeRow(o, -1);
						if (!SoftSelectedNodeStyle.TrySoftSelect()) ClearHotNode();
						ReapplyEditor();
					}
					ViewUpdate();
				}
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Node FirstSelectedNode
		{
			get
			{
				// Returns the node at the lowest selected row held by PaintState, or null when
				// there is no selection.
				return HasSelection ? GetNodeByRow(PaintState.GetMinStart()) : null;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Node LastSelectedNode
		{
			get
			{
				// Returns the node at the highest selected row held by PaintState, or null when
				// there is no selection.
				return HasSelection ? GetNodeByRow(PaintState.GetMaxEnd()) : null;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEnumerable<Node> SelectedNodes
		{
			get
			{
				return new NodeEnumerator(-2) { owner = this };
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<Node> SelectedNodesList
		{
			get
			{
				// Copies the selected nodes into a new list on every read, so later selection
				// changes do not alter a list already returned.
				List<Node> l = new List<Node>(SelectedNodes);
				return l;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int SelectedNodesCount
		{
			get
			{
				// Adds up the lengths of all selected row ranges in PaintState.
				return PaintState.GetTotalLength();
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HasSelection { get { return !PaintState.IsEmpty(); } }
		[Browsable(false)]
		public bool HasSimpleSelection { get { return HasSelection && PaintState.GetMinStart() == PaintState.GetMaxEnd(); } }
	}
}
