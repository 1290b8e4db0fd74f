/*
 * Event data for populating a node control from a field name. It pairs the control and the field
 * name with the column and Cancel flag inherited from ColumnCancelableEventArgs.
 */
#region Using directives

using System.Diagnostics;

using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.NodeControls;

#endregion

namespace QuataVik.FlexibleTreeView.Events.DataBinding
{
    public class NodeControlPopulatingEventArgs : ColumnCancelableEventArgs
    {
        #region Constructors
        
        /// <summary>
        /// The column goes to the base constructor, while the node control and field name are kept
        /// in readonly fields that only getters expose.
        /// </summary>
        internal NodeControlPopulatingEventArgs(string fieldName, TreeColumn Column, NodeControl NodeControl) : base (Column)
		{
			this._NodeControl = NodeControl;
			this._FieldName = fieldName;
		}
		#endregion
		#region Properties

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private readonly NodeControl _NodeControl;
		public NodeControl NodeControl => _NodeControl;

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private readonly string _FieldName;
		public string FieldName => _FieldName;

        #endregion
    }
}
