/*
 * Holds stateless drawing helpers for the tree view's painting code. They cover geometry (ordering
 * corners, clamping points, aligning a size inside a rectangle, distances), outlines for plain and
 * rounded rectangles, color math, and fill and border routines. Both image overloads go through
 * GetActualImage, which returns a grayscale clone when the control is disabled and set up for it,
 * and they dispose that clone after drawing. The gradient fills take their brushes from
 * ThemeManager's resource tracker, and only the gradient brush is disposed here. No method keeps
 * state between calls.
 */
namespace QuataVik.FlexibleTreeView
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Windows.Forms.VisualStyles;
	using QuataVik.FlexibleTreeView.Drawing;
	using QuataVik.FlexibleTreeView.Themes;
	using ContentAlignment = System.Drawing.ContentAlignment;

	internal static class GraphicsHelper
	{

        #region Сервисные

        #region GetRectangle
        /// <summary>
        /// Turns two corner points, such as a drag start and the current mouse position, into a
        /// rectangle with non-negative size, whichever way the drag went. Example: start (10,20)
        /// and current (4,30) give X=4, Y=20, Width=6, Height=10.
        /// </summary>
        public static void GetRectangle(out Rectangle r, ref Point currentPoint, ref Point startPoint)
        {
            int curpointX = currentPoint.X;
            int x = curpointX < startPoint.X ? currentPoint.X : startPoint.X;
            int y = currentPoint.Y < startPoint.Y ? currentPoint.Y : startPoint.Y;
            r = new Rectangle(x, y, Math.Abs(startPoint.X - currentPoint.X), Math.Abs(startPoint.Y - currentPoint.Y));
        }
        #endregion

        #region NormalizePointInRectangle
        /// <summary>
        /// Clamps the point into r in place. Rectangle.Right and Bottom are exclusive, so the
        /// limits are Right-1 and Bottom-1. For r=(0,0,100,50), the point (120,-5) becomes (99,0).
        /// A point already inside returns early unchanged.
        /// </summary>
        public static void NormalizePointInRectangle(ref Point point, ref Rectangle r)
	    {
            if (r.Contains(point))
            {
                return;
            }
            
            if (point.X < r.Left)
            {
                point.X = r.Left;
            }
            else if (point.X > r.Right - 1)
            {
                point.X = r.Right - 1;
            }

            if (point.Y < r.Top)
            {
                point.Y = r.Top;
            }
            else if (point.Y > r.Bottom - 1)
            {
                point.Y = r.Bottom - 1;
            }
        }
        #endregion

        #region DrawImageWithAlpha
        /// <summary>
        /// Starts from the identity ColorMatrix and scales only the alpha channel by alpha/255. So
        /// 255 draws the image unchanged and 128 draws it at about half opacity. The whole source
        /// image is stretched into rect.
        /// </summary>
        public static void DrawImageWithAlpha(Graphics g, Image src, Rectangle rect, byte alpha)
		{
			ImageAttributes ia = new ImageAttributes();
			
			ColorMatrix cm = new ColorMatrix();
			cm.Matrix33 = alpha / 255f;
			ia.SetColorMatrix(cm);

			g.DrawImage(
				src,
				rect,
				0,0,
				src.Width, src.Height,
				GraphicsUnit.Pixel,
				ia
			);
		}
		#endregion

		#region CreatePath
		/// <summary>
		/// Walks the corners clockwise with quarter arcs that start at 180, 270, 0 and 90 degrees,
		/// and GraphicsPath joins each arc to the next with a straight edge. Each arc's box is one
		/// diameter wide, so arcs overlap when the radius is more than half the width or height. A
		/// radius of zero or less gives a plain rectangle.
		/// </summary>
		public static GraphicsPath CreatePath(Rectangle rect, int radius)
		{
			GraphicsPath path = new GraphicsPath();

			if(radius > 0)
			{
				int diameter = radius * 2;
                path.AddArc(rect.X, rect.Y, diameter, diameter, 180, 90);
                path.AddArc(rect.X + rect.Width - diameter, rect.Y, diameter, diameter, 270, 90);
                path.AddArc(rect.X + rect.Width - diameter, rect.Y + rect.Height - diameter, diameter, diameter,   0, 90);
                path.AddArc(rect.X, rect.Y + rect.Height - diameter, diameter, diameter,  90, 90);
                path.AddLine(rect.X, rect.Y + rect.Height - diameter, rect.X, rect.Y + diameter / 2);
			}
			else
			{
				path.AddRectangle(rect);
			}

            return path;
		}
		#endregion

		#region CreateRoundRectPath
        /// <summary>
        /// Each corner has its own radius and is drawn as a cubic Bezier whose first control point
        /// is the sharp corner itself, with straight edges between the corners. Example: with tlr=4
        /// at (0,0), the top-left curve runs from (0,4) to (4,0). A rectangle with zero or negative
        /// width or height gives an empty path.
        /// </summary>
        public static GraphicsPath CreateRoundRectPath(Rectangle rect, float tlr, float trr, float brr, float blr)
        {
            GraphicsPath path = new GraphicsPath();
            if (rect.Width > 0 && rect.Height > 0)
            {
                //build the rounded frame. The tricky part is to rebuild the lost single-pixel around the bounding rectangle.
                float left = rect.X;
                float top = rect.Y;
                float width = rect.Width;
                float height = rect.Height;

                path.AddBezier(left, top + tlr, left, top, left + tlr, top, left + tlr, top);
                path.AddLine(left + tlr, top, left + width - trr, top);
                path.AddBezier(left + width - trr, top, left + width, top, left + width, top + trr, left + width, top + trr);
                path.AddLine(left + width, top + trr, left + width, top + height - brr);
                path.AddBezier(left + width, top + height - brr, left + width, top + height, left + width - brr, top + height, left + width - brr, top + height);
                path.AddLine(left + width - brr, top + height, left + blr, top + height);
                path.AddBezier(left + blr, top + height, left, top + height, left, top + height - blr, left, top + height - blr);
                path.AddLine(left, top + height - blr, left, top + tlr);
            }

            return path;
        }
		#endregion

		#region GetActualImage
        /// <summary>
        /// Returns null for any image that is not a Bitmap, so the callers draw nothing for it.
        /// When the control is disabled and GrayscaleWhenDisabled is set, the bitmap is cloned
        /// before conversion, which leaves the caller's image untouched. Otherwise the same
        /// instance comes back.
        /// </summary>
        private static Bitmap GetActualImage(DrawContext context, Image image)
        {
            Bitmap bmp = image as Bitmap;

            if (bmp != null)
            {
                if (!context.IsEnabled && context.Treeview.Options.Appearance.GrayscaleWhenDisabled)
                {
                    bmp = (Bitmap)bmp.Clone();
                    BitmapManager.ChangeGrayscaleState(bmp);
                }
            }

            return bmp;
        }
		#endregion

		#region DrawImage
		public static void DrawImage(Image image, DrawContext context, ref Rectangle rect)
		{
            Bitmap bmp = GetActualImage(context, image);

            if (bmp != null)
            {
                context.Graphics.DrawImage(bmp, rect);
                // Compares by reference, so only a clone made by GetActualImage is disposed. The
                // caller's image is left alone.
                if (!ReferenceEquals(bmp, image)) bmp.Dispose();
            }
		}

        public static void DrawImage(DrawContext context, Image image, int x, int y, int width, int height)
        {
            Bitmap bmp = GetActualImage(context, image);

            if (bmp != null)
            {
                context.Graphics.DrawImage(bmp, x, y, width, height);
                if (!ReferenceEquals(bmp, image)) bmp.Dispose();
            }
        }
		#endregion

        #region GetGrayscaleColor
        public static Color GetGrayscaleColor(Color c)
        {
            // The three weights sum to 1, so the byte cast cannot overflow. The input alpha is
            // dropped and the result is opaque. Example: pure red gives 0.299*255 = 76.2,
            // truncated to 76.
            byte b = (byte)(0.299 * c.R + 0.587 * c.G + 0.114 * c.B);

            return Color.FromArgb(b, b, b);
        }
        #endregion

        #region GetMixedColor
        /// <summary>
        /// Blends src over dest by alpha: 0 returns dest's channels and 255 returns src's. Example:
        /// black dest, white src and alpha 128 give 255*128/255 = 128 per channel. Each channel is
        /// truncated, and the result is always fully opaque.
        /// </summary>
        public static Color GetMixedColor(Color dest, Color src, int alpha)
        {
            const int max = 255;

            int inverseAlpha = max - alpha;
            float alpha1 = inverseAlpha / (float)max;
            float alpha2 = alpha / (float)max;
            float src1 = src.R;

            float r = src1 * alpha2 + dest.R * alpha1;
            float g = src.G * alpha2 + dest.G * alpha1;
            float b = src.B * alpha2 + dest.B * alpha1;

            return Color.FromArgb(max, (byte)r, (byte)g, (byte)b);
        }
        #endregion

        #region DrawRectangleGradient

        #region Graphics
        public static void DrawRectangleGradient(Graphics g, Rectangle rect, ColorGradient gradient)
        {
            // Wraps the graphics and rectangle in a new DrawContext so both overloads share one
            // fill routine. Only Graphics and Bounds are set, which is all that routine reads.
            DrawContext context = new DrawContext();
            context.Graphics = g;
            context.Bounds = rect;
            DrawRectangleGradient(context, gradient);
        }
        #endregion

        #region ColorGradient
        public static void DrawRectangleGradient(DrawContext context, ColorGradient gradient)
        {
            // исправление ошибки: не отрисовывается фон под нодом 
            // С прозрачным цветом
            if (gradient.Top.A == 0 && gradient.Bottom.A == 0)
                return;

            Rectangle rect = context.Bounds;

            if (rect.Width <= 0)
                return;
            if (rect.Height <= 0)
                return;

            // When the end colors are equal, the gradient is skipped and a solid brush from the
            // resource tracker is used, which is not disposed here. The gradient brush is created
            // on each call and disposed by its using block.
            if (gradient.Top == gradient.Bottom)
            {
                Brush b = ThemeManager.GetResourceTracker().GetSolidBrush(gradient.Top);
                context.Graphics.FillRectangle(b, rect);
            }
            else
            {
                using (LinearGradientBrush brush = ThemeManager.GetResourceTracker().CreateGradientBrush(rect, gradient.Top, gradient.Bottom, gradient.Angle))
                {
                    context.Graphics.FillRectangle(brush, rect);
                }
            }
        }
        #endregion

        #endregion

        #region DrawPathGradient
        /// <summary>
        /// Follows the same rules as DrawRectangleGradient, but path decides what gets painted.
        /// rect is used only for the size check and as the gradient brush's bounds. Empty or fully
        /// transparent colors at both ends paint nothing.
        /// </summary>
        public static void DrawPathGradient(Graphics graphics, ref Rectangle rect, GraphicsPath path, ColorGradient gradient)
        {
            if (rect.Width <= 0)
                return;
            if (rect.Height <= 0)
                return;

            // исправление ошибки: не отрисовывается фон под нодом 
            // С прозрачным цветом
            if ((gradient.Top.IsEmpty || gradient.Top.A == 0) && (gradient.Bottom.IsEmpty || gradient.Bottom.A == 0))
                return;

            if (gradient.Top == gradient.Bottom)
                graphics.FillPath(ThemeManager.GetResourceTracker().GetSolidBrush(gradient.Top), path);
            else
            {
                using (LinearGradientBrush brush = ThemeManager.GetResourceTracker().CreateGradientBrush(rect, gradient.Top, gradient.Bottom, gradient.Angle))
                    graphics.FillPath(brush, path);
            }
        }
        #endregion

        #region DrawBorders
        /// <summary>
        /// Draws the chosen sides of a rectangle, keeping a wide pen inside it.
        /// </summary>
        public static void DrawBorders(Graphics g, Pen pen, Rectangle rect, QuataVik.FlexibleTreeView.Enums.eBorder borders)
        {
            // The pen width is truncated before halving, so widths 1, 2 and 3 give offsets 0, 1
            // and 1. Strokes are centered on their line, so moving each edge inward by that offset
            // keeps the stroke inside rect. Example: rect (0,0,10,10) with a 3-pixel pen puts the
            // left edge at x=1 and the right edge at x=8.
            int half = (int)pen.Width / 2;
            int right = rect.Right - 1 - half;
            int bottom = rect.Bottom - 1 - half;

            if ((borders & QuataVik.FlexibleTreeView.Enums.eBorder.Left) != 0)
                g.DrawLine(pen, rect.Left + half, rect.Top, rect.Left + half, rect.Bottom - 1);
            if ((borders & QuataVik.FlexibleTreeView.Enums.eBorder.Top) != 0)
                g.DrawLine(pen, rect.Left, rect.Top + half, rect.Right - 1, rect.Top + half);
            if ((borders & QuataVik.FlexibleTreeView.Enums.eBorder.Right) != 0)
                g.DrawLine(pen, right, rect.Top, right, rect.Bottom - 1);
            if ((borders & QuataVik.FlexibleTreeView.Enums.eBorder.Bottom) != 0)
                g.DrawLine(pen, rect.Left, bottom, rect.Right - 1, bottom);
        }
        #endregion
        #region contenttolignv
        /// <summary>
        /// The left and right columns map to Left and Right. The center column and any unlisted
        /// value fall through to Center.
        /// </summary>
        public static HorizontalAlignment ContentAlignmentToHorizontalAlignment(ContentAlignment alignment)
        {
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    return HorizontalAlignment.Left;

                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    return HorizontalAlignment.Right;

                default:
                    return HorizontalAlignment.Center;
            }
        }
        #endregion

        #region ContentAlignment
        /// <summary>
        /// The top and bottom rows map directly. The middle row and any unlisted value give Center.
        /// </summary>
        public static System.Windows.Forms.VisualStyles.VerticalAlignment ContentAlignmentToVerticalAlignment(ContentAlignment alignment)
        {
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    return System.Windows.Forms.VisualStyles.VerticalAlignment.Top;

                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    return System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom;

                default:
                    return System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            }
        }
        #endregion

        #region SplitContentAlignment
        /// <summary>
        /// MiddleCenter has no case of its own. Like any undefined value, it reaches the default
        /// Center/Center pair, and both out parameters are assigned on every path.
        /// </summary>
        public static void SplitContentAlignment(ContentAlignment alignment, out HorizontalAlignment horizontalAlignment, out System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment)
        {
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                    horizontalAlignment = HorizontalAlignment.Left;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Top;
                    return;

                case ContentAlignment.TopCenter:
                    horizontalAlignment = HorizontalAlignment.Center;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Top;
                    return;

                case ContentAlignment.TopRight:
                    horizontalAlignment = HorizontalAlignment.Right;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Top;
                    return;

                case ContentAlignment.MiddleLeft:
                    horizontalAlignment = HorizontalAlignment.Left;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
                    return;

                case ContentAlignment.MiddleRight:
                    horizontalAlignment = HorizontalAlignment.Right;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
                    return;

                case ContentAlignment.BottomLeft:
                    horizontalAlignment = HorizontalAlignment.Left;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom;
                    return;

                case ContentAlignment.BottomCenter:
                    horizontalAlignment = HorizontalAlignment.Center;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom;
                    return;

                case ContentAlignment.BottomRight:
                    horizontalAlignment = HorizontalAlignment.Right;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom;
                    return;

                default:
                    horizontalAlignment = HorizontalAlignment.Center;
                    verticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
                    return;
            }
        }

        #endregion

        #region CalculatePoint
        /// <summary>
        /// Places a box of the given size at the alignment's spot inside parent. Example: parent
        /// (10,10,100,40), size (20,10) and MiddleRight give Y = 10+(40-10)/2 = 25 and X = 110-20 =
        /// 90. Centering uses integer division, which truncates toward zero. A size larger than
        /// parent gives a point left of or above it.
        /// </summary>
        public static Point CalculatePoint(ContentAlignment alignment, ref Rectangle parent, Size size)
        {
            VerticalAlignment verticalAlignment;
            HorizontalAlignment horizontalAlignment;
            SplitContentAlignment(alignment, out horizontalAlignment, out verticalAlignment);

            Point result = Point.Empty;

            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    result.Y = parent.Y;
                    break;
                case VerticalAlignment.Bottom:
                    result.Y = parent.Bottom - size.Height;
                    break;
                case VerticalAlignment.Center:
                default:
                    result.Y = parent.Y + (parent.Height - size.Height) / 2;
                    break;
            }

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    result.X = parent.X;
                    break;
                case HorizontalAlignment.Right:
                    result.X = parent.Right - size.Width;
                    break;
                default:
                    result.X = parent.X + (parent.Width - size.Width) / 2;
                    break;
            }

            return result;
        } 
        #endregion

        #region GetCursorSize
        /// <summary>
        /// Measures the visible part of the current cursor by drawing it into a bitmap. It then
        /// scans rows from the bottom and columns from the right, stops at the first index the
        /// transparency check reports as not transparent, and stores that index as the height or
        /// width. If no index stops the scan, the full size is kept. Example: a 32-pixel cursor
        /// whose lowest drawn row is 19 reports a height of 19.
        /// </summary>
        public static Size GetCursorSize()
        {
            Size s = Cursor.Current.Size;
            // Uses the system cursor size when the current cursor reports an empty size, so the
            // bitmap below is not built from an empty size.
            if (s.IsEmpty)
                s = SystemInformation.CursorSize;

            using (Bitmap backgr = new Bitmap(s.Width, s.Height))
            {
                using (Graphics gr = Graphics.FromImage(backgr))
                {
                    //draw the cursor
                    Cursor.Current.Draw(gr, new Rectangle(new Point(0, 0), Cursor.Current.Size));

                    //shrink bottom border...
                    for (int i = backgr.Height - 1; i >= 0; --i)
                    {
                        if (!backgr.IsRowOrColumnTransparent(i, true))
                        {
                            s.Height = i;
                            break;
                        }
                    }

                    //shrink right border...
                    for (int i = backgr.Width - 1; i >= 0; --i)
                    {
                        if (!backgr.IsRowOrColumnTransparent(i, false))
                        {
                            s.Width = i;
                            break;
                        }
                    }
                }
            }

            return s;
        }
        #endregion

        #region GetDist
        /// <summary>
        /// Returns the straight-line distance between the two points, so (0,0) and (3,4) give 5.
        /// </summary>
        public static double GetDist(Point p, Point p2)
        {
            return Math.Sqrt(Math.Pow(p.X - p2.X, 2) + Math.Pow(p.Y - p2.Y, 2));
        }
        #endregion

        #region ColorToString
        /// <summary>
        /// Color.Empty prints as "empty". Any other color prints as eight hex digits in A, R, G, B
        /// order, so opaque red gives "Argb: 0xFFFF0000". A transparent color that is not Empty
        /// still prints its digits.
        /// </summary>
        public static string ColorToString(Color pColor)
        {
            if (pColor.IsEmpty)
            {
                return "empty";
            }
            return string.Format("Argb: 0x{0:X2}{1:X2}{2:X2}{3:X2}", pColor.A, pColor.R, pColor.G, pColor.B);
        }
        #endregion

        #endregion
    }
}
