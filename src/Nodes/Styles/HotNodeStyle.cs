using System;
using System.ComponentModel;
using System.Diagnostics;

namespace QuataVik.FlexibleTreeView.Nodes.Styles {
    using System.Drawing;

    using QuataVik.FlexibleTreeView.Themes;

    /// <summary>
    /// Defines appearance of hot nodes in the FlexibleTreeView.
    /// </summary>
    public sealed class HotNodeStyle {
        /// <summary>
        /// TreeView item.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FlexibleTreeView tvw;
        /// <summary>
        /// Determines whether the hot node change in appearance
        /// when the mouse passes over them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool bHotTrack;

        /// <summary>
        /// Initializes a new instance of the <see cref="HotNodeStyle"/> class.
        /// </summary>
        /// <param name="treeView">
        /// TreeView item associated
        /// with the hot node style.
        /// </param>
        internal HotNodeStyle(FlexibleTreeView treeView) {
            // Colors and gradients for hot nodes live in the tree view's shared tables. Only the
            // hot-track flag is held in this object, and the tree view passed here must be
            // non-null before any property is used.
            this.tvw = treeView;
        }

        #region Enabled and the focused TreeView

        #region BorderColor

        /// <summary>
        /// Gets or sets the border color of the hot node
        /// in the enabled and focused treeview.
        /// </summary>
        [Description( "Gets or sets the border color of the hot node in the enabled and focused treeview." )]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color BorderEnabledColor {
            get {
                // The value is stored under HotNodeBorder in the shared color table. The inactive
                // and disabled borders use separate entries.
                return this.tvw.Colors[eColor.HotNodeBorder];
            }

            set {
                // No repaint is requested here. Any refresh depends on the color table's indexer.
                this.tvw.Colors[eColor.HotNodeBorder] = value;
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.HotNodeStyle.BorderEnabledColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBorderEnabledColor() {
            // Color.Empty counts as unset and is not persisted. A transparent color built from
            // ARGB values is still persisted.
            return ( this.BorderEnabledColor != Color.Empty );
        }

        #endregion BorderColor

        #region BorderInactiveColor

        /// <summary>
        /// Gets or sets the border color of the hot node
        /// in the enabled and not focused treeview.
        /// </summary>
        [Description( "Gets or sets the border color of the hot node in the enabled and not focused treeview." )]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color BorderEnabledInactiveColor {
            get {
                return this.tvw.Colors[eColor.HotNodeBorderInactive];
            }

            set {
                this.tvw.Colors[eColor.HotNodeBorderInactive] = value;
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.HotNodeStyle.BorderEnabledInactiveColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBorderEnabledInactiveColor() {
            return ( this.BorderEnabledInactiveColor != Color.Empty );
        }

        #endregion BorderInactiveColor

        #region BorderDisabledColor

        /// <summary>
        /// Gets or sets the border color of the hot and disabled node.
        /// </summary>
        [Description( "Gets or sets the border color of the hot and disabled node." )]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public Color BorderDisabledColor {
            get {
                return this.tvw.Colors[eColor.HotDisabledNodeBorder];
            }

            set {
                this.tvw.Colors[eColor.HotDisabledNodeBorder] = value;
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.HotNodeStyle.BorderDisabledColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBorderDisabledColor() {
            return ( this.BorderDisabledColor != Color.Empty );
        }

        #endregion BorderDisabledColor

        #region BackgroundColor

        /// <summary>
        /// Gets or sets the background color of the hot node
        /// in the enabled and focused treeview.
        /// </summary>
        [Description( "Gets or sets the background color of the hot node in the enabled and focused treeview." )]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public ColorGradient BackgroundEnabledColor {
            get {
                // The gradient object comes from the tree view's gradient table. Clear empties
                // this same object in place.
                return this.tvw.Colors.Gradients.Lookup(eColorGradient.HotNodeBkgnd, true, false);
            }

            set {
                // Setting the property hands the value to the gradient table rather than keeping
                // it in this style.
                this.tvw.Colors.Gradients.AssignGradient(eColorGradient.HotNodeBkgnd, value, true);
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.HotNodeStyle.BackgroundEnabledColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBackgroundEnabledColor() {
            // The table is checked first, so a key with no entry yields false without reading the
            // property. An existing but empty gradient is not persisted either.
            if(this.tvw.Colors.Gradients.ContainsGradient(eColorGradient.HotNodeBkgnd))
                return !this.BackgroundEnabledColor.IsEmpty;
            return false;
        }

        #endregion BackgroundColor

        #region BackgroundInactiveColor

        /// <summary>
        /// Gets or sets the background color of the hot node
        /// in the enabled and not focused treeview.
        /// </summary>
        [Description( "Gets or sets the background color of the hot node in the enabled and not focused treeview." )]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public ColorGradient BackgroundEnabledInactiveColor {
            get {
                return this.tvw.Colors.Gradients.Lookup(eColorGradient.HotNodeBkgndInactive, true, false);
            }

            set {
                this.tvw.Colors.Gradients.AssignGradient(eColorGradient.HotNodeBkgndInactive, value, true);
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.HotNodeStyle.BackgroundEnabledInactiveColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBackgroundEnabledInactiveColor() {
            // This follows the same rule as the enabled background: the entry must exist in the
            // table and be non-empty.
            if(this.tvw.Colors.Gradients.ContainsGradient(eColorGradient.HotNodeBkgndInactive))
                return !this.BackgroundEnabledInactiveColor.IsEmpty;
            return false;
        }

        #endregion BackgroundInactiveColor

        #region DisabledBackgroundColor

        /// <summary>
        /// Gets or sets the background color of the hot and disabled node.
        /// </summary>
        [Description( "Gets or sets the background color of the hot and disabled node." )]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(System.Drawing.Design.UITypeEditor))]
        public ColorGradient BackgroundDisabledColor {
            get {
                return this.tvw.Colors.Gradients.Lookup(eColorGradient.HotDisabledNodeBkgnd, true, false);
            }

            set {
                this.tvw.Colors.Gradients.AssignGradient(eColorGradient.HotDisabledNodeBkgnd, value, true);
            }
        }

        /// <summary>
        /// Determine whether the <see cref="P:QuataVik.FlexibleTreeView.Nodes.Styles.HotNodeStyle.BackgroundDisabledColor"/> property should be persisted.
        /// </summary>
        /// <returns>
        /// Returns true if the property not default, otherwise false.
        /// </returns>
        private bool ShouldSerializeBackgroundDisabledColor() {
            // This follows the same rule: the entry must exist for HotDisabledNodeBkgnd and must
            // not be empty.
            if(this.tvw.Colors.Gradients.ContainsGradient(eColorGradient.HotDisabledNodeBkgnd))
                return !this.BackgroundDisabledColor.IsEmpty;
            return false;
        }

        #endregion DisabledBackgroundColor

        #region HotTrack

        /// <summary>
        /// Gets or sets a value indicating whether the hot node 
        /// change in appearance when the mouse passes over them.
        /// </summary>
        [Description( "Gets or sets a value indicating whether the hot node change in appearance when the mouse passes over them." )]
        [DefaultValue( false )]
        public bool HotTrack {
            get {
                return this.bHotTrack;
            }

            set {
                // An update is requested only when the flag actually changes, so setting the
                // current value again does nothing.
                if( this.bHotTrack != value ) {
                    this.bHotTrack = value;
                    this.tvw.ViewUpdate();
                }
            }
        }

        #endregion HotTrack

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
            // The gradients are emptied in place through their getters rather than replaced, so
            // the table keeps the same objects.
            this.BackgroundEnabledColor.Clear();
            this.BackgroundEnabledInactiveColor.Clear();
            this.BackgroundDisabledColor.Clear();
            // False matches the declared DefaultValue of HotTrack, so the flag is not persisted
            // afterwards.
            this.HotTrack = false;
            this.tvw.EndUpdate();
        }

        #endregion Clear
    }
}
