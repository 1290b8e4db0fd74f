using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Resources;
using QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base;
using QuataVik.FlexibleTreeView.Themes.CustomThemes.Office2007;
using QuataVik.FlexibleTreeView.Themes.CustomThemes.System;

namespace QuataVik.FlexibleTreeView.Themes
{
    /// <summary>
    /// Represents the base class for any custom themes for the controls.
    /// </summary>
    public abstract class ThemeManager : IDisposable
    {
        #region Declaration

        /// <summary>
        /// The color collection.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ColorCollection mtfColorCollection = new ColorCollection();

        /// <summary>
        /// The image collection.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ImageCollection mtfImageCollection = new ImageCollection();

        /// <summary>
        /// This flag is set only at the very end of RecreateResources. If that method throws, the
        /// flag stays false and the ActiveManager setter rebuilds again on the next switch.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool ResourcesCreated;

        /// <summary>
        /// Defaults to 3. The setter rejects negative values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mtfSelectionRectCornerRadius = 3;

        /// <summary>
        /// Created lazily by the EditorRepository getter, so this field is null until that getter
        /// is first read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EditorRepositoryHolder mtfEditorRepos;

        /// <summary>
        /// Each manager instance has its own renderer map. RenderControl throws for any id that is
        /// not in it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Dictionary<eControlRender, IControlRenderer> mtfControlRenderers;

        /// <summary>
        /// The active manager.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static ThemeManager mtfManager;

        /// <summary>
        /// The default manager.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static ThemeManagerSystem mtfSystemManager;

        /// <summary>
        /// The office2007 blue manager.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static ThemeManagerOffice2007Blue mtfOffice2007BlueManager;

        /// <summary>
        /// The three delegates below are static, so every subscriber hears about every manager, not
        /// just the instance it cares about.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static TreeAction mtfManagerChanging;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static TreeAction mtfManagerChanged;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static TreeAction mtfInvalidate;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThemeManager"/> class.
        /// </summary>
        protected ThemeManager()
        {
            mtfControlRenderers = new Dictionary<eControlRender, IControlRenderer>();
        }

        /// <summary>
        /// The brush cache field is readonly and has no initializer, so this constructor is its
        /// only assignment.
        /// </summary>
        static ThemeManager()
        {
            // Reading SystemThemeManager creates the system manager and runs its RecreateResources
            // before the brush cache below is assigned.
            mtfManager = SystemThemeManager;
            mtfBrushCache = new BrushCache();
            FireManagerChanged();
            // Rebuilds the system manager's resources again, this time with the brush cache
            // assigned.
            ActiveManager.RecreateResources();
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Retrieves the size for the given element.
        /// </summary>
        /// <param name="element">
        /// Specifies a visual element.
        /// </param>
        /// <param name="context">
        /// Specifies the drawing context.
        /// </param>
        /// <returns>
        /// the size for the given element.
        /// </returns>
        protected internal abstract Size MeasureVisualElement(eVisualElement element, DrawContext context);

        /// <summary>
        /// Draws the visual element.
        /// </summary>
        /// <param name="node">
        /// Specifies the node.
        /// </param>
        /// <param name="element">
        /// Specifies a visual element.
        /// </param>
        /// <param name="context">
        /// Specifies the drawing context.
        /// </param>
        /// <param name="elementBounds">
        /// Specifies the bounds of the element.
        /// </param>
        protected internal abstract void DrawVisualElement(Node node, eVisualElement element, DrawContext context, ref Rectangle elementBounds);

        #endregion

        #region Properties

        /// <summary>
        /// Gets the supported theme.
        /// </summary>
        /// <value>
        /// The supported theme.
        /// </value>
        public virtual eVisualTheme SupportedTheme => eVisualTheme.Custom;

        /// <summary>
        /// Gets the color collection.
        /// </summary>
        /// <value>
        /// A specification of the colors to paint the control.
        /// </value>
        public ColorCollection Colors => mtfColorCollection;

        /// <summary>
        /// Gets the image collection.
        /// </summary>
        /// <value>
        /// A specification of the images to paint the control.
        /// </value>
        public ImageCollection Images => mtfImageCollection;

        /// <summary>
        /// Gets the editors repository provider.
        /// </summary>
        /// <value>
        /// The repository provider.
        /// </value>
        public EditorRepositoryHolder EditorRepository => mtfEditorRepos ?? (mtfEditorRepos = new EditorRepositoryHolder(true));

        /// <summary>
        /// Gets or sets the radius for the rectangle that identifies a selected node.
        /// </summary>
        /// <value>
        /// The radius for the rectangle that identifies a selected node.
        /// </value>
        public int SelectionRectCornerRadius
        {
            get => mtfSelectionRectCornerRadius;
            set
            {
                // Only negative values are rejected. Zero is accepted.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(strings.gs_ArgumentException_NegativeNumberNotAllowed);
                }
                else if (mtfSelectionRectCornerRadius != value)
                {
                    mtfSelectionRectCornerRadius = value;
                    // ManagerChanged is static, so it fires even when this instance is not the
                    // active manager.
                    FireManagerChanged();
                }
            }
        }

        /// <summary>
        /// Gets the control renderers collection.
        /// </summary>
        /// <value>
        /// The control renderers collection.
        /// </value>
        public Dictionary<eControlRender, IControlRenderer> ControlRenderers => mtfControlRenderers;

        #endregion

        #region Methods

        /// <summary>
        /// Releases the resources of the theme manager.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources of the theme manager.
        /// </summary>
        /// <param name="disposing">
        /// A value indicating whether to clean up managed resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The brush cache is static and shared by every manager, so disposing any one manager
            // clears the cached brushes for all of them.
            GetResourceTracker().ClearBrushes();
            Colors.Dispose();
            Images.Dispose();
        }

        /// <summary>
        /// Recreates all the resources.
        /// </summary>
        public void RecreateResources()
        {
            // The collections are emptied before OnRecreateResources, so a subclass fills them
            // from scratch. Anything it does not set stays null.
            Colors.Clear();
            Images.Clear();
            OnRecreateResources();
            //Recreate editors
            RecreateEditorRepository();
            //Update the manager
            Invalidate();
            // Set last, so a failure in any step above leaves the manager marked as not built.
            ResourcesCreated = true;
        }

        /// <summary>
        /// Recreates the editors.
        /// </summary>
        protected virtual void RecreateEditorRepository()
        {
            //Re-create
            EditorRepository.ComboBoxEditor = new ComboBoxEditorControl();
            // Every rebuild replaces the editors with new instances. The earlier instances are not
            // disposed here.
            EditorRepository.TextBoxEditor = new TextBoxEditorControl();
            EditorRepository.NumericEditor = new NumericEditorControl();
            EditorRepository.DateTimeEditor = new DateTimeEditorControl();
        }

        /// <summary>
        /// Recreates all the resources.
        /// </summary>
        protected abstract void OnRecreateResources();

        /// <summary>
        /// Renders the specified visual element.
        /// </summary>
        /// <param name="id">
        /// Specifies a visual element.
        /// </param>
        /// <param name="args">
        /// Specifies the arguments.
        /// </param>
        internal void RenderControl(eControlRender id, ControlRendererArgs args)
        {
            // A missing renderer throws even when the bounds are empty, because the lookup comes
            // before the size check.
            if (!ControlRenderers.TryGetValue(id, out var renderer))
            {
                throw new InvalidOperationException(string.Format(strings.gs_InvalidOperationException_RendererNotFound, id));
            }
            // When the width or height is zero or negative, nothing is drawn and no error is
            // raised.
            if (args.Context.Bounds.Width > 0 && args.Context.Bounds.Height > 0)
            {
                renderer.Render(args);
            }
        }

        /// <summary>
        /// Retrieves whether the element is interactive.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <returns>
        /// Whether the element is interactive.
        /// </returns>
        protected virtual bool IsInteractiveElement(eVisualElement element)
        {
            switch (element)
            {
                // Only the three column background states count as non-interactive. Every other
                // element, including ones added to the enum later, counts as interactive.
                case eVisualElement.ColumnBackgroundNormal:
                case eVisualElement.ColumnBackgroundPressed:
                case eVisualElement.ColumnBackgroundHot:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// The four button states keep the theme's own drawing. Every other element may have its
        /// image overridden.
        /// </summary>
        protected virtual bool IsElementImageOverridable(eVisualElement element)
        {
            switch (element)
            {
                case eVisualElement.ButtonNormal:
                case eVisualElement.ButtonDisabled:
                case eVisualElement.ButtonHot:
                case eVisualElement.ButtonPressed:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Redraws the control.
        /// </summary>
        public void Invalidate()
        {
            // Notifies everything registered through AddInvalidated, whichever manager calls this.
            mtfInvalidate?.Invoke();
        }

        #endregion

        #region Public static methods and properties

        /// <summary>
        /// Gets or set the active manager.
        /// </summary>
        /// <value>
        /// The active manager.
        /// </value>
        public static ThemeManager ActiveManager
        {
            get => mtfManager;
            set
            {
                ArgumentChecks.RequireNotNull(value, nameof(value));
                // A manager that reports eVisualTheme.Custom cannot become active, so a custom
                // manager has to report one of the named themes.
                if (value.SupportedTheme == eVisualTheme.Custom)
                {
                    throw new ArgumentOutOfRangeException(strings.gs_ArgumentOutOfRangeException_ManagerCustomNotAllowed);
                }
                // ManagerChanging fires before the swap, so handlers still see the old
                // ActiveManager.
                FireManagerChanging();
                mtfManager = value;
                // Resources are built before ManagerChanged fires, so handlers find the new
                // manager ready. Managers that were already built are not rebuilt.
                if (!value.ResourcesCreated)
                {
                    value.RecreateResources();
                }
                // Assigning the manager that is already active still fires both events.
                FireManagerChanged();
            }
        }

        /// <summary>
        /// Gets or sets the active theme.
        /// </summary>
        /// <value>
        /// The active theme.
        /// </value>
        public static eVisualTheme ActiveTheme
        {
            get => ActiveManager.SupportedTheme;
            set
            {
                // Selecting the theme that is already active returns early, with no events and no
                // rebuild.
                if (mtfManager.SupportedTheme == value)
                {
                    return;
                }
                // Only Office2007Blue and System map to a manager. Custom, and any value not
                // handled here, throws ArgumentException.
                switch (value)
                {
                    case eVisualTheme.Custom:
                        throw new ArgumentException(strings.gs_ArgumentException_ThemeCustomNotAllowed);

                    case eVisualTheme.Office2007Blue:
                        ActiveManager = Office2007BlueThemeManager;
                        break;

                    case eVisualTheme.System:
                        ActiveManager = SystemThemeManager;
                        break;

                    default:
                        throw new ArgumentException(strings.gs_ArgumentException_ThemeNotFound);
                }
            }
        }

        /// <summary>
        /// Gets the application default manager.
        /// </summary>
        /// <value>
        /// The application default manager.
        /// </value>
        public static ThemeManagerSystem SystemThemeManager
        {
            get
            {
                // Created on first access and reused afterwards. Its resources are built once
                // here, so ResourcesCreated is already true when the manager is assigned as
                // ActiveManager.
                if (mtfSystemManager == null)
                {
                    mtfSystemManager = new ThemeManagerSystem();
                    mtfSystemManager.RecreateResources();
                }
                return mtfSystemManager;
            }
        }

        /// <summary>
        /// Gets the office2007 blue manager.
        /// </summary>
        /// <value>
        /// The office2007 blue manager.
        /// </value>
        public static ThemeManagerOffice2007Blue Office2007BlueThemeManager
        {
            get
            {
                // Created only when first requested, so the Office 2007 blue resources are never
                // built if that theme is never used.
                if (mtfOffice2007BlueManager == null)
                {
                    mtfOffice2007BlueManager = new ThemeManagerOffice2007Blue();
                    mtfOffice2007BlueManager.RecreateResources();
                }
                return mtfOffice2007BlueManager;
            }
        }

        /// <summary>
        /// Occurs when the manager is changing.
        /// </summary>
        public static event TreeAction ManagerChanging
        {
            add
            {
                TreeAction oldEventHandler;
                TreeAction currentEventHandler = mtfManagerChanging;
                // Compare-and-swap loop: if another thread changed the delegate between the read
                // and the write, the loop retries with the fresh value, so concurrent
                // subscriptions are not lost.
                do
                {
                    oldEventHandler = currentEventHandler;
                    TreeAction newEventHandler = (TreeAction)Delegate.Combine(oldEventHandler, value);
                    currentEventHandler = Interlocked.CompareExchange(ref mtfManagerChanging, newEventHandler, oldEventHandler);
                } while (currentEventHandler != oldEventHandler);
            }
            remove
            {
                TreeAction oldEventHandler;
                TreeAction currentEventHandler = mtfManagerChanging;
                // Same retry loop for removal. Removing a handler that was never added leaves the
                // list unchanged.
                do
                {
                    oldEventHandler = currentEventHandler;
                    TreeAction newEventHandler = (TreeAction)Delegate.Remove(oldEventHandler, value);
                    currentEventHandler = Interlocked.CompareExchange(ref mtfManagerChanging, newEventHandler, oldEventHandler);
                } while (currentEventHandler != oldEventHandler);
            }
        }

        /// <summary>
        /// Fires the <see cref="ManagerChanging"/> event.
        /// </summary>
        private static void FireManagerChanging()
        {
            // The null-conditional invoke reads the field once, so a handler removed concurrently
            // cannot cause a NullReferenceException here.
            mtfManagerChanging?.Invoke();
        }

        /// <summary>
        /// Occurs when the manager has changed.
        /// </summary>
        public static event TreeAction ManagerChanged
        {
            add
            {
                TreeAction oldEventHandler;
                TreeAction currentEventHandler = mtfManagerChanged;
                do
                {
                    oldEventHandler = currentEventHandler;
                    TreeAction newEventHandler = (TreeAction)Delegate.Combine(oldEventHandler, value);
                    currentEventHandler = Interlocked.CompareExchange(ref mtfManagerChanged, newEventHandler, oldEventHandler);
                } while (currentEventHandler != oldEventHandler);
            }
            remove
            {
                TreeAction oldEventHandler;
                TreeAction currentEventHandler = mtfManagerChanged;
                do
                {
                    oldEventHandler = currentEventHandler;
                    TreeAction newEventHandler = (TreeAction)Delegate.Remove(oldEventHandler, value);
                    currentEventHandler = Interlocked.CompareExchange(ref mtfManagerChanged, newEventHandler, oldEventHandler);
                } while (currentEventHandler != oldEventHandler);
            }
        }

        /// <summary>
        /// Fires the <see cref="ManagerChanged"/> event.
        /// </summary>
        private static void FireManagerChanged()
        {
            mtfManagerChanged?.Invoke();
        }

        #endregion

        /// <summary>
        /// Uses the same lock-free retry loop as the event accessors. Adding the same operation
        /// twice makes it run twice on every Invalidate.
        /// </summary>
        internal static void AddInvalidated(TreeAction operation)
        {
            TreeAction oldEventHandler;
            TreeAction currentEventHandler = mtfInvalidate;
            do
            {
                oldEventHandler = currentEventHandler;
                TreeAction newEventHandler = (TreeAction)Delegate.Combine(oldEventHandler, operation);
                currentEventHandler = Interlocked.CompareExchange(ref mtfInvalidate, newEventHandler, oldEventHandler);
            } while (currentEventHandler != oldEventHandler);
        }

        /// <summary>
        /// Removes one occurrence of the operation. When nothing matches, the list is left as it
        /// was.
        /// </summary>
        internal static void RemoveInvalidated(TreeAction operation)
        {
            TreeAction oldEventHandler;
            TreeAction currentEventHandler = mtfInvalidate;
            do
            {
                oldEventHandler = currentEventHandler;
                TreeAction newEventHandler = (TreeAction)Delegate.Remove(oldEventHandler, operation);
                currentEventHandler = Interlocked.CompareExchange(ref mtfInvalidate, newEventHandler, oldEventHandler);
            } while (currentEventHandler != oldEventHandler);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly BrushCache mtfBrushCache;

        /// <summary>
        /// Returns the single static cache shared by every manager.
        /// </summary>
        internal static BrushCache GetResourceTracker()
        {
            return mtfBrushCache;
        }
    }
}
