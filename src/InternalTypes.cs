/*
 * Internal records and helpers: node layout and index range structs, the abstract ByteSource,
 * argument classes for column changes and node index changes, and MessageHelper. MessageHelper
 * splits message parameters into signed 16-bit words and wraps a few user32 calls. The choice
 * between the native and managed paths in those wrappers rests on one static flag, set when the
 * type is first used.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Nodes;

internal struct NodeLayoutInfo
{
	/// <summary>
	/// DebuggerBrowsable Never hides each of these fields from the debugger's variable windows.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Node Node;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Rectangle NodeBounds;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Rectangle ContentBounds;
}

/// <summary>
/// Start and End, with no rule here on which is larger or whether End is inclusive.
/// </summary>
internal struct IndexPair
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Start;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int End;
}

internal abstract class ByteSource
{
	public abstract byte NextByte();
}

/// <summary>
/// Derives from CancelEventArgs, so a handler can set Cancel. Because ColumnAction gives
/// SortOrderChanging and SortOrderChanged one value, only IsChanging tells those two apart in these
/// arguments.
/// </summary>
internal class ColumnChangeArgs : CancelEventArgs
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly TreeColumn Column;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly ColumnAction Action;

	/// <summary>
	/// Typed as object, so value types arrive boxed and the receiver casts them back.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly object NewValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly bool IsChanging;

	public ColumnChangeArgs(TreeColumn column, ColumnAction action, object newValue, bool isChanging)
	{
		Column = column;
		Action = action;
		NewValue = newValue;
		IsChanging = isChanging;
	}
}

internal sealed class IndexChangeArgs : NodeChangeEventArgs2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly int OldRow;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly int OldIndex;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly int NewRow;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly int NewIndex;

	/// <summary>
	/// Passes eNodeChangeType.Index and a null last argument to the base, and keeps the old and new
	/// row and index so that handlers can compare the two positions.
	/// </summary>
	public IndexChangeArgs(Node node, bool state, int oldRow, int oldIndex, int newRow, int newIndex)
		: base(node, eNodeChangeType.Index, state, null)
	{
		OldRow = oldRow;
		OldIndex = oldIndex;
		NewRow = newRow;
		NewIndex = newIndex;
	}
}

internal static class MessageHelper
{
	public static int LOWORD(IntPtr value)
	{
		// The cast to long reads the pointer's bits without the overflow an int cast can throw on
		// 64-bit; the short cast makes the result signed, e.g. low word 0xFFFF gives -1, which
		// keeps negative coordinates.
		return (short)((long)value & 0xFFFF);
	}

	public static int HIWORD(IntPtr value)
	{
		// Shifts right 16, masks and casts to short: 0x0005FFFE gives HIWORD 5 and LOWORD -2.
		return (short)(((long)value >> 16) & 0xFFFF);
	}

	public static int HiWord(IntPtr value)
	{
		return HIWORD(value);
	}

	/// <summary>
	/// Sequential layout of four ints matches the native RECT, so it can be filled by GetWindowRect
	/// through an out parameter.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NativeRect
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;

		/// <summary>
		/// X and Y alias Left and Top, so setting X moves only the left edge and changes Width.
		/// </summary>
		public int X
		{
			get { return Left; }
			set { Left = value; }
		}

		public int Y
		{
			get { return Top; }
			set { Top = value; }
		}

		public int Width
		{
			get { return Right - Left; }
			// Setting Width keeps Left and moves Right: Left 10 with Width 30 gives Right 40.
			set { Right = Left + value; }
		}

		public int Height
		{
			get { return Bottom - Top; }
			set { Bottom = Top + value; }
		}

		public int GetWidth()
		{
			return Width;
		}

		public int GetHeight()
		{
			return Height;
		}
	}

	/// <summary>
	/// Laid out as three rectangles followed by a pointer, the shape of the structure sent with a
	/// non-client size calculation message.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NcCalcSizeParams
	{
		public NativeRect client;

		public NativeRect before;

		public NativeRect clientBefore;

		public IntPtr windowPos;
	}

	// user32 on Windows; under Mono, which has no user32, the same answers from the Windows Forms controls.
	public static class NativeMethods
	{
		// False under Mono, which has no user32.
		internal static readonly bool HasUser32 = Type.GetType("Mono.Runtime") == null;

		public static IntPtr GetFocus()
		{
			if (HasUser32) return User32.GetFocus();
			// Managed path: for each open form, follows the ActiveControl chain down to its
			// deepest control and returns that control's handle if it has focus; if none does,
			// IntPtr.Zero.
			foreach (Form form in Application.OpenForms)
			{
				Control control = form;
				while (control is ContainerControl container && container.ActiveControl != null) control = container.ActiveControl;
				if (control.Focused) return control.Handle;
			}
			return IntPtr.Zero;
		}

		public static IntPtr WindowFromPoint(Point point)
		{
			if (HasUser32) return User32.WindowFromPoint(point);
			// the popups (drop-downs, not forms) lie above the forms
			QuataVik.FlexibleTreeView.Controls.Popup.PopupHost[] popups = QuataVik.FlexibleTreeView.Controls.Popup.PopupHost.GetOpenPopups();
			// Popups are indexed after the forms and the loop counts down: with 2 forms and 1
			// popup, i runs 2, 1, 0, so the popup is tried first and then the forms from last to
			// first.
			for (int i = popups.Length + Application.OpenForms.Count - 1; i >= 0; i--)
			{
				Control control = i >= Application.OpenForms.Count ? popups[i - Application.OpenForms.Count] : Application.OpenForms[i];
				// Hidden windows and windows whose Bounds miss the point are skipped, and the
				// first match ends the search.
				if (!control.Visible || !control.Bounds.Contains(point)) continue;
				// Walks down through GetChildAtPoint, converting the screen point into each
				// child's client coordinates, until no child lies there; the deepest control found
				// is returned.
				for (Control child = control; child != null; child = child.GetChildAtPoint(child.PointToClient(point))) control = child;
				return control.Handle;
			}
			return IntPtr.Zero;
		}

		public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int width, int height, uint flags)
		{
			// Managed path: only the topmost insert-after value (-1) has an effect, setting
			// TopMost on a Form; position, size and flags are not applied, the control and its
			// children are invalidated, and the result is false when no managed control owns the
			// handle.
			if (HasUser32) return User32.SetWindowPos(hWnd, hWndInsertAfter, x, y, width, height, flags);
			Control control = Control.FromHandle(hWnd);
			if (control is Form form && hWndInsertAfter == new IntPtr(-1)) form.TopMost = true;
			control?.Invalidate(true);
			return control != null;
		}

		// The window's device context includes its non-client frame, which Mono draws itself: there is none to hand out.
		public static IntPtr GetWindowDC(IntPtr hWnd)
		{
			return HasUser32 ? User32.GetWindowDC(hWnd) : IntPtr.Zero;
		}

		public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
		{
			// Returns 0 on the managed path, the counterpart of the zero GetWindowDC hands out
			// there.
			return HasUser32 ? User32.ReleaseDC(hWnd, hDC) : 0;
		}

		public static bool GetWindowRect(IntPtr hWnd, out NativeRect rect)
		{
			if (HasUser32) return User32.GetWindowRect(hWnd, out rect);
			Control control = Control.FromHandle(hWnd);
			// Managed path: a child's Bounds are relative to its parent and are converted to
			// screen coordinates, a top-level control's Bounds are taken as they are, and an
			// unknown handle gives an empty rectangle and false.
			Rectangle bounds = control == null ? Rectangle.Empty : control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
			rect = new NativeRect { Left = bounds.Left, Top = bounds.Top, Right = bounds.Right, Bottom = bounds.Bottom };
			return control != null;
		}

		/// <summary>
		/// Platform invoke declarations, reached only while HasUser32 is true.
		/// </summary>
		private static class User32
		{
			[DllImport("user32.dll")]
			public static extern IntPtr GetFocus();

			[DllImport("user32.dll")]
			public static extern IntPtr WindowFromPoint(Point point);

			[DllImport("user32.dll")]
			public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int width, int height, uint flags);

			[DllImport("user32.dll")]
			public static extern IntPtr GetWindowDC(IntPtr hWnd);

			[DllImport("user32.dll")]
			public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

			[DllImport("user32.dll")]
			public static extern bool GetWindowRect(IntPtr hWnd, out NativeRect rect);
		}
	}
}
