/// <summary>
/// Extends NodeChangeEventArgs with an extra payload object and a flag bit mask, both fixed at
/// construction. HasFlag tests that mask against ParentChangeFlags values.
/// </summary>
internal class NodeChangeEventArgs2 : NodeChangeEventArgs
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly object payload;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly uint flags;

	public NodeChangeEventArgs2(QuataVik.FlexibleTreeView.Nodes.Node node, QuataVik.FlexibleTreeView.Nodes.eNodeChangeType changeType, bool state, object payload) : base(node, changeType, state)
	{
		this.payload = payload;
		// This constructor leaves the mask at zero, so HasFlag returns true only for a flag whose
		// value is zero.
		this.flags = 0u;
	}

	public NodeChangeEventArgs2(QuataVik.FlexibleTreeView.Nodes.Node node, QuataVik.FlexibleTreeView.Nodes.eNodeChangeType changeType, bool state, object payload, uint flags) : base(node, changeType, state)
	{
		this.payload = payload;
		this.flags = flags;
	}

	public object GetPayload()
	{
		return this.payload;
	}

	public uint GetFlags()
	{
		return this.flags;
	}

	internal bool HasFlag(ParentChangeFlags flag)
	{
		uint currentFlags = GetFlags();
		// HasFlag is true only when every bit of flag is set in the mask. With mask 6 and flag 4,
		// the masked value is 4, so the result is true. With flag 5, the masked value is again 4,
		// so the result is false.
		uint masked = currentFlags & (uint)flag;
		return masked == (uint)flag;
	}
}
