/*
 * Lazily produces layout records for tree cells through resumable enumerators whose integer state
 * field records where the next MoveNext resumes. The node-layout enumerator first yields controls
 * laid out together by CreateControlListData, then, from the first control whose span isn't 1,
 * widens the clip over the spanned columns and yields that control's data. The column-cell
 * iterator runs EnumerateCellRows once per visible column, narrowing the shared cell entry's item
 * bounds to that column and restoring its content bounds afterwards. The extra-area iterator
 * stacks extra bottom areas below a bounds' end and yields those that intersect the display. On
 * exhaustion or on an exception, each iterator disposes whatever inner enumerator its state holds
 * open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView
{
	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		#region Delegates

		/// <summary>
		/// Supplies layout data for a node's controls, limited to the control parts selected by the
		/// filter.
		/// </summary>
		internal delegate IEnumerable<NodeControlData> NodeControlProvider(Node node, ControlPartFilter filter);

		#endregion

		#region Nested types

		private sealed partial class NodeLayoutHelper : IDisposable
		{
			internal sealed partial class ColumnLayoutEnumerator : IEnumerable<NodeControlData>, IEnumerable, IEnumerator<NodeControlData>, IDisposable, IEnumerator
			{
				/// <summary>
				/// State 0 starts. States 1 to 4 resume the all-controls, leading, fill and span
				/// passes. Any other value ends the sequence. After the switch, the read flags
				/// choose which inner enumerator to pull from next.
				/// </summary>
				bool IEnumerator.MoveNext()
				{
					// If anything throws, the catch disposes the iterator, which releases the
					// inner enumerator, and then rethrows.
					try
					{
						NodeLayoutHelper helper = this.Owner;
						bool readAll = false;
						bool readLeading = false;
						bool readFill = false;
						bool readSpan = false;
						switch (this.state)
						{
						case 0:
						{
							this.state = -1;
							this.columnPosition = -1;
							// With the FirstVisibleNode option set, the zero-width and right-edge
							// checks below are relaxed, so layout continues past the visible area.
							this.columnsWrapped = (this.drawOptions & ControlPartFilter.FirstVisibleNode) != 0;
							// Finds the first control whose span isn't 1. columnPosition stays -1
							// when dynamic spans are off or when every control spans one column.
							if (helper.owner.UsesDynamicColumnSpan())
							{
								// This flag chooses between per-node spans from GetColumnSpan and
								// each control's fixed ColumnSpan. The span loop below makes the
								// same choice.
								bool useNodeSpans = helper.owner.stateFlags[1099511627776uL];
								for (int i = 0; i < this.controls.Count; i++)
								{
									int span;
									if (useNodeSpans)
									{
										span = helper.owner.GetColumnSpan(this.node, this.controls[i]);
									}
									else
									{
										span = this.controls[i].ColumnSpan;
									}
									if (span != 1)
									{
										this.columnPosition = i;
										break;
									}
								}
							}
							if (this.columnPosition == -1)
							{
								// An empty clip yields nothing. Zero width is tolerated only when
								// columnsWrapped is set, and zero height always ends the sequence.
								if ((this.clipBounds.Width == 0 && !this.columnsWrapped) || this.clipBounds.Height == 0)
								{
									return false;
								}
								// With no spanning control, all controls are laid out in one call
								// and the results are forwarded one at a time through state 1.
								this.columnEnumerator = helper.CreateControlListData(this.node, this.controls, this.clipBounds, this.drawOptions).GetEnumerator();
								this.state = -3;
								readAll = true;
								break;
							}
							// The list is copied so that trimming it for the leading pass leaves
							// the caller's list untouched.
							this.pendingControls = new List<NodeControl>(this.controls);
							// Controls before the first spanning one are laid out together. For
							// example, with spans 1, 1, 2 columnPosition is 2, so the first two
							// controls form the leading pass. When columnPosition is 0 or the clip
							// is empty, control falls straight into the span loop.
							if (this.columnPosition > 0 && this.clipBounds.Width != 0 && this.clipBounds.Height != 0)
							{
								this.pendingControls.RemoveRange(this.columnPosition, this.pendingControls.Count - this.columnPosition);
								this.columnEnumerator = helper.CreateControlListData(this.node, this.pendingControls, this.clipBounds, this.drawOptions).GetEnumerator();
								this.state = -4;
								readLeading = true;
							}
							break;
						}
						case 1:
							this.state = -3;
							readAll = true;
							break;
						case 2:
						{
							this.state = -4;
							int previousX = this.clipBounds.X;
							// After each leading control, the clip's left edge moves to a position
							// derived from the data just yielded. The width shrinks by the same
							// amount, so the right edge stays put.
							this.clipBounds.X = this.currentData.BodyBounds.X - this.currentData.Control.Padding.Left + this.currentData.measuredHeight;
							this.clipBounds.Width -= this.clipBounds.X - previousX;
							// Once the leading controls use up the clip width, the leading pass
							// stops and flow moves to the span loop.
							if (this.clipBounds.Width <= 0)
							{
								this.clipBounds.Width = 0;
								this.DisposeLeadingControlEnumerator();
								this.columnEnumerator = null;
							}
							else
							{
								this.currentData = null;
								readLeading = true;
							}
							break;
						}
						case 3:
							this.state = -5;
							readFill = true;
							break;
						case 4:
							this.state = -6;
							readSpan = true;
							break;
						default:
							return false;
						}
						if (readAll)
						{
							if (this.columnEnumerator.MoveNext())
							{
								this.current = this.columnEnumerator.Current;
								this.state = 1;
								return true;
							}
							this.DisposeControlEnumerator();
							this.columnEnumerator = null;
							return false;
						}
						if (readFill)
						{
							if (this.columnEnumerator.MoveNext())
							{
								this.current = this.columnEnumerator.Current;
								this.state = 3;
								return true;
							}
							this.DisposeColumnControlEnumerator();
							this.columnEnumerator = null;
							return false;
						}
						if (readLeading)
						{
							if (this.columnEnumerator.MoveNext())
							{
								this.currentData = this.columnEnumerator.Current;
								this.current = this.currentData;
								this.state = 2;
								return true;
							}
							this.DisposeLeadingControlEnumerator();
							this.columnEnumerator = null;
						}
						// On a fresh entry into the span loop (not resuming a span), the clip X is
						// pulled back if it passed the current column's real end. The row bounds
						// are reset, and the control index is set to the first spanning control.
						if (!readSpan)
						{
							TreeColumn column = this.columns[this.columnIndex];
							// For example, X at 130 with the column ending at 120 gives an
							// overflow of 10, which moves X back to 120.
							int overflow = this.clipBounds.X - column.Bounds.RealEndPos;
							if (overflow > 0)
							{
								this.clipBounds.X -= overflow;
							}
							this.columnBounds = helper.owner.NodeDisplayRectangle;
							this.controlIndex = this.columnPosition;
						}
						while (true)
						{
							if (readSpan)
							{
								if (this.columnEnumerator.MoveNext())
								{
									this.current = this.columnEnumerator.Current;
									this.state = 4;
									return true;
								}
								this.DisposeSpanControlEnumerator();
								this.columnEnumerator = null;
								readSpan = false;
								// Spans can consume the last column, and then nothing remains to
								// lay out.
								if (this.columnIndex >= this.columns.Count)
								{
									return false;
								}
								// The next cell starts at the previous clip's right edge and is
								// one column wide. controlIndex moves on to the next control.
								this.clipBounds.X = this.clipBounds.Right;
								this.clipBounds.Width = this.columns[this.columnIndex].Width;
								this.controlIndex++;
							}
							if (this.controlIndex >= this.controls.Count)
							{
								return false;
							}
							// Layout stops once the clip starts to the right of the row's right
							// edge plus the horizontal scroll shift, unless columnsWrapped is set.
							if (this.clipBounds.X > this.columnBounds.Right + helper.owner.ScrollXShift && !this.columnsWrapped)
							{
								return false;
							}
							NodeControl nodeControl = this.controls[this.controlIndex];
							int columnSpan;
							if (helper.owner.stateFlags[1099511627776uL])
							{
								columnSpan = helper.owner.GetColumnSpan(this.node, this.controls[this.controlIndex]);
							}
							else
							{
								columnSpan = nodeControl.ColumnSpan;
							}
							// A control spanning exactly one column ends the sequence here, so
							// after the first spanning control only multi-column or fill controls
							// are laid out.
							if (columnSpan == 1)
							{
								return false;
							}
							// A span of -1 stretches the control from clip X to the row's right
							// edge. Its results go out through state 3, and the sequence ends when
							// they run out. For example, a right edge of 500, a shift of 0 and an
							// X of 320 give a width of 180.
							if (columnSpan == -1)
							{
								this.clipBounds.Width = this.columnBounds.Right + helper.owner.ScrollXShift - this.clipBounds.X;
								if (!(this.clipBounds.Width > 0 | this.columnsWrapped))
								{
									return false;
								}
								this.pendingControls.Clear();
								this.pendingControls.Add(nodeControl);
								this.columnEnumerator = helper.CreateControlListData(this.node, this.pendingControls, this.clipBounds, this.drawOptions).GetEnumerator();
								this.state = -5;
								if (this.columnEnumerator.MoveNext())
								{
									this.current = this.columnEnumerator.Current;
									this.state = 3;
									return true;
								}
								this.DisposeColumnControlEnumerator();
								this.columnEnumerator = null;
								return false;
							}
							// The widths of the following columns are added until the span is
							// covered or the columns run out. For example, span 3 at columnIndex 1
							// adds columns 2 and 3 and leaves columnIndex at 4.
							int lastColumn = this.columnIndex + columnSpan;
							this.columnIndex++;
							while (this.columnIndex < lastColumn && this.columnIndex < this.columns.Count)
							{
								this.clipBounds.Width += this.columns[this.columnIndex].Width;
								this.columnIndex++;
							}
							this.pendingControls.Clear();
							this.pendingControls.Add(nodeControl);
							this.columnEnumerator = helper.CreateControlListData(this.node, this.pendingControls, this.clipBounds, this.drawOptions).GetEnumerator();
							this.state = -6;
							readSpan = true;
						}
					}
					catch
					{
						((IDisposable)this).Dispose();
						throw;
					}
				}
			}

			/// <summary>
			/// Holds a column range from Start2 to End, the controls placed in it, an optional
			/// expanded state and a full-row marker.
			/// </summary>
			internal sealed class ColumnLayout
			{
				public int Start2;

				public int End;

				public List<NodeControl> Controls;

				public bool? Expanded;

				public bool IsFullRow;
			}
		}

		private sealed partial class ColumnCellIterator : IEnumerable<SummaryEntry>, IEnumerable, IEnumerator<SummaryEntry>, IDisposable, IEnumerator
		{
			/// <summary>
			/// -3 forwards rows when there are no columns, -4 walks columns and -5 forwards one
			/// column's cells. 1 and 2 are the suspended forms of -3 and -5, and Dispose uses these
			/// values to know which enumerators are open.
			/// </summary>
			private int state;

			private SummaryEntry current;

			/// <summary>
			/// GetEnumerator reuses this instance only on the thread recorded here.
			/// </summary>
			private int threadId;

			private IEnumerable source;

			public IEnumerable Items;

			public FlexibleTreeView Owner;

			private SummaryEntry cellInfo;

			public SummaryEntry Cell;

			/// <summary>
			/// When set, only this column produces cells. Null lets every visible column produce
			/// cells.
			/// </summary>
			private TreeColumn filterColumn;

			public TreeColumn Column;

			private IEnumerator<SummaryEntry> cellEnumerator;

			private Rectangle visibleBounds;

			private Rectangle columnBounds;

			private IEnumerator<TreeColumn> columnEnumerator;

			/// <summary>
			/// Holds the cell's content bounds from before one column's enumeration, so they can be
			/// restored before the next column starts.
			/// </summary>
			private Rectangle savedArea;

			[DebuggerHidden]
			public ColumnCellIterator(int state)
			{
				this.state = state;
				this.threadId = Environment.CurrentManagedThreadId;
			}

			/// <summary>
			/// With no columns, rows are enumerated once with a null column. Otherwise each visible
			/// column's clipped bounds become the cell's item bounds, and that column's rows are
			/// forwarded.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				try
				{
					FlexibleTreeView flexibleTreeView = this.Owner;
					bool readRows = false;
					bool readColumnCells = false;
					switch (this.state)
					{
					case 0:
						this.state = -1;
						// A null source produces an empty sequence.
						if (this.source == null)
						{
							return false;
						}
						if (flexibleTreeView.Columns.Count == 0)
						{
							this.cellEnumerator = flexibleTreeView.EnumerateCellRows(this.source, (TreeColumn)null, this.cellInfo).GetEnumerator();
							this.state = -3;
							readRows = true;
							break;
						}
						this.visibleBounds = this.cellInfo.itemBounds;
						this.columnBounds = default(Rectangle);
						this.columnEnumerator = flexibleTreeView.Columns.VisibleColumns.GetEnumerator();
						this.state = -4;
						break;
					case 1:
						this.state = -3;
						readRows = true;
						break;
					case 2:
						this.state = -5;
						readColumnCells = true;
						break;
					default:
						return false;
					}
					if (readRows)
					{
						if (this.cellEnumerator.MoveNext())
						{
							this.current = this.cellEnumerator.Current;
							this.state = 1;
							return true;
						}
						this.DisposeRowEnumerator();
						this.cellEnumerator = null;
						return false;
					}
					while (true)
					{
						if (readColumnCells)
						{
							if (this.cellEnumerator.MoveNext())
							{
								this.current = this.cellEnumerator.Current;
								this.state = 2;
								return true;
							}
							this.DisposeColumnCellEnumerator();
							this.cellEnumerator = null;
							// Restoring the content bounds stops changes made while enumerating
							// one column from leaking into the next.
							this.cellInfo.contentBounds = this.savedArea;
							this.savedArea = default(Rectangle);
							readColumnCells = false;
						}
						if (!this.columnEnumerator.MoveNext())
						{
							break;
						}
						TreeColumn column = this.columnEnumerator.Current;
						if (this.filterColumn != null && (object)this.filterColumn != (object)column)
						{
							continue;
						}
						ObjectBounds bounds = column.Bounds;
						this.columnBounds.X = bounds.StartPos;
						this.columnBounds.Y = this.visibleBounds.Y;
						// The width is one less than the column size. For example, a column at 100
						// of size 80 gives X 100 and width 79 before clipping to the visible
						// bounds.
						this.columnBounds.Width = bounds.Size - 1;
						this.columnBounds.Height = this.visibleBounds.Height;
						this.columnBounds.Intersect(this.visibleBounds);
						// Columns that fall wholly outside the visible bounds are skipped.
						if (this.columnBounds.Width <= 0 || this.columnBounds.Height <= 0)
						{
							continue;
						}
						this.cellInfo.itemBounds = this.columnBounds;
						this.savedArea = this.cellInfo.contentBounds;
						this.cellEnumerator = flexibleTreeView.EnumerateCellRows(this.source, column, this.cellInfo).GetEnumerator();
						this.state = -5;
						readColumnCells = true;
					}
					this.DisposeColumnEnumerator();
					this.columnEnumerator = null;
					this.visibleBounds = default(Rectangle);
					this.columnBounds = default(Rectangle);
					return false;
				}
				catch
				{
					((IDisposable)this).Dispose();
					throw;
				}
			}
		}

		private sealed partial class ExtraAreaIterator : IEnumerable<NodeLayoutInfo>, IEnumerable, IEnumerator<NodeLayoutInfo>, IDisposable, IEnumerator
		{
			private int state;

			private NodeLayoutInfo current;

			private int threadId;

			/// <summary>
			/// EndPos gives the top of the first extra area, and ExtraBottomAreas maps each node to
			/// its area's height.
			/// </summary>
			private ObjectBounds areaBounds;

			public ObjectBounds Bounds;

			public FlexibleTreeView Owner;

			private Rectangle clipArea;

			private int currentY;

			private int index;

			private int lastIndex;

			/// <summary>
			/// Dispose is called on this field itself, and the field is reset after the loop
			/// finishes.
			/// </summary>
			private Dictionary<Node, int>.Enumerator areaEnumerator;

			[DebuggerHidden]
			public ExtraAreaIterator(int state)
			{
				this.state = state;
				this.threadId = Environment.CurrentManagedThreadId;
			}

			/// <summary>
			/// Areas are placed top to bottom in dictionary order, and each visible one is yielded
			/// with its full and clipped bounds.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				try
				{
					FlexibleTreeView flexibleTreeView = this.Owner;
					if (this.state == 0)
					{
						this.state = -1;
						// A missing or empty area map yields nothing.
						if (this.areaBounds.ExtraBottomAreas == null || this.areaBounds.ExtraBottomAreas.Count == 0)
						{
							return false;
						}
						this.clipArea = flexibleTreeView.NodeDisplayRectangle;
						// Shifting the clip by the horizontal scroll makes it comparable with the
						// scroll-adjusted rectangles built below.
						this.clipArea.X += flexibleTreeView.ScrollXShift;
						this.currentY = this.areaBounds.EndPos;
						this.index = 0;
						this.lastIndex = this.areaBounds.ExtraBottomAreas.Count - 1;
						this.areaEnumerator = this.areaBounds.ExtraBottomAreas.GetEnumerator();
						this.state = -3;
					}
					else if (this.state == 1)
					{
						this.state = -3;
					}
					else
					{
						return false;
					}
					while (this.areaEnumerator.MoveNext())
					{
						KeyValuePair<Node, int> keyValuePair = this.areaEnumerator.Current;
						Node node;
						// For an expanded node with children, the area's left edge comes from the
						// first child's bounds instead of the node's own bounds.
						if (keyValuePair.Key.Expanded && keyValuePair.Key.HasChildren)
						{
							node = keyValuePair.Key.Nodes[0];
						}
						else
						{
							node = keyValuePair.Key;
						}
						Rectangle rectangle = flexibleTreeView.CalculateNodeBounds(node, HitPart.ThisVisibleNode);
						int x = rectangle.X;
						int width = this.clipArea.Width - x;
						rectangle = flexibleTreeView.NodeDisplayRectangle;
						// The width runs from x to the display's right edge plus the scroll shift.
						// For example, a clip width of 400, an x of 50, a display X of 0 and a
						// shift of 0 give 350.
						Rectangle rectangle2 = new Rectangle(x, this.currentY, width + rectangle.X + flexibleTreeView.ScrollXShift, keyValuePair.Value);
						int num2 = this.index;
						this.index = num2 + 1;
						// Every area except the last loses 2 pixels of height.
						if (num2 < this.lastIndex)
						{
							rectangle2.Height -= 2;
						}
						Rectangle rectangle3 = Rectangle.Intersect(rectangle2, this.clipArea);
						// The next area starts one pixel short of this area's full height. For
						// example, heights 20 and 30 starting from EndPos 100 begin at 100 and
						// 119.
						this.currentY += keyValuePair.Value - 1;
						// Areas clipped to nothing are skipped, but currentY has already moved
						// past them.
						if (rectangle3.Width > 0 && rectangle3.Height > 0)
						{
							NodeLayoutInfo info = new NodeLayoutInfo
							{
								Node = keyValuePair.Key,
								NodeBounds = rectangle2,
								ContentBounds = rectangle3
							};
							this.current = info;
							this.state = 1;
							return true;
						}
					}
					this.DisposeAreaEnumerator();
					this.areaEnumerator = default(Dictionary<Node, int>.Enumerator);
					return false;
				}
				catch
				{
					((IDisposable)this).Dispose();
					throw;
				}
			}
		}

		private sealed partial class ColumnCellIterator
		{
			SummaryEntry IEnumerator<SummaryEntry>.Current
			{
				get { return current; }
			}

			object IEnumerator.Current
			{
				get { return current; }
			}

			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// In states -5 and 2, both the cell enumerator and the enclosing column enumerator are
			/// open. The finally ensures the column enumerator is disposed even if disposing the
			/// cell enumerator throws.
			/// </summary>
			void IDisposable.Dispose()
			{
				switch (state)
				{
				case -3:
				case 1:
					DisposeRowEnumerator();
					break;
				case -4:
					DisposeColumnEnumerator();
					break;
				case -5:
				case 2:
					try
					{
						DisposeColumnCellEnumerator();
					}
					finally
					{
						DisposeColumnEnumerator();
					}
					break;
				}
			}

			/// <summary>
			/// The instance is reused only when its state is -2 on its creating thread. Otherwise a
			/// new iterator in state 0 gets the same owner. Either way, the public inputs are
			/// copied into the fields that MoveNext reads.
			/// </summary>
			IEnumerator<SummaryEntry> IEnumerable<SummaryEntry>.GetEnumerator()
			{
				ColumnCellIterator result;
				if (state == -2 && threadId == Environment.CurrentManagedThreadId)
				{
					state = 0;
					result = this;
				}
				else
				{
					result = new ColumnCellIterator(0);
					result.Owner = Owner;
				}
				result.source = Items;
				result.cellInfo = Cell;
				result.filterColumn = Column;
				return result;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<SummaryEntry>)this).GetEnumerator();
			}

			private void DisposeRowEnumerator()
			{
				state = -1;
				if (cellEnumerator != null)
					cellEnumerator.Dispose();
			}

			private void DisposeColumnEnumerator()
			{
				state = -1;
				if (columnEnumerator != null)
					columnEnumerator.Dispose();
			}

			private void DisposeColumnCellEnumerator()
			{
				// The state returns to -4 because the column enumerator is still open and the
				// column walk continues.
				state = -4;
				if (cellEnumerator != null)
					cellEnumerator.Dispose();
			}
		}

		private sealed partial class ExtraAreaIterator
		{
			NodeLayoutInfo IEnumerator<NodeLayoutInfo>.Current
			{
				get { return current; }
			}

			object IEnumerator.Current
			{
				get { return current; }
			}

			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			void IDisposable.Dispose()
			{
				if (state == -3 || state == 1)
					DisposeAreaEnumerator();
			}

			IEnumerator<NodeLayoutInfo> IEnumerable<NodeLayoutInfo>.GetEnumerator()
			{
				ExtraAreaIterator result;
				if (state == -2 && threadId == Environment.CurrentManagedThreadId)
				{
					state = 0;
					result = this;
				}
				else
				{
					result = new ExtraAreaIterator(0);
					result.Owner = Owner;
				}
				result.areaBounds = Bounds;
				return result;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<NodeLayoutInfo>)this).GetEnumerator();
			}

			private void DisposeAreaEnumerator()
			{
				state = -1;
				areaEnumerator.Dispose();
			}
		}

		/// <summary>
		/// A mutable index wrapped in an object, so one counter can be shared by reference.
		/// </summary>
		private sealed class IndexHolder
		{
			public int Index;
		}

		/// <summary>
		/// Groups a node, an index and its tree into one object that can be passed or captured as a
		/// unit.
		/// </summary>
		private sealed class NodeContext
		{
			public int Index;

			public Node Node;

			public FlexibleTreeView Tree;
		}

		#endregion
	}
}
