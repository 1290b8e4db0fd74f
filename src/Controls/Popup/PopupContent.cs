using System.Drawing;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Controls.Popup
{
	/// <summary>
	/// The control shown in a popup window and the size the window takes.
	/// </summary>
	public class PopupContent
	{
		private Control control;
		private Size popupSize = Size.Empty;

		public PopupContent()
		{
		}

		/// <summary>
		/// Gets or sets the control shown in the popup window.
		/// </summary>
		public Control Control
		{
			get { return control; }
			set { control = value; }
		}

		/// <summary>
		/// Gets or sets the size of the popup window; when empty the control's size is used.
		/// </summary>
		public Size PopupSize
		{
			get { return popupSize; }
			set { popupSize = value; }
		}

		/// <summary>
		/// Gets the size the popup window takes.
		/// </summary>
		public Size GetSize()
		{
			// An explicit PopupSize wins. Otherwise the control's current size is used, or an
			// empty size when there is no control.
			if (!popupSize.IsEmpty)
				return popupSize;
			return control != null ? control.Size : Size.Empty;
		}
	}
}
