/*
 * Supplies a treeview theme with an Office 2007 blue look: named colors, gradients and images,
 * plus drawing for interactive elements and column header backgrounds. The constructor registers
 * the button and progress-bar renderers. OnRecreateResources fills the Colors and Images tables,
 * and many entries copy or derive from entries set earlier in the same method, so the order of its
 * steps matters. Drawing starts at DrawVisualElement, which sends button states to the registered
 * button renderer, other interactive elements to a bitmap taken from the treeview, and everything
 * else to DrawColumnBackground. Colors used while drawing are looked up through the DrawContext by
 * the same keys that OnRecreateResources sets.
 */
namespace QuataVik.FlexibleTreeView.Themes.CustomThemes.Office2007
{
	#region Using directives
    
    using global::System;
    using global::System.Drawing;
    using QuataVik.FlexibleTreeView.Drawing;
    using QuataVik.FlexibleTreeView.Exceptions;
    using QuataVik.FlexibleTreeView.Helpers;
    using QuataVik.FlexibleTreeView.Nodes;
    using QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base;
    #endregion
    
    
	/// <summary>
	/// Theme manager for the Office2007Blue visual theme; every resource it sets up is built in
	/// code rather than read from settings.
	/// </summary>
	public class ThemeManagerOffice2007Blue: ThemeManager 
	{
		public ThemeManagerOffice2007Blue()
		{
			// DrawButton fetches its renderer from ControlRenderers by this Button key, so button
			// drawing depends on this registration.
			this.ControlRenderers.Add(eControlRender.Button, new NodeThemeRenderer());
			// Registered under the ProgressBar key; the ProgressBarBarStart and ProgressBarBarEnd
			// colors set in OnRecreateResources belong to this element.
			this.ControlRenderers.Add(eControlRender.ProgressBar, new ProgressBarRenderer3());
		}
	
		#region Properties
		/// <summary>
		/// Reports the single theme value this manager provides.
		/// </summary>
		public override eVisualTheme SupportedTheme
        {
			get { return eVisualTheme.Office2007Blue; }
		}
		#endregion
		
		
		#region Methods
		
		/// <summary>
		/// Later lines read entries written earlier, so keep the order when moving lines. For
		/// example, FocusedNodeBkgnd is a clone of SelectedNodeBkgnd, and FocusedDisabledNodeBkgnd
		/// is then cloned from FocusedNodeBkgnd. Each derived entry takes its source's value at the
		/// moment its line runs.
		/// </summary>
		protected override void OnRecreateResources()
		{
			this.Colors[eColor.TextEnabled] = Color.Black;
			// Color is a value type, so each state receives its own copy of black. Changing
			// TextEnabled after these lines does not change the entries derived from it.
			this.Colors[eColor.TextEnabledInactive] = this.Colors[eColor.TextEnabled];
			this.Colors[eColor.TextEnabledSelected] = this.Colors[eColor.TextEnabled];
			this.Colors[eColor.TextEnabledSelectedInactive] = this.Colors[eColor.TextEnabled];
			this.Colors[eColor.TextEnabledFocused] = this.Colors[eColor.TextEnabledSelected];
			this.Colors[eColor.TextEnabledFocusedInactive] = this.Colors[eColor.TextEnabledSelectedInactive];
			this.Colors[eColor.TextEnabledHot] = this.Colors[eColor.TextEnabled];
			this.Colors[eColor.TextEnabledHotInactive] = this.Colors[eColor.TextEnabledSelectedInactive];
			this.Colors[eColor.TextDisabled] = Color.FromArgb(141, 141, 141);
			this.Colors[eColor.TextDisabledSelected] = this.Colors[eColor.TextDisabled];
			this.Colors[eColor.TextDisabledFocused] = this.Colors[eColor.TextDisabledSelected];
			this.Colors[eColor.TextDisabledHot] = this.Colors[eColor.TextDisabled];
			this.Colors[eColor.LinkForeColor] = Color.Blue;
			this.Colors[eColor.LinkForeColorHot] = Color.RoyalBlue;
			this.Colors[eColor.HotNodeBorder] = Color.FromArgb(156, 222, 255);
			this.Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgnd, Color.FromArgb(239, 255, 255), Color.FromArgb(214, 239, 255), eGradientAngle.TopToBottom);
			// FromArgb(150, color) replaces the alpha channel and keeps the RGB values, so the
			// inactive border is the hot border at 150 of 255 opacity.
			this.Colors[eColor.HotNodeBorderInactive] = Color.FromArgb(150, this.Colors[eColor.HotNodeBorder]);
			// The hot gradient's top and bottom colors are read back here so the inactive gradient
			// can reuse the same colors with alpha 150.
			ColorGradient g = this.Colors.Gradients.Lookup(eColorGradient.HotNodeBkgnd, false, false);
			this.Colors.Gradients.CreateAndSet(eColorGradient.HotNodeBkgndInactive, Color.FromArgb(150, g.Top), Color.FromArgb(150, g.Bottom), eGradientAngle.TopToBottom);
			this.Colors[eColor.HotDisabledNodeBorder] = this.Colors[eColor.HotNodeBorder];
			// The disabled hot background is assigned a SoftClone of the hot gradient rather than
			// the looked-up gradient instance itself.
			g = this.Colors.Gradients.Lookup(eColorGradient.HotNodeBkgnd, false, false).SoftClone();
			this.Colors.Gradients.AssignGradient(eColorGradient.HotDisabledNodeBkgnd, g, false);
			this.Colors[eColor.NodeSelectionRectBorder] = Color.FromArgb(147, 145, 176);
			// Alpha 50 keeps the selection rectangle's gray fill mostly transparent over the nodes
			// it covers.
			this.Colors[eColor.NodeSelectionRectBkgnd] = Color.FromArgb(50, Color.Gray);
			this.Colors[eColor.SelectedNodeBorder] = Color.FromArgb(135, 159, 183);
			this.Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgnd, Color.FromArgb(248, 251, 255), Color.FromArgb(200, 223, 255), eGradientAngle.TopToBottom);
			this.Colors[eColor.SelectedNodeBorderInactive] = Color.FromArgb(182, 225, 252);
			this.Colors.Gradients.CreateAndSet(eColorGradient.SelectedNodeBkgndInactive, Color.FromArgb(235, 249, 253), Color.FromArgb(211, 240, 246), eGradientAngle.TopToBottom);
			this.Colors[eColor.SelectedDisabledNodeBorder] = this.Colors[eColor.SelectedNodeBorder];
			g = this.Colors.Gradients.Lookup(eColorGradient.SelectedNodeBkgnd, false, false).SoftClone();
			this.Colors.Gradients.AssignGradient(eColorGradient.SelectedDisabledNodeBkgnd, g, false);
			this.Colors[eColor.FocusRectForeground] = Color.Black;
			// Mixed from white and the focus foreground set on the line above, so changing
			// FocusRectForeground also changes this background.
			this.Colors[eColor.FocusRectBkgnd] = GraphicsHelper.GetMixedColor(Color.White, this.Colors[eColor.FocusRectForeground], 50);
			this.Colors[eColor.FocusedNodeBorder] = this.Colors[eColor.SelectedNodeBorder];
			g = this.Colors.Gradients.Lookup(eColorGradient.SelectedNodeBkgnd, false, false).SoftClone();
			this.Colors.Gradients.AssignGradient(eColorGradient.FocusedNodeBkgnd, g, false);
			this.Colors[eColor.FocusedNodeBorderInactive] = this.Colors[eColor.SelectedNodeBorderInactive];
			g = this.Colors.Gradients.Lookup(eColorGradient.SelectedNodeBkgndInactive, false, false).SoftClone();
			this.Colors.Gradients.AssignGradient(eColorGradient.FocusedNodeBkgndInactive, g, false);
			this.Colors[eColor.FocusedDisabledNodeBorder] = this.Colors[eColor.FocusedNodeBorder];
			g = this.Colors.Gradients.Lookup(eColorGradient.FocusedNodeBkgnd, false, false).SoftClone();
			this.Colors.Gradients.AssignGradient(eColorGradient.FocusedDisabledNodeBkgnd, g, false);
			this.Colors[eColor.SoftSelectedNodeBorder] = this.Colors[eColor.HotNodeBorder];
			g = this.Colors.Gradients.Lookup(eColorGradient.HotNodeBkgnd, false, false).SoftClone();
			this.Colors.Gradients.AssignGradient(eColorGradient.SoftSelectedNodeBkgnd, g, false);
			this.Colors[eColor.SoftSelectedNodeBorderInactive] = Color.FromArgb(150, this.Colors[eColor.SoftSelectedNodeBorder]);
			g = this.Colors.Gradients.Lookup(eColorGradient.SoftSelectedNodeBkgnd, false, false);
			this.Colors.Gradients.CreateAndSet(eColorGradient.SoftSelectedNodeBkgndInactive, Color.FromArgb(150, g.Top), Color.FromArgb(150, g.Bottom), eGradientAngle.TopToBottom);
			this.Colors[eColor.SoftSelectedDisabledNodeBorder] = this.Colors[eColor.SoftSelectedNodeBorder];
			g = this.Colors.Gradients.Lookup(eColorGradient.SoftSelectedNodeBkgnd, false, false).SoftClone();
			this.Colors.Gradients.AssignGradient(eColorGradient.SoftSelectedDisabledNodeBkgnd, g, false);
			// The one-color overload gives the even-row gradient the same light blue from top to
			// bottom.
			this.Colors.Gradients.CreateAndSet(eColorGradient.EvenRowBkgnd, Color.FromArgb(237, 246, 255));
			// Odd rows get Color.Empty through the same one-color overload.
			this.Colors.Gradients.CreateAndSet(eColorGradient.OddRowBkgnd, Color.Empty);
			this.Colors.Gradients.CreateAndSet(eColorGradient.TreeviewBackground, Color.White, Color.White, eGradientAngle.TopToBottom);
			this.Colors[eColor.ColumnHeaderBorderEnabled] = Color.FromArgb(158, 182, 206);
			this.Colors.Gradients.CreateAndSet(eColorGradient.ColumnHeaderBkgndEnabled, Color.FromArgb(249, 252, 253), Color.FromArgb(211, 219, 233), eGradientAngle.TopToBottom);
			this.Colors[eColor.ColumnHeaderBorderEnabledHot] = Color.FromArgb(135, 159, 183);
			this.Colors.Gradients.CreateAndSet(eColorGradient.ColumnHeaderBkgndEnabledHot, Color.FromArgb(225, 244, 255), Color.FromArgb(153, 187, 241), eGradientAngle.TopToBottom);
			this.Colors[eColor.ColumnHeaderBorderEnabledPressed] = Color.FromArgb(243, 199, 110);
			this.Colors.Gradients.CreateAndSet(eColorGradient.ColumnHeaderBkgndEnabledPressed, Color.FromArgb(189, 198, 211), Color.FromArgb(220, 223, 227), eGradientAngle.TopToBottom);
			// Header text colors reuse the general text colors; pressed text takes the hot text
			// color rather than having its own entry.
			this.Colors[eColor.ColumnHeaderTextEnabled] = this.Colors[eColor.TextEnabled];
			this.Colors[eColor.ColumnHeaderTextDisabled] = this.Colors[eColor.TextDisabled];
			this.Colors[eColor.ColumnHeaderTextEnabledHot] = this.Colors[eColor.TextEnabledHot];
			this.Colors[eColor.ColumnHeaderTextEnabledPressed] = this.Colors[eColor.TextEnabledHot];
			this.Colors[eColor.ColumnNodeSeparatorLine] = Color.FromArgb(158, 182, 206);
			this.Colors.Gradients.CreateAndSet(eColorGradient.ColumnRowsBkgnd, Color.White, Color.White, eGradientAngle.TopToBottom);
			this.Colors[eColor.RowHorzSeparator] = this.Colors[eColor.ColumnNodeSeparatorLine];
			// Expandable description colors copy the matching text states. The disabled entry
			// copies TextDisabledSelected, which by the earlier lines equals TextDisabled (141,
			// 141, 141).
			this.Colors[eColor.NCExpandableDescrEnabled] = this.Colors[eColor.TextEnabled];
			this.Colors[eColor.NCExpandableDescrEnabledInactive] = this.Colors[eColor.TextEnabledInactive];
			this.Colors[eColor.NCExpandableDescrEnabledFocused] = this.Colors[eColor.TextEnabledFocused];
			this.Colors[eColor.NCExpandableDescrEnabledFocusedInactive] = this.Colors[eColor.TextEnabledFocusedInactive];
			this.Colors[eColor.NCExpandableDescrEnabledSelected] = this.Colors[eColor.TextEnabledSelected];
			this.Colors[eColor.NCExpandableDescrEnabledSelectedInactive] = this.Colors[eColor.TextEnabledSelectedInactive];
			this.Colors[eColor.NCExpandableDescrEnabledHot] = this.Colors[eColor.TextEnabledHot];
			this.Colors[eColor.NCExpandableDescrEnabledHotInactive] = this.Colors[eColor.TextEnabledHotInactive];
			this.Colors[eColor.NCExpandableDescrDisabled] = this.Colors[eColor.TextDisabledSelected];
			this.Colors[eColor.NCExpandableDescrDisabledFocused] = this.Colors[eColor.TextDisabledFocused];
			this.Colors[eColor.NCExpandableDescrDisabledSelected] = this.Colors[eColor.TextDisabledSelected];
			this.Colors[eColor.NCExpandableDescrDisabledHot] = this.Colors[eColor.TextDisabledHot];
			this.Colors[eColor.NCPopupBorder] = Color.FromArgb(74, 107, 150);
			this.Colors[eColor.NCColorPickerBorder] = Color.FromArgb(74, 107, 150);
			this.Colors[eColor.NCSeparatorControlLine] = Color.FromArgb(206, 206, 206);
			// Start and end share one color, so the progress bar fill is a single solid green.
			this.Colors[eColor.ProgressBarBarStart] = Color.FromArgb(0, 211, 40);
			this.Colors[eColor.ProgressBarBarEnd] = Color.FromArgb(0, 211, 40);
			// Button text colors mirror the text states one for one, the same as the expandable
			// description entries above.
			this.Colors[eColor.NCButtonTextEnabled] = this.Colors[eColor.TextEnabled];
			this.Colors[eColor.NCButtonTextEnabledInactive] = this.Colors[eColor.TextEnabledInactive];
			this.Colors[eColor.NCButtonTextEnabledFocused] = this.Colors[eColor.TextEnabledFocused];
			this.Colors[eColor.NCButtonTextEnabledFocusedInactive] = this.Colors[eColor.TextEnabledFocusedInactive];
			this.Colors[eColor.NCButtonTextEnabledSelected] = this.Colors[eColor.TextEnabledSelected];
			this.Colors[eColor.NCButtonTextEnabledSelectedInactive] = this.Colors[eColor.TextEnabledSelectedInactive];
			this.Colors[eColor.NCButtonTextEnabledHot] = this.Colors[eColor.TextEnabledHot];
			this.Colors[eColor.NCButtonTextEnabledHotInactive] = this.Colors[eColor.TextEnabledHotInactive];
			this.Colors[eColor.NCButtonTextDisabled] = this.Colors[eColor.TextDisabled];
			this.Colors[eColor.NCButtonTextDisabledFocused] = this.Colors[eColor.TextDisabledFocused];
			this.Colors[eColor.NCButtonTextDisabledSelected] = this.Colors[eColor.TextDisabledSelected];
			this.Colors[eColor.NCButtonTextDisabledHot] = this.Colors[eColor.TextDisabledHot];
			this.Colors[eColor.DragContentBkgnd] = Color.FromArgb(235, 249, 253);
			this.Colors[eColor.DragContentBorder] = Color.FromArgb(182, 225, 252);
			this.Colors[eColor.DropMark] = Color.Black;
			this.Colors[eColor.TreeBorder] = Color.FromArgb(147, 145, 176);
			this.Colors[eColor.NodeLine] = Color.Gray;
			this.Colors[eColor.SummariesBorder] = Color.FromArgb(102, 147, 207);
			this.Colors.Gradients.CreateAndSet(eColorGradient.SummariesBkgnd, Color.FromArgb(236, 245, 255), Color.FromArgb(208, 229, 255), eGradientAngle.TopToBottom);
			this.Colors[eColor.SummaryItemBorder] = Color.FromArgb(175, 199, 231);
			this.Colors.Gradients.CreateAndSet(eColorGradient.SummaryItemBkgnd, Color.FromArgb(253, 254, 255), Color.FromArgb(246, 251, 255), eGradientAngle.TopToBottom);
			// Each visual element gets a bitmap from a Resources2 method. MeasureVisualElement and
			// DrawVisualElement request images by the same eVisualElement keys through the
			// treeview.
			this.Images[eVisualElement.PlusMinusExpanded] = Resources2.bzw();
			this.Images[eVisualElement.PlusMinusCollapsed] = Resources2.bzx();
			this.Images[eVisualElement.ColumnSortDown] = Resources2.cac();
			this.Images[eVisualElement.ColumnSortUp] = Resources2.cad();
			this.Images[eVisualElement.ColumnDragPositionMark] = Resources2.bzb();
			this.Images[eVisualElement.ColumnDragPositionMarkDenied] = Resources2.bzc();
			this.Images[eVisualElement.ColumnControlDropDownArrow] = Resources2.cae();
			this.Images[eVisualElement.CheckboxChecked] = Resources2.bzq();
			this.Images[eVisualElement.CheckboxCheckedHot] = Resources2.bzr();
			this.Images[eVisualElement.CheckboxUnchecked] = Resources2.bzs();
			this.Images[eVisualElement.CheckboxUncheckedHot] = Resources2.bzt();
			this.Images[eVisualElement.CheckboxUnknown] = Resources2.bzu();
			this.Images[eVisualElement.CheckboxUnknownHot] = Resources2.bzv();
			this.Images[eVisualElement.RadioButtonChecked] = Resources2.bzy();
			this.Images[eVisualElement.RadioButtonCheckedHot] = Resources2.bzz();
			this.Images[eVisualElement.RadioButtonUnchecked] = Resources2.caa();
			this.Images[eVisualElement.RadioButtonUncheckedHot] = Resources2.cab();
		}
		
		
		/// <summary>
		/// These four states are the only elements that DrawVisualElement hands to the button
		/// renderer instead of drawing a bitmap.
		/// </summary>
		private static bool IsButtonElement(eVisualElement element)
		{
			return element == eVisualElement.ButtonDisabled || element == eVisualElement.ButtonHot || element == eVisualElement.ButtonNormal || element == eVisualElement.ButtonPressed;
		}
		
		
		/// <summary>
		/// Only interactive elements can be measured; any other element throws ArgumentException.
		/// The size is the size of the treeview's bitmap for the element, and a missing bitmap
		/// throws ImageNotDefinedException. Button states are also measured by their bitmap, even
		/// though DrawVisualElement draws them with the button renderer.
		/// </summary>
		protected internal override Size MeasureVisualElement(eVisualElement element, DrawContext context)
        {
			if (!this.IsInteractiveElement(element))
            {
				throw new ArgumentException(@"This method accepts only interactive elements");
			}
			Bitmap b = context.Treeview.GetImage(element);
			if (b == null)
            {
				throw new ImageNotDefinedException(element);
			}
			return b.Size;
		}
		
		/// <summary>
		/// Interactive elements are drawn either by the button renderer or as a bitmap placed
		/// through elementBounds. Every other element is treated as a column header background,
		/// which throws ArgumentOutOfRangeException unless it is one of the three column background
		/// states.
		/// </summary>
		protected internal override void DrawVisualElement(Node node, eVisualElement element, DrawContext context, ref Rectangle elementBounds)
        {
			if (this.IsInteractiveElement(element))
            {
				if (IsButtonElement(element))
                {
                    // The button path does not pass elementBounds, so the renderer works only from
                    // the context.
                    this.DrawButton(element, context);
                }
				else
                {
					Bitmap bitmap = context.Treeview.GetImage(element);
					if (bitmap == null)
                    {
						throw new ImageNotDefinedException(element);
					}
					// The bounds go in by reference, so the helper receives the caller's rectangle
					// itself rather than a copy.
					GraphicsHelper.DrawImage(bitmap, context, ref elementBounds);
				}
			}
			else
            {
                this.DrawColumnBackground(element, context, ref elementBounds);
			}
		}
		
		/// <summary>
		/// Maps the hot, normal and pressed header states to their border color and gradient, fills
		/// the gradient, then draws a faded bottom edge and a right-side separator. The bounds are
		/// used only for placing the lines.
		/// </summary>
		private void DrawColumnBackground(eVisualElement element, DrawContext context, ref Rectangle bounds)
        {
			Color borderColor;
            int right;
            int bottom;
			ColorGradient gradient;
			eColorGradient gradientId;
			eColor borderId;
			// Every accepted case sets this to true, so the border is drawn for each element that
			// reaches the drawing code.
			bool drawBorder;
			switch (element)
            {
				case eVisualElement.ColumnBackgroundHot:
					borderId = eColor.ColumnHeaderBorderEnabledHot;
					gradientId = eColorGradient.ColumnHeaderBkgndEnabledHot;
					drawBorder = true;
					break;
				case eVisualElement.ColumnBackgroundNormal:
					borderId = eColor.ColumnHeaderBorderEnabled;
					gradientId = eColorGradient.ColumnHeaderBkgndEnabled;
					drawBorder = true;
					break;
				case eVisualElement.ColumnBackgroundPressed:
					borderId = eColor.ColumnHeaderBorderEnabledPressed;
					gradientId = eColorGradient.ColumnHeaderBkgndEnabledPressed;
					drawBorder = true;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			borderColor = context.GetColor(borderId);
			gradient = context.GetColorGradient(gradientId);
			// The fill call receives only the context and the gradient, so the filled area comes
			// from the context rather than from bounds.
			GraphicsHelper.DrawRectangleGradient(context, gradient);
			if (drawBorder)
            {
				using (Pen p = new Pen(borderColor))
                {
					right = (bounds.Right - 1);     // X Coordinate for right lines and dot mark
					bottom = (bounds.Bottom - 1);    // Line for bottom lines
                    // Four bottom rows fade upward. FromArgb replaces alpha rather than
                    // multiplying it, so the rows at bottom, bottom-1, bottom-2 and bottom-3 get
                    // the border color's own alpha, then 100, 50 and 20.
                    context.Graphics.DrawLine(p, bounds.X, bottom, right, bottom);
					p.Color = Color.FromArgb(100, p.Color);
					context.Graphics.DrawLine(p, bounds.X, bottom - 1, right, bottom - 1);
					p.Color = Color.FromArgb(50, p.Color);
					context.Graphics.DrawLine(p, bounds.X, bottom - 2, right, bottom - 2);
					p.Color = Color.FromArgb(20, p.Color);
					context.Graphics.DrawLine(p, bounds.X, bottom - 3, right, bottom - 3);
					// For the hot and pressed states, the last bottom pixel is redrawn in the
					// normal border color out to right + 1, which is bounds.Right, so the corner
					// matches neighboring normal headers.
					if (element != eVisualElement.ColumnBackgroundNormal)
                    {
						p.Color = context.GetColor(eColor.ColumnHeaderBorderEnabled);
                        context.Graphics.DrawLine(p, right, bottom, right + 1, bottom);
					}
					p.Color = context.GetColor(eColor.ColumnHeaderBorderEnabled);
					// The separator stops two pixels short of the top and of the bottom line. For
					// bounds Y=0 and Bottom=20, bottom is 19 and the line runs from y 2 to y 17.
					context.Graphics.DrawLine(p, right, bounds.Y + 2, right, bottom - 2);
					// The separator's end pixels are painted white first, and the lines below then
					// overlay them with 40-alpha tints of the gradient's top and bottom colors.
					// Reversing the order would leave plain white ends.
					p.Color = Color.White;
					context.Graphics.DrawLine(p, right, bounds.Y, right, bounds.Y + 1);
					context.Graphics.DrawLine(p, right, bounds.Bottom - 3, right, bounds.Bottom - 3);
					p.Color = Color.FromArgb(40, gradient.Top);
					context.Graphics.DrawLine(p, right, bounds.Y, right, bounds.Y + 1);
					p.Color = Color.FromArgb(40, gradient.Bottom);
					context.Graphics.DrawLine(p, right, bounds.Bottom - 3, right, bounds.Bottom - 3);
					// Translucent white highlights the left edge and the column just inside the
					// right separator, down to one pixel above the bottom line.
					p.Color = Color.FromArgb(100, Color.White);
					context.Graphics.DrawLine(p, bounds.X, bounds.Y, bounds.X, bottom - 1);
                    context.Graphics.DrawLine(p, right - 1, bounds.Y, right - 1, bottom - 1);
				}
			}
		}
		
		/// <summary>
		/// Wraps the context in OwnerRendererArgs, sets the button state as its owner, and passes
		/// it to the renderer registered under the Button key in the constructor.
		/// </summary>
		private void DrawButton(eVisualElement element, DrawContext context)
        {
			OwnerRendererArgs par = new OwnerRendererArgs() { Context = context };
			par.SetOwner(GetButtonState(element));
			this.ControlRenderers[eControlRender.Button].Render(par);
		}
		
		/// <summary>
		/// The disabled state maps to Normal, the same as the normal state. Any element other than
		/// the four button states throws ArgumentOutOfRangeException, although DrawVisualElement
		/// only calls this after IsButtonElement has confirmed a button state.
		/// </summary>
		private static ButtonState GetButtonState(eVisualElement element)
        {
			switch (element)
            {
				case eVisualElement.ButtonDisabled:
				case eVisualElement.ButtonNormal:
					return ButtonState.Normal;
				case eVisualElement.ButtonHot:
					return ButtonState.Hot;
				case eVisualElement.ButtonPressed:
					return ButtonState.Pressed;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		#endregion

	}
}
