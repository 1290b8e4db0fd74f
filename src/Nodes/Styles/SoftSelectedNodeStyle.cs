/*
 * Holds the colors and timing for the soft-selected node. Border colors map to entries of the tree
 * view's Colors table and backgrounds to gradients in Colors.Gradients, each with a
 * ShouldSerialize method that hides empty values from the designer. Timing is driven by a Windows
 * Forms timer. Library code sets SoftSelectAction and calls TrySoftSelect, which either runs the
 * action at once or restarts the timer so the action runs after BeforeSoftSelectDelay milliseconds
 * with no further call. IsSoftSelectReady is false while such a delayed run is pending.
 */
namespace QuataVik.FlexibleTreeView.Nodes.Styles
{
    using QuataVik.FlexibleTreeView.Themes;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Diagnostics;
    using System.Windows.Forms;

    public sealed class SoftSelectedNodeStyle
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FlexibleTreeView treeView;
        /// <summary>
        /// Windows Forms timer, so Tick is raised on the UI thread. It starts disabled and acts as
        /// a one-shot, because the tick handler turns it off before running the action.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Timer softSelectTimer;
        /// <summary>
        /// Callback run when soft selection fires. It may be null, and then firing only resets the
        /// ready flag.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TreeAction SoftSelectAction;
        /// <summary>
        /// Starts at 0, so soft selection is immediate until a delay is set. For a zero delay
        /// TrySoftSelect never starts the timer.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int beforeSoftSelectDelay;
        /// <summary>
        /// Starts true. TrySoftSelect clears it when it defers the action, and the tick handler
        /// sets it again just before invoking the action.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsSoftSelectReady = true;

        internal SoftSelectedNodeStyle(FlexibleTreeView treeView)
        {
            this.treeView = treeView;
            // Created disabled so nothing fires until TrySoftSelect starts it.
            softSelectTimer = new Timer() { Enabled = false };
            softSelectTimer.Tick += new EventHandler(OnSoftSelectTimerTick);
        }

        [Description("Gets or sets the border color of a soft-selected node in the enabled and focused treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderEnabledColor
        {
            get
            {
                return treeView.Colors[eColor.SoftSelectedNodeBorder];
            }
            set
            {
                treeView.Colors[eColor.SoftSelectedNodeBorder] = value;
            }
        }

        private bool ShouldSerializeBorderEnabledColor()
        {
            return !BorderEnabledColor.IsEmpty;
        }

        [Description("Gets or sets the border color of a soft-selected node in the enabled but not focused treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderEnabledInactiveColor
        {
            get
            {
                return treeView.Colors[eColor.SoftSelectedNodeBorderInactive];
            }
            set
            {
                treeView.Colors[eColor.SoftSelectedNodeBorderInactive] = value;
            }
        }

        private bool ShouldSerializeBorderEnabledInactiveColor()
        {
            return !BorderEnabledInactiveColor.IsEmpty;
        }

        [Description("Gets or sets the border color of a soft-selected and disabled node."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderDisabledColor
        {
            get
            {
                return treeView.Colors[eColor.SoftSelectedDisabledNodeBorder];
            }
            set
            {
                treeView.Colors[eColor.SoftSelectedDisabledNodeBorder] = value;
            }
        }

        private bool ShouldSerializeBorderDisabledColor()
        {
            return !BorderDisabledColor.IsEmpty;
        }

        [Description("Gets or sets the background color of a soft-selected node in the enabled and focused treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), TypeConverter(typeof(ExpandableObjectConverter))]
        public ColorGradient BackgroundEnabledColor
        {
            get
            {
                return treeView.Colors.Gradients.Lookup(eColorGradient.SoftSelectedNodeBkgnd, true, false);
            }
            set
            {
                treeView.Colors.Gradients.AssignGradient(eColorGradient.SoftSelectedNodeBkgnd, value, true);
            }
        }

        private bool ShouldSerializeBackgroundEnabledColor()
        {
            return treeView.Colors.Gradients.ContainsGradient(eColorGradient.SoftSelectedNodeBkgnd) && !BackgroundEnabledColor.IsEmpty;
        }

        [Description("Gets or sets the background color of a soft-selected node in the enabled but not focused treeview."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), TypeConverter(typeof(ExpandableObjectConverter))]
        public ColorGradient BackgroundEnabledInactiveColor
        {
            get
            {
                return treeView.Colors.Gradients.Lookup(eColorGradient.SoftSelectedNodeBkgndInactive, true, false);
            }
            set
            {
                treeView.Colors.Gradients.AssignGradient(eColorGradient.SoftSelectedNodeBkgndInactive, value, true);
            }
        }

        private bool ShouldSerializeBackgroundEnabledInactiveColor()
        {
            return treeView.Colors.Gradients.ContainsGradient(eColorGradient.SoftSelectedNodeBkgndInactive) && !BackgroundEnabledInactiveColor.IsEmpty;
        }

        [Description("Gets or sets the background color of a soft-selected and disabled."), Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), TypeConverter(typeof(ExpandableObjectConverter))]
        public ColorGradient BackgroundDisabledColor
        {
            get
            {
                return treeView.Colors.Gradients.Lookup(eColorGradient.SoftSelectedDisabledNodeBkgnd, true, false);
            }
            set
            {
                treeView.Colors.Gradients.AssignGradient(eColorGradient.SoftSelectedDisabledNodeBkgnd, value, true);
            }
        }

        private bool ShouldSerializeBackgroundDisabledColor()
        {
            return treeView.Colors.Gradients.ContainsGradient(eColorGradient.SoftSelectedDisabledNodeBkgnd) && !BackgroundDisabledColor.IsEmpty;
        }

        [Description("Gets or sets the delay in milliseconds before soft select the node under the mouse cursor."), DefaultValue(0)]
        public int BeforeSoftSelectDelay
        {
            get
            {
                return beforeSoftSelectDelay;
            }
            set
            {
                // Only a changed value touches the timer. The value is stored as given, but
                // Timer.Interval must be at least 1, so a delay of 0 or less sets an interval of
                // 1. That interval goes unused, since TrySoftSelect starts the timer only for a
                // delay above 0.
                if (beforeSoftSelectDelay != value)
                {
                    beforeSoftSelectDelay = value;
                    softSelectTimer.Interval = (value > 0) ? value : 1;
                }
            }
        }

        private void OnSoftSelectTimerTick(object sender, EventArgs e)
        {
            // Disabling first makes each start of the timer produce a single tick. TrySoftSelect
            // also calls this handler directly with null arguments, and disabling an idle timer
            // there has no effect.
            softSelectTimer.Enabled = false;
            IsSoftSelectReady = true;
            SoftSelectAction?.Invoke();
        }

        /// <summary>
        /// Returns true when the action has already run and false when it was deferred. With a
        /// delay of 300, calls at 0 ms and 200 ms each restart the timer, so the action runs once
        /// at about 500 ms. A delay of 0 or less runs the action synchronously on every call.
        /// </summary>
        internal bool TrySoftSelect()
        {
            if (BeforeSoftSelectDelay > 0)
            {
                IsSoftSelectReady = false;
                // Disabling and then enabling restarts the countdown from the full interval
                // instead of keeping time from an earlier call.
                softSelectTimer.Enabled = false;
                softSelectTimer.Enabled = true;
                return false;
            }
            OnSoftSelectTimerTick(null, null);
            return true;
        }

        internal bool IsImmediateSoftSelect()
        {
            // True only when the delay is exactly 0.
            return BeforeSoftSelectDelay == 0;
        }

        /// <summary>
        /// Resets only the six colors, with the backgrounds cleared in place, inside one
        /// BeginUpdate/EndUpdate pair. The delay, the action and the timer are left unchanged.
        /// </summary>
        public void Clear()
        {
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
