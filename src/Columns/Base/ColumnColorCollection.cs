using System.Drawing;
using System;
using System.Linq;
using QuataVik.FlexibleTreeView.Themes;
using System.ComponentModel;
using System.Drawing.Design;

namespace QuataVik.FlexibleTreeView.Columns.Base
{
	/// <summary>
	/// Base for a column's color set. The properties only map each color to an eColor or
	/// eColorGradient id, and derived classes store the values. Color.Empty and an empty gradient
	/// both mean "not set", and neither is written by the designer.
	/// </summary>
	public abstract class ColumnColorCollection
	{
		/// <summary>
		/// Gets the specified color value.
		/// </summary>
		/// <param name="color">The color id.</param>
		/// <returns>The color value.</returns>
		protected abstract Color GetColorValue(eColor color);
		
		/// <summary>
		/// Sets the specified color value.
		/// </summary>
		/// <param name="color">The color id.</param>
		/// <param name="colorValue">The color value.</param>
		protected abstract void SetColorValue(eColor color, ref Color colorValue);

		/// <summary>
		/// Gets the specified color gradient.
		/// </summary>
		/// <param name="gradientId">The gradient id.</param>
		/// <returns>The color gradient.</returns>
		protected abstract ColorGradient GetColorGradient(eColorGradient gradientId);
		
		/// <summary>
		/// Sets the specified color gradient.
		/// </summary>
		/// <param name="gradientId">The gradient id.</param>
		/// <param name="gradient">The color gradient.</param>
		protected abstract void SetColorGradient(eColorGradient gradientId, ColorGradient gradient);

		/// <summary>
		/// Determines whether the specified gradient object has color gradient.
		/// </summary>
		/// <param name="gradientId">The gradient id.</param>
		/// <returns>true if the specified gradient object has color gradient; false otherwise</returns>
		protected abstract bool Contains(eColorGradient gradientId);

        #region Colors
		/// <summary>
		/// Gets or sets the column's header text color in the enabled treeview.
		/// </summary>
		[Description("Gets or sets the column's header text color in the enabled treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public Color TextEnabled
		{
			// Each color property reads and writes only through its own id. Two properties sharing
			// an id would overwrite each other.
			get { return GetColorValue(eColor.ColumnHeaderTextEnabled); }
			set { SetColorValue(eColor.ColumnHeaderTextEnabled, ref value); }
		}

		/// <summary>
		/// Found by name through the designer's ShouldSerialize&lt;Property&gt; convention, so it
		/// must stay private and keep the property's exact name. Only non-empty colors are written,
		/// so an unset color stays out of designer code.
		/// </summary>
		private bool ShouldSerializeTextEnabled()
		{
			return (!this.TextEnabled.IsEmpty);
		}

		/// <summary>
		/// Gets or sets the column's header text color in the disabled treeview.
		/// </summary>
		[Description("Gets or sets the column's header text color in the disabled treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public Color TextDisabled
		{
			get { return GetColorValue(eColor.ColumnHeaderTextDisabled); }
			set { SetColorValue(eColor.ColumnHeaderTextDisabled, ref value); }
		}

		private bool ShouldSerializeTextDisabled()
		{
			return (!this.TextDisabled.IsEmpty);
		}

		/// <summary>
		/// Gets or sets the column's header border color in the enabled treeview.
		/// </summary>
		[Description("Gets or sets the column's header border color in the enabled treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public Color BorderEnabled
		{
			get { return GetColorValue(eColor.ColumnHeaderBorderEnabled); }
			set { SetColorValue(eColor.ColumnHeaderBorderEnabled, ref value); }
		}

		private bool ShouldSerializeBorderEnabled()
		{
			return (!this.BorderEnabled.IsEmpty);
		}

		/// <summary>
		/// Gets or sets the column's header background color in the enabled treeview.
		/// </summary>
		[Description("Gets or sets the column's header background color in the enabled treeview."), TypeConverter(typeof(ExpandableObjectConverter)), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColorGradient BackgroundEnabled
		{
			// With Content visibility the designer writes the gradient's members onto the existing
			// instance instead of assigning a new one. ExpandableObjectConverter lets the property
			// grid expand those members.
			get { return GetColorGradient(eColorGradient.ColumnHeaderBkgndEnabled); }
			set { SetColorGradient(eColorGradient.ColumnHeaderBkgndEnabled, value); }
		}

		/// <summary>
		/// Same convention as the color checks, applied to a gradient.
		/// </summary>
		private bool ShouldSerializeBackgroundEnabled()
		{
			// Reads the gradient only when the derived storage reports it under this id. Otherwise
			// it returns false without touching the getter.
			if (this.Contains(eColorGradient.ColumnHeaderBkgndEnabled))
			{
				return (!this.BackgroundEnabled.IsEmpty);
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Gets or sets the header text color of the column under cursor in the enabled treeview.
		/// </summary>
		[Description("Gets or sets the header text color of the column under cursor in the enabled treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public Color TextEnabledHot
		{
			get { return GetColorValue(eColor.ColumnHeaderTextEnabledHot); }
			set { SetColorValue(eColor.ColumnHeaderTextEnabledHot, ref value); }
		}

		private bool ShouldSerializeTextEnabledHot()
		{
			return (!this.TextEnabledHot.IsEmpty);
		}

		/// <summary>
		/// Gets or sets the header border color of the column under cursor in the enabled treeview.
		/// </summary>
		[Description("Gets or sets the header border color of the column under cursor in the enabled treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public Color BorderEnabledHot
		{
			get { return GetColorValue(eColor.ColumnHeaderBorderEnabledHot); }
			set { SetColorValue(eColor.ColumnHeaderBorderEnabledHot, ref value); }
		}

		private bool ShouldSerializeBorderEnabledHot()
		{
			return (!this.BorderEnabledHot.IsEmpty);
		}

		/// <summary>
		/// Gets or sets the header background color of the column under cursor in the enabled treeview.
		/// </summary>
		[Description("Gets or sets the header background color of the column under cursor in the enabled treeview."), TypeConverter(typeof(ExpandableObjectConverter)), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColorGradient BackgroundEnabledHot
		{
			get { return GetColorGradient(eColorGradient.ColumnHeaderBkgndEnabledHot); }
			set { SetColorGradient(eColorGradient.ColumnHeaderBkgndEnabledHot, value); }
		}

		private bool ShouldSerializeBackgroundEnabledHot()
		{
			if (this.Contains(eColorGradient.ColumnHeaderBkgndEnabledHot))
			{
				return (!this.BackgroundEnabledHot.IsEmpty);
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Gets or sets the header text color of the clicked column in the enabled treeview.
		/// </summary>
		[Description("Gets or sets the header text color of the clicked column in the enabled treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public Color TextEnabledPressed
		{
			get { return GetColorValue(eColor.ColumnHeaderTextEnabledPressed); }
			set { SetColorValue(eColor.ColumnHeaderTextEnabledPressed, ref value); }
		}

		private bool ShouldSerializeTextEnabledPressed()
		{
			return (!this.TextEnabledPressed.IsEmpty);
		}

		/// <summary>
		/// Gets or sets the header border color of the clicked column in the enabled treeview.
		/// </summary>
		[Description("Gets or sets the header border color of the clicked column in the enabled treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public Color BorderEnabledPressed
		{
			get { return GetColorValue(eColor.ColumnHeaderBorderEnabledPressed); }
			set { SetColorValue(eColor.ColumnHeaderBorderEnabledPressed, ref value); }
		}

		private bool ShouldSerializeBorderEnabledPressed()
		{
			return (!this.BorderEnabledPressed.IsEmpty);
		}

		/// <summary>
		/// Gets or sets the header background color of the clicked column in the enabled treeview.
		/// </summary>
		[Description("Gets or sets the header background color of the clicked column in the enabled treeview."), TypeConverter(typeof(ExpandableObjectConverter)), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColorGradient BackgroundEnabledPressed
		{
			get { return GetColorGradient(eColorGradient.ColumnHeaderBkgndEnabledPressed); }
			set { SetColorGradient(eColorGradient.ColumnHeaderBkgndEnabledPressed, value); }
		}

		private bool ShouldSerializeBackgroundEnabledPressed()
		{
			if (this.Contains(eColorGradient.ColumnHeaderBkgndEnabledPressed))
			{
				return (!this.BackgroundEnabledPressed.IsEmpty);
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Gets or sets the horizontal line color that's divides every node.
		/// </summary>
		[Description("Gets or sets the horizontal line color that's divides every node."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public Color NodeSeparatorLine
		{
			get { return GetColorValue(eColor.ColumnNodeSeparatorLine); }
			set { SetColorValue(eColor.ColumnNodeSeparatorLine, ref value); }
		}

		private bool ShouldSerializeNodeSeparatorLine()
		{
			return (!this.NodeSeparatorLine.IsEmpty);
		}        
        #endregion



		/// <summary>
		/// Resets every color to Color.Empty and empties every gradient, so each ShouldSerialize
		/// check above then returns false. Derived classes can override this to reset extra state.
		/// </summary>
		public virtual void Clear()
		{
			// Assigns through the properties so every reset goes through SetColorValue, the same
			// path a normal assignment takes.
			this.TextEnabled = Color.Empty;
			this.TextEnabledHot = Color.Empty;
			this.TextEnabledPressed = Color.Empty;
			this.TextDisabled = Color.Empty;
			this.NodeSeparatorLine = Color.Empty;
			this.BorderEnabled = Color.Empty;
			this.BorderEnabledHot = Color.Empty;
			this.BorderEnabledPressed = Color.Empty;
			// The gradients are cleared in place on the instances the getters return, without
			// calling SetColorGradient. So GetColorGradient must return an object for each of
			// these three ids, because a null would throw here.
			this.BackgroundEnabled.Clear();
			this.BackgroundEnabledHot.Clear();
			this.BackgroundEnabledPressed.Clear();
		}
	}
}
