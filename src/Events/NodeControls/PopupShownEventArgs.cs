namespace QuataVik.FlexibleTreeView.Events.NodeControls
{
	using System.Windows.Forms;

	using QuataVik.FlexibleTreeView.Nodes;
	using QuataVik.FlexibleTreeView.NodeControls;

	/// <summary>
	/// Contains information for the <see cref="FlexibleTreeView.NodeControlPopupShown"/> event.
	/// </summary>
	public class PopupShownEventArgs : NodeControlEventArgs
	{
		private Control popupContent;

		internal PopupShownEventArgs(Node node, NodeControl nodeControl)
			: base(node, nodeControl)
		{
		}

		/// <summary>
		/// Gets the control shown in the popup.
		/// </summary>
		public Control PopupContent
		{
			get { return this.popupContent; }
			internal set { this.popupContent = value; }
		}
	}
}
