using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace QuataVik.FlexibleTreeView.DataBinding
{
    /// <summary>
    /// Provides basic operations on the data-source object assigned to the <see cref="Nodes.Node"/> object
    /// </summary>
    public class DataSourceManager
    {
        #region Operations

        /// <summary>
        /// Gets the type of the member bound to the specified mapping.
        /// </summary>
        internal virtual Type GetPropertyType(string mapping)
        {
            ArgumentChecks.RequireNotNullOrEmpty(mapping, "mapping");
            // An unknown mapping yields null, since the collection's string indexer returns null
            // for names it lacks.
            return contextObjectProperties[mapping]?.PropertyType;
        }
        /// <summary>
        /// Returns null for an unknown mapping. The provider's value converter gets first say;
        /// ConvertValue runs only when it declines.
        /// </summary>
        internal object GetFieldValue(object contextObject, string mapping)
        {
            ArgumentChecks.RequireNotNullOrEmpty(mapping, "mapping");
            PropertyDescriptor item = contextObjectProperties[mapping];
            if (item != null)
            {
                object result = item.GetValue(contextObject);
                if (!SyncDataSource(ref result, contextObject, mapping, item.PropertyType))
                    result = ConvertValue(item.PropertyType, result);
                return result;
            }
            return null;
        }
        /// <summary>
        /// Converts the data-source object into a <see cref="Dictionary{TKey,TValue}"/> object. 
        /// </summary>
        /// <returns>A <see cref="Dictionary{TKey,TValue}"/> object containing as key the name of the <see cref="PropertyDescriptor"/> object, and as value the content of the same object.</returns>
        public Dictionary<string, object> GetFieldValues(object obj)
        {
            // Values are converted as in GetFieldValue and ICloneable ones are cloned, so the
            // dictionary holds a snapshot. With no descriptors it is empty; two descriptors
            // sharing a name make Add throw.
            ArgumentChecks.RequireNotNull(obj, "obj");
            Dictionary<string, object> dir = new Dictionary<string, object>();
            if (contextObjectProperties == null)
                return dir;
            foreach (PropertyDescriptor item in contextObjectProperties)
            {
                object xx = item.GetValue(obj);

                if (!SyncDataSource(ref xx, obj, item.Name, item.PropertyType))
                    xx = ConvertValue(item.PropertyType, xx);
                ICloneable cloned = xx as ICloneable;
                if (cloned != null)
                    xx = cloned.Clone();
                dir.Add(item.Name, xx);
            }
            return dir;
        }
        /// <summary>
        /// An unknown mapping is ignored. For a DataRowView, null is written as DBNull.Value
        /// because data rows store missing values that way.
        /// </summary>
        internal void SetFieldValue(object contextObject, string mapping, object value)
        {
            PropertyDescriptor item = contextObjectProperties[mapping];
            if (item == null)
                return;
            if (value == null && contextObject is DataRowView)
                value = DBNull.Value;
            // Raised before the write and lowered in finally, so the counter stays balanced even
            // when conversion or SetValue throws.
            GetBindingProvider().changeCounter++;
            try
            {
                if (!FormatForDataSource(ref value, contextObject, item.Name, item.PropertyType))
                    value = ConvertValue(item.PropertyType, value);
                item.SetValue(contextObject, value);
            }
            finally
            {
                GetBindingProvider().changeCounter--;
            }
        }
        /// <summary>
        /// Casts the passed value to the specified type.
        /// </summary>
        internal virtual object ConvertValue(Type propertyType, object value)
        {
            // Null, DBNull, an exact type match or the underlying type of a nullable target come
            // back unchanged. Enums use Enum.ToObject; other IConvertible values use
            // Convert.ChangeType, e.g. long 5 to int gives int 5. Values that are not IConvertible
            // come back as they were.
            if (value == null)
                return null;
            Type srcType = value.GetType();
            if (!NullableValues.IsNullOrDBNull(value))
                if (srcType != propertyType && Nullable.GetUnderlyingType(propertyType) != srcType)
                    try
                    {
                        if (propertyType.IsEnum)
                            return Enum.ToObject(propertyType, value);
                        if (value is IConvertible)
                            return Convert.ChangeType(value, propertyType);
                    }
                    catch
                    {
                        // Any failure yields null rather than throwing: the string "abc" or 300
                        // into a byte both give null.
                        return null;
                    }
            return value;
        }
        /// <summary>
        /// Returns true only when the converter handled the value; value is replaced only then.
        /// </summary>
        bool SyncDataSource(ref object value, object dataRow, string columnMapping, Type propertyType)
        {
            if (valueConverter == null)
                return false;
            bool syncronize;
            object vv = valueConverter.ConvertToTreeviewType(value, new MemberMetadata(dataRow, columnMapping, propertyType), out syncronize);
            if (syncronize)
                value = vv;
            return syncronize;
        }
        bool FormatForDataSource(ref object value, object dataRow, string columnMapping, Type propertyType)
        {
            if (valueConverter == null)
                return false;
            bool syncronize;
            object vv = valueConverter.ConvertToDataSourceType(value, new MemberMetadata(dataRow, columnMapping, propertyType), out syncronize);
            if (syncronize)
                value = vv;
            return syncronize;
        }
        #endregion
        #region Internal fields
        /// <summary>
        /// Gets the descriptors collection of the data-source object's members.
        /// </summary>
        readonly
#pragma warning disable
        PropertyDescriptorCollection contextObjectProperties;
#pragma warning restore
        /// <summary>
        /// Gets or sets the name of the data-source member.
        /// </summary>
        internal string sourceName;
        /// <summary>
        /// Gets the attached binding provider object
        /// </summary>
        BindingProvider BindingProvider;
        /// <summary>
        /// Gets or sets the object to use to change the value in both sides in case of binding.
        /// </summary>
        IBoundValueConverter valueConverter;
        internal DataSourceManager(PropertyDescriptorCollection descriptors)
        {
            contextObjectProperties = descriptors;
        }
        internal BindingProvider GetBindingProvider()
        {
            return BindingProvider;
        }
        internal void SetBindingProvider(BindingProvider value)
        {
            BindingProvider = value;
            // The converter is read from the new provider and cached; a null provider clears it.
            OnBindingProviderChanged();
        }
        #endregion
        #region Internal methods

        void OnBindingProviderChanged()
        {
            this.valueConverter = GetBindingProvider()?.ValueConverter;
        }
        /// <summary>
        /// Gets the descriptor corresponding to the name of the specified member.
        /// </summary>
        internal PropertyDescriptor this[string columnName]
        {
            get
            {
                return contextObjectProperties[columnName];
            }
        }
        #endregion
    }
}
