/*
 * Abstract base for renderer argument objects; it carries only a drawing context, which the
 * Context property stores and returns as given, with no null check or change notification.
 */
using System.Diagnostics;
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Drawing;

namespace QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base
{
	public abstract class ControlRendererArgs
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DrawContext context;

		/// <summary>
		/// Gets or sets the drawing context.
		/// </summary>
		public DrawContext Context
		{
			get
			{
				DrawContext result =
					this.context;

				return result;
			}
			set
			{
				this.context = value;
			}
		}
	}
}
