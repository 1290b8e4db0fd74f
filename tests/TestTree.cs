using System.Drawing;
using System.Windows.Forms;
using Xunit;

// Windows Forms under Mono runs one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuataVik.FlexibleTreeView.Tests
{
	// The control on a shown form, with the mouse and key input a user gives it (the protected handlers
	// the window messages reach).
	internal sealed class TestTree : FlexibleTreeView
	{
		public readonly Form Form;

		public TestTree(int width = 400, int height = 300)
		{
			Dock = DockStyle.Fill;
			Form = new Form { ClientSize = new Size(width, height) };
			Form.Controls.Add(this);
			Form.Show();
		}

		public void MouseDownAt(Point point, MouseButtons button = MouseButtons.Left, int clicks = 1)
		{
			OnMouseDown(new MouseEventArgs(button, clicks, point.X, point.Y, 0));
		}

		public void MouseUpAt(Point point, MouseButtons button = MouseButtons.Left, int clicks = 1)
		{
			OnMouseUp(new MouseEventArgs(button, clicks, point.X, point.Y, 0));
		}

		public void ClickAt(Point point, MouseButtons button = MouseButtons.Left)
		{
			MouseDownAt(point, button);
			MouseUpAt(point, button);
			OnClick(new MouseEventArgs(button, 1, point.X, point.Y, 0));
			OnMouseClick(new MouseEventArgs(button, 1, point.X, point.Y, 0));
		}

		public void DoubleClickAt(Point point)
		{
			ClickAt(point);
			MouseDownAt(point, MouseButtons.Left, 2);
			OnDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, point.X, point.Y, 0));
			OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, point.X, point.Y, 0));
			MouseUpAt(point, MouseButtons.Left, 2);
		}

		public void MoveTo(Point point)
		{
			OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, 0));
		}

		public void Press(Keys keys)
		{
			OnKeyDown(new KeyEventArgs(keys));
			OnKeyUp(new KeyEventArgs(keys));
		}

		public Bitmap Snapshot()
		{
			var bitmap = new Bitmap(Width, Height);
			DrawToBitmap(bitmap, new Rectangle(Point.Empty, Size));
			return bitmap;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing && !Form.Disposing && !Form.IsDisposed) Form.Dispose();
		}
	}
}
