/*
 * Carries a single Color next to the base node's text and optional tag, and its setter calls
 * OnContentChanged only when the new color differs from the current one.
 */
using System.Diagnostics;
using System.Drawing;

namespace QuataVik.FlexibleTreeView.Nodes {

	public class NodeWithColor : Node {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Color color;

		public NodeWithColor(Color color)
			:base(null) {
			this.color = color;
		}

		public NodeWithColor(string? text, Color color)
			:base(text) {
			this.color = color;
		}

		public NodeWithColor(string? text, Color color, object? tag)
			: base(text, tag) {
			this.color = color;
		}

		public virtual Color Color {
			get=>color;
			set {
				if(color != value) {
					color = value;
					OnContentChanged();
				}
			}
		}
	}
}
