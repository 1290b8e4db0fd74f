/*
 * Holds an optional control container and keeps the link two-way: replacing it sets the old
 * container's Node to null and points the new container's Node at this node.
 */
using QuataVik.FlexibleTreeView.Controls.ControlContainer;
using System.Diagnostics;

namespace QuataVik.FlexibleTreeView.Nodes {

	/// <summary>
	/// A node with control
	/// </summary>
	public class NodeWithControl : Node {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ControlContainer? container;

		public virtual ControlContainer? Container {
			get=>container;
			set {
				if (container != value) {
					if (container!= null) {
						container.Node = null;
					}
					container = value;
					if(container != null) {
						container.Node = this;
					}
				}
			}
		}
	}
}
