/*
 * Wraps a date-time picker as a tree cell editor that keeps focus while its calendar is open. A
 * flag is set when the calendar drops down and cleared when it closes, and LostFocus is held back
 * while it is set. Closing the calendar sends a Tab keystroke so focus moves on. BeforeShow resets
 * the flag and sizes the control from the current time in the custom format.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Text;

namespace QuataVik.FlexibleTreeView.Components.Editors
{
    [ToolboxItem(false)]
    public class DateTimeEditorControl : DateTimePicker, IDateTimeEditorControl, ITextEditorControl, IEditorControl
    {
        /// <summary>
        /// True while the calendar is open; read by OnLostFocus and WndProc.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool m_isDropDownOpened;


        public event EventHandler ContentChanged;

        public bool IsDropDownOpened => m_isDropDownOpened;

        private void SetDropDownIsOpened(bool val)
        {
            m_isDropDownOpened = val;
        }

        public void BeforeShow()
        {
            var width = 0;
            // Clearing the flag here means one left set by an earlier edit does not hold back
            // LostFocus for this one.
            SetDropDownIsOpened(false);

            GetPreferredWidth(ref width);

            Width = width;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            ContentChanged?.Invoke(this, e);
        }


        public void GetPreferredWidth(ref int proposedWidth)
        {
            // This replaces proposedWidth rather than adding to it: the text width of the current
            // time in CustomFormat, plus Height for the button, plus 6 px. For example, 80 px of
            // text with Height 20 gives 106.
            var textSize = TextLayoutHelper.MeasureTextSize(DateTime.Now.ToString(CustomFormat), Font);
            proposedWidth = textSize.Width;
            proposedWidth += Height + 6;
        }


        protected override void OnLostFocus(EventArgs e)
        {
            if (!IsDropDownOpened)
                base.OnLostFocus(e);
        }

        /// <summary>
        /// Neither this method nor OnCloseUp calls the base, so the inherited DropDown and CloseUp
        /// events are not raised.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            SetDropDownIsOpened(true);
        }

        protected override void OnCloseUp(EventArgs e)
        {
            SetDropDownIsOpened(false);
            // SendKeys posts a Tab to the active window, which moves focus off the editor once the
            // calendar has closed.
            SendKeys.Send("{tab}");
        }

        // Mono calls neither OnDropDown nor OnCloseUp: its calendar takes the focus (WM_KILLFOCUS) and gives it back (WM_SETFOCUS).
        protected override void WndProc(ref Message m)
        {
            // Applies only when user32 is absent. Focus going to a MonthCalendar marks the
            // calendar as open, and the later focus return while it is open runs the close-up
            // path, Tab included.
            if (!MessageHelper.NativeMethods.HasUser32 && m.Msg == 0x8 && FromHandle(m.WParam) is MonthCalendar)
                SetDropDownIsOpened(true);
            else if (!MessageHelper.NativeMethods.HasUser32 && m.Msg == 0x7 && IsDropDownOpened)
                OnCloseUp(EventArgs.Empty);
            base.WndProc(ref m);
        }

        public void SetFormat(string format)
        {
            // Format must be Custom for CustomFormat to take effect, and GetPreferredWidth
            // measures with CustomFormat.
            Format = DateTimePickerFormat.Custom;
            CustomFormat = format;
        }


        event EventHandler IDateTimeEditorControl.ValueChanged
        {
            add => ValueChanged += value;
            remove => ValueChanged -= value;
        }

        DateTime IDateTimeEditorControl.Value
        {
            get => Value;
            set => Value = value;
        }

        DateTime IDateTimeEditorControl.MinDate
        {
            get => MinDate;
            set => MinDate = value;
        }

        DateTime IDateTimeEditorControl.MaxDate
        {
            get => MaxDate;
            set => MaxDate = value;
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

        Point IEditorControl.Location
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
