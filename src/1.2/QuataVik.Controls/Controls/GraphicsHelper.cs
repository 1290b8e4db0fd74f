/*
 * Static drawing helpers: normalizing and clamping geometry, building rounded-rectangle paths,
 * drawing images with opacity or in grayscale, blending colors, filling gradients, splitting and
 * placing by ContentAlignment, measuring the cursor and formatting colors. The image methods read
 * the DrawContext's enabled state and the tree view's GrayscaleWhenDisabled option to decide
 * whether to draw a grayscale copy. The gradient fills get their brushes from
 * ThemeManager.Instance. GetAlignmentPosition builds on SplitContentAlignment. The class holds no
 * fields, so each call depends only on its arguments, the DrawContext, ThemeManager and the
 * current cursor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Themes;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Imaging;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace QuataVik.Utils
{
    internal static class GraphicsHelper
    {
		#region Rectangles

		/// <summary>
		/// Builds the rectangle spanned by two corner points given in any order: the smaller X and
		/// Y become the origin and the absolute differences become the size. For example, (10,5)
		/// and (4,8) give X=4, Y=5, Width=6, Height=3, and equal coordinates give a zero width or
		/// height.
		/// </summary>
		public static void CreateRectangle(out System.Drawing.Rectangle rect, ref System.Drawing.Point ptFirst, ref System.Drawing.Point ptSecond)
		{
			int nLeft = (ptFirst.X < ptSecond.X) ? ptFirst.X : ptSecond.X;
			int nTop = (ptFirst.Y < ptSecond.Y) ? ptFirst.Y : ptSecond.Y;
			rect = new System.Drawing.Rectangle(nLeft, nTop, Math.Abs(ptSecond.X - ptFirst.X), Math.Abs(ptSecond.Y - ptFirst.Y));
		}

		/// <summary>
		/// Ensures a point stays in bounds
		/// </summary>
		public static void CreatePoint(ref Point a_pt, Rectangle a_rect)
		{
			// A point already inside needs no change; otherwise X is clamped to Left..Right-1,
			// because Contains treats Right and Bottom as outside the rectangle. Example: rect
			// (0,0,10,10) with point (15,-3) ends as (9,0).
			if (a_rect.Contains(a_pt))
				return;

			//point out of bounds...
			if (a_pt.X < a_rect.Left) 
				a_pt.X = a_rect.Left;
			else if (a_pt.X > a_rect.Right - 1)
				a_pt.X = a_rect.Right - 1;

			// Y is clamped to Top..Bottom-1 independently of X, so a point beyond a corner lands
			// on that corner pixel.
			if (a_pt.Y < a_rect.Top)
				a_pt.Y = a_rect.Top;
			else if (a_pt.Y > a_rect.Bottom - 1)
				a_pt.Y = a_rect.Bottom - 1;
		}

		#endregion Rectangles 

        #region Images
        /// <summary>
        /// Draw a transparent image
        /// </summary>
        public static void CreateTransparentBitmap(Graphics gfx, Image img, Rectangle rect, byte opacity)
        {
            ImageAttributes attr = new ImageAttributes();
            // A new ColorMatrix is the identity, which leaves the color channels unchanged, and
            // Matrix33 scales alpha. Opacity 255 therefore draws the image as is, and 128 draws it
            // at about half strength (128/255 ≈ 0.502).
            ColorMatrix colorMatrix = new ColorMatrix();
            colorMatrix.Matrix33 = opacity / 255.0f;
            attr.SetColorMatrix(colorMatrix);
            // The whole source image, measured in pixels, is scaled into rect through the
            // alpha-adjusted attributes.
            gfx.DrawImage(      
            img,                        // Source image
            rect,                       // Destination rectangle
            0, 0,                       // Source rectangle x, y
            img.Width, img.Height,  // Source rectangle width, height
            GraphicsUnit.Pixel,		// Unit of measurment
            attr);         // ImageAttributes for destination image
        }

        /// <summary>
        /// Creates a rounded graphics path for background painting
        /// </summary>
        public static GraphicsPath CreateRoundRectPath(Rectangle rect, int roundedness)
        {
            // A zero or negative radius gives a plain rectangle path; a positive one is used for
            // all four corners.
            if (roundedness > 0)
            {
                return CreateRoundRectPath(rect, roundedness, roundedness, roundedness, roundedness);
            }
            else
            {
                GraphicsPath path = new GraphicsPath();
                path.AddRectangle(rect);
                return path;
            }
        }


        /// <summary>
        /// Creates a rounded path
        /// </summary>
        public static GraphicsPath CreateRoundRectPath(Rectangle rect, float tlr, float trr, float brr, float blr)
        {
            GraphicsPath path = new GraphicsPath();
            // A zero or negative width or height returns an empty path instead of a degenerate
            // figure.
            if (rect.Width > 0 && rect.Height > 0)
            {
                //build the rounded frame. The tricky part is to rebuild the lost single-pixel around the bounding rectangle.
                float left = rect.X;
                float top = rect.Y;
                float width = rect.Width;
                float height = rect.Height;

                // The outline is traced clockwise from the left edge just below the top-left
                // corner, and each corner is a Bezier whose first control point is the rectangle's
                // own corner. Example: rect (0,0,20,10) with all radii 4 starts at (0,4), curves
                // to (4,0), then runs straight to (16,0) before the next corner.
                path.AddBezier(left, top + tlr, left, top, left + tlr, top, left + tlr, top);
                path.AddLine(left + tlr, top, left + width - trr, top);
                path.AddBezier(left + width - trr, top, left + width, top, left + width, top + trr, left + width, top + trr);
                path.AddLine(left + width, top + trr, left + width, top + height - brr);
                path.AddBezier(left + width, top + height - brr, left + width, top + height, left + width - brr, top + height, left + width - brr, top + height);
                path.AddLine(left + width - brr, top + height, left + blr, top + height);
                path.AddBezier(left + blr, top + height, left, top + height, left, top + height - blr, left, top + height - blr);
                // This final edge ends at (left, top+tlr), the start of the first curve, so the
                // outline returns to where it began.
                path.AddLine(left, top + height - blr, left, top + tlr);
            }

            return path;
        }

        /// <summary>
        /// Returns the caller's bitmap unless drawing is disabled and the tree view's
        /// GrayscaleWhenDisabled option is on. In that case a clone is passed to MakeGrayscale, so
        /// the caller's image is left unaltered. An Image that is not a Bitmap becomes null here,
        /// so both CreateImage overloads draw nothing for it.
        /// </summary>
        private static Bitmap TryGetGrayscaledBitmap(DrawContext pContext, Image image)
        {
            Bitmap bitmap = (image as Bitmap);
            // Read as: the bitmap is non-null, the context is disabled and the option is set.
            if (!(bitmap == null || pContext.IsEnabled || !pContext.Treeview.Options.Appearance.GrayscaleWhenDisabled))
            {
                bitmap = (Bitmap)bitmap.Clone();
                bitmap.MakeGrayscale();
            }
            return bitmap;
        }

        public static void CreateImage(Image pImage, DrawContext pContext, ref System.Drawing.Rectangle rect)
        {

            Bitmap image = GraphicsHelper.TryGetGrayscaledBitmap(pContext, pImage);
            if (image != null)
            {
                pContext.Graphics.DrawImage(image, rect);
                // Only the grayscale clone made for this call is disposed; the caller keeps
                // ownership of the image it passed in.
                if (!ReferenceEquals(image, pImage))
                    image.Dispose();
            }
        }

        /// <summary>
        /// Same as the rectangle overload, but the destination is given as left, top, width and
        /// height.
        /// </summary>
        public static void CreateImage(DrawContext pContext, Image pImage, Int32 pLeft, Int32 pTop, Int32 pWidth, Int32 pHeight)
        {
            Bitmap image = GraphicsHelper.TryGetGrayscaledBitmap(pContext, pImage);
            if (image != null)
            {
                pContext.Graphics.DrawImage(image, pLeft, pTop, pWidth, pHeight);
                if (!ReferenceEquals(image, pImage))
                    image.Dispose();
            }
        }   




        public static Color ReplaceWithGrayShadeColor(Color a_clr)
		{	
			// Weights 0.299, 0.587 and 0.114 are the common luma coefficients and sum to 1, so the
			// shade stays within 0..255. Pure red (255,0,0) gives 76.245, which truncates to 76.
			// The input alpha is dropped and the result is opaque.
			byte shade = (byte) (.299 * a_clr.R + .587 * a_clr.G + .114 * a_clr.B);
			//gray shade
			return Color.FromArgb(shade, shade, shade);
		}

		/// <summary>
		/// Calculates a color between two colors. 
		/// The amount of adjection is specified by the Ratio parameter 0=First Color is returned, 255= Second color is returned
		/// </summary>
		public static Color CreateIntermediateColor(Color a_clrFirst, Color a_clrSecond, int Ratio)
		{
			// Ratio is meant to lie in 0..255. Each channel is a weighted average truncated by the
			// byte cast, and the result's alpha is always 255. Black and white with Ratio 64 give
			// about 64 in each channel.
			float fracFirst = (255 - Ratio) / (float)255 ;
			float fracSec =   (Ratio) / (float)255;
			
			float red =    (a_clrFirst.R * fracFirst + a_clrSecond.R * fracSec);
			float green =  (a_clrFirst.G * fracFirst + a_clrSecond.G * fracSec);
			float blue =   (a_clrFirst.B * fracFirst + a_clrSecond.B * fracSec);

			return Color.FromArgb(255, (byte)red, (byte)green, (byte)blue);
		}

		public static void DrawRectangleGradient(DrawContext pGfx, ColorGradient a_GrientationId)
		{
            // Fills the context's Bounds on its Graphics.
            DrawRectangleGradient(pGfx.Graphics, pGfx.Bounds, a_GrientationId);
		}

        /// <summary>
        /// This function draws colored region (using the GradientBgr repository)
        /// according to the passed parameters...
        /// </summary>

        public static void DrawRectangleGradient(System.Drawing.Graphics pGfx, Rectangle pRect, ColorGradient a_GradientId)
        {
            Rectangle rect;

            Color cTop = a_GradientId.Top;
            // Nothing is drawn only when both ends are fully transparent; a gradient with one
            // transparent end still draws.
            if (cTop.A == 0)
            {
                if (a_GradientId.Bottom.A == 0)
                {
                    return;
                }
            }

            rect = pRect;

            if (rect.Width > 0 && rect.Height > 0)
            {

                // Equal end colors use a solid brush from ThemeManager. Otherwise a
                // LinearGradientBrush spans rect at the gradient's Angle and is disposed by the
                // using block after the fill.
                if (a_GradientId.Top == a_GradientId.Bottom)
                {
                    System.Drawing.Brush brush = ThemeManager.Instance.CreateBrush(a_GradientId.Top);
                    pGfx.FillRectangle(brush, rect);
                }
                else
                {
    
                    using (LinearGradientBrush brush = ThemeManager.Instance.CreateBrush(rect, a_GradientId.Top, a_GradientId.Bottom, a_GradientId.Angle))
                    {
                        pGfx.FillRectangle(brush, rect);
                    }
                }
            }

        }


        /// <summary>
        /// This function draws colored region (using the GradientBgr repository)
        /// according to the passed parameters...
        /// </summary>

        public static void DrawRectangleGradient(System.Drawing.Graphics pGfx, ref Rectangle pRect, GraphicsPath pPath, ColorGradient a_GradientId)
        {

            // The shape filled is pPath. pRect only sets the extent of the gradient, and it must
            // have a positive size or nothing is drawn.
            if (pRect.Width <= 0 || pRect.Height <= 0) return;

            // Color.Empty and any color with zero alpha count as transparent; the fill is skipped
            // only when both ends are.
            if (a_GradientId.Top == System.Drawing.Color.Empty || a_GradientId.Top.A == 0)
            {
                if (a_GradientId.Bottom == System.Drawing.Color.Empty || a_GradientId.Bottom.A == 0)
                {
                    return;
                }
            }


            if (a_GradientId.Top == a_GradientId.Bottom)
            {
                pGfx.FillPath(ThemeManager.Instance.CreateBrush(a_GradientId.Top), pPath);
            }
            else
            {
                using (LinearGradientBrush brush = ThemeManager.Instance.CreateBrush(pRect, a_GradientId.Top, a_GradientId.Bottom, a_GradientId.Angle))
                {
                    pGfx.FillPath(brush, pPath);
                }
            }


        }

        /// <summary>
        /// The three Left values map to Left and the three Right values map to Right. The Center
        /// column and any other value map to Center.
        /// </summary>
        public static HorizontalAlignment GetHoriziontalAlignment(ContentAlignment a)
        {
            //check for left
            switch (a)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    return HorizontalAlignment.Left;

                //right
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    return HorizontalAlignment.Right;

                //center
                default:
                    return HorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// The three Top values map to Top and the three Bottom values map to Bottom. The Middle
        /// row and any other value map to Center.
        /// </summary>
        public static VerticalAlignment GetVerticalAlignment(ContentAlignment a)
        {
            //assert top 
            switch (a)
            {
                //top
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    return VerticalAlignment.Top;

                //bottom
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    return VerticalAlignment.Bottom;

                default:
                    return VerticalAlignment.Center;
            }
        }

        /// <summary>
        /// Gives both parts from one switch. MiddleCenter, and any value outside the eight listed
        /// cases, falls to default and yields Center, Center.
        /// </summary>
        public static void SplitContentAlignment(ContentAlignment a, out HorizontalAlignment pHorizontalAlignment, out VerticalAlignment pVerticalAlignment)
        {
            //check for top
            switch (a)
            {
                case ContentAlignment.TopLeft:
                    pHorizontalAlignment = HorizontalAlignment.Left;
                    pVerticalAlignment = VerticalAlignment.Top;
                    break;

                case ContentAlignment.TopCenter:
                    pHorizontalAlignment = HorizontalAlignment.Center;
                    pVerticalAlignment = VerticalAlignment.Top;
                    break;

                //right
                case ContentAlignment.TopRight:
                    pHorizontalAlignment = HorizontalAlignment.Right;
                    pVerticalAlignment = VerticalAlignment.Top;
                    break;

                //left
                case ContentAlignment.MiddleLeft:
                    pHorizontalAlignment = HorizontalAlignment.Left;
                    pVerticalAlignment = VerticalAlignment.Center;
                    break;
                //right
                case ContentAlignment.MiddleRight:
                    pHorizontalAlignment = HorizontalAlignment.Right;
                    pVerticalAlignment = VerticalAlignment.Center;
                    break;

                case ContentAlignment.BottomLeft:
                    pHorizontalAlignment = HorizontalAlignment.Left;
                    pVerticalAlignment = VerticalAlignment.Bottom;
                    break;

                case ContentAlignment.BottomCenter:
                    pHorizontalAlignment = HorizontalAlignment.Center;
                    pVerticalAlignment = VerticalAlignment.Bottom;
                    break;

                case ContentAlignment.BottomRight:
                    pHorizontalAlignment = HorizontalAlignment.Right;
                    pVerticalAlignment = VerticalAlignment.Bottom;
                    break;

                default:
                    pHorizontalAlignment = HorizontalAlignment.Center;
                    pVerticalAlignment = VerticalAlignment.Center;
                    break;
            }
        }

        public static Point GetAlignmentPosition(ContentAlignment a, ref Rectangle a_Bounds, Size a_Size)
        {
            // Returns the top-left point for an item of a_Size placed inside a_Bounds. Centering
            // uses integer division, so an odd leftover pixel goes to the right or bottom.
            // Example: bounds (10,20,100,50) and size 30x10 with MiddleCenter give
            // X=10+(100-30)/2=45 and Y=20+(50-10)/2=40; BottomRight gives X=110-30=80 and
            // Y=70-10=60.
            Point p = Point.Empty;
            HorizontalAlignment h;
            VerticalAlignment v;
            SplitContentAlignment(a, out h, out v);

            //center or top (default)
            switch (v)
            {
                case VerticalAlignment.Bottom:
                    p.Y = a_Bounds.Bottom - a_Size.Height;
                    break;

                case VerticalAlignment.Center:
                    p.Y = a_Bounds.Y + (a_Bounds.Height - a_Size.Height) / 2;
                    break;

                // The default branch is the Top case.
                default:
                    p.Y = a_Bounds.Y;
                    break;
            }

            switch (h)
            {
                case HorizontalAlignment.Right:
                    p.X = a_Bounds.Right - a_Size.Width;
                    break;

                case HorizontalAlignment.Left:
                    p.X = a_Bounds.X;
                    break;

                // The default branch is the Center case.
                default:
                    p.X = a_Bounds.X + (a_Bounds.Width - a_Size.Width) / 2;
                    break;
            }

            return p;
        }

        /// <summary>
        /// Starts from the current cursor's nominal size, draws the cursor into a bitmap of that
        /// size, then trims the bottom and right edges.
        /// </summary>
        public static Size GetCursorSize()
        {
            Size s = Cursor.Current.Size;

            using (Bitmap backgr = new Bitmap(s.Width, s.Height))
            {
                using (Graphics gr = Graphics.FromImage(backgr))
                {
                    //draw the cursor
                    Cursor.Current.Draw(gr, new Rectangle(new Point(0, 0), Cursor.Current.Size));

                    //shrink bottom border...
                    for (int i = backgr.Height - 1; i >= 0; --i)
                    {
                        // Indices run upward from the last row. At the first index where bt.rb
                        // returns false, the height becomes that index and the scan stops; if it
                        // never returns false, the height stays at the nominal size.
                        if (!bt.rb(backgr, i, true))
                        {
                            s.Height = i;
                            break;
                        }
                    }

                    //shrink right border...
                    for (int i = backgr.Width - 1; i >= 0; --i)
                    {
                        // The same scan runs over the width from the right edge, with false as the
                        // third argument.
                        if (!bt.rb(backgr, i, false))
                        {
                            s.Width = i;
                            break;
                        }
                    }
                }
            }

            return s;
        }

        public static Color GetIntermediateColorPower(Color a_clrFrom, Color a_clrTo, Single a_nBase)
        {
            int a = a_clrFrom.A;
            int r = a_clrFrom.R;
            int g = a_clrFrom.G;
            int b = a_clrFrom.B;
            int aa = a_clrTo.A;
            int rr = a_clrTo.R;
            int gg = a_clrTo.G;
            int bb = a_clrTo.B;

            int na, nr, ng, nb;

            // Each channel, alpha included, is from - (from - to) * a_nBase, so 0 returns
            // a_clrFrom and 1 returns a_clrTo. The result is made absolute, truncated to int and
            // capped at 255 below. Example: red going from 200 to 100 with base 0.5 gives 200 -
            // 100*0.5 = 150.
            na = (int)Math.Abs(a - ((a - aa) * a_nBase));
            nr = (int)Math.Abs(r - ((r - rr) * a_nBase));
            ng = (int)Math.Abs(g - ((g - gg) * a_nBase));
            nb = (int)Math.Abs(b - ((b - bb) * a_nBase));

            if (na > 255) na = 255;
            if (nr > 255) nr = 255;
            if (ng > 255) ng = 255;
            if (nb > 255) nb = 255;

            return Color.FromArgb(na, nr, ng, nb);

        }

        public static double GetDist(Point p, Point p2)
        {
            // Euclidean distance; for example, (0,0) to (3,4) gives 5.
            return Math.Sqrt(Math.Pow(p.X - p2.X, 2) + Math.Pow(p.Y - p2.Y, 2));
        }
        #endregion Images

        public static string ColorToString(Color pColor)
        {
            // Color.Empty yields "empty". Any other color is written as alpha, red, green and blue
            // in two hex digits each, so opaque red gives "Argb: 0xFFFF0000".
            if (pColor.IsEmpty)
            {
                return "empty";
            }
            return string.Format("Argb: 0x{0:X2}{1:X2}{2:X2}{3:X2}", pColor.A, pColor.R, pColor.G, pColor.B);
        }
    }
}
