/*
 * Supplies the Office2007Blue look for the tree view. OnRecreateResources fills the theme's
 * colour, gradient and image tables, and many entries are copied or derived from entries set
 * earlier in the same method, so the order of its statements matters. The drawing overrides then
 * route each visual element down one of three paths. Interactive elements are sized and drawn from
 * the image the tree view returns for them. Button elements go to the button control renderer,
 * with a state picked by GetButtonState. Column header backgrounds are painted by hand as a
 * gradient with layered border lines.
 */
using System;
using System.Drawing;
using QuataVik.FlexibleTreeView.ControlRenderers;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.VisualElements;
using QuataVik.Utils;

namespace QuataVik.FlexibleTreeView.Themes
{
    /// <summary>
    /// Реализация темы treeview. Стиль - Office2007Blue.
    /// </summary>
    public partial class ThemeManagerOffice2007Blue: ThemeManager
    {
        /// <summary>
        /// Тема, которую поддерживает данный класс ( Возвращает константу, соответствующую теме).
        /// </summary>
        public override eVisualTheme SupportedTheme
        {
            // Returns a fixed constant, so the theme identity does not depend on any resource
            // state.
            get { return eVisualTheme.Office2007Blue; }
        }
        /// <summary>
        /// Формирование ресурсов темы.
        /// </summary>
        protected override void OnRecreateResources()
        {
            Colors[eColor.TextEnabled] = Color.Black;
            Colors[eColor.TextEnabledInactive] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledSelected] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledSelectedInactive] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledFocused] = Colors[eColor.TextEnabledSelected];
            Colors[eColor.TextEnabledFocusedInactive] = Colors[eColor.TextEnabledSelectedInactive];
            Colors[eColor.TextEnabledHot] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledHotInactive] = Colors[eColor.TextEnabledSelectedInactive];

            // Every disabled text variant below is a copy of this one colour, so changing it
            // recolours all of them together.
            Colors[eColor.TextDisabled] = Color.FromArgb(141, 141, 141);
            Colors[eColor.TextDisabledSelected] = Colors[eColor.TextDisabled];
            Colors[eColor.TextDisabledFocused] = Colors[eColor.TextDisabledSelected];
            Colors[eColor.TextDisabledHot] = Colors[eColor.TextDisabled];
            
            Colors[eColor.LinkForeColor] = Color.Blue;
            Colors[eColor.LinkForeColorHot] = Color.RoyalBlue;

            Colors[eColor.HotNodeBorder] = Color.FromArgb(156, 222, 255);
            Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgnd, Color.FromArgb(239, 255, 255), Color.FromArgb(214, 239, 255));
            // Color.FromArgb(150, c) keeps the RGB of the active hot border and replaces only its
            // alpha, giving a partly transparent version for the inactive control.
            Colors[eColor.HotNodeBorderInactive] = Color.FromArgb(150, Colors[eColor.HotNodeBorder]);
            Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgndInactive, Color.FromArgb(150, Colors.Gradients.This(eColorGradient.HotNodeBkgnd).Top), Color.FromArgb(150, Colors.Gradients.This(eColorGradient.HotNodeBkgnd).Bottom));
            Colors[eColor.HotDisabledNodeBorder] = Colors[eColor.HotNodeBorder];
            // The disabled hot background is derived from the hot background gradient and
            // registered with AddRef, not created from colours.
            Colors.Gradients.AddRef(eColorGradient.HotDisabledNodeBkgnd, Colors.Gradients.This(eColorGradient.HotNodeBkgnd).SoftClone());

            Colors[eColor.NodeSelectionRectBorder] = Color.FromArgb(147, 145, 176);
            Colors[eColor.NodeSelectionRectBkgnd] = Color.FromArgb(50, Color.Gray);

            Colors[eColor.SelectedNodeBorder] = Color.FromArgb(135, 159, 183);
            Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgnd, Color.FromArgb(248, 251, 255), Color.FromArgb(200, 223, 255));
            // Unlike the hot colours, inactive selection uses its own explicit colours instead of
            // an alpha-reduced copy of the active ones.
            Colors[eColor.SelectedNodeBorderInactive] = Color.FromArgb(182, 225, 252);
            Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgndInactive, Color.FromArgb(235, 249, 253), Color.FromArgb(211, 240, 246));
            Colors[eColor.SelectedDisabledNodeBorder] = Colors[eColor.SelectedNodeBorder];
            Colors.Gradients.AddRef(eColorGradient.SelectedDisabledNodeBkgnd, Colors.Gradients.This(eColorGradient.SelectedNodeBkgnd).SoftClone());

            Colors[eColor.FocusRectForeground] = Color.Black;
            Colors[eColor.FocusRectBkgnd] = GraphicsHelper.BlendColors(Color.White, Colors[eColor.FocusRectForeground], 50);

            Colors[eColor.FocusedNodeBorder] = Colors[eColor.SelectedNodeBorder];
            
            // The focused background is derived from the selected background, so focused and
            // selected nodes look alike in this theme.
            Colors.Gradients.AddRef(eColorGradient.FocusedNodeBkgnd, Colors.Gradients.This(eColorGradient.SelectedNodeBkgnd).SoftClone());
            Colors[eColor.FocusedNodeBorderInactive] = Colors[eColor.SelectedNodeBorderInactive];
            Colors.Gradients.AddRef(eColorGradient.FocusedNodeBkgndInactive, Colors.Gradients.This(eColorGradient.SelectedNodeBkgndInactive).SoftClone());
            Colors[eColor.FocusedDisabledNodeBorder] = Colors[eColor.FocusedNodeBorder];
            Colors.Gradients.AddRef(eColorGradient.FocusedDisabledNodeBkgnd, Colors.Gradients.This(eColorGradient.FocusedNodeBkgnd).SoftClone());

            // Soft selection reuses the hot node border and, on the next line, the hot background.
            Colors[eColor.SoftSelectedNodeBorder] = Colors[eColor.HotNodeBorder];
            Colors.Gradients.AddRef(eColorGradient.SoftSelectedNodeBkgnd, Colors.Gradients.This(eColorGradient.HotNodeBkgnd).SoftClone());
            Colors[eColor.SoftSelectedNodeBorderInactive] = Color.FromArgb(150, Colors[eColor.SoftSelectedNodeBorder]);
            Colors.Gradients.CreateAndSet(eColorGradient.SoftSelectedNodeBkgndInactive, Color.FromArgb(150, Colors.Gradients.This(eColorGradient.SoftSelectedNodeBkgnd).Top), Color.FromArgb(150, Colors.Gradients.This(eColorGradient.SoftSelectedNodeBkgnd).Bottom));
            Colors[eColor.SoftSelectedDisabledNodeBorder] = Colors[eColor.SoftSelectedNodeBorder];
            Colors.Gradients.AddRef(eColorGradient.SoftSelectedDisabledNodeBkgnd, Colors.Gradients.This(eColorGradient.SoftSelectedNodeBkgnd).SoftClone());

            // Even rows get a single-colour entry, while odd rows on the next line get
            // Color.Empty, so only even rows are tinted.
            Colors.Gradients.CreateAndSet(eColorGradient.EvenRowBkgnd, Color.FromArgb(237, 246, 255));
            Colors.Gradients.CreateAndSet(eColorGradient.OddRowBkgnd, Color.Empty);
            // The tree background is given as a two-stop gradient with both stops white.
            Colors.Gradients.CreateAndSet(eColorGradient.TreeviewBackground, Color.White, Color.White);

            Colors[eColor.ColumnHeaderBorderEnabled] = Color.FromArgb(158, 182, 206);
            Colors.Gradients.CreateAndSet(eColorGradient.ColumnHeaderBkgndEnabled, Color.FromArgb(249, 252, 253),
                                          Color.FromArgb(211, 219, 233));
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
            Colors[eColor.RowHorzSeparator] = Colors[eColor.ColumnNodeSeparatorLine];

            // Expandable-description colours mirror the node text colours state by state.
            Colors[eColor.NCExpandableDescrEnabled] = Colors[eColor.TextEnabled];
            Colors[eColor.NCExpandableDescrEnabledInactive] = Colors[eColor.TextEnabledInactive];
            Colors[eColor.NCExpandableDescrEnabledFocused] = Colors[eColor.TextEnabledFocused];
            Colors[eColor.NCExpandableDescrEnabledFocusedInactive] = Colors[eColor.TextEnabledFocusedInactive];
            Colors[eColor.NCExpandableDescrEnabledSelected] = Colors[eColor.TextEnabledSelected];
            Colors[eColor.NCExpandableDescrEnabledSelectedInactive] = Colors[eColor.TextEnabledSelectedInactive];
            Colors[eColor.NCExpandableDescrEnabledHot] = Colors[eColor.TextEnabledHot];
            Colors[eColor.NCExpandableDescrEnabledHotInactive] = Colors[eColor.TextEnabledHotInactive];

            Colors[eColor.NCExpandableDescrDisabled] = Colors[eColor.TextDisabledSelected];
            Colors[eColor.NCExpandableDescrDisabledFocused] = Colors[eColor.TextDisabledFocused];
            Colors[eColor.NCExpandableDescrDisabledSelected] = Colors[eColor.TextDisabledSelected];
            Colors[eColor.NCExpandableDescrDisabledHot] = Colors[eColor.TextDisabledHot];


            Colors[eColor.NCPopupBorder] = Color.FromArgb(74, 107, 150);
            Colors[eColor.NCColorPickerBorder] = Color.FromArgb(74, 107, 150);
            Colors[eColor.NCSeparatorControlLine] = Color.FromArgb(206, 206, 206);

            // Start and end of the progress bar get the same colour.
            Colors[eColor.ProgressBarBarStart] = Color.FromArgb(0, 211, 40);
            Colors[eColor.ProgressBarBarEnd] = Color.FromArgb(0, 211, 40);

            Colors[eColor.NCButtonTextEnabled] = Colors[eColor.TextEnabled];
            Colors[eColor.NCButtonTextEnabledInactive] = Colors[eColor.TextEnabledInactive];
            Colors[eColor.NCButtonTextEnabledFocused] = Colors[eColor.TextEnabledFocused];
            Colors[eColor.NCButtonTextEnabledFocusedInactive] = Colors[eColor.TextEnabledFocusedInactive];
            Colors[eColor.NCButtonTextEnabledSelected] = Colors[eColor.TextEnabledSelected];
            Colors[eColor.NCButtonTextEnabledSelectedInactive] = Colors[eColor.TextEnabledSelectedInactive];
            Colors[eColor.NCButtonTextEnabledHot] = Colors[eColor.TextEnabledHot];
            Colors[eColor.NCButtonTextEnabledHotInactive] = Colors[eColor.TextEnabledHotInactive];

            Colors[eColor.NCButtonTextDisabled] = Colors[eColor.TextDisabled];
            Colors[eColor.NCButtonTextDisabledFocused] = Colors[eColor.TextDisabledFocused];
            Colors[eColor.NCButtonTextDisabledSelected] = Colors[eColor.TextDisabledSelected];
            Colors[eColor.NCButtonTextDisabledHot] = Colors[eColor.TextDisabledHot];
            
            Colors[eColor.DragContentBkgnd] = Color.FromArgb(235, 249, 253);
            Colors[eColor.DragContentBorder] = Color.FromArgb(182, 225, 252);
            Colors[eColor.DropMark] = Color.Black;

            Colors[eColor.TreeBorder] = Color.FromArgb(147, 145, 176);
            Colors[eColor.NodeLine] = Color.Gray;

            Colors[eColor.SummariesBorder] = Color.FromArgb(102, 147, 207);
            Colors.Gradients.CreateAndSet(eColorGradient.SummariesBkgnd, Color.FromArgb(236, 245, 255), Color.FromArgb(208, 229, 255));
            Colors[eColor.SummaryItemBorder] = Color.FromArgb(175, 199, 231);
            Colors.Gradients.CreateAndSet(eColorGradient.SummaryItemBkgnd, Color.FromArgb(253, 254, 255), Color.FromArgb(246, 251, 255));

            
            // Fills the image table from the theme's resources. Each checkbox and radio state gets
            // a normal and a hot image.
            Images[eVisualElement.PlusMinusExpanded] = Office2007BlueResources.minus;
            Images[eVisualElement.PlusMinusCollapsed] = Office2007BlueResources.plus;
            Images[eVisualElement.ColumnSortDown] = Office2007BlueResources.sortdown;
            Images[eVisualElement.ColumnSortUp] = Office2007BlueResources.sortup;
            Images[eVisualElement.ColumnDragPositionMark] = Office2007BlueResources.columnallow;
            Images[eVisualElement.ColumnDragPositionMarkDenied] = Office2007BlueResources.columndeny;
            Images[eVisualElement.ColumnControlDropDownArrow] = Office2007BlueResources.expandpopup;
            Images[eVisualElement.CheckboxChecked] = Office2007BlueResources.checked_checked;
            Images[eVisualElement.CheckboxCheckedHot] = Office2007BlueResources.checked_checkedhot;
            Images[eVisualElement.CheckboxUnchecked] = Office2007BlueResources.unchecked_unchecked;
            Images[eVisualElement.CheckboxUncheckedHot] = Office2007BlueResources.unchecked_uncheckedhot;
            Images[eVisualElement.CheckboxUnknown] = Office2007BlueResources.indeterminated;
            Images[eVisualElement.CheckboxUnknownHot] = Office2007BlueResources.indeterminatedhot;
            Images[eVisualElement.RadioButtonChecked] = Office2007BlueResources.radio_checked;
            Images[eVisualElement.RadioButtonCheckedHot] = Office2007BlueResources.radio_checkedhot;
            Images[eVisualElement.RadioButtonUnchecked] = Office2007BlueResources.radio_unchecked;
            Images[eVisualElement.RadioButtonUncheckedHot] = Office2007BlueResources.radio_uncheckedhot;
        }

        /// <summary>
        /// The set of four button elements checked here must match the cases GetButtonState
        /// accepts, or a button element would reach that method and throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static bool IsButtonElement(eVisualElement pElement)
        {
            return pElement == eVisualElement.ButtonDisabled || pElement == eVisualElement.ButtonHot || pElement == eVisualElement.ButtonNormal || pElement == eVisualElement.ButtonPressed;
        }

        /// <summary>
        /// Определяет размер указанного визуального элемента, отображаемого в treeview.
        /// </summary>
        /// <param name="pElement">Визуальный элемент, размер которого нужно определить.</param>
        /// <param name="pContext">Контекст отрисовки.</param>
        /// <returns>Размер визуального элемента.</returns>
        protected internal override Size MeasureVisualElement(eVisualElement pElement, DrawContext pContext)
        {
            // Only interactive elements have a size here. Column backgrounds and other elements
            // are rejected with ArgumentException.
            if (!IsInteractiveElement(pElement))
                throw new ArgumentException("Эта функция определяет размер только элементов интерфейса.");
            // The image is requested from the tree view held in the context. A missing image
            // raises ImageNotDefinedException instead of returning an empty size.
            Image result = pContext.Treeview.GetImage(pElement);
            if (result == null)
                throw new ImageNotDefinedException(pElement);
            // The element's size is simply the pixel size of its image.
            return result.Size;
        }

        /// <summary>
        /// Отрисовывает визуальный элемент, который относится к тому или иному типу элементов treeview.
        /// </summary>
        /// <param name="pNode">Узел, для прорисовки которого создаются элементы.</param>
        /// <param name="pElement">Элемент, который надо отрисовать.</param>
        /// <param name="pContext">Контекст отрисовки.</param>
        /// <param name="pElementBounds">Область прорисовки элемента.</param>
        protected internal override void DrawVisualElement(Node pNode, eVisualElement pElement, DrawContext pContext, ref Rectangle pElementBounds)
        {
            // Dispatch works in two steps: interactive elements are either buttons, handed to the
            // control renderer, or image-based; every other element goes to the column-background
            // painter, which throws for anything it does not handle.
            if (IsInteractiveElement(pElement))
            {
                if (IsButtonElement(pElement))
                    DrawVisualElement(pElement, pContext);
                else
                {
                    Image im =  pContext.Treeview.GetImage(pElement);
                    if (im == null)
                        throw new ImageNotDefinedException(pElement);
                    // Draws the element's image into the given bounds. The bounds are passed by
                    // ref and may be changed by the helper.
                    GraphicsHelper.DrawImage(im, pContext, ref pElementBounds);
                }
            }
            else DrawVisualElement(pElement, pContext, ref pElementBounds);
        }

        /// <summary>
        /// Paints a column header background for the normal, pressed or hot state. Each state picks
        /// its own border colour and gradient; any other element throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        void DrawVisualElement(eVisualElement pElement, DrawContext pContext, ref Rectangle pElementBounds)
        {
            eColorGradient gradient;
            eColor bcolor;
            bool doBorder;
            switch (pElement)
            {
                case eVisualElement.ColumnBackgroundNormal:
                    bcolor = eColor.ColumnHeaderBorderEnabled;
                    gradient = eColorGradient.ColumnHeaderBkgndEnabled;
                    doBorder = true;
                    break;
                case eVisualElement.ColumnBackgroundPressed:
                    bcolor = eColor.ColumnHeaderBorderEnabledPressed;
                    gradient = eColorGradient.ColumnHeaderBkgndEnabledPressed;
                    doBorder = true;
                    break;
                case eVisualElement.ColumnBackgroundHot:
                    bcolor = eColor.ColumnHeaderBorderEnabledHot;
                    gradient = eColorGradient.ColumnHeaderBkgndEnabledHot;
                    doBorder = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("pElement");
            }

            // Colours are read through the draw context, not from the theme's own table directly.
            Color border = pContext.GetColor(bcolor);
            ColorGradient grad = pContext.GetColorGradient(gradient);


            // The gradient is painted first so that the border lines below are drawn over it.
            GraphicsHelper.DrawRectangleGradient(pContext, grad);
            if (doBorder)
            {
                Pen borderPen = new Pen(border);
                try
                {
                    // Rectangle.Right and Bottom are exclusive, so subtracting 1 gives the last
                    // pixel column and row. For example, bounds at X 0 and Y 0 with width 100 and
                    // height 24 give rBorder 99 and bBorder 23.
                    int rBorder = pElementBounds.Right - 1;
                    int bBorder = pElementBounds.Bottom - 1;
                    pContext.Graphics.DrawLine(borderPen, pElementBounds.X, bBorder, rBorder, bBorder);
                    // Each FromArgb call replaces the alpha rather than multiplying it. The four
                    // bottom lines, at rows 23, 22, 21 and 20 in the example, are drawn with alpha
                    // 255, 100, 50 and 20, which fades the border upward.
                    borderPen.Color = Color.FromArgb(100, borderPen.Color);
                    pContext.Graphics.DrawLine(borderPen, pElementBounds.X, bBorder - 1, rBorder, bBorder - 1);
                    borderPen.Color = Color.FromArgb(50, borderPen.Color);
                    pContext.Graphics.DrawLine(borderPen, pElementBounds.X, bBorder - 2, rBorder, bBorder - 2);
                    borderPen.Color = Color.FromArgb(20, borderPen.Color);
                    pContext.Graphics.DrawLine(borderPen, pElementBounds.X, bBorder - 3, rBorder, bBorder - 3);

                    // In the hot and pressed states only, one extra segment in the normal header
                    // border colour is drawn, from the last column to one pixel past the right
                    // edge.
                    if (pElement != eVisualElement.ColumnBackgroundNormal)
                    {
                        borderPen.Color = pContext.GetColor(eColor.ColumnHeaderBorderEnabled);
                        pContext.Graphics.DrawLine(borderPen, rBorder, bBorder, rBorder + 1, bBorder);
                    }

                    borderPen.Color = pContext.GetColor(eColor.ColumnHeaderBorderEnabled);
                    // The right-hand separator runs in the normal border colour from Y+2 down to
                    // bBorder-2, whatever the state.
                    pContext.Graphics.DrawLine(borderPen, rBorder, pElementBounds.Y + 2, rBorder, bBorder - 2);

                    // The white pixels at the top and near the bottom of the separator are then
                    // tinted below with alpha-40 copies of the gradient's end colours, which
                    // softens the separator ends.
                    borderPen.Color = Color.White;
                    pContext.Graphics.DrawLine(borderPen, rBorder, pElementBounds.Y, rBorder, pElementBounds.Y + 1);
                    pContext.Graphics.DrawLine(borderPen, rBorder, pElementBounds.Bottom - 3, rBorder, pElementBounds.Bottom - 3);

                    borderPen.Color = Color.FromArgb(40, grad.Top);
                    pContext.Graphics.DrawLine(borderPen, rBorder, pElementBounds.Y, rBorder, pElementBounds.Y + 1);
                    borderPen.Color = Color.FromArgb(40, grad.Bottom);
                    pContext.Graphics.DrawLine(borderPen, rBorder, pElementBounds.Bottom - 3, rBorder, pElementBounds.Bottom - 3);

                    // Semi-transparent white lines on the left column and just inside the right
                    // separator add a highlight edge on both sides.
                    borderPen.Color = Color.FromArgb(100, Color.White);
                    pContext.Graphics.DrawLine(borderPen, pElementBounds.X, pElementBounds.Y, pElementBounds.X, bBorder - 1);
                    pContext.Graphics.DrawLine(borderPen, rBorder - 1, pElementBounds.Y, rBorder - 1, bBorder - 1);
                }
                finally
                {
                    // The pen is disposed in finally, so it is released even if a draw call
                    // throws.
                    borderPen.Dispose();
                }
            }
        }

        void DrawVisualElement(eVisualElement pElement, DrawContext pContext)
        {
            // The button parameters carry only the context and a state derived from the element.
            DrawButtonParam pParam = new DrawButtonParam(){ Context = pContext };
            pParam.SetState(GetButtonState(pElement));
            ControlRenderers[eControlRender.Button].Render(pParam);
        }

        static enControlRenderState GetButtonState(eVisualElement pElement)
        {
            switch (pElement)
            {
                // Disabled and normal buttons map to the same Normal render state.
                case eVisualElement.ButtonNormal:
                case eVisualElement.ButtonDisabled:
                    return enControlRenderState.Normal;
                case eVisualElement.ButtonHot: return enControlRenderState.HotTracking;
                case eVisualElement.ButtonPressed:
                    return enControlRenderState.Pressed;
                default: throw new ArgumentOutOfRangeException("pElement");
            }
        }
    }
}
