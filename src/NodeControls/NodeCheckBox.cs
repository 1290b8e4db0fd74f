using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.NodeControls
{
	/// <summary>
	/// A bindable checkbox or other check based control, that allows a 
	/// checked/unchecked indication as well as input
	/// </summary>
	public class NodeCheckBox : BindableControl
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeCheckBox"/> class.
        /// </summary>
        public NodeCheckBox()
		{
            // This default pairs with ShouldSerializeDataFieldName below. The designer persists
            // the field name only when it differs from "IsChecked".
            DataFieldName = "IsChecked";
		}

        private bool _editable = true;
        /// <summary>
		/// Gets or sets a value indicating wether the element is to be editable, or always be drawn in read only mode.
		/// If this property is set to false, no double click editor event will be triggered.
		/// </summary>
		[DefaultValue(true), Category("Behavior")]
		public bool Editable
		{
			get { return _editable; }
			set { _editable = value; }
		}

        private bool _isBoundToCheckState = true;
        /// <summary>
        /// Gets or sets a value indicating whether the field named by <see cref="BindableControl.DataFieldName"/> holds
        /// the node's check state, so that data binding keeps the bound field and the node's CheckState in step.
        /// </summary>
        [DefaultValue(true), Category("Data")]
        public bool IsBoundToCheckState
        {
            get { return _isBoundToCheckState; }
            set { _isBoundToCheckState = value; }
        }

        /// <summary>
        /// Returns a value indicating whether the value of the <see cref="BindableControl.DataFieldName"/> 
        /// property needs to be persisted.
        /// </summary>
        /// <returns>true if the value needs to be persisted; otherwise, false.</returns>
		protected override bool ShouldSerializeDataFieldName()
		{
            return DataFieldName != "IsChecked";
		}

		/// <summary>
		/// Gets a value indicating wether it is assumed that the content of the element stays the same throughout 
		/// the drawing process.
		/// </summary>
		/// <value/>
		protected internal override bool StaticContent
		{
			get { return true; }
		}

		private eVisualElement GetVisualElement(Node pNode)
		{
			// Any state other than Checked or Unchecked draws CheckboxUnknown, even for
			// radio-button nodes.
			switch (GetCheckState(pNode))
			{
				case eCheckState.Checked:
					if (pNode.CheckType == eCheckType.CheckBox) return eVisualElement.CheckboxChecked;
					else return eVisualElement.RadioButtonChecked;
				case eCheckState.Unchecked:
					if (pNode.CheckType == eCheckType.CheckBox) return eVisualElement.CheckboxUnchecked;
					else return eVisualElement.RadioButtonUnchecked;
				default:
					return eVisualElement.CheckboxUnknown;
			}
		}

        /// <summary>
        /// When overridden in a derived class, gets the size of the object content.
        /// </summary>
        /// <param name="pNode">The node for which measurement is pursued.</param>
        /// <param name="pContext">The context in which measurement is to take place.</param>
        /// <returns>The size of the object's content</returns>
        protected override Size MeasureSize(Node pNode, DrawContext pContext)
		{
			Size retval = pContext.Treeview.ThemeManager.MeasureVisualElement(GetVisualElement(pNode), pContext);
			// This leaves one pixel on each side, which Draw removes again with Inflate(-1, -1).
			// For example, a 13x13 glyph measures 15x15 and is drawn in 13x13. Keep the two in
			// step.
			retval.Height += 2;
			retval.Width += 2;
			return retval;
		}

		/// <summary>
		/// Draws the control content.
		/// </summary>
		/// <param name="pNode">The node for which to draw.</param>
		/// <param name="pContext">The context in which to draw.</param>
		protected internal override void Draw(Node pNode, DrawContext pContext)
		{
			// This shrinks the context's bounds field in place. The same field is then passed by
			// ref to the theme manager.
			pContext.ObjectContentFullBounds.Inflate(-1, -1);
			pContext.Treeview.ThemeManager.DrawVisualElement(pNode, GetVisualElement(pNode), pContext, ref pContext.ObjectContentFullBounds);
		}

		/// <summary>
		/// Is called in case of a mouse down event.
		/// </summary>
		/// <param name="pArgs">The <see cref="MouseActionArgs"/> instance containing the event data.</param>
		/// <param name="pContext">The drawing context.</param>
		protected internal override void MouseDown(MouseActionArgs pArgs, DrawContext pContext)
		{
			if (Editable && pArgs.Button == MouseButtons.Left)
			{
                // A mouse click toggles only the clicked node. The Space key in KeyDown toggles
                // every selected node.
                this.SetNextCheckState(pArgs.Node);
				pArgs.Handled = true;
			}
		}

        /// <summary>
        /// Is called when a mouse button has been double clicked.
        /// </summary>
        /// <param name="pArgs">The <see cref="MouseActionArgs"/> instance containing the event data.</param>
        protected internal override void MouseDoubleClick(MouseActionArgs pArgs)
        {
            // The double click is consumed without changing the state. Toggling happens only in
            // MouseDown.
            pArgs.Handled = true;
        }

		/// <summary>
		/// Is called when a key is pressed while a node associated with this object content is selected.
		/// </summary>
		/// <param name="pArgs">The <see cref="T:KeyEventArgs"/> instance containing the event data.</param>
		protected internal override void KeyDown(KeyEventArgs pArgs)
		{
			if (Editable && pArgs.KeyCode == Keys.Space)
			{
				// Each selected node advances from its own state, so a mixed selection stays
				// mixed. Disabled nodes are skipped, and the key counts as handled even when
				// nothing changed.
				foreach (Node lNode in Treeview.SelectedNodes)
					if (lNode.Enabled) this.SetNextCheckState(lNode);
				pArgs.Handled = true;
			}
		}

        private eCheckState GetCheckState(Node pNode)
		{
			// A non-null bound value wins over the node's CheckState. The value must box an
			// eCheckState or its underlying integer type; a bool, for example, throws
			// InvalidCastException.
			object value = GetValue(pNode);
			if (value == null) return pNode.CheckState;
			return (eCheckState)value;
		}

        /// <summary>
        /// Sets the check state of the node to the next state.
        /// </summary>
        /// <param name="pNode">The node for which the state is pursued.</param>
        protected virtual void SetNextCheckState(Node pNode)
		{
			// Unknown goes to Unchecked, so a click never leads back to Unknown. The new state is
			// written to the node's CheckState, even when the state was read from the bound field.
			switch (GetCheckState(pNode))
			{
				case eCheckState.Unknown:
				case eCheckState.Checked:
					pNode.CheckState = eCheckState.Unchecked;
					break;
				case eCheckState.Unchecked:
					pNode.CheckState = eCheckState.Checked;
					break;
			}
		}

        /// <summary>
        /// When overridden in a derived class, sorts the two given nodes.
        /// </summary>
        /// <param name="pNode1">The node 1.</param>
        /// <param name="pNode2">The node 2.</param>
        /// <returns></returns>
        public override eCompareResult CompareNodes(Node pNode1, Node pNode2)
		{
			// Nodes are ordered by the integer value of their check state. Nodes in the same state
			// compare Equal.
			if (ReferenceEquals(pNode1, pNode2) || GetCheckState(pNode1) == GetCheckState(pNode2))
				return eCompareResult.Equal;
			else if ((int)GetCheckState(pNode1) > (int)GetCheckState(pNode2))
				return eCompareResult.Higher;
			else
				return eCompareResult.Lower;
		}
    }
}
