using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

using QuataVik.FlexibleTreeView.Drawing;

namespace QuataVik.FlexibleTreeView
{
	/// <summary>
	/// A text control based on a combo box instead of a textbox during edit mode.
	/// </summary>
	public class NodeComboBox : TextControl
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeComboBox"/> class.
        /// </summary>
        public NodeComboBox()
		{
            DataFieldName = string.Empty;
			FDropDownItems = new List<object>();
		}

        private bool FInteractiveDropDownItems = false;
        private List<object> FDropDownItems;
		///<summary>
		///Gets or sets the drop down items.
		///</summary>
		[Category("Data"), Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor", typeof(UITypeEditor))]
		public List<object> DropDownItems
		{
			get { return FDropDownItems; }
			set { FDropDownItems = value; }
		}

        private bool ShouldSerializeDropDownItems()
		{
			// The designer persists the list only when it holds at least one item.
			return DropDownItems != null && DropDownItems.Count > 0;
		}

		///<summary>
		///Gets or sets a value indicating wether the drop down items are to be filled interactivly.
		///</summary>
		[DefaultValue(false), Category("Behavior")]
		public bool InteractiveDropDownItems
		{
			get { return FInteractiveDropDownItems; }
			set { FInteractiveDropDownItems = value; }
		}

        /// <summary>
        /// Gets the value originally contained in the editor.
        /// </summary>
        protected override object EditorOldValue
		{
			get { return GetValue(EditNode); }
		}

        /// <summary>
        /// Gets or sets the value that has been set in the editor.
        /// </summary>
        protected override object EditorNewValue
		{
			// The stored value is the selected index, not the selected item.
			get { return CastToIComboBoxEditorControl().SelectedIndex; }
			set { CastToIComboBoxEditorControl().SelectedIndex = (int)value; }
		}

        private IComboBoxEditorControl CastToIComboBoxEditorControl()
        {
            return (IComboBoxEditorControl)EditorControl;
        }

        int FMaxDropDownItems = 6;
		/// <summary>
		/// Gets or sets the max drop down items.
		/// </summary>
		[Category("Behavior"), DefaultValue(6)]
		public int MaxDropDownItems
		{
			get { return FMaxDropDownItems; }
			set { FMaxDropDownItems = value; }
		}

        /// <summary>
        /// Returns a value indicating whether the value of the <see cref="BindableControl.DataFieldName"/> 
        /// property needs to be persisted.
        /// </summary>
        /// <returns>true if the value needs to be persisted; otherwise, false.</returns>
		protected override bool ShouldSerializeDataFieldName()
		{
            return !string.IsNullOrEmpty(DataFieldName);
		}

        /// <summary>
        /// When overridden in a derived class, gets the specified field of the given node.
        /// </summary>
        /// <param name="pNode">The node object.</param>
        /// <param name="pFieldName">The field name (only used in some special cases where a node is 
        /// associated with several data objects. Else, set to null).</param>
        /// <returns></returns>
        protected override object GetValueCore(Node pNode, string pFieldName)
		{
			object lRetVal = base.GetValueCore(pNode, pFieldName);
			// The bound value is used as an index into the drop-down items, so only null, an int
			// or an enum is accepted; any other type throws.
			if (lRetVal != null && !(lRetVal is int) && !(lRetVal is Enum))
				throw new InvalidOperationException(ResourceManager.NodeTextComboBoxIndexMismatch());
			return lRetVal;
		}

        /// <summary>
        /// When overridden in a derived class, in response to the <see cref="M:Draw"/> event, returns a control
        /// that can be used for editing.
        /// </summary>
        /// <param name="pNode">The node object.</param>
        /// <param name="pContext">The drawing context. <see cref="T:QuataVik.FlexibleTreeView.Drawing.DrawContext"/>.</param>
        /// <param name="pFont">The font used.</param>
        /// <returns></returns>
        protected override IEditorControl CreateEditor(Node pNode, DrawContext pContext, Font pFont)
		{
            IComboBoxEditorControl lRetVal = TreeView.EditorRepository.ComboBoxEditor;
			lRetVal.MaxDropDownItems = MaxDropDownItems;
			// The shared combo may still hold items from an earlier edit, so it is emptied before
			// filling.
			lRetVal.ClearItems();
			int lWidth;

			IList lDropDownItems;
			if (!InteractiveDropDownItems)
				lDropDownItems = DropDownItems;
			else
			{
				// A fresh list is built for every edit so the handlers of FireBindDropDownItems
				// can fill it for this node alone.
				lDropDownItems = new List<object>();
				TreeView.FireBindDropDownItems(pNode, this, lDropDownItems);
			}
			foreach (object item in lDropDownItems)
				lRetVal.AddItem(item);
			object lOldValue = EditorOldValue;
			// A null value means no selection and maps to -1.
			lRetVal.SelectedIndex = lOldValue != null ? (int)lOldValue : -1;
			// The width starts at the cell width plus the editor gap; the combo may then change it
			// to its preferred width, and the result is validated before it is applied.
			lWidth = pContext.Bounds.Width + GetEditorGapWidth(pFont);
			lRetVal.GetPreferredWidth(ref lWidth);
			ValidateEditorWidth(ref lWidth);
			lRetVal.Width = lWidth;

            // The combo editor comes from the tree's shared editor repository, so this handler
            // must be removed again in OnEditorHidden, or it would keep firing for later edits.
            lRetVal.SelectedItemIndexChanged += this.EditorDropDown_SelectedIndexChanged;
			return lRetVal;
		}

        /// <summary>
        /// When overridden in a derived class, is called when the editor is disconnected from the associated node.
        /// </summary>
        protected override void OnEditorHidden()
		{
            IComboBoxEditorControl lCombo = CastToIComboBoxEditorControl();
            // Removes the handler added in CreateEditor, keeping each shared combo with at most
            // one subscription from this control.
            lCombo.SelectedItemIndexChanged -= this.EditorDropDown_SelectedIndexChanged;
		}

        private void EditorDropDown_SelectedIndexChanged(IComboBoxEditorControl c)
        {
            // Any change of selection is committed at once rather than waiting for the edit to
            // end.
            this.ValidateAndApplyChanges();
            this.ApplyChangesAndNotify();
        }

		/// <summary>
		/// Applies the changes to the data source.
		/// </summary>
		protected override void ApplyChanges()
		{
			Node lNode = this.EditNode;
			SetValue(lNode, EditorNewValue);
		}

        /// <summary>
        /// Clones the actual new value.
        /// </summary>
        /// <returns></returns>
		protected override object CloneNewValue()
		{
			return (int)EditorNewValue;
		}

        /// <summary>
        /// When overridden in a derived class, gets the specified field of the given Node as a string.
        /// </summary>
        /// <param name="pNode">The parent node object.</param>
        /// <param name="pDisplayFormat">The display instructions of the node's data.</param>
        /// <param name="pFieldName">The field(member or property) name.</param>
        /// <returns></returns>
        protected override string GetValueAsString(Node pNode, DisplayFormat pDisplayFormat, string pFieldName)
		{
            int lValue = GetValue<int>(pNode, pFieldName);
			// Negative or out-of-range indexes show an empty string; display always uses
			// DropDownItems, even when the items are filled interactively.
			if (lValue >= 0 && lValue < DropDownItems.Count)
			{
                return FormatValue<object>(pNode, pDisplayFormat, pFieldName, DropDownItems[lValue]);
			}
			else return string.Empty;
		}
    }
}
