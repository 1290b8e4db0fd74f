using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Columns.Controls;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Themes;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ContentAlignment = System.Drawing.ContentAlignment;
using ColumnStyle = QuataVik.FlexibleTreeView.Columns.Base.ColumnStyle;

namespace QuataVik.FlexibleTreeView.Columns
{
  /// <summary>
  /// Represents a single treeview column.
  /// </summary>
  public class TreeColumn
  {
    #region Fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ColumnCellHandler ChangeListener;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ColumnSortHandler SortOrderChanging;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TreeColumnCollection collection;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly StringFormat sfHeaderText;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string text;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int id = -1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Font font;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Image image;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ContentAlignment textAlign = ContentAlignment.MiddleLeft;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private eColumnImageAlign imageAlign;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool supportHtml = false;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int minWidth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int maxWidth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool fillFreeSpace;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object tag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool visible = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool clickable = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool hoverable = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool draggable = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool resizable = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool autoSize;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool canSort = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SortOrder PreviousSortOrder = SortOrder.None;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SortOrder sortOrder = SortOrder.None;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool threeStateSortOrder = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ColumnStyle style;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TreeColumnControlCollection controls;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool showInContextMenu = true;
    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="TreeColumn"/> class.
    /// </summary>
    /// <param name="text">The column text.</param>
    /// <param name="width">The column width.</param>
    public TreeColumn(string text = "",
                      int width = 50)
    {
      this.text = text;
      this.width = width;
      // Changes inside the style and the controls collection are reported through the same
      // listener as column property changes.
      style = new ColumnStyle(InvalidateColumnStyle);
      controls = new TreeColumnControlCollection(this);
      Controls.AddChangedHandler(InvalidateStyle);
      // These defaults match the ShouldSerialize checks: Near/Center is MiddleLeft, and trimming
      // is EllipsisCharacter.
      sfHeaderText = new StringFormat
      {
        Alignment = StringAlignment.Near,
        LineAlignment = StringAlignment.Center,
        Trimming = StringTrimming.EllipsisCharacter
      };
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the index of the column. (It could be changed at run-time.)
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Index
    {
      // Index and VisibleIndex are -1 while the column is not in a collection, and setting Index
      // then has no effect.
      get => collection != null ? collection.IndexOf(this) : -1;
      set
      {
        if (collection != null && Index != value)
        {
          collection.ChangeColumnIndex(this, value, true);
        }
      }
    }

    /// <summary>
    /// Gets the displayed order of the column.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int VisibleIndex => collection != null ? collection.GetVisibleIndex(this) : -1;

    internal bool IsLastVisible() => collection != null && collection.LastVisible == this;

    /// <summary>
    /// Gets or sets the column unique identifier that allows you to bind the node control to this column.
    /// </summary>
    [Description("Gets or sets the column unique identifier that allows you to bind the node control to this column.")]
    [DefaultValue(-1)]
    [Category("Data")]
    public int Id
    {
      get => id;
      set
      {
        if (id != value)
        {
          // The listener is called twice: first before the change, with the new id as the argument
          // while the column still reports the old id, then after the change with no value.
          InvalidateColumnStyle(ColumnAction.Id, value, true);
          id = value;
          InvalidateColumnStyle(ColumnAction.Id, null, false);
        }
      }
    }

    /// <summary>
    /// Gets or sets the column name.
    /// </summary>
    [Description("Gets or sets the column name.")]
    [DefaultValue(null)]
    [Category("Data")]
    public string Name
    {
      get => name;
      set
      {
        // Null or empty names are rejected. The field stays null until first set, and ToString
        // returns it.
        ArgumentChecks.RequireNotNullOrEmpty(value, nameof(name));
        name = value;
      }
    }

    /// <summary>
    /// Gets or sets the column header text align.
    /// </summary>
    [Description("Gets or sets the column header text align.")]
    [Category("Header")]
    [Localizable(true)]
    public ContentAlignment TextAlign
    {
      get => textAlign;
      set
      {
        if (textAlign != value)
        {
          textAlign = value;
          // The header StringFormat is kept in step with TextAlign. Both axes are derived from the
          // single ContentAlignment value.
          sfHeaderText.Alignment = TextHelper.ToHorzStringAlignment(textAlign);
          sfHeaderText.LineAlignment = TextHelper.ToVertStringAlignment(textAlign);
          InvalidateColumnStyle();
        }
      }
    }
    /// <summary>
    /// Determines whether the TextAlign property will be serialized to a string literal in the InitializeComponent code.
    /// </summary>
    /// <returns><b>true</b> if the TextAlign property will be serialized; <b>false</b> otherwise.</returns>
    private bool ShouldSerializeTextAlign() => TextAlign != ContentAlignment.MiddleLeft;

    /// <summary>
    /// Gets or sets the column header text trimming.
    /// </summary>
    [Description("Gets or sets the column header text trimming.")]
    [Category("Header")]
    [Localizable(true)]
    public eStringTrimming TextTrimming
    {
      // Trimming lives only in the shared StringFormat. The casts rely on eStringTrimming values
      // matching StringTrimming values one to one.
      get => (eStringTrimming)sfHeaderText.Trimming;
      set
      {
        if (TextTrimming != value)
        {
          sfHeaderText.Trimming = (StringTrimming)value;
          InvalidateColumnStyle();
        }
      }
    }
    /// <summary>
    /// Determines whether the TextTrimming property will be serialized to a string literal in the InitializeComponent code.
    /// </summary>
    /// <returns><b>true</b> if the TextTrimming property will be serialized; <b>false</b> otherwise.</returns>
    private bool ShouldSerializeTextTrimming() => TextTrimming != eStringTrimming.EllipsisCharacter;

    /// <summary>
    /// Gets or sets the column header text.
    /// </summary>
    [Description("Gets or sets the column header text.")]
    [Category("Header")]
    [Localizable(true)]
    public string Text
    {
      get => text;
      set
      {
        if (text != value)
        {
          text = value;
          InvalidateColumnStyle();
        }
      }
    }

    /// <summary>
    /// Gets or sets the column header text font.
    /// </summary>
    [Description("Gets or sets the column header text font.")]
    [Category("Header")]
    [Localizable(true)]
    public Font Font
    {
      get => font;
      set
      {
        if (font != value)
        {
          font = value;
          InvalidateColumnStyle();
        }
      }
    }
    /// <summary>
    /// Determines whether the Font property will be serialized to a string literal in the InitializeComponent code.
    /// </summary>
    /// <returns><b>true</b> if the Font property will be serialized; <b>false</b> otherwise.</returns>
    private bool ShouldSerializeFont() => font != null;

    /// <summary>
    /// Gets or sets the column header image.
    /// </summary>
    [Description("Gets or sets the column header image.")]
    [Category("Header")]
    [DefaultValue(null)]
    public Image Image
    {
      get => image;
      set
      {
        if (image != value)
        {
          image = value;
          InvalidateColumnStyle();
        }
      }
    }

    /// <summary>
    /// Gets or sets the column header image alignment.
    /// </summary>
    [Description("Gets or sets the column header image alignment.")]
    [Category("Header")]
    public eColumnImageAlign ImageAlign
    {
      get => imageAlign;
      set
      {
        if (imageAlign != value)
        {
          imageAlign = value;
          InvalidateColumnStyle();
        }
      }
    }
    /// <summary>
    /// Determines whether the ImageAlign property will be serialized to a string literal in the InitializeComponent code.
    /// </summary>
    /// <returns><b>true</b> if the ImageAlign property will be serialized; <b>false</b> otherwise.</returns>
    private bool ShouldSerializeImageAlign() => ImageAlign != eColumnImageAlign.Left;

    /// <summary>
    /// Gets or sets a value indicating whether the column header can display a HTML text.
    /// </summary>
    [Description("Gets or sets a value indicating whether the column header can display a HTML text.")]
    [Category("Appearance")]
    [DefaultValue(false)]
    public bool SupportHtml
    {
      get => supportHtml;
      set
      {
        if (supportHtml != value)
        {
          supportHtml = value;
          InvalidateColumnStyle();
        }
      }
    }

    /// <summary>
    /// Gets or sets the column width.
    /// </summary>
    [Description("Gets or sets the column width.")]
    [Category("Content")]
    [DefaultValue(50)]
    [Localizable(true)]
    public int Width
    {
      get
      {
        // A fill column that is the last visible one reports the collection's available width
        // instead of its stored width. The stored width is kept, and comes back once the column
        // stops filling or stops being last.
        if (FillFreeSpace && collection != null && IsLastVisible())
        {
          return collection.GetAvailableWidth(this);
        }
        return width;
      }
      set
      {
        // The comparison uses the stored width, not the reported one. Requests are ignored for
        // non-resizable or auto-sized columns. Internal callers use SetWidth to skip these checks.
        if (width != value && Resizable && !AutoSize)
        {
          SetWidth(value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the column minimal width. Set to 0 for unlimited width.
    /// </summary>
    [Description("Gets or sets the column minimal width. Set to 0 for unlimited width.")]
    [Category("Content")]
    [DefaultValue(0)]
    [Localizable(true)]
    public int MinWidth
    {
      get => minWidth;
      set
      {
        if (value < 0)
        {
          value = 0;
        }
        if (minWidth != value)
        {
          // MinWidth is capped by a non-zero MaxWidth. For example, with MaxWidth 100, setting
          // MinWidth to 150 stores 100, and the width of 150 then requested is clamped by SetWidth
          // to 100.
          minWidth = MaxWidth != 0 && value > MaxWidth ? MaxWidth : value;
          if (Width < minWidth)
          {
            // This goes through the Width setter, so a non-resizable or auto-sized column keeps a
            // width below the new minimum.
            Width = value;
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the column maximal width. Set to 0 for unlimited width.
    /// </summary>
    [Description("Gets or sets the column maximal width. Set to 0 for unlimited width.")]
    [Category("Content")]
    [DefaultValue(0)]
    [Localizable(true)]
    public int MaxWidth
    {
      get => maxWidth;
      set
      {
        // Negative values are ignored rather than clamped. Zero means no upper limit.
        if (maxWidth != value && value >= 0)
        {
          // A non-zero maximum below MinWidth is raised to MinWidth. For example, with MinWidth
          // 80, setting MaxWidth to 50 stores 80. A wider column is then asked for 50, which
          // SetWidth raises back to 80.
          maxWidth = value == 0 || value >= MinWidth ? value : MinWidth;
          if (value != 0)
          {
            if (Width > maxWidth)
            {
              Width = value;
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the column should fill all available free space in the end of a treeview.
    /// </summary>
    [Description("Gets or sets a value indicating whether the column should fill all available free space in the end of a treeview.")]
    [Category("Appearance")]
    [DefaultValue(false)]
    public bool FillFreeSpace
    {
      get => fillFreeSpace;
      set
      {
        if (fillFreeSpace != value)
        {
          // FillFreeSpace, AutoSize and Resizable constrain each other. Filling and auto-sizing
          // both require Resizable and exclude each other, and a conflicting request is dropped
          // without notice.
          if (value)
          {
            if (!Resizable || AutoSize)
            {
              return;
            }
          }
          fillFreeSpace = value;
          InvalidateColumnStyle(ColumnAction.FillFreeSpace, null, false);
        }
      }
    }

    /// <summary>
    /// Gets or sets the object that's contains additional data related to the column.
    /// </summary>
    [Description("Gets or sets the object that's contains additional data related to the column.")]
    [DefaultValue(null)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object Tag
    {
      get => tag;
      set => tag = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the column is visible.
    /// </summary>
    [Description("Gets or sets a value indicating whether the column is visible.")]
    [DefaultValue(true)]
    [Category("Appearance")]
    public bool Visible
    {
      get => visible;
      set
      {
        if (visible != value)
        {
          visible = value;
          InvalidateColumnStyle(ColumnAction.Visibility, null, false);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the column header can react to the mouse clicks.
    /// </summary>
    [Description("Gets or sets a value indicating whether the column header can react to the mouse clicks.")]
    [DefaultValue(true)]
    [Category("Behavior")]
    public bool Clickable
    {
      get => clickable;
      set => clickable = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the column will change the appearance when mouse is moving over the header.
    /// </summary>
    [Description("Gets or sets a value indicating whether the column will change the appearance when mouse is moving over the header.")]
    [DefaultValue(true)]
    [Category("Behavior")]
    public bool Hoverable
    {
      get => hoverable;
      set
      {
        if (hoverable != value)
        {
          hoverable = value;
          InvalidateColumnStyle();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether an user can drag this column by mouse.
    /// </summary>
    [Description("Gets or sets a value indicating whether an user can drag this column by mouse.")]
    [DefaultValue(true)]
    [Category("Behavior")]
    public bool Draggable
    {
      get => draggable;
      set => draggable = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the column can change width.
    /// </summary>
    [Description("Gets or sets a value indicating whether the column can change width.")]
    [DefaultValue(true)]
    [Category("Behavior")]
    public bool Resizable
    {
      get => resizable;
      set
      {
        if (resizable != value)
        {
          if (!value)
          {
            // Resizable cannot be turned off while the column auto-sizes or fills free space.
            if (AutoSize || FillFreeSpace)
            {
              return;
            }
          }
          resizable = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to auto calculate the column width  according to a column content.
    /// </summary>
    [Description("Gets or sets a value indicating whether to auto calculate the column width  according to a column content.")]
    [Category("Content")]
    [DefaultValue(false)]
    public bool AutoSize
    {
      get => autoSize;
      set
      {
        if (autoSize != value)
        {
          if (value)
          {
            // AutoSize cannot be turned on for a non-resizable column or one that fills free
            // space.
            if (!Resizable || FillFreeSpace)
            {
              return;
            }
          }
          autoSize = value;
          InvalidateColumnStyle(ColumnAction.AutoSize, null, false);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the column can change sort order of the data shown in this column and participate in the treeview sorting process.
    /// </summary>
    [Description("Gets or sets a value indicating whether the column can change sort order of the data shown in this column and participate in the treeview sorting process.")]
    [DefaultValue(true)]
    [Category("Behavior")]
    public bool Sortable
    {
      get => canSort;
      set
      {
        if (canSort != value)
        {
          // Sorting can only be switched off while three-state sorting is allowed, because
          // switching it off forces the order to None. In two-state mode the request is silently
          // ignored.
          if (value || ThreeStateSortOrder)
          {
            canSort = value;
            if (!value)
            {
              if (SortOrder != SortOrder.None)
              {
                // This writes the field directly, so SortOrderChanging is not raised and
                // PreviousSortOrder is not updated.
                sortOrder = SortOrder.None;
                InvalidateColumnStyle(ColumnAction.SortOrder, null, false);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the sort order of the data shown in this column.
    /// </summary>
    [Description("Gets or sets the sort order of the data shown in this column.")]
    [Category("Behavior")]
    public SortOrder SortOrder
    {
      get => sortOrder;
      set
      {
        bool cancel = false;

        if (sortOrder != value)
        {
          if (Sortable)
          {
            if (ThreeStateSortOrder || value != SortOrder.None)
            {
              // The handler may rewrite value or cancel the change. The check is repeated
              // afterwards because the handler can set value back to the current order, which then
              // counts as no change.
              SortOrderChanging?.Invoke(this, ref value, ref cancel);

              if (!cancel && sortOrder != value)
              {
                // PreviousSortOrder is written only when a change is actually applied, so a
                // cancelled or no-op request leaves it untouched.
                PreviousSortOrder = sortOrder;
                sortOrder = value;
                InvalidateColumnStyle(ColumnAction.SortOrder, null, false);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Determines whether the SortOrder property will be serialized to a string literal in the InitializeComponent code.
    /// </summary>
    /// <returns><b>true</b> if the SortOrder property will be serialized; <b>false</b> otherwise.</returns>
    private bool ShouldSerializeSortOrder() => SortOrder != SortOrder.None;

    /// <summary>
    /// Gets or sets a value indicating whether the column can have three (ascending, descending, none) or two (ascending, descending) sort orders.
    /// </summary>
    [Description("Gets or sets a value indicating whether the column can have three (ascending, descending, none) or two (ascending, descending) sort orders.")]
    [DefaultValue(true)]
    [Category("Behavior")]
    public bool ThreeStateSortOrder
    {
      get => threeStateSortOrder;
      set
      {
        if (threeStateSortOrder != value)
        {
          threeStateSortOrder = value;
          if (!value)
          {
            if (SortOrder == SortOrder.None)
            {
              // Leaving three-state mode promotes None to Ascending through the public setter, so
              // SortOrderChanging is raised and may cancel. PreviousSortOrder is set to Ascending
              // either way, even if the setter made no change.
              SortOrder = SortOrder.Ascending;
              PreviousSortOrder = SortOrder.Ascending;
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets the column displayed after this one.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TreeColumn NextVisible => collection?.FindAdjacentColumn(this, true, true);

    /// <summary>
    /// Gets the column displayed before this one.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TreeColumn PreviousVisible => collection?.FindAdjacentColumn(this, false, true);

    /// <summary>
    /// Gets the very first next nested column.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TreeColumn NextSibling => collection?.FindAdjacentColumn(this, true, false);

    /// <summary>
    /// Gets the very first previous nested column.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TreeColumn PreviousSibling => collection?.FindAdjacentColumn(this, false, false);

    /// <summary>
    /// Gets the column style.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Gets the column style.")]
    [Category("Appearance")]
    public ColumnStyle Style => style;

    /// <summary>
    /// Gets the column horizontal bounds in the treeview column header.
    /// </summary>
    [Browsable(false)]
    public ObjectBounds Bounds => collection.GetBounds(this);

    /// <summary>
    /// Gets or sets a value indicating whether to show this column in the context menu to allow user to quickly hide or show it in the run-time.
    /// </summary>
    [Description("Gets or sets a value indicating whether to show this column in the context menu to allow user to quickly hide or show it in the run-time.")]
    [Category("Behavior")]
    [DefaultValue(true)]
    public bool ShowInContextMenu
    {
      get => showInContextMenu;
      set => showInContextMenu = value;
    }

    /// <summary>
    /// Gets the column controls displayed in the column header.
    /// </summary>
    [Description("Gets the column controls displayed in the column header.")]
    [Category("Header")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("QuataVik.FlexibleTreeView.Design.Editors.ColumnControlCollectionEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
    public TreeColumnControlCollection Controls => controls;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Returns the text representation of this column.
    /// </summary>
    /// <returns>The text representation of this column.</returns>
    public override string ToString() => Name;

    private void InvalidateStyle(object sender, EventArgs e) => InvalidateColumnStyle();

    private void InvalidateColumnStyle(ColumnAction type, object value, bool preInvalidate)
    {
      // Without a listener, property and style changes update only this object.
      if (ChangeListener != null)
      {
        ChangeListener(this, type, value, preInvalidate);
      }
    }

    /// <summary>
    /// default(ColumnAction) is used for changes that need only a repaint rather than a specific
    /// action.
    /// </summary>
    private void InvalidateColumnStyle() => InvalidateColumnStyle(default(ColumnAction), null, false);

    /// <summary>
    /// Attach this column to specified treeview
    /// </summary>
    /// <param name="treeview">The treeview to add this column to.</param>
    /// <returns>This column.</returns>
    public TreeColumn AttachTo(FlexibleTreeView treeview)
    {
      // Returns this column so the call can be chained.
      treeview.Columns.Add(this);
      return this;
    }

    internal TreeColumnCollection GetCollection() => collection;

    internal void AttachCollection(TreeColumnCollection collection)
    {
      this.collection = collection;
    }

    internal void Draw(ColumnContext columnContext, DrawContext context)
    {
      #region precond

      // If column has zero width, we have nothing to do here
      if (context.Bounds.Width == 0)
      {
        return;
      }

      #endregion precond

      // The drawing steps below shrink and offset context.Bounds and the clip. Both are restored
      // afterwards so the caller gets the full column rectangle back.
      context.SaveCurrentBounds();
      context.SaveCurrentClip();

      // The order matters. The background fills the whole column, the header controls then take
      // their widths from the edges, and the content uses what is left.
      DrawColumn(this, columnContext, context);
      DrawColumnControls(context, columnContext);
      DrawColumnContent(columnContext, context);

      context.RestoreClip();
      context.RestoreBounds();
    }

    private void DrawColumnContent(ColumnContext columnContext, DrawContext context)
    {
      #region preconds

      // The header controls may already have used up the whole width.
      if (context.Bounds.Width <= 0)
      {
        return;
      }

      #endregion preconds

      // Two pixels of padding are kept on each side. For example, X 0 and Width 100 become X 2 and
      // Width 96.
      context.Bounds.X += 2;
      context.Bounds.Width -= 4;
      context.SetClipFromBounds(false);

      Size headerSortMarkSize = Size.Empty;
      eVisualElement headerSortMarkVisual = eVisualElement.PlusMinusExpanded;

      if (columnContext.ShowSortMark)
      {
        if (SortOrder != SortOrder.None)
        {
          // draw sort mark and measure it
          headerSortMarkVisual = SortOrder == SortOrder.Ascending ? eVisualElement.ColumnSortUp : eVisualElement.ColumnSortDown;
          headerSortMarkSize = context.Treeview.ThemeManager.MeasureVisualElement(headerSortMarkVisual, context);
          // The sort mark's width plus a two-pixel gap is reserved on the right before the image
          // and text are laid out.
          context.Bounds.Width -= (headerSortMarkSize.Width + 2);
        }
      }

      // This is captured after the sort mark is reserved but before the image narrows the bounds,
      // so it marks where the sort mark starts.
      int sortMarkX = context.Bounds.Right;

      // The image is skipped when the sort mark or controls leave no room.
      if (Image != null && context.Bounds.Width > 0)
      {
        // draw image and restrict bounds
        DrawImage(context);
      }

      if (context.Bounds.Width > 0)
      {
        // draw text
        DrawHeaderText(columnContext, context);
      }

      if (columnContext.ShowSortMark && SortOrder != SortOrder.None)
      {
        // draw sort mark
        context.Bounds.Offset(sortMarkX - context.Bounds.X, (context.Treeview.GetColumnHeaderSpace() - headerSortMarkSize.Height) / 2);
        context.Bounds.Size = headerSortMarkSize;
        context.Treeview.ThemeManager.DrawVisualElement(null, headerSortMarkVisual, context, ref context.Bounds);
      }
    }

    private void DrawColumnControls(DrawContext context, ColumnContext columnContext)
    {
      #region preconds

      if (Controls.Count == 0)
      {
        return;
      }

      #endregion preconds

      foreach (TreeColumnControl columnControl in Controls)
      {
        // Stops at the first control that leaves no width, so later controls are not drawn.
        if (!DrawControl(columnControl, context, columnContext))
        {
          break;
        }
      }
    }

    private static bool DrawControl(TreeColumnControl columnControl, DrawContext context, ColumnContext columnContext)
    {
      // Rectangle is a struct, so this is a copy that becomes the remaining content area only at
      // the end.
      Rectangle bounds = context.Bounds;

      #region preconds

      if (bounds.Width <= 0)
      {
        return false;
      }

      #endregion preconds

      int columnControlWidth = columnControl.Width;

      Rectangle tempBounds = context.Bounds;
      tempBounds.Width = columnControlWidth;

      bounds.Width -= columnControlWidth;

      // Left-aligned controls take width from the left edge, others from the right. For example,
      // with X 0 and Width 100, a right control 20 wide is drawn at X 80 and leaves Width 80.
      if (columnControl.Align == eHorizontalAlignment.Left)
      {
        bounds.X += columnControlWidth;
      }
      else
      {
        tempBounds.X = bounds.Right;
      }

      context.Bounds = tempBounds;
      context.SetClipFromBounds(false);
      columnControl.Draw(context, columnContext);

      context.Bounds = bounds;
      // Returns false once nothing is left, which ends the loop in DrawColumnControls.
      return bounds.Width > 0;
    }

    internal static void DrawColumn(TreeColumn column, ColumnContext columnContext, DrawContext context)
    {
      eVisualElement element = GetColumnVisual(columnContext);
      DrawBackground(column, context, element);
    }

    /// <summary>
    /// Draws the column background visual element, applying the column style when a column is given.
    /// </summary>
    internal static void DrawBackground(TreeColumn column, DrawContext context, eVisualElement element)
    {
      // A null column draws the plain theme element. Otherwise the column style is registered on
      // the context only for this one call, and unregistered in finally even if drawing throws.
      if (column != null)
      {
        column.Style.RegisterDrawProxy(context);
      }

      try
      {
        context.Treeview.ThemeManager.DrawVisualElement(null, element, context, ref context.Bounds);
      }
      finally
      {
        if (column != null)
        {
          column.Style.UnregisterDrawProxy(context);
        }
      }
    }

    private static eVisualElement GetColumnVisual(ColumnContext columnContext)
    {
      switch (columnContext.VisualState)
      {
        case eColumnVisualState.Hot:
          return eVisualElement.ColumnBackgroundHot;

        case eColumnVisualState.Pressed:
          return eVisualElement.ColumnBackgroundPressed;
      }
      // Any state other than Hot or Pressed uses the normal background.
      return eVisualElement.ColumnBackgroundNormal;
    }

    /// <summary>
    /// Measures and draw the column header text. (<see cref="Text"/> property)
    /// </summary>
    /// <param name="columnContext">The context of this column.</param>
    /// <param name="context">The grapchics context to draw.</param>
    protected virtual void DrawHeaderText(ColumnContext columnContext, DrawContext context)
    {
      #region preconds

      if (string.IsNullOrEmpty(Text))
      {
        return;
      }

      #endregion preconds

      eColor txtColor;
      switch (columnContext.VisualState)
      {
        case eColumnVisualState.Hot:
          txtColor = eColor.ColumnHeaderTextEnabledHot;
          break;

        case eColumnVisualState.Pressed:
          txtColor = eColor.ColumnHeaderTextEnabledPressed;
          break;

        default:
          txtColor = context.IsEnabled ? eColor.ColumnHeaderTextEnabled : eColor.ColumnHeaderTextDisabled;
          break;
      }

      Style.RegisterDrawProxy(context);

      // The shared StringFormat leaves this method with the horizontal alignment it had on entry,
      // whatever happens during the call.
      StringAlignment textAlignment = sfHeaderText.Alignment;
      try
      {
        eTextOptions textOptions = SupportHtml ? eTextOptions.SupportHtml : eTextOptions.None;
        // The same option rules are repeated in DrawTextBounds. Keep them identical so the text
        // that is hit-tested is laid out as it is drawn.
        if (context.Treeview.GetNodeEditor() is ColumnHeaderBehavior)
        {
          textOptions |= eTextOptions.HighlightTag;
        }

        // A null Font falls back to the context's default font.
        TextLayoutHelper.DrawTextInBounds(this.Text, context, Font ?? context.DefaultFont, context.GetColor(txtColor), sfHeaderText, textOptions);
      }
      finally
      {
        sfHeaderText.Alignment = textAlignment;
        Style.UnregisterDrawProxy(context);
      }
    }

    /// <summary>
    /// Draws the column header image. (<see cref="Image"/> property)
    /// </summary>
    /// <param name="context">The grapchics context to draw.</param>
    protected virtual void DrawImage(DrawContext context)
    {
      Image image = this.Image;

      #region preconds

      if (image == null)
      {
        return;
      }

      #endregion preconds

      // imgY needs an initial value because the vertical switch has no default branch. imgX is
      // assigned on every path.
      int imgY = -1, imgX;
      // Align the image horizontally

      Rectangle imageBounds = context.Bounds;
      switch (ImageAlign)
      {
        case eColumnImageAlign.Center:
          // Centering is clamped to the left edge when the image is wider than the bounds. For
          // example, Width 50 and a 16 px image give X + 17.
          imgX = imageBounds.X + Math.Max((imageBounds.Width - image.Width) / 2, 0);
          break;

        case eColumnImageAlign.Right:
          imgX = imageBounds.Right - image.Width;
          break;

        default:
          imgX = imageBounds.X;
          break;
      }
      // Align the image vertically
      VerticalAlignment contentVertAlignment = GraphicsHelper.ContentAlignmentToVerticalAlignment(TextAlign);
      switch (contentVertAlignment)
      {
        case VerticalAlignment.Bottom:
          imgY = imageBounds.Bottom - image.Height;

          break;

        case VerticalAlignment.Center:
          imgY = imageBounds.Y + (imageBounds.Height - image.Height) / 2;

          break;

        case VerticalAlignment.Top:
          imgY = imageBounds.Y;

          break;
      }

      // Draw the image
      GraphicsHelper.DrawImage(context, image, imgX, imgY, image.Width, image.Height);
      // Resize column content bounds

      switch (ImageAlign)
      {
        case eColumnImageAlign.Left:
          // A left image takes its width plus a one-pixel gap from the text area. A right image
          // only narrows it, and a centred one leaves it unchanged.
          context.Bounds.X += image.Width + 1;
          context.Bounds.Width -= image.Width + 1;
          break;

        case eColumnImageAlign.Right:
          context.Bounds.Width -= image.Width + 1;
          break;
      }
    }

    /// <summary>
    /// Clamps to MinWidth first and then to a non-zero MaxWidth, so MaxWidth wins if the limits
    /// conflict. For example, with limits 40 and 200, 10 becomes 40 and 300 becomes 200. Listeners
    /// are notified only when the stored width actually changes.
    /// </summary>
    internal void SetWidth(int value)
    {
      if (value < MinWidth)
      {
        value = MinWidth;
      }
      if (MaxWidth > 0 && value > MaxWidth)
      {
        value = MaxWidth;
      }
      if (width != value)
      {
        width = value;
        InvalidateColumnStyle(ColumnAction.Width, null, false);
      }
    }

    /// <summary>
    /// Gets tooltip for the column if the column header text is truncated (not all text can fit).
    /// </summary>
    /// <param name="columnContext">The drawing context of the column.</param>
    /// <param name="drawContext">The drawing context of the treeview.</param>
    /// <returns>Returns a tooltip text for the column.</returns>
    protected internal virtual string GetTooltipText(ColumnContext columnContext, DrawContext drawContext)
    {
      // Returns the full text even when nothing is truncated. Overrides can narrow this.
      return this.Text;
    }

    /// <summary>
    /// Both limits are stored as given, with no clamping against each other or the current width
    /// and no notification.
    /// </summary>
    internal void SetWidthLimits(int minWidth, int maxWidth)
    {
      this.minWidth = minWidth;
      this.maxWidth = maxWidth;
    }

    /// <summary>
    /// This repeats the padding, image and sort-mark reductions of DrawColumnContent to find the
    /// text area. Changes to one need the same change here.
    /// </summary>
    private void DrawTextBounds(DrawContext context)
    {
      ColumnContext columnContext = context.Treeview.GetColumnContext(this);
      context.Bounds.X += 2;
      context.Bounds.Width -= 4;

      if (Image != null)
      {
        switch (ImageAlign)
        {
          case eColumnImageAlign.Left:
            context.Bounds.X += Image.Width + 1;
            context.Bounds.Width -= Image.Width + 1;
            break;

          case eColumnImageAlign.Right:
            context.Bounds.Width -= Image.Width + 1;
            break;
        }
      }

      if (columnContext.ShowSortMark && SortOrder != SortOrder.None)
      {
        eVisualElement headerSortMarkVisual = SortOrder == SortOrder.Ascending ? eVisualElement.ColumnSortUp : eVisualElement.ColumnSortDown;
        Size headerSortMarkSize = context.Treeview.ThemeManager.MeasureVisualElement(headerSortMarkVisual, context);
        context.Bounds.Width -= (headerSortMarkSize.Width + 2);
      }

      eTextOptions textOptions = SupportHtml ? eTextOptions.SupportHtml : eTextOptions.None;
      if (context.Treeview.GetNodeEditor() is ColumnHeaderBehavior)
      {
        textOptions |= eTextOptions.HighlightTag;
      }

      TextLayoutHelper.FitTextBounds(Text, context, ref context.Bounds, Font ?? context.DefaultFont, sfHeaderText, textOptions);
    }

    internal HtmlTextTag CreateHtmlText(DrawContext context)
    {
      if (!SupportHtml)
      {
        return null;
      }

      // This overwrites the context bounds with the header rectangle and needs the column to be in
      // a collection.
      context.Bounds = collection.GetHeaderRectangle(this);
      DrawTextBounds(context);

      // Null when padding, image and sort mark leave no room for text.
      if (context.Bounds.Width <= 0 || context.Bounds.Height <= 0)
      {
        return null;
      }

      return HtmlTextHelper.HitTestTag(this.Text, context, Font ?? context.DefaultFont, sfHeaderText, eTextOptions.SupportHtml);
    }

    internal TreeColumnControl GetControlAt(int x)
    {
      #region preconds

      if (Controls.Count == 0)
      {
        return null;
      }

      #endregion preconds

      // x is relative to the column's left edge and uses the reported Width, with the same edge
      // layout as DrawControl. For example, with Width 100 and right controls 20 and 16 wide, the
      // first covers 80..99 and the second 64..79.
      int left = 0, right = Width;
      foreach (TreeColumnControl columnControl in Controls)
      {
        int columnControlWidth = columnControl.Width;
        if (columnControl.Align == eHorizontalAlignment.Left)
        {
          if (x >= left && x < left + columnControlWidth)
          {
            return columnControl;
          }

          left += columnControlWidth;
        }
        else
        {
          if (x < right && x >= right - columnControlWidth)
          {
            return columnControl;
          }

          right -= columnControlWidth;
        }
      }
      return null;
    }

    internal ObjectBounds GetControlBounds(TreeColumnControl control)
    {
      #region preconds
      if (Controls.Count == 0)
      {
        return ObjectBounds.Empty;
      }

      #endregion preconds

      int left = 0;
      int right = Width;
      foreach (TreeColumnControl item in Controls)
      {
        int width = item.Width;
        if (item.Align == eHorizontalAlignment.Left)
        {
          if (item == control)
          {
            return new ObjectBounds(left, width);
          }
          left += width;
        }
        else
        {
          // For right-aligned controls the edge moves before the match, so the returned start is
          // the control's left side.
          right -= width;
          if (item == control)
          {
            return new ObjectBounds(right, width);
          }
        }
      }

      return ObjectBounds.Empty;
    }
    #endregion Methods
  }
}
