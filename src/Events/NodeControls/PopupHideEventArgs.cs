namespace QuataVik.FlexibleTreeView.Events.NodeControls
{
	using System.Windows.Forms;

	using QuataVik.FlexibleTreeView.Nodes;
	using QuataVik.FlexibleTreeView.NodeControls;

	/// <summary>
	/// Contains information for the <see cref="FlexibleTreeView.NodeControlPopupHide"/> event.
	/// </summary>
	public class PopupHideEventArgs : NodeControlEventArgs
	{
		private readonly Control popupContent;

		internal PopupHideEventArgs(Node node, NodeControl nodeControl, Control popupContent)
			: base(node, nodeControl)
		{
			this.popupContent = popupContent;
		}

		/// <summary>
		/// Gets the control that was shown in the popup.
		/// </summary>
		public Control PopupContent
		{
			get { return this.popupContent; }
		}
	}
}
