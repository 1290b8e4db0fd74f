/*
 * Builds a colour chooser control: Initialize fills three designer panels with fixed rows of
 * colour boxes through AddColorLine, and OnCreateControl later attaches tooltips and hover/select
 * handlers to every box it finds in them. Choices from a box, the preview double-click, the
 * transparent button or the pop-up selector all end in OnColorSelected, which raises ColorSelected
 * and then records the colour in a static recent-colours list shared by every ColorPicker
 * instance. Hovers from boxes, the pop-up and the trackbar go through OnColorHover to ColorHover.
 * The recent list is read when a picker is created, so a new choice appears only in pickers
 * created afterwards.
 */
namespace QuataVik.Controls.ColorPicker
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Drawing;
   using System.Text;
   using System.Windows.Forms;
   using QuataVik.FlexibleTreeView;
   using QuataVik.FlexibleTreeView.Nodes;

   internal partial class ColorPicker : UserControl
   {
      /// <summary>
      /// Raised with pIsUnderCursor true while a colour is under the cursor, and false when it
      /// leaves; the pop-up reports a leave as Color.Empty.
      /// </summary>
      internal delegate void ColorHoverEventHandler(ColorPicker pSender, Color pColor, bool pIsUnderCursor);

      internal delegate void ColorSelectedEventHandler(ColorPicker pSender, Color pColor);

      public event ColorHoverEventHandler ColorHover;
      public event ColorSelectedEventHandler ColorSelected;

      /// <summary>
      /// Hidden from the designer's property grid because its value lives in the preview box rather
      /// than in a field of this class.
      /// </summary>
      [Browsable(false)]
      public Color PreviewAreaColor
      {
         get
         {
            return this.clPreview.hz();
         }

         set
         {
            this.clPreview.hx(value);
            // The trackbar's range is 0 to 255, so any alpha byte fits; this keeps the slider in
            // step with a colour set from code or by Ctrl-click.
            this.tbAlphaChannel.Value = value.A;
            this.UpdatePreviewColorTooltip();
         }
      }

      public bool AntiAlias
      {
         get
         {
            return this.m_AntiAlias;
         }

         // Pushes the flag to each label and button that draws text, then repaints the control
         // itself.
         set
         {
            this.m_AntiAlias = value;
            this.lAlpha.kc(value);
            this.lThemeColors.kc(value);
            this.lStandardColors.kc(value);
            this.bMoreColors.AntiAlias = value;
            this.lLastColors.kc(value);
            this.bSelectTransparent.AntiAlias = value;
            this.Invalidate();
         }
      }

      /// <summary>
      /// Created on first access only, so the extra selector and its two handlers exist only once
      /// the "more colours" button has been clicked.
      /// </summary>
      private p ColorsSelector
      {
         get
         {
            if (this.m_ColorsSelector == null)
            {
               this.m_ColorsSelector = new p();
               this.m_ColorsSelector.jo(this.ColorsSelector_ColorPreview);
               this.m_ColorsSelector.jo(this.ColorsSelector_ColorSelected);
            }

            return this.m_ColorsSelector;
         }
      }

      /// <summary>
      /// Number of boxes in each palette row and the capacity of the recent-colours list, so every
      /// remembered colour has a box to show it.
      /// </summary>
      private const int ColorLineLength = 10;
      private fm Popup;
      /// <summary>
      /// Static, so the history is shared by all pickers and outlives any one of them; it stays
      /// null until the first selection that has a subscriber.
      /// </summary>
      private static List<Color> LastSelectedColors;
      /// <summary>
      /// Cached KnownColor values, filled on the first name lookup and reused for every later
      /// tooltip.
      /// </summary>
      private Array KnownColorsList;
      private ToolTip Tooltip;
      private bool m_AntiAlias;
      private p m_ColorsSelector;

      public ColorPicker()
      {
         // The designer panels must exist before Initialize adds colour boxes to them.
         this.InitializeComponent();

         this.Initialize();

         // Created here so it exists before OnCreateControl attaches tooltips to the boxes.
         this.Tooltip = new ToolTip();

         this.clPreview.hx(this.ColorItem_ColorHover);

         this.Popup = new fm();
         this.Popup.act(true);
      }

      private void Initialize()
      {
         Color[] themeColors = new[]
                          {
                             Color.White, Color.Black,
                             Color.FromArgb(238, 236, 225), Color.FromArgb(31, 73, 125),
                             Color.FromArgb(79, 129, 189), Color.FromArgb(192, 80, 77),
                             Color.FromArgb(155, 187, 89), Color.FromArgb(128, 100, 162),
                             Color.FromArgb(75, 172, 198), Color.FromArgb(247, 150, 70),
                          };

         // Row y positions: 4 for the base row, then 23, 36, 49, 62 and 75 (13 apart), so only the
         // first and last shaded rows get top and bottom borders and together they read as one
         // framed block.
         AddColorLine(this.panThemeColors, themeColors, 4, eBorder.All);

         Color[] themeRow1 = new[]
                            {
                               Color.FromArgb(242, 242, 242), Color.FromArgb(127, 127, 127),
                               Color.FromArgb(221, 217, 195), Color.FromArgb(198, 217, 240),
                               Color.FromArgb(219, 229, 241), Color.FromArgb(242, 220, 219),
                               Color.FromArgb(235, 241, 221), Color.FromArgb(229, 224, 236),
                               Color.FromArgb(219, 238, 243), Color.FromArgb(253, 234, 218)
                            };

         Color[] themeRow2 = new[]
                            {
                               Color.FromArgb(216, 216, 216), Color.FromArgb(89, 89, 89),
                               Color.FromArgb(196, 189, 151), Color.FromArgb(141, 179, 226),
                               Color.FromArgb(184, 204, 228), Color.FromArgb(229, 185, 183),
                               Color.FromArgb(215, 227, 188), Color.FromArgb(204, 193, 217),
                               Color.FromArgb(183, 221, 232), Color.FromArgb(251, 213, 181)
                            };

         Color[] themeRow3 = new[]
                            {
                               Color.FromArgb(191, 191, 191), Color.FromArgb(63, 63, 63),
                               Color.FromArgb(147, 137, 83), Color.FromArgb(84, 141, 212),
                               Color.FromArgb(149, 179, 215), Color.FromArgb(217, 150, 148),
                               Color.FromArgb(195, 214, 155), Color.FromArgb(178, 162, 199),
                               Color.FromArgb(146, 205, 220), Color.FromArgb(250, 192, 143)
                            };

         Color[] themeRow4 = new[]
                            {
                               Color.FromArgb(165, 165, 165), Color.FromArgb(38, 38, 38),
                               Color.FromArgb(73, 68, 41), Color.FromArgb(23, 54, 93),
                               Color.FromArgb(54, 96, 146), Color.FromArgb(149, 55, 52),
                               Color.FromArgb(118, 146, 60), Color.FromArgb(95, 73, 122),
                               Color.FromArgb(49, 133, 155), Color.FromArgb(227, 108, 9)
                            };

         Color[] themeRow5 = new[]
                            {
                               Color.FromArgb(127, 127, 127), Color.FromArgb(12, 12, 12),
                               Color.FromArgb(29, 27, 16), Color.FromArgb(15, 36, 62),
                               Color.FromArgb(36, 64, 97), Color.FromArgb(99, 36, 35),
                               Color.FromArgb(79, 97, 40), Color.FromArgb(63, 49, 81),
                               Color.FromArgb(32, 88, 103), Color.FromArgb(151, 72, 6)
                            };

         AddColorLine(this.panThemeColors, themeRow1, 23, eBorder.Left | eBorder.Top | eBorder.Right);
         AddColorLine(this.panThemeColors, themeRow2, 36, eBorder.Left | eBorder.Right);
         AddColorLine(this.panThemeColors, themeRow3, 49, eBorder.Left | eBorder.Right);
         AddColorLine(this.panThemeColors, themeRow4, 62, eBorder.Left | eBorder.Right);
         AddColorLine(this.panThemeColors, themeRow5, 75, eBorder.Left | eBorder.Right | eBorder.Bottom);

         Color[] standardColors = new[]
                            {
                               Color.FromArgb(192, 0, 0), Color.Red, Color.FromArgb(255, 192, 0), Color.Yellow,
                               Color.FromArgb(146, 208, 80), Color.FromArgb(0, 176, 80),
                               Color.FromArgb(0, 176, 240), Color.FromArgb(0, 112, 192), Color.FromArgb(0, 32, 96),
                               Color.FromArgb(112, 48, 160),
                            };

         AddColorLine(this.panStdColors, standardColors, 4, eBorder.All);

         // A row of default colours; LayoutLastColorsPanel later recolours or hides each box from
         // the shared history.
         Color[] lastColors = new Color[ColorPicker.ColorLineLength];

         AddColorLine(this.panLastColors, lastColors, 4, eBorder.All);

         // Runs here so the size is fixed before the control is first shown.
         this.DoLayout();
      }

      protected override void OnCreateControl()
      {
         base.OnCreateControl();
         this.UpdatePreviewColorTooltip();

         // The recent row and its header stay hidden until at least one colour has been recorded.
         bool showLastColors =
            LastSelectedColors != null &&
            LastSelectedColors.Count > 0;

         this.panLastColors.Visible = showLastColors;
         this.lLastColors.Visible = showLastColors;
         this.LayoutLastColorsPanel();

         // Handlers and tooltips are attached here rather than in Initialize, after the recent row
         // has been recoloured, so each tooltip describes the box's current colour.
         this.AttachColorBoxEvents(this.panThemeColors);
         this.AttachColorBoxEvents(this.panStdColors);
         this.AttachColorBoxEvents(this.panLastColors);
      }

      protected override void OnVisibleChanged(EventArgs e)
      {
         base.OnVisibleChanged(e);

         // Clears every tooltip text when the picker is hidden.
         if (!this.Visible)
            this.Tooltip.RemoveAll();
      }

      private void DoLayout()
      {
         // Example: 19 + 94 + 19 + 21 + 19 + 19 = 191 pixels; once a history exists the recent
         // header and row add 19 + 21, giving 231.
         int height =
            this.lThemeColors.Height +
            this.panThemeColors.Height +
            this.lStandardColors.Height +
            this.panStdColors.Height +
            this.bMoreColors.Height +
            this.bSelectTransparent.Height;

         // Checks only for null, so a history that exists but is empty still reserves space for
         // the hidden recent row.
         if (LastSelectedColors != null)
            height += this.lLastColors.Height + this.panLastColors.Height;

         var size = new Size(220, height);
         // Setting both limits to the same size pins the control to it, so Height below is exactly
         // this value; 220 is the 175-pixel palette plus the 45-pixel alpha strip.
         this.MaximumSize = this.MinimumSize = size;

         // Puts the label 3 pixels above the bottom edge and stretches the trackbar down to it:
         // with height 191 and a 12-pixel label, the label top is 176 and the trackbar height is
         // 176 - 41 + 3 = 138.
         this.lAlpha.Top = this.Height - this.lAlpha.Height - 3;
         this.tbAlphaChannel.Height = this.lAlpha.Top - this.tbAlphaChannel.Top + 3;
      }

      private static void AddColorLine(Control pParent, Color[] pColors, int pYPos, eBorder pBorder)
      {
         // Boxes are laid left to right from x = 3 with a 4-pixel gap; every box in one call
         // shares the y position and border style.
         int x = 3;
         foreach (Color c in pColors)
         {
            var colorBox = new f(c);
            colorBox.hx(pBorder);
            colorBox.Visible = true;
            colorBox.Parent = pParent;
            colorBox.Location = new Point(x, pYPos);
            x += colorBox.Width + 4;
         }
      }

      private void AttachColorBoxEvents(Control pParent)
      {
         // Skips any child that is not a colour box, so panels may hold other controls.
         foreach (Control c in pParent.Controls)
         {
            var colorBox = c as f;
            if (colorBox == null)
               continue;

            this.Tooltip.SetToolTip(colorBox, this.FormatColorTooltip(colorBox.hz(), true));
            colorBox.hx(this.ColorItem_ColorHover);
            colorBox.hx(this.ColorItem_ColorSelected);
         }
      }

      private string FormatColorTooltip(Color pColor, bool pAddHint)
      {
         var text = new StringBuilder();

         string name;
         // The name line is added only when an exact, non-system known colour matches.
         if (this.GetColorName(ref pColor, out name))
            text.AppendLine(dq.xy(-834360076) + name);

         text.Append(string.Format(
            dq.xy(-834360185),
            Environment.NewLine,
            pColor.R, pColor.G, pColor.B, pColor.A));

         // The hint is left out for the preview box, which builds its own heading in
         // UpdatePreviewColorTooltip.
         if (pAddHint)
         {
            text.Append(Environment.NewLine);
            text.Append(Environment.NewLine);
            text.Append(dq.xy(-834360237));
         }

         return text.ToString();
      }

      private bool GetColorName(ref Color pColor, out string pColorName)
      {
         if (this.KnownColorsList == null)
            this.KnownColorsList = Enum.GetValues(typeof(KnownColor));

         // Returns the first match in enum order; ToArgb includes alpha, so a half-transparent red
         // gets no name, and system colours are skipped even when their value matches.
         foreach (KnownColor knownColor in this.KnownColorsList)
         {
            var namedColor = Color.FromKnownColor(knownColor);
            if (pColor.ToArgb() != namedColor.ToArgb() || namedColor.IsSystemColor)
               continue;

            pColorName = namedColor.Name;
            return true;
         }

         pColorName = null;
         return false;
      }

      private void UpdatePreviewColorTooltip()
      {
         var text = new StringBuilder(dq.xy(-834360305));

         text.Append(Environment.NewLine);
         text.Append(Environment.NewLine);
         text.Append(this.FormatColorTooltip(this.clPreview.hz(), false));

         this.Tooltip.SetToolTip(this.clPreview, text.ToString());
      }

      private void ColorItem_ColorSelected(f pColorBox)
      {
         // Holding Ctrl only loads the colour into the preview area (and its alpha into the
         // trackbar) without raising ColorSelected, so the user can adjust alpha before confirming
         // by double-clicking the preview.
         if ((Control.ModifierKeys & Keys.Control) != 0)
            this.PreviewAreaColor = pColorBox.hz();
         else
            this.OnColorSelected(pColorBox.hz());
      }

      private void OnColorSelected(Color pColor)
      {
         // With no subscriber nothing is raised and the colour is not added to the history.
         if (this.ColorSelected != null)
         {
            this.ColorSelected(this, pColor);
            AddColorToLastSelectedColors(pColor);
         }
      }

      private void ColorItem_ColorHover(f pColorBox, bool pIsUnderCursor)
      {
         this.OnColorHover(pColorBox.hz(), pIsUnderCursor);
         // On entry the box's existing tooltip text is set again on that same box.
         if (pIsUnderCursor)
            this.Tooltip.SetToolTip(pColorBox, this.Tooltip.GetToolTip(pColorBox));
      }

      private void OnColorHover(Color pColor, bool pIsUnderCursor)
      {
         if (this.ColorHover != null)
            this.ColorHover(this, pColor, pIsUnderCursor);
      }

      private void bMoreColors_Click(object sender, EventArgs e)
      {
         this.ColorsSelector.jp();
         this.Popup.acs(this.bMoreColors, this.ColorsSelector);
      }

      private void ColorsSelector_ColorPreview(NodeWithColor pNode)
      {
         // A null node from the pop-up means the pointer left its colours, reported as Color.Empty
         // with pIsUnderCursor false.
         if (pNode!=null)
            this.OnColorHover(pNode.Color, true);
         else
            this.OnColorHover(Color.Empty, false);
      }

      private void ColorsSelector_ColorSelected(p pColorSelector)
      {
         // Hides the pop-up before raising the event, so subscriber code runs with the pop-up
         // already closed.
         this.Popup.Hide();

         this.OnColorSelected(pColorSelector.jq());
      }

      private void tbAlphaChannel_Scroll(object sender, EventArgs e)
      {
         // The cast to byte cannot overflow because the trackbar's range is 0 to 255.
         this.clPreview.hx((byte)this.tbAlphaChannel.Value);
         this.UpdatePreviewColorTooltip();

         // Reported as a hover, not a selection; the new alpha is committed only by
         // double-clicking the preview.
         this.OnColorHover(this.clPreview.hz(), true);
      }

      private void clPreview_DoubleClick(object sender, EventArgs e)
      {
         this.OnColorSelected(this.clPreview.hz());
      }

      /// <summary>
      /// Keeps at most ColorLineLength entries, oldest first; re-selecting an existing colour moves
      /// it to the end instead of adding a duplicate.
      /// </summary>
      private static void AddColorToLastSelectedColors(Color pColor)
      {
         bool removed = false;
         if (LastSelectedColors == null)
            LastSelectedColors = new List<Color>(10);

         for (int x = 0; x < LastSelectedColors.Count; x++)
         {
            // Color equality compares the name and known-colour state as well as ARGB, so
            // Color.Red and an unnamed 255,0,0 count as different entries.
            if (LastSelectedColors[x] == pColor)
            {
               LastSelectedColors.RemoveAt(x);
               removed = true;
               break;
            }
         }

         // Example: with ten entries and a new colour, entry 0 (the oldest) is dropped and the new
         // one appended, leaving ten; a moved entry needs no eviction because removing it already
         // freed a slot.
         if (!removed && LastSelectedColors.Count == ColorLineLength)
            LastSelectedColors.RemoveAt(0);

         LastSelectedColors.Add(pColor);
      }

      private void LayoutLastColorsPanel()
      {
         // Box x shows history entry x, so the oldest colour is on the left; every child is cast
         // to the box type, so this panel must contain only boxes.
         for (int x = 0; x < this.panLastColors.Controls.Count; x++)
         {
            var colorItem = (f)this.panLastColors.Controls[x];
            if (LastSelectedColors == null || x >= LastSelectedColors.Count)
               colorItem.Visible = false;
            else
               colorItem.hx(LastSelectedColors[x]);
         }
      }

      private void bSelectEmpty_Click(object sender, EventArgs e)
      {
         // Color.Empty stands for "no colour" and goes through the same path as any other choice,
         // including the history.
         this.OnColorSelected(Color.Empty);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (this.components != null))
            this.components.Dispose();

         base.Dispose(disposing);
      }
   }
}
