using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Rendering;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Drawing;
namespace QuataVik.FlexibleTreeView
{
	/// <summary>
	/// Represents a pair of styles that`re applied to text elements.
	/// </summary>
	/// <remarks>
	/// Style is one of these values - 
	/// <see cref="FlexibleTreeView.NodeCollection.Node"/>, 
	/// <see cref="TextBox"/>, 
	/// <see cref="FlexibleTreeView.NodesSummaryItemsCollection"/> and 
	/// <see cref="FlexibleTreeView.TreeviewSummaryItemsCollection"/>.
	/// </remarks>
	public abstract class TextContentStyle : StyleBase
	{
		/// <summary>
		/// The editor is named by an assembly-qualified string, so this assembly needs no
		/// compile-time reference to the design assembly. The name, version and key token must
		/// match that assembly exactly for the designer to load the editor.
		/// </summary>
		private const string ColorEditorTypeName = "QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811";

		/// <summary>
		/// Gets the color based on color id.
		/// </summary>
		public abstract Color GetColor(int pColorId);
		/// <summary>
		/// Sets the color with a specific identifier.
		/// </summary>
		public abstract void SetColor(int pColorId, Color pColorValue);

		#region Enabled

		#region Text

		/// <summary>
		/// Gets or sets the text color of the not selected, not focused and not hot node in the <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		[Description("Gets or sets the text color of the not selected, not focused and not hot node in the enabled and focused treeview.")]
		public Color TextEnabledColor
		{
			// Each color property owns one fixed id: ids 0 to 7 are enabled states and 8 to 11 are
			// disabled states. Ids must stay unique and agree with the GetColor/SetColor
			// implementations, or two properties would share one stored color.
			get { return this.GetColor(0); }
			set { this.SetColor(0, value); }
		}
		/// <summary>
		/// The designer finds ShouldSerialize methods by name through reflection, so renaming
		/// either this or the property breaks the pairing. Color.Empty counts as unset, so only
		/// colors that were set are written.
		/// </summary>
		private bool ShouldSerializeTextEnabledColor()
		{
			return !this.TextEnabledColor.IsEmpty;
		}

		/// <summary>
		/// Gets or sets the text color of the not selected, not focused and not hot node in the <see cref="FlexibleTreeView.Enabled"/> and <b>not</b> <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		[Description("Gets or sets the text color of the not selected, not focused and not hot node in the enabled and not focused treeview.")]
		public Color TextEnabledInactiveColor
		{
			get { return this.GetColor(1); }
			set { this.SetColor(1, value); }
		}
		private bool ShouldSerializeTextEnabledInactiveColor()
		{
			return !this.TextEnabledInactiveColor.IsEmpty;
		}

		/// <summary>
		/// Gets or sets the text color of the selected, not focused and not hot node in the <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		[Description("Gets or sets the text color of the selected, not focused and not hot node in the enabled and focused treeview.")]
		public Color TextEnabledSelectedColor
		{
			get { return this.GetColor(2); }
			set { this.SetColor(2, value); }
		}
		private bool ShouldSerializeTextEnabledSelectedColor()
		{
			return !this.TextEnabledSelectedColor.IsEmpty;
		}

		/// <summary>
		/// Gets or sets the text color of the selected, not focused and not hot node in the <see cref="FlexibleTreeView.Enabled"/> and <b>not</b> <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		[Description("Gets or sets the text color of the selected, not focused and not hot node in the enabled and not focused treeview.")]
		public Color TextEnabledSelectedInactiveColor
		{
			get { return this.GetColor(3); }
			set { this.SetColor(3, value); }
		}
		private bool ShouldSerializeTextEnabledSelectedInactiveColor()
		{
			return !this.TextEnabledSelectedInactiveColor.IsEmpty;
		}

		/// <summary>
		/// Gets or sets the text color of the selected, focused and not hot node in the <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		[Description("Gets or sets the text color of the selected, focused and not hot node in the enabled and focused treeview.")]
		public Color TextEnabledFocusedColor
		{
			get { return this.GetColor(4); }
			set { this.SetColor(4, value); }
		}
		private bool ShouldSerializeTextEnabledFocusedColor()
		{
			return !this.TextEnabledFocusedColor.IsEmpty;
		}

		/// <summary>
		/// Gets or sets the text color of the selected, focused and not hot node in the <see cref="FlexibleTreeView.Enabled"/> and <b>not</b> <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		[Description("Gets or sets the text color of the selected, focused and not hot node in the enabled and not focused treeview.")]
		public Color TextEnabledFocusedInactiveColor
		{
			get { return this.GetColor(5); }
			set { this.SetColor(5, value); }
		}
		private bool ShouldSerializeTextEnabledFocusedInactiveColor()
		{
			return !this.TextEnabledFocusedInactiveColor.IsEmpty;
		}

		#endregion

		#region Text | Hot

		/// <summary>
		/// Gets or sets the text color of the not selected, not focused and hot node in the <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		[Description("Gets or sets the text color of the not selected, not focused and hot node in the enabled and focused treeview.")]
		public Color TextEnabledHotColor
		{
			get { return this.GetColor(6); }
			set { this.SetColor(6, value); }
		}
		private bool ShouldSerializeTextEnabledHotColor()
		{
			return !this.TextEnabledHotColor.IsEmpty;
		}

		/// <summary>
		/// Gets or sets the text color of the not selected, not focused and hot node in the <see cref="FlexibleTreeView.Enabled"/> and <b>not</b> <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		[Description("Gets or sets the text color of the not selected, not focused and hot node in the enabled and not focused treeview.")]
		public Color TextEnabledHotInactiveColor
		{
			get { return this.GetColor(7); }
			set { this.SetColor(7, value); }
		}
		private bool ShouldSerializeTextEnabledHotInactiveColor()
		{
			return !this.TextEnabledHotInactiveColor.IsEmpty;
		}
		#endregion

		#region Text | Solid 

		/// <summary>
		/// Sets the text color in <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color TextEnabledSolidColor
		{
			set
			{
				// This setter is write-only, hidden from the property grid and never serialized,
				// so it adds no duplicate output. It goes through the individual setters so that
				// SetColor runs for ids 0, 6, 2 and 4. The inactive colors are left unchanged.
				this.TextEnabledColor = value;
				this.TextEnabledHotColor = value;
				this.TextEnabledSelectedColor = value;
				this.TextEnabledFocusedColor = value;
			}
		}


		/// <summary>
		/// Sets the text color in <see cref="FlexibleTreeView.Enabled"/> and <b>not</b> <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color TextEnabledInactiveSolidColor
		{
			set
			{
				// These cover ids 1, 7, 3 and 5, the inactive counterparts of
				// TextEnabledSolidColor.
				this.TextEnabledInactiveColor = value;
				this.TextEnabledHotInactiveColor = value;
				this.TextEnabledSelectedInactiveColor = value;
				this.TextEnabledFocusedInactiveColor = value;
			}
		}

		#endregion

		#endregion

		#region Disabled

		#region Text

		/// <summary>
		/// Gets or sets the text color of the not selected, not focused, not hot and disabled node in the <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		[Description("Gets or sets the text color of the not selected, not focused, not hot and disabled node in the enabled and focused treeview.")]
		public Color TextDisabledColor
		{
			get { return this.GetColor(8); }
			set { this.SetColor(8, value); }
		}
		private bool ShouldSerializeTextDisabledColor()
		{
			return !this.TextDisabledColor.IsEmpty;
		}
		/// <summary>
		/// Gets or sets the text color of the selected, not focused, not hot and disabled node in the <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		public Color TextDisabledSelectedColor
		{
			get { return this.GetColor(9); }
			set { this.SetColor(9, value); }
		}
		private bool ShouldSerializeTextDisabledSelectedColor()
		{
			return !this.TextDisabledSelectedColor.IsEmpty;
		}
		/// <summary>
		/// Gets or sets the text color of the selected, focused, not hot and disabled node in the <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		public Color TextDisabledFocusedColor
		{
			get { return this.GetColor(10); }
			set { this.SetColor(10, value); }
		}
		private bool ShouldSerializeTextDisabledFocusedColor()
		{
			return !this.TextDisabledFocusedColor.IsEmpty;
		}

		#endregion

		#region Text | Hot

		/// <summary>
		/// Gets or sets the text color of the not selected, not focused and hot and disabled node in the <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Editor(ColorEditorTypeName, typeof(UITypeEditor))]
		public Color TextDisabledHotColor
		{
			get { return this.GetColor(11); }
			set { this.SetColor(11, value); }
		}
		private bool ShouldSerializeTextDisabledHotColor()
		{
			return !this.TextDisabledHotColor.IsEmpty;
		}
		#endregion

		#region Text | Solid

		/// <summary>
		/// Sets the text color in not <see cref="FlexibleTreeView.Enabled"/> and <see cref="FlexibleTreeView.Focused"/> treeview.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color TextDisabledSolidColor
		{
			set
			{
				// These cover ids 8, 11, 9 and 10. There are no inactive disabled colors, so this
				// one setter covers every disabled id.
				this.TextDisabledColor = value;
				this.TextDisabledHotColor = value;
				this.TextDisabledSelectedColor = value;
				this.TextDisabledFocusedColor = value;
			}
		}

		#endregion

		#endregion

		#region IClusterCommonMethods Member
		/// <summary>
		/// Is called when the color with a specific identifier changes.
		/// </summary>
		public void OnColorChanged(int pChangedColorId)
		{
		}

		/// <summary>
		/// Returns all colors into their default values.
		/// </summary>
		public virtual void Clear()
		{
			// Together the three solid setters reach all twelve ids, 0 to 11, and reset each one
			// to Color.Empty. A new color id must also be added to a solid setter, or Clear will
			// leave it untouched.
			this.TextEnabledSolidColor = Color.Empty;
			this.TextEnabledInactiveSolidColor = Color.Empty;
			this.TextDisabledSolidColor = Color.Empty;
		}

		#endregion
	}
}
