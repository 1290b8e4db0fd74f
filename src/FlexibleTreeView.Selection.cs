/*
 * Manages row selection, focus, drag selection and sorting for the tree view, plus the height of
 * group summaries. Selected rows are stored as row indexes in PaintState, and almost every
 * selection path reads or changes that set. Most paths follow the same order: check each node
 * change with ValidateSelectionChange, change PaintState, notify the node through OnChanged,
 * repaint, then raise SelectionChanged. Bulk changes are wrapped in BeginUpdate/EndUpdate and
 * PaintState batches. Sorting collects node controls into groups keyed by sort order, and
 * CompareNodesBySortContext walks those groups to order two nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.DataBinding;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView
{
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		/// <summary>
		/// Returns true (creation allowed) when no handler is registered; otherwise a handler
		/// vetoes creation by setting Cancel.
		/// </summary>
		internal bool RaiseNodePopulating(Node parentNode, Node nextNodeToCreate)
		{
			TreeEventHandler<NodePopulatingEventArgs> treeDataNodePopulating = eventRegistry.ResolveHandler<TreeEventHandler<NodePopulatingEventArgs>>(EventKey.TreeDataNodePopulating);
			if (treeDataNodePopulating != null)
			{
				NodePopulatingEventArgs e = new NodePopulatingEventArgs(parentNode, nextNodeToCreate);
				treeDataNodePopulating(this, e);
				return !e.Cancel;
			}
			return true;
		}

        [Description("Occurs when the treeview's data source has changed.")]
        [Category("DataBinding")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler DataSourceChanged
		{
			add
			{
				// Handlers are kept in the shared eventRegistry under their key, not in a
				// field-backed delegate.
				eventRegistry.AddHandler(EventKey.DataSourceChanged, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.DataSourceChanged, value);
			}
		}

		internal void RaiseDataSourceChanged()
		{
			TreeEventHandler dataSourceChanged = eventRegistry.ResolveHandler<TreeEventHandler>(EventKey.DataSourceChanged);
			if (dataSourceChanged != null)
			{
				dataSourceChanged(this);
			}
		}

        [Description("Occurs when the node or node control tooltip popup.")]
        [Category("Tooltip")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<TooltipEventArgs> TooltipPopup
		{
			add
			{
				eventRegistry.AddHandler(EventKey.TooltipPopup, value);
			}
			remove
			{
				eventRegistry.RemoveHandler(EventKey.TooltipPopup, value);
			}
		}

		/// <summary>
		/// Returns true when the control itself is focused, or when the natively focused window
		/// belongs to a control nested anywhere below it.
		/// </summary>
		private bool HasFocusWithin()
		{
			if (Focused)
			{
				return true;
			}
			IntPtr handle = MessageHelper.NativeMethods.GetFocus();
			if (handle != IntPtr.Zero)
			{
				Control c = Control.FromHandle(handle);
				// Walks up the Parent chain from the focused control, so focus inside a child
				// editor or other hosted control still counts.
				while (c != null)
				{
					if (c == this)
					{
						return true;
					}
					c = c.Parent;
				}
			}
			return false;
		}

		/// <summary>
		/// The timer is created disabled, so callers must enable it before OnCursorCheckTick runs.
		/// </summary>
		private Timer CreateTickTimer()
		{
			Timer timer = new Timer()
			{
				Enabled = false,
				Interval = 1
			};
			timer.Tick += OnCursorCheckTick;
			return timer;
		}

		public void SelectNodes(Node[] nodes)
		{
			// Null input throws; each node must belong to this tree, or an ArgumentException is
			// thrown for the first foreign node.
			ArgumentChecks.RequireNotNull(nodes, ResourceStrings.GetString(-552955233));
			BeginUpdate();
			foreach (Node node in nodes)
			{
				if (!IsTreeNode(node))
				{
					throw new ArgumentException(string.Format(CultureInfo.CurrentUICulture, ResourceStrings.GetString(-552955899), node));
				}
				// Selects with events raised (false is passed to Select), so each node can still
				// be vetoed individually.
				node.Select(false);
			}
			EndUpdate();
		}

		public void ClearSelection()
		{
			// Keeps one row selected when the selection rules require it; use ClearSelection(true)
			// to empty the selection completely.
			DeselectRows(true, true, -1);
		}

		public void ClearSelection(bool forceClear)
		{
			DeselectRows(true, !forceClear, -1);
		}

		/// <summary>
		/// Removes selected rows, optionally keeping one. The kept row is newFocusedNodeRow if it
		/// is already selected. Otherwise, when keepLastSelected applies, it is the lowest selected
		/// row, or the focused node's row if a focused node remains. Rows whose deselection is
		/// refused by ValidateSelectionChange stay selected. Example, all changes allowed: rows
		/// {2,5,7}, focus on 5, keepLastSelected, newFocusedNodeRow -1. Row 2 is kept and rows 5
		/// and 7 are removed. Then the focused row 5 becomes the kept row and is added back,
		/// leaving {2,5}.
		/// </summary>
		internal void DeselectRows(bool raiseEvents, bool keepLastSelected, int newFocusedNodeRow)
		{
			if (!HasSelection)
				return;

			int notDeselectedNodeRow = -1;
			if (newFocusedNodeRow != -1 && PaintState.ContainsValue(newFocusedNodeRow))
			{
				notDeselectedNodeRow = newFocusedNodeRow;
			}
			if (keepLastSelected && !stateFlags[8388608ul])
			{
				// A single selected row is left untouched when one row must stay selected.
				if (PaintState.GetTotalLength() == 1)
				{
					return;
				}
				if (notDeselectedNodeRow == -1)
				{
					notDeselectedNodeRow = PaintState.GetMinStart();
				}
			}
			// In range mode the kept row is reset to -1 after the batch. The focused node is then
			// cleared and nothing is added back.
			if (isSelectingRange)
			{
				PaintState.BeginBatch();
				foreach (int row in PaintState.EnumerateValues())
				{
					if (row != notDeselectedNodeRow)
					{
						Node node = GetNodeByRow(row);
						if (ValidateSelectionChange(node, NodeRef.Deselect))
						{
							PaintState.TryRemoveValue(row);
							node.OnChanged(eNodeChangeType.Deselected, false);
						}
					}
				}
				PaintState.EndBatch();
				notDeselectedNodeRow = -1;
			}
			else
			{
				PaintState.ForEachValue(delegate(int row)
				{
					if (row != notDeselectedNodeRow)
					{
						Node node = GetNodeByRow(row);
						if (ValidateSelectionChange(node, NodeRef.Deselect))
						{
							PaintState.TryRemoveValue(row);
							node.OnChanged(eNodeChangeType.Deselected, false);
						}
					}
				});
			}
            var focusedNode = FocusedNode;
            if (focusedNode != null)
			{
				int focusedNodeRow = focusedNode.Row;
				if (focusedNodeRow != newFocusedNodeRow)
				{
					// Focus is dropped unless a row is being kept without a new focus target; in
					// that case the focused row is kept instead.
					if (notDeselectedNodeRow == -1 || newFocusedNodeRow != -1)
					{
                        FocusedNode = null;
                        // A true result means the row was scrolled into the bounds calculator, so
                        // the scroll bars may need new extents.
                        if (RefreshNodeRow(focusedNode, -1))
						{
							UpdateScrollBarsLayout();
						}
					}
					else
					{
						notDeselectedNodeRow = focusedNodeRow;
					}
				}
			}
			// Puts the kept row back if it is missing, such as the focused row chosen just above.
			if (notDeselectedNodeRow != -1 && !PaintState.ContainsValue(notDeselectedNodeRow))
			{
				PaintState.AddValue(notDeselectedNodeRow);
			}
			FullRepaint();
			if (raiseEvents)
			{
				RaiseSelectionChanged();
			}
		}

		internal void SetRowRangeSelection(int start, int end, bool exclude)
		{
			RowRange range = new RowRange(start, end);
			if (exclude)
			{
				PaintState.ExcludeRange(range, false);
				return;
			}
			PaintState.RemoveRange(range);
		}

		/// <summary>
		/// Returns true if any selected row was refreshed. An empty set, or a view that should not
		/// paint nodes, yields false.
		/// </summary>
		private bool ReselectRows()
		{
			bool changed = false;
			foreach (int row in PaintState.EnumerateValues())
			{
				changed |= RefreshNodeRow(null, row);
			}
			return changed;
		}

		/// <summary>
		/// Only nodes of this tree that are fully expanded and on a visible row are invalidated.
		/// The dirty strip spans the full control width, shifted down by the column header space.
		/// Passing updateNow forces a synchronous repaint through Update.
		/// </summary>
		internal void RefreshNodeBounds(Node node, bool updateNow)
		{
			if (!IsTreeNode(node) || !node.IsFullyExpanded || !node.IsRowVisible)
			{
				return;
			}
			int row = node.Row;
			boundsCalculator.ScrollToNode(row);
			ObjectBounds bounds = boundsCalculator.GetObjectBounds(node, row);
			Rectangle invalidRect = new Rectangle(0, bounds.StartPos + GetColumnHeaderSpace(), Width, bounds.Size);
			Invalidate(invalidRect);
			if (updateNow)
			{
				Update();
			}
		}

		/// <summary>
		/// Either a node or a row is required; a given row wins over node.Row. Returns false
		/// without doing anything when nodes are not being painted. Callers treat true as a sign
		/// that the scroll bar layout must be recalculated.
		/// </summary>
		private bool RefreshNodeRow(Node node, int row)
		{
			if (row == -1 && node == null)
			{
				throw new ArgumentException(ResourceStrings.GetString(-552955787));
			}
			if (!ShouldPaintNodes())
			{
				return false;
			}
			boundsCalculator.ScrollToNode(row != -1 ? row : node.Row);
			return true;
		}

		/// <summary>
		/// -1 marks a node without a row, so it is never reported as selected.
		/// </summary>
		internal bool IsRowSelected(int row)
		{
			if (row == -1)
			{
				return false;
			}
			return PaintState.ContainsValue(row);
		}

		/// <summary>
		/// Selects rows start to end inclusive; a negative start is clamped to 0, so (-3, 4)
		/// selects rows 0 to 4. Nothing happens on an empty tree or when every row is already
		/// selected. In Single mode the span shrinks to its first row, and other rows are cleared
		/// before that row is selected. In the other modes the span is added to the current
		/// selection.
		/// </summary>
		internal void SelectRowSpan(int start, int end)
		{
			if (IsEmpty)
			{
				return;
			}
			if (start < 0)
			{
				start = 0;
			}
			Node node;
			bool clearFirst;
			RowRange range = new RowRange(start, end);
			if (PaintState.ContainsRange(range))
			{
				return;
			}
			if (selectionMode == eNodeSelectionMode.Single)
			{
				range.End = range.Start;
				if (PaintState.ContainsValue(range.Start))
				{
					return;
				}
				clearFirst = true;
			}
			else
			{
				clearFirst = false;
			}
			BeginUpdate();
			int row = range.Start;
			if (range.GetLength() == 1)
			{
				if (!PaintState.ContainsValue(row))
				{
					node = GetNodeByRow(row);
					if (node != null && ValidateSelectionChange(node, NodeRef.Select))
					{
						if (clearFirst)
						{
							// Passing the target row keeps it out of the clear, and events are
							// suppressed because TrySelectNode raises SelectionChanged itself.
							DeselectRows(false, false, row);
						}
						TrySelectNode(node, false, true, false);
					}
				}
			}
			else
			{
				bool selectionChanged = false;
				node = GetNodeByRow(row);
				PaintState.BeginBatch();
				// Walks the expanded nodes in display order beside the row counter. The loop stops
				// at the end of the span or when the node chain runs out. Rows that are
				// unselectable, already selected or vetoed are skipped.
				for (; row <= range.End && node != null; node = node.NextExpandedNode, row++)
				{
					if (!PaintState.ContainsValue(row) && node.Selectable && ValidateSelectionChange(node, NodeRef.Select))
					{
						PaintState.AddValue(row);
						node.OnChanged(eNodeChangeType.Selected, false);
						selectionChanged = true;
					}
				}
				PaintState.EndBatch();
				if (selectionChanged)
				{
					if (ReselectRows())
					{
						UpdateScrollBarsLayout();
					}
					RaiseSelectionChanged();
					ScheduleViewUpdate();
				}
			}
			FullRepaint();
			EndUpdate();
		}

		public void SelectAll()
		{
			// Spans every expanded row; in Single mode this selects only row 0.
			SelectRowSpan(0, Root.ExpandedChildrenCount - 1);
		}

		/// <summary>
		/// Returns true only when the node becomes newly selected. Nodes that are null,
		/// unselectable or without a row fail. An already selected node returns false but can still
		/// take focus. Validation runs only when raiseEvents is set, and fireDataBinding controls
		/// the SelectionChanged event. In Single mode the previous selection is cleared first,
		/// keeping this row.
		/// </summary>
		internal bool TrySelectNode(Node node, bool raiseEvents, bool fireDataBinding, bool changeFocusedNode)
		{
			if (node == null || !node.Selectable)
			{
				return false;
			}
			int row = node.Row;
			if (row == -1)
			{
				return false;
			}
			if (PaintState.ContainsValue(row))
			{
				if (changeFocusedNode)
				{
					ChangeFocusedNode(true, node, row);
				}
				return false;
			}
			if (raiseEvents && !ValidateSelectionChange(node, NodeRef.Select))
			{
				return false;
			}
			BeginUpdate();
			if (selectionMode == eNodeSelectionMode.Single && HasSelection)
			{
				if (changeFocusedNode)
				{
					// The flag is set only while focus is about to move, marking the clear as part
					// of a focus change.
					AddStateFlags(UpdateFlags.UnFocusedNodeChange);
				}
				DeselectRows(false, false, row);
				if (changeFocusedNode)
				{
					RemoveStateFlags(UpdateFlags.UnFocusedNodeChange);
				}
			}
			PaintState.AddValue(row);
			ChangeFocusedNode(changeFocusedNode, node, row);
			node.OnChanged(eNodeChangeType.Selected, false);
			FullRepaint();
			if (fireDataBinding)
			{
				RaiseSelectionChanged();
			}
			EndUpdate();
			return true;
		}

		/// <summary>
		/// Selects one row inside a drag loop: no update bracket and no SelectionChanged event, so
		/// the caller must raise it. In Single mode other rows are cleared first.
		/// </summary>
		private bool TrySelectRow(Node node, int row)
		{
			if (node.Selectable && row != -1 && !PaintState.ContainsValue(row) && ValidateSelectionChange(node, NodeRef.Select))
			{
				if (selectionMode == eNodeSelectionMode.Single)
				{
					DeselectRows(false, false, row);
				}
				PaintState.AddValue(row);
				node.OnChanged(eNodeChangeType.Selected, false);
				return true;
			}
			return false;
		}

		internal void ToggleNodeSelection(Node node, bool raizeEvents)
		{
			if (!raizeEvents || ValidateSelectionChange(node, NodeRef.Select))
			{
				BeginUpdate();
				bool nodeIsSelected = node.IsSelected;
				// When the node is the only selected one, TrySelectNode returns false and only
				// moves focus to it.
				if (SelectedNodesCount == 1 & nodeIsSelected)
				{
					TrySelectNode(node, false, true, true);
				}
				else
				{
					// Clears every other row silently. If the node was already selected,
					// TrySelectNode fails, so SelectionChanged is raised here to report the rows
					// removed.
					DeselectRows(false, false, node.Row);
					if (!TrySelectNode(node, false, true, true) && nodeIsSelected)
					{
						RaiseSelectionChanged();
					}
				}
				EndUpdate();
			}
		}

		internal void ExpandAndSelectNode(Node node, bool clearSelection)
		{
			BeginUpdate();
			if (clearSelection)
			{
				DeselectRows(true, false, node.Row);
			}
			// The flag marks the expand and select steps as one full-expand operation and is
			// cleared before any collapse runs.
			AddStateFlags(UpdateFlags.IsFullExpanding);
			node.FullExpand();
			node.Select(false);
			// Focus follows only if the selection was not vetoed.
			if (node.IsSelected)
			{
				FocusedNode = node;
			}
			RemoveStateFlags(UpdateFlags.IsFullExpanding);
			if (stateFlags[64ul])
			{
				CollapseFocusedOrAll();
			}
			ScrollTo(node);
			EndUpdate();
		}

		/// <summary>
		/// Assigns FocusedNode only when changeFocusedNode is set, but always refreshes the new
		/// node's row. The scroll bars are re-laid out if any refresh happened. Ends by scrolling
		/// to whichever node holds focus.
		/// </summary>
		private void ChangeFocusedNode(bool changeFocusedNode, Node newFocusedNode, int newFocusedNodeRow)
		{
			bool focusedNodeChanging = false;
			if (FocusedNode != newFocusedNode)
			{
				if (changeFocusedNode)
				{
					if (FocusedNode != null)
					{
						Node prevFocusedNode = FocusedNode;
						FocusedNode = newFocusedNode;
						// The previous focused node's row is refreshed too, so its focus display
						// can be redrawn.
						focusedNodeChanging |= RefreshNodeRow(prevFocusedNode, -1);
					}
					else
					{
						FocusedNode = newFocusedNode;
					}
				}
				focusedNodeChanging |= RefreshNodeRow(newFocusedNode, newFocusedNodeRow);
			}
			if (focusedNodeChanging)
			{
				UpdateScrollBarsLayout();
			}
			ScrollToFocusedNode();
		}

		/// <summary>
		/// Returns false when the node has no row, is not selected, or is vetoed.
		/// </summary>
		internal bool TryDeselectNode(Node node, bool raiseEvents)
		{
			int row = node.Row;
			if (row == -1 || !PaintState.ContainsValue(row))
			{
				return false;
			}
			if (raiseEvents && !ValidateSelectionChange(node, NodeRef.Deselect))
			{
				return false;
			}
			BeginUpdate();
			PaintState.TryRemoveValue(row);
			bool needFocusedNodeChange = RefreshNodeRow(node, row);
			// Focus moves from the deselected node to SelectedNode, going through null first.
			if (FocusedNode == node)
			{
				FocusedNode = null;
				FocusedNode = SelectedNode;
				needFocusedNodeChange = true;
			}
			node.OnChanged(eNodeChangeType.Deselected, false);
			if (needFocusedNodeChange)
			{
				FullRepaint();
			}
			if (raiseEvents)
			{
				RaiseSelectionChanged();
			}
			ViewUpdate();
			EndUpdate();
			return true;
		}

		/// <summary>
		/// While painting is suspended, the scroll is skipped and isLoaded is set to true;
		/// otherwise isLoaded is reset before scrolling.
		/// </summary>
		private void ScrollToFocusedNode()
		{
			if (paintSuspendCount > 0)
			{
				isLoaded = true;
				return;
			}
			isLoaded = false;
			if (FocusedNode != null)
			{
                ScrollTo(FocusedNode);
			}
		}

		/// <summary>
		/// Does nothing unless a drag mode is active. Stops scroll-timer mode before leaving the
		/// drag, and the optional clear keeps one row selected when required.
		/// </summary>
		internal void ResetDragState(bool clearSelection)
		{
			if (HitTester != DisplayMode.None)
			{
				SetScrollTimerMode(InvalidateKind.None, false);
				HitTester = DisplayMode.None;
				if (clearSelection)
				{
					DeselectRows(true, true, -1);
				}
				ViewUpdate();
				RefreshHotNode();
			}
		}

		private void ClearHotNode()
		{
			if (HotNode != null)
			{
				RefreshNodeRow(HotNode, -1);
			}
			RefreshNodeLayout(false);
			ScheduleViewUpdate();
			ReapplyEditor();
		}

		/// <summary>
		/// Rebuilds the selection for a drag from startRow (dropIndex, or LastRow when dropIndex is
		/// -1) to the row under the mouse, walking in either direction. Rows 3 to 7 are visited
		/// upward; from 3 to 1 they are visited as 3, 2, 1. A row counts only if its node overlaps,
		/// horizontally, the band between DragOrigin.X and the mouse X. Level and parent modes also
		/// skip rows that do not match anchorNode.
		/// </summary>
		private void SelectRowsByDrag(Point clientMousePosition)
		{
			Rectangle displayRect = NodeDisplayRectangle;
			// Clamps the mouse point into the node area so dragging outside the control still maps
			// to a row.
			GraphicsHelper.NormalizePointInRectangle(ref clientMousePosition, ref displayRect);
			Point point = OffsetPointForScroll(clientMousePosition, true);
			int row = boundsCalculator.GetNodeHeight(point.Y);
			if (row == -1)
			{
				// With no row under the mouse and no drop index, the drag clears the selection,
				// keeping one row when required.
				if (dropIndex == -1)
				{
					DeselectRows(true, true, -1);
					return;
				}
				row = LastRow;
			}
			// The first node reached becomes the anchor that later same-level and same-parent
			// checks use.
			if (anchorNode == null)
			{
				anchorNode = GetNodeByRow(row);
			}
			int startRow = (dropIndex != -1) ? dropIndex : LastRow;
			int startX = System.Math.Min(DragOrigin.X, clientMousePosition.X);
			int endX = System.Math.Max(DragOrigin.X, clientMousePosition.X);
			// The band is one pixel high and its Y is copied from each node rectangle, so only the
			// horizontal overlap decides a hit.
			Rectangle clientMousePositionrect = new Rectangle(startX, -1, endX - startX + 1, 1);
			bool forwardDirection = row > startRow;
			int increment = forwardDirection ? 1 : -1;
			BeginUpdate();
			PaintState.BeginBatch();
			// An existing selection counts as a change, because it is cleared right below even if
			// nothing new is selected.
			bool selectionChanged = HasSelection;
			int firstSelectedRow = PaintState.GetMinStart();
			DeselectRows(false, false, -1);
			for (int j = startRow; forwardDirection ? j <= row : j >= row; j += increment)
			{
				Node node = GetNodeByRow(j);
				Rectangle nodeRect = CalculateNodeBounds(node, HitPart.All);
				clientMousePositionrect.Y = nodeRect.Y;
				if (nodeRect.IntersectsWith(clientMousePositionrect))
				{
					if (anchorNode != null)
					{
						if (selectionMode == eNodeSelectionMode.MultiSameLevel && node.Level != anchorNode.Level)
						{
							continue;
						}
						if (selectionMode == eNodeSelectionMode.MultiSameParent && node.RealParent != anchorNode.RealParent)
						{
							continue;
						}
					}
					bool rowSelected = TrySelectRow(node, j);
					selectionChanged |= rowSelected;
					if (selectionMode == eNodeSelectionMode.Single & rowSelected)
					{
						break;
					}
				}
			}
			FullRepaint();
			// If the drag emptied the selection and empty selections are not allowed, the first
			// previously selected row is added back directly to the row set.
			if (!HasSelection && firstSelectedRow != -1 && !Options.Selection.AllowEmptySelection)
			{
				PaintState.AddValue(firstSelectedRow);
			}
			PaintState.EndBatch();
			if (selectionChanged)
			{
				RaiseSelectionChanged();
				ViewUpdate();
			}
			EndUpdate();
		}

		/// <summary>
		/// The row under the cursor is looked up first. The selection is recomputed only when
		/// AdjustScrollForDrop reports that it scrolled, using a fresh mouse position.
		/// </summary>
		private void HandleDragOver(object sender, EventArgs e)
		{
			Point p = PointToClient(Control.MousePosition);
			Point hitTestPoint = OffsetPointForScroll(p, true);
			int rowByYCoord = boundsCalculator.GetNodeHeight(hitTestPoint.Y);
			if (rowByYCoord != -1)
			{
				eDropPosition dropPosition = GetDropPosition(null, rowByYCoord, p);
				BeginUpdate();
				if (AdjustScrollForDrop(rowByYCoord, dropPosition))
				{
					SelectRowsByDrag(PointToClient(Control.MousePosition));
				}
				EndUpdate();
			}
		}

		internal void SetRowState(int start, int end, int offset)
		{
			PaintState.ShiftRange(start, end, offset);
		}

		/// <summary>
		/// Returns the node on the next selected row after row, as reported by
		/// PaintState.NextValueAfter.
		/// </summary>
		internal Node GetNodeByPrimaryRow(int row)
		{
			int nodeRow = PaintState.NextValueAfter(row);
			return GetNodeByRow(nodeRow);
		}

		/// <summary>
		/// Returns the node on the previous selected row before row, as reported by
		/// PaintState.PreviousValueBefore.
		/// </summary>
		internal Node GetNodeBySecondaryRow(int row)
		{
			int nodeRow = PaintState.PreviousValueBefore(row);
			return GetNodeByRow(nodeRow);
		}

		/// <summary>
		/// With columns, a sorted column is required. Without columns, any visible sortable node
		/// control is enough. The sort itself is triggered by raising ColumnSortOrderChanged with
		/// no column.
		/// </summary>
		public void ReSort()
		{
			bool needSort = false;
			if (Columns.Count > 0)
			{
				if (!Columns.HasSortedColumn())
				{
					return;
				}
				needSort = true;
			}
			else
			{
				foreach (NodeControl NodeControl in NodeControls)
				{
					if (NodeControl.Visible && NodeControl.Sortable)
					{
						needSort = true;
						break;
					}
				}
			}
			if (needSort)
            {
                RaiseColumnSortOrderChanged(null, true);
            }
		}

		public void UndoSort()
		{
			BeginUpdate();
			if (Columns.Count > 0)
			{
				// The flag stays set while column sort orders are reassigned below.
				AddStateFlags(UpdateFlags.UnSortableColumn);
				foreach (TreeColumn treeColumn in Columns)
                {
                    // After these two assignments both properties hold the column's former
                    // PreviousSortOrder.
                    treeColumn.SortOrder = treeColumn.PreviousSortOrder;
                    treeColumn.PreviousSortOrder = treeColumn.SortOrder;
                }
				RemoveStateFlags(UpdateFlags.UnSortableColumn);
			}
			Root.UndoSort();
			ScheduleViewUpdate();
			EndUpdate();
		}

		/// <summary>
		/// Stores each column's current order as its previous one, so a later UndoSort returns to
		/// this state.
		/// </summary>
		public void FreezeSortResult()
		{
			if (Columns.Count > 0)
			{
				foreach (TreeColumn treeColumn in Columns)
				{
                    SortOrder so = treeColumn.SortOrder;
                    treeColumn.PreviousSortOrder = so;
                }
			}
			Root.FreezeSortResult();
		}

        /// <summary>
        /// Yields the node controls of the specified column (-1 for all) that satisfy the filter; node controls of hidden columns are skipped.
        /// </summary>
        private IEnumerable<NodeControl> GetColumnNodeControls(int columnId, ColumnFilter filter)
        {
            return new VisibleNodeControlEnumerator(-2) { Owner = this, ColumnId = columnId, FilterFlags = filter };
        }

        /// <summary>
        /// Groups the node controls of visible sorted columns by each column's sort order. Columns
        /// without node controls are skipped. Columns with the same order are merged, in column
        /// enumeration order. Without columns, every node control is placed under Ascending, so the
        /// dictionary always has one entry.
        /// </summary>
        internal Dictionary<SortOrder, List<NodeControl>> BuildSortGroups()
        {
            Dictionary<SortOrder, List<NodeControl>> nodeControlsIndexedBySortOrder = new Dictionary<SortOrder, List<NodeControl>>();
            if (Columns.Count > 0)
            {
                foreach (TreeColumn treeColumn in Columns.FilterColumns(eColumnFilter.Sorted | eColumnFilter.Visible))
                {
                    List<NodeControl> nodeControlsFromColumn = new List<NodeControl>(GetColumnNodeControls(treeColumn.Id, ColumnFilter.HasNodeOrContainerNodeControl));
                    if (nodeControlsFromColumn.Count <= 0)
                    {
                        continue;
                    }
                    if (!nodeControlsIndexedBySortOrder.ContainsKey(treeColumn.SortOrder))
                    {
                        nodeControlsIndexedBySortOrder.Add(treeColumn.SortOrder, nodeControlsFromColumn);
                        continue;
                    }
                    nodeControlsIndexedBySortOrder[treeColumn.SortOrder].AddRange(nodeControlsFromColumn);
                }
            }
            else
            {
                IEnumerable<NodeControl> nodeControlsFromAllTreeTypes = GetColumnNodeControls(-1, ColumnFilter.HasNodeOrContainerNodeControl);
                nodeControlsIndexedBySortOrder.Add(SortOrder.Ascending, new List<NodeControl>(nodeControlsFromAllTreeTypes));
            }
            return nodeControlsIndexedBySortOrder;
        }

        /// <summary>
        /// When no group exists, the nodes are restored to their unsorted order, if requested.
        /// </summary>
        private void ApplySortResult(bool undoSortIfNoResult)
        {
            var filtredNodeControls = BuildSortGroups();
            if (filtredNodeControls.Count > 0)
            {
                Root.SortInternal(SortOrder.Ascending, DefaultNodeComparer, filtredNodeControls);
                return;
            }
            if (undoSortIfNoResult)
            {
                Root.UndoSort();
            }
        }

        /// <summary>
        /// Optionally ranks group nodes first: when the flag is set and a callback exists, a group
        /// node compares Higher than a non-group node. Otherwise the first node control giving a
        /// non-Equal result decides. For Descending groups that result is negated, which relies on
        /// Higher and Lower being numeric opposites.
        /// </summary>
        internal eCompareResult CompareNodesBySortContext(Node node1, Node node2, SortContext sortContext)
        {
            if (stateFlags[4294967296ul] && sortContext.SortingNodePropertiesCallBack != null)
            {
                groupNodeEventArgs.SetNodesForGroupSorting(node1, node2);
                sortContext.SortingNodePropertiesCallBack(this, groupNodeEventArgs);
                bool node1IsGroup = groupNodeEventArgs.IsNode1Group;
                bool node2IsGroup = groupNodeEventArgs.IsNode2Group;
                if (node1IsGroup != node2IsGroup)
                {
                    return node1IsGroup ? eCompareResult.Higher : eCompareResult.Lower;
                }
            }
            foreach (KeyValuePair<SortOrder, List<NodeControl>> item in sortContext.NodeControls)
            {
                foreach (NodeControl nodeControl in item.Value)
                {
                    eCompareResult compareResult = nodeControl.CompareNodes(node1, node2);
                    if (compareResult != eCompareResult.Equal)
                    {
                        if (item.Key == SortOrder.Descending)
                        {
                            compareResult = (eCompareResult)((int)compareResult * -1);
                        }
                        return compareResult;
                    }
                }
            }
            return eCompareResult.Equal;
        }

        /// <summary>
        /// Returns the extra summary height per ancestor that ends at this node, or null if none
        /// apply. The node must be fully expanded and be its parent's last child, not expanded with
        /// children. The walk goes upward while each ancestor is also a last child. Each parent
        /// with a summary gets its height plus a 2-pixel border. Example: heights 50 and 30 give 52
        /// for the parent and 32 for the grandparent, which then drops to 30.
        /// </summary>
        internal Dictionary<Node, int> GetExpandedSummaryOffsets(Node node)
		{
			Dictionary<Node, int> summariesAffectedHeight = null;
			if (!node.IsFullyExpanded)
			{
				return null;
			}
			if (!IsLastVisibleChild(node, true))
			{
				return null;
			}
			Node parent = node.Parent;
			if (parent == null)
			{
				return null;
			}
			Node lastValidNodeSummaryCache = null;
			do
			{
				int summaryHeightWithBorder = GetSummaryRowCount(parent);
				if (summaryHeightWithBorder != -1)
				{
					if (summariesAffectedHeight == null)
					{
						summariesAffectedHeight = new Dictionary<Node, int>();
					}
					summaryHeightWithBorder += 2;
					summariesAffectedHeight.Add(parent, summaryHeightWithBorder);
					lastValidNodeSummaryCache = parent;
				}
				parent = parent.Parent;
			}
			while (parent != null && IsLastVisibleChild(parent, false));
			//最后一个变化的 Summary 应该减去其底部的边框
			if (lastValidNodeSummaryCache != null)
			{
				summariesAffectedHeight[lastValidNodeSummaryCache] -= 2;
			}
			return summariesAffectedHeight;
		}

		/// <summary>
		/// Requires a RealParent. With checkChildren set, a last child that is expanded and has
		/// children is not the last visible row.
		/// </summary>
		private static bool IsLastVisibleChild(Node node, bool checkChildren)
		{
			if (node.Index != node.RealParent.Nodes.Count - 1)
			{
				return false;
			}
			if (checkChildren && node.Expanded && node.HasChildren)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns a pixel height, or -1 when there is no summary. A node's own level count wins
		/// over the tree-wide node summary count, and a node with SummaryLevelsCount of -1 never
		/// gets a summary.
		/// </summary>
		private int GetSummaryRowCount(Node node)
		{
			int summaryLevelCount = -1;
			if (node.SummaryLevelsCount == -1)
			{
				return -1;
			}
			if (Summaries.Node.Visible && node.SummaryLevelsCount > 0)
			{
				summaryLevelCount = node.SummaryLevelsCount;
			}
			else if (Summaries.Nodes.Visible && Summaries.Nodes.LevelsCount > 0)
			{
				summaryLevelCount = Summaries.Nodes.LevelsCount;
			}
			if (summaryLevelCount > 0)
			{
				return CalculateSummaryOffset(summaryLevelCount);
			}
			return -1;
		}

		/// <summary>
		/// Height is 2 + n*(cached width + 6) + (n - 1) + 2. For n = 2 and width 20: 2 + 52 + 1 + 2
		/// = 57.
		/// </summary>
		private int CalculateSummaryOffset(int summaryLevelCount)
		{
			int summaryBeforeBorder = 2;
			int summaryInnerBorder = summaryLevelCount * (GetCachedNodeWidth() + 3 + 3);
			int summaryInnerSpacing = summaryLevelCount - 1;
			int summaryAfterBorder = 2;
			return summaryBeforeBorder + summaryInnerBorder + summaryInnerSpacing + summaryAfterBorder;
		}

		private IEnumerable<SummaryEntry> GetOrderedItems(IEnumerable enumerable, SummaryEntry entry)
		{
			// No column is passed, so the entries are enumerated without a column.
			TreeColumn treeColumn = null;
			return EnumerateCellBounds(enumerable, treeColumn, entry);
		}
	}
}
