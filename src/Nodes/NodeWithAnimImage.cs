/*
 * Carries an optional image animation and asks the tree view to schedule a view update when the
 * animation is replaced or reports a context change, but only while the node is attached.
 */
using QuataVik.FlexibleTreeView.Drawing.Animations;
using System.Diagnostics;

namespace QuataVik.FlexibleTreeView.Nodes {

	public class NodeWithAnimImage : Node {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ImageAnimationContext? animation;

		public virtual ImageAnimationContext? Animation {
			get=>animation;
			set {
				if (animation != value) {
					// The ContextChanged handler moves from the old context to the new one, so a
					// replaced context no longer triggers updates.
					if (animation != null) {
						animation.ContextChanged -= OnContextChanged;
					}
					animation = value;
					if (animation != null) {
						animation.ContextChanged += OnContextChanged;
					}
					if (IsAttached) {
						Treeview.ScheduleViewUpdate();
					}
				}
			}
		}

		void OnContextChanged(AnimationContext context) {
			if (IsAttached) {
				Treeview.ScheduleViewUpdate();
			}
		}
	}
}
