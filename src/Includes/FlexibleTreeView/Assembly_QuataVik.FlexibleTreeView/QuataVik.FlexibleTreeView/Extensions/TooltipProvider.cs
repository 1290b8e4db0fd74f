/*
 * Shows plain tooltips for a FlexibleTreeView through one WinForms ToolTip created in the
 * constructor. AttachTo must run before Show, because Show displays on the stored owner control.
 * Hide skips the call when no owner is attached or it is disposed. The delay properties forward to
 * InitialDelay and AutoPopDelay.
 */
using System.Drawing;
using System.Windows.Forms;


namespace QuataVik.FlexibleTreeView.Tooltips
{
	public class TooltipProvider : ITooltipProvider
	{
		private Control mvarOwnerControl;

		private System.Windows.Forms.ToolTip mvarTooltip;


		public TooltipProvider()
		{
			this.mvarTooltip = new System.Windows.Forms.ToolTip();
			this.mvarTooltip.IsBalloon = false;
		}


		public System.Windows.Forms.ToolTip Tooltip
		{
			get
			{
				return this.mvarTooltip;
			}
		}

		public int BeforePopupDelay
		{
			get
			{
				return this.Tooltip.InitialDelay;
			}
			set
			{
				this.Tooltip.InitialDelay = value;
			}
		}

		public int VisibilityTime
		{
			get
			{
				return this.Tooltip.AutoPopDelay;
			}
			set
			{
				this.Tooltip.AutoPopDelay = value;
			}
		}


		public void AttachTo(Control pOwnerControl)
		{
			if (pOwnerControl == null) throw new System.ArgumentNullException("pOwnerControl");
			if (!(pOwnerControl is FlexibleTreeView)) throw new System.ArgumentException("Invalid owner control type.", "pOwnerControl");
			this.mvarOwnerControl = pOwnerControl;
		}


		public virtual void Show(FlexibleTreeView pTreeview, Point pPt, string pTooltipText, object pData)
		{
			TooltipInfo info;
			string text = null;
			info = pData as TooltipInfo;
			if (info != null)
			{
				text = info.BodyText;
			}
			// Body text from a TooltipInfo in pData wins and pTooltipText is the fallback. If both
			// are null or empty, nothing is shown. Header, footer and images are ignored.
			if (string.IsNullOrEmpty(text)) text = pTooltipText;
			if (!string.IsNullOrEmpty(text)) this.Tooltip.Show(text, (IWin32Window)this.mvarOwnerControl, pPt.X, pPt.Y);
		}


		public virtual void Hide()
		{
			if (this.mvarOwnerControl != null && !this.mvarOwnerControl.IsDisposed) this.Tooltip.Hide((IWin32Window)this.mvarOwnerControl);
		}
	}
}
