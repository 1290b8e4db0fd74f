/*
 * Tree node controls that edit a node field with a shared combo-box editor and show that field as
 * text. The base control stores the selected list position in the field and takes its items from
 * DropDownItems or, when InteractiveDropDownItems is set, from a per-node event. The enum subclass
 * maps stored enum values to list positions through the enum's names. The string subclass stores
 * the item text itself and matches it without regard to case. Editing runs InitializeEditor, then
 * OnEditorShown opens the list; each selection change is applied at once, and OnEditorHidden
 * removes the handler that InitializeEditor added.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;

using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.Nodes;
using System.ComponentModel;
using QuataVik.FlexibleTreeView.Drawing;


namespace QuataVik.FlexibleTreeView.NodeControls
{
    /// <summary>
    /// Options:
    /// 1) enum.
    /// 2) flat list.
    /// </summary>
	public class NodeComboBox : TextControl
	{
		public NodeComboBox()
		{
			DataFieldName = String.Empty;
			// Starting with an empty list lets SetEnumType and GetItems use it without a null
			// check, and ShouldSerializeDropDownItems reports false until items are added.
			DropDownItems = new List<object>();
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		IList _dropDownItems;
		[Category("Data")]
		[Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor", typeof (UITypeEditor))]
		public IList DropDownItems { get { return _dropDownItems; } set { _dropDownItems = value; } }
		private bool ShouldSerializeDropDownItems()
		{
			return (DropDownItems != null) && (DropDownItems.Count > 0);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool _interactiveDropDownItems = false;
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool InteractiveDropDownItems { get { return _interactiveDropDownItems; } set { _interactiveDropDownItems = value; } }

		#region IComboBoxEditorControl template operations
		protected override object EditorNewValue
		{
			// The field holds a list position, with -1 meaning no selection; the setter's cast
			// needs a boxed int.
			get { return TypedEditor.SelectedIndex; }
			set { TypedEditor.SelectedIndex = (int)value; }
		}
		protected IComboBoxEditorControl TypedEditor { get { return (IComboBoxEditorControl)EditorControl; } }
		#endregion

		#region MaxDropDownItems

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int _maxDropDownItems = -1;

		[Category("Behavior")]
		[DefaultValue(-1)]
		public int MaxDropDownItems { get { return _maxDropDownItems; } set { _maxDropDownItems = value; } }
		#endregion

		#region IEditorControl Overrides

		protected override bool ShouldSerializeDataFieldName()
		{
			return !String.IsNullOrEmpty(DataFieldName);
		}

		protected override IEditorControl CreateEditor()
		{
			return Treeview.EditorRepository.ComboBoxEditor;
		}

		protected override void InitializeEditor(Node node, DrawContext context, Font font)
		{
			TypedEditor.MaxDropDownItems = MaxDropDownItems;

			// The editor comes from the shared repository, so its items are cleared and refilled
			// on every edit; in interactive mode they can also differ per node.
			TypedEditor.Items.Clear();
			foreach (var item in GetItems(node))
			{
				TypedEditor.Items.Add(item);
			}

			// GetItemIndexByValue lets subclasses turn a stored value into a list position; the
			// base treats the value as the position already.
			object value = EditorOldValue;
			if (value != null)
				TypedEditor.SelectedIndex = GetItemIndexByValue(value);

			// The width starts as the cell width plus the gap; the editor may change it through
			// ref before ValidateEditorWidth adjusts it.
			int width = context.Bounds.Width + GetEditorGapWidth(font);
			TypedEditor.GetPreferredWidth(ref width);
			ValidateEditorWidth(ref width);
			TypedEditor.Width = width;

			// This handler is added on every edit and removed in OnEditorHidden, so handlers don't
			// accumulate on the shared editor.
			TypedEditor.SelectedItemIndexChanged += comboBox_OnSelectedItemIndexChanged;
		}
		protected virtual int GetItemIndexByValue(object value)
		{
			return (int)value;
		}

		IList GetItems(Node node)
		{
			// Handlers get a new ArrayList by ref and may fill or replace it; GetValueAsString
			// also calls this, so the event fires on every render too.
			if (InteractiveDropDownItems)
			{
				IList list = new ArrayList();
				Treeview.RaiseNodeComboBoxGetItems(node, this, ref list);
				return list;
			}

			return DropDownItems;
		}
		object GetItemByIndex(IList list, int index)
		{
			// With Count 3, only 0 to 2 pass; any other index gives null.
			if ((index >= 0) && (index <= (list.Count - 1)))
				return list[index];

			return null;
		}

		protected override void OnEditorShown()
		{
			TypedEditor.DroppedDown = true;
		}
		protected override void OnEditorHidden()
		{
			TypedEditor.SelectedItemIndexChanged -= comboBox_OnSelectedItemIndexChanged;
		}

		void comboBox_OnSelectedItemIndexChanged(IComboBoxEditorControl control)
		{
			ValidateAndApplyChanges();
		}

		protected override object CloneNewValue()
		{
			return (int)EditorNewValue;
		}
		#endregion




		#region IValueAsTextSupport Overrides

		protected override string GetValueAsString(Node node, DisplayFormat displayFormat, string fieldName)
		{
			IList list = GetItems(node);
			if (list.Count > 0)
			{
				// The stored value is used as a position: value 1 with items A and B shows B, and
				// an empty list or an out-of-range value shows an empty string.
				int index = GetValue<int>(node, fieldName);
				if ((index >= 0) && (index < list.Count))
				{
					object value = GetItemByIndex(list, index);
					return FormatValue(node, displayFormat, fieldName, value);
				}
			}
			return String.Empty;
		}

		#endregion
	}

	public class NodeComboBoxEnum : NodeComboBox
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Type _enumType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string[] _names;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Array _values;

		// Data binding creates it for an enum field, then calls SetEnumType.
		public NodeComboBoxEnum()
		{
		}

		public NodeComboBoxEnum(Type enumType)
		{
			SetEnumType(enumType);
		}

		#region IEditorControl template operations

		/// <summary>
		/// The stored enum value is mapped to its position by name; a value that has no name gives
		/// -1.
		/// </summary>
		protected override object EditorOldValue
		{
			get
			{
				int value = (int)base.EditorOldValue;
				return GetIndexByValue(value);
			}
		}
		protected override object EditorNewValue
		{
			get
			{
				int index = (int)base.EditorNewValue;
				// -1 means nothing is selected and is passed through unchanged instead of being
				// looked up in _values.
				if (index == -1)
					return index;
				return GetValueByIndex(index);
			}
			set
			{
				base.EditorNewValue = GetIndexByValue((int)value);
			}
		}
		#endregion




		/// <summary>
		/// Enum.GetNames and Enum.GetValues return the same order, so position i in _names matches
		/// position i in _values; the names are appended to whatever DropDownItems already holds.
		/// </summary>
		public void SetEnumType(Type enumType)
		{
			this._enumType = enumType ?? throw new ArgumentNullException("enumType");
			_names = Enum.GetNames(enumType);
			_values = Enum.GetValues(this._enumType);
			foreach (var item in _names)
			{
				DropDownItems.Add(item);
			}
		}


		protected override string GetValueAsString(Node node, DisplayFormat displayFormat, string fieldName)
		{
			if (_enumType == null)
				return base.GetValueAsString(node, displayFormat, fieldName);

			// For an enum with Low = 1 and High = 5, the value 5 gives the name High, position 1,
			// and the text of DropDownItems[1].
			int index = GetIndexByValue(GetValue<int>(node, fieldName));
			if ((index >= 0) && (index < DropDownItems.Count))
				return FormatValue(node, displayFormat, fieldName, DropDownItems[index]);
			return String.Empty;
		}

		private int GetIndexByValue(int n)
		{
			CheckEnumType();

			string name = Enum.GetName(_enumType, n);
			return Array.IndexOf(_names, name);
		}
		private void CheckEnumType()
		{
			if (_enumType == null)
				throw new InvalidOperationException("EnumType must be assigned first.");
		}

		private int GetValueByIndex(int index)
		{
			CheckEnumType();

			return (int)_values.GetValue(index);
		}
	}
	public class NodeComboBoxString : NodeComboBox
	{
		/// <summary>
		/// The field holds the item text itself rather than a position.
		/// </summary>
		protected override object EditorOldValue { get { return GetValue(EditNode); } }

		protected override object EditorNewValue
		{
			get
			{
				int index = TypedEditor.SelectedIndex;
				if (index != -1)
					return TypedEditor.Items[index] as string;
				return null;
			}
			set { TypedEditor.SelectedIndex = FindIndexInList((string)value); }
		}

		protected override object CloneNewValue()
		{
			string str = EditorNewValue as string;
			if (str != null)
				return str.Clone();
			return null;
		}

		#region IValueAsTextSupport Overrides

		protected override string GetValueAsString(Node node, DisplayFormat displayFormat, string fieldName)
		{
			// The stored string is shown as is, whether or not it appears in the list.
			object value = GetValueCore(node, fieldName);
			return FormatValue(node, displayFormat, fieldName, value);
		}

		#endregion

		int FindIndexInList(string value)
		{
			if (value != null)
			{
				for (int i = 0; i < TypedEditor.Items.Count; i++)
				{
					var item = (string)TypedEditor.Items[i];
					// The first case-insensitive match wins: apple matches Apple; a null value or
					// no match gives -1.
					if (value.Equals(item, StringComparison.InvariantCultureIgnoreCase))
						return i;
				}
			}

			return -1;
		}
		protected override int GetItemIndexByValue(object value)
		{
			return FindIndexInList(value as string);
		}
	}
}
