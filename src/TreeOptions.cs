/*
 * Groups the tree view's settings into eight option objects that code and the Windows Forms
 * designer reach through the TreeOptions properties. The TreeOptions constructor builds every
 * group from the one BitFlags argument it receives. Nearly every setting is then read and written
 * through that argument using a 64-bit mask constant; only SmartVerticalScroll keeps its own
 * field. Boolean options go through the indexer or through QueryBit and RaiseBitAssigned. Enum and
 * integer options go through RaiseBitMapped and RaiseBitsCombined with casts on both sides. Each
 * mask in this file is a single bit, and no two properties here share one.
 */
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView
{
    using System.Xml.Serialization;
    using System.Drawing.Drawing2D;
    using System.ComponentModel;
    using System.Diagnostics;

    /// <summary>
    /// Root of the options tree: it holds no setting itself and only hands out the eight group
    /// objects created in its constructor, each exposed as a getter-only property.
    /// </summary>
    public class TreeOptions
    {
        /// <summary>
        /// Each group field is readonly and hidden from debugger variable windows by
        /// DebuggerBrowsable Never, so the debugger lists each group once, under its public
        /// property, rather than twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ColumnOptions _columnOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly NodeOptions _nodeOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly NodeControlOptions _nodeControlOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SelectionOptions _selectionOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly AppearanceOptions _appearanceOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly BehaviorOptions _behaviorOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SortingOptions _sortingOptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SummaryOptions _summaryOptions;

        /// <summary>
        /// Internal, so only this assembly can build the options. The same PS argument goes to all
        /// eight group constructors, which just store it. The order of these assignments does not
        /// matter, because no group constructor reads another group.
        /// </summary>
        internal TreeOptions(BitFlags PS)
        {
            _columnOptions = new ColumnOptions(PS);
            _nodeOptions = new NodeOptions(PS);
            _nodeControlOptions = new NodeControlOptions(PS);
            _selectionOptions = new SelectionOptions(PS);
            _appearanceOptions = new AppearanceOptions(PS);
            _behaviorOptions = new BehaviorOptions(PS);
            _sortingOptions = new SortingOptions(PS);
            _summaryOptions = new SummaryOptions(PS);
        }

        /// <summary>
        /// ExpandableObjectConverter lets the property grid unfold this group into its individual
        /// settings. DesignerSerializationVisibility.Content makes the designer write out the
        /// group's own settings, since the property has no setter. The same three attributes repeat
        /// on each group property below.
        /// </summary>
        [Description("Gets a column options list.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ColumnOptions Column
        {
            // Returns the same object on every call, because the field is readonly and assigned
            // once in the constructor.
            get { return _columnOptions; }
        }

        [Description("Gets a node options list.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NodeOptions Node
        {
            get { return _nodeOptions; }
        }

        [Description("Gets a node control options list.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NodeControlOptions NodeControl
        {
            get { return _nodeControlOptions; }
        }

        [Description("Gets options of the treeview's nodes selection.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SelectionOptions Selection
        {
            get { return _selectionOptions; }
        }

        [Description("Gets the treeview appearance options.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AppearanceOptions Appearance
        {
            get { return _appearanceOptions; }
        }

        [Description("Gets the treeview behavior options.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BehaviorOptions Behavior
        {
            get { return _behaviorOptions; }
        }

        [Description("Gets options of the treeview's content sorting.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SortingOptions Sorting
        {
            get { return _sortingOptions; }
        }

        [Description("Gets treeview summaries options.")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SummaryOptions Summary
        {
            get { return _summaryOptions; }
        }

        #region Nested Options Classes

        /// <summary>Provides subset of options with UI consistency and interactivity features.</summary>
        public class AppearanceOptions
        {
            /// <summary>
            /// Keeps the BitFlags passed in by TreeOptions; every option in this group is a boolean
            /// that reads and writes one bit through the PS indexer.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly BitFlags PS;

            /// <summary>
            /// Internal, so instances come only from the TreeOptions constructor and callers cannot
            /// build a group around some other BitFlags.
            /// </summary>
            internal AppearanceOptions(BitFlags PS)
            {
                this.PS = PS;
            }

            /// <summary>
            /// DefaultValue only tells the designer and property grid which value needs no
            /// serialization and what Reset returns to. It does not set the bit, so the starting
            /// value is whatever PS holds when it is handed in.
            /// </summary>
            [Description("Gets or sets a value indicating whether to show the plus-minus sign for root nodes.")]
            [DefaultValue(true)]
            public bool ShowRootPlusMinus
            {
                // The mask 0x200000000 is bit 33 (2^33). Getter and setter must use the identical
                // constant, or a written value would be read back from a different bit.
                get { return PS[0x200000000UL]; }
                set { PS[0x200000000UL] = value; }
            }

            /// <summary>
            /// Root and non-root plus-minus signs use separate bits (33 and 13), so either can be
            /// turned off without the other.
            /// </summary>
            [Description("Gets or sets a value indicating whether to show the plus-minus sign for non-root nodes.")]
            [DefaultValue(true)]
            public bool ShowChildPlusMinus
            {
                get { return PS[0x2000UL]; }
                set { PS[0x2000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to show lines between nodes.")]
            [DefaultValue(true)]
            public bool ShowLines
            {
                get { return PS[0x1000UL]; }
                set { PS[0x1000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to show every node's bounds as horizontal lines.")]
            [DefaultValue(false)]
            public bool ShowHorzLines
            {
                // Horizontal node bounds sit here on bit 7, while the matching vertical column
                // lines are ShowVertLines in ColumnOptions on bit 3; the two are switched
                // independently.
                get { return PS[0x80UL]; }
                set { PS[0x80UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to anti-alias treeview's text content.")]
            [DefaultValue(false)]
            public bool AntiAlias
            {
                get { return PS[0x8000UL]; }
                set { PS[0x8000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to show the horizontal scroll bar.")]
            [DefaultValue(true)]
            public bool ShowHorzScroll
            {
                // The two scroll bar options use adjacent but separate bits, 17 and 18, so each
                // bar is controlled on its own.
                get { return PS[0x20000UL]; }
                set { PS[0x20000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to show the vertical scroll bar.")]
            [DefaultValue(true)]
            public bool ShowVertScroll
            {
                get { return PS[0x40000UL]; }
                set { PS[0x40000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether even and odd rows are painted using different background colors.")]
            [DefaultValue(false)]
            public bool HighlightOddEvenRows
            {
                get { return PS[0x80000UL]; }
                set { PS[0x80000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to gray scale images when the treeview or node is disabled.")]
            [DefaultValue(false)]
            public bool GrayscaleWhenDisabled
            {
                get { return PS[0x100000UL]; }
                set { PS[0x100000UL] = value; }
            }
        }

        /// <summary>Provides subset of options with built-in behaviors.</summary>
        public class BehaviorOptions
        {
            /// <summary>
            /// Keeps the BitFlags for ScrollByWheel; the other setting in this group does not use
            /// it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly BitFlags PS;
            /// <summary>
            /// Unlike every other setting in this file, this mode is held in a plain field of this
            /// object and not in PS. Each new BehaviorOptions therefore starts at OnScroll, and
            /// nothing written to PS changes it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Enums.eSmartVerticalScrollMode _sSVScrollMode = Enums.eSmartVerticalScrollMode.OnScroll;

            internal BehaviorOptions(BitFlags PS)
            {
                this.PS = PS;
            }

            [Description("Gets or sets a value indicating whether to scroll treeview's content by the mouse wheel.")]
            [DefaultValue(true)]
            public bool ScrollByWheel
            {
                // Wheel scrolling is bit 21 (0x200000).
                get { return PS[0x200000UL]; }
                set { PS[0x200000UL] = value; }
            }

            /// <summary>
            /// There is no DefaultValue attribute here; the designer decides whether to persist
            /// this property through ShouldSerializeSmartVerticalScroll below.
            /// </summary>
            [Description("Gets or sets a value indicating whether to auto-scroll the treeview horizontally to a most left node when it scrolls vertically.")]
            public Enums.eSmartVerticalScrollMode SmartVerticalScroll
            {
                get { return _sSVScrollMode; }
                set { _sSVScrollMode = value; }
            }
            /// <summary>
            /// The component model finds this method by name through the ShouldSerialize plus
            /// property-name convention, even though it is private. Returning false for OnScroll
            /// keeps the default out of designer code. This matches the field initializer, so
            /// changing either one means changing the other.
            /// </summary>
            private bool ShouldSerializeSmartVerticalScroll() { return SmartVerticalScroll != Enums.eSmartVerticalScrollMode.OnScroll; }
        }

        /// <summary>Provides subset of options with columns UI consistency and interactivity features.</summary>
        public class ColumnOptions
        {
            /// <summary>
            /// Keeps the BitFlags; all five column options are booleans on bits 0 to 3 and bit 36.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly BitFlags PS;

            internal ColumnOptions(BitFlags PS)
            {
                this.PS = PS;
            }

            [Description("Gets or sets a value indicating whether to show columns header.")]
            [DefaultValue(true)]
            public bool ShowColumnHeader
            {
                get { return PS[0x4UL]; }
                set { PS[0x4UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to show column's sort order arrow on the header.")]
            [DefaultValue(true)]
            public bool ShowSortArrow
            {
                // The sort arrow uses the lowest bit, 0x1.
                get { return PS[0x1UL]; }
                set { PS[0x1UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to auto-calculate column width to fit all columns in the treeview width.")]
            [DefaultValue(false)]
            public bool AutoFitColumns {
                // Auto-fit uses bit 1 (0x2), next to the sort arrow and header bits.
                get { return PS[0x2UL]; }
                set { PS[0x2UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to show column bounds as a vertical lines over nodes.")]
            [DefaultValue(false)]
            public bool ShowVertLines
            {
                get { return PS[0x8UL]; }
                set { PS[0x8UL] = value; }
            }

            /// <summary>
            /// Shares its name with SummaryOptions.ShowContextMenu but uses bit 36 rather than bit
            /// 38. The column header menu and the summary menu are therefore enabled separately.
            /// </summary>
            [Description("Gets or sets a value indicating whether to show column's context menu when user clicks the right mouse button on the column header.")]
            [DefaultValue(true)]
            public bool ShowContextMenu
            {
                get { return PS[0x1000000000UL]; }
                set { PS[0x1000000000UL] = value; }
            }
        }

        /// <summary>Provides subset of options that control the node controls.</summary>
        public class NodeControlOptions
        {
            /// <summary>
            /// Keeps the BitFlags for one enum setting and one boolean.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly BitFlags PS;

            internal NodeControlOptions(BitFlags PS)
            {
                this.PS = PS;
            }

            [Description("Gets or sets the node controls filter mode which allows you to control the node control's visibility within each node using the NodeControlFilter.")]
            public NodeControls.eNodeControlFilterMode NodeControlFilterMode
            {
                // Reads by passing the mask 0x4000000 (bit 26) to RaiseBitMapped and casting the
                // ulong result to the enum. The setter passes the same mask and the enum's numeric
                // value as a ulong to RaiseBitsCombined. What those calls do with the mask is up
                // to BitFlags, so both accessors must keep the same mask.
                get { return (NodeControls.eNodeControlFilterMode)PS.RaiseBitMapped(0x4000000UL); }
                set { PS.RaiseBitsCombined(0x4000000UL, (ulong)value); }
            }
            /// <summary>
            /// Disabled is treated as the default, so the designer writes this property only when
            /// another filter mode is chosen.
            /// </summary>
            private bool ShouldSerializeNodeControlFilterMode() { return NodeControlFilterMode != NodeControls.eNodeControlFilterMode.Disabled; }

            [Description("Gets or sets a value indicating whether to raise the NodeControlColumnSpan treeview event every time the node control need to span columns or use the ColumnSpan node control property value instead.")]
            [DefaultValue(false)]
            public bool DynamicColumnSpan
            {
                // Bit 40 (0x10000000000).
                get { return PS[0x10000000000UL]; }
                set { PS[0x10000000000UL] = value; }
            }
        }

        /// <summary>Provides subset of options that control the nodes visibility and updating.</summary>
        public class NodeOptions
        {
            /// <summary>
            /// Keeps the BitFlags; this group mixes booleans, three enums, an int and a DashStyle,
            /// all stored through PS.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly BitFlags PS;

            internal NodeOptions(BitFlags PS)
            {
                this.PS = PS;
            }

            [Description("Gets or sets the nodes visibility filtering mode across whole treeview.")]
            public Nodes.eNodeFilterMode FilterMode
            {
                // Same enum pattern as NodeControlFilterMode, on the mask 0x40000000000 (bit 42).
                get { return (Nodes.eNodeFilterMode)PS.RaiseBitMapped(0x40000000000UL); }
                set { PS.RaiseBitsCombined(0x40000000000UL, (ulong)value); }
            }
            /// <summary>
            /// Disabled counts as the default for designer serialization.
            /// </summary>
            private bool ShouldSerializeFilterMode() { return FilterMode != Nodes.eNodeFilterMode.Disabled; }

            [Description("Gets or sets a value indicating whether each node height is auto-adjusted to completely display the node content.")]
            [DefaultValue(false)]
            public bool AutoNodeHeight
            {
                // Unlike most booleans here, this one is read with QueryBit and written with
                // RaiseBitAssigned rather than the PS indexer. Both calls take the same mask, 0x20
                // (bit 5).
                get { return PS.QueryBit(0x20UL); }
                set { PS.RaiseBitAssigned(0x20UL, value); }
            }

            [Description("Gets or sets a value indicating whether to keep all treeview nodes always expanded.")]
            [DefaultValue(false)]
            public bool AlwaysExpanded
            {
                // Uses the same QueryBit and RaiseBitAssigned pair as AutoNodeHeight, here on bit
                // 16 (0x10000).
                get { return PS.QueryBit(0x10000UL); }
                set { PS.RaiseBitAssigned(0x10000UL, value); }
            }

            [Description("Gets or sets a value indicating whether to allow expand only one node at a time.")]
            [DefaultValue(false)]
            public bool SingleExpand 
            {
                // Bit 6 (0x40), through the indexer.
                get { return PS[0x40UL]; }
                set { PS[0x40UL] = value; }
            }

            [Description("Gets or sets a value indicating when to auto-expand a node when it was clicked or mouse cursor hover over it.")]
            public Nodes.eNodeExpansionMode AutoExpandMode
            {
                // Expansion mode is stored on the mask 0x8000000 (bit 27); the enum value is cast
                // to ulong on write and back from ulong on read.
                get { return (Nodes.eNodeExpansionMode)PS.RaiseBitMapped(0x8000000UL); }
                set { PS.RaiseBitsCombined(0x8000000UL, (ulong)value); }
            }
            /// <summary>
            /// OnDoubleClick is treated as the default, so the designer writes the property only
            /// for other modes.
            /// </summary>
            private bool ShouldSerializeAutoExpandMode() { return AutoExpandMode != Nodes.eNodeExpansionMode.OnDoubleClick; }

            [Description("Gets or sets the node auto-expansion delay, in milliseconds, if AutoExpandMode is eNodeExpansionMode.OnMouseHover.")]
            [DefaultValue(300)]
            public int AutoExpandDelay
            {
                // Stores an int rather than an enum, on the mask 0x80000000000 (bit 43). The value
                // is widened to ulong on write and cast back to int on read, so 300 goes in as
                // 300UL and reads back as 300. DefaultValue(300) only informs the designer and
                // does not set the delay.
                get { return (int)PS.RaiseBitMapped(0x80000000000UL); }
                set { PS.RaiseBitsCombined(0x80000000000UL, (ulong)value); }
            }

            [Description("Gets or sets a value indicating when to auto-collapse a node when it was clicked or mouse cursor hover over it.")]
            public Nodes.eNodeExpansionMode AutoCollapseMode
            {
                // Mirrors AutoExpandMode on its own mask, 0x10000000 (bit 28), so expansion and
                // collapse modes are kept apart.
                get { return (Nodes.eNodeExpansionMode)PS.RaiseBitMapped(0x10000000UL); }
                set { PS.RaiseBitsCombined(0x10000000UL, (ulong)value); }
            }
            /// <summary>
            /// Like AutoExpandMode, OnDoubleClick counts as the default.
            /// </summary>
            private bool ShouldSerializeAutoCollapseMode() { return AutoCollapseMode != Nodes.eNodeExpansionMode.OnDoubleClick; }

            [Description("Gets or sets a value indicating whether the node's style will be stored in the Style property or requested through NodeStyleGetXXX events in run-time.")]
            [DefaultValue(false)]
            public bool VirtualNodeStyle
            {
                // Bit 8 (0x100).
                get { return PS[0x100UL]; }
                set { PS[0x100UL] = value; }
            }

            [Description("Gets or sets the style of lines between nodes.")]
            public DashStyle LineStyle
            {
                // Stores the numeric value of System.Drawing.Drawing2D.DashStyle on the mask
                // 0x80000000 (bit 31) and casts it back on read.
                get { return (DashStyle)PS.RaiseBitMapped(0x80000000UL); }
                set { PS.RaiseBitsCombined(0x80000000UL, (ulong)value); }
            }
            /// <summary>
            /// Dot counts as the default line style for designer serialization.
            /// </summary>
            private bool ShouldSerializeLineStyle() { return LineStyle != DashStyle.Dot; }

            [Description("Gets or sets a value indicating whether to focus the node when an attached control (using the NodeControlContainer node control) was clicked.")]
            [DefaultValue(true)]
            public bool FocusOnControlClick
            {
                // Bit 37 (0x2000000000).
                get { return PS[0x2000000000UL]; }
                set { PS[0x2000000000UL] = value; }
            }
        }

        /// <summary>Provides subset of options that control the nodes selection.</summary>
        public class SelectionOptions
        {
            /// <summary>
            /// Keeps the BitFlags; this group has six booleans and three enum settings.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly BitFlags PS;

            internal SelectionOptions(BitFlags PS)
            {
                this.PS = PS;
            }

            [Description("Gets or sets a value indicating whether to show the focus rectangle for a selected and focused node.")]
            [DefaultValue(true)]
            public bool ShowFocusRectangle
            {
                // Focus rectangle uses bit 14 (0x4000).
                get { return PS[0x4000UL]; }
                set { PS[0x4000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to validate every node selection and deselection through the SelectionChanging event.")]
            [DefaultValue(false)]
            public bool ValidateNodeSelection
            {
                // Bit 9 (0x200).
                get { return PS[0x200UL]; }
                set { PS[0x200UL] = value; }
            }

            [Description("Gets or sets a value indicating whether an user can start multiple nodes selection by mouse click and drag.")]
            [DefaultValue(true)]
            public bool AllowMultiSelectByMouse
            {
                // Bit 10 (0x400).
                get { return PS[0x400UL]; }
                set { PS[0x400UL] = value; }
            }

            [Description("Gets or sets nodes selection mode.")]
            public Nodes.eNodeSelectionMode SelectionMode
            {
                // Selection mode is stored on the mask 0x1000000 (bit 24).
                get { return (Nodes.eNodeSelectionMode)PS.RaiseBitMapped(0x1000000UL); }
                // The setter first compares with the current mode, so assigning the mode already
                // set makes no RaiseBitsCombined call at all. The other enum setters in this file
                // call it on every assignment.
                set { if (SelectionMode != value) PS.RaiseBitsCombined(0x1000000UL, (ulong)value); }
            }
            /// <summary>
            /// Single counts as the default for designer serialization.
            /// </summary>
            private bool ShouldSerializeSelectionMode() { return SelectionMode != Nodes.eNodeSelectionMode.Single; }

            [Description("Gets or sets a value indicating whether to show the selected highlighted nodes as not highlighted when treeview is not focused.")]
            [DefaultValue(true)]
            public bool HideSelection
            {
                get { return PS[0x800UL]; }
                // Bit 11 (0x800).
                set { PS[0x800UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to allow to deselect the last selected node by mouse click while holding the Control key.")]
            [DefaultValue(true)]
            public bool AllowEmptySelection
            {
                // Bit 23 (0x800000).
                get { return PS[0x800000UL]; }
                set { PS[0x800000UL] = value; }
            }

            [Description("Gets or sets the highlight mode of a focused or hot node.")]
            public Nodes.eNodeHighlightMode HighlightMode
            {
                // Highlight mode is stored on the mask 0x20000000 (bit 29).
                get { return (Nodes.eNodeHighlightMode)PS.RaiseBitMapped(0x20000000UL); }
                set { PS.RaiseBitsCombined(0x20000000UL, (ulong)value); }
            }
            /// <summary>
            /// Partial counts as the default.
            /// </summary>
            private bool ShouldSerializeHighlightMode() { return HighlightMode != Nodes.eNodeHighlightMode.Partial; }

            [Description("Gets or sets a value indicating how a node changes appearance when the mouse hovers over it.")]
            public Enums.eHoverStyle HoverStyle
            {
                // Hover style is stored on the mask 0x40000000 (bit 30), next to HighlightMode but
                // on a separate bit.
                get { return (Enums.eHoverStyle)PS.RaiseBitMapped(0x40000000UL); }
                set { PS.RaiseBitsCombined(0x40000000UL, (ulong)value); }
            }
            /// <summary>
            /// Standard counts as the default hover style.
            /// </summary>
            private bool ShouldSerializeHoverStyle() { return HoverStyle != Enums.eHoverStyle.Standard; }

            [Description("Gets or sets a value indicating whether to autofocus a node when hyperlink was clicked inside that node.")]
            [DefaultValue(true)]
            public bool FocusNodeOnLinkClick
            {
                // Bit 35 (0x800000000).
                get { return PS[0x800000000UL]; }
                set { PS[0x800000000UL] = value; }
            }
        }

        /// <summary>Provides subset of options that control the content and nodes sorting.</summary>
        public class SortingOptions
        {
            /// <summary>
            /// Keeps the BitFlags; all five sorting options are booleans read and written through
            /// the indexer.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly BitFlags PS;

            internal SortingOptions(BitFlags PS)
            {
                this.PS = PS;
            }

            [Description("Gets or sets a value indicating whether to allow to sort nodes by more than one column.")]
            [DefaultValue(true)]
            public bool AllowMultiColumnSort
            {
                // Bit 4 (0x10).
                get { return PS[0x10UL]; }
                set { PS[0x10UL] = value; }
            }

            [Description("Gets or sets a value indicating whether the treeview should auto-sort nodes when a column's sort order changed or delegate it to the external code.")]
            [DefaultValue(false)]
            public bool ManualSort
            {
                // Bit 22 (0x400000).
                get { return PS[0x400000UL]; }
                set { PS[0x400000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to auto re-sort nodes when the treeview's structure or content has changed.")]
            [DefaultValue(false)]
            public bool AutoReSort
            {
                // Bit 34 (0x400000000).
                get { return PS[0x400000000UL]; }
                set { PS[0x400000000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to raise the NodePostCompareAudit event to allow to a user code to change every node compare result when sorting nodes.")]
            [DefaultValue(false)]
            public bool NodePostCompareAudit 
            {
                // Bit 25 (0x2000000).
                get { return PS[0x2000000UL]; }
                set { PS[0x2000000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to always put a 'group' node on top when sorting nodes.")]
            [DefaultValue(false)]
            public bool GroupsAlwaysOnTop
            {
                // Bit 32 (0x100000000), the first of these sorting bits above the low 32.
                get { return PS[0x100000000UL]; }
                set { PS[0x100000000UL] = value; }
            }
        }

        /// <summary>Provides subset of options that control the columns summaries (footers).</summary>
        public class SummaryOptions
        {
            /// <summary>
            /// Keeps the BitFlags; both summary options are booleans on bits 38 and 39.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly BitFlags PS;

            internal SummaryOptions(BitFlags PS)
            {
                this.PS = PS;
            }

            [Description("Gets or sets a value indicating whether to show the summary context menu.")]
            [DefaultValue(true)]
            public bool ShowContextMenu
            {
                // Bit 38 (0x4000000000). It has the same name as ColumnOptions.ShowContextMenu but
                // a different bit, so the two menus are switched independently.
                get { return PS[0x4000000000UL]; }
                set { PS[0x4000000000UL] = value; }
            }

            [Description("Gets or sets a value indicating whether to allow to customize treeview's summaries in run-time using summaries editor.")]
            [DefaultValue(true)]
            public bool AllowCustomize
            {
                // Bit 39 (0x8000000000).
                get { return PS[0x8000000000UL]; }
                set { PS[0x8000000000UL] = value; }
            }
        }
        
        #endregion Nested Options Classes
    }
}
