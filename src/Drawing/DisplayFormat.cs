using System;
using System.ComponentModel;

namespace QuataVik.FlexibleTreeView.Drawing
{
	/// <summary>
	/// Specifies how a data is displayed.
	/// </summary>
	public class DisplayFormat
	{
		private readonly TreeAction formatChanged;

		private bool enabled;

		private string formatText;

		/// <summary>
		/// Initializes <see cref="T:QuataVik.FlexibleTreeView.Drawing.DisplayFormat" /> instance with the specified formatChanged event handler.
		/// </summary>
		/// <param name="formatChanged">Occurs when a <see cref="T:QuataVik.FlexibleTreeView.Drawing.DisplayFormat" /> property is changed.</param>
		public DisplayFormat(TreeAction formatChanged)
		{
			this.formatChanged = formatChanged;
			// Matches the DefaultValue(false) attribute on Enabled.
			enabled = false;
		}

		/// <summary>
		/// Gets or sets a value indicating whether custom formatting is enabled.
		/// </summary>
		[Description("Gets or sets a value indicating whether custom formatting is enabled.")]
		[DefaultValue(false)]
		public bool Enabled {
			get {
				return enabled;
			}
			set {
				if (enabled != value) {
					enabled = value;
					OnFormatChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the format pattern string compatible with <see cref="M:System.String.Format(System.IFormatProvider,System.String,System.Object[])" />.
		/// </summary>
		/// <value>Format pattern.</value>
		[Description("Gets or sets the format pattern string compatible with string.Format(System.IFormatProvider,string,object[]).")]
		[DefaultValue(null)]
		public string FormatText {
			get {
				return formatText;
			}
			set {
				// Strings compare by value, so assigning equal text raises no change.
				if (formatText != value) {
					formatText = value;
					OnFormatChanged();
				}
			}
		}

		/// <summary>
		/// Indicates whether the current instance of <see cref="T:QuataVik.FlexibleTreeView.Drawing.DisplayFormat" /> is empty.
		/// </summary>
		/// <value>True - when current instance of <see cref="T:QuataVik.FlexibleTreeView.Drawing.DisplayFormat" /> is empty; otherwise - false.</value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsEmpty {
			get {
				// Empty only when disabled with no format text. An enabled instance is never
				// empty, even with null text.
				if (!Enabled)
				{
					return formatText == null;
				}
				return false;
			}
		}

		private void OnFormatChanged()
		{
			if (formatChanged != null)
			{
				formatChanged();
			}
		}

		/// <summary>
		/// Converts value of this instance to a System.String.
		/// </summary>
		/// <returns>A string value.</returns>
		public override string ToString()
		{
			if (Enabled)
			{
				// This may be null when the format is enabled but no pattern has been set.
				return FormatText;
			}
			return "[not in use]";
		}

		/// <summary>
		/// Clones the current instance of <see cref="T:QuataVik.FlexibleTreeView.Drawing.DisplayFormat" />.
		/// </summary>
		/// <returns>New instance of <see cref="T:QuataVik.FlexibleTreeView.Drawing.DisplayFormat" />.</returns>
		public DisplayFormat Clone()
		{
			// The copy shares the same handler, and its initializer sets the properties one by
			// one, so cloning an enabled instance or one with non-null text invokes that handler.
			return new DisplayFormat(formatChanged) {
				Enabled = Enabled,
				FormatText = FormatText
			};
		}
	}
}
