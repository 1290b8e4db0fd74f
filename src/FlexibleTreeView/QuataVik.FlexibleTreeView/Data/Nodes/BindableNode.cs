using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Nodes;

namespace QuataVik.FlexibleTreeView.Data.Nodes
{
    /// <summary>
    /// Provides means to manipulate a data-bound treeview node.
    /// </summary>
    public partial class BindableNode : Node, IIndexable<object>
    {
        private object mId;
        private object mBoundObject;
        private Dictionary<string, object> mPropertyValues;
        private DataSourceManager mDataManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="BindableNode"/> class.
        /// </summary>
        /// <param name="pId">The node ID.</param>
        public BindableNode(object pId)
        {
            // With neither a bound object nor a dictionary, field reads return null and field
            // writes are ignored.
            this.mId = pId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BindableNode"/> class.
        /// </summary>
        /// <param name="pId">The node ID.</param>
        /// <param name="pBoundObject">An object bound to the node.</param>
        public BindableNode(object pId, object pBoundObject)
        {
            this.mId = pId;
            // Goes through the property so null is rejected and the content change is raised.
            this.BoundObject = pBoundObject;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BindableNode"/> class.
        /// </summary>
        /// <param name="pId">The node ID.</param>
        public BindableNode(object pId, Dictionary<string, object> pPropertyValues)
        {
            if (pPropertyValues == null)
                throw new ArgumentNullException("bindingFields");

            this.mId = pId;
            // The dictionary is kept by reference, so later field writes change the caller's
            // instance.
            this.SetFieldValues(pPropertyValues);
        }

        /// <summary>
        /// Gets or sets an unique identifier associated with this node.
        /// </summary>
        public object Id { get { return this.mId; } set { this.mId = value; } }

        /// <summary>
        /// Gets or sets an object which is bound to this node through the treeview data binding.
        /// </summary>
        public object BoundObject
        {
            get { return this.mBoundObject; }
            set
            {
                // Every assignment raises a content change, even when the same object is assigned
                // again.
                if (value == null)
                    throw new ArgumentNullException("value");

                this.mBoundObject = value;
                this.OnContentChanged();
            }
        }

        internal Dictionary<string, object> GetFieldValues()
        {
            return this.mPropertyValues;
        }

        internal void SetFieldValues(Dictionary<string, object> pValues)
        {
            this.mPropertyValues = pValues;
        }

        internal DataSourceManager GetDataManager()
        {
            // A node-specific manager wins over the tree's manager.
            if (mDataManager != null)
                return mDataManager;

            var dm = this.Treeview != null ? this.Treeview.DataBinding.DataSourceManager : null;
            // Throws when the node has no manager of its own and is not in a tree with one.
            if (dm == null)
                throw new InvalidOperationException("Data manager is not defined.");

            return dm;
        }

        internal void SetDataManager(DataSourceManager pValue)
        {
            this.mDataManager = pValue;
        }


        /// <summary>
        /// Gets a value from the underlying data source.
        /// </summary>
        /// <param name="pFieldName">Field name.</param>
        public virtual object GetBoundFieldValue(string pFieldName)
        {
            object result = null;

            // The bound object takes precedence over the dictionary; a missing dictionary key
            // yields null.
            if (this.mBoundObject != null)
                return this.GetDataManager().GetFieldValue(this.mBoundObject, pFieldName);
            else
                if (this.mPropertyValues != null)
                    this.mPropertyValues.TryGetValue(pFieldName, out result);

            return result;
        }

        /// <summary>
        /// Gets the node check state.
        /// </summary>
        protected override eCheckState GetCheckState()
        {
            // While a check field is configured, the check state is read from data rather than
            // from base storage.
            if (GetDataManager().mCheckBoolField != null)
            {
                object value = GetBoundFieldValue(GetDataManager().mCheckBoolField);
                var result = QuataVik.Utils.DataConverter.ToCheckState(value);
                return result;
            }

            return base.GetCheckState();
        }

        /// <summary>
        /// Sets the node check state.
        /// </summary>
        /// <param name="pCheckState">The new check state.</param>
        protected override void SetCheckState(eCheckState pCheckState)
        {
            string boolMemberName = GetDataManager().mCheckBoolField;
            if (boolMemberName != null)
            {
                object val;
                // For a bound object the state is converted to the property's type, with a flag
                // set when the source is a DataTable. The dictionary path stores the enum as is.
                if (this.mBoundObject != null)
                {
                    PropertyDescriptor prop = GetDataManager().GetPropertyByName(boolMemberName);
                    val = QuataVik.Utils.DataConverter.ToCheckState(pCheckState, prop.PropertyType, this.GetDataManager().GetBindingProvider().DataSource is System.Data.DataTable);
                }
                else
                    val = pCheckState;

                SetBoundFieldValue(boolMemberName, val);
            }

            // The base state is updated after the data write so both stay in step.
            base.SetCheckState(pCheckState);
        }

        /// <summary>
        /// Gets the type of the bound field value.
        /// </summary>
        /// <param name="pFieldName">Name of the field.</param>
        protected internal virtual Type GetBoundFieldType(string pFieldName)
        {
            return this.GetDataManager().GetFieldType(pFieldName);
        }

        /// <summary>
        /// Sets the value of a field in the underlying data source.
        /// </summary>
        /// <param name="pFieldName">Field name.</param>
        /// <param name="pValue">The value.</param>
        public virtual void SetBoundFieldValue(string pFieldName, object pValue)
        {
            if (this.mBoundObject != null)
                this.GetDataManager().SetFieldValue(this.mBoundObject, pFieldName, pValue);
            else
                if (this.mPropertyValues != null)
                    this.mPropertyValues[pFieldName] = pValue;
        }

        /// <summary>
        /// Creates a new instance of the BindableNode;
        /// </summary>
        protected override Node CreateInstance()
        {
            // The copy shares the bound object and the dictionary by reference, so field edits
            // through either node affect both.
            BindableNode result = new BindableNode();

            result.mId = this.mId;
            result.mBoundObject = this.mBoundObject;
            result.mPropertyValues = this.mPropertyValues;
            result.mDataManager = mDataManager;
            return result;
        }
    }
}
