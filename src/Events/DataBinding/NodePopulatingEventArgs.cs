/*
 * Event data for populating a node under a given parent. The node is handed to the NodeEventArgs
 * base, and the parent plus a Cancel flag are added here.
 */
#region Using directives

using System.Diagnostics;

using QuataVik.FlexibleTreeView.Events.Nodes;
using QuataVik.FlexibleTreeView.Nodes;

#endregion

namespace QuataVik.FlexibleTreeView.Events.DataBinding
{
    public class NodePopulatingEventArgs : NodeEventArgs
    {
		#region Constructors
		
        internal NodePopulatingEventArgs(Node node, Node parentNode) : base (node)
            => this._ParentNode = parentNode;
		#endregion
		#region Properties

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private bool _Cancel;
		/// <summary>
		/// Cancel starts false, and handlers can set it to flag the node population.
		/// </summary>
		public bool Cancel
		{
			get => _Cancel;
			set => _Cancel = value;
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private readonly Node _ParentNode;
		public Node ParentNode => _ParentNode;

		#endregion
	}
}
