using QuataVik.FlexibleTreeView.Controls.TabStrip;
using QuataVik.FlexibleTreeView.Themes;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView.Controls.TabStrip
{
	/// <summary>
	/// Designer-hidden hit-test results for the tab strip: a close button, the menu glyph, a tab
	/// item, or nothing at all.
	/// </summary>
	[Browsable(false)]
	public enum HitTestResult
	{
		CloseButton = 0,
		MenuGlyph = 1,
		TabItem = 2,
		None = 3,
	}
}
