/*
 * Holds the font styles for links in HTML text, both normal and under the mouse, plus the cursor
 * shown over them. StyleChanged is raised only when one of the three values actually changes. The
 * ShouldSerialize methods let the designer skip values equal to the defaults, Underline and
 * Cursors.Hand. IsEmpty checks only the two link styles; the cursor plays no part in it.
 */
namespace QuataVik.FlexibleTreeView.Text
{
   using System;
   using System.ComponentModel;
   using System.Diagnostics;
   using System.Windows.Forms;
   using System.Drawing.Design;

   public class TextStyle
   {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal EventHandler StyleChanged;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private eTextStyle linkStyle = eTextStyle.Underline;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private eTextStyle linkHotStyle = eTextStyle.Underline;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private Cursor linkCursor = Cursors.Hand;

      #region << Constructor >>

      public TextStyle()
      {
      }
      #endregion << Constructor >>

      [Description("Gets or sets the link (<a href='www.domain.com'>) font style.")]
      [Editor("QuataVik.FlexibleTreeView.Design.Editors.TextStyleEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
      public eTextStyle LinkStyle
      {
         get
         {
            return linkStyle;
         }
         set
         {
            // Assigning the current value raises no event.
            if (linkStyle != value)
            {
               linkStyle = value;
               OnStyleChanged();
            }
         }
      }

      private Boolean ShouldSerializeLinkStyle()
      {
         return LinkStyle != eTextStyle.Underline;
      }

      [Description("Gets or sets the link (<a href='www.domain.com'>) font style under the mouse cursor.")]
      [Editor("QuataVik.FlexibleTreeView.Design.Editors.TextStyleEditor, QuataVik.FlexibleTreeView.Design, Version=6.1.0.0, Culture=neutral, PublicKeyToken=a0f39221011ef811", typeof(UITypeEditor))]
      public eTextStyle LinkHotStyle
      {
         get
         {
            return linkHotStyle;
         }
         set
         {
            if (linkHotStyle != value)
            {
               linkHotStyle = value;
               OnStyleChanged();
            }
         }
      }

      private Boolean ShouldSerializeLinkHotStyle()
      {
         return LinkHotStyle != eTextStyle.Underline;
      }

      [Description("Gets or sets the mouse cursor over the link (<a href='www.domain.com'>) in a HTML content.")]
      public Cursor LinkCursor
      {
         get
         {
            return linkCursor;
         }
         set
         {
            // A null cursor is rejected before the comparison, so linkCursor is never null.
            ArgumentChecks.RequireNotNull(value, ResourceStrings.afh(-552959144));
            if (linkCursor != value)
            {
               linkCursor = value;
               OnStyleChanged();
            }
         }
      }

      private Boolean ShouldSerializeLinkCursor()
      {
         return LinkCursor != Cursors.Hand;
      }

      private void OnStyleChanged()
      {
         // Passes null rather than EventArgs.Empty as the event arguments.
         if (StyleChanged != null)
            StyleChanged(this, null);
      }

      /// <summary>
      /// True only when both link styles are still Underline; a changed cursor does not make the
      /// style non-empty.
      /// </summary>
      public Boolean IsEmpty()
      {
         if (LinkStyle != eTextStyle.Underline)
         {
            return false;
         }
         return (LinkHotStyle == eTextStyle.Underline);
      }
   }
}
