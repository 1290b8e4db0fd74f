/*
 * Wraps a WinForms combo box as a pick-from-list editor behind the tree's editor interfaces. Each
 * selection change raises a typed event and then a generic ContentChanged. Setting Width through
 * this class also widens the drop-down list to fit its items. GetPreferredWidth lets the caller
 * add room for the native drop-down button.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Text;

namespace QuataVik.FlexibleTreeView.Components.Editors
{
    [ToolboxItem(false)]
    public class ComboBoxEditorControl : ComboBox, IComboBoxEditorControl, IEditorControl
    {
        public ComboBoxEditorControl()
        {
            // DropDownList lets the user pick only an existing item, never type free text.
            DropDownStyle = ComboBoxStyle.DropDownList;
        }


        public IList Items => base.Items;


        public event EventHandler ContentChanged;

        public event TreeAction<IComboBoxEditorControl> SelectedItemIndexChanged;


        public new int Width
        {
            get => base.Width;
            set
            {
                base.Width = value;
                UpdateDropDownWidth();
            }
        }

        public override int SelectedIndex
        {
            get => base.SelectedIndex;
            // Values outside 0..Count-1, including -1, are ignored, so this setter cannot clear
            // the selection.
            set
            {
                if (value >= 0 && value < Items.Count)
                    base.SelectedIndex = value;
            }
        }


        public int MaxDropDownItems
        {
            get => base.MaxDropDownItems;
            // A value of -1 turns IntegralHeight on and leaves the base count as it was, so the
            // getter still returns the old count. Any other value turns IntegralHeight off and is
            // passed on to the base.
            set
            {
                IntegralHeight = value == -1;
                if (!IntegralHeight) base.MaxDropDownItems = value;
            }
        }


        bool IComboBoxEditorControl.DroppedDown { get => DroppedDown; set => DroppedDown = value; }


        public void BeforeShow()
        {
        }


        /// <summary>
        /// The base method is not called, so handlers of the inherited SelectedIndexChanged event
        /// are not raised. Listeners get the typed event first, then ContentChanged.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            SelectedItemIndexChanged?.Invoke(this);

            ContentChanged?.Invoke(this, e);
        }


        public void GetPreferredWidth(ref int proposedWidth)
        {
            // add width for the drop-down button
            var info = new ComboBoxNativeInfo();
            info.cbSize = Marshal.SizeOf(info);

            // Reading Handle creates the native window if needed. If the call fails, proposedWidth
            // is left unchanged; otherwise the button's width is added, e.g. a button from x=100
            // to x=117 adds 17.
            if (NativeMethods.GetComboBoxInfo(Handle, ref info))
                proposedWidth += info.rcButton.Right - info.rcButton.Left;
        }

        /// <summary>
        /// Runs only from the Width setter, so items added later do not widen the list until Width
        /// is set again. Example: a widest item of 300 px with Width 120 on a 1920 px primary
        /// screen gives 300, while a 1200 px item is capped at 960.
        /// </summary>
        private void UpdateDropDownWidth()
        {
            object item = null;
            var w = 0;
            foreach (object i in Items)
            {
                item = i;
                w = Math.Max(w, TextLayoutHelper.MeasureTextSize(item.ToString(), Font).Width);
            }

            if (w < Width) w = Width;
            if (w > Screen.PrimaryScreen.Bounds.Width / 2)
                w = Screen.PrimaryScreen.Bounds.Width / 2;

            DropDownWidth = w;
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
