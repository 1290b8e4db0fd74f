using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using QuataVik.FlexibleTreeView.Helpers;

namespace QuataVik.FlexibleTreeView.Themes
{
	/// <summary>
	/// Describes a gradient of colors, might be solid.
	/// </summary>
	public partial class ColorGradient
	{
		#region ' FIELDS '

		/// <summary>
		/// Set only by the palette constructors and Initialize. Standalone gradients leave it null,
		/// and every palette access below is reached only when isStandalone is false.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IColorPalette palette;

		/// <summary>
		/// Fixed at construction and true only through the four-argument color constructor, which
		/// the other color constructors chain to. A gradient never switches between palette-backed
		/// and standalone storage.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly bool isStandalone;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ColorGradientChangedEvent gradientChanged;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private eColorGradient gradientId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Drawing.Color topColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.Drawing.Color bottomColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int angle;


		#endregion


		#region ' CREATION '

		/// <summary>
		/// Palette-backed with no ID assigned. Top and Bottom resolve their slots from the field's
		/// default ID until SetGradientId or Deserialize sets one.
		/// </summary>
		internal ColorGradient(IColorPalette ownerTheme)
		{
			palette = ownerTheme;
			angle = 90;
		}

		/// <summary>
		/// Palette-backed: the colors live in the owner's palette at the slots packed into the ID,
		/// so nothing is copied here.
		/// </summary>
		internal ColorGradient(IColorPalette ownerTheme, eColorGradient gradientId, int angle = 90)
		{
			Initialize(ownerTheme, gradientId, angle);
		}

		internal ColorGradient() : this(Color.Empty, Color.Empty, 90, eColorGradient.None)
		{ }

		/// <summary>
		/// Snapshots the source's resolved colors and angle, and drops its ID. Later palette
		/// changes do not reach the copy.
		/// </summary>
		internal ColorGradient(ColorGradient source) : this(source.Top, source.Bottom, source.Angle, eColorGradient.None)
		{ }

		public ColorGradient(Color solidColor) : this(solidColor, solidColor, 90, eColorGradient.None)
		{ }

		internal ColorGradient(Color top, Color bottom, int angle, eColorGradient gradientId)
		{
			/*
			 * This one is a standalone gradient.
			 * It keeps its colors in itself instead of the owner theme's palette.
			 */
			//--------------------------------

			isStandalone = true;
			this.gradientId = gradientId;
			this.angle = angle;

			Top = top;
			Bottom = bottom;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ColorGradientChangedEvent GradientChanged
		{
			// Lock-free subscribe. The combined delegate is rebuilt from the value read, and the
			// loop retries if another thread replaced the field before CompareExchange, so
			// concurrent add and remove calls never lose a handler.
			add
			{
				ColorGradientChangedEvent initHandler;
				ColorGradientChangedEvent assumedHandler = this.gradientChanged;
				do
				{
					initHandler = assumedHandler;
					ColorGradientChangedEvent newHandler = (ColorGradientChangedEvent)Delegate.Combine(initHandler, value);
					assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.gradientChanged, newHandler, initHandler);
				}
				while (assumedHandler != initHandler);
			}
			// Same compare-and-swap retry as add. Removing a handler that is not attached leaves
			// the list unchanged.
			remove
			{
				ColorGradientChangedEvent initHandler;
				ColorGradientChangedEvent assumedHandler = this.gradientChanged;
				do
				{
					initHandler = assumedHandler;
					ColorGradientChangedEvent newHandler = (ColorGradientChangedEvent)Delegate.Remove(initHandler, value);
					assumedHandler = System.Threading.Interlocked.CompareExchange(ref this.gradientChanged, newHandler, initHandler);
				}
				while (assumedHandler != initHandler);
			}
		}

		#endregion


		internal eColorGradient GetGradientId()
		{
			eColorGradient result =
				this.gradientId;

			return result;
		}

		/// <summary>
		/// Moving from one non-None ID to another carries the current colors to the new ID's slots
		/// and overwrites what the palette held there. From None the ID is only taken over, so the
		/// gradient adopts whatever those slots already hold. Each color setter also notifies, so a
		/// carried-over change raises three events.
		/// </summary>
		internal void SetGradientId(eColorGradient newValue)
		{
			//* If the same value is being set, just return away
			if (this.gradientId == newValue)
			{
				return;
			}

			//* If the gradient already has an ID
			if (this.gradientId != eColorGradient.None)
			{
				//* Keep the colors before the change
				Color colorTop = this.Top;
				Color colorBottom = this.Bottom;

				//* Change the ID
				this.gradientId = newValue;

				//* Store the colors under the new ID
				this.Top = colorTop;
				this.Bottom = colorBottom;
			}

			//* Otherwise just set the ID
			else
				this.gradientId = newValue;

			//* Notify
			this.OnGradientChanged();
		}

		/// <summary>
		/// Gets or sets the gradient top (start) color.
		/// </summary>
		[Description("Gets or sets the gradient top (start) color.")]
		[Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public System.Drawing.Color Top
		{
			// The ID packs two palette indices: the high 16 bits for Top and the low 16 bits for
			// Bottom. For example, ID 0x00050007 reads Top from slot 5 and Bottom from slot 7.
			get
			{
				//* If it's a standalone gradient
				if (this.isStandalone == true)
				{
					//* Return the internal value
					return this.topColor;
				}

				//* Find out the color position index
				int colorIndex = (int)this.GetGradientId() >> 16;

				//* Return the apppropriate color
				return this.palette.GetColor(colorIndex);
			}
			// A palette write is seen by every gradient using the same slot. GradientChanged fires
			// even when the color is unchanged.
			set
			{
				//* If it's a standalone gradient
				if (this.isStandalone == true)
				{
					//* Set the internal value
					this.topColor = value;
				}

				//* If it's a normal one
				else
				{
					//* Find out the color position index
					int colorIndex = (int)this.GetGradientId() >> 16;

					//* Set the appropriate color
					this.palette.SetColor(colorIndex, value);
				}

				//* Notify
				this.OnGradientChanged();
			}
		}
		/// <summary>
		/// Designer convention: an empty Top is not written out.
		/// </summary>
		private bool ShouldSerializeTop()
		{
			//* Return true to enable reset
			return this.Top.IsEmpty == false;
		}

		/// <summary>
		/// Gets or sets the gradient bottom (end) color.
		/// </summary>
		[Description("Gets or sets the gradient bottom (end) color.")]
		[Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public System.Drawing.Color Bottom
		{
			// Low 16 bits of the ID, as described at Top.
			get
			{
				//* If it's a standalone gradient
				if (this.isStandalone == true)
				{
					//* Return the internal value
					return this.bottomColor;
				}

				//* Find out the color position index
				int colorIndex = (int)this.GetGradientId() & 65535;

				//* Return the apppropriate color
				return this.palette.GetColor(colorIndex);
			}
			set
			{
				//* If it's a standalone gradient
				if (this.isStandalone == true)
				{
					//* Set the internal value
					this.bottomColor = value;
				}

				//* If it's a normal one
				else
				{
					//* Find out the color position index
					int colorIndex = (int)this.GetGradientId() & 65535;

					//* Set the appropriate color
					this.palette.SetColor(colorIndex, value);
				}

				//* Notify
				this.OnGradientChanged();
			}
		}
		private bool ShouldSerializeBottom()
		{
			//* Return true to enable reset
			return this.Bottom.IsEmpty == false;
		}

		/// <summary>
		/// Sets one color for top and bottom.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Color Solid
		{
			// Raises two events, the first with Top new and Bottom still old.
			set
			{
				Top = value;
				Bottom = value;
			}
		}

		/// <summary>
		/// Gets or sets the gradient angle.
		/// </summary>
		[Description("Gets or sets the gradient angle."), DefaultValue(90)]
		public int Angle
		{
			get
			{
				int result = this.angle;

				return result;
			}
			// The angle is kept in this instance even for palette-backed gradients, so SoftClone
			// copies pass it on by value rather than sharing it.
			set
			{
				//* Only if the value changes
				if (this.angle != value)
				{
					this.angle = value;

					//* Notify
					if (this.isStandalone == false)
					{
						// Palette listeners are told too, with index 0 regardless of this
						// gradient's ID.
						this.palette.OnColorChanged(0);
					}

					//* Notify locally
					this.OnGradientChanged();
				}
			}
		}

		/// <summary>
		/// Checks if the gradient is undefined
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsEmpty
		{
			// True only when both ends are empty; one set color makes it non-empty.
			get
			{
				//* Return
				return
					this.Top.IsEmpty == true
					&&
					this.Bottom.IsEmpty == true;
			}
		}


		void Initialize(IColorPalette ownerTheme, eColorGradient gradientId, int angle)
		{
			//* Save the properties
			this.palette = ownerTheme;
			this.gradientId = gradientId;
			this.angle = angle;
		}


		#region ' EQUALITY CHECK '

		/// <summary>
		/// Only resolved colors and angle are compared; ID and storage kind are ignored. Color
		/// equality also compares name and known-color state, so Color.Red differs from
		/// Color.FromArgb(255, 0, 0).
		/// </summary>
		public static bool operator == (ColorGradient gradient1, ColorGradient gradient2)
		{
			ColorGradient operand1 = gradient1;
			ColorGradient operand2 = gradient2;

			//* If the gradient references match
			if ((object)operand1 == (object)operand2)
			{
				//* Return success
				return true;
			}

			//* Else, if one of the operands is null
			if ((object)operand1 == null || (object)operand2 == null)
			{
				//* Return failure
				return false;
			}

			//* Return the RGBs and an angle
			return
				gradient1.Angle == gradient2.Angle
				&& gradient1.Top == gradient2.Top
				&& gradient1.Bottom == gradient2.Bottom;
		}

		public static bool operator != (ColorGradient gradient1, ColorGradient gradient2)
		{
			ColorGradient operand1 = gradient1;
			ColorGradient operand2 = gradient2;

			//* Reverse the result
			bool reverseResult =
				operand1 == operand2;

			return
				!reverseResult;
		}

		public override string ToString()
		{
			string serializedColors =
				string.Format("[{0},{1} @{2}°]", GraphicsHelper.ColorToString(this.Top), GraphicsHelper.ColorToString(this.Bottom), this.Angle);

			return
				serializedColors;
		}

		/// <summary>
		/// A null or non-gradient obj casts to null, which the operator reports as unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool result =
				this == (obj as ColorGradient);

			return
				result;
		}

		public override int GetHashCode()
		{
			int hashCode =
				base.GetHashCode();

			return
				hashCode;
		}

		#endregion


		#region ' OPERATIONS '

		/// <summary>
		/// Resets the state of a color gradient.
		/// </summary>
		public void Clear()
		{
			//* Reset
			this.Angle = 90;

			// For a palette-backed gradient this empties the shared palette slots.
			this.Top = System.Drawing.Color.Empty;
			this.Bottom = System.Drawing.Color.Empty;
		}

		/// <summary>
		/// Copies the values of the specified gradient to this one.
		/// </summary>
		/// <param name="source">The source values.</param>
		public void Set(ColorGradient source)
		{
			//* Update the colors
			this.Set(source.Top, source.Bottom, source.Angle);
		}

		/// <summary>
		/// Sets the colors and angle of the gradient.
		/// </summary>
		/// <param name="top">Starting color.</param>
		/// <param name="bottom">Ending color.</param>
		/// <param name="angle">Gradient angle.</param>
		public void Set(Color top, Color bottom, int angle = 90)
		{
			//* Update the colors
			this.Angle = angle;

			// The angle is applied first, so the first events show the new angle with the old
			// colors.
			this.Top = top;
			this.Bottom = bottom;
		}

		#endregion


		#region ' CLONING '

		/// <summary>
		/// Returns a standalone or a normal clone of this gradient.
		/// </summary>
		/// <returns></returns>
		internal ColorGradient SoftClone()
		{
			//* If it's a standalone gradient
			if (this.isStandalone == true)
			{
				//* Return a copy of it
				return new ColorGradient(this);
			}

			// Shares palette and ID, so color edits through either gradient show in both; only the
			// angle is independent.
			ColorGradient result =
				new ColorGradient(this.palette, this.GetGradientId(), this.Angle);

			return
				result;
		}

		/// <summary>
		/// Returns a clone of the gradient.
		/// </summary>
		/// <returns></returns>
		internal ColorGradient HardClone()
		{
			//* Clone and return
			ColorGradient result = new ColorGradient(this);

			return result;
		}

		/// <summary>
		/// Returns a clone of the gradient.
		/// </summary>
		/// <param name="ownerTheme">Theme owner for this clone</param>
		/// <returns></returns>
		internal ColorGradient Clone(IColorPalette ownerTheme)
		{
			// Writes this gradient's colors into the new owner's palette at the ID's slots,
			// overwriting what that palette held there.
			IColorPalette owner = ownerTheme;
			eColorGradient gradientId = this.GetGradientId();
			int angle = this.Angle;

			ColorGradient result = new ColorGradient(owner, gradientId, angle);

			//* Copy the colors
			result.Top = this.Top;
			result.Bottom = this.Bottom;

			return result;
		}

		/// <summary>
		/// Returns a clone of the gradient.
		/// </summary>
		/// <returns></returns>
		public ColorGradient Clone()
		{
			//* Clone and return
			ColorGradient result = new ColorGradient(this);

			// Always standalone, even when the source is palette-backed.
			return result;
		}

		#endregion


		#region ' STORAGE '

		/// <summary>
		/// Returns a serialized state of the color gradient.
		/// </summary>
		/// <returns></returns>
		public string Serialize()
		{
			// Format is "id;angle;top;bottom", with each color as "A,R,G,B". An empty color gives
			// null, which string.Format writes as nothing. For example, ID 3, angle 90, Top
			// (255,10,20,30) and Bottom empty give "3;90;255,10,20,30;".
			string result =
				string.Format
				(
					"{0};{1};{2};{3}",
					(int)this.GetGradientId(),
					this.Angle,
					SerializeColor(this.Top),
					SerializeColor(this.Bottom)
				);

			//* Return
			return result;
		}

		/// <summary>
		/// Attempts to deserialize a color gradient.
		/// </summary>
		/// <param name="sourceData"></param>
		public void Deserialize(string sourceData)
		{
			//* Skip empty strings
			if (String.IsNullOrEmpty(sourceData) == true)
			{
				return;
			}

			//* Split the data
			string[] gradientData =
				sourceData.Split(';');

			//* Skip all invalid tokens
			if (gradientData.Length != 4)
			{
				// A wrong field count leaves everything unchanged. Empty color fields still count,
				// so "3;90;;" has four.
				return;
			}

			//* Parse the gradient ID
			int buffer;
			bool success =
				int.TryParse(gradientData[0], out buffer);

			if (success == true)
			{
				// Stored directly, without moving colors or notifying, and before the colors
				// below. A palette-backed gradient therefore receives the parsed colors at the new
				// ID's slots.
				this.gradientId = (eColorGradient)buffer;
			}

			//* Parse angle
			success = int.TryParse(gradientData[1], out buffer);

			if (success == true)
			{
				this.Angle = buffer;
			}

			// Once four fields exist, both colors are always applied; an empty or malformed field
			// sets that end to Color.Empty.
			this.Top = DeserializeColor(gradientData[2]);
			this.Bottom = DeserializeColor(gradientData[3]);
		}


		static string SerializeColor(Color value)
		{
			//* If it's empty
			if (value.IsEmpty == true)
			{
				//* Return NULL
				return null;
			}

			//* Return serialized data
			return string.Format("{0},{1},{2},{3}", (int)value.A, (int)value.R, (int)value.G, (int)value.B);
		}

		/// <summary>
		/// A token count other than four gives Color.Empty. Unparsable parts become 0, so
		/// "x,255,0,0" is fully transparent red. Components outside 0-255 make Color.FromArgb throw
		/// ArgumentException.
		/// </summary>
		static Color DeserializeColor(string source)
		{
			//* Default color
			Color result =
				Color.Empty;

			//* If a non-empty string was passed
			if (String.IsNullOrEmpty(source) == false)
			{
				//* Split the data
				string[] data =
					source.Split(',');

				//* If it's a proper token
				if (data.Length == 4)
				{
					//* Skip failed conversions, hence passing zeros

					//* A
					int a;
					int.TryParse(data[0], out a);

					//* R
					int r;
					int.TryParse(data[1], out r);

					//* G
					int g;
					int.TryParse(data[2], out g);

					//* B
					int b;
					int.TryParse(data[3], out b);

					//* Return the color
					result = Color.FromArgb(a, r, g, b);
				}
			}

			return result;
		}

		#endregion


		/// <summary>
		/// The field is read once, so a concurrent removal of the last handler cannot null it
		/// between the check and the call.
		/// </summary>
		void OnGradientChanged()
		{
			//* Notify about a change, if there are any listeners
			ColorGradientChangedEvent handler = this.gradientChanged;

			if (handler != null)
			{
				//* Notify
				handler(this);
			}
		}
	}
}
