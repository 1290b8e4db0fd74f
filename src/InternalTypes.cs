using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;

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
