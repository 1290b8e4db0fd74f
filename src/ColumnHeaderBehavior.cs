/// <summary>
/// Drives the mouse behavior of a tree view's column header: it tracks which column and column
/// control lie under the pointer, picks the cursor, and opens a column context menu.
/// HandleMouseMove asks the host's Columns.Find for the hit, stores it in the inherited Column and
/// ColumnControl, and repaints only when either changes, while ClearTracking empties both.
/// HandleMouseDown copies Column into menuColumn, builds the menu with BuildContextMenu and lets
/// the host intercept it before showing. Every click handler then acts on menuColumn, so later
/// tracking changes cannot redirect a command to another column.
/// </summary>
internal sealed class ColumnHeaderBehavior : TreeColumnHeader {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::QuataVik.FlexibleTreeView.Columns.TreeColumn menuColumn;

    public ColumnHeaderBehavior(global::QuataVik.FlexibleTreeView.FlexibleTreeView treeview) : base(treeview, null) {
    }

    public override bool AcceptsMouseInput {
        get {
            return true;
        }
    }

    /// <summary>
    /// Overwrites Column with FindColumn's hit (passing true) even when that hit is null, so a miss
    /// also clears the tracked column; the return value tells the caller which case happened.
    /// </summary>
    internal bool TrySelectColumn(global::System.Windows.Forms.MouseEventArgs args) {
        this.Column = this.FindColumn(args, true);
        bool found = this.Column != null;
        return found;
    }

    internal override bool HandleMouseMove(global::System.Windows.Forms.MouseEventArgs args, global::QuataVik.FlexibleTreeView.Drawing.DrawContext context) {
        global::QuataVik.FlexibleTreeView.Columns.Base.ColumnTracking columnTracking;
        bool hitX;
        // Find hit-tests the pointer location against the columns; a null Column in the result
        // means the pointer is over no column.
        columnTracking = TreeViewHost.Columns.Find(args.Location);
        // The pointer is off every column: the host's mouse state, cursor and view are restored,
        // and false reports that the move was not over a column.
        if ((columnTracking.Column == null)) {
            TreeViewHost.ApplyFocusOrMouseState(true);
            TreeViewHost.ResetCursor();
            TreeViewHost.ViewUpdate();
            return false;
        }

        // Set once a resize or link cursor has been chosen; if it is still false at the end, the
        // cursor is reset.
        hitX = false;
        // A resize line counts only for a resizable column that is not AutoSize and is not the
        // last visible column filling free space. For example, the last visible column with
        // FillFreeSpace set gets no VSplit cursor, and IsOnResizeLine is cleared on the tracking
        // result.
        if (columnTracking.IsOnResizeLine) {
            if (columnTracking.Column.Resizable
                        && !columnTracking.Column.AutoSize
                        && (!columnTracking.Column.FillFreeSpace || !columnTracking.Column.IsLastVisible())) {
                TreeViewHost.SetCursorSafely(global::System.Windows.Forms.Cursors.VSplit);
                hitX = true;
            }
            else {
                columnTracking.IsOnResizeLine = false;
            }
        }

        // The operands are compared as object references, so any user-defined equality on these
        // types is bypassed and only a switch to a different column or control triggers a repaint.
        if ((((object)columnTracking.Column != (object)Column) 
                    || ((object)columnTracking.ColumnControl != (object)ColumnControl))) {
            Column = columnTracking.Column;
            ColumnControl = columnTracking.ColumnControl;
            TreeViewHost.ViewUpdate();
        }

        // Links are checked only when no resize cursor was set, so a resize line wins over a link.
        // A null result from CreateHtmlText means there is no link, and the view is repainted for
        // any HTML column, link or not.
        if (!hitX && columnTracking.Column.SupportHtml) {
            if (columnTracking.Column.CreateHtmlText(context)?.Link != null) {
                TreeViewHost.SetCursorSafely(context.textStyle.LinkCursor);
                hitX = true;
            }
            TreeViewHost.ViewUpdate();
        }

        if (!hitX) {
            TreeViewHost.ResetCursor();
        }

        // True whenever the pointer is over a column, whatever cursor was chosen.
        return true;
    }

    internal override void ClearTracking() {
        // Repaints only when something was tracked, so no redraw happens when both are already
        // null; the base reset runs in either case.
        if (((Column != null) 
                    || (ColumnControl != null))) {
            base.Column = null;
            base.ColumnControl = null;
            TreeViewHost.ViewUpdate();
        }

        base.ClearTracking();
    }

    internal override void HandleMouseDown(global::QuataVik.FlexibleTreeView.Events.Treeviews.MouseActionArgs args, global::QuataVik.FlexibleTreeView.Drawing.DrawContext context) {
        // With this option off, a mouse down on the header does nothing here.
        if (!TreeViewHost.Options.Column.ShowContextMenu) {
            return;
        }
        menuColumn = Column;
        global::System.Windows.Forms.ContextMenuStrip menu = BuildContextMenu();
        // The host first receives the column, the built menu and the location; when
        // RaiseColumnMenuShowing returns true, the menu is not shown here.
        if (!TreeViewHost.RaiseColumnMenuShowing(menuColumn, menu, args.Location)) {
            menu.Show(TreeViewHost, args.Location);
        }
    }

    /// <summary>
    /// Builds the menu from top to bottom: two sort items, clear sorting, clear all sorting, a
    /// separator, fit column, fit all columns, the auto-fit toggle and another separator. Next come
    /// one check item per column with ShowInContextMenu, a separator after them if there were any,
    /// and the column chooser last. Item states are read once here and are not refreshed while the
    /// menu is open.
    /// </summary>
    private global::System.Windows.Forms.ContextMenuStrip BuildContextMenu() {
        global::System.Windows.Forms.ToolStripMenuItem item;
        global::System.Windows.Forms.ContextMenuStrip menu = default(global::System.Windows.Forms.ContextMenuStrip);
        global::System.Windows.Forms.ToolStripItem menuItem;
        int visibleCount = default(int);
        bool hasColumns = default(bool);
        menu = new global::System.Windows.Forms.ContextMenuStrip();
        item = MenuItemFactory.CreateMenuItemFromResource(TreeViewHost, global::QuataVik.FlexibleTreeView.Enums.eLocalizableResource.ColumnMenuSortAsc, OnSortAscendingClick, Resources2.SortAscendingIcon());
        // With menuColumn null the lifted comparison yields false, so neither sort item is
        // checked.
        item.Checked = (menuColumn?.SortOrder == global::System.Windows.Forms.SortOrder.Ascending);
        item.Enabled = (menuColumn?.Sortable ?? false);
        menu.Items.Add(item);
        item = MenuItemFactory.CreateMenuItemFromResource(TreeViewHost, global::QuataVik.FlexibleTreeView.Enums.eLocalizableResource.ColumnMenuSortDesc, OnSortDescendingClick, Resources2.SortDescendingIcon());
        item.Checked = (menuColumn?.SortOrder == global::System.Windows.Forms.SortOrder.Descending);
        item.Enabled = (menuColumn?.Sortable ?? false);
        menu.Items.Add(item);
        item = MenuItemFactory.CreateMenuItemFromResource(TreeViewHost, global::QuataVik.FlexibleTreeView.Enums.eLocalizableResource.ColumnMenuClearSorting, OnClearSortingClick, null);
        // The && stops before ThreeStateSortOrder when menuColumn is null or not sortable, so that
        // property is only read on a sortable column.
        item.Enabled = ((menuColumn?.Sortable ?? false) && menuColumn.ThreeStateSortOrder);
        menu.Items.Add(item);
        item = MenuItemFactory.CreateMenuItemFromResource(TreeViewHost, global::QuataVik.FlexibleTreeView.Enums.eLocalizableResource.ColumnMenuClearAllSorting, OnClearAllSortingClick, null);
        menu.Items.Add(item);
        menu.Items.Add(new global::System.Windows.Forms.ToolStripSeparator());
        item = MenuItemFactory.CreateMenuItemFromResource(TreeViewHost, global::QuataVik.FlexibleTreeView.Enums.eLocalizableResource.ColumnMenuFitColumn, OnFitColumnClick, Resources2.FitColumnIcon());
        item.Enabled = (menuColumn != null);
        menu.Items.Add(item);
        menu.Items.Add(MenuItemFactory.CreateMenuItemFromResource(TreeViewHost, global::QuataVik.FlexibleTreeView.Enums.eLocalizableResource.ColumnMenuFitAllColumns, OnFitAllColumnsClick, null));
        item = MenuItemFactory.CreateMenuItemFromResource(TreeViewHost, global::QuataVik.FlexibleTreeView.Enums.eLocalizableResource.ColumnMenuAutoFitColumns, OnAutoFitColumnsClick, null);
        item.Checked = TreeViewHost.Options.Column.AutoFitColumns;
        menu.Items.Add(item);
        menu.Items.Add(new global::System.Windows.Forms.ToolStripSeparator());
        // After the loop, menuItem holds the item of the first visible listed column and
        // visibleCount holds the number of visible listed columns.
        menuItem = null;
        visibleCount = 0;
        foreach (global::QuataVik.FlexibleTreeView.Columns.TreeColumn column in TreeViewHost.Columns) {
            if (column.ShowInContextMenu) {
                var columnItem = CreateColumnMenuItem(column);
                menu.Items.Add(columnItem);
                if (column.Visible) {
                    visibleCount++;
                    if (menuItem == null) {
                        menuItem = columnItem;
                    }
                }
                hasColumns = true;
            }
        }

        if (hasColumns) {
            // When exactly one listed column is visible, its item is disabled so the menu cannot
            // hide it. For example, listed columns A, B and C with only B visible leave B's item
            // greyed out. Columns not listed in the menu are not counted.
            if ((visibleCount == 1) && (menuItem != null)) {
                menuItem.Enabled = false;
            }
            menu.Items.Add(new global::System.Windows.Forms.ToolStripSeparator());
        }

        menu.Items.Add(MenuItemFactory.CreateMenuItemFromResource(TreeViewHost, global::QuataVik.FlexibleTreeView.Enums.eLocalizableResource.ColumnMenuColumnChooser, OnColumnChooserClick, Resources2.ColumnChooserIcon()));
        return menu;
    }

    private void OnColumnChooserClick(object sender, global::System.EventArgs e) {
        TreeViewHost.ShowColumnChooseForm();
    }

    private void OnAutoFitColumnsClick(object sender, global::System.EventArgs e) {
        // Flips the option; the check mark the user saw was taken when the menu was built.
        TreeViewHost.Options.Column.AutoFitColumns = !TreeViewHost.Options.Column.AutoFitColumns;
    }

    private void OnFitAllColumnsClick(object sender, global::System.EventArgs e) {
        TreeViewHost.AutoSizeVisibleColumns();
    }

    private void OnFitColumnClick(object sender, global::System.EventArgs e) {
        // Uses the column captured when the menu opened; this item is disabled when that column is
        // null.
        TreeViewHost.AutoSizeColumn(menuColumn);
    }

    private void OnSortAscendingClick(object sender, global::System.EventArgs e) {
        // Choosing the order that is already set calls ReSort instead of assigning the same value
        // again.
        if (menuColumn.SortOrder == global::System.Windows.Forms.SortOrder.Ascending) {
            TreeViewHost.ReSort();
        }
        else {
            menuColumn.SortOrder = global::System.Windows.Forms.SortOrder.Ascending;
        }
    }

    private void OnSortDescendingClick(object sender, global::System.EventArgs e) {
        if (menuColumn.SortOrder == global::System.Windows.Forms.SortOrder.Descending) {
            TreeViewHost.ReSort();
        }
        else {
            menuColumn.SortOrder = global::System.Windows.Forms.SortOrder.Descending;
        }
    }

    private void OnClearSortingClick(object sender, global::System.EventArgs e) {
        menuColumn.SortOrder = global::System.Windows.Forms.SortOrder.None;
    }

    private void OnClearAllSortingClick(object sender, global::System.EventArgs e) {
        // BeginUpdate and EndUpdate bracket both the loop and the scheduled view update. Only
        // VisibleColumns are reset; hidden columns keep their SortOrder.
        TreeViewHost.BeginUpdate();
        foreach (global::QuataVik.FlexibleTreeView.Columns.TreeColumn column in TreeViewHost.Columns.VisibleColumns) {
            column.SortOrder = global::System.Windows.Forms.SortOrder.None;
        }

        TreeViewHost.ScheduleViewUpdate();
        TreeViewHost.EndUpdate();
    }

    private global::System.Windows.Forms.ToolStripItem CreateColumnMenuItem(global::QuataVik.FlexibleTreeView.Columns.TreeColumn column) {
        global::System.Windows.Forms.ToolStripMenuItem menuItem = new global::System.Windows.Forms.ToolStripMenuItem();
        menuItem.Text = column.Text;
        // CheckOnClick lets the menu flip the check mark itself while the Click handler flips the
        // column's Visible, which keeps the two in step; Tag carries the column to the static
        // handler.
        menuItem.CheckOnClick = true;
        menuItem.Checked = column.Visible;
        menuItem.Tag = column;
        menuItem.Click += OnColumnMenuItemClick;
        return menuItem;
    }

    /// <summary>
    /// Being static, the handler keeps no reference to this instance. It takes the column from the
    /// clicked item's Tag, and despite the local's name, that local is the TreeColumn whose Visible
    /// is toggled.
    /// </summary>
    private static void OnColumnMenuItemClick(object s, global::System.EventArgs e) {
        var menuItem = (global::QuataVik.FlexibleTreeView.Columns.TreeColumn)(((global::System.Windows.Forms.ToolStripItem)s).Tag)
            ;
        menuItem.Visible = !menuItem.Visible;
    }
}
