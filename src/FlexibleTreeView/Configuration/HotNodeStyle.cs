/*
 * Exposes a tree view's hot-node look as properties that the designer can edit. The two border
 * colors and the two background gradients are not stored here. Each getter and setter forwards to
 * the owning control's Colors table, keyed by eColor or eColorGradient, so a change is seen by any
 * other code that reads that table. Only the HotTrack flag lives in this object. The private
 * ShouldSerialize methods let the designer leave unset colors out of generated code.
 */
namespace QuataVik.FlexibleTreeView
{
	using System;
	using System.ComponentModel;

	public sealed class HotNodeStyle
	{
        #region Fields
        /// <summary>
        /// Every color property reads and writes this owner's Colors table, so the owner must be
        /// non-null before any of them is used.
        /// </summary>
        private FlexibleTreeView owner;
        /// <summary>
        /// Starts false, which matches the DefaultValue on HotTrack, so the designer writes this
        /// flag only when it is true.
        /// </summary>
        private bool hotTrack;
        #endregion
        
        #region Construct
        /// <summary>
        /// Internal, so only this assembly creates instances. The owner passed in is kept for the
        /// object's whole life.
        /// </summary>
        internal HotNodeStyle(FlexibleTreeView owner)
		{
            this.owner = owner;
        }
        #endregion

        #region Public

        #region HotNodeStyle
        [Description("Gets or sets the border color of the hot node in the enabled and focused treeview.")]
		[Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=1.2.1.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
		public System.Drawing.Color BorderEnabledColor
		{
            get { return owner.Colors[eColor.HotNodeBorder]; }
            set { owner.Colors[eColor.HotNodeBorder] = value; }
		}

        /// <summary>
        /// The designer finds this method by the property's name. Returning false for Color.Empty
        /// keeps an unset border color out of the generated code.
        /// </summary>
        private bool ShouldSerializeBorderEnabledColor()
        {
            return !this.BorderEnabledColor.IsEmpty;
        }
		#endregion

        #region HotNodeStyle.EnabledInactive
        [Description("Gets or sets the border color of the hot node in the enabled and not focused treeview.")]
		[Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=1.2.1.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
		public System.Drawing.Color BorderEnabledInactiveColor
		{
            get { return owner.Colors[eColor.HotNodeBorderInactive]; }
            set { owner.Colors[eColor.HotNodeBorderInactive] = value; }
		}

        private bool ShouldSerializeBorderEnabledInactiveColor()
        {
            return !this.BorderEnabledInactiveColor.IsEmpty;
        }
		#endregion

        #region BackgroundEnabledStyle
        [Description("Gets or sets the background color of the hot node in the enabled and focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=1.2.1.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColorGradient BackgroundEnabledColor
		{
            get { return owner.Colors.Gradients.GetCopy(eColorGradient.HotNodeBkgnd); }
            set { owner.Colors.Gradients.Set(eColorGradient.HotNodeBkgnd, value); }
		}

        /// <summary>
        /// Both checks must pass before anything is written. The owner must hold a stored entry for
        /// this gradient, and the value read back must not be empty.
        /// </summary>
        private bool ShouldSerializeBackgroundEnabledColor()
        {
            return owner.Colors.Gradients.HasValue(eColorGradient.HotNodeBkgnd) && !this.BackgroundEnabledColor.IsEmpty;
        }
		#endregion

        #region BackgroundEnabledInactiveStyle
        [Description("Gets or sets the background color of the hot node in the enabled and not focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=1.2.1.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColorGradient BackgroundEnabledInactiveColor
		{
            get { return owner.Colors.Gradients.GetCopy(eColorGradient.HotNodeBkgndInactive); }
            set { owner.Colors.Gradients.Set(eColorGradient.HotNodeBkgndInactive, value); }
		}

        private bool ShouldSerializeBackgroundEnabledInactiveColor()
        {
            return owner.Colors.Gradients.HasValue(eColorGradient.HotNodeBkgndInactive) && !this.BackgroundEnabledInactiveColor.IsEmpty;
        }
		#endregion

        #region HotTrack
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether the hot node change in appearance when the mouse passes over them.")]
        public bool HotTrack
        {
            get { return hotTrack; }
            set { hotTrack = value; }
        }
        #endregion

        #endregion
    }
}
