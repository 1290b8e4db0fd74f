using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

namespace QuataVik.FlexibleTreeView.Themes
{
	/// <summary>
	/// Contains a list of all gradients in a color theme.
	/// </summary>
	public class ColorGradientStorage
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly IColorPalette palette;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly Dictionary<eColorGradient, ColorGradient> gradients;


		internal ColorGradientStorage(IColorPalette ownerTheme)
		{
			this.palette = ownerTheme;
			this.gradients = new Dictionary<eColorGradient, ColorGradient>();
		}

		/// <summary>
		/// Gets or sets a color gradient withing this theme.
		/// </summary>
		public ColorGradient this[eColorGradient gradientId]
		{
			get
			{
				// Read-only lookup that returns null for an undefined ID and never adds an entry.
				ColorGradient result =
					this.Lookup(gradientId, false, false);

				return result;
			}
			set
			{
				//* Save
				this.AssignGradient(gradientId, value, true);
			}
		}


		/// <summary>
		/// This is the live dictionary, not a copy, so changing the storage while enumerating it
		/// throws.
		/// </summary>
		internal IEnumerable<KeyValuePair<eColorGradient, ColorGradient>> GetEntries()
		{
			//* Return a collection of gradients
			var result =
				this.gradients;

			return result;
		}

		internal bool ContainsGradient(eColorGradient gradientId)
		{
			//* Return
			bool result =
				this.gradients.ContainsKey(gradientId);

			return result;
		}

		/// <summary>
		/// Undefined IDs give null unless createIfLost adds a new gradient bound to this palette. A
		/// stored empty gradient is dropped and gives null when removeIfEmpty is set.
		/// </summary>
		internal ColorGradient Lookup(eColorGradient gradientId, bool createIfLost, bool removeIfEmpty)
		{
			ColorGradient currentGradient =
				null;

			//* If this gradient is defined
			if (this.gradients.ContainsKey(gradientId) == true)
			{
				currentGradient =
					this.gradients[gradientId];

				//* If empty gradients are to be removed
				if (removeIfEmpty == true)
				{
					//* Remove an empty one
					if (currentGradient.IsEmpty == true)
					{
						this.gradients.Remove(gradientId);
						return null;
					}
				}
			}

			//* Else
			else
			{
				if (createIfLost == true)
				{
					currentGradient = new ColorGradient(this.palette, gradientId);
					this.gradients.Add(gradientId, currentGradient);
				}
			}

			return
				currentGradient;
		}

		/// <summary>
		/// A null or empty value discards the entry. A non-empty value is stored under gradientId.
		/// The palette is notified even when nothing changed.
		/// </summary>
		internal void AssignGradient(eColorGradient gradientId, ColorGradient newValue, bool removeIfReference)
		{
			//* Set a new gradient check
			bool setNewGradient =
				newValue != null
				&&
				newValue.IsEmpty == false;

			//* Normalize the passed gradient for an ID change
			if (setNewGradient == true)
			{
				// A non-standalone gradient is re-keyed to the target ID. A standalone one keeps
				// its own ID.
				if (newValue.GetGradientId() != gradientId && newValue.isStandalone == false)
				{
					//* Remove the reference if there's one
					if (removeIfReference == true && this.gradients.ContainsKey(newValue.GetGradientId()) && this.gradients[newValue.GetGradientId()] == newValue)
					{
						// Drop the old key only if it holds this same instance, so one object
						// never sits under two IDs.
						this.gradients.Remove(newValue.GetGradientId());
					}

					//* Change the ID
					newValue.SetGradientId(gradientId);
				}
			}

			//* If we're setting a gradient
			if (setNewGradient == true)
			{
				//* Replace the old gradient by the new one
				this.gradients[gradientId] = newValue;
			}

			//* Else if we're discarding the old gradient
			else if (this.gradients.ContainsKey(gradientId) == true)
			{
				ColorGradient sourceGradient =
					this.gradients[gradientId];

				// Blank the colors of a non-standalone gradient before removing it, so holders of
				// that instance see it as empty.
				if (sourceGradient.isStandalone == false)
				{
					sourceGradient.Top = Color.Empty;
					sourceGradient.Bottom = Color.Empty;
				}

				//* Remove
				this.gradients.Remove(gradientId);
			}

			//* Notify
			this.palette.OnColorChanged(0);
		}

		/// <summary>
		/// Sets a solid color for a gradient.
		/// </summary>
		/// <param name="gradientId">Theme gradient ID.</param>
		/// <param name="solidColor">Color for the the gradient.</param>
		public void CreateAndSet(eColorGradient gradientId, Color solidColor)
		{
			//* Set the color with the default angle
			this.CreateAndSet(gradientId, solidColor, solidColor, eGradientAngle.TopToBottom);
		}

		/// <summary>
		/// Sets a gradient by its ID.
		/// </summary>
		/// <param name="gradientId">Theme gradient ID.</param>
		/// <param name="top">Gradient starting color.</param>
		/// <param name="bottom">Gradient ending color.</param>
		/// <param name="angle">Gradient angle in degrees.</param>
		public void CreateAndSet(eColorGradient gradientId, Color top, Color bottom, int angle)
		{
			//* Set the angle
			this.CreateAndSet(gradientId, top, bottom, (eGradientAngle)angle);
		}

		/// <summary>
		/// Sets a gradient by its ID.
		/// </summary>
		/// <param name="gradientId">Theme gradient ID.</param>
		/// <param name="top">Gradient starting color.</param>
		/// <param name="bottom">Gradient ending color.</param>
		/// <param name="angle">Gradient angle in degrees.</param>
		public void CreateAndSet(eColorGradient gradientId, Color top, Color bottom, eGradientAngle angle = eGradientAngle.TopToBottom)
		{
			ColorGradient gradient;

			//* If there is already one for this ID
			if (this.gradients.ContainsKey(gradientId) == true)
			{
				// Reuse the stored instance so existing references see the new colors and angle.
				gradient = this.gradients[gradientId];
			}

			//* Otherwise
			else
			{
				//* Create one
				gradient = new ColorGradient(this.palette, gradientId);
			}

			//* Set the colors
			gradient.Top = top;
			gradient.Bottom = bottom;

			//* Set the angle
			gradient.Angle = (int)angle;

			//* Save
			this.gradients[gradientId] = gradient;
		}

		/// <summary>
		/// Copies a content of the storage to a new one.
		/// </summary>
		/// <param name="destStorage"></param>
		public void CopyTo(ColorGradientStorage destStorage)
		{
			//* Reset the target
			destStorage.gradients.Clear();

			//* Enumerate
			foreach (KeyValuePair<eColorGradient, ColorGradient> kvp in this.gradients)
			{
				//* Current ID
				eColorGradient gradientId =
					kvp.Key;

				//* Clone and set
				destStorage.gradients.Add(gradientId, kvp.Value.Clone(destStorage.palette));
			}
		}

		/// <summary>
		/// Removes all gradients.
		/// </summary>
		public void Clear()
		{
			//* Discard it
			this.gradients.Clear();
		}
	}
}
