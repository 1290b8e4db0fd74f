/*
 * Declares the contracts for in-place editor controls, along with an internal enum naming the four
 * editor kinds. A base interface carries visibility, focus, font, parent, position, size and input
 * events. Text, date-time, numeric and combo box variants build on that base with their own value,
 * range and selection members.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.EditControls
{
    internal enum eEditorType
    {
        ComboBox,
        TextBox,
        Numeric,
        DateTime
    }
    public interface IEditorControl
    {
        event EventHandler ContentChanged;
        event EventHandler LostFocus;
        /// <summary>
        /// A class deriving from System.Windows.Forms.Control can satisfy these events and the
        /// members below through inherited Control members, because their names and types match.
        /// </summary>
        event KeyEventHandler KeyDown;
        event KeyPressEventHandler KeyPress;

        bool Visible { get; set; }
        bool Focused { get; }
        Font Font { get; set; }
        Control Parent { get; set; }
        Point Location { get; set; }
        int Width { get; set; }
        int Height { get; set; }

        bool Focus();
        /// <summary>
        /// The width is passed by reference, so an implementation can change the proposed value in
        /// place instead of returning a new one.
        /// </summary>
        void GetPreferredWidth(ref int pProposedWidth);
        void BeforeShow();
    }

    /// <summary>
    /// ITextEditorControl already extends IEditorControl, so an implementation supplies the
    /// IEditorControl members only once.
    /// </summary>
    public interface ITextBoxEditorControl : IEditorControl, ITextEditorControl
    {
        event EventHandler TextChanged;
        int MaxLength { get; set; }
        void SelectAll();
    }

    public interface ITextEditorControl : IEditorControl
    {
        string Text { get; set; }
    }
    public interface IDateTimeEditorControl : IEditorControl, ITextEditorControl
    {
        event EventHandler ValueChanged;

        DateTime Value { get; set; }
        bool IsDropDownOpened { get; }
        void SetFormat(string pFormat);
        DateTime MinDate { get; set; }
        DateTime MaxDate { get; set; }
    }

    public interface INumericEditorControl : IEditorControl,ITextEditorControl
    {
        event EventHandler ValueChanged;

        decimal Value { get; set; }
        decimal Minimum { get; set; }
        decimal Maximum { get; set; }
        decimal Increment { get; set; }
        int DecimalPlaces { get; set; }
    }
    public interface IComboBoxEditorControl : IEditorControl
    {
        bool DroppedDown { get; set; }
        event TreeAction<IComboBoxEditorControl> SelectedItemIndexChanged;
        int SelectedIndex { get; set; }
        /// <summary>
        /// The list has only a getter: its items can be added or removed, but the list itself
        /// cannot be replaced.
        /// </summary>
        System.Collections.IList Items { get; }
        int MaxDropDownItems { get; set; }
    }
}
