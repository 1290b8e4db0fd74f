/*
 * Wraps a numeric up-down box as a tree cell editor. LostFocus is passed on only when no child
 * control holds mouse capture and the control is no longer focused, so clicking its own parts does
 * not end the edit. ContentChanged fires on each edit of the inner text, and BeforeShow selects
 * the whole text so the user can type over it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Components.Editors
{
    [ToolboxItem(false)]
    public class NumericEditorControl : NumericUpDown, INumericEditorControl, ITextEditorControl, IEditorControl
    {
        public event EventHandler ContentChanged;

        public void BeforeShow()
        {
            // A length of int.MaxValue selects from the start to the end of the text, whatever its
            // length.
            Select(0, int.MaxValue);
            // Mono leaves ChangingText set when a property write re-renders the same text; the next change is the user's.
            ChangingText = false;
        }

        /// <summary>
        /// True when any child control has mouse capture; otherwise the control's own Focused
        /// state.
        /// </summary>
        private bool ControlIsCapture()
        {
            foreach (Control control in Controls)
                if (control.Capture)
                    return true;

            return Focused;
        }


        protected override void OnLostFocus(EventArgs e)
        {
            if (!ControlIsCapture()) base.OnLostFocus(e);
        }

        public void GetPreferredWidth(ref int proposedWidth)
        {
            // Adds the width of the first child control when there is one; with no children,
            // proposedWidth is unchanged.
            if (Controls.Count > 0)
                proposedWidth += Controls[0].Width;
        }


        protected override void OnTextBoxTextChanged(object source, EventArgs e)
        {
            // Raised after the base handler on every text edit, which can come before the typed
            // text has been parsed into Value.
            base.OnTextBoxTextChanged(source, e);
            ContentChanged?.Invoke(this, e);
        }


        event EventHandler INumericEditorControl.ValueChanged
        {
            add => ValueChanged += value;
            remove => ValueChanged -= value;
        }

        /// <summary>
        /// Forwards to the inherited property, so NumericUpDown's own checks against Minimum and
        /// Maximum still apply.
        /// </summary>
        decimal INumericEditorControl.Value
        {
            get => Value;
            set => Value = value;
        }

        decimal INumericEditorControl.Minimum
        {
            get => Minimum;
            set => Minimum = value;
        }

        decimal INumericEditorControl.Maximum
        {
            get => Maximum;
            set => Maximum = value;
        }

        decimal INumericEditorControl.Increment
        {
            get => Increment;
            set => Increment = value;
        }

        int INumericEditorControl.DecimalPlaces
        {
            get => DecimalPlaces;
            set => DecimalPlaces = value;
        }


        event EventHandler IEditorControl.LostFocus
        {
            add => LostFocus += value;
            remove => LostFocus -= value;
        }

        event KeyEventHandler IEditorControl.KeyDown
        {
            add => KeyDown += value;
            remove => KeyDown -= value;
        }

        event KeyPressEventHandler IEditorControl.KeyPress
        {
            add => KeyPress += value;
            remove => KeyPress -= value;
        }

        bool IEditorControl.Visible
        {
            get => Visible;
            set => Visible = value;
        }

        Control IEditorControl.Parent
        {
            get => Parent;
            set => Parent = value;
        }

        System.Drawing.Point IEditorControl.Location
        {
            get => Location;
            set => Location = value;
        }

        int IEditorControl.Width
        {
            get => Width;
            set => Width = value;
        }

        int IEditorControl.Height
        {
            get => Height;
            set => Height = value;
        }

        bool IEditorControl.Focus()
        {
            return Focus();
        }
    }
}
