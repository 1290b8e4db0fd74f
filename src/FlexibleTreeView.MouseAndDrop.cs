/*
 * Handles mouse input and drag-and-drop for the tree control. Mouse events refresh the hot node,
 * scroll on the wheel and, over the header, hand control to the column-selecting handler. A drag
 * starts in DoDragDropNodes, which wraps the selected nodes in a DragDropContent. OnDragEnter,
 * OnDragOver, OnDragLeave and OnDragDrop then track the target and effect, drive the auto-expand,
 * auto-collapse and scroll timers, and apply the move or copy. Shared state includes
 * DragDropState, the autoCollapseTimes map from each auto-expanded node to the tick count recorded
 * for it, lastDragPoint, lastDragKeyState and dragState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;
using System.Runtime.Versioning;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Components;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Exceptions;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Components.ScrollBars;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using QuataVik.FlexibleTreeView.Collections;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Resources;
using QuataVik.FlexibleTreeView.DragDrop;

namespace QuataVik.FlexibleTreeView
{
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		#region Events
		#region MouseEvents
		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			// The editor is told of the lost focus with the current Capture value, and the mouse
			// state is reset before the base call. ViewUpdate runs last so the repaint shows the
			// reset state.
			RefreshHotNode();
			GetNodeEditor().HandleFocusLost(Capture);
			ApplyFocusOrMouseState(false);
			base.OnMouseCaptureChanged(e);
			ViewUpdate();
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			// While isFiltering is set, one leave event skips the hot-node refresh and tracking
			// clear. The flag is then cleared whether or not it was set.
			if (!isFiltering)
			{
				RefreshHotNode();
				GetNodeEditor().ClearTracking();
			}
			isFiltering = false;
			base.OnMouseLeave(e);
		}
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// The point is tested in screen coordinates. When Revision is positive or the pointer
			// is not over this control or a child, only the base handler runs.
			if (Revision > 0 || !IsPointInTree(PointToScreen(e.Location)))
			{
				base.OnMouseWheel(e);
				return;
			}
			if (Options.Behavior.ScrollByWheel && NeedsVerticalScroll() && SystemInformation.MouseWheelScrollLines > 0)
			{
				HideTooltip();
				int delta;
				// A value of -1 means rows are derived from the wheel delta. For example, e.Delta
				// 120 with d 120 and 3 scroll lines gives 3 rows, while e.Delta 40 truncates to 0
				// and is forced to one row in the wheel's direction.
				if (MouseWheelScrollRows == -1)
				{
					int d = MouseWheelDelta != -1 ? MouseWheelDelta : SystemInformation.MouseWheelScrollDelta;
					delta = (int)((double)(short)e.Delta / d) * SystemInformation.MouseWheelScrollLines;
					if (delta == 0)
					{
						delta = e.Delta < 0 ? -1 : 1;
					}
				}
				else
				{
					delta = MouseWheelScrollRows;
				}
				// The delta is subtracted, so a positive wheel delta lowers Value. The result is
				// clamped to Maximum - LargeChange + 1, the last value that still shows a full
				// page; Maximum 99 with LargeChange 20 caps it at 80.
				int v = VertScrollBar.Value - delta;
				VertScrollBar.Value = Math.Max(VertScrollBar.Minimum, Math.Min((VertScrollBar.Maximum - VertScrollBar.LargeChange) + 1, v));
			}
			base.OnMouseWheel(e);
		}
		private DrawContext PrepareDrawContext(MouseActionArgs a)
		{
			// This reuses the single drawContext field and returns that same instance, so each
			// call overwrites what the previous caller received.
			drawContext.Node = a.Node;
			if (a.IsMouseOverNodeHighlight)
			{
				drawContext.PrepareForNode(a.Node, -1);
			}
			drawContext.Bounds = a.NodeControlBounds;
			return drawContext;
		}
		private bool TryHandleMouseAction(MouseEventArgs a)
		{
			// This applies only to header points while a drag may start. If a ColumnHeaderBehavior
			// is already the editor, the method returns true without further work.
			if (IsPointInHeader(a.Location) && CanStartDragDrop())
			{
				if (!(GetNodeEditor() is ColumnHeaderBehavior))
				{
					// When no column is selected, the method returns false and the current editor
					// stays in place.
					bool bret = defaultMouseHandler.TrySelectColumn(a);
					if (!bret)
					{
						return false;
					}
					SetNodeEditor(defaultMouseHandler);
					HotNode = null;
					GetNodeEditor().HandleMouseMove(a, drawContext);
				}
				return true;
			}
			return false;
		}
		private MouseActionArgs CreateMouseActionArgs(MouseEventArgs a)
		{
			EnsureNotDisposed();
			MouseActionArgs actionArgs = new MouseActionArgs(a);
			actionArgs.SetModifierKeys(ModifierKeys);
			// This tests the live cursor position from Control.MousePosition, not the event's
			// location. When the cursor is elsewhere, only the modifier keys are set.
			if (IsCursorOverTree())
			{
				FillMouseActionArgs(actionArgs);
			}
			return actionArgs;
		}
		private void FillMouseActionArgs(MouseActionArgs a)
		{
			a.SetColumn(Columns.GetColumnAt(a.Location.X));
			a.SetNode(GetNodeAt(a.Location, false));
			// With no node under the point, the node control and its bounds stay unset.
			if (a.Node == null)
			{
				return;
			}
			NodeControlData data = GetNodeControlAt(a.Node, a.Location);
			a.SetNodeControl(data.Control);
			a.SetNodeControlBounds(data.ContentBounds);
			if (GetHighlightMode() == eNodeHighlightMode.FullRow)
			{
				//full width rows are always expanding the actual updated node as they need to be realigned across the visible area
				a.SetIsMouseOverNodeHighlight(true);
			}
			else
			{
				//for other show modes, only the node controls are expanded when under the mouse
				Rectangle r = CalculateNodeBounds(a.Node, HitPart.NodeControlExpand);
				// Only the horizontal scroll shift is applied, so the point is compared in the
				// same X space as the expand area.
				a.SetIsMouseOverNodeHighlight(r.Contains(OffsetPointForScroll(a.Location, false)));
			}
		}
		/// <summary>
		/// Scrolls one row while a drag hovers at an edge. Row DisplayRevision with a Before drop
		/// scrolls up, but only when DisplayRevision is positive. Rows at the bottom scroll down.
		/// The method returns true when it changed the scroll value, so the caller can recompute
		/// the hover.
		/// </summary>
		private bool AdjustScrollForDrop(int nodeRow, eDropPosition position)
		{
			int v;
			bool used = false;
			if (nodeRow == DisplayRevision)
			{
				if (DisplayRevision > 0 && position == eDropPosition.Before)
				{
					IScrollBarControl vsb = VertScrollBar;
					v = vsb.Value;
					vsb.Value = v - 1;
					used = true;
				}
			}
			if (!used)
			{
				if (nodeRow != DisplayRevision || position == eDropPosition.After)
				{
					// This checks that there is still room to scroll down before Value is raised.
					if (VertScrollBar.Value <= VertScrollBar.Maximum - VertScrollBar.LargeChange)
					{
						ObjectBounds bounds = boundsCalculator.GetObjectBounds(null, GetVisibleRowCount());
						if (nodeRow == GetVisibleRowCount())
						{
							// The last row extends past the display height, so it is partly hidden
							// and scrolling reveals it.
							if (bounds.RealEndPos > NodeDisplayRectangle.Height)
							{
								IScrollBarControl vsb = VertScrollBar;
								v = vsb.Value;
								vsb.Value = v + 1;
								used = true;
							}
							else if (position == eDropPosition.After)
							{
								IScrollBarControl vsb = VertScrollBar;
								v = vsb.Value;
								vsb.Value = v + 1;
								used = true;
							}
						}
						else if (GetVisibleRowCount() > DisplayRevision && nodeRow == GetVisibleRowCount() - 1 && position == eDropPosition.After)
						{
							// Dropping after the last fully visible row scrolls down once no more
							// than 10 units of height remain below it.
							if (NodeDisplayRectangle.Height - bounds.RealEndPos <= 10)
							{
								IScrollBarControl vsb = VertScrollBar;
								v = vsb.Value;
								vsb.Value = v + 1;
								used = true;
							}
						}
					}
				}
			}
			return used;
		}
		/// <summary>
		/// With vertical true, client coordinates become node-area coordinates. With the display
		/// rectangle at (5,20), a shift of 30 and the point (50,40), the result is (75,20). With
		/// vertical false, the same point gives (80,40).
		/// </summary>
		internal Point OffsetPointForScroll(Point location, bool vertical)
		{
			if (vertical)
			{
				Rectangle ndr = NodeDisplayRectangle;
				location.Offset(-ndr.X + ScrollXShift, -ndr.Y);
			}
			else
			{
				location.X += ScrollXShift;
			}
			return location;
		}
		internal void SetCursorSafely(Cursor cursor)
		{
			// The cursor assignment is bracketed by SetSettingCursor(true) and
			// SetSettingCursor(false).
			SetSettingCursor(true);
			Cursor = cursor;
			SetSettingCursor(false);
		}
		internal void ResetCursor()
		{
			// This restores currentCursor, or the default cursor when it is null, and assigns only
			// if the value differs.
			Cursor c = currentCursor ?? Cursors.Default;
			SetSettingCursor(true);
			if (Cursor != c)
			{
				Cursor = c;
			}
			SetSettingCursor(false);
		}
		private bool IsCursorOverTree() => IsPointInTree(Control.MousePosition);
		private bool IsPointInTree(Point screenPoint)
		{
			// WindowFromPoint returns the topmost native window at the screen point. The point
			// counts as inside if that window is this control or any Control whose Parent chain
			// reaches it. Windows with no wrapping Control end the walk with false.
			IntPtr ptHwnd = MessageHelper.NativeMethods.WindowFromPoint(screenPoint);
			Control control;

			if (ptHwnd == Handle)
			{
				return true;
			}
			control = Control.FromHandle(ptHwnd);
			while (control != null)
			{
				if (control == this)
				{
					return true;
				}
				control = control.Parent;
			}
			return false;
		}
		#endregion
		#region DragDrop
		public void DoDragDropNodes(IEnumerable<Node> nodes, DragDropEffects allowedEffects)
		{
			// The drag-start flag is cleared before validation, so it stays cleared even when the
			// selection check throws.
			ArgumentChecks.RequireNotNull((object)nodes, nameof(nodes));
			SetCanStartDrag(false);
			List<Node> nodeList = new List<Node>(nodes);
			// The input is copied into a list so it is enumerated only once. An empty sequence
			// returns without starting a drag.
			if (nodeList.Count == 0)
			{
				return;
			}
			foreach (Node node in nodeList)
			{
				if (!node.IsSelected)
				{
					throw new ArgumentException($"Node '${node}' is not selected.");
				}
			}
			AddEnumerableItems(nodeList);
			HotNode = null;
			DragDropState.SetIsDragging(true);
			DataObject data = CreateDragDataObject(nodeList, allowedEffects);
			// WinForms DoDragDrop blocks until the drag ends, so the cursor is reset only after
			// the drop or cancel.
			DoDragDrop(data, allowedEffects);
			ResetCursor();
		}
		protected virtual DataObject CreateDragDataObject(List<Node> nodes, DragDropEffects allowedEffects)
        {
			// The drop handlers here look up data by the DragDropContent type. An override that
			// leaves it out disables the built-in drop action.
			return new DataObject(new DragDropContent(this, nodes));
		}
		private void OnDragStateTick(object sender, EventArgs e)
		{
			if (DragDropState.IsDragging)
			{
				DragDropState ddState = DragDropState;
				// The drag state is locked while it is read. When an edge scroll happens, the
				// hover is recomputed at the current mouse position because the rows have moved
				// under it.
				lock (ddState)
				{
					if (ddState.TargetNode != null)
					{
						if (AdjustScrollForDrop(ddState.TargetNode.Row, ddState.Position))
						{
							UpdateDragHover(PointToClient(Control.MousePosition));
						}
					}
				}
			}
		}
		private bool IsOverPlusMinusControl()
		{
			if (DragDropState.TargetNode != null && DragDropState.NodeControl != null)
			{
				// This is an exact type match, so subclasses of NodePlusMinus do not count.
				return DragDropState.NodeControl.GetType() == typeof(NodePlusMinus);
			}
			return false;
		}
		private bool ShouldAutoExpand()
		{
			if (DragDropState.TargetNode != null)
			{
				// In PlusMinus mode only the plus-minus control triggers expansion. Otherwise
				// expansion happens only in PlusMinusAndNodeBody mode; a PlusMinus-mode hover
				// elsewhere falls through and yields false.
				if (DragDropOptions.AutoExpandMode == eDragAutoExpandMode.PlusMinus)
				{
					if (IsOverPlusMinusControl())
					{
						return true;
					}
				}
				return DragDropOptions.AutoExpandMode == eDragAutoExpandMode.PlusMinusAndNodeBody;
			}
			return false;
		}
		private void OnAutoExpandTimerTick(object sender, EventArgs e)
		{
			// With no target the timer is left enabled. Otherwise it runs once and is disabled at
			// the end.
			if (DragDropState.TargetNode == null)
			{
				return;
			}
			if (DragDropState.IsDragging)
			{
				if (!DragDropState.TargetNode.Expanded && ShouldAutoExpand())
				{
					ExpandTargetNode(DragDropState.TargetNode);
				}
			}
			else
			{
				// Once the drag has ended, pending auto-collapses run at once instead of waiting
				// for their delay.
				UpdateAutoExpandState(true);
			}
			autoExpandTimer.Enabled = false;
		}
		private void ExpandTargetNode(Node node)
		{
			// Setting lastDragPoint to (-1,-1) makes the next OnDragOver recompute the hover,
			// because expansion shifts the rows below. Only the first expansion tick is recorded
			// for a node.
			DragDropState.TargetNode.Expanded = true;
			lastDragPoint = new Point(-1, -1);
			if (DragDropOptions.AutoCollapse)
			{
				if (!autoCollapseTimes.ContainsKey(node))
				{
					autoCollapseTimes.Add(node, Environment.TickCount);
				}
				autoCollapseTimer.Enabled = true;
			}
		}
		private void OnAutoCollapseTimerTick(object sender, EventArgs e)
		{
			UpdateAutoExpandState(false);
		}
		private void UpdateAutoExpandState(bool postponePeriodPassed)
		{
			// pendingInvalidations guards against re-entry while the collapse is running.
			if (pendingInvalidations != 0)
			{
				return;
			}
			if (!autoCollapseTimer.Enabled && autoCollapseTimes.Count == 0)
			{
				return;
			}
			pendingInvalidations++;
			Node targetNode;
			Point mousePos;
			// During a drag the protected node is the drop target. Afterwards it is the node under
			// the mouse.
			if (DragDropState.IsDragging)
			{
				mousePos = Point.Empty;
				targetNode = DragDropState.TargetNode;
			}
			else
			{
				mousePos = PointToClient(Control.MousePosition);
				targetNode = GetNodeAt(mousePos, false);
			}
			BeginUpdate();
			if (CollapseStaleNodes(postponePeriodPassed, targetNode, mousePos, autoCollapseTimes, DragDropOptions.AutoCollapseDelay))
			{
				if (DragDropState.IsDragging)
				{
					lastDragPoint = new Point(-1, -1);
				}
			}
			// The collapse timer keeps running only while entries remain.
			autoCollapseTimer.Enabled = autoCollapseTimes.Count != 0;
			EndUpdate();
			pendingInvalidations--;
		}
		/// <summary>
		/// Collapses every recorded node whose delay has elapsed, or all of them when
		/// postponePeriodPassed is set, except the target and nodes for which
		/// targetNode.IsParentNode returns true. With a delay of 1000 and an entry tick of 5000,
		/// the node is kept at 5800 and collapsed at 6000. Removal is deferred to a second list
		/// because changing a dictionary while enumerating it throws.
		/// </summary>
		private bool CollapseStaleNodes(bool postponePeriodPassed, Node targetNode, Point mp, IDictionary<Node, int> autoTimes, int collapseDelay)
		{
			List<Node> collapse = new List<Node>();
			bool  setCpoints = false;
            foreach (KeyValuePair<Node, int> item in autoTimes)
            {
                if (postponePeriodPassed || Environment.TickCount - item.Value >= collapseDelay)
                {
                    if (targetNode == null || !targetNode.IsParentNode(item.Key))
                    {
                        if (targetNode != item.Key)
                        {
                            // Before the first collapse, the mouse offset inside the target's
                            // scrolled bounds is saved. Afterwards the cursor is moved to the same
                            // offset in the target's new bounds, so the pointer stays on the
                            // target after the rows above it shrink.
                            if (!setCpoints && targetNode != null)
                            {
                                mp = PointToClient(Control.MousePosition);
                                Rectangle r = CalculateNodeBounds(targetNode, HitPart.GetScrolledOnly);
                                mp.Offset(-r.X, -r.Y);
                                setCpoints = true;
                            }
                            item.Key.Expanded = false;
                            collapse.Add(item.Key);
                        }
                    }
                }
            }
            if (collapse.Count > 0)
			{
				foreach (Node item in collapse)
				{
					autoTimes.Remove(item);
				}
				if (setCpoints && targetNode != null)
				{
					Rectangle r = CalculateNodeBounds(targetNode, HitPart.GetScrolledOnly);
					mp.Offset(r.Location);
					Cursor.Position = PointToScreen(mp);
				}
			}
			return collapse.Count > 0;
		}
		/// <inheritdoc/>
		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
		{
			base.OnQueryContinueDrag(e);
			if (e.Action == DragAction.Cancel)
			{
				// This runs for cancel actions such as pressing Escape.
				DragDropState.isLocked = true;
			}
		}
		/// <inheritdoc/>
		protected override void OnDragEnter(DragEventArgs e)
		{
			// When drops are disallowed, the cursor shows No and the base method is skipped, so no
			// DragEnter event is raised.
			if (!DragDropOptions.AllowDrop)
			{
				SetCursorSafely(Cursors.No);
				return;
			}
			DragDropState.SetIsDragging(true);
			DragDropContent ddc = null;
			try
			{
				// Exceptions from GetData are swallowed, so foreign data that cannot be converted
				// is treated like any non-tree data.
				ddc = e.Data.GetData(typeof(DragDropContent)) as DragDropContent;
			}
			catch
			{

			}

			if (ddc != null)
			{
				e.Effect = e.AllowedEffect;
				lastDragKeyState = e.KeyState;
				// For tree content, dragState is the source tree's state, which may belong to
				// another tree; the drag image is positioned from it.
				dragState = ddc.Treeview.DragDropState;
			}
			else
			{
				e.Effect = DragDropEffects.None;

				dragState = DragDropState;
				DragDropState.ContentThumbnailImage = null;
			}
			base.OnDragEnter(e);
			PositionDragImage(dragState, DragDropState.ContentThumbnailImage != null);
		}
		/// <inheritdoc/>
		protected override void OnDragLeave(EventArgs e)
		{
			PositionDragImage(dragState, false);
			SetScrollTimerMode(InvalidateKind.None, false);
			DragDropState.SetIsDragging(false);
			// The point (-1,-1) lies outside the tree, so the hover is cleared.
			UpdateDragHover(new Point(-1, -1));
			if (DragDropOptions.AllowDrop)
			{
				base.OnDragLeave(e);
			}
		}
		/// <inheritdoc/>
		protected override void OnDragOver(DragEventArgs e)
		{
			if (!DragDropOptions.AllowDrop)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			SetCanStartDrag(false);
			Point clientLocation = PointToClient(new Point(e.X, e.Y));

			SetScrollTimerMode(InvalidateKind.None, true);
			DragDropEffects effect = e.Effect;
			Stack<Node> uncollapsed;
			// Work is done only when the pointer moves or the key state changes, because DragOver
			// repeats while the mouse is still.
			if (clientLocation != lastDragPoint)
			{
				lastDragPoint = clientLocation;
				UpdateDragHover(clientLocation);
				if (NodeDisplayRectangle.Contains(clientLocation))
				{
					if (DragDropState.TargetNode != null)
					{
						if (!DragDropState.TargetNode.Expanded && DragDropOptions.AutoExpandMode != eDragAutoExpandMode.Disabled && ShouldAutoExpand())
						{
							// A delay of 0 expands the target at once; otherwise the auto-expand
							// timer handles it.
							if (DragDropOptions.AutoExpandDelay == 0)
							{
								ExpandTargetNode(DragDropState.TargetNode);
							}
							else
							{
								autoExpandTimer.Enabled = true;
							}
						}
						if (DragDropOptions.AutoCollapse && autoCollapseTimes.Count > 0)
						{
							lock (autoCollapseTimes)
							{
								if (autoCollapseTimes.Count > 0)
								{
									// Matching nodes are gathered first and then re-stamped.
									// Assigning dictionary values during enumeration of its keys
									// would invalidate the enumerator. Re-stamping keeps the
									// hovered branch from collapsing.
									uncollapsed = new Stack<Node>();
                                    foreach (Node item in autoCollapseTimes.Keys)
                                    {
                                        if (item == DragDropState.TargetNode || DragDropState.TargetNode.IsParentNode(item))
                                        {
                                            uncollapsed.Push(item);
                                        }
                                    }
                                    while (uncollapsed.Count != 0)
                                    {
										Node n = uncollapsed.Pop();
										autoCollapseTimes[n] = Environment.TickCount;
									}
								}
							}
						}
					}
					e.Effect = ComputeDragEffect(e);
					base.OnDragOver(e);
				}
				else
				{
					// Points outside the node area stop timer scrolling and refuse the drop.
					SetScrollTimerMode(InvalidateKind.None, false);
					e.Effect = DragDropEffects.None;
				}
				DragDropState.SetDragEffects(e.Effect);
				PositionDragImage(dragState, true);
			}
			else if (e.KeyState != lastDragKeyState)
			{
				// Changing a modifier such as Ctrl or Shift without moving recomputes only the
				// effect.
				lastDragKeyState = e.KeyState;
				e.Effect = ComputeDragEffect(e);
				base.OnDragOver(e);
				DragDropState.SetDragEffects(e.Effect);
			}
			// When the effect changes, the timer restarts with the current cursor handle stored in
			// Tag; OnCursorCheckTick compares against it.
			if (DragDropState.Effects != effect)
			{
				GetScrollTimer().Stop();
				GetScrollTimer().Tag = Cursor.Current?.Handle;
				GetScrollTimer().Start();
			}

		}
		/// <inheritdoc/>
		protected override void OnDragDrop(DragEventArgs e)
		{
			DragDropState.SetIsDragging(false);
			PositionDragImage(dragState, false);
			SetScrollTimerMode(InvalidateKind.None, false);
			Node targetNode = DragDropState.RealTargetNode;
			if (targetNode != null)
			{
				lock (autoExpandTimer)
				{
					// The real target and all its ancestors are removed from the collapse map, so
					// the path to the drop point stays expanded. All other entries are then
					// collapsed immediately.
					while (targetNode != null)
					{
						if (autoCollapseTimes.ContainsKey(targetNode))
						{
							autoCollapseTimes.Remove(targetNode);
						}
						targetNode = targetNode.Parent;
					}
				}
			}
			UpdateAutoExpandState(true);
			autoCollapseTimer.Enabled = false;
			ViewUpdate();
			if (DragDropOptions.AllowDrop && DragDropOptions.DropAction != eDropAction.Notify)
			{
				ApplyDropAction(e);
			}

			CollapseFocusedOrAll();

			// The base call runs last, so DragDrop handlers see the tree after the drop action and
			// collapse.
			base.OnDragDrop(e);
		}

		private void OnCursorCheckTick(object sender, EventArgs e)
		{
			// Once the cursor handle differs from the one stored at the effect change, the drag
			// image is repositioned and the check stops.
			if (Cursor.Current?.Handle != (IntPtr?)GetScrollTimer().Tag)
			{
				PositionDragImage(dragState, true);
				GetScrollTimer().Stop();
			}
		}


		private void ApplyDropAction(DragEventArgs de)
		{
			int pos = 0;
			bool copyOperation;
			// Copy proceeds only under AutoCopy or AutoMoveOrCopy, and Move only under AutoMove or
			// AutoMoveOrCopy. Any other effect value, including combined flags, does nothing.
			switch (de.Effect)
			{
				case DragDropEffects.Copy:
					if (DragDropOptions.DropAction != eDropAction.AutoCopy && DragDropOptions.DropAction != eDropAction.AutoMoveOrCopy)
					{
						return;
					}
					copyOperation = true;
					break;
				case DragDropEffects.Move:
					if (DragDropOptions.DropAction != eDropAction.AutoMove && DragDropOptions.DropAction != eDropAction.AutoMoveOrCopy)
					{
						return;
					}
					copyOperation = false;
					break;
				default:
					return;
			}
			DragDropContent content = de.Data.GetData(typeof(DragDropContent)) as DragDropContent;
			if (content == null)
			{
				return;
			}
			// Before uses the target's index and After uses the index plus one; a target at Index
			// 3 dropped After gives 4. An Inside drop leaves pos at 0.
			switch (DragDropState.Position)
			{
				case eDropPosition.Before:
					pos = DragDropState.TargetNode.Index;
					break;
				case eDropPosition.After:
					pos = DragDropState.TargetNode.Index + 1;
					break;
			}
			Node mainParentNode = DragDropState.RealTargetNode ?? Root;
			MoveOrCopyNodes(mainParentNode, DragDropState.Position == eDropPosition.Inside, content.Nodes, copyOperation, pos);
		}
		private void MoveOrCopyNodes(Node mainParentNode, bool mainParentIsTarget, IList<Node> dropNodes, bool copyOperation, int pos)
		{
			var validDropNodes = NodeFlattener.FlattenNodes(dropNodes);
			if (validDropNodes.Count == 0) return;
			IList<Node> selectNodes = null;
			// For a move into a multi-select tree where only some dropped nodes are selected, that
			// subset is remembered for reselection.
			if (!copyOperation && (SelectedNodesCount != dropNodes.Count) && mainParentNode.Treeview.Options.Selection.SelectionMode != eNodeSelectionMode.Single)
			{
				selectNodes = new List<Node>();
				foreach (var node in dropNodes)
				{
					if (!node.IsSelected)
					{
						continue;
					}
					selectNodes.Add(node);
				}
			}
			try
			{
				// Both trees are put into update mode, and they may be the same tree. The finally
				// block always pairs the EndUpdate calls.
				BeginUpdate();
				mainParentNode.Treeview.BeginUpdate();
				for (int i = 0; i < validDropNodes.Count; i++)
				{
					var dropNode = validDropNodes[i];
					if (mainParentIsTarget)
					{
						if (copyOperation)
						{
							dropNode = (Node)dropNode.Clone();
							dropNode.SetParentInternal(mainParentNode, false);
							mainParentNode.Expanded = true;
						}
						else
						{
							dropNode.SetParentInternal(mainParentNode, true);
						}
					}
					else if (dropNode.RealParent != mainParentNode) //moving to / copying into a new parent
					{
						if (copyOperation)
						{
							dropNode = (Node)dropNode.Clone();
						}
						// pos advances after each insert, so several dropped nodes keep their
						// dragged order.
						mainParentNode.Nodes.Insert(pos++, dropNode, true);
					}
					else //reordering
					{
						if (copyOperation)
						{
							dropNode = (Node)dropNode.Clone();
							mainParentNode.Nodes.Insert(pos++, dropNode, true);
						}
						else
						{
							int currentPos = dropNode.Index;
							bool moveOneUp;
							// With the node at index 1, a pos of 1 or 2 skips the node and
							// advances pos. A pos of 3 sets Index to 3 and leaves pos at 3. Moving
							// up from index 4 to pos 1 sets Index 1 and pos 2.
							if (pos >= currentPos)
							{
								if (pos - currentPos <= 1)
								{
									//index - dropping node onto itself, index++ - we are inserting after the droping node thus inserting at the same position as dropping node
									//in reverse order to reorder the nodes correctly
									pos++;
									continue;
								}
								else
								{
									moveOneUp = true;
								}
							}
							else
							{
								moveOneUp = false;
							}
							dropNode.Index = pos++;
							if (moveOneUp)
							{
								pos--;
							}
						}
					}
				}
				// After a move into another tree, single-selection mode selects only the first
				// flattened node. Otherwise the remembered selected subset is selected, or all
				// dropped nodes when no subset was recorded.
				if (!copyOperation && mainParentNode.Treeview != this)
				{
					if (mainParentNode.Treeview.Options.Selection.SelectionMode == eNodeSelectionMode.Single)
					{
						validDropNodes[0].Select(false);
					}
					else
					{
						foreach (var node in selectNodes ?? dropNodes)
						{
							node.Select(false);
						}
					}
				}
			}
			finally
			{

				mainParentNode.Treeview.EndUpdate();
				EndUpdate();
			}
		}
		#endregion
		#endregion
	}
}
