/*
 * Holds the settings that tie a data source to the treeview and notifies listeners when they
 * change. Assigning DataSource raises DataSourceChanging before the new value is stored and
 * DataSourceChanged after it. Refresh reassigns the current source to raise both events again, and
 * a real change of BoundMode calls Refresh. Listeners register through internal add and remove
 * methods that update each delegate field without a lock. ReadOnly raises its own event, and the
 * DataSourceManager is linked back to this provider whenever it is set or the ValueConverter
 * changes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace QuataVik.FlexibleTreeView.DataBinding {
    public sealed class BindingProvider {
        #region Events

        /// <summary>
        /// Backing delegate for the changing notification; it is written only through the
        /// compare-exchange loops below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EventHandler dataSourceChanging;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EventHandler dataSourceChanged;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EventHandler readOnlyChanged;

        #endregion

        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int changeCounter;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isUpdating;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object mDataSource;
        /// <summary>
        /// Defaults to true, matching the DefaultValue attribute on BoundMode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mBoundMode = true;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mBidirectionalMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mReadOnly;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mKeyFieldName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mParentFieldName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mValidate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DataSourceManager mDataSourceManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IBoundValueConverter mValueConverter;

        #endregion

        #region Methods

        /// <summary>
        /// Lock-free add: builds a combined delegate from a snapshot and installs it only if the
        /// field still holds that snapshot. If another thread replaced the field in between,
        /// CompareExchange returns the newer value and the loop retries with it. Combining with a
        /// null field yields pEH alone.
        /// </summary>
        internal void AddDataSourceChangingHandler(EventHandler pEH) {
            EventHandler eventHandler1 = this.dataSourceChanging;

            EventHandler eventHandler2;
            do {
                eventHandler2 = eventHandler1;
                EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, pEH);
                eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dataSourceChanging, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }

        /// <summary>
        /// Same retry loop using Delegate.Remove; removing a handler that is not registered leaves
        /// the list unchanged, and removing the last one sets the field to null.
        /// </summary>
        internal void RemoveDataSourceChangingHandler(EventHandler pEH) {
            EventHandler eventHandler1 = this.dataSourceChanging;

            EventHandler eventHandler2;
            do {
                eventHandler2 = eventHandler1;
                EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, pEH);
                eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dataSourceChanging, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }

        /// <summary>
        /// Same pattern as the changing handlers, applied to the changed delegate.
        /// </summary>
        internal void AddDataSourceChangedHandler(EventHandler pEH) {
            EventHandler eventHandler1 = this.dataSourceChanged;

            EventHandler eventHandler2;
            do {
                eventHandler2 = eventHandler1;
                EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, pEH);
                eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dataSourceChanged, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }

        internal void RemoveDataSourceChangedHandler(EventHandler pEH) {
            EventHandler eventHandler1 = this.dataSourceChanged;

            EventHandler eventHandler2;
            do {
                eventHandler2 = eventHandler1;
                EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, pEH);
                eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dataSourceChanged, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }

        /// <summary>
        /// Same loop again, applied to the read-only delegate.
        /// </summary>
        internal void AddReadOnlyChangedHandler(EventHandler pEH) {
            EventHandler eventHandler1 = this.readOnlyChanged;

            EventHandler eventHandler2;
            do {
                eventHandler2 = eventHandler1;
                EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, pEH);
                eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.readOnlyChanged, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }

        internal void RemoveReadOnlyChangedHandler(EventHandler pEH) {
            EventHandler eventHandler1 = this.readOnlyChanged;

            EventHandler eventHandler2;
            do {
                eventHandler2 = eventHandler1;
                EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, pEH);
                eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.readOnlyChanged, eventHandler3, eventHandler2);
            }
            while (eventHandler1 != eventHandler2);
        }

        #endregion

        #region Properties

        [Description("Gets or sets the bound data source.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource {
            get { return this.mDataSource; }
            set {
                this.SetDataSource(value);
            }
        }

        [Description("Gets or sets a value indicating whether the treeview holds links to the bound objects (bound mode) or caches bound object properties' value (unbound mode).")]
        [DefaultValue(true)]
        public bool BoundMode {
            get { return this.mBoundMode; }
            // Only an actual change refreshes; Refresh raises the data source events again so
            // listeners see the new mode, and it does nothing while DataSource is null.
            set {
                if (this.mBoundMode != value) {
                    this.mBoundMode = value;
                    this.Refresh();
                }
            }
        }

        [Description("Gets or sets a value indicating whether all added, removed or moved objects in the bound data source will be reflected in the bound treeview and vice versa.")]
        [DefaultValue(false)]
        public bool BidirectionalMode {
            get { return this.mBidirectionalMode; }
            set { this.mBidirectionalMode = value; }
        }

        [Description("Gets or sets a value indicating whether treeview allows edit node data by changing the generated node control's Editable property.")]
        [DefaultValue(false)]
        public bool ReadOnly {
            get { return this.mReadOnly; }
            set {
                // The event fires only when the value actually changes, and it passes null event
                // arguments.
                if (this.mReadOnly != value) {
                    this.mReadOnly = value;
                    this.readOnlyChanged?.Invoke(this, null);
                }
            }
        }

        [Description("Gets or sets the property name that uniquely identifies one object in the DataSource data source.")]
        [DefaultValue(null)]
        public string KeyFieldName {
            get { return this.mKeyFieldName; }
            set { this.mKeyFieldName = value; }
        }

        [Description("Gets or sets the property name that contains the parent object's identifier.")]
        [DefaultValue(null)]
        public string ParentFieldName {
            get { return this.mParentFieldName; }
            set { this.mParentFieldName = value; }
        }

        [Description("Gets or sets a value indicating whether treeview notify about created objects, generated from the bound data source.")]
        [DefaultValue(false)]
        public bool Validate {
            get { return this.mValidate; }
            set { this.mValidate = value; }
        }

        [Browsable(false)]
        public DataSourceManager DataSourceManager {
            get { return this.mDataSourceManager; }
        }

        /// <summary>
        /// Stores the manager and, unless it is null, gives it a reference back to this provider;
        /// passing null just clears the stored link.
        /// </summary>
        internal void SetDataSourceManager(DataSourceManager pManager) {
            this.mDataSourceManager = pManager;

            if (pManager != null)
                this.mDataSourceManager.SetBindingProvider(this);
        }

        [Browsable(false)]
        [DefaultValue(null)]
        public IBoundValueConverter ValueConverter {
            get { return this.mValueConverter; }
            set {
                this.mValueConverter = value;
                // Links the current manager again so SetBindingProvider runs after the converter
                // changes; with no manager set, only the field changes.
                this.SetDataSourceManager(this.DataSourceManager);
            }
        }

        #endregion

        #region Constructors

        public BindingProvider() {
        }

        #endregion

        #region Private Methods

        private void RaiseDataSourceChanged() {
            // With no handlers nothing is called; handlers receive null event arguments.
            if (this.dataSourceChanged != null)
                this.dataSourceChanged(this, null);
        }

        private void RaiseDataSourceChanging() {
            if (this.dataSourceChanging != null)
                this.dataSourceChanging(this, null);
        }

        /// <summary>
        /// There is no equality check, so assigning the same object still raises both events, which
        /// Refresh relies on. Handlers of the changing event still see the old DataSource.
        /// </summary>
        private void SetDataSource(object pDataSource) {
            this.RaiseDataSourceChanging();            
            this.mDataSource = pDataSource;
            this.RaiseDataSourceChanged();
        }

        public void Refresh() {
            // With no data source there is nothing to refresh, and no event is raised.
            if (this.DataSource != null)
                this.SetDataSource(this.DataSource);
        }

        #endregion
    }
}
