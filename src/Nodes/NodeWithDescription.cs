/*
 * Adds an optional description string to the node's text; the setter compares strings by value and
 * calls OnContentChanged only when the description really changes.
 */
using System.Diagnostics;

namespace QuataVik.FlexibleTreeView.Nodes {

	public class NodeWithDescription : Node {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string? description;
		public NodeWithDescription(string? text, string? description)
			: base(text) {
			this.description = description;
		}
		public NodeWithDescription(string text, string description, object? tag)
			: base(text, tag) {
			this.description = description;
		}
		public virtual string? Description {
			get=>description;
			set {
				if(description != value) {
					description = value;
					OnContentChanged();
				}
			}
		}
	}
}
