/*
 * Connects the tree to a data source and paints the control. Binding entry points read sort state
 * from the source, subscribe to list change events, and create one BindableNode per item, either
 * as a flat list under Root or as a hierarchy linked by the key and parent fields. Changes then
 * travel both ways: list and DataTable events add, repaint or detach nodes, and node edits create,
 * remove or re-parent source items. DataBinding.changeCounter is shared by both directions; each
 * handler returns while it is above zero, so a change one side makes is not echoed back by the
 * other. OnPaint draws the background, header, rows, separators, overlays and summaries in a fixed
 * order under a horizontal scroll transform.
 */
namespace QuataVik.FlexibleTreeView
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;

	using QuataVik.FlexibleTreeView.Columns;
	using QuataVik.FlexibleTreeView.DataBinding;
	using QuataVik.FlexibleTreeView.DragDrop;
	using QuataVik.FlexibleTreeView.Drawing;
	using QuataVik.FlexibleTreeView.Enums;
	using QuataVik.FlexibleTreeView.Nodes;
	using QuataVik.FlexibleTreeView.NodeControls;
	using QuataVik.FlexibleTreeView.Text;

	public partial class FlexibleTreeView : Control, IMessageFilter
	{
		#region DataBinding Property Filters

		/// <summary>
		/// A field is editable only when the descriptor is writable, DataBinding is not read-only
		/// and the attribute does not set ReadOnly. FillFreeSpace defaults to true when there is no
		/// attribute.
		/// </summary>
		private void ConfigureBindableControl(BindableControl control, PropertyDescriptor prop, DataBindingElementAttribute elementAttr) {
			control.IsInBoundMode = true;
			control.DataFieldName = prop.Name;
			if (control is EditableControl editable) {
				editable.Editable = !prop.IsReadOnly && !DataBinding.ReadOnly;
				if (elementAttr?.ReadOnly == true) {
					editable.Editable = false;
				}
				editable.ApplyChangesOnLostFocus = true;
			}
			control.FillFreeSpace = elementAttr?.FillFreeSpace ?? true;
		}

		/// <summary>
		/// Caption lookup order: the attribute's DisplayName, then the Caption of a DataColumn read
		/// through a non-public member of the descriptor, then the descriptor's DisplayName, then
		/// its Name.
		/// </summary>
		private static string GetColumnCaption(PropertyDescriptor prop, DataBindingElementAttribute elementAttr) {
			if (elementAttr != null && !String.IsNullOrEmpty(elementAttr.DisplayName)) {
				return elementAttr.DisplayName;
			}

			if (ReflectionAccessor.GetMemberValue(prop, ResourceStrings.GetString(-552955219), BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty) is DataColumn column) {
				if (column.Caption != null) {
					return column.Caption;
				}
			}

			return prop.DisplayName ?? prop.Name;
		}

		/// <summary>
		/// Matches the exact attribute type only, so subclasses of T are not returned; the first
		/// match wins, and null comes back when none matches.
		/// </summary>
		private static T GetAttribute<T>(PropertyDescriptor prop) where T : Attribute {
			T result = null;

			foreach (Attribute attr in prop.Attributes) {
				if (attr.GetType() != typeof(T)) {
					continue;
				}

				result = (T)attr;
				break;
			}
			return result;
		}

		/// <summary>
		/// Applied in collection order, so each description sets the SortOrder of the column whose
		/// Tag matches its property.
		/// </summary>
		private void ApplySortDescriptions(ListSortDescriptionCollection descriptions) {
			foreach (ListSortDescription desc in descriptions) {
				ApplyColumnSort(desc.PropertyDescriptor, desc.SortDirection);
			}
		}

		/// <summary>
		/// A property with no matching column is ignored.
		/// </summary>
		private void ApplyColumnSort(PropertyDescriptor prop, ListSortDirection direction) {
			var column = FindColumnByTag(prop.Name);
			if (column != null) {
				column.SortOrder = (direction == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending);
			}
		}

		/// <summary>
		/// Columns are matched by Tag against the property name; the first match wins and null
		/// means no column.
		/// </summary>
		private TreeColumn FindColumnByTag(string tag) {
			TreeColumn result = null;
			foreach (TreeColumn column in this.Columns) {
				if ((string)column.Tag != tag) {
					continue;
				}
				result = column;
				break;
			}
			return result;
		}

		/// <summary>
		/// Multi-column sort descriptions are applied before binding; BindBindingList then skips
		/// its single-property sort for IBindingListView.
		/// </summary>
		private bool BindSortableListView(IBindingListView view) {
			if (view == null) {
				return false;
			}

			ApplySortDescriptions(view.SortDescriptions);

			return BindBindingList(view);
		}

		private bool BindBindingList(IBindingList list) {
			if (list == null) {
				return false;
			}
			// Only plain IBindingList sources have their single SortProperty mapped to a column
			// here, since views are sorted by BindSortableListView.
			if (!(list is IBindingListView) && list.SupportsSorting && list.SortProperty != null) {
				ApplyColumnSort(list.SortProperty, list.SortDirection);
			}

			// ListChanged is subscribed to only in BoundMode, because only then do nodes hold
			// references that later list events can be matched against.
			if (DataBinding.BoundMode && list.SupportsChangeNotification) {
				list.ListChanged += OnBoundListChanged;
			}

			return AddListItems((IList)list);
		}

		/// <summary>
		/// Hierarchical binding needs both field names set; if either is empty, items are added
		/// flat under Root.
		/// </summary>
		private bool IsTreeDataBound() {
			return !String.IsNullOrEmpty(DataBinding.KeyFieldName)
				&& !String.IsNullOrEmpty(DataBinding.ParentFieldName);
		}

		private bool AddListItems(IList list) {
			if (list == null) {
				return false;
			}

			if (IsTreeDataBound()) {
				// The items are copied first because AddHierarchicalItems sets entries to null as
				// it places them, and the source list must stay untouched.
				var enumerableList = new ArrayList(list);
				AddHierarchicalItems(enumerableList);
			}
			else {
				AddBoundItems(list);
			}

			return true;
		}

		private bool AddEnumerableItems(IEnumerable enumerable) {
			if (enumerable == null) {
				return false;
			}

			if (IsTreeDataBound()) {
				var enumerableList = new Collection<object>();
				foreach (var obj in enumerable) {
					enumerableList.Add(obj);
				}
				AddHierarchicalItems(enumerableList);
			}
			else {
				AddBoundItems(enumerable);
			}

			return true;
		}

		#endregion DataBinding Property Filters

		#region DataBinding List Generation Methods

		/// <summary>
		/// With Validate on, the node briefly gets the DataSourceManager so NodePopulating handlers
		/// can read its fields; a false result drops the node, and the finally clears the manager
		/// either way. A null parent means Root.
		/// </summary>
		private void AttachBoundNode(BindableNode node, Node parentNode) {
			if (DataBinding.Validate) {
				try {
					node.SetDataSourceManager(DataBinding.DataSourceManager);
					if (!RaiseNodePopulating(node, parentNode)) {
						return;
					}
				}
				finally {
					node.SetDataSourceManager(null);
				}
			}
			(parentNode ?? Root).Nodes.Add(node);
		}

		/// <summary>
		/// Override point for custom node types; the default uses only the id and ignores the item.
		/// </summary>
		protected virtual BindableNode CreateBoundNode(object id, object item) {
			return new BindableNode(id);
		}

		private BindableNode CreateBoundNodeFor(object item, DataSourceManager dsManager, bool boundObject) {
			// The key is read only when KeyFieldName is set, so flat bindings create nodes with a
			// null id.
			object id = String.IsNullOrEmpty(DataBinding.KeyFieldName) ? null : dsManager.GetFieldValue(item, DataBinding.KeyFieldName);
			return CreateBoundNodeWithKey(item, dsManager, boundObject, id);
		}
		private BindableNode CreateBoundNodeWithKey(object item, DataSourceManager dsManager, bool boundObject, object id) {
			BindableNode node = CreateBoundNode(id, item);
			// In BoundMode the node keeps a reference to the item; otherwise it gets a copy of the
			// field values read at this moment.
			if (boundObject) {
				node.BoundObject = item;
			}
			else {
				node.SetPropertyValues(dsManager.GetFieldValues(item));
			}
			return node;
		}

		private void AddBoundItems(IEnumerable enumerable) {
			var dsManager = DataBinding.DataSourceManager;
			bool boundObject = DataBinding.BoundMode;
			foreach (object listObject in enumerable) {
				BindableNode node = CreateBoundNodeFor(listObject, dsManager, boundObject);
				AttachBoundNode(node, null);
			}
		}

		/// <summary>
		/// Places items whose parent is already in the tree, in repeated passes. Example: B (id 2,
		/// parent 1) listed before A (id 1, no parent). Pass 1 skips B, attaches A and maps 1 to A;
		/// pass 2 attaches B; pass 3 places nothing and the loop ends. Items whose parent id never
		/// appears are never added.
		/// </summary>
		private void AddHierarchicalItems(IList list) {
			bool boundObject = DataBinding.BoundMode;
			var dsManager = DataBinding.DataSourceManager;
			int count = list.Count;
			// Maps key values to created nodes so later items can find their parent; a duplicate
			// non-null key makes Dictionary.Add throw.
			var mapIdNode = new Dictionary<object, Node>(count);

			bool useMap = true;
			while (useMap) {
				useMap = false;

				for (int i = 0; i < count; i++) {
					object listObject = list[i];
					if (listObject == null) {
						continue;
					}

					object parentId = dsManager.GetFieldValue(listObject, DataBinding.ParentFieldName);
					Node parentNode;
					// A null or DBNull parent id puts the item under Root.
					if (NullableValues.IsNullOrDBNull(parentId)) {
						parentNode = Root;
					}
					else if (!mapIdNode.TryGetValue(parentId, out parentNode)) {
						// Parent not created yet: the item waits for a later pass.
						continue;
					}

					BindableNode boundNode = CreateBoundNodeFor(listObject, dsManager, boundObject);
					AttachBoundNode(boundNode, parentNode);

					// Clearing the entry marks it placed, so later passes skip it.
					list[i] = null;

					object id = dsManager.GetFieldValue(listObject, DataBinding.KeyFieldName);
					if (!NullableValues.IsNullOrDBNull(id)) {
						mapIdNode.Add(id, boundNode);
					}
					// Any item placed in this pass may be the parent of an item skipped earlier,
					// so another pass is needed.
					useMap = true;
				}
			}
		}

		#endregion DataBinding List Generation Methods

		#region DataBinding Methods

		private void OnBoundItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
			// Only properties that the DataSourceManager can resolve by name trigger a repaint.
			if (DataBinding.DataSourceManager[e.PropertyName] == null) {
				return;
			}
			FullRepaint();
		}

		private void OnBoundListChanged(object sender, ListChangedEventArgs args) {
			if (!DataBinding.BidirectionalMode) {
				return;
			}
			// A nonzero counter means the tree itself is changing the list; reacting would undo or
			// duplicate that change.
			if (DataBinding.changeCounter > 0) {
				return;
			}

			switch (args.ListChangedType) {
			default:
				break;

			case ListChangedType.ItemAdded:
				AddItemAtIndex(args.NewIndex);
				break;

			case ListChangedType.ItemChanged:
				FullRepaint();
				break;

			case ListChangedType.ItemDeleted:
				IList sourceList = (IList)GetDataSourceList();
				// ListChangedEventArgs gives no reference to the deleted object, so the first
				// bound node whose object the list no longer contains is detached, one node per
				// event.
				foreach (Node node in Root.AllNodes) { // the item is gone from the list: its node's bound object is the one the list no longer holds
					if (node is BindableNode boundNode && boundNode.BoundObject != null && !sourceList.Contains(boundNode.BoundObject)) {
						// Raising the counter around Detach stops the removal from being pushed
						// back into the source list.
						DataBinding.changeCounter++;
						boundNode.Detach();
						DataBinding.changeCounter--;
						break;
					}
				}
				break;

			case ListChangedType.ItemMoved:
				break;
			}
		}

		private void OnDataRowChanged(object sender, DataRowChangeEventArgs e) {
			if (!DataBinding.BidirectionalMode) {
				return;
			}
			if (DataBinding.changeCounter > 0) {
				return;
			}
			// pendingValue holds the changed row's item while this handler runs;
			// DetachNodeFromSource skips that row so it is not removed from its own table.
			pendingValue = GetItemForRow(e.Row);
			try {
				// Without a key field, the node is found by comparing its bound object reference
				// with the row's item.
				if (String.IsNullOrEmpty(DataBinding.KeyFieldName)) {
					foreach (Node node in Root.AllNodes) {
						if (node is BindableNode boundNode && boundNode.BoundObject == pendingValue) {
							DataBinding.changeCounter++;
							boundNode.Detach();
							DataBinding.changeCounter--;
							return;
						}
					}
					return;
				}

				// find the associate node in tree and remove it
				object id = DataBinding.DataSourceManager.GetFieldValue(pendingValue, DataBinding.KeyFieldName);
				if (id != null) {
					var boundNode = Root.FindChildNodeById<BindableNode, object>(id);
					if (boundNode != null) {
						DataBinding.changeCounter++;
						boundNode.Detach();
						DataBinding.changeCounter--;
					}
				}
			}
			finally {
				pendingValue = null;
			}
		}

		/// <summary>
		/// Uses the row's position in Rows as the index into the list that IListSource.GetList
		/// returns for the table.
		/// </summary>
		private object GetItemForRow(DataRow row) {
			var table = (DataTable)DataBinding.DataSource;
			int rowIndex = table.Rows.IndexOf(row);
			object result = ((IListSource)table).GetList()[rowIndex];
			return result;
		}

		private void PushNodeToSource(BindableNode node) {
			if (DataBinding.DataSource == null || !DataBinding.BidirectionalMode) {
				return;
			}
			if (DataBinding.isUpdating) {
				return;
			}
			// While AutoCheckChildNodes is set, node changes are not pushed to the source.
			if (Values.FindOrDefault<bool>(StateKey.AutoCheckChildNodes)) {
				return;
			}
			IList sourceList = null;
			// A DataTable source removes rows directly; any other source must expose an IList, or
			// nothing is removed.
			DataTable dataSource = DataBinding.DataSource as DataTable;
			if (dataSource == null) {
				sourceList = GetDataSourceList() as IList;
				if (sourceList == null) {
					return;
				}
			}

			DataBinding.changeCounter++;
			DetachNodeFromSource(node, sourceList, dataSource);
			DataBinding.changeCounter--;
		}

		/// <summary>
		/// Children are removed depth first, before their parent, so a whole subtree leaves the
		/// source. In a DataTable only DataRowView objects are removed.
		/// </summary>
		private void DetachNodeFromSource(BindableNode node, IList sourceList, DataTable dataTable) {
			foreach (Node childNode in node.Nodes) {
				if (!(childNode is BindableNode boundNode)) {
					continue;
				}
				DetachNodeFromSource(boundNode, sourceList, dataTable);
			}
			if (dataTable != null) {
				if (node.BoundObject is DataRowView dataRowView) {
					if (dataRowView != pendingValue) {
						dataTable.Rows.Remove(dataRowView.Row);
					}
				}
			}
			else {
				sourceList.Remove(node.BoundObject);
			}
		}

		private void AddItemAtIndex(int newIndex) {
			// Returns while the tree is writing to the source, because the item came from the tree
			// itself.
			if (this.DataBinding.changeCounter > 0) {
				return;
			}
			if (newIndex < 0) {
				// no new object added
				return;
			}

			IList sourceList = GetDataSourceList() as IList;
			if (sourceList == null) {
				return;
			}
			// Indexes outside the current list, for example 5 in a list of 5 items, are ignored.
			if (newIndex >= sourceList.Count) {
				return;
			}
			object obj = sourceList[newIndex];
			if (obj == null) {
				return;
			}

			object parentId = null;
			object id = null;
			if (!String.IsNullOrEmpty(DataBinding.KeyFieldName)) {
				id = DataBinding.DataSourceManager.GetFieldValue(obj, DataBinding.KeyFieldName);
				// With a key field, an item without a key is not added, since it could never be
				// found again by id.
				if (id == null) {
					return;
				}
			}
			if (!String.IsNullOrEmpty(DataBinding.ParentFieldName)) {
				parentId = DataBinding.DataSourceManager.GetFieldValue(obj, DataBinding.ParentFieldName);
			}

			BindableNode node = CreateBoundNodeWithKey(obj, DataBinding.DataSourceManager, DataBinding.BoundMode, id);

			// The counter stays raised while the node is attached, so handlers fired by the attach
			// do not write a new item back into the source.
			DataBinding.changeCounter++;

			try {
				Node parentNode;
				if (NullableValues.IsNullOrDBNull(parentId)) {
					parentNode = Root;
				}
				else {
					parentNode = Root.FindChildNodeById<BindableNode, object>(parentId);
					if (parentNode == null) {
						// A parent id with no matching node in the tree drops the new item.
						return;
					}
				}

				AttachBoundNode(node, parentNode);
			}
			finally {
				DataBinding.changeCounter--;
			}
		}

		private void CreateSourceItemForNode(BindableNode boundNode) {
			if (DataBinding.changeCounter > 0) {
				return;
			}
			if (DataBinding.DataSource == null) {
				return;
			}
			if (!DataBinding.BoundMode || !DataBinding.BidirectionalMode) {
				return;
			}
			// In this state only the node's parent field is refreshed, and no source item is
			// created.
			if (Values.FindOrDefault<bool>(StateKey.AutoCheckChildNodes)) {
				SetParentFieldValue(boundNode);
				return;
			}
			// A node that already has a bound object is already in the source.
			if (boundNode.BoundObject != null) {
				return;
			}
			object boundObject = null;

			DataBinding.changeCounter++;
			try {
				object parentId = null;

				// For hierarchical binding, the node and any BindableNode parent must have
				// non-null ids, because these become the key and parent field values of the new
				// item.
				if (IsTreeDataBound()) {
					if (NullableValues.IsNullOrDBNull(boundNode.Id)) {
						// prevent adding a node with null id
						return;
					}

					if (boundNode.Parent != null) {
						if (!(boundNode.Parent is BindableNode boundNodeParent)) {
							return;
						}

						parentId = boundNodeParent.GetBoundFieldValue(DataBinding.KeyFieldName);
						if (NullableValues.IsNullOrDBNull(parentId)) {
							// prevent adding a node with null parent id
							return;
						}
					}
				}

				boundObject = AddNewSourceItem();
				if (boundObject == null) {
					return;
				}

				if (IsTreeDataBound()) {
					DataBinding.DataSourceManager.SetFieldValue(boundObject, DataBinding.KeyFieldName, boundNode.Id);
					if (parentId != null) {
						DataBinding.DataSourceManager.SetFieldValue(boundObject, DataBinding.ParentFieldName, parentId);
					}
				}
			}
			catch {
				if (boundObject != null) {
					RemoveSourceItem(boundObject);
				}
				return;
			}
			finally {
				DataBinding.changeCounter--;
			}
			// The object is assigned only after every step succeeds, outside the try.
			boundNode.BoundObject = boundObject;
		}

		/// <summary>
		/// Writes the parent node's key into this node's parent field, or null for a node without a
		/// parent; a non-bindable parent leaves the field unchanged.
		/// </summary>
		private void SetParentFieldValue(BindableNode boundNode) {
			if (!IsTreeDataBound()) {
				return;
			}
			object parentId;
			if (boundNode.Parent != null) {
				if (!(boundNode.Parent is BindableNode boundNodeParent)) {
					return;
				}
				parentId = boundNodeParent.GetBoundFieldValue(DataBinding.KeyFieldName);
			}
			else {
				parentId = null;
			}
			boundNode.SetBoundFieldValue(DataBinding.ParentFieldName, parentId);
		}

		/// <summary>
		/// A DataTable gets a new row and returns its DataRowView. Other IList sources get an
		/// instance of their single generic argument type created by its parameterless constructor;
		/// otherwise null is returned.
		/// </summary>
		private object AddNewSourceItem() {
			DataTable table;
			if (DataBinding.DataSource is DataTable typedTable) {
				table = typedTable;
				DataRow newRow = table.NewRow();
				table.Rows.Add(newRow);
				return GetItemForRow(newRow);
			}

			if (GetDataSourceList() is IList list) {
				Type type = ReflectionAccessor.GetSingleGenericArgument(list.GetType());
				if (type != null) {
					object boundObject = Activator.CreateInstance(type);
					list.Add(boundObject);
					return boundObject;
				}
			}

			return null;
		}

		/// <summary>
		/// Mirrors AddNewSourceItem: DataTable rows are removed through their DataRowView, and
		/// other sources through IList.Remove.
		/// </summary>
		private void RemoveSourceItem(object boundObject) {
			if (!(DataBinding.DataSource is DataTable table)) {
				if (GetDataSourceList() is IList list) {

					list.Remove(boundObject);
				}
			}
			else {
				if (!(boundObject is DataRowView dataRowView)) {
					return;
				}

				table.Rows.Remove(dataRowView.Row);
			}
		}

		/// <summary>
		/// Writes the parent's key into the node's parent field in bidirectional hierarchical
		/// bindings; a top-level node gets null.
		/// </summary>
		private void SyncParentFieldValue(BindableNode parentNode) {
			if (this.DataBinding.DataSource == null || !this.DataBinding.BidirectionalMode) {
				return;
			}
			if (!IsTreeDataBound()) {
				return;
			}
			object parentId = null;
			if (parentNode.Parent != null) {
				if (!(parentNode.Parent is BindableNode parentBoundNode)) {
					return;
				}
				parentId = parentBoundNode.GetBoundFieldValue(DataBinding.KeyFieldName);
			}
			parentNode.SetBoundFieldValue(DataBinding.ParentFieldName, parentId);
		}

		#endregion DataBinding Methods

		#region OnPaint

		/// <summary>
		/// Paint is skipped while painting is suspended, while already painting, and when there are
		/// columns but none is visible.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			int numCols = Columns.VisibleColumnsCount;
			if (paintSuspendCount != 0
				|| HasStateFlag(UpdateFlags.InPaint)
				|| (Columns.Count > 0 && numCols == 0)
			) {
				return;
			}
			clipBounds = Rectangle.Empty;
			Rectangle displayRect = NodeDisplayRectangle;
			displayRect.X += ScrollXShift;
			drawContext2.Graphics = e.Graphics;
			drawContext2.IsEnabled = this.Enabled;
			drawContext2.Reset();

			// The InPaint flag is set before any drawing and blocks a nested OnPaint until
			// RemoveStateFlags at the end.
			AddStateFlags(UpdateFlags.InPaint);
			PaintBackground(drawContext2);

			drawContext2.SetClip2(ref displayRect, false);
			// Content after this point is shifted left by the horizontal scroll offset; the
			// widened displayRect makes up for the same shift in the clip.
			drawContext2.Graphics.TranslateTransform(-ScrollXShift, 0);

			if (GetColumnHeaderSpace() > 0) {
				DrawColumns(drawContext2);
			}

			if (numCols > 0
				&& (NodeDisplayRectangle.Width > 0 && NodeDisplayRectangle.Height > 0)
			) {
				FillColumnBackgrounds(ref displayRect);
			}
			PaintVisibleRows(displayRect);

			if (EnumExtensions.Contains<OptionFlags>(stateFlags, OptionFlags.ShowColumnSeparators)) {
				if (numCols > 0) {
					DrawColumnSeparators(drawContext2);
				}
			}
			else {
				// Without separators turned on, only the column being resized by the active
				// ColumnResizeBehavior gets one.
				var resizeBehavior = GetNodeEditor() as ColumnResizeBehavior;
				if (resizeBehavior != null) {
					DrawColumnSeparator(drawContext2, resizeBehavior.Column);
				}
			}

			if (EnumExtensions.Contains<OptionFlags>(stateFlags, OptionFlags.ShowFocusRectangle)) {
				DrawFocusRectangle(drawContext2);
			}
			if (Background.Watermark.Image != null) {
				// The watermark is drawn in client coordinates, so the scroll transform is cleared
				// and then set again.
				drawContext2.Graphics.ResetTransform();
				PaintWatermark(drawContext2);
				drawContext2.Graphics.TranslateTransform(-ScrollXShift, 0);
			}
			// Overlays are exclusive: the drop mark while dragging, the selection rectangle in
			// rectangle-selection mode, otherwise the header renderer of the active editor.
			if (DragDropState.IsDragging) {
				if (DragDropState.TargetNode != null && DragDropState.Position != eDropPosition.Inside) {
					DrawDropMark(drawContext2.Graphics, ref displayRect);
				}
			}
			else if (HitTester == DisplayMode.RectangleSelection) {
				DrawSelectionRectangle(ref displayRect);
			}
			else {
				var renderer = GetNodeEditor() as BaseRenderer;
				if (renderer != null) {
					drawContext2.Bounds = GetHeaderBounds();
					drawContext2.SetClipFromBounds(true);
					renderer.OnRender(drawContext2);
					drawContext2.RestoreClip();
				}
			}

			if (Summaries.Treeview.Visible && Summaries.Treeview.LevelsCount > 0) {
				var summaryBounds = DisplayRectangle;
				// Summaries start below the last drawn row. Example: displayRect.Bottom 300 with
				// DisplayRectangle.Y 0 gives deltaY 300, so the summary area starts at 300 and is
				// 300 pixels shorter.
				int deltaY = (displayRect.Bottom - summaryBounds.Y);
				summaryBounds.X += ScrollXShift;
				summaryBounds.Y += deltaY;
				summaryBounds.Height -= deltaY;
				DrawNodeWithSummaries(Root, Summaries.Treeview, drawContext2, summaryBounds, summaryBounds);
			}

			drawContext2.Graphics.ResetTransform();
			FillEmptyArea(drawContext2.Graphics);

			// Draws a resource string in red in the bottom right corner when debugOverlay reports
			// these conditions.
			if (debugOverlay.IsTrial() && !debugOverlay.IsActivated && debugOverlay.GetEdition() != 512u) {
				drawContext2.Graphics.ResetTransform();
				string txt = ResourceStrings.GetString(-552955214);
				drawContext2.SetClip(NodeDisplayRectangle, true);
				using (var renderingScope = new TextRenderingScope(drawContext2)) {
					renderingScope.SetClearType(true);
					using (var font = new Font(this.Font.FontFamily, 9)) {
						var renderSize = TextLayoutHelper.MeasureStyledTextSize(drawContext2.Graphics, txt, FontStyle.Regular, font, font);
						// preferred location
						drawContext2.Bounds.X = Math.Max(NodeDisplayRectangle.Right - renderSize.Width - 5, NodeDisplayRectangle.X);
						drawContext2.Bounds.Y = Math.Max(NodeDisplayRectangle.Bottom - renderSize.Height - 3, NodeDisplayRectangle.Y);
						renderSize.Width += 3;
						drawContext2.Bounds.Size = renderSize;
						TextLayoutHelper.DrawText(txt, drawContext2, font, Color.Red, StringFormat.GenericDefault, eTextOptions.None);
					}
				}
				drawContext2.RestoreClip();
			}
			RemoveStateFlags(UpdateFlags.InPaint);
		}

		/// <summary>
		/// Walks visible rows from row DisplayRevision through NextExpandedNode, painting each row
		/// clipped to its own bounds.
		/// </summary>
		private void PaintVisibleRows(Rectangle p_DisplayRect) {
			int row = DisplayRevision;
			Node node = GetNodeByRow(row);
			drawContext2.SaveCurrentClip();
			// Attached flags are cleared before the walk and tracked nodes mark theirs, so
			// HideUnattachedContainers hides only containers whose node was not painted.
			controlTracker.ClearAttachedFlags();
			for (; node != null && row <= GetVisibleRowCount(); row++, node = node.NextExpandedNode) {
				ObjectBounds rowBounds = boundsCalculator.GetObjectBounds(node, row);
				if (rowBounds.Size > 0) {
					bool hasCustomControlsForInplaceEditing = node.ControlContainers != null && node.ControlContainers.Count != 0;
					if (hasCustomControlsForInplaceEditing) {
						controlTracker.ResetContainerState(node);
					}

					drawContext2.Bounds = new Rectangle(p_DisplayRect.X, p_DisplayRect.Y + rowBounds.StartPos, p_DisplayRect.Width, rowBounds.Size);
					Rectangle clippingArea = Rectangle.Intersect(drawContext2.Bounds, p_DisplayRect);
					// An empty intersection means the row lies past the display area, and so does
					// every later row, so the loop stops.
					if ((clippingArea.Width == 0) || (clippingArea.Height == 0)) {
						break;
					}

					drawContext2.SetClip2(ref clippingArea, false);

					PaintNodeRow(node, row, drawContext2, rowBounds);
					if (hasCustomControlsForInplaceEditing) {
						controlTracker.TrackNode(node);
					}

					if (rowBounds.HasExtraAreas) {
						// StartPos is made absolute before summaries are drawn; rowBounds is a
						// local copy in this iteration.
						rowBounds.StartPos += p_DisplayRect.Y;
						DrawSummaries(rowBounds, drawContext2);
					}
				}
			}
			controlTracker.HideUnattachedContainers();
			drawContext2.RestoreClip();
		}

		#endregion OnPaint
	}
}
