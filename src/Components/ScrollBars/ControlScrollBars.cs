/*
 * Wraps the standard WinForms horizontal and vertical scroll bars so the rest of the tree view can
 * drive either one through the IScrollBarControl interface. Each class is the WinForms control
 * itself: Control returns the same instance, and every interface member forwards to the inherited
 * property or event of the same name. Reading or writing through the interface therefore changes
 * exactly the state the base control shows, and the two classes differ only in their base type.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Components.ScrollBars
{
    /// <summary>
    /// Hidden from the designer toolbox because the tree view creates these bars itself rather than
    /// having them dropped onto forms.
    /// </summary>
    [ToolboxItem(false)]
    public class HorizontalScrollBar : HScrollBar, IScrollBarControl
    {
        /// <summary>
        /// Uses mouse capture as the sign of a drag in progress: the bar holds Capture while the
        /// user presses and drags its thumb or arrows, and loses it on release.
        /// </summary>
        public bool IsScrolling { get { return Capture; } }
        /// <summary>
        /// Returns this, so a caller holding only the interface can still add the bar to a Controls
        /// collection or position it.
        /// </summary>
        public Control Control { get { return this; } }
        /// <summary>
        /// The members below are explicit implementations, so they are reachable only through an
        /// IScrollBarControl reference and do not hide the base members.
        /// </summary>
        bool IScrollBarControl.Visible { get { return Visible; } set { this.Visible = value; } }
        bool IScrollBarControl.Capture { get { return Capture; } set { Capture = value; } }
        int IScrollBarControl.Width { get { return Width; } set { Width = value; } }
        int IScrollBarControl.Height { get { return Height; } set { Height = value; } }
        int IScrollBarControl.Top { get { return Top; } set { Top = value; } }
        int IScrollBarControl.Left { get { return Left; } set { Left = value; } }
        /// <summary>
        /// The base ScrollBar throws ArgumentOutOfRangeException when Value is set outside
        /// Minimum..Maximum, so callers should clamp first.
        /// </summary>
        int IScrollBarControl.Value { get { return Value; } set { Value = value; } }
        int IScrollBarControl.Minimum { get { return Minimum; } set { Minimum = value; } }
        int IScrollBarControl.Maximum { get { return Maximum; } set { Maximum = value; } }
        int IScrollBarControl.SmallChange { get { return SmallChange; } set { SmallChange = value; } }
        /// <summary>
        /// In WinForms, the highest value a user can reach by scrolling is Maximum - LargeChange +
        /// 1, e.g. 0..100 with LargeChange 10 stops at 91.
        /// </summary>
        int IScrollBarControl.LargeChange { get { return LargeChange; } set { LargeChange = value; } }
        /// <summary>
        /// Handlers go straight onto the base ValueChanged event, so one added through the
        /// interface can be removed through the class and the reverse.
        /// </summary>
        event EventHandler IScrollBarControl.ValueChanged { add { ValueChanged += value; } remove { ValueChanged -= value; } }
    }

    /// <summary>
    /// Same forwarding as the horizontal bar, over VScrollBar.
    /// </summary>
    [ToolboxItem(false)]
    public class VerticalScrollBar : VScrollBar, IScrollBarControl
    {
        /// <summary>
        /// True only while the bar holds mouse capture, as for the horizontal bar.
        /// </summary>
        public bool IsScrolling { get { return Capture; } }
        public Control Control { get { return this; } }
        bool IScrollBarControl.Visible { get { return Visible; } set { this.Visible = value; } }
        bool IScrollBarControl.Capture { get { return Capture; } set { Capture = value; } }
        int IScrollBarControl.Width { get { return Width; } set { Width = value; } }
        int IScrollBarControl.Height { get { return Height; } set { Height = value; } }
        int IScrollBarControl.Top { get { return Top; } set { Top = value; } }
        int IScrollBarControl.Left { get { return Left; } set { Left = value; } }
        int IScrollBarControl.Value { get { return Value; } set { Value = value; } }
        int IScrollBarControl.Minimum { get { return Minimum; } set { Minimum = value; } }
        int IScrollBarControl.Maximum { get { return Maximum; } set { Maximum = value; } }
        int IScrollBarControl.SmallChange { get { return SmallChange; } set { SmallChange = value; } }
        int IScrollBarControl.LargeChange { get { return LargeChange; } set { LargeChange = value; } }
        event EventHandler IScrollBarControl.ValueChanged { add { ValueChanged += value; } remove { ValueChanged -= value; } }
    }
}
