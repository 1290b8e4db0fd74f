using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.DragDrop;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// <para>Represents a complete TreeView framework. Can be used instead the default .NET TreeView control.</para>
    /// </summary>
    public partial class FlexibleTreeView : Control, IMessageFilter
    {
        #region Public Methods

        #region Properties

        #region Read-Only

        /// <summary>
        /// Gets the bounding rectangle of the displayable area within the treeview control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Rectangle DisplayRectangle => dirtyRect;

        /// <summary>
        /// Gets or sets the bounding rectangle of the displayable area within the treeview control for a single node.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Rectangle NodeDisplayRectangle
        {
            get { return nodeDisplayBounds; }
            set { nodeDisplayBounds = value; }
        }

        /// <summary>
        /// Gets or sets the treeview visual theme manager.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ThemeManager ThemeManager
        {
            // Never returns this control's own null. With no manager of its own, the control
            // follows the shared active manager.
            get { return activeThemeManager ?? ThemeManager.ActiveManager; }
            set
            {
                // Runs before the field changes, so anything it reads still sees the previous
                // manager.
                RaiseTreeEvent();

                // The field is replaced inside the condition, so null is stored too and clears
                // this control's own manager. The getter then falls back to
                // ThemeManager.ActiveManager. Resources are rebuilt only when a non-null manager
                // reports ResourcesCreated as false.
                if ((activeThemeManager = value) != null && !value.ResourcesCreated)
                {
                    value.RecreateResources();
                }

                // Raised only after the new manager and its resources are in place.
                OnThemeManagerChanged();
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the treeview current visual theme.
        /// </summary>
        [Category("Theme")]
        [Description("Gets or sets the treeview current visual theme.")]
        public eVisualTheme Theme
        {
            get
            {
                // Global means no per-control manager, not a specific look. Otherwise the theme is
                // whatever the assigned manager reports.
                return activeThemeManager == null ? eVisualTheme.Global : ThemeManager.SupportedTheme;
            }
            set
            {
                // Skips only when the current manager already supports the requested theme.
                // Setting Global while no manager is assigned still reaches the assignment below
                // and raises the change notifications.
                if (activeThemeManager != null && activeThemeManager.SupportedTheme == value)
                {
                    return;
                }

                ThemeManager themeManager;
                switch (value)
                {
                    case eVisualTheme.Custom:
                        // A Custom theme cannot be created from the enum. A custom manager has to
                        // be assigned through ThemeManager, which then makes Theme report Custom.
                        throw new ArgumentException(Resources.r.eb5581cca715d80034da7ab336b577838);
                    case eVisualTheme.Global:
                        themeManager = null;
                        break;
                    case eVisualTheme.Office2007Blue:
                        themeManager = new Themes.CustomThemes.Office2007.ThemeManagerOffice2007Blue();
                        break;
                    case eVisualTheme.System:
                        themeManager = new Themes.CustomThemes.System.ThemeManagerSystem();
                        break;
                    default:
                        throw new ArgumentException(Resources.r.e6df3c77be66b671c51e9041418ed9ac1);
                }

                // Resources are built here, before assignment. The ThemeManager setter only
                // rebuilds them again if ResourcesCreated is still false.
                themeManager?.RecreateResources();

                ThemeManager = themeManager;
            }
        }
        private bool ShouldSerializeTheme()
        {
            // Global is the state with no manager of its own, so only other themes are written by
            // the designer.
            return Theme != eVisualTheme.Global;
        }

        /// <summary>
        /// Gets the current status of drag-and-drop system.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DragDropState DragDropState => dragDropState;

        /// <summary>
        /// Gets or sets the default node comparer. If null, the built-in node comparison is used.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CompareNodesHandler DefaultNodeComparer
        {
            get
            {
                // Never returns null. Assigning null restores the built-in comparison by sort
                // context.
                return comparer ?? new CompareNodesHandler(CompareNodesBySortContext);
            }
            set
            {
                comparer = value;
            }
        }

        /// <summary>
        /// Gets or sets current vertical scrollbar scroll position.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int VertScrollPos
        {
            get
            {
                // Returns -1 when everything fits and no vertical scrolling is needed.
                return NeedsVerticalScroll() ? DisplayRevision : -1;
            }
            set
            {
                // Assignments are ignored on an empty tree.
                if (!IsEmpty)
                {
                    // Clamps to the range 0 .. ExpandedChildrenCount - 1. With 10 expanded rows,
                    // 25 becomes 9 and -3 becomes 0. Max is applied before Min, so an expanded
                    // count of 0 yields -1.
                    value = Math.Max(0, value);
                    value = Math.Min(value, Root.ExpandedChildrenCount - 1);

                    // The update bracket makes the new position and the scrollbar layout take
                    // effect together.
                    BeginUpdate();
                    DisplayRevision = value;
                    UpdateScrollBarsLayout();
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Occurs when the vertical scrollbar position has changed.
        /// </summary>
        [Description("Occurs when the vertical scrollbar position has changed.")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler VertScrollPosChanged
        {
            add { eventRegistry.AddHandler(EventKey.VertScrollPosChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.VertScrollPosChanged, value); }
        }
        /// <summary>
        /// Occurs when the horizontal scrollbar position has changed.
        /// </summary>
        [Description("Occurs when the horizontal scrollbar position has changed.")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler HorzScrollPosChanged
        {
            add { eventRegistry.AddHandler(EventKey.HorzScrollPosChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.HorzScrollPosChanged, value); }
        }
        /// <summary>
        /// Does nothing when no handler is registered for the key.
        /// </summary>
        internal void RaiseHorzScrollPosChanged()
        {
            TreeEventHandler horzScrollPosChanged = eventRegistry.ResolveHandler<TreeEventHandler>(EventKey.HorzScrollPosChanged);

            if (horzScrollPosChanged == null)
            {
                return;
            }

            horzScrollPosChanged(this);
        }

        /// <summary>
        /// Occurs when the treeview needs to show a text and allows you to localize that text.
        /// </summary>
        [Description("Occurs when the treeview needs to show a text and allows you to localize that text.")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<LocalizeTextEventArgs> LocalizeText
        {
            add { eventRegistry.AddHandler(EventKey.LocalizeText, value); }
            remove { eventRegistry.RemoveHandler(EventKey.LocalizeText, value); }
        }
        /// <summary>
        /// Handlers may change LocalizedText. If it is left null, the caller's default text is
        /// used.
        /// </summary>
        internal string GetLocalizedText(eLocalizableResource queriedTextType, string defaultText)
        {
            TreeEventHandler<LocalizeTextEventArgs> localizeText = eventRegistry.ResolveHandler<TreeEventHandler<LocalizeTextEventArgs>>(EventKey.LocalizeText);

            if (localizeText != null)
            {
                LocalizeTextEventArgs e = new LocalizeTextEventArgs(queriedTextType, defaultText);
                localizeText(this, e);
                return e.LocalizedText ?? defaultText;
            }
            else
            {
                return defaultText;
            }
        }

        /// <summary>
        /// Never implemented.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new ContextMenuStrip ContextMenuStrip
        {
            // Always null, and the setter discards its value. This hides the inherited
            // ContextMenuStrip so it cannot be set through this type.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the control and a mouse button is pressed.
        /// </summary>
        [Description("Occurs when the mouse pointer is over the control and a mouse button is pressed.")]
        [TreeviewPersonalEvent]
        public new event TreeEventHandler<MouseActionArgs> MouseDown
        {
            // These events hide the Control events and are stored in eventRegistry. Handlers
            // attached through a Control-typed reference go to the base event instead.
            add { eventRegistry.AddHandler(EventKey.MouseDown, value); }
            remove { eventRegistry.RemoveHandler(EventKey.MouseDown, value); }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the control and a mouse button is released.
        /// </summary>
        [Description("Occurs when the mouse pointer is over the control and a mouse button is released.")]
        [TreeviewPersonalEvent]
        public new event TreeEventHandler<MouseActionArgs> MouseUp
        {
            add { eventRegistry.AddHandler(EventKey.MouseUp, value); }
            remove { eventRegistry.RemoveHandler(EventKey.MouseUp, value); }
        }

        /// <summary>
        /// Occurs when the control is double clicked by the mouse.
        /// </summary>
        [Description("Occurs when the control is double clicked by the mouse.")]
        [TreeviewPersonalEvent]
        public new event TreeEventHandler<MouseActionArgs> MouseDoubleClick
        {
            add { eventRegistry.AddHandler(EventKey.MouseDoubleClick, value); }
            remove { eventRegistry.RemoveHandler(EventKey.MouseDoubleClick, value); }
        }

        /// <summary>
        /// Occurs when a key is pressed while the control has focus.
        /// </summary>
        [Description("Occurs when a key is pressed while the control has focus.")]
        [TreeviewPersonalEvent]
        public new event TreeEventHandler<KeyEventArgsEx> KeyDown
        {
            add { eventRegistry.AddHandler(EventKey.KeyDown, value); }
            remove { eventRegistry.RemoveHandler(EventKey.KeyDown, value); }
        }
        /// <summary>
        /// Occurs when a key is released while the control has focus.
        /// </summary>
        [Description("Occurs when a key is released while the control has focus.")]
        [TreeviewPersonalEvent]
        public new event TreeEventHandler<KeyEventArgsEx> KeyUp
        {
            add { eventRegistry.AddHandler(EventKey.KeyUp, value); }
            remove { eventRegistry.RemoveHandler(EventKey.KeyUp, value); }
        }

        /// <summary>
        /// Occurs when the ThemeManager is changing.
        /// </summary>
        [Description("Occurs when the ThemeManager is changing.")]
        [Category("Theme")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler ThemeManagerChanging
        {
            add { eventRegistry.AddHandler(EventKey.ThemeManagerChanging, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ThemeManagerChanging, value); }
        }
        /// <summary>
        /// Occurs when the ThemeManager has changed.
        /// </summary>
        [Description("Occurs when the ThemeManager has changed.")]
        [Category("Theme")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler ThemeManagerChanged
        {
            add { eventRegistry.AddHandler(EventKey.ThemeManagerChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.ThemeManagerChanged, value); }
        }

        #region Selection

        /// <summary>
        /// Occurs when the treeview node selection/deselection validation is enabled and selected nodes list is about to change.
        /// </summary>
        [Description("Occurs when the treeview node selection/deselection validation is enabled and selected nodes list is about to change.")]
        [Category("Selection")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<SelectionChangingEventArgs> SelectionChanging
        {
            add { eventRegistry.AddHandler(EventKey.SelectionChanging, value); }
            remove { eventRegistry.RemoveHandler(EventKey.SelectionChanging, value); }
        }

        /// <summary>
        /// SelectionChanging handlers are consulted only while isSelectingRange is set. Every other
        /// change is accepted without asking.
        /// </summary>
        internal bool ValidateSelectionChange(Node node, NodeRef flags)
        {
            var selectionChanging = eventRegistry.ResolveHandler<TreeEventHandler<SelectionChangingEventArgs>>(EventKey.SelectionChanging);

            if (isSelectingRange)
            {
                if (selectionChanging != null)
                {
                    // The caller's flags are combined with the drag-and-drop flags, so handlers
                    // can tell a drag-driven selection apart.
                    SelectionChangingEventArgs e = new SelectionChangingEventArgs(node, flags | GetDragDropHandler());
                    selectionChanging(this, e);
                    return !e.Cancel;
                }
            }

            return true;
        }

        /// <summary>
        /// Occurs after the treeview selected nodes list has changed.
        /// </summary>
        [Description("Occurs after the treeview selected nodes list has changed.")]
        [Category("Selection")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<SelectionChangedEventArgs> SelectionChanged
        {
            add { eventRegistry.AddHandler(EventKey.SelectionChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.SelectionChanged, value); }
        }
        private void RaiseSelectionChanged()
        {
            if (stateFlags[32])
            {
                ResetRowCache(-1);
            }

            // While painting is suspended, the event is deferred. hasFocusChange marks it as
            // pending, and the flags are collected in hitInfo until a later call runs with the
            // count back at zero.
            if (paintSuspendCount <= 0)
            {
                hasFocusChange = false;

                var selectionChanged = eventRegistry.ResolveHandler<TreeEventHandler<SelectionChangedEventArgs>>(EventKey.SelectionChanged);

                if (selectionChanged != null && !HasStateFlag(UpdateFlags.SkipEvents))
                {
                    SelectionChangedEventArgs e = new SelectionChangedEventArgs(hitInfo | GetDragDropHandler());
                    selectionChanged(this, e);
                }

                // Cleared even when no handler ran or SkipEvents suppressed the event, so the next
                // notification starts from None.
                hitInfo = NodeRef.None;
            }
            else
            {
                hasFocusChange = true;
                // Flags are OR-ed, so several deferred changes are reported together in one event.
                hitInfo |= GetDragDropHandler();
            }
        }

        /// <summary>
        /// Occurs after the treeview focused node has changed.
        /// </summary>
        [Description("Occurs after the treeview focused node has changed.")]
        [Category("Selection")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler FocusedNodeChanged
        {
            add { eventRegistry.AddHandler(EventKey.FocusedNodeChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.FocusedNodeChanged, value); }
        }

        /// <summary>
        /// Occurs when a node under the mouse cursor has changed.
        /// </summary>
        [Description("Occurs when a node under the mouse cursor has changed.")]
        [Category("Selection")]
        [TreeviewPersonalEvent]
        public event TreeEventHandler<HotNodeChangedEventArgs> HotNodeChanged
        {
            add { eventRegistry.AddHandler(EventKey.HotNodeChanged, value); }
            remove { eventRegistry.RemoveHandler(EventKey.HotNodeChanged, value); }
        }
        /// <summary>
        /// Both the previous and the new hot node are passed. Either may be whatever the caller
        /// supplies, including null when the cursor enters or leaves the nodes.
        /// </summary>
        private void RaiseHotNodeChanged(Node oldHotNode, Node newHotNode)
        {
            var hotNodeChanged = eventRegistry.ResolveHandler<TreeEventHandler<HotNodeChangedEventArgs>>(EventKey.HotNodeChanged);
            if (hotNodeChanged != null)
            {
                HotNodeChangedEventArgs e = new HotNodeChangedEventArgs(oldHotNode, newHotNode);
                hotNodeChanged(this, e);
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
