using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using QuataVik.FlexibleTreeView.Controls;
using QuataVik.FlexibleTreeView.Serialization;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Column.Controls;

namespace QuataVik.FlexibleTreeView.Column
{
    /// <summary>
    /// Provides color properties definitions of colors that influences the appearance of column controls within the TreeView.
    /// </summary>
    public abstract class ColumnColorCollection
    {
        #region Color properties of column controls.

        /// <summary>
        /// Gets or sets the column`s header text color in the enabled treeview.
        /// </summary>
        [Description("Gets or sets the column`s header text color in the enabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabled
        {
            get { return this.GetColorValue(eColor.ColumnHeaderTextEnabled); }
            set { this.SetColorValue(eColor.ColumnHeaderTextEnabled, ref value); }
        }
        /// <summary>
        /// The designer uses this method to decide whether to write the property. Empty colors are
        /// never written, so they stay Empty when the designer reloads.
        /// </summary>
        private bool ShouldSerializeTextEnabled()
        {
            return (!this.TextEnabled.IsEmpty);
        }

        /// <summary>
        /// Gets or sets the column`s header text color in the disabled treeview.
        /// </summary>
        [Description("Gets or sets the column`s header text color in the disabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextDisabled
        {
            get { return this.GetColorValue(eColor.ColumnHeaderTextDisabled); }
            set { this.SetColorValue(eColor.ColumnHeaderTextDisabled, ref value); }
        }
        private bool ShouldSerializeTextDisabled()
        {
            return (!this.TextDisabled.IsEmpty);
        }

        /// <summary>
        /// Gets or sets the column`s header border color in the enabled treeview.
        /// </summary>
        [Description("Gets or sets the column`s header border color in the enabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderEnabled
        {
            get { return this.GetColorValue(eColor.ColumnHeaderBorderEnabled); }
            set { this.SetColorValue(eColor.ColumnHeaderBorderEnabled, ref value); }
        }
        private bool ShouldSerializeBorderEnabled()
        {
            return (!this.BorderEnabled.IsEmpty);
        }

        /// <summary>
        /// Gets or sets the column`s header background color in the enabled treeview.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Description("Gets or sets the column`s header background color in the enabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColorGradient BackgroundEnabled
        {
            get { return this.GetColorGradient(eColorGradient.ColumnHeaderBkgndEnabled); }
            set { this.SetColorGradient(eColorGradient.ColumnHeaderBkgndEnabled, value); }
        }
        /// <summary>
        /// Contains is tested first, so the gradient getter is reached only when a gradient is
        /// already stored for this id.
        /// </summary>
        private bool ShouldSerializeBackgroundEnabled()
        {
            return (this.Contains(eColorGradient.ColumnHeaderBkgndEnabled) && (!this.BackgroundEnabled.IsEmpty));
        }

        /// <summary>
        /// Gets or sets the header text color of the column under cursor in the enabled treeview.
        /// </summary>
        [Description("Gets or sets the header text color of the column under cursor in the enabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledHot
        {
            get { return this.GetColorValue(eColor.ColumnHeaderTextEnabledHot); }
            set { this.SetColorValue(eColor.ColumnHeaderTextEnabledHot, ref value); }
        }
        private bool ShouldSerializeTextEnabledHot()
        {
            return (!this.TextEnabledHot.IsEmpty);
        }

        /// <summary>
        /// Gets or sets the header border color of the column under cursor in the enabled treeview.
        /// </summary>
        [Description("Gets or sets the header border color of the column under cursor in the enabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderEnabledHot
        {
            get { return this.GetColorValue(eColor.ColumnHeaderBorderEnabledHot); }
            set { this.SetColorValue(eColor.ColumnHeaderBorderEnabledHot, ref value); }
        }
        private bool ShouldSerializeBorderEnabledHot()
        {
            return (!this.BorderEnabledHot.IsEmpty);
        }

        /// <summary>
        /// Gets or sets the header background color of the column under cursor in the enabled treeview.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Description("Gets or sets the header background color of the column under cursor in the enabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColorGradient BackgroundEnabledHot
        {
            get { return this.GetColorGradient(eColorGradient.ColumnHeaderBkgndEnabledHot); }
            set { this.SetColorGradient(eColorGradient.ColumnHeaderBkgndEnabledHot, value); }
        }
        private bool ShouldSerializeBackgroundEnabledHot()
        {
            return (this.Contains(eColorGradient.ColumnHeaderBkgndEnabledHot) && (!this.BackgroundEnabledHot.IsEmpty));
        }

        /// <summary>
        /// Gets or sets the header text color of the clicked column in the enabled treeview.
        /// </summary>
        [Description("Gets or sets the header text color of the clicked column in the enabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color TextEnabledPressed
        {
            get { return this.GetColorValue(eColor.ColumnHeaderTextEnabledPressed); }
            set { this.SetColorValue(eColor.ColumnHeaderTextEnabledPressed, ref value); }
        }
        private bool ShouldSerializeTextEnabledPressed()
        {
            return (!this.TextEnabledPressed.IsEmpty);
        }

        /// <summary>
        /// Gets or sets the header border color of the clicked column in the enabled treeview.
        /// </summary>
        [Description("Gets or sets the header border color of the clicked column in the enabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color BorderEnabledPressed
        {
            get { return this.GetColorValue(eColor.ColumnHeaderBorderEnabledPressed); }
            set { this.SetColorValue(eColor.ColumnHeaderBorderEnabledPressed, ref value); }
        }
        private bool ShouldSerializeBorderEnabledPressed()
        {
            return (!this.BorderEnabledPressed.IsEmpty);
        }

        /// <summary>
        /// Gets or sets the header background color of the clicked column in the enabled treeview.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Description("Gets or sets the header background color of the clicked column in the enabled treeview.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColorGradient BackgroundEnabledPressed
        {
            get { return this.GetColorGradient(eColorGradient.ColumnHeaderBkgndEnabledPressed); }
            set { this.SetColorGradient(eColorGradient.ColumnHeaderBkgndEnabledPressed, value); }
        }
        private bool ShouldSerializeBackgroundEnabledPressed()
        {
            return (this.Contains(eColorGradient.ColumnHeaderBkgndEnabledPressed) && (!this.BackgroundEnabledPressed.IsEmpty));
        }

        /// <summary>
        /// Gets or sets the horizontal line color that`s divides every node.
        /// </summary>
        [Description("Gets or sets the horizontal line color that`s divides every node.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        public Color NodeSeparatorLine
        {
            get { return this.GetColorValue(eColor.ColumnNodeSeparatorLine); }
            set { this.SetColorValue(eColor.ColumnNodeSeparatorLine, ref value); }
        }
        private bool ShouldSerializeNodeSeparatorLine()
        {
            return (!this.NodeSeparatorLine.IsEmpty);
        }

        #endregion
        #region Abstract members of ColumnColorCollection

        /// <summary>
        /// When overridden in descendant classes, gets the color value of color property by pColor identifier.
        /// </summary>
        protected abstract Color GetColorValue(eColor pColor);

        /// <summary>
        /// When overridden in descendant classes, sets the color value of color property by pColor identifier.
        /// </summary>
        protected abstract void SetColorValue(eColor pColor, ref Color pColorValue);

        /// <summary>
        /// When overridden in descendant classes, gets the gradient value of gradient property by pGradientId identifier.
        /// </summary>
        protected abstract ColorGradient GetColorGradient(eColorGradient pGradientId);

        /// <summary>
        /// When overridden in descendant classes, sets the gradient value of gradient property by pGradientId identifier.
        /// </summary>
        protected abstract void SetColorGradient(eColorGradient pGradientId, ColorGradient pGradient);

        /// <summary>
        /// When overridden in descendant classes, returns a value indicating whether the ColumnColorCollection contains the gradient by 
        /// the specified identifier.
        /// </summary>
        protected abstract bool Contains(eColorGradient pGradientId);
        #endregion
        #region Methods

        /// <summary>
        /// Resets all colors of the column controls to their default values.
        /// </summary>
        public virtual void Clear()
        {
            // Each assignment goes through SetColorValue and so fires the change handler once,
            // which makes eight notifications for the plain colors.
            this.TextEnabled = Color.Empty;
            this.TextEnabledHot = Color.Empty;
            this.TextEnabledPressed = Color.Empty;
            this.TextDisabled = Color.Empty;
            this.NodeSeparatorLine = Color.Empty;
            this.BorderEnabled = Color.Empty;
            this.BorderEnabledHot = Color.Empty;
            this.BorderEnabledPressed = Color.Empty;
            // Gradients are cleared in place through their getters rather than replaced, so a
            // caller holding a gradient object sees the cleared state.
            this.BackgroundEnabled.Clear();
            this.BackgroundEnabledHot.Clear();
            this.BackgroundEnabledPressed.Clear();
        }
        #endregion

    }

    /// <summary>
    /// Contains the information of the column control during a drawing.
    /// </summary>
    public sealed class ColumnContext
    {
        private eColumnVisualState _eVisualState;
        private bool _bShowSortMark;
        private TreeColumnControl _oHoverColumnControl;

        /// <summary>
        /// Gets or sets the column visual state.
        /// </summary>
        public eColumnVisualState VisualState
        {
            get { return _eVisualState; }
            set { _eVisualState = value; }
        }

        /// <summary>
        /// Gets or sets the a value indicating whether the sort mark is drawn.
        /// </summary>
        public bool ShowSortMark
        {
            get { return _bShowSortMark; }
            set { _bShowSortMark = value; }
        }

        /// <summary>
        /// Gets or sets the a column control that obtained the focus.
        /// </summary>
        public TreeColumnControl HoverColumnControl
        {
            get { return _oHoverColumnControl; }
            set { _oHoverColumnControl = value; }
        }
    }

    /// <summary>
    /// Provides visual appearance settings for all column controls within the TreeView.
    /// </summary>
    public class ColumnStyle : ColumnColorCollection, IColorCollection, IColorGradientOwner
    {
        #region Fields
        /// <summary>
        /// This may be null, and OnColorChanged checks for that before calling it.
        /// </summary>
        private ChangeVersionHandler _oChangedHandler;
        private GetColorHandler _oOldGetColorHandler;
        private GetColorGradientHandler _oOldGetColorGradientHandler;
        private ColorGradientStorage _oGradientStorage;
        private Color[] _aColors;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the ColumnStyle class.
        /// </summary>
        internal ColumnStyle(ChangeVersionHandler pChangedHandler)
        {
            // There is one slot per column color id, 88 through 103. An unset slot stays
            // Color.Empty, which reads as "not set" throughout this class.
            _aColors = new Color[16];
            _oChangedHandler = pChangedHandler;
            // The storage is given this instance as its owner.
            _oGradientStorage = new ColorGradientStorage(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the background color of node controls within this column.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Description("Gets or sets the background color of node controls within this column.")]
        [Editor("QuataVik.FlexibleTreeView.Design.ColorGradientEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColorGradient NodesBackgroundColor
        {
            get { return this.GetColorGradient(eColorGradient.ColumnRowsBkgnd); }
            set { this.SetColorGradient(eColorGradient.ColumnRowsBkgnd, value); }
        }
        /// <summary>
        /// Unlike the inherited background properties, this check does not test Contains first, so
        /// the gradient getter is always reached.
        /// </summary>
        private bool ShouldSerializeNodesBackgroundColor()
        {
            return (!this.NodesBackgroundColor.IsEmpty);
        }

        #endregion

        #region Methods
        public void RegisterDrawProxy(DrawContext pContext)
        {

            // The previous handlers are saved before being replaced so the proxies can fall back
            // to them and UnregisterDrawProxy can restore them. Only one previous pair is kept, so
            // register and unregister calls on one instance must pair up and must not nest.
            _oOldGetColorHandler = pContext.GetColor;
            pContext.GetColor = GetColor;

            _oOldGetColorGradientHandler = pContext.GetColorGradient;
            pContext.GetColorGradient = GetProxyColorGradient;

        }

        /// <summary>
        /// This must be given the same context that was passed to RegisterDrawProxy, after that
        /// call. Otherwise the context gets whatever handlers were saved last, or null.
        /// </summary>
        public void UnregisterDrawProxy(DrawContext pContext)
        {
            pContext.GetColor = _oOldGetColorHandler;
            pContext.GetColorGradient = _oOldGetColorGradientHandler;
        }

        private Color GetColor(eColor pColorId)
        {
            // The int cast picks the public GetColor(int) overload. Without it this private
            // overload would call itself.
            Color aColor = this.GetColor((int)pColorId);
            // Color.Empty means no column-level value was set, so the request goes to the handler
            // that was in place before RegisterDrawProxy.
            if (!aColor.IsEmpty)
                return aColor;
            return _oOldGetColorHandler(pColorId);
        }

        private ColorGradient GetProxyColorGradient(eColorGradient pGradientId)
        {
            // A null result means this style holds no gradient for the id, and the previous
            // handler supplies it.
            ColorGradient aGradient = _oGradientStorage.GetGradient(pGradientId, false, true);
            if (aGradient != null)
                return aGradient;
            return _oOldGetColorGradientHandler(pGradientId);
        }
        #endregion

        #region Overriden methods
        /// <summary>
        /// The getter and setter for column colors go straight to the local slot array. The
        /// fallback to the previous handler happens only in the draw proxy.
        /// </summary>
        protected override Color GetColorValue(eColor pColor)
        {
            return GetColor((int)pColor);
        }

        /// <summary>
        /// The value is passed by ref to match the abstract signature, but it is only read here.
        /// </summary>
        protected override void SetColorValue(eColor pColor, ref Color pColorValue)
        {
            SetColor((int)pColor, pColorValue);
        }

        /// <summary>
        /// Through the public properties, a gradient is always asked for with the second argument
        /// true. The draw proxy instead passes false and true, so the two paths can behave
        /// differently for an id that has no stored gradient.
        /// </summary>
        protected override ColorGradient GetColorGradient(eColorGradient pGradientId)
        {
            return _oGradientStorage.GetGradient(pGradientId, true);
        }

        protected override void SetColorGradient(eColorGradient pGradientId, ColorGradient pGradient)
        {
            _oGradientStorage.SetGradient(pGradientId, pGradient);
        }

        protected override bool Contains(eColorGradient pGradientId)
        {
            return _oGradientStorage.Contains(pGradientId);
        }
        #endregion

        #region IColorCollection Members

        /// <summary>
        /// Gets the color value by the specified identifier.
        /// </summary>
        /// <param name="pColorId">Color identifier whose value will be returned.</param>
        /// <returns>Color value</returns>
        public Color GetColor(int pColorId)
        {
            // Color ids are stored at an offset of 88, so id 88 maps to slot 0 and id 103 to slot
            // 15. Ids below 88 or at 104 and above get Color.Empty rather than an exception, so
            // the draw proxy can ask for any id and fall through.
            if (pColorId < 88)
                return System.Drawing.Color.Empty;
            if (pColorId - 88 >= _aColors.Length)
                return System.Drawing.Color.Empty;
            return _aColors[pColorId - 88];
        }

        /// <summary>
        /// Sets the color value by the specified identifier.
        /// </summary>
        /// <param name="pColorId">Color identifier whose value will be set.</param>
        /// <param name="pColorValue">New color value.</param>
        public void SetColor(int pColorId, Color pColorValue)
        {
            // Unlike GetColor, an id outside 88..103 is rejected here, so every id written through
            // the column properties must map into the 16 slots of _aColors.
            if (pColorId < 88)
                throw new ArgumentOutOfRangeException();
            if (pColorId - 88 >= _aColors.Length)
                throw new ArgumentOutOfRangeException();
            _aColors[pColorId - 88] = pColorValue;
            // The change handler runs on every write, even when the value is unchanged, and the id
            // passed is not used by OnColorChanged.
            OnColorChanged(0);
        }

        /// <summary>
        /// The method to be called when color of some color property has been changed.
        /// </summary>
        /// <param name="pChangedColorId">Identifier of color that has been changed.</param>
        public void OnColorChanged(int pChangedColorId)
        {
            // A style created without a change handler still stores values, but nothing is told
            // about the change.
            if (_oChangedHandler != null)
                _oChangedHandler();
        }

        /// <summary>
        /// Resets all colors of column controls to their default values.
        /// </summary>
        public override void Clear()
        {
            // The base clears the shared header colors and gradients first. NodesBackgroundColor
            // exists only on ColumnStyle, so it has to be cleared here.
            base.Clear();
            this.NodesBackgroundColor.Clear();
        }
        #endregion

    }
}
