/*
 * Supplies the System visual theme for the tree view. It fills the shared color, gradient and
 * image tables from Windows system colors and bundled resources. It also measures and draws check
 * boxes, radio buttons, push buttons, plus/minus glyphs and column header backgrounds. When
 * Application.RenderWithVisualStyles is true, each element is mapped to a VisualStyleElement and
 * painted through one reused VisualStyleRenderer. Otherwise the classic ButtonRenderer,
 * CheckBoxRenderer and RadioButtonRenderer calls, cached bitmaps or hand-drawn lines are used. The
 * style lookup tables and bitmaps are built lazily on first use and kept for the life of the
 * instance, while colors and images are rewritten whenever resources are recreated.
 */
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace QuataVik.FlexibleTreeView.Themes.CustomThemes.System
{
    /// <summary>
    /// Theme manager whose SupportedTheme is eVisualTheme.System; public entry points are
    /// MeasureVisualElement, DrawVisualElement and RefreshOnColorChange, everything else is private
    /// helper state.
    /// </summary>
    public class ThemeManagerSystem : ThemeManager
    {
        /// <summary>
        /// Read only by RefreshOnColorChange; starts true, so system color changes rebuild the
        /// palette unless a caller turns it off.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _recreateWhenSystemColorChanged = true;
        /// <summary>
        /// Single renderer shared by measuring and drawing; it is created by the first
        /// setVisualStyleParams call and then re-targeted, so its current element is whatever the
        /// last caller set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private VisualStyleRenderer _renderer;
        /// <summary>
        /// Lazily created cache of loaded bitmaps; getVisualElementBitmap fills it and only ever
        /// stores the two plus/minus elements.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<eVisualElement, Bitmap> _theBitmaps;
        /// <summary>
        /// Lazily built tables that translate an element to the visual style used when enabled and
        /// not hovered, when hovered, and when disabled; getVisualStyleElement chooses among them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<eVisualElement, VisualStyleElement> _theNormalStyles;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<eVisualElement, VisualStyleElement> _theHotStyles;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<eVisualElement, VisualStyleElement> _theDisabledStyles;

        /// <summary>
        /// Registers the progress bar renderer in the inherited ControlRenderers collection under
        /// eControlRender.ProgressBar.
        /// </summary>
        public ThemeManagerSystem()
        {
            this.ControlRenderers.Add(eControlRender.ProgressBar, new ProgressBarRenderer2());
        }

        public override eVisualTheme SupportedTheme
        {
            get { return eVisualTheme.System; }
        }

        public bool RecreateWhenSystemColorChanged
        {
            get { return _recreateWhenSystemColorChanged; }
            set { _recreateWhenSystemColorChanged = value; }
        }

        /// <summary>
        /// Builds the disabled table once and returns the same instance afterwards. Both the plain
        /// and the Hot variant of each check box and radio button state map to one disabled style,
        /// because hovering has no separate look when disabled. Only check box and radio button
        /// keys exist, so indexing it with any other element throws KeyNotFoundException.
        /// </summary>
        private Dictionary<eVisualElement, VisualStyleElement> getDisabledStyles()
        {
            if (_theDisabledStyles != null) return _theDisabledStyles;

            _theDisabledStyles = new Dictionary<eVisualElement, VisualStyleElement>();
            _theDisabledStyles.Add(eVisualElement.CheckboxChecked, VisualStyleElement.Button.CheckBox.CheckedDisabled);
            _theDisabledStyles.Add(eVisualElement.CheckboxCheckedHot, VisualStyleElement.Button.CheckBox.CheckedDisabled);
            _theDisabledStyles.Add(eVisualElement.CheckboxUnchecked, VisualStyleElement.Button.CheckBox.UncheckedDisabled);
            _theDisabledStyles.Add(eVisualElement.CheckboxUncheckedHot, VisualStyleElement.Button.CheckBox.UncheckedDisabled);
            _theDisabledStyles.Add(eVisualElement.CheckboxUnknown, VisualStyleElement.Button.CheckBox.MixedDisabled);
            _theDisabledStyles.Add(eVisualElement.CheckboxUnknownHot, VisualStyleElement.Button.CheckBox.MixedDisabled);
            _theDisabledStyles.Add(eVisualElement.RadioButtonChecked, VisualStyleElement.Button.RadioButton.CheckedDisabled);
            _theDisabledStyles.Add(eVisualElement.RadioButtonCheckedHot, VisualStyleElement.Button.RadioButton.CheckedDisabled);
            _theDisabledStyles.Add(eVisualElement.RadioButtonUnchecked, VisualStyleElement.Button.RadioButton.UncheckedDisabled);
            _theDisabledStyles.Add(eVisualElement.RadioButtonUncheckedHot, VisualStyleElement.Button.RadioButton.UncheckedDisabled);

            return _theDisabledStyles;
        }

        /// <summary>
        /// Built once on first call. Only the Hot variants are keys here, so getVisualStyleElement
        /// can only resolve an element through this table when its value ends in Hot.
        /// </summary>
        private Dictionary<eVisualElement, VisualStyleElement> getHotStyles()
        {
            if (_theHotStyles != null) return _theHotStyles;

            _theHotStyles = new Dictionary<eVisualElement, VisualStyleElement>();
            _theHotStyles.Add(eVisualElement.CheckboxCheckedHot, VisualStyleElement.Button.CheckBox.CheckedHot);
            _theHotStyles.Add(eVisualElement.CheckboxUncheckedHot, VisualStyleElement.Button.CheckBox.UncheckedHot);
            _theHotStyles.Add(eVisualElement.CheckboxUnknownHot, VisualStyleElement.Button.CheckBox.MixedHot);
            _theHotStyles.Add(eVisualElement.RadioButtonCheckedHot, VisualStyleElement.Button.RadioButton.CheckedHot);
            _theHotStyles.Add(eVisualElement.RadioButtonUncheckedHot, VisualStyleElement.Button.RadioButton.UncheckedHot);

            return _theHotStyles;
        }

        /// <summary>
        /// Built once on first call. Only the non-Hot check box and radio button variants are keys;
        /// a Hot key looked up here throws KeyNotFoundException.
        /// </summary>
        private Dictionary<eVisualElement, VisualStyleElement> getNormalStyles()
        {
            if (_theNormalStyles != null) return _theNormalStyles;

            _theNormalStyles = new Dictionary<eVisualElement, VisualStyleElement>();
            _theNormalStyles.Add(eVisualElement.CheckboxChecked, VisualStyleElement.Button.CheckBox.CheckedNormal);
            _theNormalStyles.Add(eVisualElement.CheckboxUnchecked, VisualStyleElement.Button.CheckBox.UncheckedNormal);
            _theNormalStyles.Add(eVisualElement.CheckboxUnknown, VisualStyleElement.Button.CheckBox.MixedNormal);
            _theNormalStyles.Add(eVisualElement.RadioButtonChecked, VisualStyleElement.Button.RadioButton.CheckedNormal);
            _theNormalStyles.Add(eVisualElement.RadioButtonUnchecked, VisualStyleElement.Button.RadioButton.UncheckedNormal);

            return _theNormalStyles;
        }

        /// <summary>
        /// The first call constructs the renderer for the given element; later calls reuse it
        /// through SetParameters. Because _renderer is shared, every user must call this
        /// immediately before GetPartSize or DrawBackground so the renderer is aimed at the right
        /// part.
        /// </summary>
        private void setVisualStyleParams(VisualStyleElement element)
        {
            if (_renderer == null)
                _renderer = new VisualStyleRenderer(element);
            else
                _renderer.SetParameters(element);
        }

        /// <summary>
        /// Push buttons, header items and tree glyphs map straight to a fixed style and ignore the
        /// context. Every other element falls into the default branch, which picks a table by
        /// state: disabled first, then hovered, then normal. Example: CheckboxUncheckedHot with
        /// IsEnabled false yields UncheckedDisabled; with IsEnabled true and the mouse inside the
        /// bounds it yields UncheckedHot. An element absent from the chosen table makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private VisualStyleElement getVisualStyleElement(eVisualElement element, DrawContext drawContext)
        {
            switch (element)
            {
                case eVisualElement.ButtonDisabled:
                    return VisualStyleElement.Button.PushButton.Disabled;
                case eVisualElement.ButtonHot:
                    return VisualStyleElement.Button.PushButton.Hot;
                case eVisualElement.ButtonNormal:
                    return VisualStyleElement.Button.PushButton.Normal;
                case eVisualElement.ButtonPressed:
                    return VisualStyleElement.Button.PushButton.Pressed;
                case eVisualElement.ColumnBackgroundHot:
                    return VisualStyleElement.Header.Item.Hot;
                case eVisualElement.ColumnBackgroundNormal:
                    return VisualStyleElement.Header.Item.Normal;
                case eVisualElement.ColumnBackgroundPressed:
                    return VisualStyleElement.Header.Item.Pressed;
                case eVisualElement.PlusMinusCollapsed:
                    return VisualStyleElement.TreeView.Glyph.Closed;
                case eVisualElement.PlusMinusExpanded:
                    return VisualStyleElement.TreeView.Glyph.Opened;
                case eVisualElement.CheckboxChecked:
                case eVisualElement.CheckboxCheckedHot:
                case eVisualElement.CheckboxUnchecked:
                case eVisualElement.CheckboxUncheckedHot:
                case eVisualElement.CheckboxUnknown:
                case eVisualElement.CheckboxUnknownHot:
                case eVisualElement.RadioButtonChecked:
                case eVisualElement.RadioButtonCheckedHot:
                case eVisualElement.RadioButtonUnchecked:
                case eVisualElement.RadioButtonUncheckedHot:
                case eVisualElement.ColumnSortDown:
                case eVisualElement.ColumnSortUp:
                case eVisualElement.ColumnDragPositionMark:
                case eVisualElement.ColumnDragPositionMarkDenied:
                case eVisualElement.ColumnControlDropDownArrow:
                default:
                    // Disabled is tested before hover, so a disabled element never gets a hot
                    // style even while the mouse is over it.
                    if (!drawContext.IsEnabled)
                        return getDisabledStyles()[element];
                    else
                        if (drawContext.IsMouseWithinBounds)
                        return getHotStyles()[element];
                    else
                        return getNormalStyles()[element];
            }
        }

        /// <summary>
        /// Returns the cached bitmap for the element, loading it from Resources2 on the first
        /// request. Only PlusMinusExpanded and PlusMinusCollapsed are supported; any other element
        /// throws ArgumentOutOfRangeException before anything is cached. Repeated calls return the
        /// same Bitmap instance from the dictionary.
        /// </summary>
        private Bitmap getVisualElementBitmap(eVisualElement element)
        {
            if (_theBitmaps == null) _theBitmaps = new Dictionary<eVisualElement, Bitmap>();

            if (!_theBitmaps.ContainsKey(element))
            {
                Bitmap res = null;
                switch (element)
                {
                    case eVisualElement.PlusMinusExpanded:
                        res = Resources2.Image_PlusOutlineMinus();
                        break;
                    case eVisualElement.PlusMinusCollapsed:
                        res = Resources2.Image_PlusOutlinePlus();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // Stored before returning so the next call for the same element skips loading.
                _theBitmaps[element] = res;
                return res;
            }
            else
                return _theBitmaps[element];
        }

        /// <summary>
        /// Rewrites every theme color, gradient and header image. Many entries are copied from
        /// entries set earlier in this method, so each source must be assigned before it is read.
        /// For example, TextEnabledInactive reads TextEnabled, which is set on the line just before
        /// it. A derived entry takes whatever its source holds at that moment, so reordering lines
        /// can change the resulting palette.
        /// </summary>
        protected override void OnRecreateResources()
        {
            Colors[eColor.TextEnabled] = SystemColors.ControlText;
            Colors[eColor.TextEnabledInactive] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledSelected] = SystemColors.HighlightText;
            Colors[eColor.TextEnabledSelectedInactive] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledFocused] = Colors[eColor.TextEnabledSelected];
            Colors[eColor.TextEnabledFocusedInactive] = Colors[eColor.TextEnabledSelectedInactive];
            Colors[eColor.TextEnabledHot] = Colors[eColor.TextEnabled];
            Colors[eColor.TextEnabledHotInactive] = Colors[eColor.TextEnabledSelectedInactive];
            Colors[eColor.TextDisabled] = SystemColors.GrayText;
            // Blends white with the selected text color through GraphicsHelper.GetMixedColor,
            // passing 50 as the mix amount, to give disabled selected text a weaker version of the
            // selected text color.
            Colors[eColor.TextDisabledSelected] = GraphicsHelper.GetMixedColor(Color.White, Colors[eColor.TextEnabledSelected], 50);
            Colors[eColor.TextDisabledFocused] = Colors[eColor.TextDisabledSelected];
            Colors[eColor.TextDisabledHot] = Colors[eColor.TextDisabled];
            Colors[eColor.LinkForeColor] = Color.Blue;
            Colors[eColor.LinkForeColorHot] = Color.RoyalBlue;

            // Hot node colors: the background uses the system highlight at alpha 150 of 255, so
            // the row content shows through. The inactive variants drop the alpha to 50.
            Colors[eColor.HotNodeBorder] = Color.FromArgb(228, 240, 239);
            Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgnd, Color.FromArgb(150, SystemColors.Highlight));
            Colors[eColor.HotNodeBorderInactive] = Color.FromArgb(50, Colors[eColor.HotNodeBorder]);
            Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgndInactive, Color.FromArgb(50, SystemColors.Highlight));
            Colors[eColor.HotDisabledNodeBorder] = Colors[eColor.HotNodeBorder];
            // The disabled hot background gets a SoftClone of the hot background gradient,
            // assigned through AssignGradient, rather than a newly created color.
            var cg = Colors.Gradients.Lookup(eColorGradient.HotNodeBkgnd, false, false).SoftClone();
            Colors.Gradients.AssignGradient(eColorGradient.HotDisabledNodeBkgnd, cg, false);
            Colors[eColor.NodeSelectionRectBorder] = Color.Silver;
            Colors[eColor.NodeSelectionRectBkgnd] = Color.FromArgb(50, Color.Gray);
            Colors[eColor.SelectedNodeBorder] = Color.FromArgb(182, 225, 252);
            Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgnd, SystemColors.Highlight);
            Colors[eColor.SelectedNodeBorderInactive] = Color.FromArgb(182, 225, 252);
            Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgndInactive, Color.FromArgb(110, SystemColors.Highlight));
            Colors[eColor.SelectedDisabledNodeBorder] = Colors[eColor.SelectedNodeBorder];
            // Selected, focused and soft-selected backgrounds are chained. FocusedNodeBkgnd copies
            // SelectedNodeBkgnd here, and FocusedDisabledNodeBkgnd later copies FocusedNodeBkgnd,
            // so the focused entry must be assigned first.
            cg = Colors.Gradients.Lookup(eColorGradient.SelectedNodeBkgnd, false, false).SoftClone();
            Colors.Gradients.AssignGradient(eColorGradient.SelectedDisabledNodeBkgnd, cg, false);
            Colors[eColor.FocusRectForeground] = Color.Black;
            Colors[eColor.FocusRectBkgnd] = GraphicsHelper.GetMixedColor(Color.White, Colors[eColor.FocusRectForeground], 50);
            Colors[eColor.FocusedNodeBorder] = Colors[eColor.SelectedNodeBorder];
            cg = Colors.Gradients.Lookup(eColorGradient.SelectedNodeBkgnd, false, false).SoftClone();
            Colors.Gradients.AssignGradient(eColorGradient.FocusedNodeBkgnd, cg, false);
            Colors[eColor.FocusedNodeBorderInactive] = Colors[eColor.SelectedNodeBorderInactive];
            cg = Colors.Gradients.Lookup(eColorGradient.SelectedNodeBkgndInactive, false, false).SoftClone();
            Colors.Gradients.AssignGradient(eColorGradient.FocusedNodeBkgndInactive, cg, false);
            Colors[eColor.FocusedDisabledNodeBorder] = Colors[eColor.FocusedNodeBorder];
            cg = Colors.Gradients.Lookup(eColorGradient.FocusedNodeBkgnd, false, false).SoftClone();
            Colors.Gradients.AssignGradient(eColorGradient.FocusedDisabledNodeBkgnd, cg, false);
            Colors[eColor.SoftSelectedNodeBorder] = Colors[eColor.HotNodeBorder];
            cg = Colors.Gradients.Lookup(eColorGradient.HotNodeBkgnd, false, false).SoftClone();
            Colors.Gradients.AssignGradient(eColorGradient.SoftSelectedNodeBkgnd, cg, false);
            Colors[eColor.SoftSelectedNodeBorderInactive] = Color.FromArgb(50, Colors[eColor.SoftSelectedNodeBorder]);
            // The inactive soft-selected gradient is rebuilt from the Top and Bottom colors of the
            // soft-selected gradient, each at alpha 50, running top to bottom; it depends on
            // SoftSelectedNodeBkgnd having been assigned just above.
            var cg1 = Colors.Gradients.Lookup(eColorGradient.SoftSelectedNodeBkgnd, false, false);
            Colors.Gradients.CreateAndSet(eColorGradient.SoftSelectedNodeBkgndInactive, Color.FromArgb(50, cg1.Top), Color.FromArgb(50, cg1.Bottom), eGradientAngle.TopToBottom);
            Colors[eColor.SoftSelectedDisabledNodeBorder] = Colors[eColor.SoftSelectedNodeBorder];
            cg = Colors.Gradients.Lookup(eColorGradient.SoftSelectedNodeBkgnd, false, false).SoftClone();
            Colors.Gradients.AssignGradient(eColorGradient.SoftSelectedDisabledNodeBkgnd, cg, false);

            // Alternating row backgrounds: even rows get gray at alpha 50, odd rows get
            // Color.Empty.
            Colors.Gradients.CreateAndSet(eColorGradient.EvenRowBkgnd, Color.FromArgb(50, Color.Gray));      
            Colors.Gradients.CreateAndSet(eColorGradient.OddRowBkgnd, Color.Empty);

            Colors.Gradients.CreateAndSet(eColorGradient.TreeviewBackground, Color.White, Color.White, eGradientAngle.TopToBottom);

            // Column header text reuses the general text colors; pressed headers reuse the hot
            // text color.
            Colors[eColor.ColumnHeaderTextEnabled] = Colors[eColor.TextEnabled];
            Colors[eColor.ColumnHeaderTextDisabled] = Colors[eColor.TextDisabled];
            Colors[eColor.ColumnHeaderTextEnabledHot] = Colors[eColor.TextEnabledHot];
            Colors[eColor.ColumnHeaderTextEnabledPressed] = Colors[eColor.TextEnabledHot];
            Colors[eColor.ColumnNodeSeparatorLine] = SystemColors.ActiveBorder;
            Colors.Gradients.CreateAndSet(eColorGradient.ColumnRowsBkgnd, Color.White, Color.White, eGradientAngle.TopToBottom);

            Colors[eColor.RowHorzSeparator] = Colors[eColor.ColumnNodeSeparatorLine];
            // The NC entries mirror the general text colors state by state, so they follow any
            // change made to the text colors above.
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
            Colors[eColor.NCPopupBorder] = Color.Gray;
            Colors[eColor.NCColorPickerBorder] = Color.Black;
            Colors[eColor.NCSeparatorControlLine] = SystemColors.Control;
            Colors[eColor.NCButtonTextEnabled] = Colors[eColor.TextEnabled];
            Colors[eColor.NCButtonTextEnabledFocused] = Colors[eColor.TextEnabled];
            Colors[eColor.NCButtonTextEnabledSelected] = Colors[eColor.TextEnabled];
            Colors[eColor.NCButtonTextEnabledHot] = Colors[eColor.TextEnabledHot];
            Colors[eColor.NCButtonTextEnabledInactive] = Colors[eColor.TextEnabledInactive];
            Colors[eColor.NCButtonTextEnabledFocusedInactive] = Colors[eColor.TextEnabledInactive];
            Colors[eColor.NCButtonTextEnabledSelectedInactive] = Colors[eColor.TextEnabledSelectedInactive];
            Colors[eColor.NCButtonTextEnabledHotInactive] = Colors[eColor.TextEnabledHotInactive];
            Colors[eColor.NCButtonTextDisabled] = Colors[eColor.TextDisabled];
            Colors[eColor.NCButtonTextDisabledFocused] = Colors[eColor.TextDisabledFocused];
            Colors[eColor.NCButtonTextDisabledSelected] = Colors[eColor.TextDisabledSelected];
            Colors[eColor.NCButtonTextDisabledHot] = Colors[eColor.TextDisabledHot];
            Colors[eColor.DragContentBkgnd] = Color.White;
            Colors[eColor.DragContentBorder] = Color.Black;
            Colors[eColor.DropMark] = Color.Black;
            Colors[eColor.TreeBorder] = SystemColors.ActiveBorder;
            Colors[eColor.NodeLine] = SystemColors.ControlDark;
            Colors[eColor.SummariesBorder] = SystemColors.WindowFrame;
            Colors.Gradients.CreateAndSet(eColorGradient.SummariesBkgnd, SystemColors.Control);
            Colors[eColor.SummaryItemBorder] = SystemColors.WindowFrame;
            Colors.Gradients.CreateAndSet(eColorGradient.SummaryItemBkgnd, SystemColors.Control);

            // Header sort, drag-position and drop-down images are reloaded from Resources2 on
            // every recreation and stored in the inherited Images table.
            Images[eVisualElement.ColumnSortDown] = Resources2.Image_ColumnSortUp();
            Images[eVisualElement.ColumnSortUp] = Resources2.Image_ColumnSortDown();
            Images[eVisualElement.ColumnDragPositionMark] = Resources2.Image_ColumnMovedDown();
            Images[eVisualElement.ColumnDragPositionMarkDenied] = Resources2.Image_ColumnMinimalMovedDown();
            Images[eVisualElement.ColumnControlDropDownArrow] = Resources2.Image_ColumnScratch();
        }

        /// <summary>
        /// Only interactive elements may be measured; any other element throws ArgumentException.
        /// An image registered on the tree view for the element takes precedence, and its size is
        /// returned. Otherwise the theme's own measurement is used.
        /// </summary>
        protected internal override Size MeasureVisualElement(eVisualElement element, DrawContext context)
        {
            if (!IsInteractiveElement(element)) throw new ArgumentException("Non interactive elements has to be drawn");

            var res = context.Treeview.GetImage(element);
            if (res == null)
                return this.measureVisualElement(element, context);
            else
                return res.Size;
        }

        /// <summary>
        /// Converts a check box element and the enabled flag into a CheckBoxState. Disabled wins
        /// over hover: CheckboxCheckedHot with enabled false gives CheckedDisabled. Non-check-box
        /// elements reach the throw after the switch.
        /// </summary>
        private static CheckBoxState getCheckBoxState(eVisualElement element, bool enabled)
        {
            switch (element)
            {
                case eVisualElement.CheckboxChecked:
                    if (!enabled)
                        return CheckBoxState.CheckedDisabled;
                    else
                        return CheckBoxState.CheckedNormal;
                case eVisualElement.CheckboxCheckedHot:
                    if (!enabled)
                        return CheckBoxState.CheckedDisabled;
                    else
                        return CheckBoxState.CheckedHot;
                case eVisualElement.CheckboxUnchecked:
                    if (!enabled)
                        return CheckBoxState.UncheckedDisabled;
                    else
                        return CheckBoxState.UncheckedNormal;
                case eVisualElement.CheckboxUncheckedHot:
                    if (!enabled)
                        return CheckBoxState.UncheckedDisabled;
                    else
                        return CheckBoxState.UncheckedHot;
                case eVisualElement.CheckboxUnknown:
                    if (!enabled)
                        return CheckBoxState.MixedDisabled;
                    else
                        return CheckBoxState.MixedNormal;
                case eVisualElement.CheckboxUnknownHot:
                    if (!enabled)
                        return CheckBoxState.MixedDisabled;
                    else
                        return CheckBoxState.MixedHot;
            }

            throw new ArgumentOutOfRangeException("Unknown element: " + element.ToString());
        }

        /// <summary>
        /// Same mapping as getCheckBoxState for radio buttons. Disabled overrides the Hot variants,
        /// and any non-radio element throws ArgumentOutOfRangeException.
        /// </summary>
        private static RadioButtonState getRadioButtonState(eVisualElement element, bool enabled)
        {
            switch (element)
            {
                case eVisualElement.RadioButtonChecked:
                    if (!enabled)
                        return RadioButtonState.CheckedDisabled;
                    else
                        return RadioButtonState.CheckedNormal;
                case eVisualElement.RadioButtonCheckedHot:
                    if (!enabled)
                        return RadioButtonState.CheckedDisabled;
                    else
                        return RadioButtonState.CheckedHot;
                case eVisualElement.RadioButtonUnchecked:
                    if (!enabled)
                        return RadioButtonState.UncheckedDisabled;
                    else
                        return RadioButtonState.UncheckedNormal;
                case eVisualElement.RadioButtonUncheckedHot:
                    if (!enabled)
                        return RadioButtonState.UncheckedDisabled;
                    else
                        return RadioButtonState.UncheckedHot;
            }

            throw new ArgumentOutOfRangeException("Unknown element: " + element.ToString());
        }

        /// <summary>
        /// Returns Disabled for any element when not enabled, before the switch is reached. When
        /// enabled, only ButtonHot, ButtonNormal and ButtonPressed are accepted; anything else
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static PushButtonState getPushButtonState(eVisualElement element, bool enabled)
        {
            if (!enabled)
                return PushButtonState.Disabled;

            switch (element)
            {
                case eVisualElement.ButtonHot:
                    return PushButtonState.Hot;
                case eVisualElement.ButtonNormal:
                    return PushButtonState.Normal;
                case eVisualElement.ButtonPressed:
                    return PushButtonState.Pressed;
            }

            throw new ArgumentOutOfRangeException("Unknown element: " + element.ToString());
        }

        /// <summary>
        /// With visual styles on, the size is the true part size reported by the renderer for the
        /// style that getVisualStyleElement chooses from the context. Without them, check boxes and
        /// radio buttons use the classic glyph size, and plus/minus glyphs use their bitmap size.
        /// Every other element measures as Size.Empty.
        /// </summary>
        private Size measureVisualElement(eVisualElement element, DrawContext context)
        {
            if (Application.RenderWithVisualStyles)
            {
                // The style is chosen from the context's enabled and hover state. Then the shared
                // renderer is re-targeted before asking for a size, otherwise the size of the
                // previously set part would be returned.
                var style = this.getVisualStyleElement(element, context);
                this.setVisualStyleParams(style);
                return _renderer.GetPartSize(context.Graphics, ThemeSizeType.True);
            }
            else
            {
                switch (element)
                {
                    case eVisualElement.CheckboxUnchecked:
                    case eVisualElement.CheckboxUncheckedHot:
                    case eVisualElement.CheckboxUnknown:
                    case eVisualElement.CheckboxUnknownHot:
                    case eVisualElement.CheckboxChecked:
                    case eVisualElement.CheckboxCheckedHot:
                        return CheckBoxRenderer.GetGlyphSize(context.Graphics, getCheckBoxState(element, context.IsEnabled));
                    case eVisualElement.PlusMinusExpanded:
                        // getVisualElementBitmap throws rather than returning null for unknown
                        // elements; the null check guards only against a resource that failed to
                        // load, which falls through to Size.Empty.
                        var bmp = this.getVisualElementBitmap(eVisualElement.PlusMinusExpanded);
                        if (bmp != null)
                            return bmp.Size;
                        else
                            break;
                    case eVisualElement.PlusMinusCollapsed:
                        bmp = this.getVisualElementBitmap(eVisualElement.PlusMinusCollapsed);
                        if (bmp != null)
                            return bmp.Size;
                        else
                            break;
                    case eVisualElement.RadioButtonUnchecked:
                    case eVisualElement.RadioButtonUncheckedHot:
                    case eVisualElement.RadioButtonChecked:
                    case eVisualElement.RadioButtonCheckedHot:
                        return RadioButtonRenderer.GetGlyphSize(context.Graphics, getRadioButtonState(element, context.IsEnabled));
                    default:
                        break;
                }
                return Size.Empty;
            }
        }

        /// <summary>
        /// For interactive elements, a tree view image replaces the themed drawing, but only when
        /// IsElementImageOverridable allows it for that element. Non-interactive elements always go
        /// to drawNonInteractiveElement. The bounds are passed by ref down to whichever drawing
        /// call runs.
        /// </summary>
        protected internal override void DrawVisualElement(Node node, eVisualElement element, DrawContext context, ref Rectangle elementBounds)
        {
            if (IsInteractiveElement(element))
            {
                Image image = null;
                if (IsElementImageOverridable(element))
                    image = context.Treeview.GetImage(element);

                if (image == null)
                    this.drawVisualElement(element, context, ref elementBounds);
                else
                    GraphicsHelper.DrawImage(image, context, ref elementBounds);
            }
            else
                this.drawNonInteractiveElement(element, context, ref elementBounds);
        }

        /// <summary>
        /// With visual styles on, the background of the chosen style is painted into rect after
        /// re-targeting the shared renderer. The classic path fills rect with push buttons and
        /// draws check boxes and radio buttons at rect.Location with their natural glyph size, not
        /// stretched to rect. Plus/minus glyphs come from the cached bitmaps, and unlisted elements
        /// draw nothing.
        /// </summary>
        private void drawVisualElement(eVisualElement element, DrawContext context, ref Rectangle rect)
        {
            if (Application.RenderWithVisualStyles)
            {
                var style = this.getVisualStyleElement(element, context);
                this.setVisualStyleParams(style);
                _renderer.DrawBackground(context.Graphics, rect);
            }
            else
            {
                switch (element)
                {
                    case eVisualElement.ButtonNormal:
                    case eVisualElement.ButtonHot:
                    case eVisualElement.ButtonPressed:
                    case eVisualElement.ButtonDisabled:
                        ButtonRenderer.DrawButton(context.Graphics, rect, getPushButtonState(element, context.IsEnabled));
                        break;
                    case eVisualElement.CheckboxChecked:
                    case eVisualElement.CheckboxCheckedHot:
                    case eVisualElement.CheckboxUnchecked:
                    case eVisualElement.CheckboxUncheckedHot:
                    case eVisualElement.CheckboxUnknown:
                    case eVisualElement.CheckboxUnknownHot:
                        CheckBoxRenderer.DrawCheckBox(context.Graphics, rect.Location, getCheckBoxState(element, context.IsEnabled));
                        break;
                    case eVisualElement.PlusMinusCollapsed:
                        var bmp = this.getVisualElementBitmap(eVisualElement.PlusMinusCollapsed);
                        if (bmp != null)
                            GraphicsHelper.DrawImage(bmp, context, ref rect);
                        break;
                    case eVisualElement.PlusMinusExpanded:
                        bmp = this.getVisualElementBitmap(eVisualElement.PlusMinusExpanded);
                        if (bmp != null)
                            GraphicsHelper.DrawImage(bmp, context, ref rect);
                        break;
                    case eVisualElement.RadioButtonChecked:
                    case eVisualElement.RadioButtonCheckedHot:
                    case eVisualElement.RadioButtonUnchecked:
                    case eVisualElement.RadioButtonUncheckedHot:
                        RadioButtonRenderer.DrawRadioButton(context.Graphics, rect.Location, getRadioButtonState(element, context.IsEnabled));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only the three column background elements are handled. With visual styles on, they are
        /// painted through the header item style, and any other element throws
        /// ArgumentOutOfRangeException; without visual styles the work goes to
        /// drawNonInteractiveSystemElement.
        /// </summary>
        private void drawNonInteractiveElement(eVisualElement element, DrawContext context, ref Rectangle rect)
        {
            if (Application.RenderWithVisualStyles)
            {
                switch (element)
                {
                    case eVisualElement.ColumnBackgroundHot:
                    case eVisualElement.ColumnBackgroundNormal:
                    case eVisualElement.ColumnBackgroundPressed:
                        {
                            var style = this.getVisualStyleElement(element, context);
                            this.setVisualStyleParams(style);
                            _renderer.DrawBackground(context.Graphics, rect);
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException("Only non interactive elements can be drawed");
                }
            }
            else
            {
                drawNonInteractiveSystemElement(element, context, ref rect);
            }
        }

        /// <summary>
        /// Draws a classic raised header cell: a Control fill, white lines on the left and top
        /// edges, ControlDarkDark on the outer bottom and right edges, and ControlDark one pixel
        /// inside them. Example with X=0, Y=0, width 100, height 20: Right=100 and Bottom=20. The
        /// white lines run x=0 from y 0 to 18 and y=0 from x 0 to 98. The dark-dark lines run y=19
        /// from x 0 to 99 and x=99 from y 0 to 19. The inner dark lines are at y=18 and x=98.
        /// </summary>
        private static void drawNonInteractiveSystemElement(eVisualElement element, DrawContext context, ref Rectangle rect)
        {
            switch (element)
            {
                case eVisualElement.ColumnBackgroundHot:
                case eVisualElement.ColumnBackgroundNormal:
                case eVisualElement.ColumnBackgroundPressed:
                    context.Graphics.FillRectangle(SystemBrushes.Control, rect);

                    // The Pen is created here and disposed by the using block. The brush it is
                    // built from comes from ThemeManager.GetResourceTracker() and is not disposed
                    // here.
                    using (var pen = new Pen(ThemeManager.GetResourceTracker().GetSolidBrush(Color.White)))
                    {
                        context.Graphics.DrawLine(pen, rect.X, rect.Y, rect.X, rect.Bottom - 2);
                        context.Graphics.DrawLine(pen, rect.X, rect.Y, rect.Right - 2, rect.Y);

                        // The same pen is recolored instead of creating new pens for the darker
                        // edges.
                        pen.Color = Color.FromKnownColor(KnownColor.ControlDarkDark);
                        context.Graphics.DrawLine(pen, rect.X, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
                        context.Graphics.DrawLine(pen, rect.Right - 1, rect.Y, rect.Right - 1, rect.Bottom - 1);

                        pen.Color = Color.FromKnownColor(KnownColor.ControlDark);
                        context.Graphics.DrawLine(pen, rect.X + 1, rect.Bottom - 2, rect.Right - 2, rect.Bottom - 2);
                        context.Graphics.DrawLine(pen, rect.Right - 2, rect.Y + 1, rect.Right - 2, rect.Bottom - 2);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Only non interactive elements can be drawed");
            }
        }

        /// <summary>
        /// When RecreateWhenSystemColorChanged is false this does nothing, so the palette keeps the
        /// system colors read during the last recreation; otherwise it calls the inherited
        /// RecreateResources.
        /// </summary>
        internal void RefreshOnColorChange()
        {
            if (this.RecreateWhenSystemColorChanged)
            {
                this.RecreateResources();
            }
        }
    }
}
