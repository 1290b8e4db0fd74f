/*
 * Holds a treeview's data-binding settings: data source, bound or unbound mode, key and parent
 * field names, read-only, validation, value converter and the DataSourceManager. Setting
 * DataSource raises dataSourceChanging, stores the value, then raises dataSourceChanged. Refresh
 * reassigns the current source to replay that sequence, and a BoundMode change calls Refresh. A
 * ReadOnly change raises bindingChanged. The three events are subscribed through internal add and
 * remove methods that update their delegate fields without locks.
 */
using System;
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.Data
{
	public sealed class BindingProvider
	{
		private bool boundMode = true; //mode
		private EventHandler dataSourceChanging;	//DataSourceChanging
		private EventHandler dataSourceChanged;		//DataSourceChanged
        private EventHandler bindingChanged;        //BindingChanged
		internal int updateLevel;
		internal bool updating;
		private object dataSource;			//DataSource
		private bool bidirectionalMode;		//Bidirectional
		private bool readOnly;				//Readonly
		private string keyFieldName;		//KeyFieldName
		private string parentFieldName;		//ParentFieldName
        private bool validate = false;      //Validate new objects, contained in the DataSource
        private DataSourceManager dataSourceManager;
        private IBoundValueConverter valueConverter = null;
        public BindingProvider()
		{ }

		internal void AddDataSourceChanging(EventHandler pEventHandler)
		{
			// Builds the combined list from a snapshot and stores it only if the field still holds
			// that snapshot; if another thread changed it meanwhile, the loop retries with the
			// newer list, so no handler is lost.
			EventHandler temp5 = this.dataSourceChanging;
            EventHandler temp6;
			do
			{
				temp6 = temp5;
				EventHandler temp7 = (EventHandler)Delegate.Combine(temp6, pEventHandler);
				temp5 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dataSourceChanging, temp7, temp6);
			}
            while (temp5 != temp6);
		}
		internal void RemoveDataSourceChanging(EventHandler pEventHandler)
		{
            // Same retry loop as the add methods, but with Delegate.Remove.
            EventHandler temp8 = this.dataSourceChanging;
            EventHandler temp9;
			do
			{
				temp9 = temp8;
				EventHandler temp10 = (EventHandler)Delegate.Remove(temp9, pEventHandler);
				temp8 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dataSourceChanging, temp10, temp9);
			}
            while (temp8 != temp9);
		}
		internal void AddDataSourceChanged(EventHandler pEventHandler)
		{
            // Same compare-and-retry pattern, applied to dataSourceChanged.
            EventHandler temp11 = this.dataSourceChanged;
            EventHandler temp12;
			do
			{
				temp12 = temp11;
				EventHandler temp13 = (EventHandler)Delegate.Combine(temp12, pEventHandler);
				temp11 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dataSourceChanged, temp13, temp12);
			}
            while (temp11 != temp12);
		}
		internal void RemoveDataSourceChanged(EventHandler pEventHandler)
		{
			// Same removal loop, applied to dataSourceChanged.
			EventHandler temp14 = this.dataSourceChanged;
			EventHandler temp15;
			do
			{
                temp15 = temp14;
                EventHandler temp16 = (EventHandler)Delegate.Remove(temp15, pEventHandler);
				temp14 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.dataSourceChanged, temp16, temp15);
			}
            while (temp14 != temp15);
		}
		internal void AddBindingChanged(EventHandler pEventHandler)
		{
			// Same compare-and-retry pattern, applied to bindingChanged.
			EventHandler temp17 = this.bindingChanged;
			EventHandler temp18;
			do
			{
                temp18 = temp17;
                EventHandler temp19 = (EventHandler)Delegate.Combine(temp18, pEventHandler);
				temp17 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.bindingChanged, temp19, temp18);
			}
            while (temp17 != temp18);
		}
		internal void RemoveBindingChanged(EventHandler pEventHandler)
		{
			// Same removal loop, applied to bindingChanged.
			EventHandler temp20 = this.bindingChanged;
			EventHandler temp21;
			do
			{
				temp21 = temp20;
				EventHandler temp22 = (EventHandler)Delegate.Remove(temp21, pEventHandler);
				temp20 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.bindingChanged, temp22, temp21);
			}
            while (temp20 != temp21);
		}

		/// <summary>
		/// Bound object link
		/// </summary>
		[Description("Gets or sets the bound data source.")]
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object DataSource
		{
			get { return dataSource;}
			set {SetDataSource(value);}
		}

		/// <summary>
		/// Cache bound object value
		/// </summary>
		[Description("Gets or sets a value indicating whether the treeview holds links to the bound objects (bound mode) or caches bound object properties` value (unbound mode).")]
		[DefaultValue(true)]
		public bool BoundMode
		{
			get{return boundMode;}
			set
			{
				// Only a real change refreshes, and Refresh re-raises the data source events only
				// when a source is set.
				if(boundMode != value){ boundMode = value; Refresh();}
			}
		}

        /// <summary>
        /// Enable/disable two way object editing.
        /// </summary>
        [Description("Gets or sets a value indicating whether all added, removed or moved objects in the bound data source will be reflected in the bound treeview and vice versa.")]
        [DefaultValue(false)]
        public bool BidirectionalMode
		{
			get {return bidirectionalMode;}
			// Changing this raises no event.
			set {bidirectionalMode = value; }
		}

		/// <summary>
		/// Editable nodes' control
		/// </summary>
		[Description("Gets or sets a value indicating whether treeview allows edit node data by changing the generated node control`s Editable property.")]
		[DefaultValue(false)]
		public bool ReadOnly
		{
			get{return readOnly;}
			set
			{
				if(readOnly != value)
				{
					readOnly = value;
                    // Subscribers receive this provider as sender and null event arguments.
                    if (bindingChanged != null) bindingChanged(this, null);
				}
			}
		}

		[Description("Gets or sets the property name that unique identifies one object in the DataSource.")]
		[DefaultValue(null)]
		public string KeyFieldName
		{
			get{return keyFieldName;}
			// Key and parent field names raise no event when changed; Refresh replays the data
			// source events afterwards.
			set{keyFieldName = value;}
		}

		[Description("Gets or sets the property name that contains the parent object`s identifier.")]
		[DefaultValue(null)]
		public string ParentFieldName
		{
			get{return parentFieldName;}
			set{parentFieldName = value;}
		}

        [Description("Gets or sets a value indicating whether treeview notify about created objects, generated from the bound data source.")]
        [DefaultValue(false)]
        public bool Validate
        {
            get { return validate;}
            set {validate = value;}
        }

		public DataSourceManager DataSourceManager
		{
            get { return dataSourceManager;}
		}
		
		internal void SetDataSourceManager(DataSourceManager pValue)
		{
            // The manager is told about this provider; a null value just clears the field.
            dataSourceManager = pValue;
            if (pValue != null) dataSourceManager.SetBindingProvider(this);
        }

        /// <summary>
        /// Type of the stored data in the bound data source must be the same as end-user want to show.
        /// If they aren`t - you can write own convert in this property.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public IBoundValueConverter ValueConverter
        {
            get { return valueConverter; }
            // Re-passes the current manager, if any, so SetBindingProvider runs again after the
            // converter changes.
            set { valueConverter = value; SetDataSourceManager(this.DataSourceManager); }
        }

        private void OnDataSourceChanged()
		{
			// Event arguments are null for both data source events.
			if(this.dataSourceChanged != null) this.dataSourceChanged.Invoke(this, null);
		}

		private void OnDataSourceChanging()
		{
			if(this.dataSourceChanging != null)this.dataSourceChanging.Invoke(this, null);
		}

		private void SetDataSource(Object pNewValue)
		{
			// Changing handlers still see the old DataSource. There is no equality check, so
			// assigning the same value raises both events.
			OnDataSourceChanging();
			dataSource = pNewValue;
			OnDataSourceChanged();
		}

		public void Refresh()
		{
			// With no data source set, Refresh does nothing.
			if(DataSource != null)
				SetDataSource(DataSource);
		}
    }
}
