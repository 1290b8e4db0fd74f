using System;

namespace QuataVik.FlexibleTreeView.Drawing.Animations
{
	/// <summary>
	/// Represents animation context.
	/// </summary>
	public abstract class AnimationContext
	{
		/// <summary>
		/// Occurs when animation is changed.
		/// </summary>
		public Action<AnimationContext> ContextChanged;

		private bool enabled;

		/// <summary>
		/// Enables this animation.
		/// </summary>
		public bool Enabled {
			get {
				return enabled;
			}
			set {
				// Listeners are notified only when the value actually changes, so assigning the
				// current value again raises nothing.
				if (enabled != value) {
					enabled = value;
					OnContextChanged();
				}
			}
		}

		#region Protected methods
		/// <summary>
		/// Handles context change.
		/// </summary>
		protected void OnContextChanged()
		{
			// Null until a handler is assigned.
			if (ContextChanged != null)
				ContextChanged(this);
		}
		#endregion
	}
}
