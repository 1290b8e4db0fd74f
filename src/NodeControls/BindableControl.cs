/*
 * A base for node controls that read and write one named value of a tree node, then convert,
 * format and compare it. Reads try sources in a fixed order: the tree's value-get event when
 * VirtualMode is on, then the BindableNode's bound fields in bound mode, then reflection on its
 * BoundObject, and finally Text, CheckState or a reflected member of the node itself. Writes
 * follow a similar order, converting primitive and nullable targets through ConvertSetValue. Edits
 * to VirtualMode, DataFieldName or the DisplayFormat raise OnControlChanged, while IsInBoundMode
 * raises OnContentChanged.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Helpers;
using QuataVik.FlexibleTreeView.Properties;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    [DebuggerDisplay("DataFieldName={DataFieldName}, IsInBoundMode={IsInBoundMode}")]
    public abstract class BindableControl : NodeControl
    {
        #region Private fields

        /// <summary>
        /// Created once in the constructor and never replaced; its own edits are reported back
        /// through _NotifyFormatChange.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly DisplayFormat _displayFormat;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isVirtualMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _dataFieldName = string.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isInBoundMode;

        #endregion


        #region Constructors

        protected BindableControl()
        {
            // Passing the callback here means any later change inside the DisplayFormat object
            // raises OnControlChanged with the DisplayFormat change type.
            _displayFormat = new DisplayFormat(_NotifyFormatChange);
        }

        #endregion


        #region Public properties

        [Description("Gets or sets a value indicating whether to get or set the node's content by FlexibleTreeView.NodeControlValueGet and FlexibleTreeView.NodeControlValueSet events or through reflection direct access to the bounded node's property or field.")]
        [Category("Data")]
        [DefaultValue(false)]
        public bool VirtualMode
        {
            get { return _isVirtualMode; }
            set
            {
                // Notification is raised only on an actual change, so reassigning the same value
                // costs nothing.
                if (_isVirtualMode != value)
                {
                    _isVirtualMode = value;
                    OnControlChanged(eNodeControlChangeType.VirtualMode);
                }
            }
        }

        [Description("Gets or sets the node class property or field name where to get a data when VirtualMode is disabled.")]
        [Category("Data")]
        public string DataFieldName
        {
            get { return _dataFieldName; }
            set
            {
                if (_dataFieldName != value)
                {
                    // A null assignment is stored as an empty string, so readers never see null.
                    _dataFieldName = value ?? string.Empty;
                    OnControlChanged(eNodeControlChangeType.DataFieldName);
                }
            }
        }

        /// <summary>
        /// The designer writes the field name only when it is non-empty.
        /// </summary>
        protected virtual bool ShouldSerializeDataFieldName()
        {
            return !string.IsNullOrEmpty(DataFieldName);
        }

        [Description("The object specifying the formatting applied to the node control content. For more information about standard and custom formatting patterns, see DisplayFormat help.")]
        [Category("Appearance")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DisplayFormat DisplayFormat { get { return _displayFormat; } }

        /// <summary>
        /// The format is serialized only when it holds settings, since its content rather than the
        /// object is persisted.
        /// </summary>
        private bool ShouldSerializeDisplayFormat()
        {
            return !DisplayFormat.IsEmpty;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsInBoundMode
        {
            get { return _isInBoundMode; }
            set
            {
                // Unlike the other properties, a change here raises OnContentChanged rather than
                // OnControlChanged, and the property is hidden from the designer.
                if (_isInBoundMode != value)
                {
                    _isInBoundMode = value;
                    OnContentChanged();
                }
            }
        }

        private void _NotifyFormatChange()
        {
            OnControlChanged(eNodeControlChangeType.DisplayFormat);
        }

        #endregion


        #region Public methods

        public object GetValue(Node node)
        {
            return GetValueCore(node, DataFieldName);
        }

        public T GetValue<T>(Node node)
        {
            var value = GetValueCore(node, DataFieldName);
            return ConvertGetValue<T>(DataFieldName, value);
        }

        protected T GetValue<T>(Node node, string fieldName)
        {
            var value = GetValueCore(node, fieldName);
            return ConvertGetValue<T>(fieldName, value);
        }

        /// <summary>
        /// Conversion steps in order: an exact T is returned as is; null or DBNull gives
        /// default(T), e.g. 0 for int and null for int?; Nullable is unwrapped; enums are parsed by
        /// name from strings or built from numbers with Enum.ToObject; anything else goes through
        /// Convert.ChangeType with the current culture. Parse and ChangeType exceptions propagate.
        /// </summary>
        protected internal virtual T ConvertGetValue<T>(string propertyName, object value)
        {
            if (value is T typedValue) return typedValue;
            if (value == null || value is DBNull) return default(T);
            var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (targetType.IsEnum)
                return (T)(value is string text ? Enum.Parse(targetType, text) : Enum.ToObject(targetType, value));
            return (T)Convert.ChangeType(value, targetType, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Null passes through untouched, and no culture is passed explicitly, unlike
        /// ConvertGetValue.
        /// </summary>
        protected internal virtual object ConvertSetValue(string propertyName, Type targetType, object value)
        {
            if (value == null) return null;
            return Convert.ChangeType(value, Nullable.GetUnderlyingType(targetType) ?? targetType);
        }

        protected virtual object GetValueCore(Node node, string fieldName)
        {
            // A true result stops the search even when the bound value is null, so the node's own
            // members are never consulted then.
            if (_GetBoundFieldValue(node, fieldName, out object boundValue)) return boundValue;
            return GetNodeValue(node, fieldName);
        }

        private bool _GetBoundFieldValue(Node node, string fieldName, out object value)
        {
            // If the tree reports the event as not handled, the lookup falls through to the
            // bound-node sources.
            if (VirtualMode && Treeview != null && Treeview.GetNodeControlValue(node, this, fieldName, out value))
                return true;            
            if (node is BindableNode bindableNode)
            {
                // In bound mode the bindable node answers for every field name, known or not.
                if (IsInBoundMode)
                {
                    value = bindableNode.GetBoundFieldValue(fieldName);
                    return true;
                }

                var boundObject = bindableNode.BoundObject;
                if (boundObject != null)
                {
                    // A reflection failure still returns true with null, so a node that has a
                    // BoundObject never falls back to its own members.
                    value = _GetFieldValue(boundObject, fieldName);
                    return true;
                }
            }

            value = null;
            return false;
        }


        /// <summary>
        /// A null node throws. An empty field name gives null. The names Text and CheckState match
        /// case-insensitively and skip reflection, e.g. "text" returns node.Text.
        /// </summary>
        internal static object GetNodeValue(Node node, string fieldName)
        {
            ArgumentChecks.RequireNotNull(node, nameof(node));
            if (string.IsNullOrEmpty(fieldName)) return null;

            if (string.Compare(fieldName, nameof(Node.Text), StringComparison.OrdinalIgnoreCase) == 0)
                return node.Text;

            if (string.Compare(fieldName, nameof(Node.CheckState), StringComparison.OrdinalIgnoreCase) == 0)
                return node.CheckState;

            return _GetFieldValue((object)node, fieldName);
        }

        /// <summary>
        /// Every exception, including a missing member, is swallowed and reported as null.
        /// </summary>
        private static object _GetFieldValue(object node, string fieldName)
        {
            try
            {
                return ReflectionAccessor.GetMemberValue(node, fieldName, ReflectionAccessor.AllReadFlags);
            }
            catch
            {
            }

            return null;
        }


        protected Type GetBoundObjectType(Node node, bool raiseError)
        {
            ArgumentChecks.RequireNotNull(node, nameof(node));

            // Set when a bound source answered with null, which blocks the reflection lookup below
            // so that the error or null result follows.
            var isAlreadyChecked = false;
            if (_GetBoundFieldValue(node, DataFieldName, out object value))
            {
                if (value != null) return value.GetType();
                isAlreadyChecked = true;
            }

            if (!isAlreadyChecked && !String.IsNullOrEmpty(DataFieldName))
            {
                // Without a bound source, the declared type of the node's own member is returned,
                // which works even when its current value is null.
                return ReflectionAccessor.GetMemberType(node, DataFieldName, ReflectionAccessor.AllReadFlags);
            }
            
            if (raiseError)
                throw new InvalidOperationException(Properties.Resources._BindableControlBindingFailedError);
            return null;
        }

        public virtual string GetValueAsString(Node node)
        {
            // Uses the control's own DisplayFormat and DataFieldName.
            return GetValueAsString(node, DisplayFormat, DataFieldName);
        }

        protected virtual string GetValueAsString(Node node, DisplayFormat displayFormat, string fieldName)
        {
            var value = GetValueCore(node, fieldName);
            return FormatValue(node, displayFormat, fieldName, value);
        }

        protected string FormatValue<T>(Node node, DisplayFormat displayFormat, string fieldName, T value)
        {
            var formattedValue = FormatValue(node, displayFormat, fieldName, value, out var isValueFormatted);
            if (isValueFormatted) return formattedValue;
            // Fallback when no formatting applied: null becomes an empty string, anything else its
            // ToString.
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// When the format is enabled, FormatText is applied as a composite format, e.g. "{0:N2}"
        /// with 1234.5 gives "1,234.50" under en-US; a format exception or an empty FormatText
        /// yields isValueFormatted false. When disabled, the tree's format event decides instead.
        /// The enabled path never consults the event.
        /// </summary>
        protected string FormatValue<T>(Node node, DisplayFormat displayFormat, string fieldName, T value, out bool isValueFormatted)
        {
            string formattedValue = null;
            isValueFormatted = true;
            if (displayFormat.Enabled)
            {
                if (!string.IsNullOrEmpty(displayFormat.FormatText))
                {
                    try
                    {
                        formattedValue = string.Format(CultureInfo.CurrentCulture, displayFormat.FormatText, value);
                        return formattedValue;
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                if (Treeview != null && Treeview.FormatNodeControlValue(node, this, fieldName, value, out var currentValue))
                    return currentValue;
            }

            isValueFormatted = false;

            return null;
        }

        #endregion


        #region Node value set methods

        public void SetValue(Node node, object value)
        {
            SetValue(node, DataFieldName, value);
        }

        /// <summary>
        /// Write order: VirtualMode hands the value to the tree and returns regardless of handling,
        /// unlike the read path; then bound mode; then reflection on the BoundObject or the node.
        /// Text and CheckState shortcuts apply only when the node itself is the target.
        /// </summary>
        protected virtual void SetValue(Node node, string fieldName, object value)
        {
            if (VirtualMode && Treeview != null)
            {
                Treeview.SetNodeControlValue(node, this, fieldName, value);
                return;
            }

            try
            {
                if (TrySetBoundValue(node, fieldName, value)) return;
                var target = node is BindableNode bindableNode && bindableNode.BoundObject != null ? bindableNode.BoundObject : node;
                if (ReferenceEquals(target, node) && _SetFieldValue(node, fieldName, value)) return;

                var member = ReflectionAccessor.FindMemberChecked(target, fieldName, ReflectionAccessor.AllReadFlags, true);
                if (member is PropertyInfo propertyInfo)
                {
                    if (propertyInfo.CanWrite)
                    {
                        var propertyType = propertyInfo.PropertyType;
                        // Only primitive and nullable types are converted, e.g. the string "5"
                        // becomes 5 for an int property; decimal, string and other non-primitive
                        // types receive the value as given.
                        if (propertyType.IsPrimitive || ReflectionAccessor.IsNullableType(propertyType))
                            value = ConvertSetValue(fieldName, propertyType, value);
                        propertyInfo.SetValue(target, value, null);
                        return;
                    }
                }
                else if (member is FieldInfo fieldInfo)
                {
                    if (fieldInfo.FieldType.IsPrimitive || ReflectionAccessor.IsNullableType(fieldInfo.FieldType))
                        value = ConvertSetValue(fieldName, fieldInfo.FieldType, value);
                    fieldInfo.SetValue(target, value);
                    return;
                }
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null) throw new ArgumentException(ex.InnerException.Message, ex.InnerException);
                throw new ArgumentException(ex.Message);
            }

            // Reached when the member is a read-only property or neither a property nor a field.
            throw new Exception(string.Format(Properties.Resources._BindableControlBindFieldError, fieldName, GetType()));
        }

        /// <summary>
        /// Returns true whenever bound mode applies to a BindableNode. The value is written even if
        /// the field type is unknown, just without conversion.
        /// </summary>
        internal bool TrySetBoundValue(Node node, string fieldName, object value)
        {
            if (IsInBoundMode && node is BindableNode bindableNode)
            {
                var fieldType = bindableNode.GetBoundFieldType(fieldName);
                if (fieldType != null)
                {
                    if (fieldType.IsPrimitive || ReflectionAccessor.IsNullableType(fieldType))
                        value = ConvertSetValue(fieldName, fieldType, value);
                }
                bindableNode.SetBoundFieldValue(fieldName, value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Text accepts any value via ToString, with null becoming empty. CheckState is cast with
        /// no conversion, so a null or a string throws.
        /// </summary>
        private static bool _SetFieldValue(Node node, string fieldName, object value)
        {
            if (string.Compare(fieldName, nameof(Node.Text), StringComparison.OrdinalIgnoreCase) == 0)
            {
                node.Text = value == null ? string.Empty : value.ToString();
                return true;
            }

            if (string.Compare(fieldName, nameof(Node.CheckState), StringComparison.OrdinalIgnoreCase) == 0)
            {
                node.CheckState = (eCheckState)value;
                return true;
            }

            return false;
        }

        #endregion


        #region Object oerriden methods

        public override string ToString()
        {
            // The invariant culture keeps this text stable, e.g. a subclass X bound to "Text"
            // shows "X (Text)".
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", GetType().Name, DataFieldName);
        }

        #endregion


        #region Compare methods

        protected eCompareResult CompareNodes<T>(Node node1, Node node2)
        {
            ArgumentChecks.RequireNotNull(node1, nameof(node1));
            ArgumentChecks.RequireNotNull(node2, nameof(node2));

            // Identical references are equal without reading any values.
            if (node1 == node2) return eCompareResult.Equal;

            var value1 = GetValue<T>(node1);
            var value2 = GetValue<T>(node2);

            var valueType = typeof(T);
            // For reference types nulls sort first: two nulls are equal, and a null first value is
            // lower.
            if (!valueType.IsValueType)
            {
                if (value1 == null && value2 == null) return eCompareResult.Equal;
                if (value1 == null) return eCompareResult.Lower;
            }

            var result = CompareNodesSpecific(valueType, node1, value1, node2, value2);
            if (result.HasValue) return result.Value;

            // The raw CompareTo integer is cast to eCompareResult, so both values must implement
            // IComparable.
            return (eCompareResult)((IComparable)value1).CompareTo((IComparable)value2);
        }

        /// <summary>
        /// Override to handle types needing special ordering; returning null defers to IComparable.
        /// </summary>
        protected virtual eCompareResult? CompareNodesSpecific(Type valueType, Node node1, object value1, Node node2,
            object value2)
        {
            return null;
        }

        #endregion
    }
}
