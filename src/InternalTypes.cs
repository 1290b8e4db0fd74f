using System.Diagnostics;
using System.Drawing;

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
