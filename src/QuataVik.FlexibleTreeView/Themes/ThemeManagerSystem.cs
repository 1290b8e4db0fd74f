/*
 * Measures and draws the tree view's glyphs (expand/collapse marks, check boxes, radio buttons,
 * push buttons and column header backgrounds) with the operating system's look, and builds the
 * matching colour palette. When Application.RenderWithVisualStyles is true, each element is mapped
 * to a VisualStyleElement and rendered through one shared VisualStyleRenderer that is re-pointed
 * at that part just before each measure or draw. Otherwise it falls back to the WinForms
 * CheckBoxRenderer, RadioButtonRenderer and ButtonRenderer, bundled plus/minus bitmaps and a
 * hand-drawn raised header. The overrides MeasureVisualElement and DrawVisualElement let an image
 * supplied by the tree view take precedence over the theme. Element tables and bitmaps are built
 * lazily on first use, and OnRecreateResources fills Colors and Images mostly from SystemColors.
 */
namespace QuataVik.FlexibleTreeView.Themes {
    using QuataVik.FlexibleTreeView.Drawing;
    using QuataVik.FlexibleTreeView.Nodes;
    using QuataVik.FlexibleTreeView.Properties;
    using QuataVik.FlexibleTreeView.Themes.ControlRenderers;
    using QuataVik.Utils;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    public class ThemeManagerSystem : ThemeManager {
        /// <summary>
        /// Stays null until the first visual-style measure or draw; after that, SetRendererStyle
        /// reconfigures this one instance for each element instead of creating a new one.
        /// </summary>
        private VisualStyleRenderer styleRenderer = null;
        /// <summary>
        /// Created on first use by GetDefaultBitmap; only the PlusMinusExpanded and
        /// PlusMinusCollapsed keys are ever stored in it.
        /// </summary>
        private Dictionary<eVisualElement, Bitmap> defaultBitmaps = null;
        /// <summary>
        /// Defaults to true; when false, HandleSystemColorsChanged does nothing and the palette
        /// built by the last OnRecreateResources stays in place.
        /// </summary>
        private bool recreateWhenSystemColorChanged = true;
        /// <summary>
        /// Lazily built lookup tables, one per state, mapping check box and radio button elements
        /// to visual style parts; GetVisualStyleElement picks one of them from the context's
        /// enabled and mouse state.
        /// </summary>
        private Dictionary<eVisualElement, VisualStyleElement> disabledElements = null;
        private Dictionary<eVisualElement, VisualStyleElement> hotElements = null;
        private Dictionary<eVisualElement, VisualStyleElement> normalElements = null;

        /// <summary>
        /// Registers a ProgressBarControlRenderer in the inherited ControlRenderers collection
        /// under eControlRender.ProgressBar when the manager is created.
        /// </summary>
        public ThemeManagerSystem() {
            base.ControlRenderers.Add(eControlRender.ProgressBar, new ProgressBarControlRenderer());
        }

        /// <summary>
        /// Maps a check box element and an enabled flag to a CheckBoxState. Being disabled wins
        /// over hot, so CheckboxCheckedHot with pEnabled false gives CheckedDisabled, the same as
        /// CheckboxChecked. The Unknown elements map to the Mixed states.
        /// </summary>
        private static CheckBoxState GetCheckBoxState(eVisualElement pElement, bool pEnabled) {
            switch (pElement) {
                case eVisualElement.CheckboxChecked:
                    if (!pEnabled) {
                        return CheckBoxState.CheckedDisabled;
                    }
                    return CheckBoxState.CheckedNormal;

                case eVisualElement.CheckboxCheckedHot:
                    if (!pEnabled) {
                        return CheckBoxState.CheckedDisabled;
                    }
                    return CheckBoxState.CheckedHot;

                case eVisualElement.CheckboxUnchecked:
                    if (!pEnabled) {
                        return CheckBoxState.UncheckedDisabled;
                    }
                    return CheckBoxState.UncheckedNormal;

                case eVisualElement.CheckboxUncheckedHot:
                    if (!pEnabled) {
                        return CheckBoxState.UncheckedDisabled;
                    }
                    return CheckBoxState.UncheckedHot;

                case eVisualElement.CheckboxUnknown:
                    if (!pEnabled) {
                        return CheckBoxState.MixedDisabled;
                    }
                    return CheckBoxState.MixedNormal;

                case eVisualElement.CheckboxUnknownHot:
                    if (!pEnabled) {
                        return CheckBoxState.MixedDisabled;
                    }
                    return CheckBoxState.MixedHot;
            }
            // Reached for any element that is not one of the six check box elements; the element
            // value is appended to the exception message.
            throw new ArgumentOutOfRangeException(dq.xy(-834367600) + pElement);
        }

        /// <summary>
        /// Same mapping as GetCheckBoxState for the four radio button elements. Radio buttons have
        /// no mixed state, and a disabled flag collapses each hot variant onto its disabled state.
        /// </summary>
        private static RadioButtonState GetRadioButtonState(eVisualElement pElement, bool pEnabled) {
            switch (pElement) {
                case eVisualElement.RadioButtonChecked:
                    if (!pEnabled) {
                        return RadioButtonState.CheckedDisabled;
                    }
                    return RadioButtonState.CheckedNormal;

                case eVisualElement.RadioButtonCheckedHot:
                    if (!pEnabled) {
                        return RadioButtonState.CheckedDisabled;
                    }
                    return RadioButtonState.CheckedHot;

                case eVisualElement.RadioButtonUnchecked:
                    if (!pEnabled) {
                        return RadioButtonState.UncheckedDisabled;
                    }
                    return RadioButtonState.UncheckedNormal;

                case eVisualElement.RadioButtonUncheckedHot:
                    if (!pEnabled) {
                        return RadioButtonState.UncheckedDisabled;
                    }
                    return RadioButtonState.UncheckedHot;
            }
            throw new ArgumentOutOfRangeException(dq.xy(-834367600) + pElement);
        }

        /// <summary>
        /// The enabled test comes before the switch, so with pEnabled false every element, whether
        /// a button or not, returns Disabled. With pEnabled true, only ButtonNormal, ButtonHot and
        /// ButtonPressed are mapped, and any other element reaches the throw.
        /// </summary>
        private static PushButtonState GetPushButtonState(eVisualElement pElement, bool pEnabled) {
            if (!pEnabled) {
                return PushButtonState.Disabled;
            }
            switch (pElement) {
                case eVisualElement.ButtonNormal:
                    return PushButtonState.Normal;

                case eVisualElement.ButtonHot:
                    return PushButtonState.Hot;

                case eVisualElement.ButtonPressed:
                    return PushButtonState.Pressed;
            }
            throw new ArgumentOutOfRangeException(dq.xy(-834367600) + pElement);
        }

        /// <summary>
        /// Classic-mode sizing. The plus/minus marks take the size of their bundled bitmap. Check
        /// boxes and radio buttons take the glyph size that WinForms reports for the derived state.
        /// Every other element, and a plus/minus mark whose bitmap is null, gets Size.Empty.
        /// </summary>
        private Size MeasureClassicElement(eVisualElement pElement, DrawContext pContext) {
            Bitmap bitmap;
            switch (pElement) {
                case eVisualElement.PlusMinusExpanded:
                    bitmap = this.GetDefaultBitmap(eVisualElement.PlusMinusExpanded);
                    if (bitmap != null) {
                        return bitmap.Size;
                    }
                    break;

                case eVisualElement.PlusMinusCollapsed:
                    bitmap = this.GetDefaultBitmap(eVisualElement.PlusMinusCollapsed);
                    if (bitmap != null) {
                        return bitmap.Size;
                    }
                    break;

                case eVisualElement.CheckboxChecked:
                case eVisualElement.CheckboxCheckedHot:
                case eVisualElement.CheckboxUnchecked:
                case eVisualElement.CheckboxUncheckedHot:
                case eVisualElement.CheckboxUnknown:
                case eVisualElement.CheckboxUnknownHot:
                    return CheckBoxRenderer.GetGlyphSize(pContext.Graphics, GetCheckBoxState(pElement, pContext.IsEnabled));

                case eVisualElement.RadioButtonChecked:
                case eVisualElement.RadioButtonCheckedHot:
                case eVisualElement.RadioButtonUnchecked:
                case eVisualElement.RadioButtonUncheckedHot:
                    return RadioButtonRenderer.GetGlyphSize(pContext.Graphics, GetRadioButtonState(pElement, pContext.IsEnabled));
            }
            return Size.Empty;
        }

        /// <summary>
        /// Chooses between the visual-style part size and the classic measurement, using the same
        /// RenderWithVisualStyles test as the drawing methods so that measured and drawn sizes come
        /// from the same source.
        /// </summary>
        private Size MeasureElement(eVisualElement pElement, DrawContext pContext) {
            if (Application.RenderWithVisualStyles) {
                // The renderer is shared, so it must be switched to this element's part first;
                // otherwise GetPartSize would report the size of whichever part was drawn or
                // measured last.
                this.SetRendererStyle(this.GetVisualStyleElement(pElement, pContext));
                // ThemeSizeType.True asks for the part's unscaled natural size rather than one
                // fitted to a rectangle.
                return this.styleRenderer.GetPartSize(pContext.Graphics, ThemeSizeType.True);
            }
            return this.MeasureClassicElement(pElement, pContext);
        }

        /// <summary>
        /// Draws a glyph that reacts to state. With visual styles, the part chosen by
        /// GetVisualStyleElement is painted as a background stretched over pElementBounds. In
        /// classic mode each element family has its own renderer, and any element not listed in the
        /// switch draws nothing.
        /// </summary>
        private void DrawInteractiveElement(eVisualElement pElement, DrawContext pContext, ref Rectangle pElementBounds) {
            Bitmap bitmap;
            VisualStyleElement element;
            if (Application.RenderWithVisualStyles) {
                element = this.GetVisualStyleElement(pElement, pContext);
                this.SetRendererStyle(element);
                this.styleRenderer.DrawBackground(pContext.Graphics, pElementBounds);
            } else {
                switch (pElement) {
                    case eVisualElement.PlusMinusExpanded:
                        bitmap = this.GetDefaultBitmap(eVisualElement.PlusMinusExpanded);
                        // A missing bitmap leaves the area unpainted instead of failing.
                        if (bitmap == null) {
                            break;
                        }
                        GraphicsHelper.crt(bitmap, pContext, ref pElementBounds);
                        break;

                    case eVisualElement.PlusMinusCollapsed:
                        bitmap = this.GetDefaultBitmap(eVisualElement.PlusMinusCollapsed);
                        if (bitmap == null) {
                            break;
                        }
                        GraphicsHelper.crt(bitmap, pContext, ref pElementBounds);
                        break;

                    case eVisualElement.CheckboxChecked:
                    case eVisualElement.CheckboxCheckedHot:
                    case eVisualElement.CheckboxUnchecked:
                    case eVisualElement.CheckboxUncheckedHot:
                    case eVisualElement.CheckboxUnknown:
                    case eVisualElement.CheckboxUnknownHot:
                        // Only the bounds' top-left corner is used: the check box glyph is drawn
                        // at its natural size, whatever the bounds' width and height.
                        CheckBoxRenderer.DrawCheckBox(pContext.Graphics, pElementBounds.Location, GetCheckBoxState(pElement, pContext.IsEnabled));
                        break;

                    case eVisualElement.RadioButtonChecked:
                    case eVisualElement.RadioButtonCheckedHot:
                    case eVisualElement.RadioButtonUnchecked:
                    case eVisualElement.RadioButtonUncheckedHot:
                        RadioButtonRenderer.DrawRadioButton(pContext.Graphics, pElementBounds.Location, GetRadioButtonState(pElement, pContext.IsEnabled));
                        break;

                    case eVisualElement.ButtonNormal:
                    case eVisualElement.ButtonHot:
                    case eVisualElement.ButtonPressed:
                    case eVisualElement.ButtonDisabled:
                        // Unlike the check box and radio glyphs, the button fills the whole bounds
                        // rectangle.
                        ButtonRenderer.DrawButton(pContext.Graphics, pElementBounds, GetPushButtonState(pElement, pContext.IsEnabled));
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true for ColumnSortDown, ColumnSortUp and ColumnControlDropDownArrow, and false
        /// for every other element, including the two drag position marks.
        /// </summary>
        private static bool IsColumnGlyphElement(eVisualElement pElement) {
            if ((pElement != eVisualElement.ColumnSortDown) && (pElement != eVisualElement.ColumnSortUp)) {
                return (pElement == eVisualElement.ColumnControlDropDownArrow);
            }
            return true;
        }

        /// <summary>
        /// Paints non-interactive elements, which here means only the three column header
        /// background states. Any other element throws: in the visual-style branch through the
        /// default case, and in classic mode through the check at the start of
        /// DrawClassicColumnBackground.
        /// </summary>
        private void DrawNonInteractiveElement(eVisualElement pElement, DrawContext pContext, ref Rectangle pElementBounds) {
            if (Application.RenderWithVisualStyles) {
                switch (pElement) {
                    case eVisualElement.ColumnBackgroundNormal:
                    case eVisualElement.ColumnBackgroundPressed:
                    case eVisualElement.ColumnBackgroundHot:
                        this.SetRendererStyle(this.GetVisualStyleElement(pElement, pContext));
                        this.styleRenderer.DrawBackground(pContext.Graphics, pElementBounds);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(dq.xy(-834367601));
                }
            } else {
                DrawClassicColumnBackground(pElement, pContext, ref pElementBounds);
            }
        }

        /// <summary>
        /// Returns the classic plus/minus bitmap for an element. It loads the bitmap from Resources
        /// on the first request, stores it, and returns the stored instance on later calls. Any
        /// other element throws before anything is added to the cache.
        /// </summary>
        private Bitmap GetDefaultBitmap(eVisualElement pElement) {
            if (this.defaultBitmaps == null) {
                this.defaultBitmaps = new Dictionary<eVisualElement, Bitmap>();
            }
            if (!this.defaultBitmaps.ContainsKey(pElement)) {
                Bitmap bitmap;
                switch (pElement) {
                    case eVisualElement.PlusMinusExpanded:
                        bitmap = Resources.TreeviewElementPlus;
                        break;

                    case eVisualElement.PlusMinusCollapsed:
                        bitmap = Resources.TreeviewElementMinus;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
                this.defaultBitmaps[pElement] = bitmap;
                return bitmap;
            }
            return this.defaultBitmaps[pElement];
        }

        /// <summary>
        /// Classic raised header. It fills the bounds with the control colour, draws a light top
        /// and left edge, and draws a two-pixel shadow on the bottom and right edges. For bounds
        /// X=10, Y=0, width 100, height 20 (Right 110, Bottom 20): the light lines run down x=10 to
        /// y=18 and along y=0 to x=108; the ControlDarkDark lines are y=19 and x=109; the
        /// ControlDark lines sit one pixel inside, at y=18 from x=11 and at x=108 from y=1.
        /// </summary>
        private static void DrawClassicColumnBackground(eVisualElement pElement, DrawContext pContext, ref Rectangle pElementBounds) {
            if ((pElement != eVisualElement.ColumnBackgroundNormal) && (pElement != eVisualElement.ColumnBackgroundPressed) && (pElement != eVisualElement.ColumnBackgroundHot)) {
                throw new ArgumentOutOfRangeException(dq.xy(-834367601));
            }
            pContext.Graphics.FillRectangle(SystemBrushes.Control, pElementBounds);
            // One pen serves all three line pairs: its Color is changed between pairs, and the
            // using block disposes it afterwards. Its first colour comes from
            // ThemeManager.cqh().aiv applied to Color.White.
            using (Pen pen = new Pen(ThemeManager.cqh().aiv(Color.White))) {
                pContext.Graphics.DrawLine(pen, pElementBounds.X, pElementBounds.Y, pElementBounds.X, pElementBounds.Bottom - 2);
                pContext.Graphics.DrawLine(pen, pElementBounds.X, pElementBounds.Y, pElementBounds.Right - 2, pElementBounds.Y);
                pen.Color = Color.FromKnownColor(KnownColor.ControlDarkDark);
                pContext.Graphics.DrawLine(pen, pElementBounds.X, pElementBounds.Bottom - 1, pElementBounds.Right - 1, pElementBounds.Bottom - 1);
                pContext.Graphics.DrawLine(pen, pElementBounds.Right - 1, pElementBounds.Y, pElementBounds.Right - 1, pElementBounds.Bottom - 1);
                pen.Color = Color.FromKnownColor(KnownColor.ControlDark);
                pContext.Graphics.DrawLine(pen, pElementBounds.X + 1, pElementBounds.Bottom - 2, pElementBounds.Right - 2, pElementBounds.Bottom - 2);
                pContext.Graphics.DrawLine(pen, pElementBounds.Right - 2, pElementBounds.Y + 1, pElementBounds.Right - 2, pElementBounds.Bottom - 2);
            }
        }

        /// <summary>
        /// Plus/minus, header background and push button elements map straight to fixed parts,
        /// whatever the context state. Every other element goes through a state table. A disabled
        /// context uses the disabled table even when the mouse is over the element. An enabled
        /// context uses the hot table when IsMouseWithinBounds is true and the normal table
        /// otherwise. Example: CheckboxUncheckedHot, enabled, mouse inside gives
        /// CheckBox.UncheckedHot.
        /// </summary>
        private VisualStyleElement GetVisualStyleElement(eVisualElement pElement, DrawContext pContext) {
            eVisualElement element = pElement;
            switch (element) {
                case eVisualElement.PlusMinusExpanded:
                    return VisualStyleElement.TreeView.Glyph.Opened;

                case eVisualElement.PlusMinusCollapsed:
                    return VisualStyleElement.TreeView.Glyph.Closed;

                case eVisualElement.ColumnBackgroundNormal:
                    return VisualStyleElement.Header.Item.Normal;

                case eVisualElement.ColumnBackgroundPressed:
                    return VisualStyleElement.Header.Item.Pressed;

                case eVisualElement.ColumnBackgroundHot:
                    return VisualStyleElement.Header.Item.Hot;

                case eVisualElement.ButtonNormal:
                    return VisualStyleElement.Button.PushButton.Normal;

                case eVisualElement.ButtonHot:
                    return VisualStyleElement.Button.PushButton.Hot;

                case eVisualElement.ButtonPressed:
                    return VisualStyleElement.Button.PushButton.Pressed;

                case eVisualElement.ButtonDisabled:
                    return VisualStyleElement.Button.PushButton.Disabled;

                case eVisualElement.ColumnSortDown:
                case eVisualElement.ColumnSortUp:
                case eVisualElement.ColumnDragPositionMark:
                case eVisualElement.ColumnDragPositionMarkDenied:
                case eVisualElement.ColumnControlDropDownArrow:
                default:
                    if (pContext.IsEnabled) {
                        if (pContext.IsMouseWithinBounds) {
                            // The Dictionary indexer throws KeyNotFoundException for a key the
                            // chosen table lacks. The hot table is keyed only by the Hot variants
                            // and the normal table only by the plain ones, so the element must
                            // already match the mouse state.
                            return this.GetHotElements()[pElement];
                        }
                        return this.GetNormalElements()[pElement];
                    }
                    return this.GetDisabledElements()[pElement];
            }
        }

        /// <summary>
        /// The first call builds the renderer for the given part; later calls retarget the same
        /// instance with SetParameters. Both the constructor and SetParameters throw if the current
        /// visual style does not define the part.
        /// </summary>
        private void SetRendererStyle(VisualStyleElement pStyle) {
            if (this.styleRenderer == null) {
                this.styleRenderer = new VisualStyleRenderer(pStyle);
            } else {
                this.styleRenderer.SetParameters(pStyle);
            }
        }

        /// <summary>
        /// Built once and reused. The plain and hot variant of each element map to the same
        /// disabled part, so CheckboxUnknown and CheckboxUnknownHot both give
        /// CheckBox.MixedDisabled.
        /// </summary>
        private Dictionary<eVisualElement, VisualStyleElement> GetDisabledElements() {
            if (this.disabledElements == null) {
                this.disabledElements = new Dictionary<eVisualElement, VisualStyleElement> {
                    { eVisualElement.CheckboxChecked, VisualStyleElement.Button.CheckBox.CheckedDisabled },
                    { eVisualElement.CheckboxCheckedHot, VisualStyleElement.Button.CheckBox.CheckedDisabled },
                    { eVisualElement.CheckboxUnchecked, VisualStyleElement.Button.CheckBox.UncheckedDisabled },
                    { eVisualElement.CheckboxUncheckedHot, VisualStyleElement.Button.CheckBox.UncheckedDisabled },
                    { eVisualElement.CheckboxUnknown, VisualStyleElement.Button.CheckBox.MixedDisabled },
                    { eVisualElement.CheckboxUnknownHot, VisualStyleElement.Button.CheckBox.MixedDisabled },
                    { eVisualElement.RadioButtonChecked, VisualStyleElement.Button.RadioButton.CheckedDisabled },
                    { eVisualElement.RadioButtonCheckedHot, VisualStyleElement.Button.RadioButton.CheckedDisabled },
                    { eVisualElement.RadioButtonUnchecked, VisualStyleElement.Button.RadioButton.UncheckedDisabled },
                    { eVisualElement.RadioButtonUncheckedHot, VisualStyleElement.Button.RadioButton.UncheckedDisabled }
                };
            }
            return this.disabledElements;
        }

        /// <summary>
        /// Holds only the five Hot variants, each mapped to the matching hot part.
        /// </summary>
        private Dictionary<eVisualElement, VisualStyleElement> GetHotElements() {
            if (this.hotElements == null) {
                this.hotElements = new Dictionary<eVisualElement, VisualStyleElement> {
                    { eVisualElement.CheckboxCheckedHot, VisualStyleElement.Button.CheckBox.CheckedHot },
                    { eVisualElement.CheckboxUncheckedHot, VisualStyleElement.Button.CheckBox.UncheckedHot },
                    { eVisualElement.CheckboxUnknownHot, VisualStyleElement.Button.CheckBox.MixedHot },
                    { eVisualElement.RadioButtonCheckedHot, VisualStyleElement.Button.RadioButton.CheckedHot },
                    { eVisualElement.RadioButtonUncheckedHot, VisualStyleElement.Button.RadioButton.UncheckedHot }
                };
            }
            return this.hotElements;
        }

        /// <summary>
        /// Holds only the five non-hot variants, each mapped to the matching normal part.
        /// </summary>
        private Dictionary<eVisualElement, VisualStyleElement> GetNormalElements() {
            if (this.normalElements == null) {
                this.normalElements = new Dictionary<eVisualElement, VisualStyleElement> {
                    { eVisualElement.CheckboxChecked, VisualStyleElement.Button.CheckBox.CheckedNormal },
                    { eVisualElement.CheckboxUnchecked, VisualStyleElement.Button.CheckBox.UncheckedNormal },
                    { eVisualElement.CheckboxUnknown, VisualStyleElement.Button.CheckBox.MixedNormal },
                    { eVisualElement.RadioButtonChecked, VisualStyleElement.Button.RadioButton.CheckedNormal },
                    { eVisualElement.RadioButtonUnchecked, VisualStyleElement.Button.RadioButton.UncheckedNormal }
                };
            }
            return this.normalElements;
        }

        /// <summary>
        /// Called internally when system colours change. It rebuilds the resources through
        /// base.RecreateResources only while RecreateWhenSystemColorChanged is true.
        /// </summary>
        internal void HandleSystemColorsChanged() {
            if (this.RecreateWhenSystemColorChanged) {
                base.RecreateResources();
            }
        }

        /// <summary>
        /// Accepts only interactive elements and throws ArgumentException for any other. An image
        /// returned by the tree view's GetImage wins, and its size is returned. Unlike
        /// DrawVisualElement, this method does not test IsElementImageOverridable before asking for
        /// the image.
        /// </summary>
        protected internal override Size MeasureVisualElement(eVisualElement pElement, DrawContext pContext) {
            if (!ThemeManager.IsInteractiveElement(pElement)) {
                throw new ArgumentException(dq.xy(-834367513));
            }
            Image image = pContext.Treeview.GetImage(pElement);
            if (image == null) {
                return this.MeasureElement(pElement, pContext);
            }
            return image.Size;
        }

        /// <summary>
        /// Interactive elements use the tree view's image when the element is overridable and an
        /// image exists, and are otherwise drawn from the theme. Non-interactive elements go to the
        /// column header background path, which throws for anything else.
        /// </summary>
        protected internal override void DrawVisualElement(Node pNode, eVisualElement pElement, DrawContext pContext, ref Rectangle pElementBounds) {
            if (ThemeManager.IsInteractiveElement(pElement)) {
                Image image = null;
                if (ThemeManager.IsElementImageOverridable(pElement)) {
                    image = pContext.Treeview.GetImage(pElement);
                }
                if (image == null) {
                    this.DrawInteractiveElement(pElement, pContext, ref pElementBounds);
                } else {
                    GraphicsHelper.crt(image, pContext, ref pElementBounds);
                }
            } else {
                this.DrawNonInteractiveElement(pElement, pContext, ref pElementBounds);
            }
        }

        /// <summary>
        /// Fills the palette and column glyph images. Many entries copy an entry assigned earlier
        /// in this method, so the order of the assignments matters: moving a derived line above its
        /// source would make it copy whatever that source held before this run.
        /// </summary>
        protected override void OnRecreateResources() {
            base.Colors[eColor.TextEnabled] = SystemColors.ControlText;
            // The inactive, focused and hot text colours are copies of the base text colours
            // assigned just above.
            base.Colors[eColor.TextEnabledInactive] = base.Colors[eColor.TextEnabled];
            base.Colors[eColor.TextEnabledSelected] = SystemColors.HighlightText;
            base.Colors[eColor.TextEnabledSelectedInactive] = base.Colors[eColor.TextEnabled];
            base.Colors[eColor.TextEnabledFocused] = base.Colors[eColor.TextEnabledSelected];
            base.Colors[eColor.TextEnabledFocusedInactive] = base.Colors[eColor.TextEnabledSelectedInactive];
            base.Colors[eColor.TextEnabledHot] = base.Colors[eColor.TextEnabled];
            base.Colors[eColor.TextEnabledHotInactive] = base.Colors[eColor.TextEnabledSelectedInactive];
            base.Colors[eColor.TextDisabled] = SystemColors.GrayText;
            // TextDisabledSelected comes from GraphicsHelper.crt applied to white, the selected
            // text colour and the value 50.
            base.Colors[eColor.TextDisabledSelected] = GraphicsHelper.crt(Color.White, base.Colors[eColor.TextEnabledSelected], 50);
            base.Colors[eColor.TextDisabledFocused] = base.Colors[eColor.TextDisabledSelected];
            base.Colors[eColor.TextDisabledHot] = base.Colors[eColor.TextDisabled];
            base.Colors[eColor.LinkForeColor] = Color.Blue;
            base.Colors[eColor.LinkForeColorHot] = Color.RoyalBlue;
            base.Colors[eColor.HotNodeBorder] = Color.FromArgb(0xe4, 240, 0xef);
            // FromArgb(alpha, colour) keeps the highlight's RGB and sets its alpha to 150 out of
            // 255 (about 59% opaque); the inactive variant below uses 50 (about 20%).
            base.Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgnd, Color.FromArgb(150, SystemColors.Highlight));
            base.Colors[eColor.HotNodeBorderInactive] = Color.FromArgb(50, base.Colors[eColor.HotNodeBorder]);
            base.Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgndInactive, Color.FromArgb(50, SystemColors.Highlight));
            base.Colors[eColor.HotDisabledNodeBorder] = base.Colors[eColor.HotNodeBorder];
            // The disabled hot background starts as a SoftClone of the hot gradient read back just
            // above, and is then passed to Gradients.cpp under HotDisabledNodeBkgnd.
            ColorGradient gradient = base.Colors.Gradients.cpp(eColorGradient.HotNodeBkgnd, false).SoftClone();
            base.Colors.Gradients.cpp(eColorGradient.HotDisabledNodeBkgnd, gradient, false);
            base.Colors[eColor.NodeSelectionRectBorder] = Color.Silver;
            base.Colors[eColor.NodeSelectionRectBkgnd] = Color.FromArgb(50, Color.Gray);
            base.Colors[eColor.SelectedNodeBorder] = Color.FromArgb(0xb6, 0xe1, 0xfc);
            base.Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgnd, SystemColors.Highlight);
            base.Colors[eColor.SelectedNodeBorderInactive] = Color.FromArgb(0xb6, 0xe1, 0xfc);
            base.Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgndInactive, Color.FromArgb(110, SystemColors.Highlight));
            base.Colors[eColor.SelectedDisabledNodeBorder] = base.Colors[eColor.SelectedNodeBorder];
            // The same clone-and-store step repeats for the selected, focused and soft-selected
            // families. Each one reads a gradient that an earlier line of this method has already
            // set, for example FocusedNodeBkgnd before FocusedDisabledNodeBkgnd.
            gradient = base.Colors.Gradients.cpp(eColorGradient.SelectedNodeBkgnd, false).SoftClone();
            base.Colors.Gradients.cpp(eColorGradient.SelectedDisabledNodeBkgnd, gradient, false);
            base.Colors[eColor.FocusRectForeground] = Color.Black;
            base.Colors[eColor.FocusRectBkgnd] = GraphicsHelper.crt(Color.White, base.Colors[eColor.FocusRectForeground], 50);
            base.Colors[eColor.FocusedNodeBorder] = base.Colors[eColor.SelectedNodeBorder];
            gradient = base.Colors.Gradients.cpp(eColorGradient.SelectedNodeBkgnd, false).SoftClone();
            base.Colors.Gradients.cpp(eColorGradient.FocusedNodeBkgnd, gradient, false);
            base.Colors[eColor.FocusedNodeBorderInactive] = base.Colors[eColor.SelectedNodeBorderInactive];
            gradient = base.Colors.Gradients.cpp(eColorGradient.SelectedNodeBkgndInactive, false).SoftClone();
            base.Colors.Gradients.cpp(eColorGradient.FocusedNodeBkgndInactive, gradient, false);
            base.Colors[eColor.FocusedDisabledNodeBorder] = base.Colors[eColor.FocusedNodeBorder];
            gradient = base.Colors.Gradients.cpp(eColorGradient.FocusedNodeBkgnd, false).SoftClone();
            base.Colors.Gradients.cpp(eColorGradient.FocusedDisabledNodeBkgnd, gradient, false);
            base.Colors[eColor.SoftSelectedNodeBorder] = base.Colors[eColor.HotNodeBorder];
            gradient = base.Colors.Gradients.cpp(eColorGradient.HotNodeBkgnd, false).SoftClone();
            base.Colors.Gradients.cpp(eColorGradient.SoftSelectedNodeBkgnd, gradient, false);
            base.Colors[eColor.SoftSelectedNodeBorderInactive] = Color.FromArgb(50, base.Colors[eColor.SoftSelectedNodeBorder]);
            // This gradient is not cloned: only its Top and Bottom colours are read, to build a
            // two-colour inactive gradient at alpha 50.
            gradient = base.Colors.Gradients.cpp(eColorGradient.SoftSelectedNodeBkgnd, false);
            base.Colors.Gradients.CreateAndSet(eColorGradient.SoftSelectedNodeBkgndInactive, Color.FromArgb(50, gradient.Top), Color.FromArgb(50, gradient.Bottom));
            base.Colors[eColor.SoftSelectedDisabledNodeBorder] = base.Colors[eColor.SoftSelectedNodeBorder];
            gradient = base.Colors.Gradients.cpp(eColorGradient.SoftSelectedNodeBkgnd, false).SoftClone();
            base.Colors.Gradients.cpp(eColorGradient.SoftSelectedDisabledNodeBkgnd, gradient, false);
            // Even rows get a translucent gray tint, and odd rows get Color.Empty.
            base.Colors.Gradients.CreateAndSet(eColorGradient.EvenRowBkgnd, Color.FromArgb(50, Color.Gray));
            base.Colors.Gradients.CreateAndSet(eColorGradient.OddRowBkgnd, Color.Empty);
            base.Colors.Gradients.CreateAndSet(eColorGradient.TreeviewBackground, Color.White, Color.White);
            // Column header text colours copy the general text colours, and the pressed state
            // reuses the hot colour.
            base.Colors[eColor.ColumnHeaderTextEnabled] = base.Colors[eColor.TextEnabled];
            base.Colors[eColor.ColumnHeaderTextDisabled] = base.Colors[eColor.TextDisabled];
            base.Colors[eColor.ColumnHeaderTextEnabledHot] = base.Colors[eColor.TextEnabledHot];
            base.Colors[eColor.ColumnHeaderTextEnabledPressed] = base.Colors[eColor.TextEnabledHot];
            base.Colors[eColor.ColumnNodeSeparatorLine] = SystemColors.ActiveBorder;
            base.Colors.Gradients.CreateAndSet(eColorGradient.ColumnRowsBkgnd, Color.White, Color.White);
            base.Colors[eColor.RowHorzSeparator] = base.Colors[eColor.ColumnNodeSeparatorLine];
            // The NCExpandableDescr colours mirror the matching text colours one for one, except
            // NCExpandableDescrDisabled, which takes TextDisabledSelected.
            base.Colors[eColor.NCExpandableDescrEnabled] = base.Colors[eColor.TextEnabled];
            base.Colors[eColor.NCExpandableDescrEnabledInactive] = base.Colors[eColor.TextEnabledInactive];
            base.Colors[eColor.NCExpandableDescrEnabledFocused] = base.Colors[eColor.TextEnabledFocused];
            base.Colors[eColor.NCExpandableDescrEnabledFocusedInactive] = base.Colors[eColor.TextEnabledFocusedInactive];
            base.Colors[eColor.NCExpandableDescrEnabledSelected] = base.Colors[eColor.TextEnabledSelected];
            base.Colors[eColor.NCExpandableDescrEnabledSelectedInactive] = base.Colors[eColor.TextEnabledSelectedInactive];
            base.Colors[eColor.NCExpandableDescrEnabledHot] = base.Colors[eColor.TextEnabledHot];
            base.Colors[eColor.NCExpandableDescrEnabledHotInactive] = base.Colors[eColor.TextEnabledHotInactive];
            base.Colors[eColor.NCExpandableDescrDisabled] = base.Colors[eColor.TextDisabledSelected];
            base.Colors[eColor.NCExpandableDescrDisabledFocused] = base.Colors[eColor.TextDisabledFocused];
            base.Colors[eColor.NCExpandableDescrDisabledSelected] = base.Colors[eColor.TextDisabledSelected];
            base.Colors[eColor.NCExpandableDescrDisabledHot] = base.Colors[eColor.TextDisabledHot];
            base.Colors[eColor.NCPopupBorder] = Color.Gray;
            base.Colors[eColor.NCColorPickerBorder] = Color.Black;
            base.Colors[eColor.NCSeparatorControlLine] = SystemColors.Control;
            // The NC button text colours repeat the general text colours. Its focused and selected
            // enabled states take TextEnabled, and its focused-inactive state takes
            // TextEnabledInactive.
            base.Colors[eColor.NCButtonTextEnabled] = base.Colors[eColor.TextEnabled];
            base.Colors[eColor.NCButtonTextEnabledFocused] = base.Colors[eColor.TextEnabled];
            base.Colors[eColor.NCButtonTextEnabledSelected] = base.Colors[eColor.TextEnabled];
            base.Colors[eColor.NCButtonTextEnabledHot] = base.Colors[eColor.TextEnabledHot];
            base.Colors[eColor.NCButtonTextEnabledInactive] = base.Colors[eColor.TextEnabledInactive];
            base.Colors[eColor.NCButtonTextEnabledFocusedInactive] = base.Colors[eColor.TextEnabledInactive];
            base.Colors[eColor.NCButtonTextEnabledSelectedInactive] = base.Colors[eColor.TextEnabledSelectedInactive];
            base.Colors[eColor.NCButtonTextEnabledHotInactive] = base.Colors[eColor.TextEnabledHotInactive];
            base.Colors[eColor.NCButtonTextDisabled] = base.Colors[eColor.TextDisabled];
            base.Colors[eColor.NCButtonTextDisabledFocused] = base.Colors[eColor.TextDisabledFocused];
            base.Colors[eColor.NCButtonTextDisabledSelected] = base.Colors[eColor.TextDisabledSelected];
            base.Colors[eColor.NCButtonTextDisabledHot] = base.Colors[eColor.TextDisabledHot];
            base.Colors[eColor.DragContentBkgnd] = Color.White;
            base.Colors[eColor.DragContentBorder] = Color.Black;
            base.Colors[eColor.DropMark] = Color.Black;
            base.Colors[eColor.TreeBorder] = SystemColors.ActiveBorder;
            base.Colors[eColor.NodeLine] = SystemColors.ControlDark;
            base.Colors[eColor.SummariesBorder] = SystemColors.WindowFrame;
            base.Colors.Gradients.CreateAndSet(eColorGradient.SummariesBkgnd, SystemColors.Control);
            base.Colors[eColor.SummaryItemBorder] = SystemColors.WindowFrame;
            base.Colors.Gradients.CreateAndSet(eColorGradient.SummaryItemBkgnd, SystemColors.Control);
            // The column sort, drag mark and drop-down glyphs come from bundled resources and are
            // stored in the inherited Images collection under their element keys.
            base.Images[eVisualElement.ColumnSortDown] = Resources.ArrowDownCntr;
            base.Images[eVisualElement.ColumnSortUp] = Resources.ArrowUpCntr;
            base.Images[eVisualElement.ColumnDragPositionMark] = Resources.MarkArrowDown;
            base.Images[eVisualElement.ColumnDragPositionMarkDenied] = Resources.MarkArrowDownDenied;
            base.Images[eVisualElement.ColumnControlDropDownArrow] = Resources.ArrowDownRight;
        }

        /// <summary>
        /// Read by HandleSystemColorsChanged at each notification, so a change takes effect from
        /// the next system colour change on.
        /// </summary>
        public bool RecreateWhenSystemColorChanged {
            get {
                return this.recreateWhenSystemColorChanged;
            }
            set {
                this.recreateWhenSystemColorChanged = value;
            }
        }

        /// <summary>
        /// Identifies this manager as the one for eVisualTheme.System.
        /// </summary>
        public override eVisualTheme SupportedTheme {
            get {
                return eVisualTheme.System;
            }
        }
    }
}
