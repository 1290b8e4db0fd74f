/*
 * Lazy enumerators for FlexibleTreeView that pick which node controls qualify, lay out a node
 * row's controls as NodeControlData rectangles, and place summary items as stacked lines inside a
 * summary cell. The factories create each one in state -2 with its inputs in public fields.
 * GetEnumerator hands back the same object once, and only on the creating thread; otherwise it
 * returns a copy. It also copies those inputs into private fields. MoveNext is a state machine
 * that resumes after the last yielded item. NodeLayoutHelper owns the DrawContext used for
 * measuring and hands out NodeControlDataEnumerator, which yields the built-in expander first and
 * then delegates to one of four layout iterators. Every Reset throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Summaries.Items;

namespace QuataVik.FlexibleTreeView
{
  public partial class FlexibleTreeView
  {
    #region Nested type: VisibleNodeControlEnumerator

    // ленивая загрузка
    private sealed partial class VisibleNodeControlEnumerator : IEnumerable<NodeControls.NodeControl>, IEnumerable, IEnumerator<NodeControls.NodeControl>, IDisposable, IEnumerator
    {
      /// <summary>
      /// State codes: -2 is a fresh enumerable not yet enumerated, 0 means GetEnumerator ran but
      /// MoveNext has not, 1 means a control was just yielded, and -1 means finished.
      /// </summary>
      private int state;
      private NodeControls.NodeControl current;
      private int initialThreadId;
      /// <summary>
      /// Owner, FilterFlags and ColumnId are set by the creator. GetEnumerator copies the last two
      /// into filterFlags and columnId, so later changes to the public fields do not reach an
      /// enumeration already started.
      /// </summary>
      public FlexibleTreeView Owner;
      private ColumnFilter filterFlags;
      public ColumnFilter FilterFlags;
      /// <summary>
      /// A columnId of -1 turns off the column match in the scan; any other value keeps only
      /// controls whose ColumnId equals it.
      /// </summary>
      private int columnId;
      public int ColumnId;
      /// <summary>
      /// nodeControlCount is read once, on the first MoveNext, and bounds the scan from then on.
      /// </summary>
      private int nodeControlCount;
      private bool visibleOnly;
      private bool sortableOnly;
      /// <summary>
      /// index holds the position of the last yielded control; the resume branch steps past it
      /// before scanning again.
      /// </summary>
      private int index;

      /// <summary>
      /// Records the creating thread so that GetEnumerator can reuse this object only on that
      /// thread.
      /// </summary>
      public VisibleNodeControlEnumerator(int state)
      {
        this.state = state;
        this.initialThreadId = Environment.CurrentManagedThreadId;
      }

      /// <summary>
      /// The first call applies whole-view checks that can end the sequence before any control is
      /// examined. Later calls resume the scan one position after the last yielded control.
      /// </summary>
      bool IEnumerator.MoveNext()
      {
        FlexibleTreeView treeView = Owner;

        if (state == 0)
        {
          state = -1;

          nodeControlCount = treeView.NodeControls.Count;
          if (nodeControlCount <= 0)
            return false;

          visibleOnly = (filterFlags & ColumnFilter.Visible) != 0;
          // With the Visible filter, a view whose HasNodeControls is false yields nothing.
          if (visibleOnly && !treeView.HasNodeControls())
            return false;

          sortableOnly = (filterFlags & ColumnFilter.Sortable) != 0;

          // With HasColumn and a specific columnId, a hidden column ends the sequence at once. If
          // Find returns null, the comparison with false fails, so enumeration continues.
          if ((filterFlags & ColumnFilter.HasColumn) != 0)
            if (columnId != -1 && treeView.Columns.Find(columnId)?.Visible == false)
              return false;

          index = 0;
        }
        else if (state == 1)
        {
          // State is set to -1 before advancing, so if the scan finds nothing, later calls fall
          // into the else branch and return false.
          state = -1;
          index++;
        }
        else
          return false;

        for (; index < nodeControlCount; index++)
        {
          NodeControls.NodeControl nodeControl = treeView.NodeControls[index];

          // A control is skipped when it belongs to a column other than columnId, or when it is
          // bound to a column (ColumnId not -1) that exists and is hidden. It is also skipped when
          // the Visible or Sortable filter is on and the control lacks that property. A control
          // whose Column is null passes the second test.
          if ((columnId != -1 && nodeControl.ColumnId != columnId)
            || (nodeControl.ColumnId != -1 && treeView.Columns.Count > 0 && nodeControl.Column?.Visible == false)
            || (visibleOnly && !nodeControl.Visible)
            || (sortableOnly && !nodeControl.Sortable)
            )
            continue;

          current = nodeControl;
          state = 1;
          return true;
        }

        return false;
      }
    }

    #endregion

    #region Nested type: NodeLayoutHelper

    private sealed partial class NodeLayoutHelper : IDisposable
    {
      /// <summary>
      /// The tree view whose node controls, columns and indent settings drive every layout computed
      /// here.
      /// </summary>
      private readonly FlexibleTreeView owner;

      /// <summary>
      /// A single DrawContext, created with the helper and disposed with it, serves all
      /// measurements. Callers set its Bounds, or prepare it for a node, before measuring.
      /// </summary>
      private readonly Drawing.DrawContext drawContext;

      public NodeLayoutHelper(FlexibleTreeView owner)
      {
        this.owner = owner;
        drawContext = new Drawing.DrawContext(owner);
      }

      #region IDisposable Members

      /// <summary>
      /// Releases the shared DrawContext through Dispose2(true); the helper keeps its reference to
      /// the disposed context.
      /// </summary>
      public void Dispose()
      {
        Dispose2(true);
        GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Only a true argument releases the DrawContext; false does nothing.
      /// </summary>
      protected void Dispose2(bool isOriginalDisposing)
      {
        if (isOriginalDisposing)
        {
          drawContext.Dispose();
        }
      }

      #endregion

      #region Private methods

      /// <summary>
      /// Only a node with children or marked LoadOnDemand can show an expander. When the owner's
      /// controlFilterMode is non-zero, the owner's IsNodeControlVisible decides for that control.
      /// </summary>
      private bool ShouldDrawControl(Nodes.Node node, NodeControls.NodeControl lastNodeControl)
      {
        if (node.HasChildren || node.LoadOnDemand)
        {
          if (owner.controlFilterMode != 0)
            return owner.IsNodeControlVisible(node, lastNodeControl);
          return true;
        }
        return false;
      }

      #endregion

      #region Node Enumerator

      /// <summary>
      /// Nothing is measured here. The node and filter are read from the public fields when the
      /// result is enumerated.
      /// </summary>
      public IEnumerable<NodeControls.NodeControlData> GetNodeControlData(Nodes.Node node, ControlPartFilter layoutContext)
      {
        return new NodeControlDataEnumerator(-2) { Owner = this, Node = node, LayoutContext = layoutContext };
      }

      /// <summary>
      /// Centers the expander vertically in rect and clips it to rect's width and bottom. For rect
      /// at Y 10 with height 20 and a 9 by 9 symbol, Y is 10 + (20 - 9) / 2 = 15 and the bounds end
      /// at 24, inside rect. A symbol taller than rect starts above rect.Y and is cut to end at
      /// rect.Bottom, with a height never below zero.
      /// </summary>
      private void CalculateBounds(Nodes.Node node, Rectangle rect, out Size symbolSize, out Rectangle bounds)
      {
        symbolSize = FlexibleTreeView.plusMinusControl.MeasurePaddedSize(node, drawContext);
        bounds = new Rectangle(rect.X, rect.Y + (rect.Height - symbolSize.Height) / 2, symbolSize.Width, symbolSize.Height);
        if (bounds.Width > rect.Width)
          bounds.Width = rect.Width;

        if (bounds.Bottom > rect.Bottom)
          bounds.Height = Math.Max(rect.Bottom - bounds.Y, 0);
      }

      /// <summary>
      /// These factories only package their arguments into iterators in state -2; the layout work
      /// starts when the result is enumerated.
      /// </summary>
      private IEnumerable<NodeControls.NodeControlData> CreateLayoutData(Nodes.Node node, Rectangle rect, Rectangle portion, ControlPartFilter flags)
      {
        return new ColumnlessControlIterator(-2) { Owner = this, Node = node, ColumnRect = rect, RowRect = portion, Flags = flags };
      }

      private IEnumerable<NodeControls.NodeControlData> CreateBoundData(Nodes.Node node, Rectangle rect, Rectangle portion, ControlPartFilter flags)
      {
        return new ColumnControlIterator(-2) { Owner = this, Node = node, ColumnRect = rect, ClipRect = portion, Flags = flags };
      }

      private IEnumerable<NodeControls.NodeControlData> CreateSpacingData(Nodes.Node node, Rectangle rect, Rectangle portion, ControlPartFilter flags)
      {
        // The node's control rectangle becomes bounds and the widened row rectangle becomes
        // initialBounds.
        return new WrapLayoutEnumerator(-2) { treeView = this, startNode = node, bounds = rect, initialBounds = portion, flags = flags };
      }

      private IEnumerable<NodeControls.NodeControlData> CreateHeaderData(Nodes.Node node, Rectangle rect, ControlPartFilter flags)
      {
        // Unlike the other factories this one gets no row rectangle; the node's control rectangle
        // serves as ClipRect.
        return new ColumnLayoutIterator(-2) { Owner = this, Node = node, ClipRect = rect, Flags = flags };
      }

      /// <summary>
      /// Only the first column's End carries the left offset; later columns get End 0 and a Start2
      /// equal to the summed widths of the columns before them. Example: widths 100, 50 and 80 with
      /// left 5 give (5, 5), (100, 0) and (150, 0). A column listed twice makes Dictionary.Add
      /// throw.
      /// </summary>
      static Dictionary<Columns.TreeColumn, ColumnLayout> ComputeColumnOffsets(List<Columns.TreeColumn> columns, int left)
      {
        int x = 0;
        var cp = new Dictionary<Columns.TreeColumn, ColumnLayout>();
        for (int i = 0; i < columns.Count; i++)
        {
          var p = new ColumnLayout { Start2 = left, End = left - x };

          cp.Add(columns[i], p);

          x += columns[i].Width;
          left = x;
        }
        return cp;
      }

      private IEnumerable<NodeControls.NodeControlData> CreateColumnData(Nodes.Node node, List<NodeControls.NodeControl> nodeControls, Rectangle rect, ControlPartFilter flags, List<Columns.TreeColumn> columns, int maxLineHeight)
      {
        // The last argument is stored as columnCount; both callers in this code pass the index in
        // columns of the column being laid out.
        return new ColumnLayoutEnumerator(-2)
        {
          Owner = this,
          startNode = node,
          allControls = nodeControls,
          initialBounds = rect,
          flags = flags,
          allColumns = columns,
          columnCount = maxLineHeight
        };
      }

      private IEnumerable<NodeControls.NodeControlData> CreateControlListData(Nodes.Node node, List<NodeControls.NodeControl> nodeControls, Rectangle rect, ControlPartFilter flags)
      {
        return new ControlLayoutEnumerator(-2) { treeView = this, startNode = node, allControls = nodeControls, initialBounds = rect, flags = flags };
      }

      /// <summary>
      /// Walks the controls left to right, measuring each against the space still free, and returns
      /// the tallest control's data with its height set to that maximum.
      /// </summary>
      NodeControls.NodeControlData LayoutNodeControls(Nodes.Node node, List<NodeControls.NodeControl> nodeControls, Rectangle bounds)
      {
        // Поиск контрола с максимальной высотой
        NodeControls.NodeControl nodeControl = null;
        Size nodeSize = Size.Empty;
        Size maxSize = Size.Empty;
        Rectangle maxBounds = bounds;
        int maxHeight = 0;
        for (int i = 0; i < nodeControls.Count; i++)
        {
          NodeControls.NodeControl item = nodeControls[i];
          // Each control is measured against the width left of it after the earlier ones, so its
          // size can depend on them.
          drawContext.Bounds = bounds;
          nodeSize = item.MeasurePaddedSize(node, drawContext);
          // A FillFreeSpace control takes all remaining width, which leaves zero or less for the
          // controls after it.
          int width = (item.FillFreeSpace ? bounds.Width : nodeSize.Width);
          // Strict greater-than keeps the first of equally tall controls; maxBounds records where
          // that control started.
          if (nodeSize.Height > maxHeight)
          {
            maxHeight = nodeSize.Height;
            nodeControl = item;
            maxSize = nodeSize;
            maxBounds = bounds;
          }

          bounds.X += width;
          bounds.Width -= width;
        }

        // nodeControl stays null when the list is empty or no control measured taller than zero,
        // and null is returned then.
        if (nodeControl != null)
        {
          maxBounds.Height = maxHeight;
          return new NodeControls.NodeControlData(nodeControl, maxSize, maxBounds);
        }

        return null;
      }

      #endregion

      internal sealed partial class NodeControlDataEnumerator : IEnumerable<NodeControls.NodeControlData>, IEnumerable, IEnumerator<NodeControls.NodeControlData>, IDisposable, IEnumerator
      {
        /// <summary>
        /// State codes: -2 fresh, 0 ready, 1 the expander was yielded, 2 an item from the inner
        /// layout was yielded, -3 inside the inner layout, -1 finished.
        /// </summary>
        private int state;
        private NodeControls.NodeControlData current;
        private int initialThreadId;
        public NodeLayoutHelper Owner;
        private Nodes.Node node;
        public Nodes.Node Node;
        private ControlPartFilter layoutContext;
        public ControlPartFilter LayoutContext;
        /// <summary>
        /// bounds is the node display rectangle widened by ScrollXShift. controlBounds is the
        /// node's own rectangle, shifted down by bounds.Y, and its X is later set to cursor.
        /// </summary>
        private Rectangle bounds;
        private Rectangle controlBounds;
        /// <summary>
        /// cursor is the X where the next control starts. It moves right by the node's level indent
        /// and by NodeIndent for the expander slot.
        /// </summary>
        private int cursor;
        private int depth;
        private bool hasExpander;
        /// <summary>
        /// Enumerator of the chosen layout iterator; it is disposed when exhausted or when this
        /// enumerator is disposed mid-layout.
        /// </summary>
        private IEnumerator<NodeControls.NodeControlData> innerEnumerator;

        public NodeControlDataEnumerator(int state)
        {
          this.state = state;
          this.initialThreadId = Environment.CurrentManagedThreadId;
        }
      }
    }

    #endregion

    #region Nested type: SummaryCellEnumerator
    /// <summary>
    /// Ленивая загрузка итоговых строк
    /// </summary>
    private sealed partial class SummaryCellEnumerator : IEnumerable<SummaryEntry>, IEnumerable, IEnumerator<SummaryEntry>, IDisposable, IEnumerator
    {
      /// <summary>
      /// State codes: -2 fresh, 0 ready, 1 an entry was just yielded, -3 walking the groups, -1
      /// finished.
      /// </summary>
      private int state;
      private SummaryEntry current;
      private int initialThreadId;
      /// <summary>
      /// sourceRows, column and cellInfo are copied from Rows, Column and Cell by GetEnumerator.
      /// </summary>
      private IEnumerable sourceRows;
      public IEnumerable Rows;
      private Columns.TreeColumn column;
      public Columns.TreeColumn Column;
      private SummaryEntry cellInfo;
      public SummaryEntry Cell;
      public FlexibleTreeView Owner;
      /// <summary>
      /// rowBounds is the cell's item area shrunk by one pixel on every side, visibleBounds is the
      /// cell's content area, and itemBounds is the rectangle of the item being placed.
      /// </summary>
      private Rectangle rowBounds;
      private Rectangle visibleBounds;
      private Rectangle itemBounds;
      /// <summary>
      /// Each group from GroupSummaryItems is one line of summary items, and lines stack downward
      /// in the cell.
      /// </summary>
      private IEnumerator<List<ISummaryItem>> groupEnumerator;
      private List<ISummaryItem> currentGroup;
      /// <summary>
      /// leftToRight, index, endIndex and step describe the walk through the current group. cursorX
      /// is the next free edge, and -1 means no item of this line has been placed yet.
      /// </summary>
      private bool leftToRight;
      private int endIndex;
      private int step;
      private int index;
      private int cursorX;

      public SummaryCellEnumerator(int state)
      {
        this.state = state;
        this.initialThreadId = Environment.CurrentManagedThreadId;
      }

      /// <summary>
      /// Places the current group's items one by one, yielding each that is visible, then moves to
      /// the next group one line lower.
      /// </summary>
      bool IEnumerator.MoveNext()
      {
        bool succeeded = false;
        try
        {
          FlexibleTreeView treeView = Owner;
          bool resume;

          if (state == 0)
          {
            state = -1;

            // An empty grouping yields nothing. succeeded is set before returning so the finally
            // block does not dispose.
            Collection<List<ISummaryItem>> groups = GroupSummaryItems(sourceRows, column);
            if (groups.Count == 0)
            {
              succeeded = true;
              return false;
            }

            rowBounds = cellInfo.itemBounds;
            visibleBounds = cellInfo.contentBounds;
            rowBounds.Inflate(-1, -1);
            // Every line gets the same height: GetCachedNodeWidth() plus 6.
            itemBounds = new Rectangle(0, rowBounds.Y, 0, treeView.GetCachedNodeWidth() + 3 + 3);

            groupEnumerator = groups.GetEnumerator();
            state = -3;
            resume = false;
          }
          else if (state == 1)
          {
            state = -3;
            resume = true;
          }
          else
          {
            succeeded = true;
            return false;
          }

          // resume is true only right after a yield, so the loop re-enters the current group
          // instead of advancing groupEnumerator.
          while (resume || groupEnumerator.MoveNext())
          {
            bool hasItems = resume;

            if (!resume)
            {
              currentGroup = groupEnumerator.Current;

              // Если в данной строке есть итоговые записи
              hasItems = currentGroup.Count > 0;
              if (hasItems)
              {
                // A group is laid out from the left when its first item is left-aligned or its
                // last item stretches. Otherwise it is laid out from the right, starting with its
                // last item.
                if (currentGroup[0].Alignment == Enums.eHorizontalAlignment.Left
                  || currentGroup[currentGroup.Count - 1].Stretch)
                {
                  leftToRight = true;
                  index = 0;
                  endIndex = currentGroup.Count - 1;
                  step = 1;
                }
                else
                {
                  leftToRight = false;
                  index = currentGroup.Count - 1;
                  endIndex = 0;
                  step = -1;
                }
                // Флаг переопределения начала столбца
                cursorX = -1;
              }
            }
            resume = false;

            while (hasItems && (leftToRight ? index <= endIndex : index >= endIndex))
            {
              ISummaryItem item = currentGroup[index];

              // index advances before the bounds are computed, so a resumed call continues with
              // the next item.
              index += step;

              if (leftToRight)
              {
                #region Расчет ограничительного прямоугольника для отрисовки суммированного значения слева направо

                if (cursorX == -1)
                  cursorX = rowBounds.X;
                itemBounds.X = cursorX;

                // Example with rowBounds from X 10 to 110 and fixed widths 30 and 20: the first
                // item gets X 10 and the cursor moves to 41, then the second gets X 41 and the
                // cursor moves to 62. A stretching item takes everything from the cursor to the
                // right edge and leaves the cursor where it was.
                if (item.Stretch)
                  itemBounds.Width = rowBounds.Right - cursorX;
                else
                {
                  itemBounds.Width = item.Width;
                  cursorX += item.Width + 1;
                }

                #endregion
              }
              else
              {
                #region Расчет ограничительного прямоугольника для отрисовки суммированного значения справа налево

                if (cursorX == -1)
                  cursorX = rowBounds.Right;

                // With the same row taken from the right, a 20-wide item gets X 90 and the cursor
                // becomes 89, then a 30-wide item gets X 59 and the cursor becomes 58. A
                // stretching item fills from rowBounds.X up to the cursor.
                if (item.Stretch)
                {
                  itemBounds.X = rowBounds.X;
                  itemBounds.Width = cursorX - itemBounds.X;
                }
                else
                {
                  itemBounds.X = cursorX - item.Width;
                  itemBounds.Width = item.Width;
                  cursorX = itemBounds.X - 1;
                }

                #endregion
              }

              #region Проверяем видимость итогового значения

              Rectangle clippedBounds = itemBounds;
              clippedBounds.Intersect(rowBounds);
              // An item falling outside the row ends the current line. Its remaining items are
              // skipped and the next group is tried one line lower.
              if (clippedBounds.Width == 0 || clippedBounds.Height == 0) //  Видимости нет
                break;

              SummaryEntry entry = default(SummaryEntry);
              entry.itemBounds = clippedBounds;

              // An item inside the row but outside visibleBounds is skipped without ending the
              // line.
              clippedBounds.Intersect(visibleBounds);
              if (clippedBounds.Width == 0 || clippedBounds.Height == 0)  // Данной строки итогового значения не видно
                continue;

              // The entry's itemBounds is clipped to the row only, while contentBounds is clipped
              // to the visible area as well.
              entry.item = item;
              entry.contentBounds = clippedBounds;

              current = entry;
              state = 1;
              succeeded = true;
              return true;

              #endregion
            }

            // Установим прямоугольник для отрисовки нового итогового значения строго под предыдущим
            itemBounds.Y += itemBounds.Height + 1;
            // currentGroup is cleared so that the next loop pass reads a new group.
            currentGroup = null;
          }

          // All groups are done. The group enumerator is disposed and state becomes -1, so later
          // calls return false.
          ReleaseGroupEnumerator();
          groupEnumerator = null;
          succeeded = true;
          return false;
        }
        finally
        {
          // An exception thrown above leaves succeeded false, so the group enumerator is disposed
          // before the exception propagates.
          if (!succeeded)
            ((IDisposable)this).Dispose();
        }
      }
    }
    #endregion

    #region Nested type members

    private sealed partial class NodeLayoutHelper
    {
      internal sealed partial class NodeControlDataEnumerator
      {
        bool IEnumerator.MoveNext()
        {
          bool succeeded = false;
          try
          {
            NodeLayoutHelper helper = Owner;
            FlexibleTreeView treeView = helper.owner;

            if (state == 0)
            {
              state = -1;

              // Prepares the shared DrawContext for this node and its row before any measurement.
              int row = node.Row;
              helper.drawContext.PrepareForNode(node, row);
              bounds = treeView.NodeDisplayRectangle;
              bounds.Width += treeView.ScrollXShift;

              // With FillFreeSpace the node's computed bounds are not used. A rectangle at the
              // origin with height 9999999 is used instead, so height does not limit the layout.
              bool parentPath = (layoutContext & ControlPartFilter.FillFreeSpace) != 0;
              if (!parentPath)
                controlBounds = treeView.boundsCalculator.GetObjectBounds(node, row).ToRectangle(true);
              else
                controlBounds = new Rectangle(0, 0, 0, 9999999);
              controlBounds.Y += bounds.Y;

              cursor = bounds.X;
              // The built-in expander is laid out here only when the node controls hold no
              // plus-minus control of their own.
              if (treeView.NodeControls.GetPlusMinus() == null)
              {
                depth = node.Level;
                cursor += treeView.CalculateNodeIndent(depth, false);
                hasExpander = treeView.GetNodeIndentFlag(node);
                if (hasExpander && helper.ShouldDrawControl(node, FlexibleTreeView.plusMinusControl))
                {
                  // The button area runs from cursor to the right edge of bounds or, when a
                  // visible column exists, to the first visible column's width. It is never
                  // negative.
                  Rectangle buttonArea = new Rectangle(cursor, controlBounds.Y, Math.Max(bounds.Right - cursor, 0), controlBounds.Height);
                  Columns.TreeColumn firstColumn = treeView.Columns.FirstVisible;
                  if (firstColumn != null)
                    buttonArea.Width = Math.Max(firstColumn.Width - cursor, 0);

                  Size buttonSize;
                  Rectangle buttonBounds;
                  helper.CalculateBounds(node, buttonArea, out buttonSize, out buttonBounds);
                  // In FillFreeSpace mode, centering within the 9999999 height would push the
                  // button far down, so its top is pinned to controlBounds.Y.
                  if (parentPath)
                    buttonBounds.Y = controlBounds.Y;

                  current = new NodeControls.NodeControlData(FlexibleTreeView.plusMinusControl, buttonSize, buttonBounds);
                  state = 1;
                  succeeded = true;
                  return true;
                }
                // When no expander was yielded, a node with the indent flag or a depth above zero
                // still reserves NodeIndent for the expander slot.
                if (hasExpander || depth > 0)
                  cursor += treeView.NodeIndent;
              }
            }
            else if (state == 1)
            {
              state = -1;
              // Resuming after the expander, cursor moves past its NodeIndent slot, matching the
              // space reserved when no expander is drawn.
              cursor += treeView.NodeIndent;
            }
            else if (state == 2)
            {
              // Resuming inside the layout: execution falls through to the next inner MoveNext.
              state = -3;
            }
            else
            {
              succeeded = true;
              return false;
            }

            if (state == -1)
            {
              // With no node controls, or with columns that are all hidden, the sequence ends
              // after the expander.
              if (!treeView.HasNodeControls() || (treeView.Columns.Count != 0 && treeView.Columns.VisibleColumnsCount == 0))
              {
                succeeded = true;
                return false;
              }

              controlBounds.X = cursor;
              IEnumerable<NodeControls.NodeControlData> layout;
              // Without wrapping, a view without columns uses ColumnlessControlIterator and one
              // with columns uses ColumnControlIterator. With wrapping, WrapLayoutEnumerator
              // covers the columnless case and ColumnLayoutIterator the other.
              if (!treeView.HasWrap())
              {
                if (treeView.Columns.Count == 0)
                  layout = helper.CreateLayoutData(node, controlBounds, bounds, layoutContext);
                else
                  layout = helper.CreateBoundData(node, controlBounds, bounds, layoutContext);
              }
              else if (treeView.Columns.Count == 0)
                layout = helper.CreateSpacingData(node, controlBounds, bounds, layoutContext);
              else
                layout = helper.CreateHeaderData(node, controlBounds, layoutContext);

              innerEnumerator = layout.GetEnumerator();
              state = -3;
            }

            if (innerEnumerator.MoveNext())
            {
              current = innerEnumerator.Current;
              state = 2;
              succeeded = true;
              return true;
            }

            // The inner layout is exhausted: it is disposed and state -1 makes further calls
            // return false.
            state = -1;
            innerEnumerator.Dispose();
            innerEnumerator = null;
            succeeded = true;
            return false;
          }
          finally
          {
            if (!succeeded)
              ((IDisposable)this).Dispose();
          }
        }
      }

      internal sealed partial class NodeControlDataEnumerator
      {
        NodeControls.NodeControlData IEnumerator<NodeControls.NodeControlData>.Current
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
        /// Disposes the inner layout only while one is in progress; state -1 afterwards makes
        /// MoveNext return false.
        /// </summary>
        void IDisposable.Dispose()
        {
          if (state == -3 || state == 2)
          {
            state = -1;
            if (innerEnumerator != null)
              innerEnumerator.Dispose();
          }
        }

        IEnumerator<NodeControls.NodeControlData> IEnumerable<NodeControls.NodeControlData>.GetEnumerator()
        {
          NodeControlDataEnumerator result;
          // The object is reused only once and only on its creating thread; otherwise a new
          // enumerator with the same Owner is made. Either way, node and layoutContext are read
          // from Node and LayoutContext at this point.
          if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
          {
            state = 0;
            result = this;
          }
          else
          {
            result = new NodeControlDataEnumerator(0);
            result.Owner = Owner;
          }
          result.node = Node;
          result.layoutContext = LayoutContext;
          return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
          return ((IEnumerable<NodeControls.NodeControlData>)this).GetEnumerator();
        }
      }

      /// <summary>
      /// Base of the layout iterators that yield the node control data of one part of a row.
      /// </summary>
      private abstract class LayoutIterator : IEnumerable<NodeControls.NodeControlData>, IEnumerable, IEnumerator<NodeControls.NodeControlData>, IDisposable, IEnumerator
      {
        /// <summary>
        /// State codes: -2 fresh, 0 ready, 1 iterating, -1 done.
        /// </summary>
        private int state;
        private NodeControls.NodeControlData current;
        private readonly int initialThreadId;
        private IEnumerator<NodeControls.NodeControlData> innerEnumerator;

        protected LayoutIterator(int state)
        {
          this.state = state;
          this.initialThreadId = Environment.CurrentManagedThreadId;
        }

        protected abstract IEnumerable<NodeControls.NodeControlData> CreateLayout();

        protected abstract LayoutIterator CreateCopy();

        /// <summary>
        /// CreateLayout runs on the first MoveNext, not when the iterator is created. Once the
        /// layout runs out the iterator disposes itself, so later calls return false.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
          if (state == 0)
          {
            innerEnumerator = CreateLayout().GetEnumerator();
            state = 1;
          }
          else if (state != 1)
            return false;

          if (innerEnumerator.MoveNext())
          {
            current = innerEnumerator.Current;
            return true;
          }
          ((IDisposable)this).Dispose();
          return false;
        }

        NodeControls.NodeControlData IEnumerator<NodeControls.NodeControlData>.Current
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
        /// Repeated calls only set state -1 again, because innerEnumerator is nulled after the
        /// first.
        /// </summary>
        void IDisposable.Dispose()
        {
          state = -1;
          if (innerEnumerator != null)
          {
            innerEnumerator.Dispose();
            innerEnumerator = null;
          }
        }

        IEnumerator<NodeControls.NodeControlData> IEnumerable<NodeControls.NodeControlData>.GetEnumerator()
        {
          if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
          {
            state = 0;
            return this;
          }
          // A second enumeration, or one from another thread, gets a copy from CreateCopy, which
          // carries the public inputs; its state is set to 0 here regardless.
          LayoutIterator result = CreateCopy();
          result.state = 0;
          return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
          return ((IEnumerable<NodeControls.NodeControlData>)this).GetEnumerator();
        }
      }

      /// <summary>
      /// Yields the node control data of a row without columns.
      /// </summary>
      private sealed class ColumnlessControlIterator : LayoutIterator
      {
        public NodeLayoutHelper Owner;
        public Nodes.Node Node;
        public Rectangle ColumnRect;
        public Rectangle RowRect;
        public ControlPartFilter Flags;

        public ColumnlessControlIterator(int state)
          : base(state)
        {
        }

        protected override LayoutIterator CreateCopy()
        {
          return new ColumnlessControlIterator(0) { Owner = Owner, Node = Node, ColumnRect = ColumnRect, RowRect = RowRect, Flags = Flags };
        }

        protected override IEnumerable<NodeControls.NodeControlData> CreateLayout()
        {
          // The cell runs from ColumnRect.X, the caller's cursor, to the row's right edge, clamped
          // to zero width. Only controls not bound to a column (id -1) are laid out.
          Rectangle cellBounds = ColumnRect;
          cellBounds.Width = Math.Max(RowRect.Right - cellBounds.X, 0);
          List<NodeControls.NodeControl> nodeControls = Owner.owner.GetNodeControlsForNode(Node, -1);
          if (nodeControls.Count == 0)
            yield break;

          foreach (NodeControls.NodeControlData data in Owner.CreateControlListData(Node, nodeControls, cellBounds, Flags))
            yield return data;
        }
      }

      /// <summary>
      /// Yields the node control data of a row column by column.
      /// </summary>
      private sealed class ColumnControlIterator : LayoutIterator
      {
        public NodeLayoutHelper Owner;
        public Nodes.Node Node;
        public Rectangle ColumnRect;
        public Rectangle ClipRect;
        public ControlPartFilter Flags;

        public ColumnControlIterator(int state)
          : base(state)
        {
        }

        protected override LayoutIterator CreateCopy()
        {
          return new ColumnControlIterator(0) { Owner = Owner, Node = Node, ColumnRect = ColumnRect, ClipRect = ClipRect, Flags = Flags };
        }

        protected override IEnumerable<NodeControls.NodeControlData> CreateLayout()
        {
          // columnLeft starts at ColumnRect.X while columnsWidth sums widths from zero, so the
          // first cell starts after the indent and ends at the first column's right edge. Example:
          // X 20, widths 100 and 60, clip 0 to 500 give cells at X 20 width 80 and X 100 width 60.
          Rectangle cellBounds = ColumnRect;
          int columnLeft = cellBounds.X;
          int columnsWidth = 0;
          // VisibleColumns is copied, so the walk and the index passed to CreateColumnData use one
          // fixed order.
          List<Columns.TreeColumn> columns = new List<Columns.TreeColumn>(Owner.owner.Columns.VisibleColumns);
          for (int i = 0; i < columns.Count; i++)
          {
            // A column starting at or beyond the clip's right edge ends the walk. A column ending
            // left of the clip is skipped but still advances columnLeft.
            if (columnLeft >= ClipRect.Right)
              yield break;

            Columns.TreeColumn column = columns[i];
            columnsWidth += column.Width;
            if (columnsWidth >= ClipRect.X)
            {
              List<NodeControls.NodeControl> nodeControls = Owner.owner.GetNodeControlsForNode(Node, column.Id);
              // A column with no controls for this node produces no data.
              if (nodeControls.Count > 0)
              {
                cellBounds.X = columnLeft;
                cellBounds.Width = Math.Max(columnsWidth - columnLeft, 0);
                foreach (NodeControls.NodeControlData data in Owner.CreateColumnData(Node, nodeControls, cellBounds, Flags, columns, i))
                  yield return data;
              }
            }
            columnLeft = columnsWidth;
          }
        }
      }

      /// <summary>
      /// Yields the node control data of a row column by column, wrapping the controls onto new lines.
      /// </summary>
      private sealed class ColumnLayoutIterator : LayoutIterator
      {
        public NodeLayoutHelper Owner;
        public Nodes.Node Node;
        public Rectangle ClipRect;
        public ControlPartFilter Flags;

        public ColumnLayoutIterator(int state)
          : base(state)
        {
        }

        protected override LayoutIterator CreateCopy()
        {
          return new ColumnLayoutIterator(0) { Owner = Owner, Node = Node, ClipRect = ClipRect, Flags = Flags };
        }

        protected override IEnumerable<NodeControls.NodeControlData> CreateLayout()
        {
          FlexibleTreeView treeView = Owner.owner;
          Rectangle cellBounds = ClipRect;
          // ClipRight is always added to the caller's flags.
          ControlPartFilter flags = Flags | ControlPartFilter.ClipRight;
          List<Columns.TreeColumn> columns = new List<Columns.TreeColumn>(treeView.Columns.VisibleColumns);
          // Offsets start at the node's control rectangle X, so the first column's cell is
          // narrowed by that X (see ComputeColumnOffsets).
          Dictionary<Columns.TreeColumn, ColumnLayout> layouts = ComputeColumnOffsets(columns, cellBounds.X);
          bool hasMore = true;
          int lineHeight = 0;
          List<NodeControls.NodeControl> lineControls = new List<NodeControls.NodeControl>();
          int pass = 0;
          int level = Node.Level;
          // Each pass lays out one line across all columns. The loop ends after a pass in which no
          // column had controls left.
          while (hasMore)
          {
            cellBounds.Y += lineHeight;
            cellBounds.Height -= lineHeight;
            // Once no height remains, the layout stops unless ForceDisplay or FillFreeSpace is
            // set.
            if (cellBounds.Height <= 0 && (flags & ControlPartFilter.ForceDisplay) == 0 && (flags & ControlPartFilter.FillFreeSpace) == 0)
              yield break;

            hasMore = false;
            lineHeight = 0;
            foreach (KeyValuePair<Columns.TreeColumn, ColumnLayout> pair in layouts)
            {
              ColumnLayout layout = pair.Value;
              // A column's controls are fetched when its layout has none yet; the list is then
              // trimmed as lines are emitted.
              if (layout.Controls == null)
                layout.Controls = treeView.GetNodeControlsForNode(Node, pair.Key.Id);

              List<NodeControls.NodeControl> nodeControls = layout.Controls;
              if (nodeControls.Count == 0)
                continue;

              hasMore = true;
              cellBounds.X = layout.Start2;
              // IsFullRow is set by the scan below, after X has been computed, so the indent for a
              // column holding a NodePlusMinus applies from the following line on.
              if (layout.IsFullRow)
                cellBounds.X += treeView.CalculateNodeIndent(level, false) + treeView.NodeIndent;
              cellBounds.Width = Math.Max(pair.Key.Width - layout.End, 0);

              int wrapIndex = -1;
              // Later passes start at 1 because index 0 holds the Wrap control that ended the
              // previous line. Example: controls A, B, W (Wrap), C give line A, B first and W, C
              // second; the third pass finds nothing and stops.
              for (int i = (pass != 0 ? 1 : 0); i < nodeControls.Count; i++)
              {
                if (!layout.IsFullRow && nodeControls[i] is NodeControls.NodePlusMinus)
                  layout.IsFullRow = true;
                if (nodeControls[i].Wrap)
                {
                  wrapIndex = i;
                  break;
                }
              }
              // Expanded is fixed on the first pass: a column that had a Wrap control then gets
              // the Wrap flag on every line, and other columns never do.
              if (!layout.Expanded.HasValue)
                layout.Expanded = wrapIndex != -1;

              lineControls.Clear();
              lineControls.AddRange(nodeControls);
              if (wrapIndex == -1)
                nodeControls.Clear();
              else
              {
                lineControls.RemoveRange(wrapIndex, lineControls.Count - wrapIndex);
                nodeControls.RemoveRange(0, wrapIndex);
              }

              flags &= ~ControlPartFilter.Wrap;
              if (layout.Expanded == true)
                flags |= ControlPartFilter.Wrap;

              int columnIndex = columns.IndexOf(pair.Key);
              // lineHeight becomes the tallest outer height among this line's data in all columns,
              // and the next pass moves down by it.
              foreach (NodeControls.NodeControlData data in Owner.CreateColumnData(Node, lineControls, cellBounds, flags, columns, columnIndex))
              {
                if (data.GetOuterHeight() > lineHeight)
                  lineHeight = data.GetOuterHeight();
                yield return data;
              }
            }
            pass++;
          }
        }
      }
    }

      private sealed partial class VisibleNodeControlEnumerator
      {
        NodeControls.NodeControl IEnumerator<NodeControls.NodeControl>.Current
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
        /// Holds no inner enumerator, so there is nothing to release.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Same reuse rule as the other enumerators; FilterFlags and ColumnId are captured at this
        /// point.
        /// </summary>
        IEnumerator<NodeControls.NodeControl> IEnumerable<NodeControls.NodeControl>.GetEnumerator()
        {
          VisibleNodeControlEnumerator result;
          if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
          {
            state = 0;
            result = this;
          }
          else
          {
            result = new VisibleNodeControlEnumerator(0);
            result.Owner = Owner;
          }
          result.filterFlags = FilterFlags;
          result.columnId = ColumnId;
          return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
          return ((IEnumerable<NodeControls.NodeControl>)this).GetEnumerator();
        }
      }

      private sealed partial class SummaryCellEnumerator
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
        /// Releases the group enumerator only while groups are being walked or an entry has just
        /// been yielded.
        /// </summary>
        void IDisposable.Dispose()
        {
          if (state == -3 || state == 1)
            ReleaseGroupEnumerator();
        }

        IEnumerator<SummaryEntry> IEnumerable<SummaryEntry>.GetEnumerator()
        {
          SummaryCellEnumerator result;
          if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
          {
            state = 0;
            result = this;
          }
          else
          {
            result = new SummaryCellEnumerator(0);
            result.Owner = Owner;
          }
          result.sourceRows = Rows;
          result.column = Column;
          result.cellInfo = Cell;
          return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
          return ((IEnumerable<SummaryEntry>)this).GetEnumerator();
        }

        /// <summary>
        /// State is set to -1 first, so MoveNext returns false after the release.
        /// </summary>
        private void ReleaseGroupEnumerator()
        {
          state = -1;
          if (groupEnumerator != null)
            groupEnumerator.Dispose();
        }
      }

    #endregion
  }
}
