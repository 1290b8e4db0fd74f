/*
 * Finds the summary cell under a point, builds a context menu for choosing that cell's summary
 * operation and layout flags, and applies the choice by changing, removing or creating summary
 * items. HitTest produces a HitTestResult that BuildSummaryMenu turns into menu items. Each item
 * stores that result, or a clone with its operation set, in Tag, and the click handlers read it
 * back. Summaries live in Summaries.Node (one node), Summaries.Nodes (all nodes) and
 * Summaries.Treeview (the area below the nodes); both adding and removing pick among them in the
 * order Node, Treeview, Nodes. Colors, gradients and images come from the control's own settings
 * first and then from the theme manager, and a nested enumerator maps the row indices held in
 * PaintState to nodes.
 */
namespace QuataVik.FlexibleTreeView
{

    using QuataVik.FlexibleTreeView.Columns;
    using QuataVik.FlexibleTreeView.Drawing;
    using QuataVik.FlexibleTreeView.Enums;
    using QuataVik.FlexibleTreeView.NodeControls;
    using QuataVik.FlexibleTreeView.Nodes;
    using QuataVik.FlexibleTreeView.Summaries;
    using QuataVik.FlexibleTreeView.Summaries.Collections;
    using QuataVik.FlexibleTreeView.Summaries.DataProviders;
    using QuataVik.FlexibleTreeView.Summaries.Items;
    using QuataVik.FlexibleTreeView.Themes;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class FlexibleTreeView : Control, IMessageFilter
    {
        #region METHODS

        #region PRIVATE

        /// <summary>
        /// Packs the items, column and starting cell into a ColumnCellIterator owned by this
        /// control. HitTest walks the result to get each summary item with its content bounds
        /// inside the cell.
        /// </summary>
        private IEnumerable<SummaryEntry> EnumerateCellBounds(IEnumerable items, TreeColumn column, SummaryEntry cell)
        {
            ColumnCellIterator iterator = new ColumnCellIterator(-2);
            iterator.Owner = this;
            iterator.Items = items;
            iterator.Column = column;
            iterator.Cell = cell;
            return iterator;
        }

        /// <summary>
        /// Same setup as EnumerateCellBounds, but hands the iterator a sequence of rows rather than
        /// summary items.
        /// </summary>
        private IEnumerable<SummaryEntry> EnumerateCellRows(IEnumerable rows, TreeColumn column, SummaryEntry cell)
        {
            SummaryCellEnumerator iterator = new SummaryCellEnumerator(-2);
            iterator.Owner = this;
            iterator.Rows = rows;
            iterator.Column = column;
            iterator.Cell = cell;
            return iterator;
        }

        /// <summary>
        /// Splits the visible summaries of one column (or of every column when column is null) into
        /// display rows. A Wrap item starts a new row, and a Stretch item ends its row so that the
        /// next item starts another. For A, B(stretch), C, D(wrap), the rows are [A, B], [C], [D].
        /// If the first visible item wraps, an empty list is added ahead of its own row.
        /// </summary>
        private static Collection<List<ISummaryItem>> GroupSummaryItems(IEnumerable summaryCells, TreeColumn column)
        {
            Collection<List<ISummaryItem>> summaryItemsGroupedByRow = new Collection<List<ISummaryItem>>();
            List<ISummaryItem> summaryItemsInCurrentRow = null;
            bool stretchCurrentSummary = false;
            bool startNewRow = true;
            foreach (ISummaryItem summaryItem in summaryCells)
            {
                // Hidden items are skipped before they can change the row state, so they never
                // start or close a row.
                if (!summaryItem.Visible || (column != null && summaryItem.Column != column))
                {
                    // Do not process not visible summary or summary for other columns.
                    continue;
                }
                if (summaryItem.Wrap)
                {
                    // startNewRow is true only until the first accepted item, so this empty row
                    // appears only for a wrapping first item.
                    if (startNewRow)
                    {
                        summaryItemsGroupedByRow.Add(new List<ISummaryItem>());
                    }
                    summaryItemsInCurrentRow = null;
                }
                if (stretchCurrentSummary)
                {
                    summaryItemsInCurrentRow = null;
                }
                if (summaryItemsInCurrentRow == null)
                {
                    summaryItemsInCurrentRow = new List<ISummaryItem>();
                    summaryItemsGroupedByRow.Add(summaryItemsInCurrentRow);
                }
                summaryItemsInCurrentRow.Add(summaryItem);
                // Remembered for the next item; a stretched item takes the rest of its row, so
                // whatever follows goes to a new row.
                stretchCurrentSummary = summaryItem.Stretch;
                startNewRow = false;
            }
            return summaryItemsGroupedByRow;
        }

        /// <summary>
        /// Wraps one row's bounds in an ExtraAreaIterator. HitTest walks the NodeLayoutInfo entries
        /// it yields to find the area under the point.
        /// </summary>
        private IEnumerable<NodeLayoutInfo> EnumerateObjectBounds(ObjectBounds summaryBounds)
        {
            ExtraAreaIterator iterator = new ExtraAreaIterator(-2);
            iterator.Owner = this;
            iterator.Bounds = summaryBounds;
            return iterator;
        }

        /// <summary>
        /// Collects the visible summaries attached to this node alone. When there are none, it
        /// falls back to the visible summaries shared by all nodes. When there are columns, an item
        /// counts only if its column is set and still in Columns. The result is null when neither
        /// source has a match.
        /// </summary>
        private IList<ISummaryItem> GetNodeSummaryItems(Node node)
        {
            NodeSummaryItem summary = null;
            IList<ISummaryItem> summaryItems = null;
            if (Summaries.Node.Count > 0)
            {
                foreach (NodeSummaryItem nodeSummary in Summaries.Node)
                {
                    summary = nodeSummary;
                    if (!summary.Visible)
                    {
                        continue;
                    }

                    if (summary.Node == node && (Columns.Count == 0 || (summary.Column != null && Columns.Contains(summary.Column))))
                    {
                        if (summaryItems == null)
                        {
                            summaryItems = new List<ISummaryItem>();
                        }
                        summaryItems.Add(summary);
                    }
                }
            }
            // Node-specific summaries replace the shared ones completely; the two sets are never
            // merged.
            return summaryItems ?? FilterSummaryItems((ICollection)Summaries.Nodes);
        }

        /// <summary>
        /// Returns the visible items whose column belongs to this tree (any item when there are no
        /// columns), or null rather than an empty list when nothing matches.
        /// </summary>
        private IList<ISummaryItem> FilterSummaryItems(ICollection summary)
        {
            ISummaryItem summaryItem = null;
            IList<ISummaryItem> summaryItems = null;
            foreach (ISummaryItem item in summary)
            {
                summaryItem = item;
                if (!summaryItem.Visible)
                {
                    continue;
                }

                if (Columns.Count == 0 || (summaryItem.Column != null && Columns.Contains(summaryItem.Column)))
                {
                    if (summaryItems == null)
                    {
                        summaryItems = new List<ISummaryItem>();
                    }
                    summaryItems.Add(summaryItem);
                }
            }
            return summaryItems;
        }

        /// <summary>
        /// Works out what the point at location hits. The column is found by X alone. The area
        /// below NodeDisplayRectangle holds the treeview summaries. Anything else is treated as a
        /// node row: the row, then its summary area, then the summary item are found in turn.
        /// Fields the search never reaches stay unset, so the menu can tell a click on an empty
        /// summary area from a click on an item.
        /// </summary>
        private HitTestResult HitTest(Point location)
        {
            HitTestResult hitTest = new HitTestResult(this);
            if (this.Columns.Count > 0)
            {
                // Column bounds are in scrolled content coordinates, so the horizontal scroll
                // shift is added to the client X before the test.
                int xLocation = location.X + ScrollXShift;

                foreach (TreeColumn column in this.Columns.VisibleColumns)
                {
                    ObjectBounds columnBounds = column.Bounds;
                    if (!columnBounds.Contains(xLocation))
                    {
                        continue;
                    }
                    hitTest.Column = column;
                    break;
                }
            }

            // Moves the top of the client rectangle down to the bottom of the node display area,
            // so the remaining rectangle covers only the treeview summary strip.
            Rectangle bounds = DisplayRectangle;
            Rectangle displayRectangle = NodeDisplayRectangle;
            int columnsHeaderHeight = displayRectangle.Bottom - bounds.Y;

            bounds.Y += columnsHeaderHeight;
            bounds.Height -= columnsHeaderHeight;

            if (bounds.Contains(location))
            {
                hitTest.Summary = Summaries.Treeview;
                // The cell bounds and the point both get the same scroll shift, so the Contains
                // test compares values in one coordinate space.
                bounds.X += ScrollXShift;
                SummaryEntry storage = new SummaryEntry(bounds);
                Point point = location;
                point.X += ScrollXShift;
                foreach (SummaryEntry summaryCell in EnumerateCellBounds(Summaries.Treeview, hitTest.Column, storage))
                {
                    displayRectangle = summaryCell.contentBounds;
                    if (displayRectangle.Contains(point))
                    {
                        hitTest.SummaryItem = summaryCell.item;
                        hitTest.Tag = summaryCell.contentBounds;
                        break;
                    }
                }
            }
            else
            {
                // Outside the summary strip, the point is converted to scrolled coordinates so the
                // row lookup works on content positions.
                Point newLocation = OffsetPointForScroll(location, true);
                int rowIndex = boundsCalculator.GetNodeHeight(newLocation.Y, true);
                // -1 means no row lies at that Y, for example below the last node; the result then
                // has only the column set.
                if (rowIndex == -1)
                {
                    return hitTest;
                }
                Node node = GetNodeByRow(rowIndex);
                ObjectBounds nodeBounds = boundsCalculator.GetObjectBounds(node, rowIndex);
                int x = newLocation.X;
                displayRectangle = NodeDisplayRectangle;
                // Layout bounds include the node display area's X offset, so the same offset is
                // added to the point before the tests.
                newLocation.X = x + displayRectangle.X;
                foreach (NodeLayoutInfo rowBounds in EnumerateObjectBounds(nodeBounds))
                {
                    displayRectangle = rowBounds.ContentBounds;
                    if (displayRectangle.Contains(newLocation))
                    {
                        // A node with its own summary levels is recorded as the target, so later
                        // edits go to Summaries.Node. Otherwise the area belongs to the summaries
                        // shared by all nodes.
                        if (rowBounds.Node.SummaryLevelsCount > 0)
                        {
                            hitTest.Node = rowBounds.Node;
                        }
                        else
                        {
                            hitTest.Summary = Summaries.Nodes;
                        }
                        hitTest.Tag = rowBounds.ContentBounds;
                        // The items searched are the ones this row shows: node-specific summaries
                        // if any, else the shared ones.
                        IList<ISummaryItem> rowSummaryItems = GetNodeSummaryItems(rowBounds.Node);
                        SummaryEntry summaryBounds = SummaryEntry.FromLayout(rowBounds);
                        foreach (SummaryEntry summaryCell in EnumerateCellBounds(rowSummaryItems, hitTest.Column, summaryBounds))
                        {
                            displayRectangle = summaryCell.contentBounds;
                            if (displayRectangle.Contains(newLocation))
                            {
                                hitTest.SummaryItem = summaryCell.item;
                                return hitTest;
                            }
                        }
                    }
                }
            }

            return hitTest;
        }

        /// <summary>
        /// Builds the menu for the hit result and opens it at point in this control's client
        /// coordinates.
        /// </summary>
        private void ShowSummaryMenu(Point point, HitTestResult eventArgs)
        {
            ContextMenuStrip contextMenuStrip = BuildSummaryMenu(eventArgs);
            contextMenuStrip.Show(this, point);
        }

        /// <summary>
        /// Lists the standard operations first (Count, Sum, Min, Max, Average, then None), then any
        /// other providers, then the Stretch, Wrap and Include children toggles, and finally the
        /// editor entry when customizing is allowed. For example, with providers Count, Sum and
        /// None the menu reads Count, Sum, separator, None, separator, the three toggles,
        /// separator, editor.
        /// </summary>
        private ContextMenuStrip BuildSummaryMenu(HitTestResult eventArgs)
        {
            bool separatorAdded = false;
            ContextMenuStrip menu = new ContextMenuStrip();
            // A working copy: AddOperationItem removes each standard provider it places, so the
            // later loop lists only the providers left over.
            List<ISummaryDataProvider> summaryDataProviders = new List<ISummaryDataProvider>(this.Summaries.DataProviders);

            separatorAdded |= AddOperationItem(eventArgs, eSummaryOperation.Count, summaryDataProviders, menu);
            separatorAdded |= AddOperationItem(eventArgs, eSummaryOperation.Sum, summaryDataProviders, menu);
            separatorAdded |= AddOperationItem(eventArgs, eSummaryOperation.Min, summaryDataProviders, menu);
            separatorAdded |= AddOperationItem(eventArgs, eSummaryOperation.Max, summaryDataProviders, menu);
            separatorAdded |= AddOperationItem(eventArgs, eSummaryOperation.Average, summaryDataProviders, menu);

            if (separatorAdded)
            {
                menu.Items.Add(new ToolStripSeparator());
            }
            // When None has no provider, the separator just added would sit with nothing after it,
            // so it is taken off again.
            if (AddOperationItem(eventArgs, eSummaryOperation.None, summaryDataProviders, menu))
            {
                separatorAdded = true;
            }
            else if (separatorAdded)
            {
                menu.Items.RemoveAt(menu.Items.Count - 1);
            }

            if (summaryDataProviders.Count > 0)
            {
                if (separatorAdded)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }
                // Reset so the next separator is added only if at least one remaining provider was
                // listed.
                separatorAdded = false;
                foreach (ISummaryDataProvider summaryDataProvider in summaryDataProviders)
                {
                    this.AddProviderMenuItem(eventArgs, summaryDataProvider, menu);
                    separatorAdded = true;
                }
            }

            if (separatorAdded)
            {
                menu.Items.Add(new ToolStripSeparator());
            }
            IndexedMenuItem item = CreateMenuItem(eventArgs, eLocalizableResource.SummaryEditorStretchSummary, null, ToggleStretchClicked);
            item.Checked = eventArgs.SummaryItem != null && eventArgs.SummaryItem.Stretch;
            menu.Items.Add(item);

            item = CreateMenuItem(eventArgs, eLocalizableResource.SummaryEditorWrapSummary, null, ToggleWrapClicked);
            item.Checked = eventArgs.SummaryItem != null && eventArgs.SummaryItem.Wrap;
            menu.Items.Add(item);

            item = CreateMenuItem(eventArgs, eLocalizableResource.SummaryEditorIncludeChildrenNodes, null, ToggleIncludeChildrenClicked);
            item.Checked = eventArgs.SummaryItem != null && eventArgs.SummaryItem.IncludeChildrenNodes;
            menu.Items.Add(item);

            // Relies on separatorAdded still being true from the section before the toggles.
            if (Options.Summary.AllowCustomize)
            {
                if (separatorAdded)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }
                item = MenuItemFactory.CreateMenuItemFromResource(this, eLocalizableResource.SummaryShowEditor, new System.EventHandler(ShowSummaryEditorClicked), null);
                item.Tag = eventArgs;
                menu.Items.Add(item);
            }

            return menu;
        }

        /// <summary>
        /// Places the first provider whose operation matches and removes it from
        /// summaryDataProviders. Returns whether one was found, which the caller uses to decide on
        /// separators.
        /// </summary>
        private bool AddOperationItem(HitTestResult eventArgs, eSummaryOperation operation, ICollection<ISummaryDataProvider> summaryDataProviders, ContextMenuStrip menu)
        {
            ISummaryDataProvider summaryDataProvider = FindDataProvider(operation, summaryDataProviders);
            if (summaryDataProvider != null)
            {
                summaryDataProviders.Remove(summaryDataProvider);
                this.AddProviderMenuItem(eventArgs, summaryDataProvider, menu);
            }
            return summaryDataProvider != null;
        }

        /// <summary>
        /// Linear search returning the first provider with the requested operation, or null.
        /// </summary>
        private static ISummaryDataProvider FindDataProvider(eSummaryOperation operation, ICollection<ISummaryDataProvider> summaryDataProviders)
        {
            ISummaryDataProvider provider = null;
            foreach (ISummaryDataProvider item in summaryDataProviders)
            {
                provider = item;
                if (provider.Operation != operation)
                {
                    continue;
                }
                return provider;
            }
            return null;
        }

        /// <summary>
        /// Adds one provider entry. Its Tag is a clone of the hit result with Operation set to this
        /// provider's operation, so the click handler knows which operation was chosen without
        /// sharing state with the other entries.
        /// </summary>
        private void AddProviderMenuItem(HitTestResult eventArgs, ISummaryDataProvider summaryDataProvider, ContextMenuStrip menu)
        {
            IndexedMenuItem menuItem = MenuItemFactory.CreateFormattedMenuItem(this, eLocalizableResource.SummaryOperationName,
                summaryDataProvider.OperationName, new System.EventHandler(OnSummaryOperationClicked), null);
            HitTestResult itemArgs = eventArgs.Clone();
            itemArgs.Operation = summaryDataProvider.Operation;
            menuItem.Tag = itemArgs;

            // True when a summary at the hit spot already uses this operation, or, when there are
            // no summaries there, when the operation is None; such an entry is shown but disabled.
            bool isOperationAvailable = false;
            if (eventArgs.GetSummaries().Count > 0)
            {
                foreach (ISummaryItem item in eventArgs.GetSummaries())
                {
                    if (item.Operation == summaryDataProvider.Operation)
                    {
                        isOperationAvailable = true;
                        break;
                    }
                }
            }
            else if (summaryDataProvider.Operation == eSummaryOperation.None)
            {
                isOperationAvailable = true;
            }
            // The entry is enabled only if the provider supports the node control: the hit item's
            // control if an item was hit, otherwise the column's control, which must exist.
            if (eventArgs.SummaryItem != null)
            {
                menuItem.Enabled = !isOperationAvailable && summaryDataProvider.IsNodeControlSupported(eventArgs.SummaryItem.NodeControl);
            }
            else
            {
                BindableControl nc = GetColumnNodeControl(eventArgs.Column);
                menuItem.Enabled = !isOperationAvailable && nc != null && summaryDataProvider.IsNodeControlSupported(nc);
            }

            // The check mark shows the hit item's current operation, or None when no item was hit.
            if (eventArgs.SummaryItem != null)
            {
                menuItem.Checked = eventArgs.SummaryItem.Operation == summaryDataProvider.Operation;
            }
            else
            {
                menuItem.Checked = summaryDataProvider.Operation == eSummaryOperation.None;
            }

            menuItem.Image = summaryDataProvider.Icon;

            menu.Items.Add(menuItem);
        }

        /// <summary>
        /// Toggle entries act on the hit summary item, so they are disabled when no item was hit;
        /// their handlers rely on that and dereference SummaryItem.
        /// </summary>
        private IndexedMenuItem CreateMenuItem(HitTestResult eventArgs, eLocalizableResource resource, Image image, System.EventHandler handler)
        {
            IndexedMenuItem menuItem = MenuItemFactory.CreateMenuItemFromResource(this, resource, handler, image);
            menuItem.Tag = eventArgs;
            menuItem.Enabled = eventArgs.SummaryItem != null;
            return menuItem;
        }

        /// <summary>
        /// Picks the node control a summary for this column should use: the single matching control
        /// when there is exactly one, otherwise the default registered in
        /// Summaries.DefaultNodeControls. That default is keyed by null when there are no columns
        /// and by the column otherwise. Returns null when there are no node controls, no match, or
        /// the match is hidden.
        /// </summary>
        internal BindableControl GetColumnNodeControl(TreeColumn column)
        {
            BindableControl bindableControl;
            if (this.NodeControls.Count == 0)
            {
                return null;
            }
            if (this.Columns.Count == 0)
            {
                if (this.NodeControls.Count == 1)
                {
                    bindableControl = this.NodeControls[0] as BindableControl;
                }
                else
                {
                    this.Summaries.DefaultNodeControls.TryGetValue(null, out bindableControl);
                }
            }
            else
            {
                // column is dereferenced for its Id here, so it must be non-null whenever the tree
                // has columns.
                List<NodeControl> list = new List<NodeControl>(this.GetColumnNodeControls(column.Id, ColumnFilter.None));
                if (list.Count == 1)
                {
                    bindableControl = list[0] as BindableControl;
                }
                else
                {
                    this.Summaries.DefaultNodeControls.TryGetValue(column, out bindableControl);
                }
            }
            if (bindableControl?.Visible == true)
            {
                return bindableControl;
            }
            return null;
        }

        /// <summary>
        /// Applies the operation chosen from the menu. Clicking the entry that is already checked
        /// does nothing.
        /// </summary>
        private void OnSummaryOperationClicked(object sender, System.EventArgs e)
        {
            IndexedMenuItem menuItem = (IndexedMenuItem)sender;

            if (menuItem.Checked)
            {
                return;
            }

            HitTestResult hitTest = (HitTestResult)menuItem.Tag;
            if (hitTest.SummaryItem != null)
            {
                // Choosing None removes the hit item from the collection it came from, but only
                // when customizing is allowed. The collection is picked the same way as in
                // AddSummaryItem: the node target first, then the treeview strip, otherwise the
                // shared node summaries.
                if (hitTest.Operation == eSummaryOperation.None && Options.Summary.AllowCustomize)
                {
                    if (hitTest.Node != null)
                    {
                        this.Summaries.Node.Remove((NodeSummaryItem)hitTest.SummaryItem);
                    }
                    else if (hitTest.Summary == this.Summaries.Treeview)
                    {
                        this.Summaries.Treeview.Remove((TreeviewSummaryItem)hitTest.SummaryItem);
                    }
                    else
                    {
                        this.Summaries.Nodes.Remove((NodesSummaryItem)hitTest.SummaryItem);
                    }
                }
                // The operation is written even after the item has been removed, and even when
                // removal is not allowed, where None just switches the summary off in place.
                hitTest.SummaryItem.Operation = hitTest.Operation;
            }
            else
            {
                // No item was hit, so a new one is created at the clicked place with the chosen
                // operation.
                this.AddSummaryItem(hitTest, hitTest.Operation);
            }
        }

        /// <summary>
        /// Creates a summary in the collection that matches the hit: the node's own summaries when
        /// a node was hit, the treeview strip, or else the shared node summaries. The item is added
        /// first and then configured: stretched, bound to the hit column and its node control,
        /// given the operation. Then the creation event is raised.
        /// </summary>
        private void AddSummaryItem(HitTestResult eventArgs, eSummaryOperation operation)
        {
            ISummaryStorage storage;
            SummaryItem summaryItem;
            if (eventArgs.Node != null)
            {
                storage = this.Summaries.Node;
                NodeSummaryItem nodeSummaryItem = new NodeSummaryItem(eventArgs.Node);
                this.Summaries.Node.Add(nodeSummaryItem);
                summaryItem = nodeSummaryItem;
            }
            else if (eventArgs.Summary == this.Summaries.Treeview)
            {
                storage = this.Summaries.Treeview;
                TreeviewSummaryItem treeviewSummaryItem = new TreeviewSummaryItem();
                this.Summaries.Treeview.Add(treeviewSummaryItem);
                summaryItem = treeviewSummaryItem;
            }
            else
            {
                storage = this.Summaries.Nodes;
                NodesSummaryItem nodesSummaryItem = new NodesSummaryItem();
                this.Summaries.Nodes.Add(nodesSummaryItem);
                summaryItem = nodesSummaryItem;
            }
            summaryItem.NodeControl = GetColumnNodeControl(eventArgs.Column);
            summaryItem.Stretch = true;
            summaryItem.Column = eventArgs.Column;
            summaryItem.Operation = operation;
            RaiseSummaryCreated((ISummaryItem)summaryItem, storage);
        }

        /// <summary>
        /// Each toggle flips its own check mark and copies it into the hit item. These are
        /// reachable only when the entry is enabled, that is, when an item was hit.
        /// </summary>
        private static void ToggleStretchClicked(object sender, System.EventArgs e)
        {
            IndexedMenuItem menuItem = (IndexedMenuItem)sender;
            HitTestResult tag = (HitTestResult)menuItem.Tag;
            menuItem.Checked = !menuItem.Checked;
            tag.SummaryItem.Stretch = menuItem.Checked;
        }

        private static void ToggleWrapClicked(object sender, System.EventArgs e)
        {
            IndexedMenuItem menuItem = (IndexedMenuItem)sender;
            HitTestResult tag = (HitTestResult)menuItem.Tag;
            menuItem.Checked = !menuItem.Checked;
            tag.SummaryItem.Wrap = menuItem.Checked;
        }

        private void ToggleIncludeChildrenClicked(object sender, System.EventArgs e)
        {
            IndexedMenuItem menuItem = (IndexedMenuItem)sender;
            HitTestResult tag = (HitTestResult)menuItem.Tag;
            menuItem.Checked = !menuItem.Checked;
            tag.SummaryItem.IncludeChildrenNodes = menuItem.Checked;
        }

        /// <summary>
        /// Opens the summary editor modally for the stored hit result; the using block disposes the
        /// form once the dialog closes.
        /// </summary>
        private void ShowSummaryEditorClicked(object sender, System.EventArgs e)
        {
            IndexedMenuItem menuItem = (IndexedMenuItem)sender;
            using (SummaryEditorForm formEditor = new SummaryEditorForm(this, (HitTestResult)menuItem.Tag))
                formEditor.ShowDialog();
        }

        /// <summary>
        /// Every color change ends in a view update. Two particular color indices first refresh
        /// dependent drawing state through the calls below.
        /// </summary>
        private void HandleThemeCommand(ColorCollection sender, int index)
        {
            if (index == 115)
            {
                this.ApplyFrameChanged();
            }
            else if (index == 116)
            {
                this.UpdateNodeLinePen();
            }
            this.ViewUpdate();
        }

        /// <summary>
        /// Looks up the subscriber for the ThemeManagerChanging key and calls it only if one is
        /// registered.
        /// </summary>
        private void RaiseTreeEvent()
        {
            TreeEventHandler handler = eventRegistry.ResolveHandler<TreeEventHandler>(EventKey.ThemeManagerChanging);
            handler?.Invoke(this);
        }
        #endregion

        #region PROTECTED
        /// <summary>
        /// Raises ThemeManagerChanged and then repaints everything. An override that skips the base
        /// call loses both the event and the repaint.
        /// </summary>
        protected virtual void OnThemeManagerChanged()
        {
            TreeEventHandler themeManagerChanged = eventRegistry.ResolveHandler<TreeEventHandler>(EventKey.ThemeManagerChanged);
            themeManagerChanged?.Invoke(this);
            FullRepaint();
        }

        /// <summary>
        /// Defers the update through the scheduler instead of redrawing at once.
        /// </summary>
        private void RefreshLayout()
        {
            this.ScheduleViewUpdate();
        }
        #endregion

        #region PUBLIC

        /// <summary>
        /// An entry in the control's own Colors wins unless its ARGB value is 0. Such a color, for
        /// example Color.Empty, counts as unset and falls back to the theme's color, so fully
        /// transparent black cannot be set as an override.
        /// </summary>
        public Color GetColor(eColor color)
        {
            Color customColor = Colors.GetColor((int)color);
            if (customColor.ToArgb() != 0)
            {
                return customColor;
            }
            return ThemeManager.Colors.GetColor((int)color);
        }

        /// <summary>
        /// Uses the control's own gradient when the lookup finds one, and otherwise the theme
        /// manager's.
        /// </summary>
        public ColorGradient GetColorGradient(eColorGradient colorGradient)
        {
            ColorGradient customColorGradient = Colors.Gradients.Lookup(colorGradient, false, true);
            if (customColorGradient != null)
            {
                return customColorGradient;
            }
            return ThemeManager.Colors.Gradients.Lookup(colorGradient, true, false);
        }

        /// <summary>
        /// The control's own image for the element wins; when there is none, the theme's image is
        /// used.
        /// </summary>
        public Bitmap GetImage(eVisualElement element)
        {

            Bitmap image = Images[element];
            if (image == null)
            {
                image = ThemeManager.Images[element]; ;
            }
            return image;
        }

        internal AboutInfo GetPainter()
        {
            return debugOverlay;
        }
        #endregion

        #endregion
        #region INNER TYPES
        private sealed partial class NodeEnumerator : IEnumerable<Node>, IEnumerable, IEnumerator<Node>, IDisposable, IEnumerator
        {
            /// <summary>
            /// Tracks progress: -2 is a fresh enumerable that has not handed out an enumerator, 0
            /// is ready to start, -3 and 1 mean the row enumerator is live, and -1 means finished
            /// or released.
            /// </summary>
            private int state;
            private Node current;
            /// <summary>
            /// Thread that created the object; only that thread may reuse it as its own enumerator.
            /// </summary>
            private int threadId;
            /// <summary>
            /// Must be set before enumeration; rows are read from its PaintState and mapped to
            /// nodes through it.
            /// </summary>
            public FlexibleTreeView owner;
            /// <summary>
            /// Row indices from owner.PaintState; held only between the first MoveNext and release.
            /// </summary>
            private IEnumerator<int> enumerator;

            /// <summary>
            /// Pass -2 for an enumerable that can hand itself out once, or 0 for a ready
            /// enumerator, as GetEnumerator does.
            /// </summary>
            public NodeEnumerator(int state)
            {
                this.state = state;
                threadId = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// The first call opens the row-index sequence; later calls continue it. Each index
            /// becomes a node through GetNodeByRow. Any state other than 0 or 1 returns false, so
            /// calls after the end are harmless.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                bool result = false;
                bool completed = false;
                try
                {
                    FlexibleTreeView treeview = owner;
                    switch (state)
                    {
                        case 0:
                            // State is -1 while the sequence is being opened, so if that throws,
                            // Dispose does not try to release an enumerator that was never stored.
                            state = -1;
                            enumerator = treeview.PaintState.EnumerateValues().GetEnumerator();
                            state = -3;
                            break;
                        case 1:
                            state = -3;
                            break;
                        default:
                            completed = true;
                            return false;
                    }
                    if (enumerator.MoveNext())
                    {
                        int rowIndex = enumerator.Current;
                        current = treeview.GetNodeByRow(rowIndex);
                        state = 1;
                        result = true;
                    }
                    else
                    {
                        // At the end the row enumerator is released and state becomes -1, so
                        // further calls return false.
                        ReleaseEnumerator();
                        enumerator = null;
                        result = false;
                    }
                    completed = true;
                }
                finally
                {
                    // Only an exception leaves completed false; disposing then releases the row
                    // enumerator before the exception propagates.
                    if (!completed)
                    {
                        ((IDisposable)this).Dispose();
                    }
                }
                return result;
            }

            Node IEnumerator<Node>.Current
            {
                get { return current; }
            }

            object IEnumerator.Current
            {
                get { return current; }
            }

            /// <summary>
            /// Restarting is not supported; call GetEnumerator again for a new pass.
            /// </summary>
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            void IDisposable.Dispose()
            {
                // Only states -3 and 1 hold a live row enumerator, so disposing in any other state
                // does nothing.
                if (state == -3 || state == 1)
                {
                    ReleaseEnumerator();
                }
            }

            IEnumerator<Node> IEnumerable<Node>.GetEnumerator()
            {
                NodeEnumerator result;
                // The first enumeration on the creating thread reuses this object and saves an
                // allocation. Any later or cross-thread call gets a new enumerator with the same
                // owner, so passes never share state.
                if (state == -2 && threadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    result = this;
                }
                else
                {
                    result = new NodeEnumerator(0);
                    result.owner = owner;
                }
                return result;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<Node>)this).GetEnumerator();
            }

            /// <summary>
            /// Sets state to -1 before disposing, so a second Dispose or MoveNext does not touch
            /// the enumerator again.
            /// </summary>
            private void ReleaseEnumerator()
            {
                state = -1;
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }
        #endregion
    }
}
