/*
 * Holds the ordered columns of one FlexibleTreeView and keeps each column wired back to the
 * collection. Inserting or replacing a column gives it a name, attaches it and hooks its change
 * and sort callbacks; inserting also gives it an Id if it has none, and removal undoes the wiring.
 * Structural changes and forwarded column changes reach subscribers through one delegate field,
 * which is updated with compare-exchange loops and muted while a shifting move runs. Layout
 * helpers walk the visible columns in index order and add up their widths to get offsets, sizes
 * and hit-test results in header coordinates.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;


using System.Diagnostics;

using System.Drawing;

using System.Linq;



using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Columns.Base;

using QuataVik.FlexibleTreeView.Columns;

using QuataVik.FlexibleTreeView.Drawing;



namespace QuataVik.FlexibleTreeView.Columns

{
    public class TreeColumnCollection : System.Collections.ObjectModel.Collection<TreeColumn>

    {


		#region Private members

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly FlexibleTreeView _ftree;


        /// <summary>
        /// Set only while ChangeColumnIndex shifts a column, so its intermediate Insert and
        /// RemoveAt calls raise no inserting or removing events; subscribers see only the move
        /// events around them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _areEventsSuppressed = false;

        /// <summary>
        /// Changed only through AddChangedHandler and RemoveChangedHandler, and read into a local
        /// before it is invoked.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        EventHandler<ColumnChangeArgs> _columnsChanged;

		#endregion

		internal TreeColumnCollection(FlexibleTreeView ftree)

        {

            _ftree = ftree;

        }



        internal FlexibleTreeView GetOwner()

        {
			var arg = this;

			var value = arg._ftree;

			return value;

        }


        /// <summary>
        /// The name is checked first. The scan runs from the end, so if two columns share a name
        /// the one with the higher index is returned; no match gives null.
        /// </summary>
        public TreeColumn this[string columnName]

        {

            get
			{
				ArgumentChecks.RequireNotNullOrEmpty(columnName, "columnName");
				for (int i = base.Count - 1; i >= 0; i--)
				{
    				if (base[i].Name == columnName)
					{
    					return base[i];
					}
				}
				return null;
			}

        }


		/// <summary>
		/// Adds the widths of all columns, hidden ones included, unlike the bounds helpers below,
		/// which count visible columns only.
		/// </summary>
		internal int GetTotalWidth()
		{
			int num = 0;
			for (int num2 = 0; num2 < base.Count; num2++)
			{
    			num += base[num2].Width;
			}
			return num;
		}


		/// <summary>
		/// Returns the visible column with the lowest index, or null when none is visible.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeColumn FirstVisible
		{
			get
			{
				for (int i = 0; i < Count; i++)
				{
    				TreeColumn treeColumn = this[i];
    				if (treeColumn.Visible)
					{
    					return treeColumn;
					}
				}
				return null;
			}
		}

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeColumn LastVisible

        {

            // Walks the whole list and keeps the last visible column seen, so the result is the
            // visible column with the highest index, or null.
            get

            {

                TreeColumn last = null, col;

                foreach (var item in this)

                {

                    col = item;

                    if (col.Visible)

                       last = col;

                }

                return last;

            }

        }


        [Browsable(false)]

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

        public IEnumerable<TreeColumn> VisibleColumns

        {

            // Lazily evaluated: Count is read again on each step, so the sequence follows changes
            // made while it is being enumerated.
            get

            {

                for (int i = 0; i < Count; i++)

                {

                    if (this[i].Visible)

                       yield return this[i];

                }

            }

        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int VisibleColumnsCount
		{
			get
            {
                int num = 0;
                foreach (TreeColumn item in this)
				{
					if (item.Visible)
					{
						num++;
					}
				}
				return num;
			}
		}


		internal bool HasSortedColumn()
		{
			foreach (TreeColumn current in this)
			{
				if (current.SortOrder != SortOrder.None)
				{
					return true;
				}
			}
			return false;
		}



		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEnumerable<TreeColumn> SortedColumns
		{
			get
			{
				foreach (TreeColumn item in this)
				{
    				if (item.SortOrder != SortOrder.None)
					{
    					yield return item;
					}
				}
			}
		}


		/// <summary>
		/// An Id of -1 marks a column without one; it gets one more than the highest Id present.
		/// The Id is set before subscribeEvents, because the default name is built from it.
		/// </summary>
		protected override void InsertItem(int index, TreeColumn item)
		{
			ArgumentChecks.RequireNotNull(item, "item");
			if (item.Id == -1)
			{
    			item.Id = getMaxColId();
			}
			base.InsertItem(index, item);
			subscribeEvents(item, true);
			onColumnsChanged(item, ColumnAction.ColumnInserting, false);
		}

		/// <summary>
		/// The column is read before removal so the event can still report it, and it is detached
		/// first so it stops forwarding its changes into this collection.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			TreeColumn treeColumn = base.Items[index];
			subscribeEvents(base.Items[index], false);
			base.RemoveItem(index);
			onColumnsChanged(treeColumn, ColumnAction.ColumnRemoving, false);
		}

		/// <summary>
		/// The incoming column is hooked and a ColumnChanged event is raised; its Id is left as it
		/// is here.
		/// </summary>
		protected override void SetItem(int index, TreeColumn item)
		{
			ArgumentChecks.RequireNotNull(item, "item");
			base.SetItem(index, item);
			subscribeEvents(item, true);
			onColumnsChanged(item, ColumnAction.ColumnChanged, false);
		}



		/// <summary>
		/// Columns are removed one at a time through RemoveAt, so each is detached and reported as
		/// removed. If a removal does not shrink the list, the loop would never end, so it ends the
		/// owner's update and throws instead.
		/// </summary>
		protected override void ClearItems()

		{

			GetOwner().BeginUpdate();

			while (Count != 0)

			{

				int count = Count;

				RemoveAt(0);

				if (Count >= count)

				{

					GetOwner().EndUpdate();

					throw new InvalidOperationException("Can not clear columns");

				}

			}

			GetOwner().FullRepaint();

			GetOwner().EndUpdate();

		}



        /// <summary>
        /// When enabling, an unnamed column is named from its Id, e.g. Id 3 gives "col_3". When
        /// disabling, both callbacks are cleared before the column is detached.
        /// </summary>
        private void subscribeEvents(TreeColumn treeColumn, bool bEnable)

        {

            if (bEnable)

            {
				if (string.IsNullOrEmpty(treeColumn.Name))
				{
    				treeColumn.Name = string.Format("col_{0}", treeColumn.Id);
				}
				treeColumn.AttachCollection(this);

                treeColumn.ChangeListener = new ColumnCellHandler(onColumnsChanged);

                treeColumn.SortOrderChanging = new ColumnSortHandler(treeColumnSortChanging);

            }

            else

            {

                treeColumn.ChangeListener = null;

                treeColumn.SortOrderChanging = null;

                treeColumn.AttachCollection(null);

            }

        }



        /// <summary>
        /// Gives one more than the highest Id. For Ids 0, 4, 2, maxId becomes 1, then 5, and stays
        /// 5. An empty collection gives 0.
        /// </summary>
        private int getMaxColId()

        {

            int maxId = -1;

            if (Count == 0)

            {

                return 0;

            }

            TreeColumn column;

            foreach (var item in this)

            {

                column = item;

                if (column.Id >= maxId)

                    maxId = column.Id + 1;

            }

            return maxId;

        }


		/// <summary>
		/// StartPos adds up the widths of the visible columns before the match. For visible widths
		/// 100, 50 and 80 with the third one matching, the result is StartPos 150 and Size 80. A
		/// hidden or unknown Id gives Empty.
		/// </summary>
		internal ObjectBounds GetBoundsById(int id)
		{
			ObjectBounds result = ObjectBounds.Empty;
			for (int i = 0; i < Count; i++)
			{
				if (!this[i].Visible)
				{
    				continue;
				}

				if (this[i].Id != id)
				{
    				result.StartPos += this[i].Width;
				}
				else
				{
					result.Size = this[i].Width;
					return result;
				}
			}
			return ObjectBounds.Empty;
		}

		/// <summary>
		/// Same walk as GetBoundsById, but matches by reference. A null or hidden column returns
		/// the initial value at once.
		/// </summary>
		internal ObjectBounds GetBounds(TreeColumn col)
		{
			ObjectBounds result = ObjectBounds.Empty;
			if (col == null)
			{
    			return result;
			}

			if (!col.Visible)
			{
    			return result;
			}

			for (int i = 0; i < Count; i++)
			{
				TreeColumn treeColumn = this[i];
				if (treeColumn.Visible)
				{
					if (treeColumn != col)
					{
    					result.StartPos += treeColumn.Width;
					}
					else
					{
						result.Size = treeColumn.Width;
						return result;
					}
				}
			}
			return ObjectBounds.Empty;
		}


		/// <summary>
		/// Owner display width minus the widths of the visible columns before col. For a 400-pixel
		/// display and 150 pixels before it, the result is 250; it is clamped at 0 and never
		/// negative.
		/// </summary>
		internal int GetAvailableWidth(TreeColumn col)
		{
			if (col == null || !col.Visible || GetOwner() == null)
			{
    			return 0;
			}

			int num = 0;
			for (int i = 0; i < Count; i++)
			{
				TreeColumn treeColumn = this[i];
				if (treeColumn.Visible)
				{
					if (treeColumn != col)
					{
    					num += treeColumn.Width;
					}
					else
					{
						return Math.Max(GetOwner().DisplayRectangle.Width - num, 0);
					}
				}
			}
			return 0;
		}


		/// <summary>
		/// The header band starts at y 0 and is ColumnHeaderHeight tall; x and width come from
		/// GetBounds, so a hidden column gets that method's empty bounds.
		/// </summary>
		internal Rectangle GetHeaderRectangle(TreeColumn col)

        {

            if (!GetOwner().Options.Column.ShowColumnHeader)
			{
				return Rectangle.Empty;
			}

			ObjectBounds colBounds = GetBounds(col);
			int x = colBounds.StartPos;
			int y = 0;
			return new Rectangle(x, y, colBounds.Size, GetOwner().ColumnHeaderHeight);
		}


		/// <summary>
		/// newIndex must be within 0..Count-1. The method returns whether the column's index
		/// changed, so a cancelled move or an unchanged index gives false.
		/// </summary>
		public bool ChangeColumnIndex(TreeColumn column, int newIndex, bool shiftOther)
		{
			if (newIndex < 0 || newIndex > Count - 1)
			{
    			throw new ArgumentOutOfRangeException();
			}

			if (column.Index == newIndex)
			{
				return false;
			}

			int index = column.Index;
			if (!shiftOther)
			{
				// Swap mode: the before and after events carry the column that is displaced from
				// newIndex. Both slots are written through the indexer, so SetItem also raises
				// ColumnChanged for each of them.
				TreeColumn treeColumn = base[newIndex];

				if (!raiseEvent(treeColumn, ColumnAction.ColumnMoving, true, index, newIndex).Cancel)
				{
					base[newIndex] = column;
					base[index] = treeColumn;
					raiseEvent(treeColumn, ColumnAction.ColumnMoving, false, index, newIndex);
				}
			}
			else if (newIndex < index)
			{
				// Moving left: inserting at newIndex pushes the original one slot right, so it is
				// removed at index + 1. RemoveAt detached the column, so it is subscribed again.
				if (!raiseEvent(column, ColumnAction.ColumnMoving, true, index, newIndex).Cancel)
				{
					_areEventsSuppressed = true;
					Insert(newIndex, column);
					RemoveAt(index + 1);
					subscribeEvents(column, true);
					column.AttachCollection(this);
					_areEventsSuppressed = false;
					raiseEvent(column, ColumnAction.ColumnMoving, false, index, newIndex);
				}
			}
			else if (!raiseEvent(column, ColumnAction.ColumnMoving, true, index, newIndex).Cancel)
			{
				// Moving right: the column is inserted just after newIndex, or appended at the
				// end, and removing the original at index slides that copy down to newIndex. For
				// example, moving index 1 to 3 among 5 columns inserts at 4, and the removal
				// leaves it at 3.
				_areEventsSuppressed = true;

				if (newIndex + 1 < Count)
				{
					Insert(newIndex + 1, column);
				}
				else
				{
					Add(column);
				}

				RemoveAt(index);

				subscribeEvents(column, true);

				_areEventsSuppressed = false;

				raiseEvent(column, ColumnAction.ColumnMoving, false, index, newIndex);
			}

			return column.Index != index;
		}


		/// <summary>
		/// Compares the Text of each column, not its Name, and returns the first match or null.
		/// </summary>
		public TreeColumn Find(string text)
		{
			foreach (var item in this)
			{
				if (item.Text == text)
				{
					return item;
				}
			}

			return null;
		}


		/// <summary>
		/// An Id of -1 never matches; the scan runs from the end, like the name indexer.
		/// </summary>
		public TreeColumn Find(int id)
		{
			if (id != -1)
			{
				for (int num = base.Count - 1; num >= 0; num--)
				{
					TreeColumn treeColumn = base[num];
					if (treeColumn.Id == id)
					{
    					return treeColumn;
					}
				}
			}

			return null;
		}


		public ColumnTracking Find(Point pt)
		{
			TreeColumn tc = null;

			ColumnTracking result = default(ColumnTracking);
			if (!GetOwner().IsPointInHeader(pt))
			{
				return result;
			}
			// The test rectangle starts at -ScrollXShift, so it moves with horizontal scrolling.
			// Each column's rectangle is widened by 5 pixels, and the last 10 pixels count as the
			// resize grip. For a width of 100 at x 0, the rectangle spans 0..105 and the grip
			// starts at 95. The first column that contains the point wins.
			Rectangle rectangle = new Rectangle(-GetOwner().ScrollXShift, 0, 0, GetOwner().GetColumnHeaderSpace());
			foreach (TreeColumn item in VisibleColumns)
			{
				tc = item;
				rectangle.Width = tc.Width + 5;
				if (rectangle.Contains(pt))
				{
					result.IsOnResizeLine = tc.Resizable && pt.X >= rectangle.Right - 10;

					// Past the right border, a resizable zero-width neighbour is chosen instead,
					// so a column shrunk to nothing can still be grabbed and widened.
					if (result.IsOnResizeLine && pt.X >= rectangle.X + tc.Width)
					{
						TreeColumn nextVisible = tc.NextVisible;
						if (nextVisible != null && nextVisible.Width == 0 && nextVisible.Resizable)
						{
							result.Column = nextVisible;
							break;
						}

					}

					result.Column = tc;

					break;
				}

				rectangle.X += tc.Width;

			}

			if (result.Column != null)
			{
				// The control lookup uses an x offset from the found column's left edge, and it is
				// skipped on the resize grip.
				result.ColumnControl = ((!result.IsOnResizeLine) ? result.Column.GetControlAt(pt.X - rectangle.X) : null);
			}

			return result;
		}

		public TreeColumn GetColumnAt(int x)
		{
			// Converts to content coordinates by adding the scroll shift. Each range is half-open,
			// so a border pixel belongs to the column on its right and a zero-width column is
			// never returned.
			int num = x + GetOwner().ScrollXShift;
			if (num < 0)
			{
				return null;
			}

			int num2 = 0;
			foreach (TreeColumn visibleColumn in VisibleColumns)
			{
				int num3 = num2;
				num2 += visibleColumn.Width;
				if (num >= num3 && num < num2)
				{
					return visibleColumn;
				}
			}

			return null;
		}


		/// <summary>
		/// Counts the visible columns up to col. For A visible, B hidden and C visible, C gives 1.
		/// A hidden or absent column gives -1.
		/// </summary>
		internal int GetVisibleIndex(TreeColumn col)
		{
			int num = -1;
			if (col.Visible)
			{
    			foreach (TreeColumn item in this)
				{
					if (item.Visible)
					{
						int num2 = num + 1;
						num = num2;
					}

					if (item == col)
					{
						return num;
					}
				}

				return -1;
			}

			return -1;
		}


        internal TreeColumn FindAdjacentColumn(TreeColumn col, bool next, bool visibleOnly)

        {

            TreeColumn resCol = null;

            // Steps outward from col.Index. When visibleOnly is set and col is hidden, the result
            // is null without any search.
            if (!visibleOnly || col.Visible)

            {

                if (next)

                {

                    int i = col.Index + 1;

                    for (; i < Count; i++)

                        if (!visibleOnly || base[i].Visible)

                            return base[i];

                }

                else

                {

                    int i = col.Index - 1;

                    for (; i >= 0; i--)

                        if (!visibleOnly || base[i].Visible)

                            return base[i];

                }

            }

            return resCol;

        }



        /// <summary>
        /// Each flag set in filter must hold for a column to be yielded; a filter with no flags
        /// yields every column.
        /// </summary>
        public IEnumerable<TreeColumn> FilterColumns(eColumnFilter filter)

        {

            foreach (var item in this)

            {

                if ((filter & eColumnFilter.Sortable) != 0 && !item.Sortable)

                    continue;

                if ((filter & eColumnFilter.Sorted) != 0 && item.SortOrder == System.Windows.Forms.SortOrder.None)

                    continue;

                if ((filter & eColumnFilter.Visible) != 0 && !item.Visible)

                    continue;

                if ((filter & eColumnFilter.AutoSized) != 0 && !item.AutoSize)

                    continue;



                yield return item;

            }

        }



        internal void AddChangedHandler(EventHandler<ColumnChangeArgs> handler)

        {

            // Lock-free add: combine with a snapshot and swap it in only if the field still holds
            // that snapshot; otherwise retry with the value another thread stored.
            EventHandler<ColumnChangeArgs> eventHandler = _columnsChanged;

			EventHandler<ColumnChangeArgs> comparand;

			bool flag;

            do

            {

                comparand = eventHandler;

                EventHandler<ColumnChangeArgs> value = (EventHandler<ColumnChangeArgs>)Delegate.Combine(comparand, handler);

                eventHandler = System.Threading.Interlocked.CompareExchange(ref _columnsChanged, value, comparand);

                flag = (eventHandler != comparand);

            }

            while (flag);

        }



        internal void RemoveChangedHandler(EventHandler<ColumnChangeArgs> handler)

        {

            // Same retry loop as AddChangedHandler, with Delegate.Remove in place of Combine.
            EventHandler<ColumnChangeArgs> eventHandler = _columnsChanged;

			EventHandler<ColumnChangeArgs> comparand;

			bool flag;

            do

            {

                comparand = eventHandler;

                EventHandler<ColumnChangeArgs> value = (EventHandler<ColumnChangeArgs>)Delegate.Remove(comparand, handler);

                eventHandler = System.Threading.Interlocked.CompareExchange(ref _columnsChanged, value, comparand);

                flag = (eventHandler != comparand);

            }

            while (flag);

        }



        private void onColumnsChanged(ColumnChangeArgs e)

        {
			if (_areEventsSuppressed)
			{
				return;
			}

			// Copying to a local means a concurrent removal between the null check and the call
			// cannot leave a null to invoke.
			EventHandler<ColumnChangeArgs> columnsChanged = _columnsChanged;
			if (columnsChanged == null)
			{
				return;
			}

			columnsChanged(this, e);
		}


		private void onColumnsChanged(TreeColumn col, ColumnAction change, bool userAction)
		{
			ColumnChangeArgs e = new ColumnChangeArgs(col, change, null, userAction);
			onColumnsChanged(e);
		}

		private void onColumnsChanged(TreeColumn col, ColumnAction change, object value, bool userAction)
		{
			ColumnChangeArgs e = new ColumnChangeArgs(col, change, value, userAction);
			onColumnsChanged(e);
		}

		/// <summary>
		/// Subscribers may cancel or replace the new order through the args; both results go back
		/// to the column through the ref parameters.
		/// </summary>
		private void treeColumnSortChanging(TreeColumn tc, ref SortOrder newSortOrder, ref bool cancel)
		{
			SortedTreeColumn sortOrderChangingArgs = new SortedTreeColumn(tc, ColumnAction.SortOrderChanging, true, newSortOrder);
			onColumnsChanged(sortOrderChangingArgs);
			cancel = sortOrderChangingArgs.Cancel;
			newSortOrder = sortOrderChangingArgs.CurrentSortOrder;
		}

		/// <summary>
		/// Returns the args so the caller can read Cancel after the handlers have run.
		/// </summary>
		private IndexedColumn raiseEvent(TreeColumn col, ColumnAction change, bool suppressUI, int oldIndex, int newIndex)
		{
			IndexedColumn columnMovedArgs = new IndexedColumn(col, change, suppressUI, oldIndex, newIndex);
			onColumnsChanged(columnMovedArgs);
			return columnMovedArgs;
		}
	}

}
