/*
 * A date/time cell editor built on DateTimePicker and exposed through IDateTimeEditorControl,
 * whose members mostly forward to the picker's own. Before display, BeforeShow clears the
 * drop-down flag and sizes the control from the formatted current time via GetPreferredWidth.
 * While the calendar is dropped down, OnDropDown sets _IsDropDownOpened so OnLostFocus holds back
 * the focus loss from LostFocus subscribers. OnCloseUp clears the flag and queues a Tab keystroke.
 * Every text change is relayed to ContentChanged subscribers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.EditControls
{
    /// <summary>
    /// Represents input field for data/time controlled using keayboard or DropDown button.
    /// </summary>
    /// <remarks>
    /// Allows selecting date by enterring it in the field or by using DateTimePicker which drops down when the down button is pressed.
    /// </remarks>
    [ToolboxItem(false)]
    public class DateTimeEditorControl : DateTimePicker, IDateTimeEditorControl
    {

        /// <summary>
        /// Backing delegate for ContentChanged; it stays null until the first handler is added and
        /// is read by OnTextChanged.
        /// </summary>
        private EventHandler _OnContentChanged;
        public event EventHandler ContentChanged
        {
            add
            {
                EventHandler oldHandler = _OnContentChanged;
                EventHandler tempHandler;
                EventHandler newHandler;
                // Lock-free add: the combined delegate is built from the value just read, and
                // CompareExchange stores it only if the field still holds that value. If another
                // thread changed the field in between, the loop retries with the newer delegate,
                // so no concurrently added handler is lost.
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
                // Same retry loop as add, using Delegate.Remove; removing a handler that was never
                // added leaves the delegate unchanged.
                do
                {
                    tempHandler = oldHandler;
                    newHandler = (EventHandler)Delegate.Remove(tempHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref _OnContentChanged, newHandler, tempHandler);
                } while (oldHandler != tempHandler);
            }
        }

        /// <summary>
        /// Set to true by OnDropDown and to false by OnCloseUp and BeforeShow; OnLostFocus reads
        /// it.
        /// </summary>
        private bool _IsDropDownOpened;
        public bool IsDropDownOpened
        {
            get { return this._IsDropDownOpened; }
        }

        private void SetIsDropDownOpened(bool pIsDropDownOpened)
        {
            this._IsDropDownOpened = pIsDropDownOpened;
        }

        public void BeforeShow()
        {
            int lProposedWidth = 0;
            // Clearing the flag first keeps a flag left over from an earlier drop-down from hiding
            // this session's focus loss.
            SetIsDropDownOpened(false);
            GetPreferredWidth(ref lProposedWidth);
            Width = lProposedWidth;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Raised after the picker's own handling, with the same EventArgs, on every text
            // change.
            if (_OnContentChanged != null)
                _OnContentChanged(this, e);
        }

        /// <summary>
        /// Ignores the incoming value and overwrites it. Height and 6 more pixels are added to the
        /// measured text width. Example: if the sample text measures 80 px and Height is 20, the
        /// result is 80 + 20 + 6 = 106.
        /// </summary>
        public void GetPreferredWidth(ref int pProposedWidth)
        {
            Size lTextSize = new Size(0, 0);
            string lFormatString;

            // Formats the current moment with CustomFormat as the sample text to measure; a null
            // CustomFormat gives DateTime's general format.
            lFormatString = System.DateTime.Now.ToString(CustomFormat);

            lTextSize = TextLayoutHelper.GetTextSize(lFormatString, Font);
            pProposedWidth = lTextSize.Width;
            pProposedWidth = pProposedWidth + Height + 6;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Skipping base while the calendar is open keeps LostFocus from being raised, so
            // handlers attached through IEditorControl.LostFocus are not called then.
            if (!IsDropDownOpened)
                base.OnLostFocus(e);
        }

        /// <summary>
        /// Only sets the flag that OnLostFocus checks.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            SetIsDropDownOpened(true);
        }

        protected override void OnCloseUp(EventArgs e)
        {
            SetIsDropDownOpened(false);
            // After the calendar closes, a Tab keystroke is sent to the active application so
            // focus moves on from the editor.
            SendKeys.Send("{TAB}");
        }

        public void SetFormat(string pFormat)
        {
            // The picker uses CustomFormat only when Format is Custom; GetPreferredWidth also
            // measures with this string.
            Format = DateTimePickerFormat.Custom;
            this.CustomFormat = pFormat;
        }

        event System.EventHandler IDateTimeEditorControl.ValueChanged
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

        System.DateTime IDateTimeEditorControl.Value
        {
            get
            {
                return this.Value;
            }
            // DateTimePicker rejects values outside MinDate..MaxDate with
            // ArgumentOutOfRangeException.
            set
            {
                this.Value = value;
            }
        }

        System.DateTime IDateTimeEditorControl.MinDate
        {
            get
            {
                return this.MinDate;
            }
            set
            {
                this.MinDate = value;
            }
        }

        System.DateTime IDateTimeEditorControl.MaxDate
        {
            get
            {
                return this.MaxDate;
            }
            set
            {
                this.MaxDate = value;
            }
        }

        /// <summary>
        /// These subscribers receive the picker's LostFocus, which passes through the OnLostFocus
        /// override and so is held back while the drop-down is open.
        /// </summary>
        event EventHandler IEditorControl.LostFocus
        {
            add { this.LostFocus += value; }
            remove { this.LostFocus -= value; }
        }

        event KeyEventHandler IEditorControl.KeyDown
        {
            add { this.KeyDown += value; }
            remove { this.KeyDown -= value; }
        }

        event KeyPressEventHandler IEditorControl.KeyPress
        {
            add { this.KeyPress += value; }
            remove { this.KeyPress -= value; }
        }

        bool IEditorControl.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        Control IEditorControl.Parent
        {
            get { return this.Parent; }
            set { this.Parent = value; }
        }

        Point IEditorControl.Location
        {
            get { return this.Location; }
            set { this.Location = value; }
        }

        int IEditorControl.Width
        {
            get { return this.Width; }
            set { this.Width = value; }
        }

        int IEditorControl.Height
        {
            get { return this.Height; }
            set { this.Height = value; }
        }

        bool IEditorControl.Focus()
        {
            return this.Focus();
        }
    }
}
