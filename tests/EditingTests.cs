/*
 * Drive each editable node control through a one-column test tree: a click, the hot key or a
 * direct BeginEdit opens an editor. The editor comes from an editor repository and is placed in
 * the tree's Controls. Keys are fed to the editor's protected OnKeyDown, and typed characters are
 * sent as messages. The tests then check what Enter writes to the node and what Escape leaves
 * unchanged. They also check the values raised with NodeEditing, NodeEditValidate and NodeEdited,
 * and the cases where no editor opens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	// A node with a field for each editor: Choice (NodeComboBox index), Day (NodeComboBoxEnum), Size (NodeComboBoxString),
	// Amount (NodeNumeric) and When (NodeDateTime).
	public class EditNode : Node
	{
		public EditNode(string text) : base(text)
		{
		}

		public int Choice { get; set; }
		public DayOfWeek Day { get; set; }
		public string Size { get; set; }
		public decimal Amount { get; set; }
		public int? Optional { get; set; }
		public DateTime When { get; set; }
	}

	public class EditingTests
	{
		/// <summary>
		/// An empty subclass: a second text box editor that the test can tell apart from the
		/// theme's by identity alone.
		/// </summary>
		private sealed class OwnTextEditor : TextBoxEditorControl
		{
		}

		/// <summary>
		/// Every tree has a single 200-pixel column holding the given control, made editable.
		/// EditStartDelay 0 lets a click open the editor without a timer, so most tests need no
		/// waiting.
		/// </summary>
		private static TestTree CreateTree(EditableControl control, params Node[] nodes)
		{
			var tree = new TestTree { EditStartDelay = 0 };
			tree.Columns.Add(new TreeColumn("Value", 200));
			control.ColumnId = 0;
			control.Editable = true;
			tree.NodeControls.Add(control);
			foreach (Node node in nodes) tree.Nodes.Add(node);
			tree.Focus();
			Application.DoEvents();
			return tree;
		}

		// The user moves the pointer into the node's cell and clicks there.
		private static void Click(TestTree tree, Node node)
		{
			Rectangle row = tree.GetNodeBounds(node);
			// Twenty pixels into the row at half its height lies inside column 0, where the node's
			// control is drawn.
			var point = new Point(row.X + 20, row.Y + row.Height / 2);
			tree.HoverAt(point);
			tree.ClickAt(point);
		}

		// The user selects the node and the caller starts the edit: the editor control shown in the tree.
		private static T BeginEdit<T>(TestTree tree, Node node) where T : Control
		{
			tree.SelectedNode = node;
			// Index 0 is the one control CreateTree added.
			tree.BeginEdit((EditableControl)tree.NodeControls[0]);
			Assert.NotNull(tree.CurrentEditor);
			// Single also proves that the tree holds exactly one child control of type T while the
			// edit is open.
			T editor = tree.Controls.OfType<T>().Single();
			Assert.True(editor.Visible);
			return editor;
		}

		// A key pressed in the editor control: the protected handler its window message reaches.
		private static void KeyInto(Control editor, Keys key)
		{
			// Reflection calls the protected handler directly, so the key reaches the editor
			// without focus or a running message loop.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { new KeyEventArgs(key) });
		}

		[Fact]
		public void TextBoxOpensOnAClickOfTheSelectedNodeAndEnterWritesTheText()
		{
			var node = new Node("Alpha");
			using (var tree = CreateTree(new NodeTextBox { DataFieldName = "Text" }, node, new Node("Other")))
			{
				var edited = new List<NodeEditedEventArgs>();
				tree.NodeEdited += (sender, e) => edited.Add(e);
				// With a 100 ms delay, the first click only focuses the node, and the editor of
				// the second click opens after the delay.
				tree.EditStartDelay = 100;
				Click(tree, node);
				Assert.Same(node, tree.FocusedNode);
				Assert.Null(tree.CurrentEditor);
				Click(tree, node);
				// Polls up to 100 times at 10 ms, about one second, pumping messages so the
				// delayed start can run.
				for (int i = 0; i < 100 && tree.CurrentEditor == null; i++)
				{
					System.Threading.Thread.Sleep(10);
					Application.DoEvents();
				}
				// The shown editor is the repository's own instance, and ending the edit takes it
				// out of the tree again (Parent null).
				var box = (TextBox)tree.EditorRepository.TextBoxEditor;
				Assert.Same(tree, box.Parent);
				Assert.True(box.Visible);
				Assert.Equal("Alpha", box.Text);

				box.Text = "Beta";
				KeyInto(box, Keys.Enter);

				Assert.Null(tree.CurrentEditor);
				Assert.Null(box.Parent);
				Assert.Equal("Beta", node.Text);
				Assert.Single(edited);
				// NodeEdited is raised once and carries both the old and the new text.
				Assert.Equal("Alpha", edited[0].OldValue);
				Assert.Equal("Beta", edited[0].NewValue);
			}
		}

		[Fact]
		public void EditHotKeyOpensTheEditorAndEscapeKeepsTheValue()
		{
			var node = new Node("Alpha");
			using (var tree = CreateTree(new NodeTextBox { DataFieldName = "Text", EditHotKey = Keys.F2 }, node))
			{
				int edited = 0;
				tree.NodeEdited += (sender, e) => edited++;
				tree.SelectedNode = node;
				// F2 matches EditHotKey, so the key alone opens the editor on the selected node.
				tree.Press(Keys.F2);
				var box = (TextBox)tree.EditorRepository.TextBoxEditor;
				Assert.Same(tree, box.Parent);

				box.Text = "Beta";
				// Escape ends the edit without writing: the node keeps "Alpha" and NodeEdited is
				// not raised.
				KeyInto(box, Keys.Escape);

				Assert.Null(tree.CurrentEditor);
				Assert.Null(box.Parent);
				Assert.Equal("Alpha", node.Text);
				Assert.Equal(0, edited);
			}
		}

		[Fact]
		public void EditStartModeDecidesWhichClickOpensTheEditor()
		{
			var first = new Node("First");
			var second = new Node("Second");
			var textBox = new NodeTextBox { DataFieldName = "Text", EditStartMode = eEditStartMode.Click };
			using (var tree = CreateTree(textBox, first, second))
			{
				// Click: the click that selects the node opens the editor.
				Click(tree, first);
				Assert.Same(textBox, tree.CurrentEditor);
				// Closes the editor so that the next mode starts from no open edit.
				tree.EndEdit(false);

				// ClickOnSelected: the click that selects it doesn't; the next one does.
				textBox.EditStartMode = eEditStartMode.ClickOnSelected;
				Click(tree, second);
				Assert.Null(tree.CurrentEditor);
				Click(tree, second);
				Assert.Same(textBox, tree.CurrentEditor);
				tree.EndEdit(false);

				// Disabled (ShortcutKey): no click does.
				textBox.EditStartMode = eEditStartMode.Disabled;
				Click(tree, second);
				Click(tree, second);
				Assert.Null(tree.CurrentEditor);
			}
		}

		[Fact]
		public void ComboBoxShowsTheItemsAndWritesTheChosenIndex()
		{
			// Choice holds an index into DropDownItems, so 1 shows "Green" selected and choosing
			// index 2 ("Blue") writes 2.
			var node = new EditNode("Paint") { Choice = 1 };
			var comboBox = new NodeComboBox { DataFieldName = "Choice" };
			comboBox.DropDownItems.Add("Red");
			comboBox.DropDownItems.Add("Green");
			comboBox.DropDownItems.Add("Blue");
			using (var tree = CreateTree(comboBox, node))
			{
				var editor = BeginEdit<ComboBox>(tree, node);
				Assert.Same(tree.EditorRepository.ComboBoxEditor, editor);
				Assert.Equal(new object[] { "Red", "Green", "Blue" }, editor.Items.Cast<object>());
				Assert.Equal(1, editor.SelectedIndex);
				// The list is already dropped down when the edit begins.
				Assert.True(editor.DroppedDown);

				editor.SelectedIndex = 2;
				KeyInto(editor, Keys.Enter);

				Assert.Null(tree.CurrentEditor);
				Assert.Equal(2, node.Choice);
			}
		}

		[Fact]
		public void EnumAndStringComboBoxesWriteTheChosenValue()
		{
			var node = new EditNode("Meeting") { Day = DayOfWeek.Monday, Size = "MEDIUM" };
			using (var tree = CreateTree(new NodeComboBoxEnum(typeof(DayOfWeek)) { DataFieldName = "Day" }, node))
			{
				var editor = BeginEdit<ComboBox>(tree, node);
				// DayOfWeek has seven values from Sunday = 0 to Saturday = 6, so here an item's
				// index equals its value and casting Friday (5) picks its item.
				Assert.Equal(7, editor.Items.Count);
				Assert.Equal("Monday", editor.SelectedItem);
				editor.SelectedIndex = (int)DayOfWeek.Friday;
				KeyInto(editor, Keys.Enter);
				Assert.Equal(DayOfWeek.Friday, node.Day);
			}
			// An enum whose values aren't their indexes shows the name of the value.
			Assert.Equal("Write", new NodeComboBoxEnum(typeof(System.IO.FileAccess)) { DataFieldName = "Tag" }.GetValueAsString(new Node { Tag = System.IO.FileAccess.Write }));

			var strings = new NodeComboBoxString { DataFieldName = "Size" };
			strings.DropDownItems.Add("small");
			strings.DropDownItems.Add("medium");
			strings.DropDownItems.Add("large");
			using (var tree = CreateTree(strings, node))
			{
				var editor = BeginEdit<ComboBox>(tree, node);
				// The field holds "MEDIUM" while the item is "medium", and index 1 is still
				// selected, so the match ignores case.
				Assert.Equal(1, editor.SelectedIndex);
				editor.SelectedIndex = 2;
				KeyInto(editor, Keys.Enter);
				Assert.Equal("large", node.Size);
			}
		}

		[Fact]
		public void NumericEditorStepsByTheIncrementAndKeepsTheValueInRange()
		{
			var node = new EditNode("Stock") { Amount = 5m };
			var numeric = new NodeNumeric { DataFieldName = "Amount", Minimum = 0m, Maximum = 10m, Increment = 2.5m };
			using (var tree = CreateTree(numeric, node))
			{
				var editor = BeginEdit<NumericUpDown>(tree, node);
				Assert.Equal(5m, editor.Value);
				Assert.Equal(0m, editor.Minimum);
				Assert.Equal(10m, editor.Maximum);
				editor.UpButton();
				// One step up from 5 by the increment of 2.5 gives 7.5.
				Assert.Equal(7.5m, editor.Value);
				KeyInto(editor, Keys.Enter);
				Assert.Equal(7.5m, node.Amount);

				// A typed value above the maximum is brought back to it by the numeric editor.
				editor = BeginEdit<NumericUpDown>(tree, node);
				// 50 is above Maximum 10, so 10 is written.
				editor.Text = "50";
				KeyInto(editor, Keys.Enter);
				Assert.Equal(10m, node.Amount);
			}
			// A nullable field takes the value in its own type.
			new NodeNumeric { DataFieldName = "Optional" }.SetValue(node, 3m);
			Assert.Equal(3, node.Optional);
		}

		[Fact]
		public void DateTimeEditorWritesTheChosenDate()
		{
			var node = new EditNode("Launch") { When = new DateTime(2020, 5, 1) };
			var dateTime = new NodeDateTime { DataFieldName = "When" };
			using (var tree = CreateTree(dateTime, node))
			{
				var editor = BeginEdit<DateTimePicker>(tree, node);
				Assert.Equal(new DateTime(2020, 5, 1), editor.Value);
				editor.Value = new DateTime(2021, 2, 3);
				KeyInto(editor, Keys.Enter);
				Assert.Null(tree.CurrentEditor);
				Assert.Equal(new DateTime(2021, 2, 3), node.When);
				// The editor shows the date in the same text that the node control's
				// GetValueAsString produces.
				Assert.Equal(dateTime.GetValueAsString(node), editor.Text);

				// A day clicked in the calendar the editor's arrow drops down is written at once.
				editor = BeginEdit<DateTimePicker>(tree, node);
				// Eight pixels from the right edge at half height is the drop-down arrow; the
				// click leaves the edit open.
				Input.Click(editor, new Point(editor.Width - 8, editor.Height / 2));
				Assert.NotNull(tree.CurrentEditor);
				// The calendar is held in a private field of DateTimePicker, read by reflection.
				var calendar = (MonthCalendar)typeof(DateTimePicker).GetField("month_calendar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
				// Scans the calendar pixel by pixel, row by row, for the first point that hits the
				// day 10 February 2021, which is in the month shown after the 3 February value.
				Input.Click(calendar, Enumerable.Range(0, calendar.Width * calendar.Height).Select(i => new Point(i % calendar.Width, i / calendar.Width))
					.First(p => calendar.HitTest(p).HitArea == MonthCalendar.HitArea.Date && calendar.HitTest(p).Time.Date == new DateTime(2021, 2, 10)));
				Assert.Equal(new DateTime(2021, 2, 10), node.When);
				// The clicked date is already written, so Escape only closes the editor.
				KeyInto(editor, Keys.Escape);
			}
		}

		[Fact]
		public void NodeEditingCanCancelTheEdit()
		{
			var node = new Node("Alpha");
			using (var tree = CreateTree(new NodeTextBox { DataFieldName = "Text" }, node))
			{
				Node asked = null;
				// The handler records the node it was asked about and cancels the edit, so
				// BeginEdit shows no editor and never parents the text box.
				tree.NodeEditing += (sender, e) => { asked = e.Node; e.Cancel = true; };
				tree.SelectedNode = node;
				tree.BeginEdit((EditableControl)tree.NodeControls[0]);
				Assert.Same(node, asked);
				Assert.Null(tree.CurrentEditor);
				Assert.Null(((Control)tree.EditorRepository.TextBoxEditor).Parent);
			}
		}

		[Fact]
		public void NodeEditValidateCanRefuseAnEmptyText()
		{
			var node = new Node("Alpha");
			using (var tree = CreateTree(new NodeTextBox { DataFieldName = "Text" }, node))
			{
				int edited = 0;
				tree.NodeEdited += (sender, e) => edited++;
				// Refuses any edit whose new text is null or empty.
				tree.NodeEditValidate += (sender, e) => e.Cancel = string.IsNullOrEmpty((string)e.NewValue);
				var box = BeginEdit<TextBox>(tree, node);
				box.Text = "";
				KeyInto(box, Keys.Enter);
				// The refused value is not written and NodeEdited is not raised.
				Assert.Equal("Alpha", node.Text);
				Assert.Equal(0, edited);

				box = BeginEdit<TextBox>(tree, node);
				box.Text = "Gamma";
				KeyInto(box, Keys.Enter);
				Assert.Equal("Gamma", node.Text);
				Assert.Equal(1, edited);

				// Key by key the text each key makes is asked about: the backspace that would empty it is dropped.
				box = BeginEdit<TextBox>(tree, node);
				// Sent as character messages, so each character goes through the text box's own
				// input handling, not through OnKeyDown.
				foreach (char key in "\bZed") Input.Send(box, Input.WM_CHAR, key, Point.Empty);
				KeyInto(box, Keys.Enter);
				Assert.Equal("Zed", node.Text);
			}
		}

		[Fact]
		public void EditorComesFromTheThemeRepositoryUnlessTheTreeHoldsItsOwn()
		{
			var node = new Node("Alpha");
			using (var tree = CreateTree(new NodeTextBox { DataFieldName = "Text" }, node))
			{
				var shown = BeginEdit<TextBox>(tree, node);
				// With nothing assigned on the tree, the shown text box is the one from the active
				// theme manager's repository.
				Assert.Same(ThemeManager.ActiveManager.EditorRepository.TextBoxEditor, shown);
				tree.EndEdit(false);

				var own = new OwnTextEditor();
				// An editor assigned through the tree's repository is shown in place of the
				// theme's editor.
				tree.EditorRepository.TextBoxEditor = own;
				shown = BeginEdit<TextBox>(tree, node);
				Assert.Same(own, shown);
				Assert.Same(tree, own.Parent);
				Assert.True(own.Visible);
				own.Text = "Own";
				KeyInto(own, Keys.Enter);
				Assert.Equal("Own", node.Text);
			}
		}

		[Fact]
		public void ReadOnlyControlsAndDisabledNodesOpenNoEditor()
		{
			var node = new Node("Alpha");
			var textBox = new NodeTextBox { DataFieldName = "Text", EditStartMode = eEditStartMode.Click, EditHotKey = Keys.F2 };
			using (var tree = CreateTree(textBox, node))
			{
				// Each way to start an edit (a BeginEdit call, the hot key and a click) is tried,
				// first with the control read-only and then with the node disabled.
				textBox.Editable = false;
				tree.SelectedNode = node;
				tree.BeginEdit(textBox);
				tree.Press(Keys.F2);
				Click(tree, node);
				Assert.Null(tree.CurrentEditor);

				textBox.Editable = true;
				node.Enabled = false;
				tree.BeginEdit(textBox);
				tree.Press(Keys.F2);
				Click(tree, node);
				Assert.Null(tree.CurrentEditor);
			}
		}
	}
}
