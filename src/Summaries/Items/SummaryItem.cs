/*
 * Defines the base class for a summary shown per node in the tree view: it keeps the binding and
 * appearance settings for one summary, computes its value through a data provider and paints it.
 * Most setters store a new value only when it differs and then call OnItemChanged, which raises
 * ItemChanged and repaints the owning tree view. The data provider is either one set on the
 * instance or, failing that, the tree view's global provider for the current Operation.
 * NodeControl, Column and Operation changes are checked against the attached tree view and
 * provider and are silently dropped when they fail. Drawing saves the bounds, paints the
 * background through a custom handler or the bordered gradient, then the image and formatted value
 * text, and finally restores the bounds.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Summaries.DataProviders;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Themes;
#region QuataVik.FlexibleTreeView.Summaries

namespace QuataVik.FlexibleTreeView.Summaries.Items
{
    /// <summary>
    /// Clone creates copies with Activator.CreateInstance(GetType()), so every concrete subclass
    /// needs a public parameterless constructor or cloning throws.
    /// </summary>
    public abstract class SummaryItem : ISummaryItem, ICloneable, ITreeviewReference
    {
        #region Fields
        #region Private

        /// <summary>
        /// Backing delegate of ItemChanged; the event accessors swap it lock-free and Clone copies
        /// it, so a clone notifies the same subscribers.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Action<SummaryItem> _ItemChanged;
        /// <summary>
        /// Null while the item is detached; the membership checks in NodeControl and Column and the
        /// global DataProvider lookup all depend on it being set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private FlexibleTreeView _Treeview;

        /// <summary>
        /// Count is the default that ShouldSerializeOperation compares against.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private eSummaryOperation _Operation = eSummaryOperation.Count;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _Wrap;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _Stretch;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _IncludeChildrenNodes = true;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private BindableControl _NodeControl;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private TreeColumn _Column;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _Visible = true;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DisplayFormat _DisplayFormat;
        /// <summary>
        /// Starts at 80 to match DefaultValue(80); the setter clamps negative values to 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private int _Width = 80;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private eHorizontalAlignment _Alignment = eHorizontalAlignment.Right;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private StringAlignment _TextAlignment = StringAlignment.Far;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Image _Image;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private eImageAlign _ImageAlign;
        /// <summary>
        /// Per-instance override; when null the DataProvider getter falls back to the tree view's
        /// provider for Operation.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ISummaryDataProvider _DataProvider;
        /// <summary>
        /// Color.Empty means the theme color eColor.SummaryItemBorder is used when drawing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Color _BorderColor = Color.Empty;
        /// <summary>
        /// A null or empty gradient makes drawing fall back to the theme gradient
        /// eColorGradient.SummaryItemBkgnd.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ColorGradient _BackgroundColor;

        #endregion
        #endregion

        #region Ctors
        #region Protected

        // 1. EMPTY   
        protected SummaryItem()
        {
            // Assigned through the property, not the field, so the gradient's GradientChanged
            // handler gets subscribed; Treeview is still null here, so no repaint happens.
            this.BackgroundColor = new ColorGradient();
        }

        #endregion
        #endregion

        #region Properties
        #region Public

        #region Threading

        /// <summary>
        /// Custom accessors let subscribers be added or removed from several threads without a
        /// lock.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event Action<SummaryItem> ItemChanged
        {
            add
            {
                // Compare-exchange loop: combine with the current delegate and publish only if the
                // field still holds that same delegate; if another thread changed it meanwhile,
                // CompareExchange returns the newer value and the combine is retried on it.
                Action<SummaryItem> oldValue;
                Action<SummaryItem> currentValue = this._ItemChanged;
                do
                {
                    oldValue = currentValue;
                    Action<SummaryItem> newValue = (Action<SummaryItem>)Delegate.Combine(oldValue, value);
                    currentValue = System.Threading.Interlocked.CompareExchange(ref this._ItemChanged, newValue, oldValue);
                } while (currentValue != oldValue);
            }
            remove
            {
                Action<SummaryItem> oldValue;
                Action<SummaryItem> currentValue = this._ItemChanged;
                do
                {
                    oldValue = currentValue;
                    // Delegate.Remove leaves the list unchanged when the handler was not
                    // subscribed, so that case ends after one successful swap.
                    Action<SummaryItem> newValue = (Action<SummaryItem>)Delegate.Remove(oldValue, value);
                    currentValue = System.Threading.Interlocked.CompareExchange(ref this._ItemChanged, newValue, oldValue);
                } while (currentValue != oldValue);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FlexibleTreeView Treeview
        {
            get { return this._Treeview; }
            // The old tree view is repainted so the summary disappears from it; OnItemChanged then
            // repaints the new one, if any.
            internal set
            {
                if (this._Treeview != value)
                {
                    FlexibleTreeView oldValue = this._Treeview;
                    this._Treeview = value;

                    if (oldValue != null)
                        oldValue.FullRepaint();

                    this.OnItemChanged();
                }
            }
        }

        #endregion
        #region Data binding

        /// <summary>
        /// Gets or sets the summary operation applied to the aggregated data.
        /// </summary>
        [Description("Gets or sets the summary operation applied to the aggregated data.")]
        [Category("Operation")]
        public eSummaryOperation Operation
        {
            get { return this._Operation; }
            set
            {
                // The new operation is stored before validation because the DataProvider getter
                // reads Operation to pick the global provider for it.
                if (this._Operation != value)
                {
                    eSummaryOperation oldValue = this._Operation;
                    this._Operation = value;

                    // If the provider for the new operation rejects the bound NodeControl, the old
                    // operation is restored and no change is raised; e.g. switching to an
                    // operation whose provider does not support the bound control leaves Operation
                    // unchanged.
                    if (this.DataProvider != null)
                        if (this.NodeControl != null && !this.DataProvider.IsNodeControlSupported(this.NodeControl))
                        {
                            this._Operation = oldValue;
                            return;
                        }
                        
                    this.OnItemChanged();
                }
            }
        }
        /// <summary>
        /// Lets the designer serialize Operation only when it differs from Count.
        /// </summary>
        private bool ShouldSerializeOperation() { return this.Operation != eSummaryOperation.Count; }

        /// <summary>
        /// Gets or sets a value indicating whether to wrap the summary to the next level.
        /// </summary>
        [Description("Gets or sets a value indicating whether to wrap the summary to the next level.")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool Wrap
        {
            get { return this._Wrap; }
            set
            {
                // As in most setters here, assigning the current value raises no ItemChanged and
                // causes no repaint.
                if (this._Wrap != value)
                {
                    this._Wrap = value;
                    this.OnItemChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to stretch the summary display area to whole available space on the level.
        /// </summary>
        [Description("Gets or sets a value indicating whether to stretch the summary display area to whole available space on the level.")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool Stretch
        {
            get { return this._Stretch; }
            set
            {
                if (this._Stretch != value)
                {
                    this._Stretch = value;
                    this.OnItemChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to calculate the summary value for only the bound node's direct children or for all descendant child nodes.
        /// </summary>
        [Description("Gets or sets a value indicating whether to calculate the summary value for only the bound node's direct children or for all descendant child nodes.")]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool IncludeChildrenNodes
        {
            // Only stored here; this item is passed as a whole to the provider's GetSummaryValue.
            get { return this._IncludeChildrenNodes; }
            set
            {
                if (this._IncludeChildrenNodes != value)
                {
                    this._IncludeChildrenNodes = value;
                    this.OnItemChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the node control which will act as a datasource for the summary.
        /// The selected node control must be bindable and support the selected summary operation.
        /// </summary>
        [Description("Gets or sets the node control which will act as a datasource for the summary. The selected node control must be bindable and support the selected summary operation.")]
        [Category("Binding")]
        [DefaultValue(null)]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.NodeControlReferenceEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public BindableControl NodeControl
        {
            get { return this._NodeControl; }
            set
            {
                // Null is always accepted, which unbinds the summary from any control.
                if (this._NodeControl != value)
                {
                    if (value != null)
                    {
                        // When attached, a control that is not among the tree view's NodeControls
                        // is ignored without an error.
                        if (this.Treeview != null && !this.Treeview.NodeControls.Contains(value))
                            return;

                        // A control the current provider cannot summarize is also ignored; while
                        // detached with no instance provider, DataProvider is null and any control
                        // is accepted.
                        if (this.DataProvider != null && !this.DataProvider.IsNodeControlSupported(value))
                            return;
                    }

                    this._NodeControl = value;
                    this.OnItemChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the treeview column where the summary is displayed.
        /// If the treeview doesn't have columns all the summaries will be displayed.
        /// </summary>
        [Description("Gets or sets the treeview column where the summary is displayed. If the treeview doesn't have columns all the summaries will be displayed.")]
        [Category("Binding")]
        [DefaultValue(null)]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColumnReferenceEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public TreeColumn Column
        {
            get { return this._Column; }
            set
            {
                if (this._Column != value)
                {
                    // Null is always accepted; a column that does not belong to the attached tree
                    // view is silently ignored, and any column is accepted while detached.
                    if (value != null && this.Treeview != null && !this.Treeview.Columns.Contains(value))
                        return;

                    this._Column = value;
                    this.OnItemChanged();
                }
            }
        }

        #endregion
        #region Visuals

        /// <summary>
        /// Gets or sets a value indicating whether the summary is visible.
        /// </summary>
        [Description("Gets or sets a value indicating whether the summary is visible.")]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return this._Visible; }
            set
            {
                if (this._Visible != value)
                {
                    this._Visible = value;
                    this.OnItemChanged();
                }
            }
        }

        /// <summary>
        /// Gets the summary value display format.
        /// </summary>
        [Description("Gets the summary value display format.")]
        [Category("Appearance")]
        [DefaultValue(null)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DisplayFormat DisplayFormat
        {
            // Created lazily on first read and handed OnItemChanged as a callback.
            get { return this._DisplayFormat ?? (this._DisplayFormat = new DisplayFormat(this.OnItemChanged)); }
        }
        /// <summary>
        /// Checks the field first so asking whether to serialize does not create the format object.
        /// </summary>
        private bool ShouldSerializeDisplayFormat() { return this._DisplayFormat != null && !this.DisplayFormat.IsEmpty; }

        /// <summary>
        /// Gets or sets the summary width in pixels.
        /// </summary>
        [Description("Gets or sets the summary width in pixels.")]
        [Category("Appearance")]
        [DefaultValue(80)]
        public int Width
        {
            get { return this._Width; }
            set
            {
                if (this._Width != value)
                {
                    // Negative widths are clamped, e.g. -5 is stored as 0.
                    if (value < 0)
                        value = 0;

                    this._Width = value;
                    this.OnItemChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the summary alignment with the treeview.
        /// </summary>
        [Description("Gets or sets the summary alignment with the treeview.")]
        [Category("Appearance")]
        public eHorizontalAlignment Alignment
        {
            get { return this._Alignment; }
            set
            {
                if (this._Alignment != value)
                {
                    this._Alignment = value;
                    this.OnItemChanged();
                }
            }
        }
        /// <summary>
        /// Serialized only when not Right, the field's initial value.
        /// </summary>
        private bool ShouldSerializeAlignment() { return this.Alignment != eHorizontalAlignment.Right; }

        /// <summary>
        /// Gets or sets the summary text alignment.
        /// </summary>
        [Description("Gets or sets the summary text alignment.")]
        [Category("Appearance")]
        public StringAlignment TextAlignment
        {
            get { return this._TextAlignment; }
            set
            {
                if (this._TextAlignment != value)
                {
                    this._TextAlignment = value;
                    this.OnItemChanged();
                }
            }
        }
        /// <summary>
        /// Serialized only when not Far, the field's initial value.
        /// </summary>
        private bool ShouldSerializeTextAlignment() { return this.TextAlignment != StringAlignment.Far; }

        /// <summary>
        /// Gets or sets the image shown in the summary.
        /// </summary>
        [Description("Gets or sets the image shown in the summary.")]
        [Category("Appearance")]
        [DefaultValue(null)]
        public Image Image
        {
            get { return this._Image; }
            set
            {
                if (this._Image != value)
                {
                    this._Image = value;
                    this.OnItemChanged();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the summary image alignment.
        /// </summary>
        [Description("Gets or sets the summary image alignment.")]
        [Category("Appearance")]
        public eImageAlign ImageAlign
        {
            get { return this._ImageAlign; }
            set
            {
                if (this._ImageAlign != value)
                {
                    this._ImageAlign = value;
                    this.OnItemChanged();
                }
            }
        }
        /// <summary>
        /// Serialized only when not Left.
        /// </summary>
        private bool ShouldSerializeImageAlign() { return this.ImageAlign != eImageAlign.Left; }

        #endregion
        #region DataProvider

        /// <summary>
        /// Gets the summary operation data provider.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISummaryDataProvider DataProvider
        {
            // Resolution order: the instance override first, then the tree view's global provider
            // keyed by the current Operation; returns null when detached with no override.
            get
            {
                // INSTANCE
                if (this._DataProvider != null)
                    return this._DataProvider;

                // GLOBAL
                FlexibleTreeView treeview = this.Treeview;
                if (treeview == null)
                    return null;

                return treeview.Summaries.DataProviders[this.Operation];
            }
            // Stores the override without validation and without raising ItemChanged.
            set { this._DataProvider = value; }
        }

        #endregion
        #region Border

        /// <summary>
        /// Gets or sets the summary border custom color.
        /// </summary>
        [Description("Gets or sets the summary border custom color.")]
        [Category("Appearance")]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderColor
        {
            get { return this._BorderColor; }
            set
            {
                if (this._BorderColor != value)
                {
                    this._BorderColor = value;
                    this.OnItemChanged();
                }
            }
        }
        /// <summary>
        /// Empty means the theme border color is used, so only a custom color is serialized.
        /// </summary>
        private bool ShouldSerializeBorderColor() { return !this.BorderColor.IsEmpty; }

        #endregion

        #region BackgroundColor

        /// <summary>
        /// Gets or sets the summary background custom color.
        /// </summary>
        [Description("Gets or sets the summary background custom color.")]
        [Category("Appearance")]
        [DefaultValue(null)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public ColorGradient BackgroundColor
        {
            get { return this._BackgroundColor; }
            set
            {
                // The handler is moved from the old gradient to the new one, so only the current
                // gradient triggers view updates.
                if (this._BackgroundColor != value)
                {
                    if (this._BackgroundColor != null)
                        this._BackgroundColor.GradientChanged -= this.OnColorGradientChanged;
                    this._BackgroundColor = value;
                    if (this._BackgroundColor != null)
                        this._BackgroundColor.GradientChanged += this.OnColorGradientChanged;

                    this.OnItemChanged();
                }
            }
        }
        /// <summary>
        /// A null or empty gradient is not serialized because drawing then uses the theme gradient.
        /// </summary>
        private bool ShouldSerializeBackgroundColor() { return this.BackgroundColor != null && !this.BackgroundColor.IsEmpty; }

        #endregion
        #endregion
        #endregion

        #region Methods
        #region Public

        #region Threading

        /// <summary>
        /// Raises ItemChanged with this item and then fully repaints the attached tree view; while
        /// detached only the event fires.
        /// </summary>
        protected void OnItemChanged()
        {
            this._ItemChanged?.Invoke(this);
            this.Treeview?.FullRepaint();
        }

        #endregion
        #region Rendering

        /// <summary>
        /// Saves the bounds first because the background and value steps shrink and shift
        /// context.Bounds, and the finally block restores them even if drawing throws.
        /// </summary>
        public void Draw(Node node, DrawContext context)
        {
            #region PRE

            // PARAMS
            ArgumentChecks.RequireNotNull(node, nameof(node));
            ArgumentChecks.RequireNotNull(context, nameof(context));

            #endregion

            // 1. PUSH CONTEXT
            context.SaveCurrentBounds();

            // The background is always painted; the value text only when Operation is not None, so
            // a None summary shows a faded empty box.
            try
            {
                // 2.1. BACKGROUND
                this.DrawBackground(node, context);

                // 2.2. VALUE
                if (this.Operation != eSummaryOperation.None)
                    this.DrawValue(node, context);
            }

            finally
            {
                context.RestoreBounds();
            }
        }

        /// <summary>
        /// A custom background handler that returns true replaces both the default painting and the
        /// 1-pixel inset below.
        /// </summary>
        private void DrawBackground(Node node, DrawContext context)
        {
            #region PRE

            // PARAMS
            ArgumentChecks.RequireNotNull(node, nameof(node));
            ArgumentChecks.RequireNotNull(context, nameof(context));

            #endregion

            // 1.0. CUSTOM RENDERER
            if (this.Treeview != null)
                if (this.Treeview.RaisePaintSummaryBackground(this, node, context))
                    return;

            // 1.NN. DEFAULT RENDERER
            this.OnDrawBackground(context);

            // Shrinks the bounds by one pixel per side so the value is drawn inside the border,
            // e.g. 80x20 at (0,0) becomes 78x18 at (1,1).
            context.Bounds.Inflate(-1, -1);
        }

        /// <summary>
        /// Paints nothing while detached, since theme colors are read through the tree view
        /// context.
        /// </summary>
        protected virtual void OnDrawBackground(DrawContext context)
        {
            if (this.Treeview != null)
            {
                // OPACITY
                byte opacity = (byte)(this.Operation == eSummaryOperation.None ? 40 : 100);

                DrawBorderedBackground(this.Treeview, context, eColor.SummaryItemBorder, this.BorderColor, eColorGradient.SummaryItemBkgnd, this.BackgroundColor, opacity);
            }
        }

        /// <summary>
        /// Variant for other callers that uses theme colors only at full opacity.
        /// </summary>
        internal static void DrawBackground(FlexibleTreeView treeview, DrawContext context, eColor borderColor, eColorGradient bckgndColor)
        {
            DrawBorderedBackground(treeview, context, borderColor, Color.Empty, bckgndColor, null, 100);
        }

        /// <summary>
        /// Paints a gradient filled rectangle with a one-pixel border in context.Bounds, scaling
        /// alpha by opacity in percent.
        /// </summary>
        internal static void DrawBorderedBackground(FlexibleTreeView treeview, DrawContext context, eColor borderColor, Color customColor, eColorGradient bckgndColor, ColorGradient customColorGradient, byte opacity)
        {
            // 1. BOUNDS
            context.Bounds.Width -= 1;
            // GDI+ DrawRectangle covers width+1 by height+1 pixels, so width and height are
            // reduced by one to keep the border inside the bounds; they are restored at the end.
            context.Bounds.Height -= 1;

            // 2. BACKGROUND
            ColorGradient colorGradient = customColorGradient == null || customColorGradient.IsEmpty ? context.GetColorGradient(bckgndColor) : customColorGradient;
            Color customTop = Color.Empty, customBottom = Color.Empty;
            // Alpha is scaled while keeping RGB, e.g. A=255 at opacity 40 gives
            // (int)(255*40/100.0)=102; the gradient object is modified in place, so its original
            // colors are saved first.
            if (opacity != 100)
            {
                customTop = colorGradient.Top;
                colorGradient.Top = Color.FromArgb((int)(customTop.A * opacity / 100.0), customTop);

                customBottom = colorGradient.Bottom;
                colorGradient.Bottom = Color.FromArgb((int)(customBottom.A * opacity / 100.0), customBottom);
            }
            GraphicsHelper.DrawRectangleGradient(context, colorGradient);
            if (opacity != 100)
            {
                // Puts back the saved colors so the shared or custom gradient is not left faded
                // for later draws.
                colorGradient.Top = customTop;
                colorGradient.Bottom = customBottom;
            }

            // 3. BORDER
            Color borderCol = customColor.IsEmpty ? context.GetColor(borderColor) : customColor;
            if (opacity != 100)
                borderCol = Color.FromArgb((int)(borderCol.A * opacity / 100.0), borderCol);

            using (var borderPen = new Pen(borderCol))
                context.Graphics.DrawRectangle(borderPen, context.Bounds);

            // 4. RESTORE BOUNDS
            context.Bounds.Width += 1;
            context.Bounds.Height += 1;
        }

        /// <summary>
        /// A custom value handler returning true replaces the default text drawing entirely.
        /// </summary>
        private void DrawValue(Node node, DrawContext context)
        {
            #region PRE

            // PARAMS
            ArgumentChecks.RequireNotNull(node, nameof(node));
            ArgumentChecks.RequireNotNull(context, nameof(context));

            #endregion

            // 1.0. CUSTOM RENDERER
            if (this.Treeview != null)
                if (this.Treeview.RaisePaintSummary(this, node, context))
                    return;

            // 1.NN. DEFAULT RENDERER
            this.OnDrawValue(node, context);
        }

        /// <summary>
        /// Default value painting: inner padding, clip, optional image, then the formatted value
        /// text.
        /// </summary>
        protected virtual void OnDrawValue(Node node, DrawContext context)
        {
            #region PRE

            // 1. PARAMS
            ArgumentChecks.RequireNotNull(node, nameof(node));
            ArgumentChecks.RequireNotNull(context, nameof(context));

            // 2. STATE
            if (this.Treeview == null)
                return;

            #endregion

            // INNER BOUNDS
            context.Bounds.Inflate(-2, 0);
            if (context.Bounds.Width <= 0 || context.Bounds.Height <= 0)
                return;

            // CLIP
            context.AddClip(ref context.Bounds, false);

            // IMAGE
            if (this.Image != null)
                this.DrawImage(context);

            #region PRE

            // STATE
            if (this.DataProvider == null)
                return;

            #endregion

            // VALUE
            object value = this.GetValue(node);

            // 1.2. SUMMARY FORMAT
            string operationName = this.Treeview.GetLocalizedText(eLocalizableResource.SummaryOperationShortName, this.DataProvider.OperationShortName);
            string operationDelimiter = this.DataProvider.OperationNameDelimiter;
            string formatStr;
            // Format priority: the item's own enabled format, then the provider's enabled format,
            // then "{0}: {2}"; {0} is the operation name, {1} the delimiter and {2} the value, so
            // a name "Count" and value 12 give "Count: 12".
            if (this.DisplayFormat.Enabled)
                formatStr = this.DisplayFormat.FormatText;
            else
                formatStr = this.DataProvider.DisplayFormat.Enabled ? this.DataProvider.DisplayFormat.FormatText : "{0}: {2}";
            string valueStr;
            // The tree view's handler may change the format, name and delimiter and supply a value
            // string; a null or empty format after it suppresses the text.
            this.Treeview.RaiseFormatSummaryValue(this, node, ref formatStr, ref operationName, ref operationDelimiter, value, out valueStr);
            if (String.IsNullOrEmpty(formatStr))
                return;

            // 1.3. COMPOSED SUMMARY
            string text = String.Format(CultureInfo.CurrentUICulture, formatStr, operationName, operationDelimiter, valueStr ?? value);

            // 1.4. COMPOSED SUMMARY FORMATTING
            var format = new StringFormat
            {
                Alignment = this.TextAlignment,
                LineAlignment = StringAlignment.Center
            };

            // 1.5. COMPOSED SUMMARY COLOR
            Color color = context.GetColor(eColor.TextEnabled);

            // 1.5. DRAW
            TextLayoutHelper.DrawTextInBounds(text, context, context.DefaultFont, color, format, eTextOptions.SupportHtml);
        }

        #endregion
        #region Data provider

        /// <summary>
        /// Delegates to the resolved provider without a null check, so callers must make sure
        /// DataProvider is not null or a NullReferenceException follows.
        /// </summary>
        protected internal virtual object GetValue(Node node)
        {
            #region PRE

            // PARAMS
            ArgumentChecks.RequireNotNull(node, nameof(node));

            #endregion

            return this.DataProvider.GetSummaryValue(node, this);
        }

        #endregion
        #endregion

        #region Private

        #region Rendering

        /// <summary>
        /// Draws the image at the left edge for Left, otherwise at the right edge, and then narrows
        /// the bounds so the text does not overlap it.
        /// </summary>
        private void DrawImage(DrawContext context)
        {
            // 1.1. X
            int x;

            // 1.1.1. LEFT
            if (this.ImageAlign == eImageAlign.Left)
                x = context.Bounds.X;
            // 1.1.1. RIGHT
            else
                x = context.Bounds.Right - this.Image.Width;

            // 1.2. Y
            int y = context.Bounds.Y + (context.Bounds.Height - this.Image.Height) / 2;
            // Vertical centering is clamped to the top: bounds Y=10 height 16 with a 20-pixel
            // image gives 10+(-4)/2=8, which becomes 10.
            if (y < context.Bounds.Y)
                y = context.Bounds.Y;

            // 1.3. DRAW IMAGE
            GraphicsHelper.DrawImage(context, this.Image, x, y, this.Image.Width, this.Image.Height);

            // 2. SUMMARY VALUE ALIGNMENT
            switch (this.ImageAlign)
            {
                // 2.N. LEFT
                case eImageAlign.Left:
                    // Reserves the image width plus a one-pixel gap, e.g. a 16-pixel image moves X
                    // by 17 and cuts Width by 17.
                    context.Bounds.X += this.Image.Width + 1;
                    context.Bounds.Width -= this.Image.Width + 1;
                    break;
                // 2.N. RIGHT
                case eImageAlign.Right:
                    // For Right only the width shrinks; any other ImageAlign value draws at the
                    // right edge without reserving space.
                    context.Bounds.Width -= this.Image.Width + 1;
                    break;
            }
        }

        #endregion
        #endregion
        #endregion

        #region ICloneable

        /// <summary>
        /// Copies settings through the property setters of a fresh instance; the instance data
        /// provider override is not copied.
        /// </summary>
        public virtual object Clone()
        {
            // 1. INSTANCE
            var current = (SummaryItem)Activator.CreateInstance(GetType());

            // 2. MEMBERS
            current.Alignment = this.Alignment;
            // A null gradient on the source leaves the clone with null, replacing the one its
            // constructor created.
            current.BackgroundColor = this.BackgroundColor?.Clone();
            current.BorderColor = this.BorderColor;
            // Column and NodeControl are set while the clone's Treeview is still null, so the
            // membership checks are skipped and the provider check sees null.
            current.Column = this.Column;
            current._DisplayFormat = this.DisplayFormat.Clone();
            current.Image = this.Image;
            current.ImageAlign = this.ImageAlign;
            current.IncludeChildrenNodes = this.IncludeChildrenNodes;
            current.NodeControl = this.NodeControl;
            // Operation comes after NodeControl; with no provider resolvable yet, it is not
            // validated against the control.
            current.Operation = this.Operation;
            current.TextAlignment = this.TextAlignment;
            current.Visible = this.Visible;
            current.Width = this.Width;
            current.Wrap = this.Wrap;
            // Attaching the tree view here triggers a full repaint through OnItemChanged.
            current.Treeview = this.Treeview;
            // From here the clone shares the source's subscribers, so the Stretch assignment below
            // notifies them with the clone when Stretch is true.
            current._ItemChanged = this._ItemChanged;
            current.Stretch = this.Stretch;

            // 3. RETURN
            return current;
        }

        #endregion

        #region IObject

        /// <summary>
        /// Shows the operation name for defined enum values; an undefined value falls back to the
        /// type name.
        /// </summary>
        public override string ToString()
        {
            if (Enum.IsDefined(typeof(eSummaryOperation), this.Operation))
                return this.Operation.ToString();
            return base.ToString();
        }

        #endregion

        #region Events
        #region Handlers

        /// <summary>
        /// In-place gradient edits only schedule a view update; ItemChanged is not raised for them.
        /// </summary>
        private void OnColorGradientChanged(ColorGradient sender)
        {
            this.Treeview?.ScheduleViewUpdate();
        }

        #endregion
        #endregion
    }
}

#endregion
