namespace QuataVik.FlexibleTreeView.Events.NodeControls
{
	using System.Drawing;
	using System.Windows.Forms;

	using QuataVik.FlexibleTreeView.Nodes;
	using QuataVik.FlexibleTreeView.NodeControls;

	/// <summary>
	/// Contains information for the <see cref="FlexibleTreeView.NodeControlPopupShowing"/> event.
	/// </summary>
	public class PopupShowingEventArgs : NodeControlEventArgs
	{
		private Control popupContent;
		private Size popupSize;

		internal PopupShowingEventArgs(Node node, NodeControl nodeControl)
			: base(node, nodeControl)
		{
		}

		/// <summary>
		/// Gets or sets the control shown in the popup.
		/// </summary>
		public Control PopupContent
		{
			get { return this.popupContent; }
			set { this.popupContent = value; }
		}

		/// <summary>
		/// Gets or sets the size of the popup; when empty, the size of the content is used.
		/// </summary>
		public Size PopupSize
		{
			get { return this.popupSize; }
			set { this.popupSize = value; }
		}
	}
}
