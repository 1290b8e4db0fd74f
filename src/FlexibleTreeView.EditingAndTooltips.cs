/*
 * Implements the tree control's in-place editing, its tooltips, its layout and option switches,
 * and the building of columns from a bound data source. Editing starts either at once or after a
 * timer, and only if the focused node hasn't changed meanwhile. Tooltips use two timers: one waits
 * before showing, the other hides the tooltip after the provider's delay. The last node, control
 * and column shown are kept so that hovering the same target doesn't show the tooltip again.
 * Rebuilding from a data source clears the tree, derives property descriptors, creates one column
 * and node control per shown property, then fills nodes and subscribes to change events, which
 * UnhookDataSourceEvents later removes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Components;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView
{
   public partial class FlexibleTreeView : Control, IMessageFilter
   {

      private void ReapplyEditor()
      {
         // Bounds are prepared before positioning, so the editor follows the node after a scroll
         // or resize; with no editor this does nothing.
         if (CurrentEditor != null)
         {
            PrepareEditorBounds(CurrentEditor, drawContext2);
            CurrentEditor.PositionEditor(drawContext2);
         }
      }



      internal void QueueBeginEdit(EditableControl editor)
      {
         // With a delay, the focused node and editor are remembered and the edit timer is switched
         // off and on again, which restarts its countdown; each new request replaces the one
         // pending.
         if (EditStartDelay > 0)
         {
            clickedNode = FocusedNode;
            activeEditor = editor;
            animationTimer.Enabled = false;
            animationTimer.Enabled = true;
         }
         else
         {
            BeginEdit(editor);
         }
      }



      private void OnEditDelayElapsed(object sender, EventArgs e)
      {
         animationTimer.Enabled = false;
         // The edit starts only if focus is still on the node that was focused when it was queued,
         // so moving to another row cancels the delayed edit.
         if (FocusedNode == clickedNode)
         {
            BeginEdit(activeEditor);
         }
      }



      public void EndEdit()
      {
         animationTimer.Enabled = false;
         if (CurrentEditor != null)
         {
            // Whether changes are kept is decided by the editor's own ApplyChangesOnLostFocus
            // setting.
            EndEdit(CurrentEditor.ApplyChangesOnLostFocus);
         }
      }



      public void EndEdit(bool applyChanges)
      {
         animationTimer.Enabled = false;
         // editEnded guards against ending the same edit twice, for example when the editor's
         // lost-focus handling has already closed it.
         if (CurrentEditor != null && !CurrentEditor.editEnded)
         {
            EndCurrentEdit(applyChanges);
            // Focus goes back to the tree so keyboard navigation carries on after the editor
            // closes.
            Focus();
            ViewUpdate();
         }
      }


      private void StopEditTimer()
      {
         animationTimer.Enabled = false;
      }



      private void UpdateTooltip()
      {
         // When the cursor leaves the tree or tooltips are off, the tooltip is hidden at once,
         // without waiting for any timer.
         if (Tooltips.Enabled && IsCursorOverTree())
         {
            idleTimer.Enabled = false;
            // If a tooltip is already up, the new target is shown at once instead of waiting the
            // show delay again, so moving between cells updates it smoothly.
            if (IsTooltipShown())
            {
               OnTooltipDelayElapsed(null, null);
            }
            else
            {
               idleTimer.Interval = TooltipProvider.ShowDelay;
               idleTimer.Enabled = true;
            }
         }
         else
         {
            HideTooltip();
         }
      }



      private void OnTooltipDelayElapsed(object sender, EventArgs e)
      {
         // The timer can fire after the cursor has left the control, so its position is checked
         // again here.
         if (!IsCursorOverTree())
         {
            HideTooltip();
         }
         else
         {
            idleTimer.Enabled = false;
            Point point = PointToClient(MousePosition);
            Node nodeAt = GetNodeAt(point, false);
            NodeControl control;
            TreeColumn treeColumn;
            // Nodes are hit-tested first; a column header is used only when no node is under the
            // point.
            if (nodeAt != null)
            {
               control = GetNodeControlAt(nodeAt, point).Control;
               treeColumn = null;
            }
            else
            {
               ColumnTracking columnTracking = Columns.Find(point);
               // A point on a column's resize line gives no column, so no header tooltip appears
               // while the user aims at a resize line.
               treeColumn = columnTracking.IsOnResizeLine ? null : columnTracking.Column;
               control = null;
            }
            if (nodeAt == null && treeColumn == null)
            {
               HideTooltip();
            }
            else if (nodeAt != null && nodeAt == lastSelectedNode && control == pressedControl)
            {
            }
            else if (treeColumn != null && treeColumn == resizingColumn)
            {
            }
            else
            {
               switch (Tooltips.Position)
               {
                  // Standard places the tooltip 16 pixels right of and below the cursor, e.g. a
                  // cursor at (100, 40) gives (116, 56).
                  case Components.Tooltips.eTooltipPosition.Standard:
                     point.Offset(16, 16);
                     break;

                  case Components.Tooltips.eTooltipPosition.UnderObject:
                     if (treeColumn != null)
                     {
                        // The column's start is moved by the horizontal scroll and kept inside
                        // dirtyRect, e.g. start 200 with ScrollXShift 50 gives 150; start 30 with
                        // shift 50 gives -20, raised to dirtyRect.X.
                        point.X = Math.Max(Columns.GetBounds(treeColumn).StartPos - ScrollXShift, dirtyRect.X);
                        point.Y = dirtyRect.Y + GetColumnHeaderSpace();
                     }
                     else
                     {
                        Rectangle nodeVisibleRectangle = CalculateNodeBounds(nodeAt, HitPart.None);
                        // The tooltip goes under the node's bottom edge, clamped so it stays
                        // within NodeDisplayRectangle when the node is partly scrolled out.
                        point.X = Math.Max(nodeVisibleRectangle.X - ScrollXShift, NodeDisplayRectangle.X);
                        point.Y = Math.Min(nodeVisibleRectangle.Bottom, NodeDisplayRectangle.Bottom);
                     }
                     break;
               }
               ShowTooltip(nodeAt, control, treeColumn, point);
            }
         }
      }



      private void OnTooltipHideElapsed(object sender, EventArgs e)
      {
         HideTooltip();
      }



      private void ShowTooltip(Node node, NodeControl nodeControl, TreeColumn column, Point position)
      {
         // Both timers are stopped first: the pending show delay is no longer needed, and the hide
         // delay is restarted below only when text is shown.
         idleTimer.Enabled = false;
         resizeTimer.Enabled = false;
         // While scrolling, nothing is shown or hidden, so any current tooltip stays as it is.
         if (IsScrolling())
         {
            return;
         }
         string text = GetTooltipText(node, nodeControl, column);
         object data;
         // A TooltipTextNeeded handler sees the computed text and may cancel, move the tooltip,
         // replace the text or attach data for the provider.
         TreeEventHandler<TooltipEventArgs> tooltipTextNeeded = eventRegistry.GetHandler<TreeEventHandler<TooltipEventArgs>>(EventKey.TooltipTextNeeded);
         if (tooltipTextNeeded != null)
         {
            TooltipEventArgs args = new TooltipEventArgs(position, node, nodeControl, column, text, null);
            tooltipTextNeeded(this, args);
            if (args.Cancel)
            {
               HideTooltip();
               return;
            }
            position = args.Location;
            text = args.Text;
            data = args.Data;
         }
         else
         {
            data = null;
         }
         // An empty result, whether computed or set by a handler, hides any tooltip instead of
         // showing an empty one.
         if (!string.IsNullOrEmpty(text))
         {
            // The target is stored so that OnTooltipDelayElapsed can recognise the same node and
            // control and skip showing it again.
            lastSelectedNode = node;
            pressedControl = nodeControl;
            resizingColumn = column;
            TooltipProvider.Show(this, position, text, data);
            // The hide timer is armed with the provider's HideDelay, so OnTooltipHideElapsed
            // removes the tooltip after that delay.
            resizeTimer.Interval = TooltipProvider.HideDelay;
            resizeTimer.Enabled = true;
            SetTooltipShown(true);
         }
         else
         {
            HideTooltip();
         }
      }



      private string GetTooltipText(Node node, NodeControl nodeControl, TreeColumn column)
      {
         if (node == null)
         {
            // Without a node, only a header tooltip is possible; with neither node nor column the
            // result is null.
            return column != null ? column.GetTooltipText(GetColumnContext(column), drawContext) : null;
         }
         string text = null;
         // The node control is asked only when SourceOrder is NodeControlThenNode; otherwise only
         // the node member below is used.
         if (nodeControl != null && Tooltips.SourceOrder == Components.Tooltips.eTooltipSourceOrder.NodeControlThenNode)
         {
            // drawContext is prepared for this node before the control reads its value, because
            // the control takes its text through that context.
            drawContext.Node = node;
            drawContext.PrepareForNode(node, -1);
            text = nodeControl.GetTooltipText(node, drawContext);
         }
         // The fallback reads the member named by NodeFieldName from the node by reflection and
         // uses its ToString; a null value gives null text.
         if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(Tooltips.NodeFieldName))
         {
            text = ReflectionAccessor.GetMemberValue(node, Tooltips.NodeFieldName, ReflectionAccessor.AllReadFlags)?.ToString();
         }
         return text;
      }



      public void HideTooltip()
      {
         idleTimer.Enabled = false;
         resizeTimer.Enabled = false;
         TooltipProvider.Hide();
         // Clearing the remembered target lets the next hover over the same node show the tooltip
         // again.
         lastSelectedNode = null;
         pressedControl = null;
         resizingColumn = null;
         SetTooltipShown(false);
      }



      private void SetThemeSubscription(bool subscribe)
      {
         // Calls should come in matched pairs: subscribing twice would add the theme handlers
         // twice and raise them twice.
         if (subscribe)
         {
            Columns.AddChangedHandler(OnColumnEvent);
            // evOnNodeUpdate is a single assigned delegate, not an event, so unsubscribing sets it
            // to null and drops any handler, not only this one.
            Root.evOnNodeUpdate = HandleNodeChange;
            ThemeManager.ManagerChanging += RaiseTreeEvent;
            ThemeManager.ManagerChanged += OnThemeManagerChanged;
            ThemeManager.AddInvalidated(RefreshLayout);
         }
         else
         {
            Columns.RemoveChangedHandler(OnColumnEvent);
            Root.evOnNodeUpdate = null;
            ThemeManager.ManagerChanging -= RaiseTreeEvent;
            ThemeManager.ManagerChanged -= OnThemeManagerChanged;
            ThemeManager.RemoveInvalidated(RefreshLayout);
         }
      }



      /// <summary>
      /// Measures the content width into clickCount and returns true only when that width changed
      /// from the value on entry.
      /// </summary>
      private bool MeasureNodeTree(Node node, bool includeNode, bool deep)
      {
         int num = clickCount;
         // With visible columns, the width is the sum of their widths, e.g. columns of 100 and 150
         // give 250, and no node is measured.
         if (Columns.Count > 0 && Columns.VisibleColumnsCount > 0)
         {
            // While painting is suspended, measuring is put off: the flag is set and false is
            // returned, as if nothing changed.
            if (paintSuspendCount != 0)
            {
               isCheckingDrag = true;
               return false;
            }
            clickCount = 0;
            foreach (TreeColumn treeColumn in Columns.VisibleColumns)
            {
               clickCount += treeColumn.Width;
            }
         }
         else if (node != null)
         {
            // A node that isn't IsFullyExpanded isn't measured at all, so nothing changes.
            if (!node.IsFullyExpanded)
            {
               return false;
            }
            if (paintSuspendCount != 0)
            {
               isRefreshing = true;
               // The pending work for the node is stored as a code: 1 when not deep, 6 when deep
               // including the node, 4 when deep over children only; repeated requests are OR-ed,
               // so 1 then 4 leaves 5.
               int num2 = !deep ? 1 : includeNode ? 6 : 4;
               if (!nodeLevels.ContainsKey(node))
               {
                  nodeLevels.Add(node, num2);
               }
               else
               {
                  nodeLevels[node] |= num2;
               }
               return false;
            }
            if (deep)
            {
               if (includeNode)
               {
                  MeasureNodeBranch(node);
               }
               else
               {
                  foreach (Node child in node.Nodes)
                  {
                     MeasureNodeBranch(child);
                  }
               }
            }
            else
            {
               // A shallow measure can only widen the width: the node's end position replaces
               // clickCount only if it is larger.
               clickCount = Math.Max(GetContentSpan(node).EndPos, clickCount);
            }
         }
         else
         {
            if (paintSuspendCount != 0)
            {
               isCheckingDrag = true;
               return false;
            }
            // With no node given, the width is measured again from zero over the whole tree, so it
            // can shrink as well as grow.
            clickCount = 0;
            if (Root.HasChildren)
            {
               foreach (Node child in Root.Nodes)
               {
                  MeasureNodeBranch(child);
               }
            }
         }
         // Pending flags are cleared only after a measure has really run.
         isCheckingDrag = false;
         isRefreshing = false;
         return clickCount != num;
      }



      private void MeasureNodeBranch(Node node)
      {
         // Only IsFullyExpanded nodes add their width, but children are visited whenever the node
         // itself is Expanded.
         if (node.IsFullyExpanded)
         {
            ObjectBounds objectBounds = GetContentSpan(node);
            clickCount = Math.Max(objectBounds.EndPos, clickCount);
         }
         if (!node.Expanded)
         {
            return;
         }
         foreach (Node child in node.Nodes)
         {
            MeasureNodeBranch(child);
         }
      }



      private void ApplyFlagOption(BitFlags flags, ulong option, bool value)
      {
         switch ((OptionFlags)option)
         {
            default:
               return;
            case OptionFlags.MultiColumnSort:
               {
                  TreeColumn firstColumn = null;
                  bool flag = false;
                  // Turning multi-column sort off keeps the first column in SortedColumns and sets
                  // every later one to SortOrder.None.
                  if (!value && Columns.Count > 0)
                  {
                     // The Sorting state flag wraps the resets, and a single
                     // RaiseColumnSortOrderChanged follows for the first column, only if some
                     // column's order actually changed.
                     AddStateFlags(UpdateFlags.Sorting);
                     foreach (TreeColumn treeColumn in Columns.SortedColumns)
                     {
                        if (firstColumn != null)
                        {
                           SortOrder sortOrder = treeColumn.SortOrder;
                           treeColumn.SortOrder = SortOrder.None;
                           if (treeColumn.SortOrder != sortOrder)
                           {
                              flag = true;
                           }
                        }
                        else
                        {
                           firstColumn = treeColumn;
                        }
                     }
                     RemoveStateFlags(UpdateFlags.Sorting);
                     if (flag)
                     {
                        RaiseColumnSortOrderChanged(firstColumn, true);
                     }
                  }
                  break;
               }
            case OptionFlags.ShowLines:
            case OptionFlags.ShowRootLines:
            case OptionFlags.ShowPlusMinus:
            case OptionFlags.ShowNodeImages:
            case OptionFlags.HighlightSelection:
            case OptionFlags.FullRowSelect:
            case OptionFlags.ShowFocusRectangle:
            case OptionFlags.HideSelection:
            case OptionFlags.ShowDropMark:
               ViewUpdate();
               break;
            case OptionFlags.AutoFitColumns:
               // Most options act only on the change that turns them on, e.g. turning
               // AutoFitColumns off leaves the current widths alone.
               if (value)
               {
                  FitColumns();
               }
               break;
            case OptionFlags.ShowColumnHeaders:
               UpdateDisplayRectangle();
               ScheduleViewUpdate();
               break;
            case OptionFlags.CollapseOthers:
               if (value)
               {
                  CollapseFocusedOrAll();
               }
               break;
            case OptionFlags.RangeSelection:
               isSelectingRange = value;
               break;
            case OptionFlags.ShowSummaries:
            case OptionFlags.WrapText:
            case OptionFlags.ShowEmptyColumns:
               ScheduleViewUpdate();
               break;
            case OptionFlags.ShowGridLines:
            case OptionFlags.AlternateRowColors:
               FullRepaint();
               break;
            case OptionFlags.AutoSort:
               if (value)
               {
                  Root.Sort(SortOrder.Ascending);
               }
               break;
         }
      }



      private bool ReadBoolOption(BitFlags flags, ulong option)
      {
         switch ((OptionFlags)option)
         {
            case OptionFlags.CacheRowBounds:
               // CacheRowBounds isn't stored anywhere: it is read from the kind of layout
               // calculator in use.
               return !(boundsCalculator is VirtualizedLayout);
            case OptionFlags.RootOption:
               return Root.GetOption();
         }
         throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-552955271));
      }
      
      
      
      private void WriteBoolOption(BitFlags flags, ulong option, bool value)
      {
         switch ((OptionFlags)option)
         {
            default:
               throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-552955316));
            case OptionFlags.RootOption:
               // The root's option is written only when it differs, which avoids needless updates
               // in Root.
               if (Root.GetOption() != value)
               {
                  Root.SetOption(value);
               }
               break;
            case OptionFlags.CacheRowBounds:
               // Switching calculators throws away the old layout, so node layout is refreshed
               // completely and a view update is scheduled.
               if (value)
               {
                  boundsCalculator = new RowBoundsCache(this);
               }
               else
               {
                  boundsCalculator = new VirtualizedLayout(this);
               }
               RefreshNodeLayout(true);
               ScheduleViewUpdate();
               break;
         }
      }



      private ulong ReadOptionValue(BitFlags flags, ulong option)
      {
         // Enum settings are returned widened through int to ulong, and WriteOptionValue narrows
         // them back the same way.
         switch ((OptionFlags)option)
         {
            case OptionFlags.DoubleClickExpansion:
               return (ulong)(int)expansionModeDouble;
            case OptionFlags.AutoScrollInterval:
               return (ulong)autoScrollTimer.Interval;
            case OptionFlags.SingleClickExpansion:
               return (ulong)(int)expansionModeSingle;
            case OptionFlags.HighlightMode:
               return (ulong)(int)GetHighlightMode();
            case OptionFlags.HoverStyle:
               return (ulong)(int)hoverStyle;
            case OptionFlags.LineDashStyle:
               return (ulong)(int)gridDashStyle;
            case OptionFlags.NodeControlFilterMode:
               return (ulong)(int)controlFilterMode;
            case OptionFlags.NodeFilterMode:
               return (ulong)(int)FilterMode;
            case OptionFlags.SelectionMode:
               return (ulong)(int)selectionMode;
         }
         throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-552955305));
      }



      private void WriteOptionValue(BitFlags flags, ulong option, ulong value)
      {
         switch ((OptionFlags)option)
         {
            default:
               throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-552955302));
            case OptionFlags.DoubleClickExpansion:
               expansionModeDouble = (eNodeExpansionMode)(int)value;
               break;
            case OptionFlags.AutoScrollInterval:
               autoScrollTimer.Interval = (int)value;
               break;
            case OptionFlags.SingleClickExpansion:
               expansionModeSingle = (eNodeExpansionMode)(int)value;
               break;
            case OptionFlags.HighlightMode:
               SetHighlightMode((eNodeHighlightMode)(int)value);
               ViewUpdate();
               break;
            case OptionFlags.HoverStyle:
               hoverStyle = (eHoverStyle)(int)value;
               ScheduleViewUpdate();
               break;
            case OptionFlags.LineDashStyle:
               gridDashStyle = (DashStyle)(int)value;
               UpdateNodeLinePen();
               ViewUpdate();
               break;
            case OptionFlags.NodeControlFilterMode:
               // An unchanged filter mode returns early, so no view update is scheduled.
               if ((int)controlFilterMode == (int)value)
               {
                  return;
               }
               controlFilterMode = (eNodeControlFilterMode)(int)value;
               ScheduleViewUpdate();
               break;
            case OptionFlags.NodeFilterMode:
               FilterMode = (eNodeFilterMode)(int)value;
               InvalidateNodesVisibility();
               break;
            case OptionFlags.SelectionMode:
               if ((int)selectionMode == (int)value)
               {
                  return;
               }
               selectionMode = (eNodeSelectionMode)(int)value;
               // When going to Single with a selection that isn't simple, the current
               // SelectedNode's row is passed to DeselectRows to reduce the selection.
               if (selectionMode == eNodeSelectionMode.Single && !HasSimpleSelection)
               {
                  Node selectedNode = SelectedNode;
                  if (selectedNode != null)
                  {
                     DeselectRows(false, false, selectedNode.Row);
                  }
               }
               break;
         }
      }



      private void OnViewUpdateRequested(object sender, EventArgs e)
      {
         ViewUpdate();
      }



      private void UnhookDataSourceEvents(object sender, EventArgs e)
      {
         // Nothing is unhooked unless a source is set and BoundMode is on, the same conditions
         // under which the item handler is added in RebuildFromDataSource.
         if (DataBinding.DataSource == null || !DataBinding.BoundMode)
         {
            return;
         }
         object obj = GetDataSourceList();
         IBindingList bindingList = obj as IBindingList;
         // ListChanged is removed only from lists that support change notification.
         if (bindingList != null && bindingList.SupportsChangeNotification)
         {
            bindingList.ListChanged -= OnBoundListChanged;
         }
         INotifyPropertyChanged notifyPropertyChanged = obj as INotifyPropertyChanged;
         if (notifyPropertyChanged != null)
         {
            notifyPropertyChanged.PropertyChanged -= OnBoundItemPropertyChanged;
         }
         // The DataTable handler is taken from DataBinding.DataSource itself, not from the list it
         // yields, to match how it was added.
         if (DataBinding.DataSource is DataTable dataTable)
         {
            dataTable.RowDeleting -= OnDataRowChanged;
         }
      }



      private object GetDataSourceList()
      {
         object obj = null;
         IListSource listSource = DataBinding.DataSource as IListSource;
         // A source that yields a single list, such as a DataTable giving its DataView, is
         // replaced by that list; a DataSet, whose ContainsListCollection is true, is used as it
         // is.
         if (listSource != null && !listSource.ContainsListCollection)
         {
            obj = listSource.GetList();
         }
         return obj ?? DataBinding.DataSource;
      }



      private void RebuildFromDataSource(object sender, EventArgs e)
      {
         ResetTree();
         // The tree is cleared even for a null source, and listeners still get DataSourceChanged.
         if (DataBinding.DataSource == null)
         {
            RaiseDataSourceChanged();
            return;
         }
         object dataSource = GetDataSourceList();
         BeginUpdate();
         try
         {
            PropertyDescriptorCollection columnProperties = null;
            // Column properties come from ITypedList when available; otherwise from the first item
            // of a list or enumeration, so an empty or null-first source gives no columns.
            if (dataSource is ITypedList typedList)
            {
               columnProperties = GetTypedProperties(typedList);
            }
            else if (dataSource is IList list)
            {
               if (list.Count > 0 && list[0] != null)
               {
                  columnProperties = GetBoundProperties(list[0]);
               }
            }
            else if (dataSource is IEnumerable enumerable)
            {
               IEnumerator enumerator = enumerable.GetEnumerator();
               if (enumerator.MoveNext() && enumerator.Current != null)
               {
                  columnProperties = GetBoundProperties(enumerator.Current);
               }
            }
            if (columnProperties == null || columnProperties.Count == 0)
            {
               // Returning here still runs the finally block, so EndUpdate and DataSourceChanged
               // happen even when no columns could be built.
               return;
            }
            DataBinding.SetDataSourceManager(new DataSourceManager(columnProperties));
            NodeCheckBox nodeCheckBox;
            // The first NodeCheckBox bound to check state gives its field name to the manager;
            // later ones are ignored.
            foreach (NodeControl nodeControl in NodeControls)
            {
               nodeCheckBox = nodeControl as NodeCheckBox;
               if (nodeCheckBox != null && nodeCheckBox.IsBoundToCheckState)
               {
                  DataBinding.DataSourceManager.sourceName = nodeCheckBox.DataFieldName;
                  break;
               }
            }
            // The fillers are tried in order and the first that returns true stops the chain;
            // events are subscribed only when one of them filled the tree.
            if (BindSortableListView(dataSource as IBindingListView) || BindBindingList(dataSource as IBindingList) || AddListItems(dataSource as IList) || AddEnumerableItems(dataSource as IEnumerable))
            {
               if (DataBinding.BoundMode && dataSource is INotifyPropertyChanged notifyPropertyChanged)
               {
                  notifyPropertyChanged.PropertyChanged += OnBoundItemPropertyChanged;
               }
               if (DataBinding.DataSource is DataTable dataTable)
               {
                  dataTable.RowDeleting += OnDataRowChanged;
               }
            }
         }
         finally
         {
            EndUpdate();
            RaiseDataSourceChanged();
         }
      }



      private void UpdateEditableBindings(object sender, EventArgs e)
      {
         foreach (NodeControl nodeControl in NodeControls)
         {
            if (nodeControl is EditableControl editableControl && editableControl.IsInBoundMode)
            {
               PropertyDescriptor propertyDescriptor = DataBinding.DataSourceManager[editableControl.DataFieldName];
               bool writable;
               if (propertyDescriptor != null)
               {
                  // No matching descriptor counts as writable, so such a control is editable
                  // unless the binding is ReadOnly.
                  writable = !propertyDescriptor.IsReadOnly;
               }
               else
               {
                  writable = true;
               }
               editableControl.Editable = !DataBinding.ReadOnly && writable;
            }
         }
      }
      
      

      
      private void ResetTree()
      {
         // Nodes, controls, columns, summaries and the manager are all dropped inside one
         // BeginUpdate/EndUpdate pair, and hover state is cleared so it doesn't point at removed
         // objects.
         BeginUpdate();
         Clear();
         hoverNode = null;
         NodeControls.Clear();
         hotControl = null;
         Columns.Clear();
         Summaries.Clear();
         DataBinding.SetDataSourceManager(null);
         EndUpdate();
      }



      private PropertyDescriptorCollection GetBoundProperties(object item)
      {
         // The descriptors are copied into a writable collection, because ProcessBoundProperties
         // removes the ones it doesn't show.
         PropertyDescriptorCollection columnProperties = CopyPropertyDescriptors(TypeDescriptor.GetProperties(item));
         ProcessBoundProperties(columnProperties);
         return columnProperties;
      }



      private PropertyDescriptorCollection GetTypedProperties(ITypedList typedList)
      {
         PropertyDescriptorCollection columnProperties = CopyPropertyDescriptors(typedList.GetItemProperties((PropertyDescriptor[])null));
         ProcessBoundProperties(columnProperties);
         return columnProperties;
      }



      private void ProcessBoundProperties(PropertyDescriptorCollection columnProperties)
      {
         // The loop runs over another copy, so removing from columnProperties doesn't disturb the
         // enumeration.
         foreach (PropertyDescriptor property in CopyPropertyDescriptors(columnProperties))
         {
            DataBindingElementAttribute attribute = GetAttribute<DataBindingElementAttribute>(property);
            bool shown = false;
            if (attribute == null || attribute.Visible)
            {
               NodeControl nodeControl = CreateNodeControlFor(property, attribute);
               if (nodeControl != null)
               {
                  TreeColumn column = CreateBoundColumn(property.Name);
                  column.Text = GetColumnCaption(property, attribute);
                  column.Tag = property.Name;
                  // Width and AutoSize come from the attribute only when present; otherwise the
                  // new column keeps its defaults.
                  if (attribute != null)
                  {
                     column.Width = attribute.ColumnWidth;
                     column.AutoSize = attribute.AutoSizeColumn;
                  }
                  // Both events must agree; if the column event declines, the node control event
                  // isn't raised and nothing is added.
                  if (RaiseColumnPopulating(property.Name, column) && RaiseNodeControlPopulating(property.Name, column, nodeControl))
                  {
                     Columns.Add(column);
                     NodeControls.Add(nodeControl.AttachToColumn(column));
                     shown = true;
                  }
               }
            }
            // A property with no shown column is removed, unless it is the key or parent field,
            // which hierarchy building still needs.
            if (!shown && !GetAttribute(property))
            {
               columnProperties.Remove(property);
            }
         }
      }



      private static PropertyDescriptorCollection CopyPropertyDescriptors(PropertyDescriptorCollection properties)
      {
         PropertyDescriptor[] array = new PropertyDescriptor[properties.Count];
         for (int i = 0; i < properties.Count; i++)
         {
            array[i] = properties[i];
         }
         // The false argument makes the new collection writable.
         return new PropertyDescriptorCollection(array, false);
      }



      protected virtual TreeColumn CreateBoundColumn(string boundFieldName)
      {
         return new TreeColumn();
      }



      private bool GetAttribute(PropertyDescriptor property)
      {
         PropertyDescriptor pd = property;
         // True when the property is the binding's key or parent field, whatever the attribute
         // says.
         return pd.Name == DataBinding.KeyFieldName || pd.Name == DataBinding.ParentFieldName;
      }



      private NodeControl CreateNodeControlFor(PropertyDescriptor property, DataBindingElementAttribute attribute)
      {
         Type propertyType = property.PropertyType;
         string name = property.Name;
         BindableControl val;
         // Nullable bool is matched as well, so bool? properties also get a check box.
         if (propertyType == typeof(eCheckState) || propertyType == typeof(bool) || propertyType == typeof(bool?))
         {
            Type nodeControlType = ResolveNodeControlType(typeof(NodeCheckBox), attribute);
            val = CreateBoundNodeControl(nodeControlType, name, propertyType);
            NodeCheckBox nodeCheckBox = val as NodeCheckBox;
            if (nodeCheckBox != null && attribute != null)
            {
               nodeCheckBox.IsBoundToCheckState = attribute.IsCheckState;
            }
         }
         else if (propertyType == typeof(Color) || propertyType == typeof(ColorGradient))
         {
            Type nodeControlType = ResolveNodeControlType(typeof(NodeColorPicker), attribute);
            val = CreateBoundNodeControl(nodeControlType, name, propertyType);
         }
         else if (propertyType == typeof(Image) || propertyType.IsSubclassOf(typeof(Image)))
         {
            Type nodeControlType = ResolveNodeControlType(typeof(NodeImage), attribute);
            val = CreateBoundNodeControl(nodeControlType, name, propertyType);
         }
         else if (propertyType.IsValueType && (propertyType == typeof(int) || propertyType == typeof(uint) || propertyType == typeof(long) || propertyType == typeof(ulong) || propertyType == typeof(double) || propertyType == typeof(byte) || propertyType == typeof(decimal) || propertyType == typeof(float)))
         {
            Type nodeControlType = ResolveNodeControlType(typeof(NodeNumeric), attribute);
            val = CreateBoundNodeControl(nodeControlType, name, propertyType);
         }
         else if (propertyType == typeof(string))
         {
            Type nodeControlType = ResolveNodeControlType(typeof(NodeTextBox), attribute);
            val = CreateBoundNodeControl(nodeControlType, name, propertyType);
         }
         else if (propertyType == typeof(DateTime))
         {
            Type nodeControlType = ResolveNodeControlType(typeof(NodeDateTime), attribute);
            val = CreateBoundNodeControl(nodeControlType, name, propertyType);
         }
         else if (propertyType.IsEnum)
         {
            Type nodeControlType = ResolveNodeControlType(typeof(NodeComboBoxEnum), attribute);
            val = CreateBoundNodeControl(nodeControlType, name, propertyType);
            NodeComboBoxEnum nodeComboBoxEnum = val as NodeComboBoxEnum;
            if (nodeComboBoxEnum != null)
            {
               nodeComboBoxEnum.SetEnumType(propertyType);
            }
         }
         else
         {
            Type nodeControlType = ResolveNodeControlType(null, attribute);
            val = CreateBoundNodeControl(nodeControlType, name, propertyType);
         }
         // No control type means the property isn't shown, and ProcessBoundProperties then removes
         // it unless it is a key or parent field.
         if (val == null)
         {
            return null;
         }
         ConfigureBindableControl(val, property, attribute);
         return val;
      }



      private static Type ResolveNodeControlType(Type defaultType, DataBindingElementAttribute attribute)
      {
         if (attribute == null)
         {
            return defaultType;
         }
         // A type named by the attribute always wins over the default for the property's type.
         return attribute.NodeControlType ?? defaultType;
      }



      protected virtual BindableControl CreateBoundNodeControl(Type nodeControlType, string boundFieldName, Type boundFieldType)
      {
         if (nodeControlType == null)
         {
            return null;
         }
         // The type needs a public parameterless constructor; one that isn't a BindableControl
         // makes the cast throw InvalidCastException.
         return (BindableControl)Activator.CreateInstance(nodeControlType);
      }
   }
}
