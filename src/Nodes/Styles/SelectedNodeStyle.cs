/*
 * Exposes the colors used to draw the selected node as designer-editable properties that hold no
 * state of their own. Each border color reads and writes one entry of the owning tree view's
 * Colors table, and each background reads and writes a gradient in Colors.Gradients. Every
 * property has a private ShouldSerialize method. The Windows Forms designer calls these methods to
 * decide whether to write a property into generated code, and empty values are left out. Clear
 * resets all six values inside one BeginUpdate/EndUpdate pair on the tree view.
 */
namespace QuataVik.FlexibleTreeView.Nodes.Styles
{
    using QuataVik.FlexibleTreeView.Themes;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Design;

    public sealed class SelectedNodeStyle
    {
        /// <summary>
        /// Owning tree view, fixed at construction. Every property goes through its Colors table,
        /// so two style objects built on the same tree view read and write the same values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FlexibleTreeView treeView;

        /// <summary>
        /// Internal, so only library code creates instances, each bound to one tree view.
        /// </summary>
        internal SelectedNodeStyle(FlexibleTreeView treeView)
        {
            this.treeView = treeView;
        }

        [Description("Gets or sets the border color of the selected node in the enabled and focused treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderEnabledColor
        {
            get
            {
                return treeView.Colors[eColor.SelectedNodeBorder];
            }
            set
            {
                treeView.Colors[eColor.SelectedNodeBorder] = value;
            }
        }

        /// <summary>
        /// Returns false for Color.Empty, so the designer does not write an unset border color. The
        /// two border serializers below follow the same rule.
        /// </summary>
        private bool ShouldSerializeBorderEnabledColor()
        {
            return !BorderEnabledColor.IsEmpty;
        }

        [Description("Gets or sets the border color of the selected node in the enabled and not focused treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderEnabledInactiveColor
        {
            get
            {
                return treeView.Colors[eColor.SelectedNodeBorderInactive];
            }
            set
            {
                treeView.Colors[eColor.SelectedNodeBorderInactive] = value;
            }
        }

        private bool ShouldSerializeBorderEnabledInactiveColor()
        {
            return !BorderEnabledInactiveColor.IsEmpty;
        }

        [Description("Gets or sets the border color of the selected and disabled node."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderDisabledColor
        {
            get
            {
                return treeView.Colors[eColor.SelectedDisabledNodeBorder];
            }
            set
            {
                treeView.Colors[eColor.SelectedDisabledNodeBorder] = value;
            }
        }

        private bool ShouldSerializeBorderDisabledColor()
        {
            return !BorderDisabledColor.IsEmpty;
        }

        /// <summary>
        /// Content visibility makes the designer serialize the gradient's own members instead of
        /// assigning a new object. ExpandableObjectConverter lets the property grid expand the
        /// gradient into those members.
        /// </summary>
        [Description("Gets or sets the background color of the selected node in the enabled and focused treeview."), TypeConverter(typeof(ExpandableObjectConverter)), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColorGradient BackgroundEnabledColor
        {
            get
            {
                // Getter and setter both go through the Gradients store with the SelectedNodeBkgnd
                // key. The other two backgrounds follow the same pattern with their own keys.
                return treeView.Colors.Gradients.Lookup(eColorGradient.SelectedNodeBkgnd, true, false);
            }
            set
            {
                treeView.Colors.Gradients.AssignGradient(eColorGradient.SelectedNodeBkgnd, value, true);
            }
        }

        private bool ShouldSerializeBackgroundEnabledColor()
        {
            // ContainsGradient is checked first and && short-circuits, so Lookup is reached only
            // when the store already has an entry for this key. The property is serialized only
            // when that entry exists and is not empty.
            return treeView.Colors.Gradients.ContainsGradient(eColorGradient.SelectedNodeBkgnd) && !BackgroundEnabledColor.IsEmpty;
        }

        [Description("Gets or sets the background color of the selected node in the enabled and not focused treeview."), TypeConverter(typeof(ExpandableObjectConverter)), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColorGradient BackgroundEnabledInactiveColor
        {
            get
            {
                return treeView.Colors.Gradients.Lookup(eColorGradient.SelectedNodeBkgndInactive, true, false);
            }
            set
            {
                treeView.Colors.Gradients.AssignGradient(eColorGradient.SelectedNodeBkgndInactive, value, true);
            }
        }

        private bool ShouldSerializeBackgroundEnabledInactiveColor()
        {
            return treeView.Colors.Gradients.ContainsGradient(eColorGradient.SelectedNodeBkgndInactive) && !BackgroundEnabledInactiveColor.IsEmpty;
        }

        [Description("Gets or sets the background color of the selected and disabled node."), TypeConverter(typeof(ExpandableObjectConverter)), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColorGradient BackgroundDisabledColor
        {
            get
            {
                return treeView.Colors.Gradients.Lookup(eColorGradient.SelectedDisabledNodeBkgnd, true, false);
            }
            set
            {
                treeView.Colors.Gradients.AssignGradient(eColorGradient.SelectedDisabledNodeBkgnd, value, true);
            }
        }

        private bool ShouldSerializeBackgroundDisabledColor()
        {
            return treeView.Colors.Gradients.ContainsGradient(eColorGradient.SelectedDisabledNodeBkgnd) && !BackgroundDisabledColor.IsEmpty;
        }

        /// <summary>
        /// Resets all selected-node colors. Borders are set to Color.Empty through their setters,
        /// while backgrounds are cleared in place by calling Clear on the gradient each getter
        /// returns.
        /// </summary>
        public void Clear()
        {
            // Paired with EndUpdate at the end of the method; any reset added here belongs between
            // the two calls.
            treeView.BeginUpdate();
            BorderEnabledColor = Color.Empty;
            BorderEnabledInactiveColor = Color.Empty;
            BorderDisabledColor = Color.Empty;
            BackgroundEnabledColor.Clear();
            BackgroundEnabledInactiveColor.Clear();
            BackgroundDisabledColor.Clear();
            treeView.EndUpdate();
        }

    }
}
