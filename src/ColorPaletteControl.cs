/*
 * Builds a palette of swatches: a six-row grid, a standard row and a recent row, plus a preview
 * swatch with a vertical alpha slider. Swatch state changes, slider scrolls and node changes in
 * the custom picker raise the color-selected callback as a preview. Swatch clicks, preview
 * double-clicks, the paste button and custom picks raise the color-changed callback, which also
 * records the color in a recent list shared by all instances. Ctrl+click only loads a swatch into
 * the preview. The constructor creates and lays out swatches; OnCreateControl then fills the
 * recent row and attaches tooltips and handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Controls;
using QuataVik.FlexibleTreeView.Controls.Popup;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Resources;

[System.ComponentModel.DesignTimeVisible(false)]
internal sealed class ColorPaletteControl : UserControl
{
   #region VARIABLES
   
   /// <summary>
   /// Preview callback carrying an active flag; nothing raised through it touches the recent list.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   private ColorSelectedHandler _colorSelected;
   
   /// <summary>
   /// Commit callback; whether it has any handler also decides whether SendColorBoxClick records
   /// the color as recent.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   private ColorChangedHandler _colorChanged;
   
   /// <summary>
   /// Auto-closing host that shows the custom picker under the custom button; it is created in the
   /// constructor rather than added to components, so Dispose releases it explicitly.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   private readonly PopupHost _popupHost;
   
   /// <summary>
   /// Six rows of ten colors: FillColorPanels draws row 0 as a separate top strip and rows 1 to 5
   /// as one joined block beneath it.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   private readonly static Color[][] COLORS = new Color[][]
   {
      new Color[] 
      { 
         Color.White, Color.Black, Color.FromArgb(238, 236, 225), Color.FromArgb(31, 73, 125), Color.FromArgb(79, 129, 189), Color.FromArgb(192, 80, 77), Color.FromArgb(155, 187, 89), Color.FromArgb(128, 100, 162), Color.FromArgb(75, 172, 198), Color.FromArgb(247, 150, 70) 
      },
      new Color[] 
      { 
         Color.FromArgb(242, 242, 242), Color.FromArgb(127, 127, 127), Color.FromArgb(221, 217, 195), Color.FromArgb(198, 217, 240), Color.FromArgb(219, 229, 241), Color.FromArgb(242, 220, 219), Color.FromArgb(235, 241, 221), Color.FromArgb(229, 224, 236), Color.FromArgb(219, 238, 243), Color.FromArgb(253, 234, 218) 
      },
      new Color[] 
      { 
         Color.FromArgb(216, 216, 216), Color.FromArgb(89, 89, 89), Color.FromArgb(196, 189, 151), Color.FromArgb(141, 179, 226), Color.FromArgb(184, 204, 228), Color.FromArgb(229, 185, 183), Color.FromArgb(215, 227, 188), Color.FromArgb(204, 193, 217), Color.FromArgb(183, 221, 232), Color.FromArgb(251, 213, 181) 
      },
      new Color[] 
      { 
         Color.FromArgb(191, 191, 191), Color.FromArgb(63, 63, 63), Color.FromArgb(147, 137, 83), Color.FromArgb(84, 141, 212), Color.FromArgb(149, 179, 215), Color.FromArgb(217, 150, 148), Color.FromArgb(195, 214, 155), Color.FromArgb(178, 162, 199), Color.FromArgb(146, 205, 220), Color.FromArgb(250, 192, 143) 
      },
      new Color[] 
      { 
         Color.FromArgb(165, 165, 165), Color.FromArgb(38, 38, 38), Color.FromArgb(73, 68, 41), Color.FromArgb(23, 54, 93), Color.FromArgb(54, 96, 146), Color.FromArgb(149, 55, 52), Color.FromArgb(118, 146, 60), Color.FromArgb(95, 73, 122), Color.FromArgb(49, 133, 155), Color.FromArgb(227, 108, 9) 
      },
      new Color[] 
      { 
         Color.FromArgb(127, 127, 127), Color.FromArgb(12, 12, 12), Color.FromArgb(29, 27, 16), Color.FromArgb(15, 36, 62), Color.FromArgb(36, 64, 97), Color.FromArgb(99, 36, 35), Color.FromArgb(79, 97, 40), Color.FromArgb(63, 49, 81), Color.FromArgb(32, 88, 103), Color.FromArgb(151, 72, 6) 
      }
   };
   
   /// <summary>
   /// Ten colors for the single standard row.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   private readonly static Color[] STANDARD_COLORS = new Color[]
   {
      Color.FromArgb(192, 0, 0), Color.Red, Color.FromArgb(255, 192, 0), Color.Yellow, Color.FromArgb(146, 208, 80), Color.FromArgb(  0, 176, 80), Color.FromArgb(  0, 176, 240), Color.FromArgb(  0, 112, 192), Color.FromArgb(  0,  32, 96), Color.FromArgb(112, 48, 160)
   };
   
   /// <summary>
   /// Static, so every instance sees the same recent colors, oldest first, at most ten. It stays
   /// null until the first committed color, and UpdateLayouts reserves space for the recent row
   /// only once it exists.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   private static List<Color> _recentColors = null;
   
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   private readonly ToolTip _toolTip = new ToolTip();
   
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   private bool _antiAlias = false;
   
   /// <summary>
   /// Created on first use by GetColorPickerPanel and reused afterwards.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   private ColorPickerPanel _colorPickerPanel = null;
   
   private System.ComponentModel.IContainer components = null;
   private System.Windows.Forms.Panel panelMain;
   private System.Windows.Forms.Panel _panelSettings;
   private ColorSwatch _colorBoxPreview;
   private TrackBar _trackBarAlpha;
   private BorderedLabel _labelCurrentColors;
   private BorderedLabel _labelTransparency;
   private System.Windows.Forms.Panel _panelCurrentColors;
   private BorderedLabel _labelStandardColors;
   private System.Windows.Forms.Panel _panelStandardColors;
   private FlatButton _flatButtonCustom;
   private System.Windows.Forms.Panel _panelRecentColors;
   private BorderedLabel _labelRecentColors;
   private FlatButton _flatButtonPaste;
   
   #endregion
   
   #region CONSTRUCTORS
   
   /// <summary>
   /// InitializeComponent must run first, because InitializeColors places swatches into the
   /// designer panels and UpdateLayouts reads their heights.
   /// </summary>
   public ColorPaletteControl()
   {
      InitializeComponent();
      InitializeColors();
      
      _colorBoxPreview.AddStateHandler(new ItemStateHandler(ShowColorPreview));
      
      PopupHost popupHost = new PopupHost();
      popupHost.SetAutoClose(true);
      _popupHost = popupHost;
   }
   
   #endregion
   
   #region EVENTS
   
   internal delegate void ColorSelectedHandler(ColorPaletteControl sender, Color color, bool active);
   internal delegate void ColorChangedHandler(ColorPaletteControl sender, Color color);
   
   /// <summary>
   /// Combines the handler into the current delegate and publishes it with CompareExchange,
   /// retrying when another thread changed the field in between, so concurrent subscriptions are
   /// not lost.
   /// </summary>
   public void AddColorSelectedHandler(ColorSelectedHandler value)
   {
      ColorSelectedHandler value0;
      ColorSelectedHandler value1 = _colorSelected;
      do
      {
         value0 = value1;
         ColorSelectedHandler value2 = (ColorSelectedHandler)Delegate.Combine(value0, value);
         value1 = System.Threading.Interlocked.CompareExchange(ref _colorSelected, value2, value0);
      } while (value1 != value0);
   }
   
   /// <summary>
   /// Same retry loop as the add method, but with Delegate.Remove; removing a handler that is not
   /// attached leaves the delegate unchanged.
   /// </summary>
   public void RemoveColorSelectedHandler(ColorSelectedHandler value)
   {
      ColorSelectedHandler value0;
      ColorSelectedHandler value1 = _colorSelected;
      do
      {
         value0 = value1;
         ColorSelectedHandler value2 = (ColorSelectedHandler)Delegate.Remove(value0, value);
         value1 = System.Threading.Interlocked.CompareExchange(ref _colorSelected, value2, value0);
      } while (value1 != value0);
   }
   
   public void AddColorChangedHandler(ColorChangedHandler value)
   {
      ColorChangedHandler value0;
      ColorChangedHandler value1 = _colorChanged;
      do
      {
         value0 = value1;
         ColorChangedHandler value2 = (ColorChangedHandler)Delegate.Combine(value0, value);
         value1 = System.Threading.Interlocked.CompareExchange(ref _colorChanged, value2, value0);
      } while (value1 != value0);
   }
   
   public void RemoveColorChangedHandler(ColorChangedHandler value)
   {
      ColorChangedHandler value0;
      ColorChangedHandler value1 = _colorChanged;
      do
      {
         value0 = value1;
         ColorChangedHandler value2 = (ColorChangedHandler)Delegate.Remove(value0, value);
         value1 = System.Threading.Interlocked.CompareExchange(ref _colorChanged, value2, value0);
      } while (value1 != value0);
   }
   
   #endregion
   
   #region PROPERTIES
   
   public Color GetSelectedColor()
   {
      return _colorBoxPreview.GetColor();
   }
   
   /// <summary>
   /// The slider range is 0 to 255, so the alpha byte maps onto it directly; setting Value in code
   /// raises ValueChanged, not Scroll, so no preview callback fires here.
   /// </summary>
   public void SetSelectedColor(Color color)
   {
      _colorBoxPreview.SetColor(color);
      _trackBarAlpha.Value = color.A;
      
      UpdateColorBoxTooltip();
   }
   
   public bool GetAntiAlias()
   {
      return _antiAlias;
   }
   
   /// <summary>
   /// Pushes the flag into every label and button that draws its own text, then repaints.
   /// </summary>
   public void SetAntiAlias(bool value)
   {
      _antiAlias = value;
      
      _labelTransparency.Transparency = value;
      _labelCurrentColors.Transparency = value;
      _labelStandardColors.Transparency = value;
      _flatButtonCustom.AntiAlias = value;
      _labelRecentColors.Transparency = value;
      _flatButtonPaste.AntiAlias = value;
      
      Invalidate();
   }
   
   /// <summary>
   /// Two handlers are attached once: a node-typed one that previews the node's color, and a
   /// panel-typed one that closes the popup and commits the panel's color.
   /// </summary>
   private ColorPickerPanel GetColorPickerPanel()
   {
      if (_colorPickerPanel == null)
      {
         _colorPickerPanel = new ColorPickerPanel();
         _colorPickerPanel.AddColorChanged(new Action<NodeWithColor>(NodeColorPicked));
         _colorPickerPanel.AddColorChanged(new Action<ColorPickerPanel>(ColorPickerPanel_ColorPicked));
      }
      
      return _colorPickerPanel;
   }
   
   #endregion
   
   #region METHODS
   
   private void InitializeColors()
   {
      FillColorPanels();
      UpdateLayouts();
   }
   
   /// <summary>
   /// The top strip sits at y 4 with full borders; grid rows sit at 23 + 13 * row, so y is 23, 36,
   /// 49, 62 and 75. Only the first grid row adds a top border and only the last adds a bottom one,
   /// so the five rows frame as one block. The recent row gets ten placeholder swatches that
   /// UpdateRecentColorBoxes fills later.
   /// </summary>
   private void FillColorPanels()
   {
      ColorsToPanel(_panelCurrentColors, COLORS[0], 4, eBorder.All);
      
      for (int row = 0; row < 5; row++)
      {
         eBorder border = eBorder.Left | eBorder.Right;
         
         if (row == 0)
            border |= eBorder.Top;
         else if (row == 4)
            border |= eBorder.Bottom;
         
         ColorsToPanel(_panelCurrentColors, COLORS[row + 1], 23 + 13 * row, border);
      }
      
      ColorsToPanel(_panelStandardColors, STANDARD_COLORS, 4, eBorder.All);
      ColorsToPanel(_panelRecentColors, new Color[10], 4, eBorder.All);
   }
   
   /// <summary>
   /// Recent row visibility requires a non-empty list. UpdateRecentColorBoxes runs before
   /// RegisterColorBoxes so the tooltips built there read the recent colors, not the placeholders.
   /// </summary>
   protected override void OnCreateControl()
   {
      base.OnCreateControl();
      
      UpdateColorBoxTooltip();
      
      bool hasRecentColors = _recentColors != null && _recentColors.Count > 0;
      _panelRecentColors.Visible = hasRecentColors;
      _labelRecentColors.Visible = hasRecentColors;
      
      UpdateRecentColorBoxes();
      
      RegisterColorBoxes(_panelCurrentColors);
      RegisterColorBoxes(_panelStandardColors);
      RegisterColorBoxes(_panelRecentColors);
   }
   
   protected override void OnVisibleChanged(EventArgs e)
   {
      base.OnVisibleChanged(e);
      
      // ToolTip.RemoveAll drops the text of every registered swatch, not only the one currently
      // shown.
      if (!Visible)
         _toolTip.RemoveAll();
   }
   
   /// <summary>
   /// Locks the control to a width of 220 and the summed height of the top-docked sections. At
   /// designer sizes this is 23+116+23+26+23+23 = 234, or 283 with the recent label and row. The
   /// transparency label then sits 3 pixels above the bottom: with height 234 and label height 17
   /// it lands at y 214. The slider is stretched to overlap it by 3 pixels: 214 - 50 + 3 = 167. The
   /// constructor calls this, so the recent rows count only if an earlier instance already
   /// committed a color.
   /// </summary>
   private void UpdateLayouts()
   {
      int totalControlsHeight = _labelCurrentColors.Height + _panelCurrentColors.Height + _labelStandardColors.Height + _panelStandardColors.Height + _flatButtonCustom.Height + _flatButtonPaste.Height;
      
      if (_recentColors != null)
         totalControlsHeight += _labelRecentColors.Height + _panelRecentColors.Height;
      
      Size size = new Size(220, totalControlsHeight);
      this.MaximumSize = size;
      this.MinimumSize = size;
      
      _labelTransparency.Top = this.Height - _labelTransparency.Height - 3;
      _trackBarAlpha.Height = _labelTransparency.Top - _trackBarAlpha.Top + 3;
   }
   
   /// <summary>
   /// Lays swatches left to right from x 3, each one starting 4 pixels past the previous swatch's
   /// right edge.
   /// </summary>
   private static void ColorsToPanel(Control target, Color[] colors, int top, eBorder border)
   {
      int left = 3;
      
      foreach (Color color in colors)
      {
         ColorSwatch colorBox = new ColorSwatch(color);
         colorBox.Borders = border;
         colorBox.Parent = target;
         colorBox.Location = new Point(left, top);
         left += colorBox.Width + 4;
      }
   }
   
   /// <summary>
   /// Non-swatch children are skipped; each tooltip is built from the swatch color at registration
   /// time.
   /// </summary>
   private void RegisterColorBoxes(Control host)
   {
      foreach (Control control in host.Controls)
      {
         ColorSwatch colorBox = control as ColorSwatch;
         
         if (colorBox != null)
         {
            _toolTip.SetToolTip(colorBox, FormatColorInfo(colorBox.GetColor(), true));
            colorBox.AddStateHandler(new ItemStateHandler(this.ShowColorPreview));
            colorBox.AddClickHandler(new Action<ColorSwatch>(this.ColorBoxesGroup_MouseClicked));
         }
      }
   }
   
   /// <summary>
   /// Index 0 in the format string is the line break, so FromArgb(255, 192, 0) yields "R: 255,"
   /// then "G: 192,", "B: 0," and "Alpha: 255" on separate lines. The name line appears only when
   /// ColorNames reports a known name.
   /// </summary>
   private string FormatColorInfo(Color color, bool showHelpMessage)
   {
      StringBuilder sb = new StringBuilder();
      
      string colorName;
      if (ColorNames.TryGetKnownName(color, out colorName))
         sb.AppendLine("Name: " + colorName);
               
      sb.Append(string.Format("R: {1},{0}G: {2},{0}B: {3},{0}Alpha: {4}", Environment.NewLine, color.R, color.G, color.B, color.A));
      
      if (showHelpMessage)
      {
         sb.Append(Environment.NewLine);
         sb.Append(Environment.NewLine);
         sb.Append("Click on color to select. You can also press and hold the Ctrl key to show details without selecting.");
      }
      
      return sb.ToString();
   }
   
   private void UpdateColorBoxTooltip()
   {
      StringBuilder sb = new StringBuilder("Current Color");
      sb.Append(Environment.NewLine);
      sb.Append(Environment.NewLine);
      sb.Append(FormatColorInfo(_colorBoxPreview.GetColor(), false));
      
      _toolTip.SetToolTip(_colorBoxPreview, sb.ToString());
   }
   
   /// <summary>
   /// Ctrl+click only loads the color into the preview and slider, without raising color-changed or
   /// touching the recent list.
   /// </summary>
   private void ColorBoxesGroup_MouseClicked(ColorSwatch sender)
   {
      if ((ModifierKeys & Keys.Control) != 0)
      {
         SetSelectedColor(sender.GetColor());
         return;
      }
      
      SendColorBoxClick(sender.GetColor());
   }
   
   /// <summary>
   /// With no color-changed handler attached, the color is neither sent nor recorded as recent.
   /// </summary>
   private void SendColorBoxClick(Color color)
   {
      if (_colorChanged != null)
      {
         _colorChanged(this, color);
         AddRecentColor(color);
      }
   }
   
   private void ShowColorPreview(ColorSwatch sender, bool active)
   {
      ShowColorPreview(sender.GetColor(), active);
      
      if (active)
         _toolTip.SetToolTip(sender, _toolTip.GetToolTip(sender));
   }
   
   private void ShowColorPreview(Color newColor, bool active)
   {
      if (_colorSelected != null)
         _colorSelected(this, newColor, active);
   }
   
   /// <summary>
   /// The picker panel is reused between openings, so its selections are cleared before each show.
   /// </summary>
   private void FlatButtonCustom_Click(object sender, EventArgs e)
   {
      GetColorPickerPanel().ClearSelections();
      
      _popupHost.ShowPopup(_flatButtonCustom, GetColorPickerPanel());
   }
   
   /// <summary>
   /// A null node ends the preview by sending Color.Empty with active set to false.
   /// </summary>
   private void NodeColorPicked(NodeWithColor node)
   {
      if (node != null)
      {
         ShowColorPreview(node.Color, true);
         return;
      }
      
      ShowColorPreview(Color.Empty, false);
   }
   
   private void ColorPickerPanel_ColorPicked(ColorPickerPanel panel)
   {
      _popupHost.Close();
      SendColorBoxClick(panel.GetSelectedColor());
   }
   
   /// <summary>
   /// The slider range is 0 to 255, so the byte cast loses nothing.
   /// </summary>
   private void TrackBarAlpha_Scroll(object sender, EventArgs e)
   {
      _colorBoxPreview.Alpha = (byte)_trackBarAlpha.Value;
      
      UpdateColorBoxTooltip();
      
      ShowColorPreview(_colorBoxPreview.GetColor(), true);
   }
   
   private void ColorBoxPreview_DoubleClick(object sender, EventArgs e)
   {
      SendColorBoxClick(_colorBoxPreview.GetColor());
   }
   
   /// <summary>
   /// On a duplicate, the existing entry is removed and re-appended, so the count is unchanged. A
   /// new color evicts index 0 only when the list is full. Example: with c0..c9 stored, adding c3
   /// gives c0..c2, c4..c9, c3, while adding a new x drops c0 and appends x. Color equality also
   /// compares known-color identity, so Color.Red and FromArgb(255, 0, 0) are stored as separate
   /// entries.
   /// </summary>
   private static void AddRecentColor(Color color)
   {
      bool replaced = false;
      
      if (_recentColors == null)
         _recentColors = new List<Color>(10);
      
      for (int i = 0; i < _recentColors.Count; i++)
      {
         if (_recentColors[i] == color)
         {
            _recentColors.RemoveAt(i);
            replaced = true;
            break;
         }
      }
      
      if (!replaced && _recentColors.Count == 10)
         _recentColors.RemoveAt(0);
      
      _recentColors.Add(color);
   }
   
   /// <summary>
   /// Swatch i shows recent entry i, oldest on the left; swatches past the list's end are hidden.
   /// The cast holds because FillColorPanels puts only swatches in this panel.
   /// </summary>
   private void UpdateRecentColorBoxes()
   {
      for (int i = 0; i < _panelRecentColors.Controls.Count; i++)
      {
         ColorSwatch colorBox = (ColorSwatch)_panelRecentColors.Controls[i];
         
         if (_recentColors == null || i >= _recentColors.Count)
            colorBox.Visible = false;
         else
            colorBox.SetColor(_recentColors[i]);
      }
   }
   
   /// <summary>
   /// Commits Color.Empty through the same path as a swatch click, so it is recorded as recent too
   /// whenever a handler is attached.
   /// </summary>
   private void FlatButtonPaste_Click(object sender, EventArgs e)
   {
      SendColorBoxClick(Color.Empty);
   }
   
   protected override void Dispose(bool disposing)
   {
      if (disposing && (components != null))
      {
         components.Dispose();
      }
      if (disposing)
         _popupHost.Dispose();
      base.Dispose(disposing);
   }
   
   /// <summary>
   /// Sections docked to the top of panelMain are added in reverse of their on-screen order,
   /// because the last-added child docks first and takes the top edge; reordering these Add calls
   /// reorders the sections. The settings panel docks right at 60 pixels wide, and the slider
   /// starts at 255.
   /// </summary>
   private void InitializeComponent()
   {
      this.panelMain = new System.Windows.Forms.Panel();
      _flatButtonCustom = new FlatButton();
      _flatButtonPaste = new FlatButton();
      _panelRecentColors = new System.Windows.Forms.Panel();
      _labelRecentColors = new BorderedLabel();
      _panelStandardColors = new System.Windows.Forms.Panel();
      _labelStandardColors = new BorderedLabel();
      _panelCurrentColors = new System.Windows.Forms.Panel();
      _labelCurrentColors = new BorderedLabel();
      _panelSettings = new System.Windows.Forms.Panel();
      _labelTransparency = new BorderedLabel();
      _trackBarAlpha = new TrackBar();
      _colorBoxPreview = new ColorSwatch();
      panelMain.SuspendLayout();
      _panelSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(_trackBarAlpha)).BeginInit();
      this.SuspendLayout();
      // 
      // panelMain
      // 
      this.panelMain.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
      this.panelMain.Controls.Add(_flatButtonCustom);
      this.panelMain.Controls.Add(_flatButtonPaste);
      this.panelMain.Controls.Add(_panelRecentColors);
      this.panelMain.Controls.Add(_labelRecentColors);
      this.panelMain.Controls.Add(_panelStandardColors);
      this.panelMain.Controls.Add(_labelStandardColors);
      this.panelMain.Controls.Add(_panelCurrentColors);
      this.panelMain.Controls.Add(_labelCurrentColors);
      this.panelMain.Dock = DockStyle.Fill;
      this.panelMain.Location = new System.Drawing.Point(0, 0);
      this.panelMain.Margin = new System.Windows.Forms.Padding(4);
      this.panelMain.Name = "panelMain";
      this.panelMain.Size = new System.Drawing.Size(233, 347);
      this.panelMain.TabIndex = 3;
      // 
      // _flatButtonCustom
      // 
      _flatButtonCustom.BackColor = System.Drawing.Color.FromArgb(221, 231, 238);
      _flatButtonCustom.Dock = DockStyle.Top;
      _flatButtonCustom.ForeColor = System.Drawing.Color.FromArgb(0, 21, 110);
      _flatButtonCustom.ForeColorDisabled = System.Drawing.Color.Gray;
      _flatButtonCustom.Image = Resources2.ShowColorPicker();
      _flatButtonCustom.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      _flatButtonCustom.ImageHorzShift = 3;
      _flatButtonCustom.Location = new System.Drawing.Point(0, 260);
      _flatButtonCustom.Margin = new System.Windows.Forms.Padding(4);
      _flatButtonCustom.Name = "_flatButtonCustom";
      _flatButtonCustom.Padding = new System.Windows.Forms.Padding(31, 0, 0, 0);
      _flatButtonCustom.Size = new System.Drawing.Size(233, 23);
      _flatButtonCustom.TabIndex = 8;
      _flatButtonCustom.Text = ColorPickerText.More;
      _flatButtonCustom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      _flatButtonCustom.UseVisualStyleBackColor = false;
      _flatButtonCustom.Click += new System.EventHandler(this.FlatButtonCustom_Click);
      // 
      // _flatButtonPaste
      // 
      _flatButtonPaste.BackColor = System.Drawing.Color.FromArgb(221, 231, 238);
      _flatButtonPaste.Dock = DockStyle.Top;
      _flatButtonPaste.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      _flatButtonPaste.ForeColor = System.Drawing.Color.FromArgb(0, 21, 110);
      _flatButtonPaste.ForeColorDisabled = System.Drawing.Color.Gray;
      _flatButtonPaste.Image = Resources2.None();
      _flatButtonPaste.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      _flatButtonPaste.ImageHorzShift = 3;
      _flatButtonPaste.Location = new System.Drawing.Point(0, 237);
      _flatButtonPaste.Margin = new System.Windows.Forms.Padding(4);
      _flatButtonPaste.Name = "_flatButtonPaste";
      _flatButtonPaste.Padding = new System.Windows.Forms.Padding(31, 0, 0, 0);
      _flatButtonPaste.Size = new System.Drawing.Size(233, 23);
      _flatButtonPaste.TabIndex = 11;
      _flatButtonPaste.Text = "Paste Color";
      _flatButtonPaste.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      _flatButtonPaste.UseVisualStyleBackColor = false;
      _flatButtonPaste.Click += new System.EventHandler(this.FlatButtonPaste_Click);
      // 
      // _panelRecentColors
      // 
      _panelRecentColors.Dock = DockStyle.Top;
      _panelRecentColors.Location = new System.Drawing.Point(0, 211);
      _panelRecentColors.Margin = new System.Windows.Forms.Padding(4);
      _panelRecentColors.MaximumSize = new System.Drawing.Size(233, 26);
      _panelRecentColors.MinimumSize = new System.Drawing.Size(233, 26);
      _panelRecentColors.Name = "_panelRecentColors";
      _panelRecentColors.Size = new System.Drawing.Size(233, 26);
      _panelRecentColors.TabIndex = 10;
      // 
      // _labelRecentColors
      // 
      _labelRecentColors.BackColor = System.Drawing.Color.FromArgb(221, 231, 238);
      _labelRecentColors.Borders = eBorder.Bottom;
      _labelRecentColors.BorderColor = System.Drawing.Color.FromArgb(197, 197, 197);
      _labelRecentColors.Dock = DockStyle.Top;
      _labelRecentColors.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      _labelRecentColors.ForeColor = System.Drawing.Color.FromArgb(0, 21, 110);
      _labelRecentColors.Location = new System.Drawing.Point(0, 188);
      _labelRecentColors.Margin = new System.Windows.Forms.Padding(4);
      _labelRecentColors.Name = "_labelRecentColors";
      _labelRecentColors.Padding = new System.Windows.Forms.Padding(11, 0, 0, 0);
      _labelRecentColors.Size = new System.Drawing.Size(233, 23);
      _labelRecentColors.TabIndex = 9;
      _labelRecentColors.Text = ColorPickerText.RecentColors;
      // 
      // _panelStandardColors
      // 
      _panelStandardColors.Dock = DockStyle.Top;
      _panelStandardColors.Location = new System.Drawing.Point(0, 162);
      _panelStandardColors.Margin = new System.Windows.Forms.Padding(4);
      _panelStandardColors.MaximumSize = new System.Drawing.Size(233, 26);
      _panelStandardColors.MinimumSize = new System.Drawing.Size(233, 26);
      _panelStandardColors.Name = "_panelBaseColors";
      _panelStandardColors.Size = new System.Drawing.Size(233, 26);
      _panelStandardColors.TabIndex = 6;
      // 
      // _labelStandardColors
      // 
      _labelStandardColors.BackColor = System.Drawing.Color.FromArgb(221, 231, 238);
      _labelStandardColors.Borders = eBorder.Bottom;
      _labelStandardColors.BorderColor = System.Drawing.Color.FromArgb(197, 197, 197);
      _labelStandardColors.Dock = DockStyle.Top;
      _labelStandardColors.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      _labelStandardColors.ForeColor = System.Drawing.Color.FromArgb(0, 21, 110);
      _labelStandardColors.Location = new System.Drawing.Point(0, 139);
      _labelStandardColors.Margin = new System.Windows.Forms.Padding(4);
      _labelStandardColors.Name = "_panelStandardColors";
      _labelStandardColors.Padding = new System.Windows.Forms.Padding(11, 0, 0, 0);
      _labelStandardColors.Size = new System.Drawing.Size(233, 23);
      _labelStandardColors.TabIndex = 4;
      _labelStandardColors.Text = "Standard Colors";
      // 
      // _panelCurrentColors
      // 
      _panelCurrentColors.Dock = DockStyle.Top;
      _panelCurrentColors.Location = new System.Drawing.Point(0, 23);
      _panelCurrentColors.Margin = new System.Windows.Forms.Padding(4);
      _panelCurrentColors.MaximumSize = new System.Drawing.Size(233, 116);
      _panelCurrentColors.MinimumSize = new System.Drawing.Size(233, 116);
      _panelCurrentColors.Name = "_panelCurrentColors";
      _panelCurrentColors.Size = new System.Drawing.Size(233, 116);
      _panelCurrentColors.TabIndex = 5;
      // 
      // _labelCurrentColors
      // 
      _labelCurrentColors.BackColor = System.Drawing.Color.FromArgb(221, 231, 238);
      _labelCurrentColors.Borders = eBorder.Bottom;
      _labelCurrentColors.BorderColor = System.Drawing.Color.FromArgb(197, 197, 197);
      _labelCurrentColors.Dock = DockStyle.Top;
      _labelCurrentColors.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      _labelCurrentColors.ForeColor = System.Drawing.Color.FromArgb(0, 21, 110);
      _labelCurrentColors.Location = new System.Drawing.Point(0, 0);
      _labelCurrentColors.Margin = new System.Windows.Forms.Padding(4);
      _labelCurrentColors.Name = "_labelCurrentColors";
      _labelCurrentColors.Padding = new System.Windows.Forms.Padding(11, 0, 0, 0);
      _labelCurrentColors.Size = new System.Drawing.Size(233, 23);
      _labelCurrentColors.TabIndex = 3;
      _labelCurrentColors.Text = "Current Colors";
      // 
      // _panelSettings
      // 
      _panelSettings.BackColor = System.Drawing.Color.FromArgb(221, 231, 238);
      _panelSettings.Controls.Add(_labelTransparency);
      _panelSettings.Controls.Add(_trackBarAlpha);
      _panelSettings.Controls.Add(_colorBoxPreview);
      _panelSettings.Dock = DockStyle.Right;
      _panelSettings.Location = new System.Drawing.Point(233, 0);
      _panelSettings.Margin = new System.Windows.Forms.Padding(4);
      _panelSettings.Name = "_panelSettings";
      _panelSettings.Size = new System.Drawing.Size(60, 347);
      _panelSettings.TabIndex = 3;
      // 
      // _labelTransparency
      // 
      _labelTransparency.Font = new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      _labelTransparency.ForeColor = System.Drawing.Color.FromArgb(0, 22, 135);
      _labelTransparency.Location = new System.Drawing.Point(13, 254);
      _labelTransparency.Margin = new System.Windows.Forms.Padding(4);
      _labelTransparency.Name = "_labelTransparency";
      _labelTransparency.Size = new System.Drawing.Size(44, 17);
      _labelTransparency.TabIndex = 3;
      _labelTransparency.Text = ColorPickerText.Transparency;
      // 
      // _trackBarAlpha
      // 
      _trackBarAlpha.AutoSize = false;
      _trackBarAlpha.Location = new System.Drawing.Point(15, 50);
      _trackBarAlpha.Margin = new System.Windows.Forms.Padding(4);
      _trackBarAlpha.Maximum = 255;
      _trackBarAlpha.Name = "_trackBarAlpha";
      _trackBarAlpha.Orientation = System.Windows.Forms.Orientation.Vertical;
      _trackBarAlpha.Size = new System.Drawing.Size(32, 210);
      _trackBarAlpha.TabIndex = 2;
      _trackBarAlpha.TickStyle = System.Windows.Forms.TickStyle.None;
      _trackBarAlpha.Value = 255;
      _trackBarAlpha.Scroll += new System.EventHandler(this.TrackBarAlpha_Scroll);
      // 
      // _colorBoxPreview
      // 
      _colorBoxPreview.SetBorderColor(System.Drawing.Color.Black);
      _colorBoxPreview.SetColor(System.Drawing.Color.FromArgb(255, 255, 255));
      _colorBoxPreview.Location = new System.Drawing.Point(8, 6);
      _colorBoxPreview.Margin = new System.Windows.Forms.Padding(4);
      _colorBoxPreview.Name = "_colorBoxPreview";
      _colorBoxPreview.Size = new System.Drawing.Size(47, 43);
      _colorBoxPreview.AddStateHandler(new ItemStateHandler(this.ShowColorPreview));
      _colorBoxPreview.DoubleClick += new System.EventHandler(this.ColorBoxPreview_DoubleClick);
      // 
      // ColorPaletteControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this.panelMain);
      this.Controls.Add(_panelSettings);
      this.Margin = new System.Windows.Forms.Padding(4);
      this.Name = "CustomColorPickerPanel";
      this.Size = new System.Drawing.Size(293, 347);
      panelMain.ResumeLayout(false);
      _panelSettings.ResumeLayout(false);
      _panelSettings.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(_trackBarAlpha)).EndInit();
      this.ResumeLayout(false);
   }
   
   #endregion
}
