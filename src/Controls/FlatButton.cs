/*
 * Draws a flat button entirely by hand. Each paint fills the background, then draws the text
 * inside the padding, the aligned and shifted image, a dotted focus rectangle and finally a
 * one-pixel border. Mouse enter and leave toggle a hot flag, which switches the border between
 * BorderColor and HotBorderColor. Every property setter and hot change calls Invalidate, so the
 * change appears on the next paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using eTextRenderingHint = System.Drawing.Text.TextRenderingHint;

namespace QuataVik.FlexibleTreeView.Controls
{
	/// <summary>Represents a clickable button control that uses flat style and
	/// can have a different border color when hot and a different text color when disabled.</summary>
	internal class FlatButton : Button
	{
		public FlatButton()
		{
			// With UserPaint and AllPaintingInWmPaint, OnPaint alone produces the image and no
			// separate background erase happens; DoubleBuffer avoids flicker while the layers are
			// drawn one after another.
			ControlStyles vStyle = ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer;
			SetStyle(vStyle, true);
		}

		private bool IsHot;
		private bool m_AntiAlias;
		private int m_ImageHorzShift;
		private Color m_BorderColor;
		/// <summary>
		/// ShouldSerializeHotBorderColor compares against this same literal, so a change here must
		/// be repeated there.
		/// </summary>
		private Color m_HotBorderColor = Color.FromArgb(242,148,54);
		private Color m_ForeColorDisabled = Color.Gray;

		[DefaultValue(false)]
		public bool AntiAlias
		{
			get { return m_AntiAlias; }
			set { m_AntiAlias = value; Invalidate(); }
		}

		[Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=1.2.1.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof (UITypeEditor))]
		public Color BorderColor
		{
			get { return m_BorderColor; }
			set
			{
				if (m_BorderColor != value)
				{
					m_BorderColor = value;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// An empty BorderColor is left out of serialization and also means OnPaint draws no border
		/// while the mouse is not over the button.
		/// </summary>
		private bool ShouldSerializeBorderColor() { return !this.BorderColor.IsEmpty; }

		[Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=1.2.1.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof (UITypeEditor))]
		public Color HotBorderColor
		{
			get { return m_HotBorderColor; }
			set
			{
				if (m_HotBorderColor != value)
				{
					m_HotBorderColor = value;
					Invalidate();
				}
			}
		}
		private bool ShouldSerializeHotBorderColor() { return m_HotBorderColor != Color.FromArgb(242, 148, 54); }

		[Editor("QuataVik.FlexibleTreeView.Design.ColorEditor, QuataVik.FlexibleTreeView.Design, Version=1.2.1.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof (UITypeEditor))]
		public Color ForeColorDisabled
		{
			get { return m_ForeColorDisabled; }
			set
			{
				if (m_ForeColorDisabled != value)
				{
					m_ForeColorDisabled = value;
					Invalidate();
				}
			}
		}
		private bool ShouldSerializeForeColorDisabled() { return !m_ForeColorDisabled.IsEmpty; }

		[Description("Image horizontal shift size.")]
		[DefaultValue(0)]
		public int ImageHorzShift
		{
			get { return m_ImageHorzShift; }
			set { m_ImageHorzShift = value; Invalidate(); }
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			IsHot = true;
			// Invalidate runs before the base handler, so the hot border is repainted even if a
			// MouseEnter subscriber throws.
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			IsHot = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle vBounds = ClientRectangle;
			Rectangle vInnerBounds = vBounds;
			if (vBounds.Width == 0 ||
				vBounds.Height == 0)
			{
				return;
			}

			using (Brush vBrush = new SolidBrush(this.BackColor))
				e.Graphics.FillRectangle(vBrush, vBounds);

			e.Graphics.TextRenderingHint = AntiAlias ? eTextRenderingHint.ClearTypeGridFit : eTextRenderingHint.SystemDefault;

			if (!string.IsNullOrEmpty(Text))
			{
				// Padding shrinks only the text area; the image, focus rectangle and border still
				// use the full client bounds.
				vInnerBounds.X += Padding.Left;
				vInnerBounds.Width -= Padding.Horizontal;
				vInnerBounds.Y += Padding.Top;
				vInnerBounds.Height -= Padding.Vertical;

				using (StringFormat vFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap))
				{
					vFormat.Alignment = TextHelper.ToHorzStringAlignment(TextAlign);
					vFormat.LineAlignment = TextHelper.ToVertStringAlignment(TextAlign);

					using (Brush vBrush = new SolidBrush(Enabled ? ForeColor : ForeColorDisabled))
						e.Graphics.DrawString(Text, Font, vBrush, vInnerBounds, vFormat);
				}
			}

			if (Image != null)
			{
				// The image is placed against the full client bounds and then moved right by
				// ImageHorzShift; for example, a shift of 4 moves it 4 pixels right, and a
				// negative shift moves it left.
				Point vPoint = GraphicsHelper.CalculatePoint(ImageAlign, ref vBounds, Image.Size);
				vPoint.X += ImageHorzShift;
				e.Graphics.DrawImage(Image, vPoint.X, vPoint.Y, Image.Width, Image.Height);
			}

			if (Focused)
			{
				vInnerBounds = vBounds;
				vInnerBounds.Inflate(-2, -2);
				// DrawRectangle covers width+1 by height+1 pixels, hence the extra 1; on a 100x30
				// button the dotted rectangle spans pixels 2..97 by 2..27.
				vInnerBounds.Width -= 1;
				vInnerBounds.Height -= 1;

				using (Pen vPen = new Pen(Color.Black))
				{
					vPen.DashStyle = DashStyle.Dot;
					e.Graphics.DrawRectangle(vPen, vInnerBounds);
				}
			}

			// This layer is drawn last, so the border sits over any text or image that reaches the
			// edge.
			Color vBorderColor = IsHot ? HotBorderColor : BorderColor;
			if (!vBorderColor.IsEmpty)
			{
				using (Pen vPen = new Pen(vBorderColor))
				{
					// The same width+1 rule applies: a 100x30 client needs a 99x29 rectangle to
					// stay on pixels 0..99 by 0..29.
					vBounds.Width -= 1;
					vBounds.Height -= 1;
					e.Graphics.DrawRectangle(vPen, vBounds);
				}
			}
		}
	}
}
