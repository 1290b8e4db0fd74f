/*
 * Exercises the controls that sit around the tree: the tree combo box and its drop-down tree, the
 * about form, the colour palette with its named-colour picker, and the gradient angle editor. Each
 * test puts a control on a form, drives it with clicks and key messages or direct calls, and
 * asserts on the state that results. Open drop-downs are found through the popup host's list of
 * open popups, and named child controls through a recursive search by name. Modal forms are
 * handled by timers started before the blocking call; a timer either polls for the form or waits
 * for posted input to pass through the dialog's own message loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Controls.TreeComboBox;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
	public class SatelliteTests
	{
		/// <summary>
		/// A click 8 pixels in from the combo's right edge opens the drop-down. A click 20 pixels
		/// into the child's row must then select that node, copy its text into the box and close
		/// the drop-down.
		/// </summary>
		[Fact]
		public void TreeComboBoxDropsDownItsTreeAndTakesTheClickedNode()
		{
			using (var form = new Form { ClientSize = new Size(300, 200) })
			using (var tree = new DropTree())
			{
				var parent = new Node("Parent");
				parent.Nodes.Add(new Node("Child"));
				tree.Nodes.Add(parent);
				tree.Nodes.Add(new Node("Second"));
				// Expanding gives the child a row of its own, which GetNodeBounds needs before the
				// row can be clicked.
				parent.Expanded = true;
				var combo = new ComboHarness { Location = new Point(10, 10), Width = 200, Treeview = tree };
				form.Controls.Add(combo);
				form.Show();

				Input.Click(combo, new Point(combo.Width - 8, combo.Height / 2)); // on the drop-down button
				// Pumps the pending messages so the drop-down opened by the click has been handled
				// before it is checked.
				Application.DoEvents();
				Assert.True(combo.IsDroppedDown);
				Rectangle row = tree.GetNodeBounds(parent.Nodes[0]);
				var point = new Point(row.X + 20, row.Y + row.Height / 2);
				Cursor.Position = tree.PointToScreen(point); // the tree reads the mouse position from the system
				Input.Click(tree, point);
				Assert.Same(parent.Nodes[0], combo.SelectedNode);
				Assert.Equal("Child", combo.Text);
				Assert.False(combo.IsDroppedDown);
			}
		}

		/// <summary>
		/// With only Parent expanded, Down walks Parent, Child, Second, Third and then stays on
		/// Third, because Second's collapsed child has no row. Up then goes back to Second.
		/// </summary>
		[Fact]
		public void TreeComboBoxUpAndDownMoveThroughTheExpandedNodes()
		{
			using (var form = new Form { ClientSize = new Size(300, 200) })
			using (var tree = new DropTree())
			{
				var parent = new Node("Parent");
				parent.Nodes.Add(new Node("Child"));
				var second = new Node("Second");
				second.Nodes.Add(new Node("Collapsed"));
				tree.Nodes.Add(parent);
				tree.Nodes.Add(second);
				tree.Nodes.Add(new Node("Third"));
				parent.Expanded = true;
				var combo = new ComboHarness { Width = 200, Treeview = tree };
				form.Controls.Add(combo);
				form.Show();

				var seen = new List<string>();
				// The box starts with no node, so the first Down lands on the first row, Parent.
				for (int i = 0; i < 5; i++)
				{
					Input.Send(combo, Input.WM_KEYDOWN, (int)Keys.Down, Point.Empty);
					seen.Add(combo.Text);
				}
				Input.Send(combo, Input.WM_KEYDOWN, (int)Keys.Up, Point.Empty);
				seen.Add(combo.Text);
				Assert.Equal(new[] { "Parent", "Child", "Second", "Third", "Third", "Second" }, seen);
				Assert.Same(second, combo.SelectedNode);
				// Alt+Down only opens the list; the selected node must not move.
				combo.KeyDownAt(Keys.Alt | Keys.Down); // drops down only
				Assert.Same(second, combo.SelectedNode);
				combo.CloseDropDown();

				// Up in the drop-down, then Escape: the box keeps its node and the next Down walks on from it.
				combo.DropDownByMessage();
				// Up and Escape go to the tree itself; Escape must leave the box's node as it was.
				Input.Send(tree, Input.WM_KEYDOWN, (int)Keys.Up, Point.Empty);
				Input.Send(tree, Input.WM_KEYDOWN, (int)Keys.Escape, Point.Empty);
				Assert.Same(second, combo.SelectedNode);
				Input.Send(combo, Input.WM_KEYDOWN, (int)Keys.Down, Point.Empty);
				Assert.Equal("Third", combo.Text);
			}
		}

		[Fact]
		public void TreeComboBoxDropDownClosesOnEscapeAndOnAClickOutside()
		{
			using (var form = new Form { ClientSize = new Size(300, 200) })
			using (var tree = new DropTree())
			{
				tree.Nodes.Add(new Node("One"));
				var combo = new ComboHarness { Width = 200, Treeview = tree };
				form.Controls.Add(combo);
				// droppedAfterClick starts true, so the last assert fails if the check never runs.
				bool closedByEscape = false, droppedAgain = false, droppedAfterClick = true;
				RunModal(form, () =>
				{
					combo.DropDownByMessage();
					Input.Send(tree, Input.WM_KEYDOWN, (int)Keys.Escape, Point.Empty);
					// Escape closes the drop-down without choosing a node, so the box still has
					// none.
					closedByEscape = !combo.IsDroppedDown && combo.SelectedNode == null;
					combo.DropDownByMessage();
					droppedAgain = combo.IsDroppedDown;
					// The click is posted rather than sent so that it passes through the dialog's
					// message loop. The point (280, 180) lies outside the 200-pixel-wide combo.
					Input.Post(form, Input.WM_LBUTTONDOWN, 1, new Point(280, 180));
				}, () => droppedAfterClick = combo.IsDroppedDown);
				Assert.True(closedByEscape, "closed by Esc");
				Assert.True(droppedAgain);
				Assert.False(droppedAfterClick, "closed by a click outside");
			}
		}

		[Fact]
		public void FormAboutShowsTheRunningControlsTrialAndClosesOnEscapeAndOnContinue()
		{
			using (var tree = new TestTree())
			{
				// The object GetPainter returns is the one passed to ShowAbout, and the test also
				// asks it for its trial and activation state.
				AboutInfo licence = tree.GetPainter();
				string product = null, state = null;
				bool buyAndContinue = false, link = false, closedByEscape = false, closedByContinue = false;
				// Each handler is armed before the ShowAbout it belongs to, so its timer finds the
				// form through Application.OpenForms while that form is shown.
				WhenShown<FormAbout>(about =>
				{
					product = Find(about, "lblProduct").Text;
					state = Find(about, "lblTrial").Text;
					buyAndContinue = Find(about, "mBuy").Visible && Find(about, "mContinue").Visible;
					var website = (LinkLabel)Find(about, "lblWebsiteText");
					// The website label must carry exactly one link covering at least one
					// character.
					link = website.Visible && website.Links.Count == 1 && website.Links[0].Length > 0;
					Input.Send(Find(about, "mContinue"), Input.WM_KEYDOWN, (int)Keys.Escape, Point.Empty);
					closedByEscape = !about.Visible;
				});
				FormAbout.ShowAbout(licence, null);
				WhenShown<FormAbout>(about =>
				{
					Control button = Find(about, "mContinue");
					Input.Click(button, new Point(button.Width / 2, button.Height / 2));
					closedByContinue = !about.Visible;
				});
				FormAbout.ShowAbout(licence, null);

				// The captured results are checked only after both shows, once no form is open any
				// more.
				Assert.True(licence.IsTrial() && !licence.IsActivated);
				Assert.StartsWith("QuataVik.FlexibleTreeView ", product);
				Assert.Equal(Properties.Resources.AboutTrial, state);
				Assert.True(buyAndContinue, "Buy and Continue shown");
				Assert.True(link, "website link shown");
				Assert.True(closedByEscape, "closed by Esc");
				Assert.True(closedByContinue, "closed by Continue");
			}
		}

		[Fact]
		public void ColorPaletteShowsItsColoursAndAClickedColourIsChosenAndRemembered()
		{
			using (var form = new Form { ClientSize = new Size(300, 400) })
			{
				var palette = new ColorPaletteControl();
				var chosen = new List<Color>();
				palette.AddColorChangedHandler((sender, color) => chosen.Add(color));
				form.Controls.Add(palette);
				form.Show();

				// The current-colour panel shows 60 swatches and the standard panel 10; hidden
				// swatches are not counted.
				Assert.Equal(60, VisibleSwatches(palette, "_panelCurrentColors").Count);
				var standard = VisibleSwatches(palette, "_panelBaseColors");
				Assert.Equal(10, standard.Count);
				// The colour is read before the click so the ColorChanged event can be compared
				// with it.
				Color picked = standard[3].GetColor();
				Input.Click(standard[3], new Point(5, 5));
				Assert.Equal(new[] { picked }, chosen);

				// A second, new palette lists the picked colour among its recent colours, so the
				// recent colours outlive the control that recorded them.
				var next = new ColorPaletteControl();
				form.Controls.Add(next);
				next.CreateControl();
				Assert.Contains(picked, VisibleSwatches(next, "_panelRecentColors").ConvertAll(swatch => swatch.GetColor()));
			}
		}

		[Fact]
		public void ColorPaletteAlphaBarChangesTheAlphaOfThePreviewedColour()
		{
			using (var form = new Form { ClientSize = new Size(300, 400) })
			{
				var palette = new ColorPaletteControl();
				var previewed = new List<Color>();
				palette.AddColorSelectedHandler((sender, color, active) => { if (active) previewed.Add(color); });
				form.Controls.Add(palette);
				form.Show();
				palette.SetSelectedColor(Color.Red);

				// One Down step on the alpha bar takes Red's alpha from 255 to 254.
				Input.Send(Find(palette, "_trackBarAlpha"), Input.WM_KEYDOWN, (int)Keys.Down, Point.Empty);
				Color expected = Color.FromArgb(254, Color.Red);
				Assert.Equal(expected.ToArgb(), palette.GetSelectedColor().ToArgb());
				// The last preview raised with active set must carry the same colour as the
				// palette's selection.
				Assert.Equal(expected.ToArgb(), previewed[previewed.Count - 1].ToArgb());
			}
		}

		[Fact]
		public void ColorPaletteMoreColoursDropsDownTheNamedColoursAndChoosesOne()
		{
			using (var form = new Form { ClientSize = new Size(300, 400) })
			{
				var palette = new ColorPaletteControl();
				var chosen = new List<Color>();
				palette.AddColorChangedHandler((sender, color) => chosen.Add(color));
				form.Controls.Add(palette);
				form.Show();

				Control more = Find(palette, "_flatButtonCustom");
				Input.Click(more, new Point(10, 5));
				// The drop-down is the control in the popup opened last; if no popup is open it is
				// null and the assert fails.
				var picker = DroppedDown() as ColorPickerPanel;
				Assert.True(picker != null && picker.Visible, "the named colours dropped down");
				var list = (ListBox)picker.Controls[0];
				Rectangle item = list.GetItemRectangle(2);
				// The click lands 30 pixels into the third item at its middle height.
				Input.Click(list, new Point(item.X + 30, item.Y + item.Height / 2));
				Assert.Equal(new[] { picker.GetSelectedColor() }, chosen);
				Assert.False(chosen[0].IsEmpty);
				Assert.False(picker.Visible, "the drop-down closed");
				// Once a colour is chosen no popup is open any more.
				Assert.Null(DroppedDown());
			}
		}

		[Fact]
		public void GradientAngleEditorEditsTheTopAndBottomColoursAndTheAngleAndPreviewsThem()
		{
			using (var form = new Form { ClientSize = new Size(300, 300) })
			{
				var editor = new GradientAngleEditor();
				var gradient = new ColorGradient(Color.White);
				int changes = 0;
				editor.AddGradientChanged(sender => changes++);
				form.Controls.Add(editor);
				form.Show();
				editor.SetGradient(gradient);

				var swatches = new List<ColorSwatch>();
				foreach (Control control in editor.Controls)
					if (control is ColorSwatch)
						swatches.Add((ColorSwatch)control);
				// The swatches are sorted from top to bottom, so the first click edits the
				// gradient's Top colour and the second its Bottom colour, as the asserts below
				// expect.
				swatches.Sort((a, b) => a.Top.CompareTo(b.Top));
				Color[] picked = new Color[2];
				for (int i = 0; i < 2; i++)
				{
					Input.Click(swatches[i], new Point(5, 5));
					var palette = DroppedDown() as ColorPaletteControl;
					Assert.True(palette != null && palette.Visible, "the palette dropped down");
					List<ColorSwatch> standards = VisibleSwatches(palette, "_panelBaseColors");
					Point lastLeft = palette.PointToClient(standards[standards.Count - 1].PointToScreen(Point.Empty));
					// The last standard swatch must start left of the settings panel, that is, lie
					// under it in the palette's layout.
					Assert.True(lastLeft.X < Find(palette, "_panelSettings").Left, "a standard colour lies under the settings");
					// Standard swatch 1 is picked for the top colour and swatch 7 for the bottom
					// colour.
					ColorSwatch standard = standards[i == 0 ? 1 : 7];
					picked[i] = standard.GetColor();
					Cursor.Position = standard.PointToScreen(new Point(5, 5)); // hovered, then chosen
					Application.DoEvents();
					Input.Click(standard, new Point(5, 5));
					Cursor.Position = form.PointToScreen(new Point(290, 290)); // and the pointer moves on
					Application.DoEvents();
					Assert.False(palette.Visible, "the palette closed");
				}
				AngleDial dial = null;
				// The loop keeps the last match of the search, or null if that match is no
				// AngleDial.
				foreach (Control control in editor.Controls.Find("angle90", true))
					dial = control as AngleDial;
				// A click 2 pixels in from the dial's right edge at half height sets an angle
				// close to 0, within ±2 degrees.
				Input.Click(dial, new Point(dial.Width - 2, dial.Height / 2));

				Assert.Equal(picked[0], gradient.Top);
				Assert.Equal(picked[1], gradient.Bottom);
				Assert.InRange(gradient.Angle, -2, 2);
				// At least three changes: the two colours and the angle.
				Assert.True(changes >= 3);
				GradientPreview preview = null;
				foreach (Control control in editor.Controls)
					preview = control as GradientPreview ?? preview;
				Assert.Same(gradient, preview.Gradient);
				using (var bitmap = new Bitmap(preview.Width, preview.Height))
				{
					preview.DrawToBitmap(bitmap, new Rectangle(Point.Empty, preview.Size));
					// The preview is sampled 3 pixels in from each side at half height. At an
					// angle near 0 it must change from left to right: redder than blue on the
					// left, bluer than red on the right.
					Color left = bitmap.GetPixel(3, preview.Height / 2), right = bitmap.GetPixel(preview.Width - 4, preview.Height / 2);
					Assert.True(left.R > left.B && right.B > right.R, "preview runs from " + left + " to " + right);
				}
			}
		}

		/// <summary>
		/// Returns only the visible direct children of the named panel, in control order, so the
		/// counts and indexes above refer to shown swatches.
		/// </summary>
		private static List<ColorSwatch> VisibleSwatches(Control palette, string panel)
		{
			var swatches = new List<ColorSwatch>();
			foreach (Control control in Find(palette, panel).Controls)
				if (control is ColorSwatch && control.Visible)
					swatches.Add((ColorSwatch)control);
			return swatches;
		}

		// The control shown in the popup opened last, if one is open.
		private static Control DroppedDown()
		{
			var popups = Controls.Popup.PopupHost.GetOpenPopups();
			// An empty list gives null.
			return popups.Length == 0 ? null : popups[popups.Length - 1].GetControl();
		}

		private static Control Find(Control parent, string name)
		{
			// Takes the first match of a recursive search. If there is no match, indexing the
			// empty array throws and the test fails.
			return parent.Controls.Find(name, true)[0];
		}

		// Runs action on the open form of type T once the modal loop shows it; closes the form if the action left it open.
		private static void WhenShown<T>(Action<T> action) where T : Form
		{
			// Polls every 50 ms until a visible form of type T exists.
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				foreach (Form open in Application.OpenForms)
					if (open is T && open.Visible)
					{
						// The timer is disposed before the action runs, so it cannot fire again
						// while the action pumps messages.
						timer.Dispose();
						action((T)open);
						// Closing a form the action left open lets the blocking call that showed
						// it return.
						if (open.Visible)
							open.Close();
						return;
					}
			};
			timer.Start();
		}

		// Shows the form in its own message loop (where the application's clicks are seen), runs start, then
		// check once the posted input has gone through the loop, and closes the form.
		private static void RunModal(Form form, Action start, Action check)
		{
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				// Stopping the timer first makes check and Close run once.
				timer.Stop();
				check();
				form.Close();
			};
			form.Shown += (s, e) =>
			{
				start();
				timer.Start();
			};
			// ShowDialog blocks until the tick closes the form; only then is the timer disposed.
			form.ShowDialog();
			timer.Dispose();
		}

		// The tree shown in the drop-down: one column of node texts.
		private sealed class DropTree : FlexibleTreeView
		{
			public DropTree()
			{
				// A single 150-pixel column, with the text control bound to column 0.
				Columns.Add(new TreeColumn("Name", 150));
				NodeControls.Add(new NodeTextBox { ColumnId = 0, DataFieldName = "Text" });
			}
		}

		// The combo box with the message Windows sends it when its list is to drop down: the reflected CBN_DROPDOWN notification.
		private sealed class ComboHarness : TreeComboBox
		{
			public void KeyDownAt(Keys keys)
			{
				// Calls OnKeyDown directly and bypasses message dispatch, so the keys reach the
				// combo's own handling.
				OnKeyDown(new KeyEventArgs(keys));
			}

			public void DropDownByMessage()
			{
				// The notification code goes in the high word of wParam. Calling WndProc directly
				// handles the message at once instead of queueing it.
				var m = Message.Create(Handle, 0x2111, new IntPtr(7 << 16), IntPtr.Zero);
				WndProc(ref m);
			}
		}
	}
}
