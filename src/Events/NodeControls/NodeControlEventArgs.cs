namespace QuataVik.FlexibleTreeView.Events.NodeControls
{
	using System;

	using QuataVik.FlexibleTreeView.Nodes;
	using QuataVik.FlexibleTreeView.NodeControls;

	/// <summary>
	/// Contains information for the node control events.
	/// </summary>
	public class NodeControlEventArgs : EventArgs
	{
		private Node node;
		private NodeControl nodeControl;

		internal NodeControlEventArgs()
		{
		}

		internal NodeControlEventArgs(Node node, NodeControl nodeControl)
		{
			this.node = node;
			this.nodeControl = nodeControl;
		}

		/// <summary>
		/// Gets the node.
		/// </summary>
		public Node Node
		{
			get { return this.node; }
		}
		internal void PrivateSetNode(Node node)
		{
			this.node = node;
		}

		/// <summary>
		/// Gets the node control.
		/// </summary>
		public NodeControl NodeControl
		{
			get { return this.nodeControl; }
		}
		internal void PrivateSetNodeControl(NodeControl nodeControl)
		{
			this.nodeControl = nodeControl;
		}
	}
}
