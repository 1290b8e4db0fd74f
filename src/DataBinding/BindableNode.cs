using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms.VisualStyles;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.DataBinding
{
    public partial class BindableNode :
                 QuataVik.FlexibleTreeView.Nodes.Node,
                 IIndexable<object>
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object mId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object mBoundObject;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, object> mBoundObjectShadow;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DataSourceManager mDataSourceManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="QuataVik.FlexibleTreeView.DataBinding.BindableNode"/> class
        /// without an identifier (used by <see cref="CreateInstance"/>).
        /// </summary>
        protected BindableNode() :
                 base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="QuataVik.FlexibleTreeView.DataBinding.BindableNode"/> class.
        /// </summary>
        /// <param name="id">An object that uniquely identifies the node
        /// in the parent-child hierarchy.
        /// </param>
        public BindableNode(object id) :
                 base()
        {
            // Id is stored as given; null is accepted and nothing here checks uniqueness.
            this.Id = id;
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="QuataVik.FlexibleTreeView.DataBinding.BindableNode"/> class.
        /// </summary>
        /// <param name="id">An object that uniquely identifies the node
        /// in the parent-child hierarchy.
        /// </param>
        /// <param name="boundObject">The node bound object. Must not be <c>null</c>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="boundObject"/> is <c>null</c>.
        /// </exception>
        public BindableNode(object id,
                            object boundObject) :
                 base()
        {
            this.Id = id;
            // Goes through the property setter, so null throws ArgumentNullException and
            // OnContentChanged fires during construction.
            this.BoundObject = boundObject;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="QuataVik.FlexibleTreeView.DataBinding.BindableNode"/> class.
        /// </summary>
        /// <param name="id">An object that uniquely identifies the node
        /// in the parent-child hierarchy.
        /// </param>
        /// <param name="propertyValues">The bound values as key-value pairs (in the form
        /// of property names and their values). The values cached in a hash table.
        /// Must not be <c>null</c>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="propertyValues"/> is <c>null</c>.
        /// </exception>
        public BindableNode(object id,
                            Dictionary<string,
                            object> propertyValues) :
                 base()
        {
            this.Id = id;
            // The dictionary is kept by reference, not copied, so later edits by the caller show
            // through this node.
            this.SetPropertyValues(propertyValues ?? throw new ArgumentNullException("values"));
        }

        #endregion

        #region Properties

        public object Id
        {
            get
            {
                return this.mId;
            }
            set
            {
                this.mId = value;
            }
        }

        /// <summary>
        /// Null is rejected; OnContentChanged runs only after the new value is stored.
        /// </summary>
        public object BoundObject
        {
            get
            {
                return this.mBoundObject;
            }
            set
            {
                this.mBoundObject = value
                                    ?? throw new ArgumentNullException("boundObject", "Value must not be null.");
                this.OnContentChanged();
            }
        }

        internal Dictionary<string, object> GetPropertyValues()
        {
            return this.mBoundObjectShadow;
        }

        /// <summary>
        /// Stores by reference. With no bound object, a null dictionary makes reads return null and
        /// writes do nothing.
        /// </summary>
        internal void SetPropertyValues(Dictionary<string, object> pShadow)
        {
            this.mBoundObjectShadow = pShadow;
        }

        /// <summary>
        /// A manager set on the node takes precedence. Otherwise the treeview's manager is used;
        /// with no treeview or a null manager this throws InvalidOperationException.
        /// </summary>
        internal DataSourceManager GetDataSourceManager()
        {
            if (this.mDataSourceManager != null)
                return this.mDataSourceManager;

            //otherwise use the Treeview property's data source manager
            return this.Treeview?.DataBinding.DataSourceManager ??
                   throw new InvalidOperationException("A BindableNode object chould be attached to a FlexibleTreeView object that has a valid DataBindingProvider objectassigned.");
        }

        internal void SetDataSourceManager(DataSourceManager pDataSourceManager)
        {
            this.mDataSourceManager = pDataSourceManager;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A bound object wins over the shadow dictionary. Only that path needs a data source
        /// manager; a missing key or dictionary yields null.
        /// </summary>
        public virtual object GetBoundFieldValue(string fieldName)
        {
            object value = null;

            if (this.mBoundObject != null)
            {
                return this.GetDataSourceManager().GetFieldValue(this.mBoundObject,
                                                                 fieldName);
            }
            else
            {
                this.GetPropertyValues()?.TryGetValue(fieldName,
                                                      out value);

                return value;
            }
        }

        /// <summary>
        /// When the manager names a source field, the check state comes from that field, not the
        /// base node. Throws if no manager is found.
        /// </summary>
        protected override eCheckState GetCheckState()
        {
            if (this.GetDataSourceManager().sourceName != null)
                return DataConverter.ConvertValue(this.GetBoundFieldValue(this.GetDataSourceManager().sourceName));

            return base.GetCheckState();
        }

        /// <summary>
        /// The field is written before the base state, so a failed field write leaves the base
        /// state unchanged.
        /// </summary>
        protected override void SetCheckState(eCheckState checkState)
        {
            string fieldName = this.GetDataSourceManager().sourceName;

            if (fieldName != null)
            {
                object value;

                if (this.mBoundObject != null)
                {
                    var pd = this.GetDataSourceManager()[fieldName];
                    // A bound object needs the enum turned into the member's type; the last
                    // argument tells whether the provider's data source is a DataTable.
                    value = DataConverter.ToObject(checkState,
                                                   pd.PropertyType,
                                                   this.GetDataSourceManager().GetBindingProvider().DataSource is System.Data.DataTable);
                }
                else
                {
                    value = checkState;
                }

                this.SetBoundFieldValue(fieldName, value);
            }

            base.SetCheckState(checkState);
        }

        internal protected virtual Type GetBoundFieldType(string fieldName)
        {
            ArgumentChecks.RequireNotNullOrEmpty(fieldName, "fieldName");

            return this.GetDataSourceManager().GetPropertyType(fieldName);
        }

        /// <summary>
        /// With neither bound object nor shadow dictionary the value is dropped without error.
        /// </summary>
        public virtual void SetBoundFieldValue(string fieldName,
                                               object value)
        {
            if (this.mBoundObject != null)
                this.GetDataSourceManager().SetFieldValue(this.mBoundObject, fieldName, value);

            else if (this.mBoundObjectShadow != null)
                this.mBoundObjectShadow[fieldName] = value;
        }

        #endregion

        #region Node Overrides

        /// <summary>
        /// Uses the parameterless constructor, leaving Id and the binding null for CopyFrom to
        /// fill.
        /// </summary>
        protected override QuataVik.FlexibleTreeView.Nodes.Node CreateInstance()
        {
            return new BindableNode();
        }

        protected override void CopyFrom(QuataVik.FlexibleTreeView.Nodes.Node source)
        {
            // Base state is copied first; the binding fields follow only when source is also a
            // BindableNode.
            base.CopyFrom(source);

            BindableNode src = source as BindableNode;

            if (src != null)
            {
                this.Id = src.Id;
                // Set on the field, not the property, so a null source value copies without
                // throwing and no content change is raised.
                this.mBoundObject = src.mBoundObject;
                // The dictionary is shared, not cloned: writes through either node are seen by
                // both.
                this.SetPropertyValues(src.GetPropertyValues());
                this.mDataSourceManager = src.mDataSourceManager;
            }
        }

        #endregion
    }
}
