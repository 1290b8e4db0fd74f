/*
 * Holds one bitmap together with the alignment, layout and opacity used to draw it. Each property
 * setter ignores writes that equal the current value, and real changes invoke the TreeAction
 * passed to the constructor. Changing Image or Opacity also rebuilds a second bitmap whose alpha
 * is scaled to the opacity. GetRenderedImage then chooses between the original bitmap and that
 * faded copy, so the copy only has to be built again when one of those two values changes.
 */
#region Using directives

using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

using QuataVik.FlexibleTreeView.Enums;

#endregion

namespace QuataVik.FlexibleTreeView.Drawing
{
    public class ImageHolder
    {
        internal ImageHolder (TreeAction Tree)
            => this.Tree = Tree;

        #region Fields

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private readonly TreeAction Tree;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private Bitmap _Image, _AlphaImage;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private eImageLayout _Layout;

		#endregion
		
        #region Properties

        /// <summary>
        /// Gets or sets the image to manage.
        /// </summary>
        [Description ("Gets or sets the image to manage.")]
        [DefaultValue ((string)null)]
        public Bitmap Image
		{
			get => _Image;
			set
			{
				if (_Image != value)
				{
					_Image = value;
					UpdateAlpha ();
					Tree.Invoke ();
				}
			}
		}

		/// <summary>
		/// Returns null when there is no image, the original bitmap at full opacity 255, and
		/// otherwise the faded copy that UpdateAlpha produced for the current opacity.
		/// </summary>
		internal Bitmap GetRenderedImage ()
			=> (_Image == null) ? null : ((_Opacity == 255) ? _Image : _AlphaImage);

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private ContentAlignment _Align = ContentAlignment.MiddleCenter;

        /// <summary>
        /// Gets or sets the image alignment.
        /// </summary>
        [Description ("Gets or sets the image alignment.")]
        public ContentAlignment Align
		{
			get => _Align;
			set
			{
				if (_Align != value)
				{
					_Align = value;
					Tree.Invoke ();
				}
			}
		}
		
        /// <summary>
        /// The Windows Forms designer calls this to decide whether to persist Align, so only
        /// alignments other than MiddleCenter are written out.
        /// </summary>
        private bool ShouldSerializeAlign () => Align != ContentAlignment.MiddleCenter;

        /// <summary>
        /// Gets or sets the image layout.
        /// </summary>
        [Description ("Gets or sets the image layout.")]
        public eImageLayout Layout
		{
			get => _Layout;
			set
			{
				if (_Layout != value)
				{
					_Layout = value;
					Tree.Invoke ();
				}
			}
		}
		
        /// <summary>
        /// Same designer rule as ShouldSerializeAlign: only layouts other than Stretch are
        /// persisted.
        /// </summary>
        private bool ShouldSerializeLayout () => Layout != eImageLayout.Stretch;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private int _Opacity = 255;

		/// <summary>
		/// Gets or sets the image opacity.
		/// </summary>
		[Description ("Gets or sets the image opacity.")]
        [DefaultValue (255)]
		public int Opacity
		{
			get => _Opacity;
			set
			{
				if (_Opacity != value)
				{
					_Opacity = value;
					// The new value is clamped into the byte range 0 to 255, so -20 becomes 0 and
					// 300 becomes 255. This keeps the later byte cast in UpdateAlpha lossless.
					if (_Opacity < 0)
						_Opacity = 0;
					else if (_Opacity > 255)
						_Opacity = 255;

					Tree.Invoke ();
					UpdateAlpha ();
				}
			}
		}

		/// <summary>
		/// At opacity 255 the faded image is the same object as the original. Below 255 it is a
		/// fresh copy of the original with its alpha scaled, so the Image bitmap itself is never
		/// altered. With no image it is cleared to null.
		/// </summary>
		private void UpdateAlpha ()
		{
			if (_Image != null)
				if (_Opacity == 255)
					_AlphaImage = _Image;
				else
				{
					_AlphaImage = new Bitmap (_Image);
					BitmapExtensions.ScaleAlpha (_AlphaImage, (byte)_Opacity);
				}
			else
			  _AlphaImage = null;
		}

		#endregion
	}
}
