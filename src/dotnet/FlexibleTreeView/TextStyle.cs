/*
 * Holds how links in HTML content look: a normal style, a hovered style and a cursor, which
 * default to underline, underline and the hand cursor. Each setter stores a new value only when it
 * differs from the current one, then calls changedHandler with this as sender and null event
 * arguments. The ShouldSerialize methods compare against those same defaults, so only changed
 * values are persisted.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;
using QuataVik.FlexibleTreeView.Classes.Html;

namespace QuataVik.FlexibleTreeView
{
	public class TextStyle
	{
		/// <summary>
		/// Internal so owning code can attach to it; OnChanged skips the call when it is null.
		/// </summary>
		internal EventHandler changedHandler;
		private eTextStyle linkStyle;
		private eTextStyle linkHotStyle;
		private Cursor linkCursor;


		public TextStyle()
		{
			linkStyle = eTextStyle.Underline; 
			linkHotStyle = eTextStyle.Underline;
			linkCursor = Cursors.Hand;
		}


		[Editor("QuataVik.FlexibleTreeView.Design.LinkTextStyleEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		[Description("Gets or sets the link (<a href='www.domain.com'>) font style.")]
		public eTextStyle LinkStyle
		{
			get { return linkStyle; }
			// Masks the value with a fixed bit mask before comparing, so other flag bits are
			// discarded and never stored.
			set { value &= (eTextStyle)12; if (linkStyle != value) { linkStyle = value; OnChanged(); } }
		}
		private bool ShouldSerializeLinkStyle() { return LinkStyle != eTextStyle.Underline; }

		[Editor("QuataVik.FlexibleTreeView.Design.LinkTextStyleEditor, QuataVik.FlexibleTreeView.Design, Version=5.1.10.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
		[Description("Gets or sets the link (<a href='www.domain.com'>) font style under the mouse cursor.")]
		public eTextStyle LinkHotStyle
		{
			get { return linkHotStyle; }
			// Uses the same masking and change check as LinkStyle.
			set { value &= (eTextStyle)12; if (linkHotStyle != value) { linkHotStyle = value; OnChanged(); } }
		}
		private bool ShouldSerializeLinkHotStyle() { return LinkHotStyle != eTextStyle.Underline; }

		[Description("Gets or sets the mouse cursor over the link (<a href='www.domain.com'>) in a HTML content.")]
		public Cursor LinkCursor
		{
			get { return linkCursor; }
			set
			{
				// Null is rejected, so LinkCursor always holds a cursor.
				if (value == null) throw new ArgumentNullException(dq.xy(-834360784));
				if (linkCursor != value) { linkCursor = value; OnChanged(); }
			}
		}
		private bool ShouldSerializeLinkCursor() { return LinkCursor != Cursors.Hand; }

		private void OnChanged() { if (changedHandler != null) changedHandler(this, null); }
		/// <summary>
		/// Checks only the two styles; a changed cursor does not make IsEmpty return false.
		/// </summary>
		public bool IsEmpty() { return LinkStyle == eTextStyle.Underline && LinkHotStyle == eTextStyle.Underline; }
	}
}
