using System;
using System.Linq;
using System.Diagnostics;
using System.Drawing;

using QuataVik.FlexibleTreeView.Columns.Controls;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Themes;
using System.ComponentModel;
using System.Drawing.Design;

namespace QuataVik.FlexibleTreeView.Columns.Base
{
	/// <summary>
	/// Per-column color overrides. While registered as a draw proxy, any color or gradient held
	/// here wins, and all others fall through to the handlers that were active before.
	/// </summary>
	public class ColumnStyle : ColumnColorCollection, IColorPalette, IDrawProxyHost
	{
		/// <summary>
		/// Color ids COLOR_FIRST_ID up to COLOR_FIRST_ID + COLOR_COUNT - 1 map to slots 0 to 15.
		/// For example, id 90 lands in slot 2.
		/// </summary>
		private const int COLOR_COUNT = 16;
		private const int COLOR_FIRST_ID = 88;

        #region Internal fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly ActionCallback _changeCallback;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Drawing.GetColorHandler _getColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Drawing.GetColorGradientHandler _getColorGradient;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly ColorGradientStorage _colorGradients;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly Color[] _colors;
        #endregion


		internal ColumnStyle(ActionCallback changeCallback)
		{
			_colors = new Color[COLOR_COUNT];

			_changeCallback = changeCallback;
			_colorGradients = new ColorGradientStorage(this);
		}



		#region Colors
		/// <summary>
		/// Gets or sets the background color of node controls within this column.
		/// </summary>
		[Description("Gets or sets the background color of node controls within this column."), TypeConverter(typeof(ExpandableObjectConverter)), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColorGradient NodesBackgroundColor
		{
			get { return GetColorGradient(eColorGradient.ColumnRowsBkgnd); }
			set { SetColorGradient(eColorGradient.ColumnRowsBkgnd, value); }
		}

		private bool ShouldSerializeNodesBackgroundColor()
		{
			// The gradient is written by the designer only when it holds a value.
			return (!this.NodesBackgroundColor.IsEmpty);
		}
        #endregion



        #region IColorSupport Members
		/// <summary>
		/// Registers this color collection as a proxy providing colors or custom color drawing routines.
		/// </summary>
		/// <param name="context">The context into which the color collection will be registered.</param>
		public void RegisterDrawProxy(DrawContext context)
		{
			// Colors
			_getColor = context.GetColor;
			// The previous handlers are saved before being replaced so lookups can fall through to
			// them. Register and unregister must pair one-to-one on a context. Registering twice
			// first would save this proxy's own handler as its fallback.
			context.GetColor = GetColorIfContains;


			// ColorGradients
			_getColorGradient = context.GetColorGradient;
			context.GetColorGradient = GetColorGradientIfContains;
		}

		/// <summary>
		/// Unregisters this color collection as a proxy providing colors or custom color drawing routines.
		/// </summary>
		/// <param name="context">The context from which the color collection will be unregistered.</param>
		public void UnregisterDrawProxy(DrawContext context)
		{
			// Restores the handlers saved by RegisterDrawProxy.
			context.GetColor = _getColor;
			context.GetColorGradient = _getColorGradient;
		}

		#region Colors
		private Color GetColorIfContains(eColor color)
		{
			Color colorValue = GetColor((int)color);
			// An empty color means this column has no override, so the previous handler answers.
			if (!colorValue.IsEmpty)
				return colorValue;

			return _getColor(color); 
		}
		#endregion

		#region ColorGradients
		private ColorGradient GetColorGradientIfContains(eColorGradient gradient)
		{
			// A null result means the gradient is not held here, so the previous handler is asked.
			ColorGradient colorGradient = _colorGradients.Lookup(gradient, false, true);
			if (colorGradient == null)
				colorGradient = _getColorGradient(gradient);

			return colorGradient;
		}
		#endregion
		#endregion


        #region Colors
		#region Other Methods
		protected override Color GetColorValue(eColor color)
		{
			return GetColor((int)color);
		}

		protected override void SetColorValue(eColor color, ref Color colorValue)
		{
			SetColor((int)color, colorValue);
		}
		#endregion
        #endregion


        #region ColorGradients
		#region Other Methods
		protected override ColorGradient GetColorGradient(eColorGradient gradientId)
		{
			return _colorGradients.Lookup(gradientId, true, false);
		}

		protected override void SetColorGradient(eColorGradient gradientId, ColorGradient gradient)
		{
			_colorGradients.AssignGradient(gradientId, gradient, true);
		}

		protected override bool Contains(eColorGradient gradientId)
		{
			return _colorGradients.ContainsGradient(gradientId);
		}
		#endregion
		#endregion

        #region Public methods
		/// <summary>
		/// Gets the color specified by the specified identifier.
		/// </summary>
		/// <param name="colorId">The identifier for the color to get.</param>
		/// <returns>The requested color or <see cref="Color.Empty">Color.Empty</see> if the color collection does not contain a color with the specified identifier.</returns>
		public Color GetColor(int colorId)
		{
			// Ids outside the range read as Color.Empty rather than throwing, unlike SetColor.
			if (colorId >= COLOR_FIRST_ID && colorId < COLOR_FIRST_ID + _colors.Length)
				return _colors[colorId - COLOR_FIRST_ID];

			return Color.Empty;
		}

		/// <summary>
		/// Sets the specified color.
		/// </summary>
		/// <param name="colorId">The identifier for the color to set.</param>
		/// <param name="colorValue">The color to set.</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="colorId"/> does not represent an existing color to set.</exception>
		public void SetColor(int colorId, Color colorValue)
		{
			if (colorId < COLOR_FIRST_ID || colorId >= COLOR_FIRST_ID + _colors.Length)
				throw new ArgumentOutOfRangeException("colorId", "Specified color does not represent an existing color to set");

			_colors[colorId - COLOR_FIRST_ID] = colorValue;

			// Every successful set notifies the owner, even if the value did not change.
			this.OnColorChanged(0);
		}


		/// <summary>
		/// Exposes if the color has been changed.
		/// </summary>
		/// <param name="changedColorId">The changed color id.</param>
		public void OnColorChanged(int changedColorId)
		{
			// A null callback is allowed, and changes then go unreported.
			if (_changeCallback != null)
				_changeCallback();			
		}

		/// <summary>
		/// Clears the overridden colors and gradients color.
		/// </summary>
		public override void Clear()
		{
			// Clears the base overrides first, then the gradient held by this style.
			base.Clear();

			this.NodesBackgroundColor.Clear();
		}
        #endregion
    }
}
