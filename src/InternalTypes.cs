using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Nodes;

internal struct NodeLayoutInfo
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Node Node;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Rectangle NodeBounds;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Rectangle ContentBounds;
}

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

internal class ColumnChangeArgs : CancelEventArgs
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly TreeColumn Column;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly ColumnAction Action;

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

	public IndexChangeArgs(Node node, bool state, int oldRow, int oldIndex, int newRow, int newIndex)
		: base(node, eNodeChangeType.Index, state, null)
	{
		OldRow = oldRow;
		OldIndex = oldIndex;
		NewRow = newRow;
		NewIndex = newIndex;
	}

	public int aud()
	{
		return OldRow;
	}

	public int auf()
	{
		return NewRow;
	}
}

internal static class MessageHelper
{
	public static int LOWORD(IntPtr value)
	{
		return (short)((long)value & 0xFFFF);
	}

	public static int HIWORD(IntPtr value)
	{
		return (short)(((long)value >> 16) & 0xFFFF);
	}

	public static int HiWord(IntPtr value)
	{
		return HIWORD(value);
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NativeRect
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;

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

	[StructLayout(LayoutKind.Sequential)]
	public struct NcCalcSizeParams
	{
		public NativeRect client;

		public NativeRect before;

		public NativeRect clientBefore;

		public IntPtr windowPos;
	}

	public static class NativeMethods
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
