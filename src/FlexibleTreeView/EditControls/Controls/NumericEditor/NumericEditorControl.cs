/*
 * A numeric cell editor built on NumericUpDown and exposed through INumericEditorControl, whose
 * members mostly forward to the control's own. BeforeShow selects the whole text so that typing
 * replaces the old number. OnLostFocus consults HasFocus and holds back the focus loss while any
 * child control holds mouse capture, so a press on a child does not raise LostFocus to the
 * editor's handlers. Every change in the inner text box is relayed to ContentChanged subscribers.
 * GetPreferredWidth widens a caller's proposed width by the width of the first child control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.EditControls
{
    /// <summary>
    /// Represents input field allowing user to enter numeric values with keyboard of or by using up/down arrows.
    /// </summary>
    [ToolboxItem(false)]
    public class NumericEditorControl : NumericUpDown, INumericEditorControl
    {

        /// <summary>
        /// Backing delegate for ContentChanged; it stays null until the first handler is added and
        /// is read by OnTextBoxTextChanged.
        /// </summary>
        private EventHandler _OnContentChanged;
        public event EventHandler ContentChanged
        {
            add
            {
                EventHandler oldHandler = _OnContentChanged;
                EventHandler tempHandler;
                EventHandler newHandler;
                // Lock-free add: CompareExchange stores the combined delegate only if the field
                // still holds the value read; otherwise the loop retries with the newer value, so
                // concurrent adds are not lost.
                do
                {
                    tempHandler = oldHandler;
                    newHandler = (EventHandler)Delegate.Combine(tempHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _OnContentChanged, newHandler, tempHandler);
                } while (oldHandler != tempHandler);
            }
            remove
            {
                EventHandler oldHandler = _OnContentChanged;
                EventHandler tempHandler;
                EventHandler newHandler;
                // Same retry loop as add, using Delegate.Remove; an unknown handler leaves the
                // delegate unchanged.
                do
                {
                    tempHandler = oldHandler;
                    newHandler = (EventHandler)Delegate.Remove(tempHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _OnContentChanged, newHandler, tempHandler);
                } while (oldHandler != tempHandler);
            }
        }

        public void BeforeShow()
        {
            // The length runs past any text, so everything is selected and the first keystroke
            // replaces the shown value.
            Select(0, int.MaxValue);
        }

        /// <summary>
        /// Returns true while any child control holds mouse capture; otherwise it returns whether
        /// this control itself is focused.
        /// </summary>
        private bool HasFocus()
        {
            foreach (Control childControl in Controls)
            {
                // A child holds capture while a mouse button pressed on it is still down, so a
                // click on a child still counts as having focus.
                if (childControl.Capture)
                    return true;
            }

            return Focused;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Skipping base keeps LostFocus from reaching handlers, including those attached
            // through IEditorControl.LostFocus.
            if (!HasFocus())
                base.OnLostFocus(e);
        }

        /// <summary>
        /// Adds to the caller's value rather than replacing it. Example: a proposed width of 60
        /// with a first child 16 px wide becomes 76; with no children the value is left unchanged.
        /// </summary>
        public void GetPreferredWidth(ref int pProposedWidth)
        {
            if (Controls.Count > 0)
                pProposedWidth = pProposedWidth + Controls[0].Width;
        }

        protected override void OnTextBoxTextChanged(object source, EventArgs e)
        {
            base.OnTextBoxTextChanged(source, e);
            // Raised after the base handling on every change in the inner text box, with the same
            // EventArgs; the control's ValueChanged is exposed separately through
            // INumericEditorControl.ValueChanged.
            if (_OnContentChanged != null)
                _OnContentChanged(this, e);
        }

        event EventHandler INumericEditorControl.ValueChanged
        {
            add
            {
                this.ValueChanged += value;
            }
            remove
            {
                this.ValueChanged -= value;
            }
        }

        decimal INumericEditorControl.Value
        {
            get
            {
                return this.Value;
            }
            // NumericUpDown throws ArgumentOutOfRangeException for values outside
            // Minimum..Maximum.
            set
            {
                this.Value = value;
            }
        }

        decimal INumericEditorControl.Minimum
        {
            get
            {
                return this.Minimum;
            }
            set
            {
                this.Minimum = value;
            }
        }

        decimal INumericEditorControl.Maximum
        {
            get
            {
                return this.Maximum;
            }
            set
            {
                this.Maximum = value;
            }
        }

        decimal INumericEditorControl.Increment
        {
            get
            {
                return this.Increment;
            }
            set
            {
                this.Increment = value;
            }
        }

        /// <summary>
        /// NumericUpDown rejects values below 0 or above 99 with ArgumentOutOfRangeException.
        /// </summary>
        int INumericEditorControl.DecimalPlaces
        {
            get
            {
                return this.DecimalPlaces;
            }
            set
            {
                this.DecimalPlaces = value;
            }
        }

        /// <summary>
        /// Forwards to LostFocus, which the OnLostFocus override filters using HasFocus.
        /// </summary>
        event EventHandler IEditorControl.LostFocus
        {
            add
            {
                this.LostFocus += value;
            }
            remove
            {
                this.LostFocus -= value;
            }
        }

        event KeyEventHandler IEditorControl.KeyDown
        {
            add
            {
                this.KeyDown += value;
            }
            remove
            {
                this.KeyDown -= value;
            }
        }

        event KeyPressEventHandler IEditorControl.KeyPress
        {
            add
            {
                this.KeyPress += value;
            }
            remove
            {
                this.KeyPress -= value;
            }
        }

        bool IEditorControl.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }

        Control IEditorControl.Parent
        {
            get
            {
                return this.Parent;
            }
            set
            {
                this.Parent = value;
            }
        }

        Point IEditorControl.Location
        {
            get
            {
                return this.Location;
            }
            set
            {
                this.Location = value;
            }
        }

        int IEditorControl.Width
        {
            get
            {
                return this.Width;
            }
            set
            {
                this.Width = value;
            }
        }

        int IEditorControl.Height
        {
            get
            {
                return this.Height;
            }
            set
            {
                this.Height = value;
            }
        }

        bool IEditorControl.Focus()
        {
            return this.Focus();
        }
    }
}
