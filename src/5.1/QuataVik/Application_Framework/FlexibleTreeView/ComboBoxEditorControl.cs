/*
 * A combo box used as an in-place editor that exposes the editor interfaces by forwarding to the
 * members it inherits from ComboBox. Setting Width also sizes the drop-down list to fit the widest
 * item text, capped at half the primary screen width. A selection change raises
 * SelectedItemIndexChanged and then ContentChanged.
 */
#region Usings

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Win32;

#endregion

namespace QuataVik.FlexibleTreeView.EditControls
{
  [ToolboxItem(false)]
  public class ComboBoxEditorControl : ComboBox, IComboBoxEditorControl, IEditorControl
  {


    #region Properties

    public IList Items
    {
      get { return base.Items; }
    }

    #endregion Properties

    public event EventHandler ContentChanged;
    public event TreeAction<IComboBoxEditorControl> SelectedItemIndexChanged;

    #region Methods

    public new int Width
    {
      get { return (base.Width); }
      set
      {
        base.Width = value;
        // The drop-down width is worked out from the items present at this moment, so items added
        // later change it only when Width is set again.
        this.fit_width();
      }
    }

    public override int SelectedIndex
    {
      get
      {
        return base.SelectedIndex;
      }
      set
      {
        // Negative indexes, including -1, are ignored, so this setter cannot clear the selection;
        // indexes at or past Items.Count are ignored as well.
        if (value < 0)
          return;

        if (0 <= value && value < this.Items.Count)
          base.SelectedIndex = value;
      }
    }

    public int MaxDropDownItems
    {
      get
      {
        return base.MaxDropDownItems;
      }
      set
      {
        // A value of -1 turns IntegralHeight on and keeps the previous MaxDropDownItems; any other
        // value turns it off and is stored.
        base.IntegralHeight = (value == -1);
        if (!IntegralHeight)
          base.MaxDropDownItems = value;
      }
    }

    public void BeforeShow()
    {
    }

    #endregion

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      if (SelectedItemIndexChanged != null)
        SelectedItemIndexChanged(this);

      if (ContentChanged != null)
        ContentChanged(this, e);
    }

    public void GetPreferredWidth(ref int pProposedWidth)
    {
      NativeTypes.COMBOBOXINFO info = new NativeTypes.COMBOBOXINFO();
      // The native call reads cbSize to know the structure size, so it must be set before the
      // call.
      info.cbSize = Marshal.SizeOf(info);

      // Adds the drop-down button width to the caller's width; if the call fails, the width is
      // left as it was.
      if (ApiControlHelper.GetComboBoxInfo(Handle, ref info))
        pProposedWidth += (info.rcButton.right - info.rcButton.left);
    }

    private void fit_width()
    {
      int length = 0;
      foreach (object item in this.Items)
        length = Math.Max(length, TextLayoutHelper.BasicMeasureText(item.ToString(), this.Font).Width);

      // For example, items measuring 80 px in a 120 px box give a 120 px list; on a 1920 px wide
      // screen, a 1200 px item is cut to 960.
      if (length < Width)
        length = Width;

      if (length > Screen.PrimaryScreen.Bounds.Width / 2)
        length = Screen.PrimaryScreen.Bounds.Width / 2;

      this.DropDownWidth = length;
    }


    #region IComboBoxEditorControl Members

    bool IComboBoxEditorControl.DroppedDown
    {
      get { return this.DroppedDown; }
      set { this.DroppedDown = value; }
    }

    #endregion

    #region IEditorControl Members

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

    int IEditorControl.Height
    {
      get { return this.Height; }
      set { this.Height = value; }
    }

    bool IEditorControl.Focus()
    {
      return this.Focus();
    }

    #endregion
  }
}
