using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Column;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summary.Providers;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.Utils;

namespace QuataVik.FlexibleTreeView.Summary
{
	/// <summary> <p class=Description>Serves as a parent class for summary`s item.</p></summary>
	public abstract class SummaryItem : ICloneable, ITreeviewDependant, ISummaryItem
	{
		private FlexibleTreeView fTreeview;
		private eSummaryOperation fOperation = eSummaryOperation.Count;
		private bool fWrap;
		private bool fStretch;
		private bool fIncludeChildrenNodes = true;
		private BindableControl fNodeControl;
		private TreeColumn fColumn;
		private bool fVisible = true;
		private DisplayFormat fDisplayFormat;
		private int fWidth = 80;
		private eHorizontalSideAlignment fAlignment = eHorizontalSideAlignment.Right;
		private StringAlignment fTextAlignment = StringAlignment.Far;
		private Image fImage;
		private eImageAlign fImageAlign;
		private ISummaryDataProvider fDataProvider;
		private ColorGradient fColorGradient;
		private Color fColor = Color.Empty;

		#region Constructors

		/// <summary> <p class=Description>Initializes a new instance of the <strong>SummaryItem</strong> class.</p>
		/// </summary>
		protected SummaryItem()
		{
			BackgroundColor = new ColorGradient();
		}

		#endregion

		#region Other Properties

		/// <summary> <p class=Description>Gets the <a href="86c269b8-9192-4124-bd9c-3bd8575af55d">FlexibleTreeView</a> which contains
		/// the summary item.</p></summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FlexibleTreeView Treeview
		{
			get { return fTreeview; }
		}

		/// <summary> <p class=Description>Occurs when any summary item is changed.</p></summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event Action<SummaryItem> ItemChanged;

		#endregion

		internal void SetTreeview(FlexibleTreeView pTreeview)
		{
			if (!ReferenceEquals(fTreeview, pTreeview))
			{
				FlexibleTreeView oldValue = fTreeview;
				fTreeview = pTreeview;
				if (oldValue != null)
					oldValue.FullRepaint();
				OnItemChanged();
			}
		}

		#region Public Properties

		#region Appearance

		/// <summary> <p class=Description>Gets or sets the summary operation.</p></summary>
		[Description("Gets or sets the summary operation.")]
		[Category("Operation")]
		public eSummaryOperation Operation
		{
			get { return fOperation; }
			set
			{
				if (fOperation != value)
				{
					eSummaryOperation oldValue = fOperation;
					fOperation = value;
					if (DataProvider != null)
					{
						if (NodeControl != null && !DataProvider.IsNodeControlSupported(NodeControl))
						{
							if (EnvironmentHelper.IsInteractive())
								MessageBox.Show(
									"Can`t set the operation because the node control isn`t supported by the provider.");
							fOperation = oldValue;
							return;
						}
					}
					OnItemChanged();
				}
			}
		}

		/// <summary>For internal use.</summary>
		// ReSharper disable UnusedMember.Local
		private bool ShouldSerializeOperation()
		// ReSharper restore UnusedMember.Local
		{
			return Operation != eSummaryOperation.Count;
		}

		/// <summary>Gets or sets a value indicating whether to wrap the summary to the next level.</summary>
		[Category("Appearance")]
		[Description("Gets or sets a value indicating whether to wrap the summary to the next level.")]
		[DefaultValue(false)]
		public bool Wrap
		{
			get { return fWrap; }
			set
			{
				if (fWrap != value)
				{
					fWrap = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>Gets or sets a value indicating whether to stretch the summary area to all available space on the
		/// level.</summary>
		[Category("Appearance")]
		[Description(
			 "Gets or sets a value indicating whether to stretch the summary area to all available space on the level.")]
		[DefaultValue(false)]
		public bool Stretch
		{
			get { return fStretch; }
			set
			{
				if (fStretch != value)
				{
					fStretch = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>Gets or sets a value indicating whether to calculate the summary value only for the bound node`s
		/// children nodes or for the bound node`s all children nodes.</summary>
		[Description(
			 "Gets or sets a value indicating whether to calculate the summary value only for the bound node`s children nodes or for the bound node`s all children nodes.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool IncludeChildrenNodes
		{
			get { return fIncludeChildrenNodes; }
			set
			{
				if (fIncludeChildrenNodes != value)
				{
					fIncludeChildrenNodes = value;
					OnItemChanged();
				}
			}
		}

		#endregion

		#region Binding

		/// <summary>Gets or sets the node control from which to get data for the summary.</summary>
		[Description("Gets or sets the node control from which to get data for the summary.")]
		[Category("Binding")]
		[DefaultValue(null)]
		[Editor("QuataVik.FlexibleTreeView.Design.NodeControlEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		[TypeConverter("QuataVik.FlexibleTreeView.Design.TypeConverters.ToStringConverter, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811")]
		public BindableControl NodeControl
		{
			get { return fNodeControl; }
			set
			{
				if (!ReferenceEquals(fNodeControl, value))
				{
					if (value != null)
					{
						if (Treeview != null && !Treeview.NodeControls.Contains(value))
							return;
						if (DataProvider != null && !DataProvider.IsNodeControlSupported(value))
							return;
					}
					fNodeControl = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>Gets or sets the treeview column where to display the summary. In the treeview without columns all
		/// summaries will be displayed.</summary>
		[Description(
			 "Gets or sets the treeview column where to display the summary. In the treeview without columns all summaries will be displayed."
			)]
		[Category("Binding")]
		[Editor("QuataVik.FlexibleTreeView.Design.ColumnListEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		[DefaultValue(null)]
		public TreeColumn Column
		{
			get { return fColumn; }
			set
			{
				if (!ReferenceEquals(fColumn, value))
				{
					if (value != null && Treeview != null && !Treeview.Columns.Contains(value))
						return;
					fColumn = value;
					OnItemChanged();
				}
			}
		}

		#endregion

		#region Behavior

		/// <summary>Gets or sets a value indicating whether to show the summary.</summary>
		[Description("Gets or sets a value indicating whether to show the summary.")]
		[DefaultValue(true)]
		[Category("Appearance")]
		public bool Visible
		{
			get { return fVisible; }
			set
			{
				if (fVisible != value)
				{
					fVisible = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>Gets the summary value display format.</summary>
		[Category("Appearance")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DefaultValue(null)]
		[Description("Gets the summary value display format.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DisplayFormat DisplayFormat
		{
			get
			{
				if (fDisplayFormat == null)
					fDisplayFormat = new DisplayFormat(new TreeAction(OnItemChanged));
				return fDisplayFormat;
			}
		}

		/// <summary>For internal use.</summary>
		private bool ShouldSerializeDisplayFormat()
		{
			return fDisplayFormat != null && !fDisplayFormat.IsEmpty;
		}

		/// <summary>Gets or sets the summary width in pixels.</summary>
		[Category("Appearance")]
		[Description("Gets or sets the summary width in pixels.")]
		[DefaultValue(80)]
		public int Width
		{
			get { return fWidth; }
			set
			{
				if (fWidth != value)
				{
					if (value < 0)
						value = 0;
					fWidth = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>Gets or sets the summary alignment.</summary>
		[Description("Gets or sets the summary alignment.")]
		[Category("Appearance")]
		public eHorizontalSideAlignment Alignment
		{
			get { return fAlignment; }
			set
			{
				if (fAlignment != value)
				{
					fAlignment = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>For internal use.</summary>
		private bool ShouldSerializeAlignment()
		{
			return Alignment != eHorizontalSideAlignment.Right;
		}

		/// <summary>Gets or sets the summary text alignment.</summary>
		[Description("Gets or sets the summary text alignment.")]
		[Category("Appearance")]
		public StringAlignment TextAlignment
		{
			get { return fTextAlignment; }
			set
			{
				if (fTextAlignment != value)
				{
					fTextAlignment = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>For internal use.</summary>
		private bool ShouldSerializeTextAlignment()
		{
			return TextAlignment != StringAlignment.Far;
		}

		/// <summary>Gets or sets the image shown in the summary.</summary>
		[Description("Gets or sets the image shown in the summary.")]
		[DefaultValue(null)]
		[Category("Appearance")]
		public Image Image
		{
			get { return fImage; }
			set
			{
				if (!ReferenceEquals(fImage, value))
				{
					fImage = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>Gets or sets the summary image align.</summary>
		[Category("Appearance")]
		[Description("Gets or sets the summary image align.")]
		public eImageAlign ImageAlign
		{
			get { return fImageAlign; }
			set
			{
				if (fImageAlign != value)
				{
					fImageAlign = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>For internal use.</summary>
		// ReSharper disable UnusedMember.Local
		private bool ShouldSerializeImageAlign()
		// ReSharper restore UnusedMember.Local
		{
			return ImageAlign != eImageAlign.Left;
		}

		/// <summary>Gets or sets the data provider for calculation.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISummaryDataProvider DataProvider
		{
			get
			{
				if (fDataProvider != null)
					return fDataProvider;
				if (Treeview != null)
					return Treeview.Summaries.DataProviders[Operation];
				return null;
			}
			set { fDataProvider = value; }
		}

		/// <summary>Gets or sets the summary`s overridden border color.</summary>
		/// <value>The <see cref="Color"/> that represents the summary`s border color.</value>
		[Description("Gets or sets the summary`s overridden border color.")]
		[Category("Appearance")]
		[Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		public Color BorderColor
		{
			get { return fColor; }
			set
			{
				if (fColor != value)
				{
					fColor = value;
					OnItemChanged();
				}
			}
		}

		/// <summary>For internal use.</summary>
		// ReSharper disable UnusedMember.Local
		private bool ShouldSerializeBorderColor()
		// ReSharper restore UnusedMember.Local
		{
			return !BorderColor.IsEmpty;
		}

		/// <summary>Gets or sets the background color.</summary>
		[Description("Gets or sets the summary`s overridden background color.")]
		[Category("Appearance")]
		[DefaultValue(null)]
		[Editor("QuataVik.FlexibleTreeView.Design.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColorGradient BackgroundColor
		{
			get { return fColorGradient; }
			set
			{
				if (fColorGradient != value)
				{
					if (fColorGradient != null)
						fColorGradient.GradientChanged -= BackgroundColor_GradientChanged;
					fColorGradient = value;
					if (fColorGradient != null)
						fColorGradient.GradientChanged += BackgroundColor_GradientChanged;
					OnItemChanged();
				}
			}
		}

		/// <summary>For internal use.</summary>
		// ReSharper disable UnusedMember.Local
		private bool ShouldSerializeBackgroundColor()
		// ReSharper restore UnusedMember.Local
		{
			return !(BackgroundColor == null || BackgroundColor.IsEmpty);
		}

		#endregion

		#endregion

		#region Other Methods

		/// <summary>Called when the data in the item changes.</summary>
		protected void OnItemChanged()
		{
			if (Treeview != null)
				Treeview.FullRepaint();
			Action<SummaryItem> handler = ItemChanged;
			if (handler != null)
				handler(this);
		}

		private static void CheckContexts(Node pNode, DrawContext pContext)
		{
			if (pNode == null)
				throw new ArgumentNullException("pNode");
			if (pContext == null)
				throw new ArgumentNullException("pContext");
		}

		/// <summary>Draws the summary item within the given bounds using the given device context.</summary>
		/// <param name="pNode">An <see cref="Node"/> that represents the current node if any.</param>
		/// <param name="pContext">An <see cref="DrawContext"/> that contains the bounds within which to draw the
		/// summary item and device contexts to use to draw.</param>
		public void Draw(Node pNode, DrawContext pContext)
		{
			CheckContexts(pNode, pContext);
			pContext.SaveCurrentBounds();
			DrawBackground(pNode, pContext);
			if (Operation != eSummaryOperation.None)
				DrawValue(pNode, pContext);
			pContext.RestoreBounds();
		}

		/// <summary>Draws the summary item`s background within the given bounds using the given device context.</summary>
		/// <param name="pNode">An <see cref="Node"/> that represents the current node if any.</param>
		/// <param name="pContext">An <see cref="DrawContext"/> that contains the bounds within which to draw the
		/// summary item and device contexts to use to draw.</param>
		protected void DrawBackground(Node pNode, DrawContext pContext)
		{
			CheckContexts(pNode, pContext);
			if (Treeview != null)
				if (Treeview.OnDrawSummaryBackground(this, pNode, pContext))
					return;
			OnDrawBackground(pContext);
			pContext.Bounds.Inflate(-1, -1);
		}

		/// <summary>For internal use.</summary>
		protected virtual void OnDrawBackground(DrawContext pContext)
		{
			if (Treeview != null)
				DrawBackground(Treeview, pContext,
				               eColor.SummaryItemBorder,
				               BorderColor,
				               eColorGradient.SummaryItemBkgnd,
				               BackgroundColor,
				               (byte) (Operation != eSummaryOperation.None ? 100 : 40));
		}

		internal static void DrawBackground(FlexibleTreeView pSender, DrawContext pContext, eColor pBorder,
		                                    eColorGradient pBackground)
		{
			DrawBackground(pSender, pContext, pBorder, Color.Empty, pBackground, null, 100);
		}

		internal static void DrawBackground(FlexibleTreeView pSender, DrawContext pContext, eColor pBorder,
		                                    Color pBorderColor,
		                                    eColorGradient pBackground, ColorGradient pBackgroundGradient, byte pAlpha)
		{
			pContext.Bounds.Width -= 1;
			pContext.Bounds.Height -= 1;
			ColorGradient gradient = pBackgroundGradient == null || pBackgroundGradient.IsEmpty
			                         	? pContext.GetColorGradient(pBackground)
			                         	: pBackgroundGradient;
			Color topOrg, bottomOrg;
			if (pAlpha != 100)
			{
				topOrg = gradient.Top;
				gradient.Top = Color.FromArgb((int) ((topOrg.A*pAlpha)/100), topOrg);
				bottomOrg = gradient.Bottom;
				gradient.Bottom = Color.FromArgb((int) ((bottomOrg.A*pAlpha)/100), bottomOrg);
			}
			else
				topOrg = bottomOrg = Color.Empty;
			GraphicsHelper.DrawRectangleGradient(pContext, gradient);
			if (pAlpha != 100)
			{
				gradient.Top = topOrg;
				gradient.Bottom = bottomOrg;
			}
			Color border = pBorderColor.IsEmpty ? pContext.GetColor(pBorder) : pBorderColor;
			if (pAlpha != 100)
				border = Color.FromArgb((int) ((border.A*pAlpha)/100), border);
			Pen gridPen = new Pen(border);
			try
			{
				pContext.Graphics.DrawRectangle(gridPen, pContext.Bounds);
			}
			finally
			{
				gridPen.Dispose();
			}
			pContext.Bounds.Width += 1;
			pContext.Bounds.Height += 1;
		}

		/// <summary>Draws the summary items text within the given bounds using the given device context.</summary>
		/// <param name="pNode">An <see cref="Node"/> that represents the current node if any.</param>
		/// <param name="pContext">An <see cref="DrawContext"/> that contains the bounds within which to draw the
		/// summary item`s text and device contexts to use to draw.</param>
		protected void DrawValue(Node pNode, DrawContext pContext)
		{
			CheckContexts(pNode, pContext);
			if (Treeview != null)
				if (Treeview.OnDrawSummaryValue(this, pNode, pContext))
					return;
			OnDrawValue(pNode, pContext);
		}

		/// <summary>For internal use.</summary>
		protected virtual void OnDrawValue(Node pNode, DrawContext pContext)
		{
			CheckContexts(pNode, pContext);
			if (Treeview == null)
				return;
			pContext.Bounds.Inflate(-2, 0);
			if (pContext.Bounds.Width <= 0 || pContext.Bounds.Height <= 0)
				return;
			pContext.AddClip(ref pContext.Bounds, false);
			if (Image != null)
				DrawImage(pContext);
			if (DataProvider != null)
			{
				object value = GetValue(pNode);
				string operation = Treeview.GetLocalizedResource(eLocalizableResource.SummaryOperationShortName,
				                                                 DataProvider.OperationShortName);
				string delimiter = DataProvider.OperationNameDelimiter;
				string format = DisplayFormat.Enabled
				                	? DisplayFormat.FormatText
				                	: (DataProvider.DisplayFormat.Enabled
				                	   	? DataProvider.DisplayFormat.FormatText
				                	   	: "{0}{1}{2}");
				string displayValue;
				Treeview.BeginSummaryTextDrawingHandlers(this, pNode, ref format, ref operation, ref delimiter, value,
				                                         out displayValue);
				if (!String.IsNullOrEmpty(format))
				{
					CultureInfo cultureInfo = CultureInfo.CurrentUICulture;
					string s = string.Format(cultureInfo, format, operation, delimiter, displayValue ?? value);
					StringFormat strFormat = new StringFormat();
					try
					{
						strFormat.Alignment = TextAlignment;
						strFormat.LineAlignment = StringAlignment.Center;
						Color c = pContext.GetColor(eColor.TextEnabled);
						TextLayoutHelper.DrawText(s, pContext, pContext.DefaultFont, c, strFormat, eTextOptions.SupportHtml);
					} finally
					{
						strFormat.Dispose();
					}
				}
			}
		}

		/// <summary>Extracts the summary value based on the given node and returns it.</summary>
		/// <param name="pNode">An <see cref="Node"/> defines the node whose content is extracted.</param>
		/// <returns>An <see cref="Object"/> that represents the value.</returns>
		protected internal virtual object GetValue(Node pNode)
		{
			if (pNode == null)
				throw new ArgumentNullException("pNode");
			return DataProvider.GetSummaryValue(pNode, this);
		}

		private void DrawImage(DrawContext pContext)
		{
			int left;
			if (ImageAlign == eImageAlign.Left)
				left = pContext.Bounds.X;
			else
				left = pContext.Bounds.Right - Image.Width;
			int top = pContext.Bounds.Y + (pContext.Bounds.Height - Image.Height)/2;
			if (top < pContext.Bounds.Y)
				top = pContext.Bounds.Y;
			GraphicsHelper.DrawImage(pContext, Image, left, top, Image.Width, Image.Height);
			switch (ImageAlign)
			{
				case eImageAlign.Left:
					pContext.Bounds.X += Image.Width + 1;
					pContext.Bounds.Width -= Image.Width + 1;
					break;
				case eImageAlign.Right:
					pContext.Bounds.Width -= Image.Width + 1;
					break;
			}
		}

		/// <summary>Makes full copy of this object.</summary>
		/// <returns>A copy of this object.</returns>
		public virtual object Clone()
		{
			SummaryItem result = (SummaryItem)Activator.CreateInstance(GetType());
			result.Alignment = Alignment;
			result.BackgroundColor = BackgroundColor != null ? BackgroundColor.Clone() : null;
			result.BorderColor = BorderColor;
			result.Column = Column;
			result.fDisplayFormat = DisplayFormat.Clone();
			result.Image = Image;
			result.ImageAlign = ImageAlign;
			result.IncludeChildrenNodes = IncludeChildrenNodes;
			result.NodeControl = NodeControl;
			result.Operation = Operation;
			result.TextAlignment = TextAlignment;
			result.Visible = Visible;
			result.Width = Width;
			result.Wrap = Wrap;
			result.SetTreeview(Treeview);
			result.ItemChanged = ItemChanged;
			result.Stretch = Stretch;
			return result;
		}

		/// <summary>Returns the operation name if it is defined; otherwise the type name.</summary>
		public override string ToString()
		{
			if (Enum.IsDefined(typeof(eSummaryOperation), Operation))
				return Operation.ToString();
			return base.ToString();
		}

		private void BackgroundColor_GradientChanged(ColorGradient pSender)
		{
			if (Treeview != null)
				Treeview.RefreshSummaries();
		}

		#endregion
	}
}
