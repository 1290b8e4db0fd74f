/*
 * Column fitting, update batching, scroll-bar layout, window message handling, disposal and the
 * start of in-place editing for the tree control. BeginUpdate and EndUpdate keep a suspend
 * counter. While the counter is above zero, ScheduleViewUpdate, ViewUpdate, UpdateScrollBarsLayout
 * and AutoSizeVisibleColumns2 only set boolean flags or queue columns, and the outermost EndUpdate
 * replays that work once. UpdateDisplayRectangle derives dirtyRect and NodeDisplayRectangle from
 * the client area and the visible scroll bars, and feeds FitColumns and the scroll-bar updates,
 * which can change bar visibility and recompute the rectangle again. The UpdateFlags held in
 * stateStore act as re-entrance guards.
 */
namespace QuataVik.FlexibleTreeView
{
	using Columns;
	using Columns.Base;
	using Drawing;
	using Enums;
	using Events;
	using Events.Columns;
	using Events.Nodes;
	using Events.NodeControls;
	using Nodes;
	using NodeControls;
	using Summaries;
	using Themes;
	using Themes.CustomThemes.System;
	using System;
	using System.ComponentModel.Design;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	/// <summary>
	/// Represents the Windows FlexibleTreeView with NodeControls, controller and selector instances bound to them.
	/// </summary>
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		/// <summary>
		/// Win32 window-style and message values used by CreateParams, WndProc and
		/// PreFilterMessage; the last constant is the flag set passed to SetWindowPos in
		/// ApplyFrameChanged.
		/// </summary>
		private const int WsBorder = 0x00800000;
		private const int WmNcCalcSize = 0x0083;
		private const int WmNcPaint = 0x0085;
		private const int WmMouseWheel = 0x020A;
		private const int WmMouseLeave = 0x02A3;
		private const uint SwpFrameChangedFlags = 0x0237;

		/// <summary>
		/// Fits the visible auto-sized columns, or queues them while updates are suspended
		/// </summary>
		private void AutoSizeVisibleColumns2()
		{
			// Nothing is sized while dragOffset is zero or negative.
			if (dragOffset <= 0)
				return;

			foreach (TreeColumn column in Columns.FilterColumns(eColumnFilter.Visible | eColumnFilter.AutoSized))
			{
				if (paintSuspendCount != 0)
				{
					// The duplicate check keeps each column queued once; EndUpdate drains this
					// list through ResizeColumn when the last suspension ends.
					if (!pendingAutoSizeColumns.Contains(column))
						pendingAutoSizeColumns.Add(column);
				}
				else
				{
					this.AutoSizeColumn(column);
				}
			}
		}

		/// <summary>
		/// Forces the TreeView to fit all the columns to the used space.
		/// </summary>
		/// <remarks>
		/// Resizable columns are scaled proportionally, so that they fit the Width value of the TreeView's node display area.
		/// Columns can specify boundaries (MinWidth and MaxWidth) in which they can be resized. Columns first determine
		/// their proportional widths - the way they should fit; after that it is adjusted to check for boundaries violations.
		/// The remaining space proportionally is allocated to other columns (which haven't exceeded their boundaries).
		/// The last fitted column takes the remaining free space.
		/// </remarks>
		public void FitColumns()
		{
			List<TreeColumn> columnsToFit;
			IEnumerator<TreeColumn> enumerator;
			float multiplier;
			int totalWidth, fixedWidth;
			TreeColumn lastColumn = null;

			totalWidth = 0;
			fixedWidth = 0;
			bool bndryConditionsExist = false;

			// FittingColumns is also set by EndUpdate while it drains queued auto-sizes, so
			// fitting is skipped during that pass and cannot recurse through column width changes.
			if (HasStateFlag(UpdateFlags.FittingColumns))
				return;
			
			if (Columns.Count == 0)
				return;

			AddStateFlags(UpdateFlags.FittingColumns);

			//Calculate the multiplier and initialize other values
			try
			{
				columnsToFit = new List<TreeColumn>();

				using (enumerator = Columns.VisibleColumns.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						var column = enumerator.Current;
						// Widths below 1 count as 1, so zero-width columns still scale and the
						// division below never sees a zero total.
						totalWidth += Math.Max(column.Width, 1);
						// Auto-sized and non-resizable columns keep their width; their sum is
						// tracked so that the resizable columns can absorb the difference.
						if (column.AutoSize || !column.Resizable)
							fixedWidth += Math.Max(column.Width, 1);
						else
						{
							if (column.MinWidth != 0 || column.MaxWidth != 0)
								bndryConditionsExist = true;
							columnsToFit.Add(column);
						}
					}
				}

				if (columnsToFit.Count == 0)
					return;

				List<TreeColumn> adjustedColumns;
				float fitWidth = NodeDisplayRectangle.Right;
				// Example: a display right of 500 and a total width of 400 give a multiplier of
				// 1.25; a multiplier of exactly 1 means the columns already fit.
				multiplier = fitWidth / totalWidth;
				if (multiplier == 1)
					return;

				if (fixedWidth > 0)
				{
					totalWidth -= fixedWidth;
					// Scales only the resizable part. Continuing the example with 100 fixed
					// pixels: totalWidth becomes 300 and the multiplier becomes 1.25 + (125 - 100)
					// / 300 ≈ 1.333, so 300 resizable pixels grow to 400 and, with the fixed 100,
					// fill 500.
					multiplier += (fixedWidth * multiplier - fixedWidth) / totalWidth;
				}

				if (bndryConditionsExist)
				{
					adjustedColumns = new List<TreeColumn>();
					// readjust if boundaries conditions exist
					bool adjusted;
					do
					{
						adjusted = false;
						foreach (var column in columnsToFit)
						{
							if (!adjustedColumns.Contains(column))
							{
								int adjustment = 0;
								// A scaled width outside MinWidth or MaxWidth is clamped. The
								// overflow (positive) or shortfall (negative) is spread over the
								// remaining width by raising or lowering the multiplier, and the
								// scan restarts. Each column is adjusted at most once, so the loop
								// ends.
								int width = (int)(column.Width * multiplier);
								if (column.MaxWidth != 0 && width > column.MaxWidth)
									adjustment = width - column.MaxWidth;
								else if (column.MinWidth != 0 && width < column.MinWidth)
									adjustment = width - column.MinWidth;
								if (adjustment != 0)
								{
									totalWidth -= column.Width;
									// Example: a 100-pixel column with MaxWidth 120 at a
									// multiplier of 1.5 would be 150, an adjustment of 30; with
									// 300 pixels left, totalWidth drops to 200 and the multiplier
									// rises by 0.15.
									multiplier += (float)adjustment / totalWidth;
									adjustedColumns.Add(column);
									adjusted = true;
									break;
								}
							}
						}
					}
					while (adjusted);
				}
				if (multiplier != 1)
				{
					//Do the insertion
					BeginUpdate();
					// Large fixed widths or large adjustments can drive the multiplier below zero,
					// which would otherwise give negative widths.
					if (multiplier < 0)
						multiplier = 0;
					foreach (var column in columnsToFit)
					{
						column.Width = (int)Math.Round(Math.Max(column.Width, 1) * multiplier);
						lastColumn = column;
					}
					ObjectBounds lastBounds = Columns.GetBounds(lastColumn);
					// Rounding each width can leave a few pixels over or short, so the last fitted
					// column is stretched or shrunk to end exactly at the display right edge.
					lastColumn.Width = Math.Max(NodeDisplayRectangle.Right - lastBounds.StartPos, 0);
					ScheduleViewUpdate();
					EndUpdate();
				}
			}
			finally
			{
				// The flag is cleared here in every case, including the early returns inside the
				// try block.
				RemoveStateFlags(UpdateFlags.FittingColumns);
			}
		}
		/// <summary>
		/// v forces a re-sort even when the column shows no node controls. The sort runs under a
		/// wait cursor unless that state flag is set, and the handler gets the column together with
		/// the groups from BuildSortGroups. The BeginUpdate and EndUpdate pair defers any repaint
		/// until all of this has run.
		/// </summary>
		internal void RaiseColumnSortOrderChanged(TreeColumn column, bool v)
		{
			if (HasStateFlag(UpdateFlags.SortingColumns))
				return;

			BeginUpdate();
			if (v || column == null || HasNodesInColumn(column))
			{
				if (!stateFlags[4194304ul])
				{
					try
					{
						SetCursorSafely(Cursors.WaitCursor);
						ApplySortResult(true);
						ViewUpdate();
					}
					finally
					{
						ResetCursor();
					}
				}
			}
			var handler = eventRegistry.ResolveHandler<TreeEventHandler<ColumnSortOrderChangedEventArgs>>(EventKey.ColumnSortOrderChanged);
			if (handler != null)
			{
				var args = new ColumnSortOrderChangedEventArgs(column, BuildSortGroups());
				handler(this, args);
			}
			EndUpdate();
		}
		private bool HasNodesInColumn(TreeColumn column)
		{
			// A single MoveNext answers whether any visible node control is bound to the column,
			// without enumerating the rest.
			return GetColumnNodeControls(column.Id, ColumnFilter.Visible | ColumnFilter.HasColumn).GetEnumerator().MoveNext();
		}
		private void ApplyFillFreeSpaceColumn()
		{
			// Only the first visible column marked FillFreeSpace is refreshed.
			foreach (var column in Columns.VisibleColumns)
			{
				if (column.FillFreeSpace)
				{
					RefreshColumn(column);
					break;
				}
			}
		}

		#region Column helper-methods

		/// <summary>
		/// Shows the column choose form to ask the user to modify visible columns. User can change column order.
		/// </summary>
		public void ShowColumnChooseForm()
		{
			using (ColumnChooseForm form = new ColumnChooseForm(this))
				form.ShowDialog();
		}

		#endregion

		#region Basic Methods (disposing and overriden message handling)

		/// <summary>
		/// Releases the unmanaged resources used by the System.Windows.Forms.Control and optionally releases the managed resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// hasPendingRedraw is set at the end of disposal, so a repeated call returns here, and
			// FullRepaint, ScheduleViewUpdate and RefreshLayoutAndRepaint do nothing afterwards.
			if(hasPendingRedraw)
				return;
			if(disposing)
			{
				SetThemeSubscription(false);
				BeginUpdate();
				// Nodes are cleared inside an update batch, so that the removals are not each
				// repainted.
				Root.Nodes.Clear();

				if(NodeControls.Count>0)
				{
					// A copy is taken so that the collection can be cleared before each control is
					// disposed, instead of disposing while enumerating it.
					var array = new List<NodeControl>(NodeControls);
					NodeControls.Clear();
					foreach (var control in array)
						control.Dispose();
				}
				EndUpdate();

				autoExpandTimer.Dispose();
				clickTimer.Dispose();
				drawContext2.Dispose();
				drawContext.Dispose();
				autoScroller.Dispose();
				defaultMouseHandler.Dispose();
				animator.Dispose();
				keyHandler.Dispose();
				mouseHandler.Dispose();
				scrolling.Dispose();
				focusPen.Dispose();
				Colors.Dispose();
				Images.Dispose();
				filterController.Dispose();
				// The tree registered itself as an application message filter for
				// PreFilterMessage; it is removed here so that disposed instances receive no more
				// messages.
				Application.RemoveMessageFilter(this);
			}
			// debugOverlay is released on both the dispose and the finalizer path.
			if(debugOverlay != null)
			{
				debugOverlay.Dispose();
				debugOverlay = null;
			}
			if (disposing && components != null)
			{
				components.Dispose();
			}
			hasPendingRedraw = true;

			base.Dispose(disposing);
		}

		private void ResetPlaceholder()
		{
		}

		/// <summary>
		/// Hides Control.Dispose so that the explicit call also suppresses finalization.
		/// </summary>
		public new void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

        #endregion

        private void EnsureNotDisposed()
		{
			if(IsDisposed)
				throw new InvalidOperationException(Localizer.GetString("Err_TreeviewAlreadyDisposed"));
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (IsDisposed)
				return;
			if (Visible)
			{
				// CreateControl forces the handle and child controls to exist before layout and
				// repaint run; -1 resets the whole row cache.
				CreateControl();
				FullRepaint();
				UpdateDisplayRectangle();
				ResetRowCache(-1);
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			if (IsDisposed)
				return;
			// An open editor's bounds were clipped to the old NodeDisplayRectangle in
			// PrepareEditorBounds, so editing ends before the rectangle is recomputed.
			EndEdit();
			BeginUpdate();
			UpdateDisplayRectangle();
			foreach (NodeControl c in NodeControls)
			{
				c.Invalidate();
			}
			if (Columns.Count == 0)
			{
				// Without columns, node widths depend on the client size when auto-size or fill
				// controls exist, so the whole tree is measured again.
				if (HasAutoSizeControl() || HasFillControl())
				{
					MeasureNodeTree(null, true, true);
				}
			}
			FullRepaint();
			EndUpdate();
			// Runs after the batch closes, so the fill column is refreshed against the final
			// display rectangle.
			ApplyFillFreeSpaceColumn();
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Create parameters obtained from System.Windows.Forms.Control and modificated in this way.
		/// </summary>
		protected override CreateParams CreateParams
		{
			[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
			get
			{
				CreateParams baseParams = base.CreateParams;
				// Adds the Win32 border style; the WmNcCalcSize and WmNcPaint cases in WndProc
				// then decide the border's space and drawing.
				baseParams.Style |= WsBorder;
				return baseParams;
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			ViewUpdate();
			ProcessCursorMouse();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			// Mono sends WM_KILLFOCUS while Dispose destroys the handle, after the tree has marked itself disposed.
			if (IsDisposed)
			{
				base.OnLostFocus(e);
				return;
			}
			// Cancels any pending drag, drops the hot node and hides the tooltip in one batch, so
			// that only one repaint follows.
			BeginUpdate();
			ResetDragState(true);
			SetCanStartDrag(false);
			ProcessCursorMouse();
			RefreshHotNode();
			FullRepaint();
			HideTooltip();
			EndUpdate();
			base.OnLostFocus(e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			// Stores the height of the bold variant of the font in dragColumnId before repainting.
			dragColumnId = GetBoldFontHeight();
			FullRepaint();
			base.OnFontChanged(e);
		}
		private int GetBoldFontHeight()
		{
			// An already bold font is used as is; otherwise a temporary bold Font is created and
			// disposed by the using block.
			if (Font.Bold)
				return Font.Height;

			using (Font styleFont = new Font(Font, FontStyle.Bold))
			{
				var height = styleFont.Height;
				return height;
			}
		}


		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			ViewUpdate();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Measures the whole tree (null node) once a handle exists.
			MeasureNodeTree(null, false, true);
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			// Both this tree's theme manager and the global active manager are refreshed when they
			// are system-based, because their colours come from system colours.
			var tmSystem = ThemeManager as ThemeManagerSystem;
			if (tmSystem != null)
				tmSystem.RefreshOnColorChange();
			var tmSystemActiveTheme = global::QuataVik.FlexibleTreeView.Themes.ThemeManager.ActiveManager as ThemeManagerSystem;
			if (tmSystemActiveTheme != null)
				tmSystemActiveTheme.RefreshOnColorChange();
			FullRepaint();
			base.OnSystemColorsChanged(e);
		}

		protected override void WndProc(ref Message msg)
		{
			switch (msg.Msg)
			{
				case WmNcCalcSize:
					// A zero WParam carries a plain rectangle rather than the calc-size struct, so
					// base handling takes it.
					if (msg.WParam == IntPtr.Zero)
						break;
					var clientArea = (MessageHelper.NcCalcSizeParams)msg.GetLParam(typeof(MessageHelper.NcCalcSizeParams));
					// Moves each side flagged in Border by one pixel, writes the struct back into
					// LParam with StructureToPtr, and returns without calling base so the adjusted
					// area stands.
					if ((Border & eBorder.Left) != 0)
						clientArea.client.X++;
					if ((Border & eBorder.Top) != 0)
						clientArea.client.Y++;
					if ((Border & eBorder.Right) != 0)
						clientArea.client.Width--;
					if ((Border & eBorder.Bottom) != 0)
						clientArea.client.Height--;
					Marshal.StructureToPtr(clientArea, msg.LParam, true);
					msg.Result = IntPtr.Zero;
					return;
				case WmNcPaint:
					// Mono keeps a non-client paint that its default procedure doesn't see pending, and then queues no client paint.
					if (!MessageHelper.NativeMethods.HasUser32)
						break;
					// If borders specified draw them otherwise draw nothing.
					if (Border != eBorder.None)
						PaintBorder(ref msg);
					// Base is skipped, so only PaintBorder draws the non-client area.
					msg.Result = IntPtr.Zero;
					return;
			}
			base.WndProc(ref msg);
		}

		/// <summary>
		/// Called for every message in the application's queue, because the tree is registered with
		/// Application as a message filter.
		/// </summary>
		public bool PreFilterMessage(ref Message msg)
		{
			if (!IsDisposed)
			{
				switch (msg.Msg)
				{
					case WmMouseWheel:
						if (!Focused)
						{
							// LParam holds screen coordinates, converted to client coordinates
							// here, and the high word of WParam holds the wheel delta, so a tree
							// without focus still gets wheel events.
							Point client = new Point(MessageHelper.LOWORD(msg.LParam), MessageHelper.HIWORD(msg.LParam));
							client = PointToClient(client);
							MouseEventArgs args = new MouseEventArgs(MouseButtons.None, 0, client.X, client.Y, MessageHelper.HIWORD(msg.WParam));
							OnMouseWheel(args);
						}
						break;
					case WmMouseLeave:
						RefreshHotNode();
						break;
				}
			}
			// Returning false never consumes a message.
			return false;     // allow message to continue to next destination
		}

		/// <summary>
		/// Auto-sizes the primary column after a visibility change of the columns.
		/// </summary>
		/// <exception cref="InvalidOperationException">Thrown for any other command.</exception>
		private void HandleColumnAutoSizeCommand(ColumnAutoSizeCommand command)
		{
			if (command == ColumnAutoSizeCommand.Visibility)
			{
				// When dragOffset is above zero, only the primary column is auto-sized, and only
				// if it is both visible and AutoSize; otherwise the tree is just invalidated.
				if (dragOffset > 0)
				{
					var column = GetPrimaryColumn();
					if (column != null && column.Visible && column.AutoSize)
					{
						this.AutoSizeColumn(column);
						ScheduleViewUpdate();
					}
				}
				else
				{
					ViewUpdate();
				}
			}
			else
				throw new InvalidOperationException();
		}

		private void CheckMouseOutsideDisplay(object sender, EventArgs e)
		{
			if (!DisplayRectangle.Contains(PointToClient(MousePosition)))
				RefreshHotNode();
		}

		private void OnVerticalScrollValueChanged(object sender, EventArgs e)
		{
			EndEdit(false);
			BeginUpdate();
			// DisplayRevision is used as the first displayed row: UpdateVerticalScrollBar copies
			// it back into the scroll bar's value and GetNodeByRow reads it.
			DisplayRevision = VertScrollBar.Value;
			RefreshHotNode();
			UpdateScrollBarsLayout();
			EndUpdate();
			if (HorzScrollBar.Visible)
			{
				if (Options.Behavior.SmartVerticalScroll != eSmartVerticalScrollMode.Disabled)
				{
					if (Options.Behavior.SmartVerticalScroll == eSmartVerticalScrollMode.OnScroll
						|| Options.Behavior.SmartVerticalScroll == eSmartVerticalScrollMode.OnMouseHold && VertScrollBar.IsScrolling)
					{
						// Restarting scrollTimer postpones the smart horizontal check until
						// vertical scrolling pauses, and stopping dragTimer cancels a horizontal
						// slide already running.
						dragTimer.Stop();
						scrollTimer.Stop();
						scrollTimer.Start();
					}
				}
			}
		}

		private void OnSmartScrollCheck(object sender, EventArgs e)
		{
			scrollTimer.Stop();
			if (!HorzScrollBar.Visible || Options.Behavior.SmartVerticalScroll == eSmartVerticalScrollMode.OnMouseHold && !VertScrollBar.IsScrolling)
				return;
			if (DisplayRevision == 0 && GetVisibleRowCount() == 0 && Root.ChildrenCount == 0)
				return;

			// pageSize becomes the target horizontal shift: the smallest last-content X over the
			// displayed rows, made relative to the display area and capped so the view never
			// passes clickCount. Example: contents ending at 150, 90 and 120 with a display X of
			// 20 give 70; with clickCount 550 and width 500, 550 - 70 < 500, so the shift is 50.
			pageSize = int.MaxValue;
			for (int row = DisplayRevision; row <= GetVisibleRowCount(); row++)
			{
				Node node = GetNodeByRow(row);
				int contentX = GetLastControlContentX(node);
				if (contentX < pageSize)
					pageSize = contentX;
			}
			pageSize -= NodeDisplayRectangle.X;
			if (clickCount - pageSize < NodeDisplayRectangle.Width)
				pageSize = clickCount - NodeDisplayRectangle.Width;
			if (ScrollXShift != pageSize)
				dragTimer.Start();
		}

		private void OnSmartScrollStep(object sender, EventArgs e)
		{
			if (!HorzScrollBar.Visible)
				dragTimer.Stop();

			// Moves a fraction of the remaining distance per tick, at least 3 pixels, and clamps
			// the last step so it lands exactly on pageSize. Example: 70 pixels left with a factor
			// of 10 gives 7, then 6.
			int step = (int)((double)(pageSize - ScrollXShift) / (double)SmartVerticalScrollSpeedFactor);
			if (step >= 0)
			{
				if (step < 3)
					step = 3;
				if (ScrollXShift + step > pageSize)
					step = pageSize - ScrollXShift;
			}
			else
			{
				if (step > -3)
					step = -3;
				if (ScrollXShift + step < pageSize)
					step = pageSize - ScrollXShift;
			}
			if (HorzScrollBar.Value + step <= HorzScrollBar.Maximum)
			{
				HorzScrollBar.Value += step;
				Refresh();
			}
			if (ScrollXShift == pageSize)
				dragTimer.Stop();
		}

		private void OnHorizontalScrollChanged(object sender, EventArgs e)
		{
			// Focusing the tree ends editing through the focus change; when the tree is already
			// focused, the edit is ended here without saving.
			if (!Focused)
				Focus();
			else
				EndEdit(false);
			ApplyScrollXShift(HorzScrollBar.Value);
			// Auto-size controls depend on the horizontal shift, so the cached layout is rebuilt
			// instead of only invalidating.
			if (HasAutoSizeControl())
			{
				FullRepaint();
				return;
			}
			ViewUpdate();
		}

		public void BeginUpdate()
		{
			paintSuspendCount++;
		}

		public void EndUpdate()
		{
			// Only the outermost EndUpdate replays deferred work. The EndingUpdate flag makes
			// nested BeginUpdate/EndUpdate pairs inside that replay return early.
			paintSuspendCount--;
			if (paintSuspendCount > 0 || HasStateFlag(UpdateFlags.EndingUpdate))
				return;

			AddStateFlags(UpdateFlags.EndingUpdate);
			if (HasPendingItems())
			{
				// FittingColumns blocks FitColumns while columns are resized, and the raised
				// counter makes the repaint requests from ResizeColumn only set flags. One
				// FitColumns call follows if that state flag is set.
				AddStateFlags(UpdateFlags.FittingColumns);
				paintSuspendCount++;
				foreach (TreeColumn column in pendingAutoSizeColumns)
					ResizeColumn(column, null, false);
				pendingAutoSizeColumns.Clear();
				paintSuspendCount--;
				RemoveStateFlags(UpdateFlags.FittingColumns);
				if (stateFlags[2ul])
					FitColumns();
			}
			if (hasFocusChange)
				RaiseSelectionChanged();
			if (isInitializing)
				ResetScrollToVisibleRow();
			if (isCheckingDrag)
			{
				MeasureNodeTree(null, false, false);
			}
			else if (isRefreshing)
			{
				foreach (KeyValuePair<Node, int> pair in nodeLevels)
					MeasureNodeTree(pair.Key, (pair.Value & 2) != 0, (pair.Value & 4) != 0);
				nodeLevels.Clear();
			}
			// isPainting, set by ScheduleViewUpdate or UpdateScrollBarsLayout while suspended,
			// needs the scroll-bar layout as well; isMouseDown, set by ViewUpdate, only needs an
			// invalidate.
			if (isPainting)
				ScheduleViewUpdate();
			else if (isMouseDown)
				ViewUpdate();
			if (isLoaded)
				ScrollToFocusedNode();
			RemoveStateFlags(UpdateFlags.EndingUpdate);
		}

		internal void RefreshLayoutAndRepaint()
		{
			if (hasPendingRedraw)
				return;
			UpdateDisplayRectangle();
			FullRepaint();
		}

		public void FullRepaint()
		{
			if (hasPendingRedraw)
				return;
			RefreshNodeLayout(true);
			ScheduleViewUpdate();
		}

		internal void ScheduleViewUpdate()
		{
			if (hasPendingRedraw)
				return;
			if (paintSuspendCount > 0)
			{
				isPainting = true;
				return;
			}
			UpdateScrollBarsLayout();
			ViewUpdate();
			isPainting = false;
		}

		public void ViewUpdate()
		{
			if (paintSuspendCount == 0)
			{
				// Invalidate(false) leaves child controls such as the scroll bars unpainted.
				Invalidate(false);
				isMouseDown = false;
				return;
			}
			isMouseDown = true;
		}

		internal void ApplyFrameChanged()
		{
			// Zero position and size with the flags in SwpFrameChangedFlags make Windows recompute
			// the frame, which comes back through the WmNcCalcSize case of WndProc.
			MessageHelper.NativeMethods.SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0, SwpFrameChangedFlags);
		}

		private void RefreshNodeLayout(bool resetBounds)
		{
			if (resetBounds)
				boundsCalculator.Clear();
			ResetRowCache(-1);
		}

		private void ResetScrollToVisibleRow()
		{
			if (paintSuspendCount > 0)
			{
				isInitializing = true;
				return;
			}
			// If the first displayed row no longer maps to a node, the view returns to the top;
			// while suspended, this is deferred through isInitializing.
			if (GetNodeByRow(DisplayRevision) == null)
				DisplayRevision = 0;
		}

		private void UpdateScrollBarsLayout()
		{
			if (paintSuspendCount > 0)
			{
				isPainting = true;
				return;
			}
			Rectangle client = ClientRectangle;
			// Showing one bar shrinks the area left for the other, so each bar is checked again
			// when the other one changed.
			bool verticalChanged = UpdateVerticalScrollBar();
			bool horizontalChanged = UpdateHorizontalScrollBar();
			if (horizontalChanged)
				verticalChanged |= UpdateVerticalScrollBar();
			if (verticalChanged)
				horizontalChanged |= UpdateHorizontalScrollBar();
			isFiltering = false;
			if (HorzScrollBar.Visible)
			{
				HorzScrollBar.Width = dirtyRect.Width;
				HorzScrollBar.Top = client.Bottom - HorzScrollBar.Height;
				// isFiltering is set only if isSorting was set and a bar that changed visibility
				// now lies under the mouse pointer; isSorting is cleared after every layout.
				if (isSorting & horizontalChanged)
				{
					if (HorzScrollBar.Control.Bounds.Contains(PointToClient(MousePosition)))
						isFiltering = true;
				}
			}
			if (VertScrollBar.Visible)
			{
				VertScrollBar.Height = dirtyRect.Height;
				VertScrollBar.Left = client.Right - VertScrollBar.Width;
				if (isSorting & verticalChanged)
				{
					if (VertScrollBar.Control.Bounds.Contains(PointToClient(MousePosition)))
						isFiltering = true;
				}
			}
			isSorting = false;
		}

		private bool UpdateVerticalScrollBar()
		{
			bool visible = false;
			if (stateFlags[262144ul])
			{
				int lastRow = GetVisibleRowCount();
				// Overflow is where the last displayed row ends, measured from the bottom of the
				// display area. When it is positive, the rows from DisplayRevision onward are
				// counted down to find how many fit.
				int overflow = boundsCalculator.GetObjectBounds(null, lastRow).RealEndPos - NodeDisplayRectangle.Height;
				if (overflow > 0)
				{
					int row = DisplayRevision;
					for (; overflow > 0 && row < lastRow; row++, lastRow--)
						overflow -= boundsCalculator.GetObjectBounds(null, row).RealSize;
				}
				else if (overflow != 0)
				{
					// Content ends above the bottom, so the view scrolls back by whole rows that
					// fit in the gap. Example: a 45-pixel gap with 20-pixel rows moves
					// DisplayRevision from 10 to 8, leaving 5 pixels.
					overflow *= -1;
					int row = DisplayRevision;
					for (; overflow > 0 && row > 0; row--)
					{
						ObjectBounds previous = boundsCalculator.GetObjectBounds(null, row - 1);
						if (previous.RealSize > overflow)
							break;
						overflow -= previous.RealSize;
					}
					DisplayRevision = row;
				}
				int visibleRows = lastRow - DisplayRevision + 1;
				int totalRows = Root.ExpandedChildrenCount;
				// The bar is needed when not all expanded rows fit, or when the last row ends
				// below the display area.
				visible = visibleRows < totalRows;
				if (!visible && totalRows > 0)
					visible = boundsCalculator.GetObjectBounds(null, totalRows - 1).RealEndPos > NodeDisplayRectangle.Height;
				if (visible)
				{
					VertScrollBar.LargeChange = visibleRows;
					VertScrollBar.Maximum = totalRows - 1;
					VertScrollBar.Value = DisplayRevision;
				}
			}
			if (VertScrollBar.Visible != visible)
			{
				VertScrollBar.Visible = visible;
				if (!NeedsVerticalScroll())
					VertScrollBar.Value = 0;
				// A change in visibility changes the display area, so it is recomputed and true
				// tells UpdateScrollBarsLayout to check the other bar.
				UpdateDisplayRectangle();
				ResetRowCache(-1);
				return true;
			}
			return false;
		}

		private bool UpdateHorizontalScrollBar()
		{
			bool visible = false;
			if (stateFlags[131072ul])
			{
				int displayRight = NodeDisplayRectangle.Right;
				HorzScrollBar.SmallChange = 5;
				// clickCount is used as the content width; a last visible FillFreeSpace column
				// that starts inside the view stretches the content to the display right edge.
				int contentWidth = clickCount;
				if (Columns.Count > 0)
				{
					TreeColumn lastColumn = Columns.LastVisible;
					if (lastColumn?.FillFreeSpace == true)
					{
						if (lastColumn.Bounds.StartPos < displayRight)
							contentWidth = displayRight;
					}
				}
				HorzScrollBar.Maximum = Math.Max(contentWidth, displayRight);
				HorzScrollBar.LargeChange = Math.Max(displayRight, 0);
				visible = HorzScrollBar.LargeChange < HorzScrollBar.Maximum;
				if (visible)
					HorzScrollBar.Value = Math.Min(HorzScrollBar.Value, HorzScrollBar.Maximum - HorzScrollBar.LargeChange + 1);
			}
			if (HorzScrollBar.Visible != visible)
			{
				HorzScrollBar.Visible = visible;
				if (!visible)
					HorzScrollBar.Value = 0;
				UpdateDisplayRectangle();
				ResetRowCache(-1);
				return true;
			}
			return false;
		}

		private void UpdateDisplayRectangle()
		{
			// dirtyRect is the client area without the scroll bars; NodeDisplayRectangle also
			// removes the column header space at the top and any summary rows at the bottom.
			dirtyRect = ClientRectangle;
			if (VertScrollBar.Visible)
				dirtyRect.Width -= VertScrollBar.Width;
			if (HorzScrollBar.Visible)
				dirtyRect.Height -= HorzScrollBar.Height;
			int previousRight = NodeDisplayRectangle.Right;
			Rectangle nodeArea = dirtyRect;
			nodeArea.Y += GetColumnHeaderSpace();
			nodeArea.Height -= GetColumnHeaderSpace();
			if (Summaries.Treeview.Visible && Summaries.Treeview.LevelsCount > 0)
				nodeArea.Height -= CalculateSummaryOffset(Summaries.Treeview.LevelsCount);
			NodeDisplayRectangle = nodeArea;
			// FitColumns reads NodeDisplayRectangle.Right, so the rectangle must be stored first;
			// fitting reruns only when that edge moved.
			if (stateFlags[2ul])
			{
				if (NodeDisplayRectangle.Right != previousRight)
					FitColumns();
			}
		}

		private void SetScrollTimerMode(InvalidateKind kind, bool enabled)
		{
			// The timer runs only while a vertical bar is shown. Both handlers are detached first,
			// so repeated calls never stack handlers, and kinds other than Scroll and DragOver
			// attach none.
			clickTimer.Enabled = enabled && VertScrollBar.Visible;
			if (clickTimer.Enabled)
			{
				clickTimer.Tick -= new EventHandler(OnDragStateTick);
				clickTimer.Tick -= new EventHandler(HandleDragOver);
				switch (kind)
				{
					case InvalidateKind.Scroll:
						clickTimer.Tick += new EventHandler(OnDragStateTick);
						break;
					case InvalidateKind.DragOver:
						clickTimer.Tick += new EventHandler(HandleDragOver);
						break;
				}
			}
		}

		private void ComputeLastVisibleRow()
		{
			// The flag guards against re-entrance while bounds are calculated; a nested call
			// throws.
			if (stateFlags[2199023255552ul])
				throw new InvalidOperationException(ResourceStrings.GetString(-552952357));
			stateFlags[2199023255552ul] = true;
			// hoverColumnId counts rows from DisplayRevision along expanded nodes and stops at the
			// first row ending at or below the display height, so it ends as the last row that is
			// at least partly visible.
			hoverColumnId = DisplayRevision;
			Node node = FirstVisibleNode;
			Rectangle area = NodeDisplayRectangle;
			while (node != null)
			{
				boundsCalculator.SetNodeIndent(DisplayRevision, hoverColumnId);
				if (boundsCalculator.GetObjectBounds(node, hoverColumnId).EndPos >= area.Height)
					break;
				node = node.NextExpandedNode;
				if (node != null)
					hoverColumnId++;
			}
			stateFlags[2199023255552ul] = false;
		}

		internal void EnsureLastVisibleRow()
		{
			// -1 means the last visible row has not been computed.
			if (hoverColumnId == -1)
				ComputeLastVisibleRow();
		}

		internal bool IsPointInDisplayArea(Point point)
		{
			return NodeDisplayRectangle.Contains(point);
		}

		internal void AddStateFlags(UpdateFlags flags)
		{
			stateStore |= flags;
		}

		internal void RemoveStateFlags(UpdateFlags flags)
		{
			stateStore &= ~flags;
		}

		private bool HasStateFlag(UpdateFlags flag)
		{
			return (stateStore & flag) != 0;
		}

		#region Editing

		/// <summary>
		/// Starts editing the focused node in the given control.
		/// </summary>
		/// <param name="control">The control to use for editing</param>
		public void BeginEdit(EditableControl control)
		{
			// Nothing happens without a control or a focused, enabled node, or when this control
			// is already editing. An earlier editor is ended without cancelling, and the new
			// editor is registered only if its BeginEdit accepts the node.
			if(control!=null && FocusedNode!=null && FocusedNode.Enabled && (object)CurrentEditor!=(object)control)
			{
				EndCurrentEdit(false);
				PrepareEditorBounds(control,drawContext2);
				if (control.BeginEdit(FocusedNode, drawContext2))
				{
					SetCurrentEditor(control);
				}
			}
		}

		/// <summary>
		/// Stops the current editing of the focused node.
		/// </summary>
		/// <param name="cancel">If true, changes will be canceled and editing discontinued</param>
		private void EndCurrentEdit(bool cancel)
		{
			if (CurrentEditor != null)
			{
				CurrentEditor.EndEdit(cancel);
				SetCurrentEditor(null);
			}
		}

		private void PrepareEditorBounds(EditableControl control, DrawContext context)
		{
			context.PrepareForNode(FocusedNode, -1);
			// Bounds are measured with DisplayFormat disabled, and its previous state is then
			// restored.
			bool oldEnabled = control.DisplayFormat.Enabled;
			control.DisplayFormat.Enabled = false;
			context.Bounds = GetControlBounds(FocusedNode, control, true);
			control.DisplayFormat.Enabled = oldEnabled;
			// Clips the editor at the right edge of the display area. Example: X 300, width 250
			// and a display width of 500 give 200.
			context.Bounds.Width = Math.Min(context.Bounds.Width, NodeDisplayRectangle.Width - context.Bounds.X);
		}
		#endregion
	}
}
