using System;
using System.Drawing;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Nodes;

/// <summary>
/// The popup list of the named colors: hovering an entry previews its color, clicking it picks the color.
/// </summary>
[System.ComponentModel.DesignTimeVisible(false)]
internal sealed class ColorPickerPanel : UserControl
{
   #region VARIABLES
   
   private readonly ListBox _listColors;
   private Action<NodeWithColor> _colorPreview;
   private Action<ColorPickerPanel> _colorPicked;
   private int _hotIndex = -1;
   
   #endregion
   
   #region CONSTRUCTORS
   
   public ColorPickerPanel()
   {
      _listColors = new ListBox();
      _listColors.BorderStyle = BorderStyle.None;
      _listColors.Dock = DockStyle.Fill;
      _listColors.DrawMode = DrawMode.OwnerDrawFixed;
      _listColors.IntegralHeight = false;
      _listColors.ItemHeight = 18;
      _listColors.DrawItem += new DrawItemEventHandler(ListColors_DrawItem);
      _listColors.MouseMove += new MouseEventHandler(ListColors_MouseMove);
      _listColors.MouseLeave += new EventHandler(ListColors_MouseLeave);
      _listColors.MouseClick += new MouseEventHandler(ListColors_MouseClick);
      _listColors.KeyDown += new KeyEventHandler(ListColors_KeyDown);
      
      foreach (KnownColor knownColor in Enum.GetValues(typeof(KnownColor)))
      {
         Color color = Color.FromKnownColor(knownColor);
         if (!color.IsSystemColor)
            _listColors.Items.Add(new NodeWithColor(color.Name, color));
      }
      
      Controls.Add(_listColors);
      Size = new Size(180, 260);
   }
   
   #endregion
   
   #region EVENTS
   
   public void AddColorChanged(Action<NodeWithColor> handler)
   {
      _colorPreview += handler;
   }
   
   public void AddColorChanged(Action<ColorPickerPanel> handler)
   {
      _colorPicked += handler;
   }
   
   #endregion
   
   #region METHODS
   
   public Color GetSelectedColor()
   {
      NodeWithColor node = _listColors.SelectedItem as NodeWithColor;
      return node != null ? node.Color : Color.Empty;
   }
   
   public void ClearSelections()
   {
      _listColors.ClearSelected();
      _hotIndex = -1;
   }
   
   private void SetHotIndex(int index)
   {
      if (_hotIndex == index)
         return;
      
      _hotIndex = index;
      
      if (_colorPreview != null)
         _colorPreview(index >= 0 ? (NodeWithColor)_listColors.Items[index] : null);
   }
   
   private void PickSelected()
   {
      if (_listColors.SelectedIndex >= 0 && _colorPicked != null)
         _colorPicked(this);
   }
   
   private void ListColors_MouseMove(object sender, MouseEventArgs e)
   {
      int index = _listColors.IndexFromPoint(e.Location);
      SetHotIndex(index == ListBox.NoMatches ? -1 : index);
   }
   
   private void ListColors_MouseLeave(object sender, EventArgs e)
   {
      SetHotIndex(-1);
   }
   
   private void ListColors_MouseClick(object sender, MouseEventArgs e)
   {
      if (e.Button == MouseButtons.Left && _listColors.IndexFromPoint(e.Location) != ListBox.NoMatches)
         PickSelected();
   }
   
   private void ListColors_KeyDown(object sender, KeyEventArgs e)
   {
      if (e.KeyCode == Keys.Enter)
         PickSelected();
   }
   
   private void ListColors_DrawItem(object sender, DrawItemEventArgs e)
   {
      if (e.Index < 0)
         return;
      
      NodeWithColor node = (NodeWithColor)_listColors.Items[e.Index];
      e.DrawBackground();
      
      Rectangle box = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, 24, e.Bounds.Height - 4);
      using (SolidBrush brush = new SolidBrush(node.Color))
         e.Graphics.FillRectangle(brush, box);
      e.Graphics.DrawRectangle(Pens.Gray, box);
      
      Rectangle textBounds = new Rectangle(box.Right + 4, e.Bounds.Y, e.Bounds.Right - box.Right - 4, e.Bounds.Height);
      TextRenderer.DrawText(e.Graphics, node.Text, e.Font, textBounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
      
      e.DrawFocusRectangle();
   }
   
   #endregion
}
