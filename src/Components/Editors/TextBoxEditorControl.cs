/*
 * Wraps a text box as a tree cell editor with a fixed single border and no word wrap.
 * ContentChanged follows each TextChanged, and the IEditorControl and ITextBoxEditorControl
 * members forward to the inherited control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Components.Editors
{
    [ToolboxItem(false)]
    public class TextBoxEditorControl : TextBox, ITextBoxEditorControl, ITextEditorControl, IEditorControl
    {
        public TextBoxEditorControl()
        {
            BorderStyle = BorderStyle.FixedSingle;
            WordWrap = false;
        }


        public event EventHandler ContentChanged;

        /// <summary>
        /// Needs no preparation before it is shown, unlike the numeric and date editors in this
        /// folder.
        /// </summary>
        public void BeforeShow()
        {
        }

        /// <summary>
        /// Leaves proposedWidth as passed in, since a text box has no button to make room for.
        /// </summary>
        public void GetPreferredWidth(ref int proposedWidth)
        {
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // The base runs first, so TextChanged subscribers see the change before ContentChanged
            // handlers.
            base.OnTextChanged(e);
            ContentChanged?.Invoke(this, e);
        }


        event EventHandler ITextBoxEditorControl.TextChanged
        {
            add => TextChanged += value;
            remove => TextChanged -= value;
        }

        /// <summary>
        /// Selects the whole text through the inherited SelectAll.
        /// </summary>
        void ITextBoxEditorControl.SelectAll()
        {
            SelectAll();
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
