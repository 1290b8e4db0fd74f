/*
 * Tests that fill a test tree through its data-binding object or through value events, then check
 * the node hierarchy, node-control values, columns and drawn pixels. Most tests set the key and
 * parent field names, then assign DataSource, and assert on the nodes right after that assignment.
 * CreateTable supplies the shared four-row table. Edit runs one edit through the tree's editor so
 * the same steps serve the converter, read-only and virtual-mode tests.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	// The control filled from a data source through DataBinding, and the node values supplied by events.
	public class BindingTests
	{
		/// <summary>
		/// Rows 1 and 4 have a DBNull parent and become the two roots, row 2 sits under 1 and row 3
		/// under 2, so binding on Id/ParentId gives a three-level chain under the first root.
		/// </summary>
		private static DataTable CreateTable()
		{
			var table = new DataTable("Items");
			table.Columns.Add("Id", typeof(int));
			table.Columns.Add("ParentId", typeof(int));
			table.Columns.Add("Name", typeof(string));
			table.Rows.Add(1, DBNull.Value, "Root");
			table.Rows.Add(2, 1, "Child");
			table.Rows.Add(3, 2, "Grandchild");
			table.Rows.Add(4, DBNull.Value, "Second");
			return table;
		}

		[Fact]
		public void DataTableBecomesTreeUnderParents()
		{
			using (var tree = new TestTree())
			{
				var table = CreateTable();
				// The header asserted later reads "Item name", so the generated column takes the
				// caption rather than the column name.
				table.Columns["Name"].Caption = "Item name";
				// Only ParentId is cancelled, so columns are generated for Id and Name alone.
				tree.ColumnPopulating += (t, e) => e.Cancel = e.FieldName == "ParentId";
				tree.DataBinding.KeyFieldName = "Id";
				tree.DataBinding.ParentFieldName = "ParentId";
				tree.DataBinding.DataSource = table;

				Assert.Equal(2, tree.Nodes.Count);
				var root = Assert.IsType<BindableNode>(tree.Nodes[0]);
				Assert.Equal(1, root.Id);
				var child = Assert.IsType<BindableNode>(root.Nodes[0]);
				Assert.Equal(2, child.Id);
				Assert.Equal(3, ((BindableNode)child.Nodes[0]).Id);
				// Single() requires the binding to have produced exactly one text box, the one
				// bound to Name.
				var text = tree.NodeControls.OfType<NodeTextBox>().Single();
				Assert.Equal("Name", text.DataFieldName);
				Assert.Equal("Grandchild", text.GetValue(child.Nodes[0]));
				Assert.Equal(new[] { "Id", "Item name" }, tree.Columns.Cast<Columns.TreeColumn>().Select(c => c.Text));
				using (var bitmap = tree.Snapshot())
				{
					// The second root's row bounds are narrowed to the second column: X becomes
					// the first column's width, where the second column starts, and more than ten
					// dark pixels there means "Second" was drawn.
					var cell = tree.GetNodeBounds(tree.Nodes[1]);
					cell.X = tree.Columns[0].Width; cell.Width = tree.Columns[1].Width;
					Assert.True(Pixels.CountDark(bitmap, cell) > 10, "no text in " + cell);
				}
			}
		}

		[Fact]
		public void EnumFieldGetsAComboBoxOfItsNames()
		{
			using (var tree = new TestTree())
			{
				var table = CreateTable();
				table.Columns.Add("Day", typeof(DayOfWeek));
				tree.DataBinding.KeyFieldName = "Id";
				tree.DataBinding.ParentFieldName = "ParentId";
				tree.DataBinding.DataSource = table;

				// Enum.GetNames order is expected to match the drop-down items one for one after
				// ToString.
				var combo = tree.NodeControls.OfType<NodeComboBoxEnum>().Single();
				Assert.Equal("Day", combo.DataFieldName);
				Assert.Equal(Enum.GetNames(typeof(DayOfWeek)), combo.DropDownItems.Cast<object>().Select(i => i.ToString()));
			}
		}

		/// <summary>
		/// Only the Name setter raises PropertyChanged, so a rename is the only change to an
		/// existing item that the tree can hear about; Id and ParentId changes raise nothing.
		/// </summary>
		public class Item : INotifyPropertyChanged
		{
			private string name;
			public int Id { get; set; }
			public int? ParentId { get; set; }
			public string Name
			{
				get { return name; }
				set { name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name")); }
			}
			public event PropertyChangedEventHandler PropertyChanged;
		}

		[Fact]
		public void BindingListBindsAndFollowsChangesOfTheSource()
		{
			using (var tree = new TestTree())
			{
				var list = new BindingList<Item> { new Item { Id = 1, Name = "Root" }, new Item { Id = 2, ParentId = 1, Name = "Child" } };
				tree.DataBinding.KeyFieldName = "Id";
				tree.DataBinding.ParentFieldName = "ParentId";
				tree.DataBinding.BidirectionalMode = true;
				tree.DataBinding.DataSource = list;
				var root = (BindableNode)tree.Nodes[0];
				// Assert.Same checks that the node holds the list item itself.
				Assert.Same(list[1], ((BindableNode)root.Nodes[0]).BoundObject);
				var text = tree.NodeControls.OfType<NodeTextBox>().Single();

				// The new item has ParentId 1, so root's child count goes from 1 to 2 and it
				// becomes the second child.
				list.Add(new Item { Id = 3, ParentId = 1, Name = "Added" });
				Assert.Equal(2, root.Nodes.Count);
				Assert.Equal("Added", text.GetValue(root.Nodes[1]));

				// This raises only PropertyChanged for Name, and the tree is expected to show the
				// new text afterwards.
				list[0].Name = "Renamed";
				Assert.Equal("Renamed", text.GetValue(root));

				// Removing "Child" leaves "Added" as root's only child.
				list.Remove(list[1]);
				Assert.Equal(new[] { "Added" }, root.Nodes.Select(n => text.GetValue(n)));
			}
		}

		[Fact]
		public void DataTableRowsAddedAndDeletedUpdateTheTree()
		{
			using (var tree = new TestTree())
			{
				var table = CreateTable();
				tree.DataBinding.KeyFieldName = "Id";
				tree.DataBinding.ParentFieldName = "ParentId";
				tree.DataBinding.BidirectionalMode = true;
				tree.DataBinding.DataSource = table;
				Node second = tree.Nodes[1];
				// With AllowDBNull false the table rejects null, and that rejection is expected to
				// surface as an exception from SetValue.
				table.Columns["Name"].AllowDBNull = false;
				Assert.ThrowsAny<Exception>(() => tree.NodeControls.OfType<NodeTextBox>().Single().SetValue(second, null)); // the table refuses it

				// Row 5 names parent 4, so it becomes the first child of the node for "Second",
				// which had none.
				table.Rows.Add(5, 4, "Added");
				Assert.Equal(5, ((BindableNode)second.Nodes[0]).Id);

				// Child (with Grandchild beneath it) is moved under Second, so its row's ParentId
				// must change from 1 to Second's id 4.
				second.Nodes.Add(tree.Nodes[0].Nodes[0]); // a node moved to another parent: its row stays, under the new parent's id
				Assert.Equal(4, table.Select("Id = 2").Single()["ParentId"]);

				// Deleting Root's row leaves one root; Assert.Same checks that the remaining root
				// is the same Node object as before.
				table.Rows[0].Delete();
				Assert.Equal(1, tree.Nodes.Count);
				Assert.Same(second, tree.Nodes[0]);
			}
		}

		[Fact]
		public void NodePopulatingSeesTheRowAndCanSkipIt()
		{
			using (var tree = new TestTree())
			{
				tree.DataBinding.KeyFieldName = "Id";
				tree.DataBinding.ParentFieldName = "ParentId";
				tree.DataBinding.Validate = true;
				Node parentOfChild = null;
				// The handler reads Name from the row before the node is placed, records the
				// parent offered for "Child" and cancels "Second".
				tree.NodePopulating += (t, e) =>
				{
					object name = ((BindableNode)e.Node).GetBoundFieldValue("Name");
					if ((string)name == "Child") parentOfChild = e.ParentNode;
					e.Cancel = (string)name == "Second";
				};
				tree.DataBinding.DataSource = CreateTable();
				// One root remains because "Second" was cancelled; parentOfChild being that root
				// shows Child was offered with the Root node as its parent.
				Assert.Equal(1, tree.Nodes.Count);
				Assert.Same(tree.Nodes[0], parentOfChild);
			}
		}

		/// <summary>
		/// Only the Name member is marked handled. To the tree the value is wrapped, "Second"
		/// becoming "[Second]"; back to the source every leading and trailing bracket is trimmed,
		/// "[Edited]" becoming "Edited". The back conversion casts value to string for every
		/// member, whatever handled ends up as.
		/// </summary>
		private sealed class BracketConverter : IBoundValueConverter
		{
			public object ConvertToTreeviewType(object value, MemberMetadata metadata, out bool handled)
			{
				handled = metadata.MemberName == "Name";
				return "[" + value + "]";
			}

			public object ConvertToDataSourceType(object value, MemberMetadata metadata, out bool handled)
			{
				handled = metadata.MemberName == "Name";
				return ((string)value).Trim('[', ']');
			}
		}

		/// <summary>
		/// The text is typed only when the control became the current editor, so for a refused edit
		/// only BeginEdit and EndEdit run. EndEdit(true) is the step after which the tests expect
		/// the value written.
		/// </summary>
		private static void Edit(TestTree tree, Node node, EditableControl control, string text)
		{
			tree.Focus();
			tree.SelectedNode = node;
			tree.BeginEdit(control);
			if (tree.CurrentEditor == control)
				tree.EditorRepository.TextBoxEditor.Text = text;
			tree.EndEdit(true);
		}

		[Fact]
		public void EditedValueIsWrittenBackThroughTheConverter()
		{
			using (var tree = new TestTree())
			{
				var table = CreateTable();
				tree.DataBinding.KeyFieldName = "Id";
				tree.DataBinding.ParentFieldName = "ParentId";
				tree.DataBinding.ValueConverter = new BracketConverter();
				tree.DataBinding.DataSource = table;
				var text = tree.NodeControls.OfType<NodeTextBox>().Single();
				Node second = tree.Nodes[1];
				Assert.Equal("[Second]", text.GetValue(second));

				Edit(tree, second, text, "[Edited]");
				// Rows[3] is the row with Id 4 that the node "Second" shows.
				Assert.Equal("Edited", table.Rows[3]["Name"]);
				Assert.Equal("[Edited]", text.GetValue(second));
			}
		}

		[Fact]
		public void ReadOnlyBindingRefusesEdits()
		{
			using (var tree = new TestTree())
			{
				var table = CreateTable();
				// Here no key or parent field is set, and ReadOnly is set only after the tree is
				// filled.
				tree.DataBinding.DataSource = table;
				var text = tree.NodeControls.OfType<NodeTextBox>().Single();
				tree.DataBinding.ReadOnly = true;

				Edit(tree, tree.Nodes[0], text, "Edited");
				// The edit never starts, so no editor is current and row 0 still holds "Root".
				Assert.Null(tree.CurrentEditor);
				Assert.Equal("Root", table.Rows[0]["Name"]);
			}
		}

		[Fact]
		public void VirtualModeTakesValuesFromEventsAndFormatsThem()
		{
			using (var tree = new TestTree())
			{
				// The dictionary is the store that the value events read and write.
				var values = new System.Collections.Generic.Dictionary<Node, object>();
				var text = new NodeTextBox { VirtualMode = true, Editable = true };
				tree.NodeControls.Add(text);
				var node = new Node();
				tree.Nodes.Add(node);
				values[node] = 7;
				// TryGetValue writes e.Value through out, so a node with no entry gets null.
				tree.NodeControlValueGet += (t, e) => values.TryGetValue(e.Node, out e.Value);
				tree.NodeControlValueSet += (t, e) => values[e.Node] = e.Value;
				tree.NodeControlFormatValue += (t, e) => e.FormattedValue = "#" + e.Value;

				// GetValue returns the raw int from the event; only GetValueAsString passes
				// through NodeControlFormatValue, giving "#7".
				Assert.Equal(7, text.GetValue(node));
				Assert.Equal("#7", text.GetValueAsString(node));
				Edit(tree, node, text, "8");
				// The value set back is the editor's text, so the store now holds the string "8",
				// not an int.
				Assert.Equal("8", values[node]);
			}
		}

		[Fact]
		public void LoadOnDemandNodeGetsChildrenWhenFirstExpanded()
		{
			using (var tree = new TestTree())
			{
				tree.NodeControls.Add(new NodeTextBox { DataFieldName = "Text" });
				var node = new Node("Lazy") { LoadOnDemand = true };
				tree.Nodes.Add(node);
				int loads = 0;
				tree.NodeExpanding += (t, e) =>
				{
					// The Count check keeps a later expansion from loading again; the handler adds
					// a child only when the flagged node is opening and still empty.
					if (e.NewExpandedState && e.Node.LoadOnDemand && e.Node.Nodes.Count == 0)
					{
						loads++;
						e.Node.Nodes.Add(new Node("Loaded"));
					}
				};

				tree.Focus();
				tree.SelectedNode = node;
				// Right arrow on the selected collapsed node expands it, running the handler once.
				tree.Press(System.Windows.Forms.Keys.Right);
				Assert.Equal(1, loads);
				// The loaded child is visible directly below the node, so it takes row 1.
				Assert.Equal(1, node.Nodes[0].Row);
				node.Expanded = false;
				// Collapsing and expanding again finds a child already present, so loads stays at
				// 1.
				node.Expanded = true;
				Assert.Equal(1, loads);
			}
		}
	}
}
