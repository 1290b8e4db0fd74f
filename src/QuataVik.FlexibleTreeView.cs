/*
 * Reads and writes a tree node's value either through tree view callbacks (virtual mode) or by
 * reflection on a named property or field, and turns values into display text, while
 * BindingProvider holds data-source binding settings. Reads go GetValue → GetValueCore →
 * TreeView.GetNodeControlValue or GetMemberValue, and GetValueAsString then passes the result to
 * FormatValue. Writes go through SetValue, which either forwards to the tree view or assigns by
 * reflection, converting primitive targets. Setting DataSource on a BindingProvider invokes the
 * callbacks registered through AddDataSourceChanged.
 */
namespace QuataVik.FlexibleTreeView
{
	#region using directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using System.Security.Permissions;

	#endregion
	public abstract class BindableControl : NodeControl
	{
		/// <summary>
		/// The DisplayFormat gets a callback, so any change to it raises OnControlChanged with the
		/// DisplayFormat change type; the field is never reassigned, so DisplayFormat is never null
		/// after construction.
		/// </summary>
		protected BindableControl()
		{
			_displayFormat = new DisplayFormat(new TreeAction(OnDisplayFormatChanged));
		}
		#region virtual node control member access support implementation
		private bool _virtualMode = false;
		[Category("Data"), DefaultValue(false)]
		[Description("Gets or sets a value indicating whether to get or set the node`s content by FlexibleTreeView.NodeControlValueGet and FlexibleTreeView.NodeControlValueSet events or through reflection direct access to the bounded node`s property or field.")]
		public bool VirtualMode
		{
			get { return _virtualMode; }
			set
			{
				// Change notification is raised only when the stored flag actually differs.
				if (_virtualMode != value)
				{
					_virtualMode = value;
					OnControlChanged(eNodeControlChangeType.VirtualMode);
				}
			}
		}
		private string _dataFieldName = string.Empty;
		[Category("Data")]
		[Description("Gets or sets the node class property or field name where to get a data when VirtualMode is disabled.")]
		public string DataFieldName
		{
			get { return _dataFieldName; }
			set
			{
				if (_dataFieldName != value)
				{
					_dataFieldName = value;
					// Null is stored as an empty string, so the getter never returns null.
					if (_dataFieldName == null) { _dataFieldName = string.Empty; }
					OnControlChanged(eNodeControlChangeType.DataFieldName);
				}
			}
		}
		/// <summary>
		/// An empty field name is left out of designer serialization.
		/// </summary>
		protected virtual bool ShouldSerializeDataFieldName()
		{
			return !string.IsNullOrEmpty(DataFieldName);
		}
		private DisplayFormat _displayFormat;
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Description(@"The object specifying the formatting applied to the node control content. For more information about standard and custom formatting patterns, see DisplayFormat help.")]
		public DisplayFormat DisplayFormat { get { return _displayFormat; } }
		private bool ShouldSerializeDisplayFormat() { return !DisplayFormat.IsEmpty(); }
		private void OnDisplayFormatChanged() { OnControlChanged(eNodeControlChangeType.DisplayFormat); }
		protected object GetValue(Node pNode) { return GetValueCore(pNode, DataFieldName); }
		/// <summary>
		/// The typed overloads pass the raw value through ReflectionHelper.ConvertValue to get a T.
		/// </summary>
		protected T GetValue<T>(Node pNode) { return ReflectionHelper.ConvertValue<T>(GetValueCore(pNode, DataFieldName)); }
		protected T GetValue<T>(Node pNode, string pFieldName) { return ReflectionHelper.ConvertValue<T>(GetValueCore(pNode, pFieldName)); }
		protected virtual object GetValueCore(Node pNode, string pFieldName)
		{
			// Virtual mode only takes effect when the control is attached to a TreeView; otherwise
			// the value is read by reflection even with VirtualMode set.
			if (VirtualMode == true && TreeView != null) { return TreeView.GetNodeControlValue(pNode, this, pFieldName); }
			return GetMemberValue(pNode, pFieldName);
		}
		/// <summary>
		/// Lookup order is: empty name gives null, "the.Node.Text" gives Node.Text, then a readable
		/// property, then a field; an unknown name yields null rather than throwing.
		/// </summary>
		internal static object GetMemberValue(Node pNode, string pFieldName)
		{
			if (string.IsNullOrEmpty(pFieldName)) { return null; }
			if (pFieldName == "the.Node.Text") { return pNode.Text; }
			PropertyInfo property = ReflectionHelper.FindProperty(pNode, true, pFieldName);
			if (property != null && property.CanRead == true) { return property.GetValue(pNode, null); }
			FieldInfo field = ReflectionHelper.FindField(pNode, pFieldName);
			if (field != null) { return field.GetValue(pNode); }
			return null;
		}
		protected virtual string GetValueAsString(Node pNode, DisplayFormat pDisplayFormat, string pFieldName)
		{
			return FormatValue(pNode, pDisplayFormat, pFieldName, GetValueCore(pNode, pFieldName));
		}
		protected virtual string GetValueAsString(Node pNode) { return GetValueAsString(pNode, DisplayFormat, DataFieldName); }
		protected string FormatValue<T>(Node pNode, DisplayFormat pDisplayFormat, string pFieldName, T pValue)
		{
			// An enabled, non-empty pattern wins, and the tree view formatter is then not
			// consulted; for example "{0:N2}" with 3.5 gives "3.50" under an en-US culture. A
			// pattern that throws is ignored and the code falls through to ToString.
			if (pDisplayFormat.Enabled == true && !string.IsNullOrEmpty(pDisplayFormat.FormatText))
			{
				try
				{
					return string.Format(CultureInfo.CurrentCulture, pDisplayFormat.FormatText, pValue);
				}
				catch { }
			}
			else
			{
				string formatted;
				// The tree view hook supplies the text only when it returns true; otherwise the
				// plain conversion below is used.
				if (TreeView != null && TreeView.FormatNodeControlValue(pNode, this, pFieldName, pValue, out formatted) == true) { return formatted; }
			}
			// Null values display as an empty string.
			if (pValue == null) { return string.Empty; }
			return pValue.ToString();
		}
		protected void SetValue(Node pNode, object pValue) { SetValue(pNode, DataFieldName, pValue); }
		protected virtual void SetValue(Node pNode, string pFieldName, object pValue)
		{
			// In virtual mode the write goes only to the tree view, with no reflection fallback.
			if (VirtualMode == true && TreeView != null) { TreeView.SetNodeControlValue(pNode, this, pFieldName, pValue); return; }
			try
			{
				if (pFieldName == "the.Node.Text") { pNode.Text = Convert.ToString(pValue); return; }
				PropertyInfo property = ReflectionHelper.FindProperty(pNode, false, pFieldName);
				if (property != null && property.CanWrite == true)
				{
					// Primitive targets are converted first, so the string "5" becomes int 5;
					// non-primitive types such as string, decimal or DateTime are assigned as
					// given.
					if (property.PropertyType.IsPrimitive == true && pValue != null)
					{
						property.SetValue(pNode, Convert.ChangeType(pValue, property.PropertyType), null);
					}
					else
					{
						property.SetValue(pNode, pValue, null);
					}
				}
				else
				{
					// The field lookup is reached when the property is missing or has no setter.
					FieldInfo field = ReflectionHelper.FindField(pNode, pFieldName);
					if (field != null)
					{
						if (field.FieldType.IsPrimitive == true && pValue != null)
						{
							field.SetValue(pNode, Convert.ChangeType(pValue, field.FieldType));
						}
						else
						{
							field.SetValue(pNode, pValue);
						}
					}
					else
					{
						// Unlike reads, a missing member throws here; the message reports the
						// control's type, not the node's.
						throw new Exception("Field or property not found: " + pFieldName + ", type: " + GetType());
					}
				}
			}
			catch (TargetInvocationException ex)
			{
				if (ex.InnerException != null) { throw new ArgumentException(ex.InnerException.Message, ex.InnerException); }
				throw new ArgumentException(ex.Message);
			}
		}
		#endregion
	}
	/// <summary>
	/// Holds binding settings; only the DataSource setter notifies anyone, and the other setters
	/// just store their value.
	/// </summary>
	public sealed class BindingProvider
	{
		private object _dataSource = null;
		public BindingProvider() { }
		[Description("Gets or sets the data source.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DataSource { get { return _dataSource; } set { _dataSource = value; if (_dataSourceChanged != null) _dataSourceChanged(); } }
		private string _keyFieldName = null;
		[DefaultValue((string)null)]
		[Description("Gets or sets a property name that`s unique identifies one data row in the DataSource.")]
		public string KeyFieldName { get { return _keyFieldName; } set { _keyFieldName = value; } }
		private string _parentIdFieldName = null;
		[DefaultValue((string)null)]
		[Description("Gets or sets a property name that`s contains a parent identifier value in the DataSource.")]
		public string ParentIdFieldName { get { return _parentIdFieldName; } set { _parentIdFieldName = value; } }
		private bool _dynamicNodeClass = true;
		[DefaultValue(true)]
		[Description("Gets or sets whether to dynamically construct a node class for data source items or use the CustomNodeClass property value.")]
		public bool DynamicNodeClass { get { return _dynamicNodeClass; } set { _dynamicNodeClass = value; } }
		private Type _customNodeClass = null;
		[DefaultValue((string)null)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Type CustomNodeClass { get { return _customNodeClass; } set { _customNodeClass = value; } }
		private bool _publicPropertiesOnly = true;
		[DefaultValue(true)]
		[Description("Gets or sets whether to construct a tree structure from data source`s public members only or bind private properties too.")]
		public bool PublicPropertiesOnly { get { return _publicPropertiesOnly; } set { _publicPropertiesOnly = value; } }
		private TreeAction _dataSourceChanged = null;
		/// <summary>
		/// Synchronized locks on the provider instance, so concurrent add and remove calls do not
		/// lose each other's delegates when combining.
		/// </summary>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		internal void AddDataSourceChanged(TreeAction pValue)
		{
			_dataSourceChanged = (TreeAction)Delegate.Combine(_dataSourceChanged, pValue);
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		internal void RemoveDataSourceChanged(TreeAction pValue)
		{
			_dataSourceChanged = (TreeAction)Delegate.Remove(_dataSourceChanged, pValue);
		}
	}
}
