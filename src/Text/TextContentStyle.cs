/*
 * Describes node text colours for every combination of node state and treeview focus, as twelve
 * Color properties that each forward to GetColor or SetColor with a fixed id from 0 to 11. The
 * class stores nothing itself, so a subclass decides where the colours live and how ids are
 * checked. Enabled colours use ids 0 to 7, with each odd id holding the inactive-treeview twin of
 * the even id before it; disabled colours use ids 8 to 11. Write-only solid setters assign one
 * colour to a whole group at once, and Clear empties every id through them.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Drawing.Design;

namespace QuataVik.FlexibleTreeView.Text
{
    public abstract class TextContentStyle : IColorPalette
    {
        /// <summary>
        /// Ids passed in here are always the literals used by the properties below: 0 normal, 2
        /// selected, 4 focused, 6 hot in a focused treeview; 1, 3, 5 and 7 are their inactive
        /// twins; 8 to 11 are the disabled states.
        /// </summary>
        public abstract Color GetColor(int colorId);
        public abstract void SetColor(int colorId, Color colorValue);

        #region ColorEnabled

        [Description("Gets or sets the text color of the not selected, not focused and not hot node in the enabled and focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledColor
        {
            get { return this.GetColor(0); }
            set { this.SetColor(0, value); }
        }
        /// <summary>
        /// The designer serializer finds this private method by name and skips the property when it
        /// returns false, so an unset Color.Empty is not written out; each colour property has a
        /// twin of this method.
        /// </summary>
        private bool ShouldSerializeTextEnabledColor()
        {
            return !this.TextEnabledColor.IsEmpty;
        }

        [Description("Gets or sets the text color of the not selected, not focused and not hot node in the enabled and not focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledInactiveColor
        {
            get { return this.GetColor(1); }
            set { this.SetColor(1, value); }
        }
        private bool ShouldSerializeTextEnabledInactiveColor()
        {
            return !this.TextEnabledInactiveColor.IsEmpty;
        }

        [Description("Gets or sets the text color of the selected, not focused and not hot node in the enabled and focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledSelectedColor
        {
            get { return this.GetColor(2); }
            set { this.SetColor(2, value); }
        }
        private bool ShouldSerializeTextEnabledSelectedColor()
        {
            return !this.TextEnabledSelectedColor.IsEmpty;
        }

        [Description("Gets or sets the text color of the selected, not focused and not hot node in the enabled and not focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledSelectedInactiveColor
        {
            get { return this.GetColor(3); }
            set { this.SetColor(3, value); }
        }
        private bool ShouldSerializeTextEnabledSelectedInactiveColor()
        {
            return !this.TextEnabledSelectedInactiveColor.IsEmpty;
        }

        [Description("Gets or sets the text color of the selected, focused and not hot node in the enabled and focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledFocusedColor
        {
            get { return this.GetColor(4); }
            set { this.SetColor(4, value); }
        }
        private bool ShouldSerializeTextEnabledFocusedColor()
        {
            return !this.TextEnabledFocusedColor.IsEmpty;
        }

        [Description("Gets or sets the text color of the selected, focused and not hot node in the enabled and not focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledFocusedInactiveColor
        {
            get { return this.GetColor(5); }
            set { this.SetColor(5, value); }
        }
        private bool ShouldSerializeTextEnabledFocusedInactiveColor()
        {
            return !this.TextEnabledFocusedInactiveColor.IsEmpty;
        }

        [Description("Gets or sets the text color of the not selected, not focused and hot node in the enabled and focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledHotColor
        {
            get { return this.GetColor(6); }
            set { this.SetColor(6, value); }
        }
        private bool ShouldSerializeTextEnabledHotColor()
        {
            return !this.TextEnabledHotColor.IsEmpty;
        }

        [Description("Gets or sets the text color of the not selected, not focused and hot node in the enabled and not focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledHotInactiveColor
        {
            get { return this.GetColor(7); }
            set { this.SetColor(7, value); }
        }
        private bool ShouldSerializeTextEnabledHotInactiveColor()
        {
            return !this.TextEnabledHotInactiveColor.IsEmpty;
        }

        /// <summary>
        /// Write-only and hidden from the property grid and serializer, since the four colours it
        /// sets persist through their own properties. Setting it to Red calls SetColor with ids 0,
        /// 6, 2 and 4; the inactive ids 1, 3, 5 and 7 keep their values.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color TextEnabledSolidColor
        {
            set
            {
                this.TextEnabledColor = value;
                this.TextEnabledHotColor = value;
                this.TextEnabledSelectedColor = value;
                this.TextEnabledFocusedColor = value;
            }
        }
        /// <summary>
        /// Counterpart of TextEnabledSolidColor for the unfocused treeview, writing ids 1, 7, 3 and
        /// 5 and leaving the focused-treeview ids untouched.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color TextEnabledInactiveSolidColor
        {
            set
            {
                this.TextEnabledInactiveColor = value;
                this.TextEnabledHotInactiveColor = value;
                this.TextEnabledSelectedInactiveColor = value;
                this.TextEnabledFocusedInactiveColor = value;
            }
        }

        #endregion

        #region ColorDisabled

        /// <summary>
        /// The disabled group has no inactive twins, so the same four ids, 8 to 11, serve whether
        /// or not the treeview has focus.
        /// </summary>
        [Description("Gets or sets the text color of the not selected, not focused, not hot and disabled node in the enabled and focused treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextDisabledColor
        {
            get { return this.GetColor(8); }
            set { this.SetColor(8, value); }
        }
        private bool ShouldSerializeTextDisabledColor()
        {
            return !this.TextDisabledColor.IsEmpty;
        }

        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextDisabledSelectedColor
        {
            get { return this.GetColor(9); }
            set { this.SetColor(9, value); }
        }
        private bool ShouldSerializeTextDisabledSelectedColor()
        {
            return !this.TextDisabledSelectedColor.IsEmpty;
        }

        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextDisabledFocusedColor
        {
            get { return this.GetColor(10); }
            set { this.SetColor(10, value); }
        }
        private bool ShouldSerializeTextDisabledFocusedColor()
        {
            return !this.TextDisabledFocusedColor.IsEmpty;
        }

        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextDisabledHotColor
        {
            get { return this.GetColor(11); }
            set { this.SetColor(11, value); }
        }
        private bool ShouldSerializeTextDisabledHotColor()
        {
            return !this.TextDisabledHotColor.IsEmpty;
        }

        /// <summary>
        /// Writes ids 8, 11, 9 and 10; together with the two enabled solid setters this covers all
        /// twelve ids exactly once.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color TextDisabledSolidColor
        {
            set
            {
                this.TextDisabledColor = value;
                this.TextDisabledHotColor = value;
                this.TextDisabledSelectedColor = value;
                this.TextDisabledFocusedColor = value;
            }
        }

        #endregion

        public void OnColorChanged(int changedColorId)
        {
        }

        /// <summary>
        /// Resets every id from 0 to 11 to Color.Empty through the three solid setters, after which
        /// every ShouldSerialize method returns false and nothing from this style is persisted.
        /// Subclasses may override it to clear further state.
        /// </summary>
        public virtual void Clear()
        {
            // Ids 0, 6, 2 and 4.
            this.TextEnabledSolidColor = Color.Empty;
            // Ids 1, 7, 3 and 5.
            this.TextEnabledInactiveSolidColor = Color.Empty;
            // Ids 8, 11, 9 and 10.
            this.TextDisabledSolidColor = Color.Empty;
        }
    }
}
