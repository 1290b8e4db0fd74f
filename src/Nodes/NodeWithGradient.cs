/*
 * Uses an optional gradient as the node's color: assigning a different gradient moves the
 * GradientChanged subscription to it and calls OnContentChanged, as does each later change the
 * gradient reports.
 */
using QuataVik.FlexibleTreeView.Themes;
using System.Diagnostics;

namespace QuataVik.FlexibleTreeView.Nodes {
	public class NodeWithGradient : Node {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ColorGradient? gradient;

		public virtual ColorGradient? Color {
			get=>gradient;
			set {
				if (gradient != value) {
					if(gradient != null) {
						gradient.GradientChanged -= OnGradientChanged;
					}
					gradient = value;
					OnContentChanged();
					if(gradient != null) {
						gradient.GradientChanged += OnGradientChanged;
					}
				}
			}
		}

		void OnGradientChanged(ColorGradient gradient) {
			OnContentChanged();
		}
	}
}
