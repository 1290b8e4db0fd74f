namespace QuataVik.FlexibleTreeView.Exceptions {
	using System;

	/// <summary>
	///   The exception that is thrown when a node is moved under itself or under one of its own child nodes.
	/// </summary>
	[Serializable]
	public class NodeMovementException: InvalidOperationException {
		/// <summary>
		///   New instance of <see cref="NodeMovementException"/>.
		/// </summary>
		public NodeMovementException(): base("The node cannot be moved under itself or under one of its child nodes.") { }
	}
}
