/*
 * Measures and draws single-line and multi-line text for the tree view with TextRenderer. HTML
 * text goes first to HtmlTextHelper, and plain text is the fallback. All measurement runs through
 * MeasureTextParts, which reads widths from a lock-guarded cache and adds a cached italic overhang
 * for the last character. The cache is keyed by font, rendering hint and a number assigned to each
 * string. Wrapped text is laid out by WrapTextLines: MeasurePlainText calls it in measure-only
 * mode and DrawText calls it clipped to bounds. A timer empties the static caches every ten
 * minutes, and entries are rebuilt on demand after that.
 */
namespace QuataVik.FlexibleTreeView.Text
{
   using System;
   using System.Drawing;
   using System.Drawing.Text;
   using System.Windows.Forms;
   using System.Text;
   using System.Diagnostics;
   using System.Collections.Generic;
   using QuataVik.FlexibleTreeView.Drawing;
   using System.Collections.Specialized;
   using QuataVik.FlexibleTreeView.Text.Html;

   public static class TextLayoutHelper
   {
      /// <summary>
      /// A 1x1 bitmap that serves only as a Graphics source through Graphics.FromImage when no draw
      /// context is given; the shown code only measures with that Graphics.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private static readonly Bitmap measureBitmap;
      /// <summary>
      /// Maps a font key (hash code, size, ClearType marker) to the extra width each last character
      /// gains from italic. It has its own lock.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private static readonly Dictionary<String, Dictionary<Char, Int32>> italicOverhangs;
      /// <summary>
      /// Measured sizes, keyed first by a font/style/hint string and then by the number textIds
      /// gives the text. textIds and this dictionary share the lock on sizeCache.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private static readonly Dictionary<String, Dictionary<Int32, Size>> sizeCache;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private static readonly HybridDictionary textIds;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private static System.Threading.Timer clearTimer;

      static TextLayoutHelper()
      {
         textIds = new HybridDictionary(20, false);
         measureBitmap = new Bitmap(1, 1);
         italicOverhangs = new Dictionary<String, Dictionary<Char, Int32>>();
         sizeCache = new Dictionary<String, Dictionary<Int32, Size>>();
         // The first callback comes after 600000 ms (10 minutes), then every 10 minutes, on a
         // thread-pool thread, which is why the caches are locked.
         clearTimer = new System.Threading.Timer(ClearCaches, null, 600000, 600000);
      }

      /// <summary>
      /// Clears textIds together with sizeCache under one lock. New numbers are Count + 1, so they
      /// restart at 1 once textIds is empty; clearing only one of the two would let a new string
      /// pick up another string's cached size.
      /// </summary>
      private static void ClearCaches(Object state)
      {
         lock (sizeCache)
         {
            sizeCache.Clear();
            textIds.Clear();
         }
         lock (italicOverhangs)
         {
            italicOverhangs.Clear();
         }
      }

      /// <summary>
      /// Returns the left edge for a line of the given width inside context.Bounds, never left of
      /// Bounds.X. Example with Bounds X=10, Width=100: a width of 40 gives 10+30=40 for Center and
      /// 110-40=70 for Far; a width of 150 with Far gives -40, which is clamped to 10.
      /// </summary>
      internal static Int32 GetAlignedX(StringAlignment alignment, DrawContext context, Int32 width)
      {
         Int32 x;
         switch (alignment)
         {
            case StringAlignment.Near:
               return context.Bounds.X;
            case StringAlignment.Far:
               x = context.Bounds.Right - width;
               break;
            // Center and any other value are centred here; integer division drops the odd pixel of
            // the gap.
            default:
               x = context.Bounds.X + ((context.Bounds.Width - width) / 2);
               break;
         }
         if (x < context.Bounds.X)
         {
            x = context.Bounds.X;
         }
         return x;
      }

      #region << Internal - MeasureText >>

      /// <summary>
      /// Measures text with TextRenderer and memoizes the result. The key combines font name, size,
      /// style and whether ClearType grid fitting is on, since each of these changes the width.
      /// Lookup and insert both happen under the sizeCache lock. The recursive calls for trailing
      /// spaces re-enter that lock on the same thread, which C# lock allows, and textId is fixed
      /// before they run.
      /// </summary>
      private static Size MeasureCachedText(Graphics graphics, String text, Font font)
      {
         var key = new StringBuilder(font.Name, 50);
         key.Append(String.Format(ResourceStrings.afh(-552951195), font.Size, (Int32)font.Style));
         if (graphics.TextRenderingHint == TextRenderingHint.ClearTypeGridFit)
         {
            // The 'a' suffix keeps ClearType grid-fit widths apart from other widths for the same
            // font.
            key.Append('a');
         }
         lock (sizeCache)
         {
            Int32 textId;
            if (!textIds.Contains(text))
            {
               // Count + 1 stays unique only because entries are never removed one at a time, only
               // all together in ClearCaches.
               textId = textIds.Count + 1;
               textIds.Add(text, textId);
            }
            else
            {
               textId = (Int32)textIds[text];
            }
            Dictionary<Int32, Size> sizes;
            if (!sizeCache.ContainsKey(key.ToString()))
            {
               sizes = new Dictionary<Int32, Size>();
               sizeCache.Add(key.ToString(), sizes);
            }
            else
            {
               sizes = sizeCache[key.ToString()];
            }
            if (!sizes.ContainsKey(textId))
            {
               // NoPadding drops the side padding TextRenderer adds by default, and NoPrefix keeps
               // '&' literal, so cached widths match how DrawText renders the text.
               var size = TextRenderer.MeasureText(graphics, text, font, Size.Empty, TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
               // Mono leaves trailing spaces out of the width (Windows counts them): measure them before a bar, less the bar
               if (!MessageHelper.NativeMethods.HasUser32 && text.EndsWith(" "))
                  size.Width = MeasureCachedText(graphics, text + "|", font).Width - MeasureCachedText(graphics, "|", font).Width;
               sizes.Add(textId, size);
               return size;
            }
            return sizes[textId];
         }
      }
      #endregion << Internal - MeasureText >>

      /// <summary>
      /// Measures the text size using the specified draw context.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <param name="context">The draw context.</param>
      /// <param name="font">The font.</param>
      /// <param name="options">The options.</param>
      /// <returns>Text size</returns>
      public static Size MeasureText(String text, DrawContext context, Font font, eTextOptions options)
      {
         // Null or empty text measures as Size.Empty before any font work.
         ArgumentChecks.RequireNotNull(context, ResourceStrings.afh(-552951623));
         ArgumentChecks.RequireNotNull(font, ResourceStrings.afh(-552947012));
         if (String.IsNullOrEmpty(text))
            return Size.Empty;
         if ((options & eTextOptions.SupportHtml) == eTextOptions.SupportHtml)
         {
            Size htmlSize;
            // When HtmlTextHelper.MeasureText returns false, htmlSize is ignored and the text is
            // measured as plain text, wrapped or not depending on WrapText.
            if (HtmlTextHelper.MeasureText(text, context, font, options, out htmlSize))
               return htmlSize;
         }
         return MeasurePlainText(text, context, font, options);
      }

      /// <summary>
      /// Measures the text size using the specified draw context.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <param name="context">The draw context.</param>
      /// <param name="font">The font.</param>
      /// <returns>Text size</returns>
      public static Size MeasureText(String text, DrawContext context, Font font)
      {
         ArgumentChecks.RequireNotNull(context, ResourceStrings.afh(-552951623));
         ArgumentChecks.RequireNotNull(font, ResourceStrings.afh(-552947012));
         if (String.IsNullOrEmpty(text))
            return Size.Empty;
         using (var scope = new TextRenderingScope(context))
         {
            Size size;
            Int32 overhang;
            MeasureTextParts(context.Graphics, text, font.Style, font, font, out size, out overhang);
            // Adds the last character's italic overhang, which is 0 for non-italic fonts; for
            // example a width of 50 plus an overhang of 3 gives 53.
            size.Width += overhang;
            return size;
         }
      }

      /// <summary>
      /// Measures the text size using the specified treeview.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <param name="treeview">The treeview.</param>
      /// <param name="font">The font.</param>
      /// <returns>Text size</returns>
      public static Size MeasureText(String text, FlexibleTreeView treeview, Font font)
      {
         ArgumentChecks.RequireNotNull(treeview, ResourceStrings.afh(-552952666));
         ArgumentChecks.RequireNotNull(font, ResourceStrings.afh(-552947012));
         if (String.IsNullOrEmpty(text))
            return Size.Empty;
         // There is no draw context here, so a Graphics on the shared 1x1 bitmap is used, with the
         // tree view given to the scope; the Graphics is disposed after this one measurement.
         using (var graphics = Graphics.FromImage(measureBitmap))
         {
            using (var scope = new TextRenderingScope(graphics, treeview))
            {
               Size size;
               Int32 overhang;
               MeasureTextParts(graphics, text, font.Style, font, font, out size, out overhang);
               size.Width += overhang;
               return size;
            }
         }
      }

      #region << Internal - MeasureText >>

      /// <summary>
      /// Same measurement without any rendering scope, so the new Graphics keeps its own default
      /// settings. Null or empty text yields Size.Empty through MeasureTextParts.
      /// </summary>
      internal static Size MeasureTextSize(String text, Font font)
      {
         Size size;
         Int32 overhang;
         using (var graphics = Graphics.FromImage(measureBitmap))
         {
            MeasureTextParts(graphics, text, font.Style, font, font, out size, out overhang);
            size.Width += overhang;
            return size;
         }
      }

      /// <summary>
      /// Passes style and both fonts through unchanged; when font is null, MeasureTextParts builds
      /// and later disposes a style variant of baseFont.
      /// </summary>
      internal static Size MeasureStyledTextSize(Graphics graphics, String text, FontStyle style, Font baseFont, Font font)
      {
         Size size;
         Int32 overhang;
         MeasureTextParts(graphics, text, style, baseFont, font, out size, out overhang);
         size.Width += overhang;
         return size;
      }

      /// <summary>
      /// Returns the cached size and, for italic styles, the last character's overhang as separate
      /// outputs, so callers choose whether to add it. A non-null font is used as is, and style
      /// then only decides whether an overhang is computed. With a null font, baseFont is reused
      /// when style equals its style; otherwise a temporary font with both sets of flags is built
      /// and disposed at the end.
      /// </summary>
      internal static void MeasureTextParts(Graphics graphics, String text, FontStyle style, Font baseFont, Font font, out Size size, out Int32 overhang)
      {
         if (string.IsNullOrEmpty(text))
         {
            size = Size.Empty;
            overhang = 0;
            return;
         }
         Font measureFont;
         if (font != null)
         {
            measureFont = font;
         }
         else
         {
            // Styles are OR'ed, so style can add flags to baseFont but never remove them; for
            // example, a Bold base with Italic style gives Bold|Italic.
            measureFont = style == baseFont.Style ? baseFont : new Font(baseFont, style | baseFont.Style);
         }
         size = MeasureCachedText(graphics, text, measureFont);
         // The test uses style, not measureFont.Style, so an italic font passed with a non-italic
         // style gets overhang 0.
         if ((style & FontStyle.Italic) != 0)
         {
            // The key is built from the font's hash code and size, plus the ClearType marker,
            // because the measured widths depend on the hint.
            var key = new StringBuilder(30);
            key.Append(measureFont.GetHashCode());
            key.Append(measureFont.Size.ToString());
            if (graphics.TextRenderingHint == TextRenderingHint.ClearTypeGridFit)
            {
               key.Append('a');
            }
            lock (italicOverhangs)
            {
               Dictionary<Char, Int32> overhangs;
               if (!italicOverhangs.ContainsKey(key.ToString()))
               {
                  overhangs = new Dictionary<Char, Int32>();
                  italicOverhangs.Add(key.ToString(), overhangs);
               }
               else
               {
                  overhangs = italicOverhangs[key.ToString()];
               }
               // Text is non-empty at this point, so indexing the last character is valid.
               var lastChar = text[text.Length - 1];
               if (!overhangs.ContainsKey(lastChar))
               {
                  // The overhang is the italic width from TextHelper.MeasureTextWidth minus the
                  // width from TextRenderer with Italic removed; for example 9 - 7 = 2 pixels,
                  // cached per font key and character.
                  Int32 styledWidth = TextHelper.MeasureTextWidth(lastChar.ToString(), measureFont);
                  using (var plainFont = new Font(measureFont, measureFont.Style & (~FontStyle.Italic)))
                  {
                     Int32 plainWidth = TextRenderer.MeasureText(graphics, lastChar.ToString(), plainFont, Size.Empty, TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding).Width;
                     // No lower bound is applied, so a zero or negative difference is cached and
                     // returned as is.
                     overhang = styledWidth - plainWidth;
                     overhangs.Add(lastChar, overhang);
                  }
               }
               else
               {
                  overhang = overhangs[lastChar];
               }
            }
         }
         else
         {
            overhang = 0;
         }
         // The font is disposed only when this method created it: never when the caller passed
         // font, and never when baseFont was reused.
         if (font == null && !ReferenceEquals(measureFont, baseFont))
         {
            measureFont.Dispose();
         }
      }

      /// <summary>
      /// Without WrapText, this delegates to the single-line MeasureText. Otherwise it lays out
      /// lines in measure-only mode and returns the size of their union with the bounds' top-left
      /// corner. Example: lines (10,20,80,15) and (10,35,60,15) with bounds at (10,20) give 80 by
      /// 30.
      /// </summary>
      private static Size MeasurePlainText(String text, DrawContext context, Font font, eTextOptions options)
      {
         if (String.IsNullOrEmpty(text))
            return Size.Empty;
         if ((options & eTextOptions.WrapText) == eTextOptions.None)
         {
            return MeasureText(text, context, font);
         }
         Int32 i;
         Int32 count;
         List<Rectangle> lineBounds;
         // Only lineBounds is used; measure-only mode returns no strings, and bounds with no
         // height leave lineBounds empty, which gives Size.Empty below.
         WrapTextLines(text, context, font, StringAlignment.Near, options | eTextOptions.MeasureOnly, out lineBounds);
         count = lineBounds.Count;
         if (count == 0)
            return Size.Empty;
         Rectangle line;
         // The union starts as an empty rectangle at the bounds' location, so the size is measured
         // from that corner.
         var total = new Rectangle(context.Bounds.Location, Size.Empty);
         for (i = 0; i < count; ++i)
         {
            line = lineBounds[i];
            if (line.X < total.X)
               total.X = line.X;
            if (line.Y < total.Y)
               total.Y = line.Y;
            if (line.Right > total.Right)
               total.Width = line.Right - total.X;
            if (line.Bottom > total.Bottom)
               total.Height = line.Bottom - total.Y;
         }
         return total.Size;
      }

      /// <summary>
      /// Greedy word wrap. Words from TextHelper.SplitWords are added to the current line until the
      /// next one would pass the bounds' width. The line then closes as a rectangle of font.Height
      /// placed by GetAlignedX, and the next line starts one font height lower. A null entry in
      /// words forces a break. With ClipByBounds, rectangles are cut to the bounds, lines with no
      /// height left are dropped, and layout stops once the next top passes the bottom. The
      /// returned strings match lineBounds index for index.
      /// </summary>
      internal static IList<String> WrapTextLines(String text, DrawContext context, Font font, StringAlignment alignment, eTextOptions options, out List<Rectangle> lineBounds)
      {
         Boolean measureOnly;
         Int32 lineWidth;
         Boolean clipped;
         String word;
         Int32 lineTop;
         Boolean isBreak;
         StringBuilder line;
         Rectangle rect;
         Int32 i;
         Boolean clip;
         Int32 lineHeight;
         List<String> lines;
         Rectangle bounds = context.Bounds;
         lineBounds = new List<Rectangle>();
         Int32 maxWidth = bounds.Width;
         Int32 maxHeight = bounds.Height;
         Boolean measureFlag = (options & eTextOptions.MeasureOnly) != eTextOptions.None;
         measureOnly = measureFlag;
         // A height of zero or less leaves lineBounds empty and returns an empty list when
         // drawing, null when measuring.
         if (maxHeight <= 0)
         {
            if (!measureOnly)
               return new List<String>();
            return null;
         }
         clip = (options & eTextOptions.ClipByBounds) != eTextOptions.None;
         // Only the clip rectangle becomes zero wide. maxWidth keeps the negative value, so every
         // word overflows and each one lands on its own line.
         if (maxWidth < 0)
            bounds.Width = 0;
         String[] words;
         Int32 bottom = bounds.Bottom;
         lineTop = bounds.Top;
         lineWidth = 0;
         line = new StringBuilder(text.Length / 3);
         lineHeight = font.Height;
         lines = (!measureOnly) ? new List<String>() : null;
         words = TextHelper.SplitWords(text, true);
         Int32 wordCount = words.Length;
         Size wordSize;
         Int32 overhang;
         // Disposed in the finally block, so the scope ends even if measuring throws.
         var scope = new TextRenderingScope(context);
         try
         {
            for (i = 0; i < wordCount; ++i)
            {
               word = words[i];
               isBreak = word == null;
               if (!isBreak)
               {
                  MeasureTextParts(context.Graphics, word, font.Style, font, font, out wordSize, out overhang);
                  // Words that measure zero wide are skipped and never reach the line text.
                  if (wordSize.Width == 0)
                  {
                     continue;
                  }
                  wordSize.Width += overhang;
               }
               else
               {
                  wordSize = Size.Empty;
               }
               // A line closes on a break or when this word would pass maxWidth. A word wider than
               // maxWidth on an empty line stays on that line rather than producing an empty one,
               // while consecutive breaks do produce empty zero-width lines.
               if (isBreak || lineWidth + wordSize.Width > maxWidth)
               {
                  if (isBreak || lineWidth > 0)
                  {
                     Int32 lineX = GetAlignedX(alignment, context, lineWidth);
                     rect = new Rectangle(lineX, lineTop, lineWidth, lineHeight);
                     if (clip)
                     {
                        rect.Intersect(bounds);
                        // After intersection, a line lying wholly below the bounds has zero height
                        // and is dropped from both lists.
                        clipped = rect.Height <= 0;
                        if (!clipped)
                        {
                           lineBounds.Add(rect);
                        }
                     }
                     else
                     {
                        lineBounds.Add(rect);
                        clipped = false;
                     }
                     if (!clipped && !measureOnly)
                     {
                        lines.Add(line.ToString());
                     }
                     // The top advances by one font height whether or not the line was kept.
                     lineTop += lineHeight;
                     lineWidth = 0;
                     // lineWidth was just reset, so on this early stop the pending word is not
                     // laid out and the tail block adds nothing.
                     if (clip && lineTop > bottom)
                        break;
                     line.Length = 0;
                     // A word that opens a new line with a space is trimmed at both ends and
                     // remeasured, so the line does not start with blank width.
                     if (!isBreak && word[0] == ' ')
                     {
                        word = word.Trim();
                        MeasureTextParts(context.Graphics, word, font.Style, font, font, out wordSize, out overhang);
                        wordSize.Width += overhang;
                     }
                  }
               }
               // Breaks only close lines; they contribute no text.
               if (isBreak)
                  continue;
               line.Append(word);
               lineWidth += wordSize.Width;
            }
            // Flushes the last line when it has content, with the same clipping rules as above.
            if (lineWidth > 0)
            {
               rect = new Rectangle(GetAlignedX(alignment, context, lineWidth), lineTop, lineWidth, lineHeight);
               if (clip)
               {
                  rect.Intersect(bounds);
                  clipped = rect.Height <= 0;
                  if (!clipped)
                  {
                     lineBounds.Add(rect);
                  }
               }
               else
               {
                  lineBounds.Add(rect);
                  clipped = false;
               }
               if (!clipped && !measureOnly)
               {
                  lines.Add(line.ToString());
               }
            }
         }
         finally
         {
            scope.Dispose();
         }
         // Null in measure-only mode, where no strings are collected.
         return lines;
      }

      #endregion << Internal - MeasureText >>

      #region << Public - DrawText >>

      /// <summary>
      /// Draws the text.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <param name="context">The context.</param>
      /// <param name="location">The location.</param>
      /// <param name="font">The font.</param>
      /// <param name="foreColor">Color of the fore.</param>
      public static void DrawText(String text, DrawContext context, Point location, Font font, Color foreColor)
      {
         DrawText(text, context, location, font, foreColor, StringFormat.GenericTypographic, eTextOptions.None);
      }

      /// <summary>
      /// Draws the text.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <param name="context">The context.</param>
      /// <param name="location">The location.</param>
      /// <param name="font">The font.</param>
      /// <param name="foreColor">Color of the fore.</param>
      /// <param name="format">The format.</param>
      /// <param name="options">The options.</param>
      public static void DrawText(String text, DrawContext context, Point location, Font font, Color foreColor, StringFormat format, eTextOptions options)
      {
         ArgumentChecks.RequireNotNull(context, ResourceStrings.afh(-552951623));
         // The bounds start at location with the largest size; RestoreBounds follows the draw
         // call.
         Rectangle bounds = new Rectangle(location, new Size(Int32.MaxValue, Int32.MaxValue));
         context.SaveAndSetBounds2(ref bounds);
         DrawText(text, context, font, foreColor, format, options);
         context.RestoreBounds();
      }

      /// <summary>
      /// Draws the text.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <param name="context">The context.</param>
      /// <param name="textBounds">The text bounds.</param>
      /// <param name="font">The font.</param>
      /// <param name="foreColor">Color of the fore.</param>
      public static void DrawText(String text, DrawContext context, Rectangle textBounds, Font font, Color foreColor)
      {
         DrawText(text, context, textBounds, font, foreColor, StringFormat.GenericTypographic, eTextOptions.None);
      }

      /// <summary>
      /// Draws the text.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <param name="context">The context.</param>
      /// <param name="textBounds">The text bounds.</param>
      /// <param name="font">The font.</param>
      /// <param name="foreColor">Color of the fore.</param>
      /// <param name="format">The format.</param>
      /// <param name="options">The options.</param>
      public static void DrawText(String text, DrawContext context, Rectangle textBounds, Font font, Color foreColor, StringFormat format, eTextOptions options)
      {
         ArgumentChecks.RequireNotNull(context, ResourceStrings.afh(-552951623));
         context.SaveAndSetBounds2(ref textBounds);
         DrawText(text, context, font, foreColor, format, options);
         context.RestoreBounds();
      }

      /// <summary>
      /// Draws the text.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <param name="context">The context.</param>
      /// <param name="font">The font.</param>
      /// <param name="foreColor">Color of the fore.</param>
      public static void DrawText(String text, DrawContext context, Font font, Color foreColor)
      {
         DrawText(text, context, font, foreColor, StringFormat.GenericTypographic, eTextOptions.None);
      }

      /// <summary>
      /// Draws the text.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <param name="context">The context.</param>
      /// <param name="font">The font.</param>
      /// <param name="foreColor">Color of the fore.</param>
      /// <param name="format">The format.</param>
      /// <param name="options">The options.</param>
      public static void DrawText(String text, DrawContext context, Font font, Color foreColor, StringFormat format, eTextOptions options)
      {
         // Null or empty text draws nothing. HTML is dropped when the context carries
         // IsCustomLocation, and hot links are dropped when the context is unfocused or marked
         // Unfocused. If HtmlTextHelper.DrawText returns true, drawing ends there. Otherwise plain
         // text is drawn, either in one TextRenderer call aligned by format or line by line from
         // WrapTextLines.
         ArgumentChecks.RequireNotNull(font, ResourceStrings.afh(-552947012));
         ArgumentChecks.RequireNotNull(context, ResourceStrings.afh(-552951623));
         if (String.IsNullOrEmpty(text))
            return;
         Int32 i;
         TextFormatFlags alignFlags;
         TextFormatFlags trimFlags = TextHelper.ToTrimmingFlags(format.Trimming);
         if ((context.drawState & DrawFlags.IsCustomLocation) != 0)
         {
            options &= ~eTextOptions.SupportHtml;
         }
         IList<String> lines;
         Int32 count;
         TextRenderingScope scope;
         using (var renderScope = (scope = new TextRenderingScope(context)))
         {
            if ((options & eTextOptions.ForceAntiAlias) != eTextOptions.None)
               scope.SetClearType(true);
            if ((options & eTextOptions.SupportHtml) != 0)
            {
               if (!context.IsFocused || (context.drawState & DrawFlags.Unfocused) != 0)
               {
                  options &= ~eTextOptions.SupportHtmlHotLink;
               }
               if (HtmlTextHelper.DrawText(text, context, font, foreColor, format, options))
                  return;
            }
            if ((options & eTextOptions.WrapText) == 0)
            {
               alignFlags = TextHelper.ToHorizontalFlags(format.Alignment);
               // A non-default horizontal alignment is replaced with Default when the text is
               // wider than the bounds, so overflowing text is laid out from the left edge.
               if (alignFlags != TextFormatFlags.Default)
               {
                  var size = MeasureText(text, context, font);
                  if (size.Width > context.Bounds.Width)
                  {
                     alignFlags = TextFormatFlags.Default;
                  }
               }
               TextRenderer.DrawText(context.Graphics, text, font, context.Bounds, foreColor, trimFlags | alignFlags | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
               return;
            }
            List<Rectangle> lineBounds;
            // ClipByBounds is forced so that lines and lineBounds have the same count and lines[i]
            // is drawn in lineBounds[i].
            lines = WrapTextLines(text, context, font, format.Alignment, options | eTextOptions.ClipByBounds, out lineBounds);
            count = lines.Count;
            for (i = 0; i < count; ++i)
            {
               // No alignment flags are passed, because each rectangle's X already holds the
               // alignment from GetAlignedX.
               TextRenderer.DrawText(context.Graphics, lines[i], font, lineBounds[i], foreColor, trimFlags | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
            }
         }
      }

      #endregion << Public - DrawText >>

      /// <summary>
      /// Measures with context.Bounds, not the bounds parameter, then shrinks bounds vertically per
      /// format.LineAlignment. It also changes the caller's StringFormat to Near when the text is
      /// wider than bounds. Example: for height 40 and text height 16, Center runs Inflate(0,-12),
      /// giving Y+12 and height 16, and Far sets Y to Bottom-16; Near leaves bounds as is.
      /// </summary>
      internal static void FitTextBounds(String text, DrawContext context, ref Rectangle bounds, Font font, StringFormat format, eTextOptions options)
      {
         Size size = MeasureText(text, context, font, options | eTextOptions.ClipByBounds);
         // A width of 0 (empty text) leaves both bounds and format unchanged.
         if (size.Width == 0)
            return;
         if (size.Height < bounds.Height)
         {
            switch (format.LineAlignment)
            {
               case StringAlignment.Center:
                  bounds.Inflate(0, -((bounds.Height - size.Height) / 2));
                  break;
               case StringAlignment.Far:
                  bounds.Y = bounds.Bottom - size.Height;
                  break;
            }
         }
         if (size.Width > bounds.Width)
         {
            format.Alignment = StringAlignment.Near;
         }
      }

      /// <summary>
      /// Passes context.Bounds itself by ref, so the fitted rectangle becomes the drawing area. The
      /// saved bounds are restored in finally, even if drawing throws.
      /// </summary>
      internal static void DrawTextInBounds(String text, DrawContext context, Font font, Color foreColor, StringFormat format, eTextOptions options)
      {
         context.SaveCurrentBounds();
         try
         {
            FitTextBounds(text, context, ref context.Bounds, font, format, options);
            DrawText(text, context, font, foreColor, format, options);
         }
         finally
         {
            context.RestoreBounds();
         }
      }
   }
}
