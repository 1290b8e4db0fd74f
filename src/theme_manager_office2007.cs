/*
 * Supplies the Office 2007 look for the tree view. OnRecreateResources fills the shared Colors
 * table, its gradients and the Images slots, and many entries are copied or derived from entries
 * set a few lines earlier. MeasureVisualElement and DrawVisualElement fetch element images through
 * the tree view. Column header backgrounds are painted as a gradient plus layered border lines in
 * DrawColumnBackgroundElement. Only the three column-background elements can be painted without an
 * image; any other non-interactive element throws.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView
{
    public class ThemeManagerOffice2007 : ThemeManager
    {
        #region Constructor
        public ThemeManagerOffice2007() : base(eVisualTheme.Office2007) { }
        #endregion
        #region Virtual members' implementation
        protected override void OnRecreateResources()
        {
            #region Colors
            // The assignments below run in order, and many later entries read earlier ones. Moving
            // a line above its source would copy a stale or unset value.
            Colors[eColor.TextEnabled] = Color.Black;
            Colors[eColor.TextEnabledFocused] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledInactive] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledSelected] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledSelectedInactive] = Colors[eColor.TextEnabledSelected];
            Colors[eColor.TextEnabledFocusedInactive] = Colors[eColor.TextEnabledSelectedInactive];
            Colors[eColor.TextEnabledHot] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledHotInactive] = Colors[eColor.TextEnabledSelectedInactive];
            Colors[eColor.TextDisabled] = Color.FromArgb(141, 141, 141);
            Colors[eColor.TextDisabledSelected] = Colors[eColor.TextDisabled];
            Colors[eColor.TextDisabledFocused] = Colors[eColor.TextDisabledSelected];
            Colors[eColor.TextDisabledHot] = Colors[eColor.TextDisabled];
            Colors[eColor.LinkForeColor] = Color.Blue;
            Colors[eColor.LinkForeColorHot] = Color.RoyalBlue;
            Colors[eColor.NodeSelectionRectBorder] = Color.FromArgb(147, 145, 176);
            // The two-argument FromArgb keeps gray's RGB but sets alpha to 50 of 255, so the
            // selection rectangle shows what lies beneath it.
            Colors[eColor.NodeSelectionRectBkgnd] = Color.FromArgb(50, Color.Gray);
            Colors[eColor.SelectedNodeBorder] = Color.FromArgb(135, 159, 183);
            Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgnd, Color.FromArgb(235, 249, 253), Color.FromArgb(203, 219, 226));
            Colors[eColor.SelectedNodeBorderInactive] = Color.FromArgb(182, 225, 252);
            Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgndInactive, Color.FromArgb(235, 249, 253), Color.FromArgb(211, 240, 246));
            Colors[eColor.FocusRectForeground] = Color.Black;
            Colors[eColor.FocusRectBkgnd] = GraphicsHelper.GetCompositeColor(Color.White, Colors[eColor.FocusRectForeground], 50);
            Colors[eColor.FocusedNodeBorder] = Colors[eColor.SelectedNodeBorder];
            ColorGradient inverted = Colors.Gradients.GetGradient(eColorGradient.SelectedNodeBkgnd, false).ToInverted();
            Colors.Gradients.Set(eColorGradient.FocusedNodeBkgnd, inverted);
            Colors[eColor.FocusedNodeBorderInactive] = Colors[eColor.SelectedNodeBorderInactive];
            inverted = Colors.Gradients.GetGradient(eColorGradient.SelectedNodeBkgndInactive, false).ToInverted();
            Colors.Gradients.Set(eColorGradient.FocusedNodeBkgndInactive, inverted);
            Colors[eColor.HotNodeBorder] = Color.FromArgb(156, 222, 255);
            Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgnd, Color.FromArgb(239, 255, 255), Color.FromArgb(214, 239, 255));
            // Same RGB as the hot border with alpha replaced by 100, giving (100, 156, 222, 255).
            Colors[eColor.HotNodeBorderInactive] = Color.FromArgb(100, Colors[eColor.HotNodeBorder]);
            ColorGradient g = Colors.Gradients.GetGradient(eColorGradient.HotNodeBkgnd, false);
            Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgndInactive, Color.FromArgb(100, g.Top), Color.FromArgb(100, g.Bottom));
            Colors[eColor.SoftSelectedNodeBorder] = Colors[eColor.HotNodeBorder];
            inverted = Colors.Gradients.GetGradient(eColorGradient.HotNodeBkgnd, false).ToInverted();
            Colors.Gradients.Set(eColorGradient.SoftSelectedNodeBkgnd, inverted);
            Colors[eColor.SoftSelectedNodeBorderInactive] = Color.FromArgb(50, Colors[eColor.SoftSelectedNodeBorder]);
            ColorGradient g2 = Colors.Gradients.GetGradient(eColorGradient.SoftSelectedNodeBkgnd, false);
            Colors.Gradients.CreateAndSet(eColorGradient.SoftSelectedNodeBkgndInactive, Color.FromArgb(50, g2.Top), Color.FromArgb(50, g2.Bottom));
            // Even rows get a single-color gradient, while odd rows use Color.Empty.
            Colors.Gradients.CreateAndSet(eColorGradient.EvenRowBkgnd, Color.FromArgb(237, 246, 255));
            Colors.Gradients.CreateAndSet(eColorGradient.OddRowBkgnd, Color.Empty);
            Colors.Gradients.CreateAndSet(eColorGradient.TreeViewBackground, Color.White, Color.White);
            Colors[eColor.ColumnHeaderBorderEnabled] = Color.FromArgb(158, 182, 206);
            Colors.Gradients.CreateAndSet(eColorGradient.ColumnHeaderBkgndEnabled, Color.FromArgb(249, 252, 253), Color.FromArgb(211, 219, 233));
            Colors[eColor.ColumnHeaderBorderEnabledHot] = Color.FromArgb(135, 159, 183);
            Colors.Gradients.CreateAndSet(eColorGradient.ColumnHeaderBkgndEnabledHot, Color.FromArgb(225, 244, 255), Color.FromArgb(153, 187, 241));
            Colors[eColor.ColumnHeaderBorderEnabledPressed] = Color.FromArgb(243, 199, 110);
            Colors.Gradients.CreateAndSet(eColorGradient.ColumnHeaderBkgndEnabledPressed, Color.FromArgb(189, 198, 211), Color.FromArgb(220, 223, 227));
            Colors[eColor.ColumnHeaderTextEnabled] = Colors[eColor.TextEnabled];
            Colors[eColor.ColumnHeaderTextDisabled] = Colors[eColor.TextDisabled];
            Colors[eColor.ColumnHeaderTextEnabledHot] = Colors[eColor.TextEnabledHot];
            Colors[eColor.ColumnHeaderTextEnabledPressed] = Colors[eColor.TextEnabledHot];
            Colors[eColor.ColumnNodeSeparatorLine] = Color.FromArgb(158, 182, 206);
            Colors.Gradients.CreateAndSet(eColorGradient.ColumnRowsBkgnd, Color.White, Color.White);
            Colors[eColor.NCExpandableDescrEnabled] = Colors[eColor.TextEnabled];
            Colors[eColor.NCExpandableDescrEnabledInactive] = Colors[eColor.TextEnabledInactive];
            Colors[eColor.NCExpandableDescrEnabledFocused] = Colors[eColor.TextEnabledFocused];
            Colors[eColor.NCExpandableDescrEnabledFocusedInactive] = Colors[eColor.TextEnabledFocusedInactive];
            Colors[eColor.NCExpandableDescrEnabledSelected] = Colors[eColor.TextEnabledSelected];
            Colors[eColor.NCExpandableDescrEnabledSelectedInactive] = Colors[eColor.TextEnabledSelectedInactive];
            Colors[eColor.NCExpandableDescrDisabled] = Colors[eColor.TextDisabledSelected];
            Colors[eColor.NCExpandableDescrDisabledFocused] = Colors[eColor.TextDisabledFocused];
            Colors[eColor.NCExpandableDescrDisabledSelected] = Colors[eColor.TextDisabledSelected];
            Colors[eColor.RowHorzSeparator] = Colors[eColor.ColumnNodeSeparatorLine];
            Colors[eColor.DragContentBkgnd] = Color.FromArgb(235, 249, 253);
            Colors[eColor.DragContentBorder] = Color.FromArgb(182, 225, 252);
            Colors[eColor.DropMark] = Color.Black;
            Colors[eColor.TreeBorder] = Color.FromArgb(147, 145, 176);
            Colors[eColor.NodeLine] = Color.Gray;
            #endregion Colors

            #region Images
            // Each image slot is filled from the project's embedded resources.
            Images[eVisualElement.PlusMinusExpanded] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_PlusMinusExpanded;
            Images[eVisualElement.PlusMinusCollapsed] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_PlusMinusCollapsed;
            Images[eVisualElement.ColumnSortDown] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_ColumnSortDown;
            Images[eVisualElement.ColumnSortUp] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_ColumnSortUp;
            Images[eVisualElement.ColumnDragPositionMark] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_ColumnDragPositionMark;
            Images[eVisualElement.ColumnDragPositionMarkDenied] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_ColumnDragPositionMarkDenied;
            Images[eVisualElement.CheckboxChecked] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_CheckboxChecked;
            Images[eVisualElement.CheckboxUnchecked] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_CheckboxUnchecked;
            Images[eVisualElement.CheckboxUnknown] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_CheckboxUnknown;
            Images[eVisualElement.RadioButtonChecked] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_RadioButtonChecked;
            Images[eVisualElement.RadioButtonUnchecked] = global::QuataVik.FlexibleTreeView.Properties.Resources.Office2007_RadioButtonUnchecked;
            #endregion Images
        }

        /// <summary>
        /// Returns the pixel size of the element's image and never scales it.
        /// </summary>
        protected internal override Size MeasureVisualElement(eVisualElement pElement, DrawContext pContext)
        {
            // Only elements that IsInteractiveElement accepts can be measured. Column backgrounds
            // have no image and are rejected with ArgumentException.
            if (!IsInteractiveElement(pElement))
                throw new ArgumentException("Invalid visual element for '" + Theme + "' theme");

            // The image comes from the tree view rather than straight from this theme's Images
            // table.
            Image image = pContext.TreeView.GetImage(pElement);
            // A missing image is an error, not a zero size.
            if (image == null)
                throw new ImageNotDefinedException(pElement);

            return image.Size;
        }

        /// <summary>
        /// Dispatches by element kind. Interactive elements are drawn from their image, and
        /// everything else goes to the column-background painter.
        /// </summary>
        protected internal override void DrawVisualElement(Node pNode, eVisualElement pElement, DrawContext pContext, ref Rectangle pElementBounds)
        {
            if (IsInteractiveElement(pElement))
            {
                Image image = pContext.TreeView.GetImage(pElement);
                if (image == null)
                    throw new ImageNotDefinedException(pElement);

                // Bounds are passed by reference, so GraphicsHelper.DrawImage may update them for
                // the caller.
                GraphicsHelper.DrawImage(image, pContext, ref pElementBounds);
            }
            else
                DrawColumnBackgroundElement(pElement, pContext, ref pElementBounds);
        }

        /// <summary>
        /// Paints a column header cell: gradient fill, a fading bottom border, a right separator
        /// and small highlight pixels.
        /// </summary>
        private void DrawColumnBackgroundElement(eVisualElement pElement, DrawContext pContext, ref Rectangle pElementBounds)
        {
            eColorGradient uiGradient;
            eColor uicolor;
            int n;
            int n2;
            bool b;
            // Each accepted element maps to one border color and one background gradient. Other
            // elements throw ArgumentOutOfRangeException here, unlike the ArgumentException in
            // MeasureVisualElement.
            switch (pElement)
            {
                case eVisualElement.ColumnBackgroundNormal:
                    {
                        uicolor = eColor.ColumnHeaderBorderEnabled;
                        uiGradient = eColorGradient.ColumnHeaderBkgndEnabled;
                        b = true;
                        break;
                    }
                case eVisualElement.ColumnBackgroundPressed:
                    {
                        uicolor = eColor.ColumnHeaderBorderEnabledPressed;
                        uiGradient = eColorGradient.ColumnHeaderBkgndEnabledPressed;
                        b = true;
                        break;
                    }
                case eVisualElement.ColumnBackgroundHot:
                    {
                        uicolor = eColor.ColumnHeaderBorderEnabledHot;
                        uiGradient = eColorGradient.ColumnHeaderBkgndEnabledHot;
                        b = true;
                        break;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("Invalid visual element for '" + Theme + "' theme");
                    }
            }

            // Colors are read through the draw context rather than the Colors table, so the
            // context decides the values actually used.
            GetColorHandler getColorHandler = pContext.GetColor;
            Color uicolor3 = getColorHandler(uicolor);
            GetColorGradientHandler getColorGradientHandler = pContext.GetColorGradient;
            ColorGradient uiColorGradient2 = getColorGradientHandler(uiGradient);
            GraphicsHelper.DrawRectangleGradient(pContext, uiColorGradient2);

            if (!b)
                return;

            // The using block disposes the pen. It is recolored between strokes instead of
            // creating new pens.
            using (Pen pen = new Pen(uicolor3))
            {
                // n and n2 are the last pixel column and row inside the bounds. With X=0, Y=0,
                // width 100 and height 24, n=99 and n2=23.
                n = pElementBounds.Right - 1;
                n2 = pElementBounds.Bottom - 1;
                // Draws four horizontal lines upward from the bottom row. Each FromArgb replaces
                // the alpha (full, then 100, 50, 20) with the same RGB, giving a fading shadow on
                // rows 23, 22, 21 and 20 in the example.
                pContext.Graphics.DrawLine(pen, pElementBounds.X, n2, n, n2);
                pen.Color = Color.FromArgb(100, pen.Color);
                pContext.Graphics.DrawLine(pen, pElementBounds.X, n2 - 1, n, n2 - 1);
                pen.Color = Color.FromArgb(50, pen.Color);
                pContext.Graphics.DrawLine(pen, pElementBounds.X, n2 - 2, n, n2 - 2);
                pen.Color = Color.FromArgb(20, pen.Color);
                pContext.Graphics.DrawLine(pen, pElementBounds.X, n2 - 3, n, n2 - 3);

                // Hot and pressed cells extend the normal border color one pixel past the right
                // edge, to n+1, along the bottom row.
                if (pElement != eVisualElement.ColumnBackgroundNormal)
                {
                    pen.Color = pContext.GetColor(eColor.ColumnHeaderBorderEnabled);
                    pContext.Graphics.DrawLine(pen, n, n2, n + 1, n2);
                }

                // The right separator always uses the normal border color, whatever the state. It
                // runs from Y+2 to n2-2, rows 2 to 21 in the example.
                pen.Color = pContext.GetColor(eColor.ColumnHeaderBorderEnabled);
                pContext.Graphics.DrawLine(pen, n, pElementBounds.Y + 2, n, n2 - 2);

                // White is drawn first on the top two pixels of the right column and on row
                // Bottom-3. That row equals n2-2, the separator's last pixel.
                pen.Color = Color.White;
                pContext.Graphics.DrawLine(pen, n, pElementBounds.Y, n, pElementBounds.Y + 1);
                pContext.Graphics.DrawLine(pen, n, pElementBounds.Bottom - 3, n, pElementBounds.Bottom - 3);

                // The gradient's top and bottom colors at alpha 40 are blended over those white
                // pixels. This softens the separator's ends toward the fill.
                pen.Color = Color.FromArgb(40, uiColorGradient2.Top);
                pContext.Graphics.DrawLine(pen, n, pElementBounds.Y, n, pElementBounds.Y + 1);

                pen.Color = Color.FromArgb(40, uiColorGradient2.Bottom);
                pContext.Graphics.DrawLine(pen, n, pElementBounds.Bottom - 3, n, pElementBounds.Bottom - 3);

                // A white line at alpha 100 runs down the left edge and one column left of the
                // separator, from Y to n2-1.
                pen.Color = Color.FromArgb(100, Color.White);
                pContext.Graphics.DrawLine(pen, pElementBounds.X, pElementBounds.Y, pElementBounds.X, n2 - 1);
                pContext.Graphics.DrawLine(pen, n - 1, pElementBounds.Y, n - 1, n2 - 1);
            }
        }
        #endregion Virtual members' implementation
    }
}
