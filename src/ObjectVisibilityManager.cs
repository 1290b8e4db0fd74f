using System.ComponentModel;
using QuataVik.FlexibleTreeView.Enums;

namespace QuataVik.FlexibleTreeView
{
	/// <summary>
	/// Shares one visibility setting between several node controls and control containers.
	/// While enabled, its visibility replaces the visibility of the objects that use it.
	/// </summary>
	public class ObjectVisibilityManager
	{
		private bool enabled = true;
		private eObjectVisibility visibility = eObjectVisibility.Always;

		/// <summary>
		/// Occurs when the visibility or the enabled state changes.
		/// </summary>
		public event TreeAction<ObjectVisibilityManager> VisibilityChanged;

		/// <summary>
		/// Gets or sets whether the manager's visibility applies to the objects that use it.
		/// </summary>
		[DefaultValue(true)]
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				// Assigning the current value raises no event, so listeners hear only of real
				// changes.
				if (enabled != value)
				{
					enabled = value;
					OnVisibilityChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the visibility shared by the objects that use the manager.
		/// </summary>
		[DefaultValue(eObjectVisibility.Always)]
		public eObjectVisibility Visibility
		{
			get { return visibility; }
			set
			{
				if (visibility != value)
				{
					visibility = value;
					OnVisibilityChanged();
				}
			}
		}

		/// <summary>
		/// Raised after the field is stored, so handlers read the new value. Having no subscribers
		/// is allowed.
		/// </summary>
		protected virtual void OnVisibilityChanged()
		{
			VisibilityChanged?.Invoke(this);
		}
	}
}
