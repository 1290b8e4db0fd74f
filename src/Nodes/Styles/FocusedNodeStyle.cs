using System.ComponentModel;
using System.Diagnostics;

namespace QuataVik.FlexibleTreeView.Nodes.Styles {
    using System.Drawing;

    using QuataVik.FlexibleTreeView.Themes;

    /// <summary>
    /// Defines appearance of the focused node in the FlexibleTreeView.
    /// </summary>
    public sealed class FocusedNodeStyle {
        /// <summary>
        /// TreeView item.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FlexibleTreeView tvw;

        /// <summary>
        /// Font of the focused node.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Font fntFont;

        /// <summary>
        /// Focus rectangle shift size in pixels inside the focused node bounds.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int iFocusRectShift = 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="FocusedNodeStyle"/> class.
        /// </summary>
        /// <param name="treeView">
        /// TreeView item associated 
        /// with the focused node style.
        /// </param>
        internal FocusedNodeStyle(FlexibleTreeView treeView) {
            // The style keeps only the font and the shift itself. Every color and gradient is read
            // from and written to the tree view's shared tables, so the tree view passed here must
            // be non-null before any property is touched.
            this.tvw = treeView;
        }

        #region Font

        /// <summary>
        /// Gets or sets the font of the focused node.
        /// </summary>
        [Description( "Gets or sets the font of the focused node." )]
        [DefaultValue( null )]
        public Font Font {
            get {
                return this.fntFont;
            }

            set {
                // Font does not overload the equality operators, so this is a reference
                // comparison. Assigning a distinct but identical Font still triggers a repaint,
                // and assigning the same instance again does nothing.
                if( this.fntFont != value ) {
                    this.fntFont = value;
                    // A font change asks for FullRepaint, whereas the shift change below asks only
                    // for ViewUpdate.
                    this.tvw.FullRepaint();
                }
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.FocusedNodeStyle.Font"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property is not null, otherwise false.
        /// </returns>
        private bool ShouldSerializeFont() {
            // Only a font that is actually set is written by the designer. Null, which is also the
            // declared default, is left out.
            return ( this.Font != null );
        }

        #endregion Font

        #region Focus rectangle

        #region ForegroundColor

        /// <summary>
        /// Gets or sets the focus rectangle foreground color.
        /// </summary>
        [Description( "Gets or sets the focus rectangle foreground color." )]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color FocusRectForegroundColor {
            get {
                // The value lives in the tree view's color table under FocusRectForeground, not in
                // this object, so it is shared with anything else reading that entry.
                return this.tvw.Colors[eColor.FocusRectForeground];
            }

            set {
                // No repaint is requested here, unlike Font and FocusRectShift. Any refresh
                // depends on the color table's indexer.
                this.tvw.Colors[eColor.FocusRectForeground] = value;
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.FocusedNodeStyle.FocusRectForegroundColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeFocusRectForegroundColor() {
            // Color.Empty means the color is not set, and such a color is not persisted. A
            // transparent color built from ARGB values still differs from Color.Empty under Color
            // equality, so it is persisted.
            return ( this.FocusRectForegroundColor != Color.Empty );
        }

        #endregion ForegroundColor

        #region BackgroundColor

        /// <summary>
        /// Gets or sets the focus rectangle background color.
        /// </summary>
        [Description("Gets or sets the focus rectangle background color.")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color FocusRectBackgroundColor {
            get {
                // The value is stored under FocusRectBkgnd in the shared color table.
                return this.tvw.Colors[eColor.FocusRectBkgnd];
            }

            set {
                this.tvw.Colors[eColor.FocusRectBkgnd] = value;
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.FocusedNodeStyle.FocusRectBackgroundColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeFocusRectBackgroundColor() {
            // The color is persisted only when it differs from Color.Empty.
            return (this.FocusRectBackgroundColor != Color.Empty);
        }

        #endregion BackgroundColor

        #region FocusRectShift

        /// <summary>
        /// Gets or sets the focus rectangle shift size in pixels inside the focused node bounds.
        /// </summary>
        [Description("Gets or sets the focus rectangle shift size in pixels inside the focused node bounds.")]
        [DefaultValue(2)]
        public int FocusRectShift {
            get {
                return this.iFocusRectShift;
            }

            set {
                // Negative shifts are stored as 0. For example, setting -3 leaves the property at
                // 0.
                if(value < 0)
                    value = 0;
                // The comparison runs after clamping, so setting -5 while the value is already 0
                // causes no update.
                if(this.iFocusRectShift != value) {
                    this.iFocusRectShift = value;
                    // There is no ShouldSerialize method for this property. The designer relies on
                    // DefaultValue(2), which must stay equal to the field initializer and to the
                    // value Clear restores.
                    this.tvw.ViewUpdate();
                }
            }
        }

        #endregion FocusRectShift

        #endregion Focus rectangle
        #region Enabled and the focused TreeView

        #region BorderColor

        /// <summary>
        /// Gets or sets the border color of the focused node
        /// in the enabled and focused treeview.
        /// </summary>
        [Description( "Gets or sets the border color of the focused node in the enabled and focused treeview." )]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color BorderEnabledColor {
            get {
                // The value is stored under FocusedNodeBorder in the shared color table. The two
                // border properties below use their own separate entries.
                return this.tvw.Colors[eColor.FocusedNodeBorder];
            }

            set {
                this.tvw.Colors[eColor.FocusedNodeBorder] = value;
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.FocusedNodeStyle.BorderEnabledColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBorderEnabledColor() {
            // Color.Empty counts as unset and is not persisted.
            return ( this.BorderEnabledColor != Color.Empty );
        }

        #endregion BorderColor

        #region InactiveBorderColor

        /// <summary>
        /// Gets or sets the border color of the focused node
        /// in the enabled and not focused treeview.
        /// </summary>
        [Description( "Gets or sets the border color of the focused node in the enabled and not focused treeview." )]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color BorderEnabledInactiveColor {
            get {
                return this.tvw.Colors[eColor.FocusedNodeBorderInactive];
            }

            set {
                this.tvw.Colors[eColor.FocusedNodeBorderInactive] = value;
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.FocusedNodeStyle.BorderEnabledInactiveColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBorderEnabledInactiveColor() {
            return ( this.BorderEnabledInactiveColor != Color.Empty );
        }

        #endregion InactiveBorderColor

        #region DisabledBorderColor

        /// <summary>
        /// Gets or sets the border color of the focused and disabled node.
        /// </summary>
        [Description( "Gets or sets the border color of the focused and disabled node." )]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color BorderDisabledColor {
            get {
                return this.tvw.Colors[eColor.FocusedDisabledNodeBorder];
            }

            set {
                this.tvw.Colors[eColor.FocusedDisabledNodeBorder] = value;
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.FocusedNodeStyle.BorderDisabledColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBorderDisabledColor() {
            return ( this.BorderDisabledColor != Color.Empty );
        }

        #endregion DisabledBorderColor

        #region BackgroundColor

        /// <summary>
        /// Gets or sets the background color of the focused node
        /// in the enabled and focused treeview.
        /// </summary>
        [Description( "Gets or sets the background color of the focused node in the enabled and focused treeview." )]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public ColorGradient BackgroundEnabledColor {
            get {
                // The gradient object is obtained from the tree view's gradient table, not held
                // here. Clear empties the returned object in place rather than assigning a new
                // one.
                return this.tvw.Colors.Gradients.Lookup(eColorGradient.FocusedNodeBkgnd, true, false);
            }

            set {
                // Setting the property hands the value to the gradient table instead of storing it
                // in this style.
                this.tvw.Colors.Gradients.AssignGradient(eColorGradient.FocusedNodeBkgnd, value, true);
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.FocusedNodeStyle.BackgroundEnabledColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBackgroundEnabledColor() {
            // The table is checked first. A gradient is persisted only when the table holds an
            // entry for this key and that entry is not empty, so a missing key yields false
            // without reading the property.
            if(this.tvw.Colors.Gradients.ContainsGradient(eColorGradient.FocusedNodeBkgnd))
                return !BackgroundEnabledColor.IsEmpty;
            return false;
        }

        #endregion BackgroundColor

        #region BackgroundInactiveColor

        /// <summary>
        /// Gets or sets the background color of the focused node
        /// in the enabled and not focused treeview.
        /// </summary>
        [Description( "Gets or sets the background color of the focused node in the enabled and not focused treeview." )]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public ColorGradient BackgroundEnabledInactiveColor {
            get {
                // Stored under FocusedNodeBkgndInactive, separate from the focused-view gradient
                // above.
                return this.tvw.Colors.Gradients.Lookup(eColorGradient.FocusedNodeBkgndInactive, true, false);
            }

            set {
                this.tvw.Colors.Gradients.AssignGradient(eColorGradient.FocusedNodeBkgndInactive, value, true);
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.FocusedNodeStyle.BackgroundEnabledInactiveColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBackgroundEnabledInactiveColor() {
            // This follows the same rule as the focused background: the entry must exist in the
            // table and be non-empty.
            if(this.tvw.Colors.Gradients.ContainsGradient(eColorGradient.FocusedNodeBkgndInactive))
                return !BackgroundEnabledInactiveColor.IsEmpty;
            return false;
        }

        #endregion BackgroundInactiveColor

        #region DisabledBackgroundColor

        /// <summary>
        /// Gets or sets the background color of the focused and disabled node.
        /// </summary>
        [Description( "Gets or sets the background color of the focused and disabled node." )]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public ColorGradient BackgroundDisabledColor
        {
            get
            {
                // Stored under FocusedDisabledNodeBkgnd in the gradient table.
                return this.tvw.Colors.Gradients.Lookup(eColorGradient.FocusedDisabledNodeBkgnd, true, false);
            }

            set
            {
                this.tvw.Colors.Gradients.AssignGradient(eColorGradient.FocusedDisabledNodeBkgnd, value, true);
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.FocusedNodeStyle.BackgroundDisabledColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBackgroundDisabledColor()
        {
            // This is persisted only when the table has an entry for this key and that entry is
            // not empty.
            if (this.tvw.Colors.Gradients.ContainsGradient(eColorGradient.FocusedDisabledNodeBkgnd))
                return !BackgroundDisabledColor.IsEmpty;
            return false;
        }

        #endregion DisabledBackgroundColor

        #endregion Enabled and the focused TreeView

        #region Clear

        /// <summary>
        /// Sets all colors of the style to empty.
        /// </summary>
        public void Clear() {
            // The resets below are bracketed by BeginUpdate and EndUpdate so that they form one
            // update batch on the tree view.
            this.tvw.BeginUpdate();
            this.BorderEnabledColor = Color.Empty;
            this.BorderEnabledInactiveColor = Color.Empty;
            this.BorderDisabledColor = Color.Empty;
            // The three gradients are emptied in place through their getters, so the table keeps
            // the same gradient objects.
            this.BackgroundEnabledColor.Clear();
            this.BackgroundEnabledInactiveColor.Clear();
            this.BackgroundDisabledColor.Clear();
            this.FocusRectBackgroundColor = Color.Empty;
            this.FocusRectForegroundColor = Color.Empty;
            // Null matches the declared default, so the font is no longer persisted afterwards.
            this.Font = null;
            // This must stay equal to the field initializer and to DefaultValue(2) on
            // FocusRectShift.
            this.FocusRectShift = 2;
            this.tvw.EndUpdate();
        }

        #endregion Clear
    }
}
