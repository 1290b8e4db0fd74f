using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

// Windows Forms under Mono runs one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuataVik.FlexibleTreeView.Tests
{
	// The control on a shown form, with the mouse and key input a user gives it (the protected handlers
	// the window messages reach). The tree reads what is under the mouse from the real pointer
	// (Control.MousePosition), so each mouse input puts the pointer on its point first.
	internal class TestTree : FlexibleTreeView
	{
		public readonly Form Form;
		public int Paints;

		public TestTree(int width = 400, int height = 300)
		{
			Dock = DockStyle.Fill;
			Form = new Form { ClientSize = new Size(width, height) };
			Form.Controls.Add(this);
			Form.Show();
		}

		public void PointerTo(Point point)
		{
			// Cursor.Position takes screen coordinates, so the client point is converted first.
			Cursor.Position = PointToScreen(point);
		}

		public void MouseDownAt(Point point, MouseButtons button = MouseButtons.Left, int clicks = 1)
		{
			PointerTo(point);
			OnMouseDown(new MouseEventArgs(button, clicks, point.X, point.Y, 0));
		}

		public void MouseUpAt(Point point, MouseButtons button = MouseButtons.Left, int clicks = 1)
		{
			PointerTo(point);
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
			// The second press carries a click count of 2, in the order a real double click gives:
			// down, up, down, double click, up.
			MouseDownAt(point, MouseButtons.Left, 2);
			OnDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, point.X, point.Y, 0));
			OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, point.X, point.Y, 0));
			MouseUpAt(point, MouseButtons.Left, 2);
		}

		public void MoveTo(Point point, MouseButtons button = MouseButtons.None)
		{
			PointerTo(point);
			OnMouseMove(new MouseEventArgs(button, 0, point.X, point.Y, 0));
		}

		// The pointer moves onto the point: the X server sends the tree the motion, crossing and focus events
		// of the move, then the mouse move reaches it.
		public void HoverAt(Point point)
		{
			PointerTo(point);
			Application.DoEvents();
			MoveTo(point);
		}

		public void Press(Keys keys)
		{
			OnKeyDown(new KeyEventArgs(keys));
			OnKeyUp(new KeyEventArgs(keys));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Paints++;
			base.OnPaint(e);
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
			// Disposing the form disposes its controls, this tree among them, so the check keeps
			// that call from disposing the form a second time.
			if (disposing && !Form.Disposing && !Form.IsDisposed) Form.Dispose();
		}
	}

	// Pixels of a snapshot, and solid images to draw.
	internal static class Pixels
	{
		public static int Count(Bitmap bitmap, Rectangle area, Func<Color, bool> match)
		{
			int count = 0;
			// The area is clipped to the bitmap so GetPixel is never called outside it. An area
			// wholly outside counts 0.
			area.Intersect(new Rectangle(Point.Empty, bitmap.Size));
			for (int x = area.Left; x < area.Right; x++)
				for (int y = area.Top; y < area.Bottom; y++)
					if (match(bitmap.GetPixel(x, y))) count++;
			return count;
		}

		public static int Count(Bitmap bitmap, Rectangle area, Color color)
		{
			// The colors are compared by ARGB value because Color equality also compares names, so
			// a named color never equals the same pixel read back.
			return Count(bitmap, area, c => c.ToArgb() == color.ToArgb());
		}

		public static int CountDark(Bitmap bitmap, Rectangle area)
		{
			return Count(bitmap, area, IsDark);
		}

		public static bool IsDark(Color c) { return c.GetBrightness() < 0.4f; }

		public static bool IsRed(Color c) { return c.R > 200 && c.G < 60 && c.B < 60; }

		public static bool IsBlue(Color c) { return c.B > 200 && c.R < 60 && c.G < 60; }

		public static Bitmap Solid(Color color, int width = 12, int height = 12)
		{
			var bitmap = new Bitmap(width, height);
			using (Graphics graphics = Graphics.FromImage(bitmap)) graphics.Clear(color);
			return bitmap;
		}
	}

	// Window messages as the windowing system gives them (Mono's XplatUI, else user32).
	internal static class Input
	{
		public const int WM_KEYDOWN = 0x100, WM_CHAR = 0x102, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202;

		private static readonly Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
		private static readonly Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");

		public static void Post(Control target, int msg, int wParam, Point point)
		{
			Call("PostMessage", target, msg, wParam, point);
		}

		public static void Send(Control target, int msg, int wParam, Point point)
		{
			Call("SendMessage", target, msg, wParam, point);
		}

		// A left click as the mouse gives it: down and up at the point.
		public static void Click(Control target, Point point)
		{
			// A wParam of 1 marks the left button as held while it goes down. The release sends 0.
			Send(target, WM_LBUTTONDOWN, 1, point);
			Send(target, WM_LBUTTONUP, 0, point);
		}

		private static void Call(string name, Control target, int msg, int wParam, Point point)
		{
			// Y goes in the high 16 bits and X in the low 16, as window messages carry a point.
			// For example, (10, 20) gives 0x0014000A. Masking X keeps a negative X from spilling
			// into the Y half.
			var lParam = new IntPtr((point.Y << 16) | (point.X & 0xFFFF));
			if (xplat != null)
			{
				var method = xplat.GetMethod(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public,
					null, new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
				// The Msg parameter is an enum, so the int is converted to it before the call.
				method.Invoke(null, new object[] { target.Handle, Enum.ToObject(msgType, msg), new IntPtr(wParam), lParam });
			}
			else if (name == "PostMessage")
				NativePostMessage(target.Handle, msg, new IntPtr(wParam), lParam);
			else
				NativeSendMessage(target.Handle, msg, new IntPtr(wParam), lParam);
		}

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "PostMessage")]
		private static extern bool NativePostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern IntPtr NativeSendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}
