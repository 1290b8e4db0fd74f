/*
 * Reads and writes the fields of data-bound objects through a PropertyDescriptorCollection,
 * translating values between the data source's types and the treeview's types. Reads fetch the raw
 * property value, let the binding provider's IBoundValueConverter replace it if it reports a
 * conversion, and otherwise fall back to ConvertToPropertyType. Writes go the opposite way through
 * ConvertToDataSourceType while the provider's IgnoreValueUpdate counter is raised. SetFieldValue
 * dereferences the binding provider, so SetBindingProvider must have supplied one first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace QuataVik.FlexibleTreeView.Data
{
    /// <summary>
    /// Provides methods to manipulate the underlying data source bound to the FlexibleTreeView.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class DataSourceManager
    {
        private BindingProvider mBindingProvider;
        private readonly PropertyDescriptorCollection mProperties;
        internal string mCheckBoolField;
        /// <summary>
        /// Cached from the provider's ValueConverter and refreshed only in SetBindingProvider.
        /// </summary>
        private IBoundValueConverter mValueConverter;

        internal DataSourceManager(PropertyDescriptorCollection pProperties)
        {
            mProperties = pProperties;
        }

        internal BindingProvider GetBindingProvider()
        {
            return this.mBindingProvider;
        }

        internal void SetBindingProvider(BindingProvider pProvider)
        {
            mBindingProvider = pProvider;
            // A null provider clears the cached converter, so every conversion then falls back to
            // ConvertToPropertyType.
            UpdateValueConverter();
        }

        internal PropertyDescriptor GetPropertyByName(string pName)
        {
            // The collection's string indexer returns null when no property has this name.
            return this.mProperties[pName];
        }

        private void UpdateValueConverter()
        {
            mValueConverter = GetBindingProvider() != null ? GetBindingProvider().ValueConverter : null;
        }

        internal virtual Type GetFieldType(string pFieldName)
        {
            PropertyDescriptor prop = this.mProperties[pFieldName];
            return prop != null ? prop.PropertyType : null;
        }

        internal object GetFieldValue(object pObjtInstance, string pPropName)
        {
            PropertyDescriptor prop = this.mProperties[pPropName];
            if (prop != null)
            {
                object value = prop.GetValue(pObjtInstance);

                // The custom converter takes precedence, and the built-in type conversion runs
                // only when it declines.
                if (!HasConvertedValue(ref value, pObjtInstance, pPropName, prop.PropertyType))
                    value = ConvertToPropertyType(prop.PropertyType, value);

                return value;
            }
            return null;
        }

        /// <summary>
        /// Copies values from the bound object fields into the collection.
        /// </summary>
        /// <param name="obj">A bound object.</param>
        public Dictionary<string, object> GetFieldValues(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            PropertyDescriptor prop;
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (this.mProperties != null)
            {
                foreach (PropertyDescriptor item in this.mProperties)
                {
                    prop = item;
                    object val = prop.GetValue(obj);

                    if (!HasConvertedValue(ref val, obj, prop.Name, prop.PropertyType))
                        val = ConvertToPropertyType(prop.PropertyType, val);

                    // ICloneable values such as arrays are cloned, so the dictionary does not hold
                    // the same mutable instance as the bound object.
                    ICloneable destVal = val as ICloneable;

                    if (destVal != null)
                        val = destVal.Clone();

                    // Dictionary.Add throws ArgumentException if two descriptors share a name.
                    result.Add(prop.Name, val);
                }
            }

            return result;
        }

        internal void SetFieldValue(object pObjInst, string pPropName, object pValue)
        {
            PropertyDescriptor prop = this.mProperties[pPropName];
            if (prop == null)
                return;

            // A null written into a DataRowView becomes DBNull.Value, the value DataRow columns
            // use for empty cells. Other objects receive null unchanged.
            if (pValue == null)
            {
                if (pObjInst is DataRowView)
                    pValue = DBNull.Value;
            }

            // The counter stays raised for the duration of the conversion and write, and the
            // finally block lowers it even when conversion or SetValue throws, keeping it
            // balanced.
            this.GetBindingProvider().IgnoreValueUpdate++;
            try
            {
            if (!HasConvertedValue_RevertType(ref pValue, pObjInst, prop.Name, prop.PropertyType))
                pValue = ConvertToPropertyType(prop.PropertyType, pValue);

            prop.SetValue(pObjInst, pValue);
            }
            finally
            {
            this.GetBindingProvider().IgnoreValueUpdate--;
            }
        }

        /// <summary>
        /// Values pass through unchanged when they are DBNull, already of the property type, or of
        /// the underlying type of a Nullable property. Otherwise enum targets use Enum.ToObject and
        /// IConvertible values use Convert.ChangeType against the underlying type, and values of
        /// any other type are returned as they are. For example, an int 5 bound to a double?
        /// property becomes 5.0. Any conversion that throws yields null, so "abc" bound to an int
        /// property becomes null.
        /// </summary>
        internal virtual object ConvertToPropertyType(Type pPropType, object pValue)
        {
            if (pValue == null)
                return null;

            Type valueType = pValue.GetType();
            if (!pValue.Equals(DBNull.Value))
                if (valueType != pPropType && Nullable.GetUnderlyingType(pPropType) != valueType)
                {
                    Type targetType = Nullable.GetUnderlyingType(pPropType) ?? pPropType;
                    try
                    {
                        if (targetType.IsEnum)
                        {
                            return Enum.ToObject(targetType, pValue);
                        }
                        else if (pValue is IConvertible)
                        {
                            var converted = Convert.ChangeType(pValue, targetType);
                            return converted;
                        }
                    }
                    catch { return null; }
                }

            return pValue;
        }

        /// <summary>
        /// Returns true and replaces pValue only when the converter sets isConverted. Otherwise
        /// pValue keeps the value read from the property.
        /// </summary>
        private bool HasConvertedValue(ref object pValue, object pBoundInst, string pFieldName, Type pFieldType)
        {
            if (mValueConverter == null) return false;

            bool isConverted;
            var converted = mValueConverter.ConvertToTreeviewType(pValue, new MemberMetadata(pBoundInst, pFieldName, pFieldType), out isConverted);
            if (isConverted)
                pValue = converted;

            return isConverted;
        }

        /// <summary>
        /// Mirrors HasConvertedValue for the write direction, asking the converter for the data
        /// source's type instead of the treeview's.
        /// </summary>
        private bool HasConvertedValue_RevertType(ref object pValue, object pBoundInst, string pFieldName, Type pFieldType)
        {
            if (mValueConverter == null) return false;

            bool isConverted;
            var converted = mValueConverter.ConvertToDataSourceType(pValue, new MemberMetadata(pBoundInst, pFieldName, pFieldType), out isConverted);
            if (isConverted)
                pValue = converted;

            return isConverted;
        }
    }

    /// <summary>
    /// Provides metadata for the data-bound item member.
    /// </summary>
    public partial class MemberMetadata
    {
        /// <summary>
        /// Gets the object instance bound to the treeview node.
        /// </summary>
        public object Instance { get; private set; }

        /// <summary>
        /// Gets the field/property name of an object member.
        /// </summary>
        public string MemberName { get; private set; }

        /// <summary>
        /// Gets the data type of the field/property.
        /// </summary>
        public Type MemberType { get; private set; }
    }
}
