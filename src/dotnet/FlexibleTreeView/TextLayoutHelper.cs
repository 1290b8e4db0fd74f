/*
 * Measures and draws plain, wrapped and HTML-enabled text, caching measured sizes in static
 * dictionaries guarded by locks. The public MeasureText overloads check their arguments and pass
 * the work to MeasureString, which reads widths through MeasureCached and adds an italic overhang
 * for the last character. Wrapped measuring and wrapped drawing both use LayoutLines, which splits
 * words into line rectangles placed by GetLineX. The DrawText overloads that take a location or
 * rectangle pass it to the context, draw, then call RestoreBounds. A timer empties all three
 * caches every ten minutes, so a cached size lasts only until the next reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Text;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Classes.Html;


namespace QuataVik.FlexibleTreeView
{
	public static class TextLayoutHelper
	{
		#region Fields
		/// <summary>
		/// Shared 1x1 image from which the treeview and font-only measuring overloads create a
		/// Graphics when they have no drawing context.
		/// </summary>
		static readonly Bitmap measureBitmap;
		/// <summary>
		/// Keyed by a font key string, then by the final character of a measured italic string;
		/// each value is that character's width difference used as overhang.
		/// </summary>
		static readonly Dictionary<string, Dictionary<char, int>> italicOverhangCache;
		/// <summary>
		/// Keyed by font name, size, style and ClearType marker; each inner map goes from an id in
		/// textIds to a measured Size, so one string keeps the same id across all fonts.
		/// </summary>
		static readonly Dictionary<string, Dictionary<int, Size>> textSizeCache;
		/// <summary>
		/// Maps each distinct measured string to a number starting at 1. It is read and written
		/// under the textSizeCache lock and cleared together with textSizeCache, so an id never
		/// points at sizes stored for a different string.
		/// </summary>
		static readonly HybridDictionary textIds;
		/// <summary>
		/// Runs ClearCaches on a thread-pool thread ten minutes after start and every ten minutes
		/// after that, which is why every cache access takes a lock.
		/// </summary>
		static System.Threading.Timer cacheResetTimer;
		#endregion

		
		static TextLayoutHelper()
		{
			measureBitmap = new Bitmap(1, 1);
			italicOverhangCache = new Dictionary<string, Dictionary<char, int>>();
			textSizeCache = new Dictionary<string, Dictionary<int, Size>>();
			textIds = new HybridDictionary(20); // (string, int) i.e. (text, stringId)
			cacheResetTimer = new System.Threading.Timer(ClearCaches, null, 600000, 600000);
		}
		
		#region Private Methods
		/// <summary>
		/// Takes each cache's own lock, so a dictionary is never cleared while a measuring call is
		/// reading from it or adding to it.
		/// </summary>
		private static void ClearCaches(object state)
		{
			lock (textSizeCache)
				{ textSizeCache.Clear(); textIds.Clear(); }
			lock (italicOverhangCache)
				{ italicOverhangCache.Clear(); }
		}
		/// <summary>
		/// Returns the left edge of a line of lineWidth inside context.Bounds. With X 10 and Width
		/// 100, a 40-wide line starts at 10 for Near, 70 for Far and 40 for Center; a 150-wide Far
		/// line would give -40 and is clamped to 10.
		/// </summary>
		internal static int GetLineX(StringAlignment alignment, DrawContext context, int lineWidth)
		{
			switch (alignment)
			{
				case StringAlignment.Near:
					return context.Bounds.X;
				case StringAlignment.Far:
					return ClampToBounds(context.Bounds.Right - lineWidth, context);
				default:
					return ClampToBounds(context.Bounds.X + (context.Bounds.Width - lineWidth) / 2, context);
			}
		}
		/// <summary>
		/// Only stops a line from starting left of the bounds; a line wider than the bounds still
		/// runs past the right edge.
		/// </summary>
		static int ClampToBounds(int x, DrawContext context)
		{
			if (x < context.Bounds.X) x = context.Bounds.X;
			return x;
		}
		/// <summary>
		/// Returns an unpadded TextRenderer size, measuring each string at most once per font key
		/// until the next cache reset.
		/// </summary>
		private static Size MeasureCached(Graphics graphics, string text, Font font)
		{
			// Builds the key from the font name, the formatted size and numeric style, and a
			// trailing 'a' when ClearType grid fitting is on, so sizes measured under that hint
			// are kept separate.
			StringBuilder fontKey = new StringBuilder(font.Name, 50);
			fontKey.Append(string.Format(dq.xy(-834358969), font.Size, (int)font.Style));
			if (graphics.TextRenderingHint == TextRenderingHint.ClearTypeGridFit) fontKey.Append('a');

			lock (textSizeCache)
			{
				int textId;
				// A new string gets the next id, Count + 1. The ids stay unique because nothing
				// but ClearCaches removes entries, and it empties the whole table.
				if (!textIds.Contains(text)) { textId = textIds.Count + 1; textIds.Add(text, textId); }
				else textId = (int)textIds[text];

				Dictionary<int, Size> sizes;
				if (!textSizeCache.ContainsKey(fontKey.ToString()))
				{ sizes = new Dictionary<int, Size>(); textSizeCache.Add(fontKey.ToString(), sizes); }
				else sizes = textSizeCache[fontKey.ToString()];

				Size size;
				if (!sizes.ContainsKey(textId))
				{
					// A proposed size of Size.Empty sets no wrapping limit, and NoPadding drops
					// the side margins TextRenderer would otherwise add.
					size = TextRenderer.MeasureText(graphics, text, font, Size.Empty, TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
					sizes.Add(textId, size);
				}
				else
				{
					size = sizes[textId];
				}
				return size;
			}
		}
		#endregion
		

		#region Public Methods
		/// <summary>
		/// Calculates the size of a text in the specified device context and with the specified font.
		/// </summary>
		/// <param name="pText">String to measure by.</param>
		/// <param name="pContext">The device context to draw the text on (for calculations).</param>
		/// <param name="pFont">Font to measure by.</param>
		/// <param name="pOptions">Describes aditional formatting attributes of the text line (mode of antialiasing, many-lined, html).</param>
		/// <returns>Size of a text.</returns>
		public static Size MeasureText(string pText, DrawContext pContext, Font pFont, eTextOptions pOptions)
		{
			// A null context or font throws first; after those checks, null or empty text yields
			// Size.Empty.
			if (pContext == null) throw new ArgumentNullException(dq.xy(-834355985));
			if (pFont == null) throw new ArgumentNullException(dq.xy(-834358966));
			if (string.IsNullOrEmpty(pText)) return Size.Empty;

			// With SupportHtml set, the HTML helper is tried first, and its out size is used only
			// when it returns true; otherwise the text is measured as wrapped or single-line plain
			// text.
			Size htmlSize; if ((pOptions & eTextOptions.SupportHtml) == eTextOptions.SupportHtml && HtmlTextHelper.bwb(pText, pContext, pFont, pOptions, out htmlSize)) return htmlSize;

			return MeasureWrappedText(pText, pContext, pFont, pOptions);
		}
		/// <summary>
		/// Calculates the size of a single-line text in the specified device context and with the specified font.
		/// </summary>
		/// <param name="pText">String to measure by.</param>
		/// <param name="pContext">The device context to draw the text on (for calculations).</param>
		/// <param name="pFont">Font to measure by.</param>
		/// <returns>Size of a text.</returns>
		public static Size MeasureText(string pText, DrawContext pContext, Font pFont)
		{
			if (pContext == null) throw new ArgumentNullException(dq.xy(-834355985));
			if (pFont == null) throw new ArgumentNullException(dq.xy(-834358966));
			if (string.IsNullOrEmpty(pText)) return Size.Empty;

			Size size; int overhang;
			using (cp scope = new cp(pContext))
			{
				// Passing pFont as both base and measuring font means no temporary font is made;
				// the overhang is then added to the width so trailing italic text is included.
				MeasureString(pContext.Graphics, pText, pFont.Style, pFont, pFont, out size, out overhang);
				size.Width += overhang;
				return size;
			}
		}
		/// <summary>
		/// Calculates the size of a single-line text for the specified tree view and with the specified font.
		/// </summary>
		/// <param name="pText">String to measure by.</param>
		/// <param name="pTreeview">The FlexibleTreeView owner object.</param>
		/// <param name="pFont">Font to measure by.</param>
		/// <returns>Size of a text.</returns>
		public static Size MeasureText(string pText, FlexibleTreeView pTreeview, Font pFont)
		{
			if (pTreeview == null) throw new ArgumentNullException(dq.xy(-834361295));
			if (pFont == null) throw new ArgumentNullException(dq.xy(-834358966));
			if (string.IsNullOrEmpty(pText)) return Size.Empty;

			// Without a drawing context, a Graphics is created from the shared bitmap and disposed
			// after measuring, and the scope object is built from it and the treeview.
			using (Graphics graphics = Graphics.FromImage(measureBitmap))
			using (cp scope = new cp(graphics, pTreeview))
			{
				Size size; int overhang;
				MeasureString(graphics, pText, pFont.Style, pFont, pFont, out size, out overhang);
				size.Width += overhang;
				return size;
			}
		}
		/// <summary>
		/// Measures with the font alone on the shared bitmap, without a scope object, and includes
		/// the italic overhang.
		/// </summary>
		internal static Size MeasureString(string text, Font font)
		{
			using (Graphics graphics = Graphics.FromImage(measureBitmap))
			{
				Size size; int overhang;
				MeasureString(graphics, text, font.Style, font, font, out size, out overhang);
				size.Width += overhang;
				return size;
			}
		}
		/// <summary>
		/// Returns the width plus the overhang as a single Size.
		/// </summary>
		internal static Size MeasureString(Graphics graphics, string text, FontStyle style, Font baseFont, Font font)
		{
			Size size;
			int overhang;

			MeasureString(graphics, text, style, baseFont, font, out size, out overhang);
			size.Width += overhang;
			return size;
		}
		/// <summary>
		/// The size comes from MeasureCached; overhang is the extra width needed when style
		/// includes Italic, and zero otherwise. Null or empty text gives an empty size and zero
		/// overhang.
		/// </summary>
		internal static void MeasureString(Graphics graphics, string text, FontStyle style, Font baseFont, Font font, out Size size, out int overhang)
		{
			if (string.IsNullOrEmpty(text))
			{
				size = Size.Empty;
				overhang = 0;
				return;
			}
			Font measureFont;

			// A non-null font is used as given. Otherwise baseFont is used when style matches it,
			// or a temporary font combining both styles is created and disposed at the end.
			if (font != null) measureFont = font;
			else measureFont = style == baseFont.Style ? baseFont : new Font(baseFont, style | baseFont.Style);
			size = MeasureCached(graphics, text, measureFont);

			// Tests the requested style, not the measuring font's own style.
			if ((style & FontStyle.Italic) != 0)
			{
				// we do take into consideration additional space implied by Italic font of the last drawn char
				char lastChar = text[text.Length - 1];
				StringBuilder overhangKey = new StringBuilder(30);
				// The overhang key is the font's hash code, its size and the same ClearType marker
				// used in MeasureCached.
				overhangKey.Append(measureFont.GetHashCode()); overhangKey.Append(measureFont.Size.ToString()); if (graphics.TextRenderingHint == TextRenderingHint.ClearTypeGridFit) overhangKey.Append('a');

				Dictionary<char, int> overhangs;
				lock (italicOverhangCache)
				{
					if (!italicOverhangCache.ContainsKey(overhangKey.ToString())) { overhangs = new Dictionary<char, int>(); italicOverhangCache.Add(overhangKey.ToString(), overhangs); }
					else overhangs = italicOverhangCache[overhangKey.ToString()];

					if (!overhangs.ContainsKey(lastChar))
					{
						// The overhang is italicWidth minus the TextRenderer width of the same
						// character in a copy of the font with Italic removed; values of 9 and 7
						// give an overhang of 2, which is cached for that character.
						int italicWidth = fx.ait(lastChar.ToString(), measureFont); Font regularFont = new Font(measureFont, measureFont.Style & ~FontStyle.Italic);
						// The regular copy is disposed in finally, so it is released even when
						// measuring throws.
						try { overhang = TextRenderer.MeasureText(graphics, lastChar.ToString(), regularFont, Size.Empty, TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding).Width; }
						finally { regularFont.Dispose(); }
						overhang = italicWidth - overhang;
						overhangs.Add(lastChar, overhang);
					}
					else overhang = overhangs[lastChar];
				}
			}
			else overhang = 0;
			// Disposes only the temporary font created above; fonts owned by the caller are left
			// alone.
			if (font == null && measureFont != baseFont) measureFont.Dispose();
		}
		/// <summary>
		/// Without WrapText, falls back to single-line measuring. Otherwise it lays out the lines
		/// in measure-only mode and returns the size of the union of their rectangles, anchored at
		/// the bounds location.
		/// </summary>
		private static Size MeasureWrappedText(string text, DrawContext context, Font font, eTextOptions options)
		{
			if (string.IsNullOrEmpty(text)) return Size.Empty;
			if ((options & eTextOptions.WrapText) == 0) return MeasureText(text, context, font);

			List<Rectangle> lineBounds;
			// MeasureOnly makes LayoutLines skip building line strings and return null, while
			// lineBounds is still filled.
			LayoutLines(text, context, font, StringAlignment.Near, options | eTextOptions.MeasureOnly, out lineBounds);
			int lineCount = lineBounds.Count; if (lineCount == 0) return Size.Empty;
			Rectangle total = new Rectangle(context.Bounds.Location, Size.Empty);

			// With bounds at (0,0) and lines of 80x15 at y 0 and 60x15 at y 15, total grows to
			// width 80 and height 30.
			for (int i = 0; i < lineCount; i++)
			{
				Rectangle line = lineBounds[i];
				if (line.X < total.X) total.X = line.X;
				if (line.Y < total.Y) total.Y = line.Y;
				if (line.Right > total.Right) total.Width = line.Right - total.X;
				if (line.Bottom > total.Bottom) total.Height = line.Bottom - total.Y;
			}
			return total.Size;
		}
		/// <summary>
		/// Splits text into lines that fit the width of context.Bounds and returns each line's
		/// text; lineBounds receives each line's rectangle, with height font.Height. In
		/// measure-only mode the returned list is null, and a bounds height of zero or less lays
		/// out nothing.
		/// </summary>
		internal static IList<string> LayoutLines(string text, DrawContext context, Font font, StringAlignment alignment, eTextOptions options, out List<Rectangle> lineBounds)
		{
			Rectangle bounds = context.Bounds;
			lineBounds = new List<Rectangle>(); int maxWidth = bounds.Width, maxHeight = bounds.Height;
			bool measureOnly = (options & eTextOptions.MeasureOnly) != 0;
			if (maxHeight <= 0) return measureOnly ? null : new List<string>();
			bool clip = (options & eTextOptions.ClipByBounds) != 0;

			if (maxWidth < 0) bounds.Width = 0;
			if (maxHeight < 0) bounds.Height = 0;

			int bottom = bounds.Bottom, top = bounds.Top;
			int lineWidth = 0;
			StringBuilder line = new StringBuilder(text.Length / 3);
			int lineHeight = font.Height;

			Rectangle lineRect; bool clipped;
			List<string> lines = measureOnly ? null : new List<string>();
			// A null entry in the word array marks a forced break; every other entry is measured.
			string[] words = fx.ait(text, true); int wordCount = words.Length;
			int i; string word; bool isBreak; Size wordSize; int overhang, lineX, lastLineX;

			using (cp scope = new cp(context))
			{
				for (i = 0; i < wordCount; i++)
				{
					word = words[i];
					isBreak = word == null;
					if (!isBreak)
					{
						MeasureString(context.Graphics, word, font.Style, font, font, out wordSize, out overhang);
						// A zero-width word is dropped without changing the line.
						if (wordSize.Width == 0) continue;
						wordSize.Width += overhang;
					}
					else wordSize = Size.Empty;
					// A break, or a word that would push the line past maxWidth, closes the
					// current line; with maxWidth 100 and a 70-wide line, a 40-wide word closes
					// that line and starts the next.
					if (isBreak || lineWidth + wordSize.Width > maxWidth)
					{
						// An empty line is emitted only for a break, which gives a blank line. A
						// word too wide for an empty line stays on it, so that line can exceed the
						// width.
						if (isBreak || lineWidth > 0)
						{
							lineX = GetLineX(alignment, context, lineWidth);
							lineRect = new Rectangle(lineX, top, lineWidth, lineHeight);

							// Clipping trims the rectangle to the bounds and drops a line with no
							// height left; the text and the rectangle are added under the same
							// condition, so lines[i] matches lineBounds[i].
							if (clip)
							{
								lineRect.Intersect(bounds);
								clipped = lineRect.Height <= 0;
								if (!clipped) lineBounds.Add(lineRect);
							}
							else
							{
								lineBounds.Add(lineRect);
								clipped = false;
							}
							if (!clipped && !measureOnly) lines.Add(line.ToString());

							top += lineHeight; lineWidth = 0;
							// In clip mode, layout stops once the next line's top is below the
							// bounds.
							if (clip && top > bottom) break;

							line.Length = 0;
							// A word that opens a new line loses its leading spaces and is
							// measured again, so wrapped lines don't start indented.
							if (!isBreak && word[0] == ' ')
							{
								word = word.Trim();
								MeasureString(context.Graphics, word, font.Style, font, font, out wordSize, out overhang);
								wordSize.Width += overhang;
							}
						}
					}
					if (!isBreak)
					{
						line.Append(word);
						lineWidth += wordSize.Width;
					}
				}
			
				// flush remaining characters
				if (lineWidth > 0)
				{
					// The last line gets the same placement and clipping as the others, but no
					// bottom check.
					lastLineX = GetLineX(alignment, context, lineWidth);
					lineRect = new Rectangle(lastLineX, top, lineWidth, lineHeight);

					if (clip)
					{
						lineRect.Intersect(bounds);
						clipped = lineRect.Height <= 0;
						if (!clipped) lineBounds.Add(lineRect);
					}
					else
					{
						lineBounds.Add(lineRect);
						clipped = false;
					}
					if (!clipped && !measureOnly) lines.Add(line.ToString());
				}
			}
			// Null when MeasureOnly was set.
			return lines;
		}

		/// <summary>
		/// Draws with the GenericTypographic format and no options.
		/// </summary>
		public static void DrawText(string pText, DrawContext pContext, Point pLocation, Font pFont, Color pForeColor)
		{
			DrawText(pText, pContext, pLocation, pFont, pForeColor, StringFormat.GenericTypographic, eTextOptions.None);
		}
		public static void DrawText(string pText, DrawContext pContext, Point pLocation, Font pFont, Color pForeColor, StringFormat pFormat, eTextOptions pOptions)
		{
			if (pContext == null) throw new ArgumentNullException(dq.xy(-834355985));
			// A size of Int32.MaxValue in both directions leaves the text without a limit to the
			// right of and below the location.
			Rectangle textBounds = new Rectangle(pLocation, new Size(Int32.MaxValue, Int32.MaxValue));

			pContext.asx(ref textBounds); DrawText(pText, pContext, pFont, pForeColor, pFormat, pOptions); pContext.RestoreBounds();
		}
		public static void DrawText(string pText, DrawContext pContext, Rectangle pTextBounds, Font pFont, Color pForeColor)
		{
			DrawText(pText, pContext, pTextBounds, pFont, pForeColor, StringFormat.GenericTypographic, eTextOptions.None);
		}
		public static void DrawText(string pText, DrawContext pContext, Rectangle pTextBounds, Font pFont, Color pForeColor, StringFormat pFormat, eTextOptions pOptions)
		{
			if (pContext == null) throw new ArgumentNullException(dq.xy(-834355985));
			// pTextBounds is passed to pContext.asx by reference, then the overload without bounds
			// draws, and RestoreBounds follows.
			pContext.asx(ref pTextBounds);
			DrawText(pText, pContext, pFont, pForeColor, pFormat, pOptions);
			pContext.RestoreBounds();
		}

		public static void DrawText(string pText, DrawContext pContext, Font pFont, Color pForeColor)
		{
			DrawText(pText, pContext, pFont, pForeColor, StringFormat.GenericTypographic, eTextOptions.None);
		}
		/// <summary>
		/// Draws into pContext.Bounds. HTML is tried first when allowed; after that there is either
		/// one TextRenderer call for text that isn't wrapped, or one call per laid-out line when
		/// WrapText is set.
		/// </summary>
		public static void DrawText(string pText, DrawContext pContext, Font pFont, Color pForeColor, StringFormat pFormat, eTextOptions pOptions)
		{
			if (pFont == null) throw new ArgumentNullException(dq.xy(-834358966));
			if (pContext == null) throw new ArgumentNullException(dq.xy(-834355985));
			if (string.IsNullOrEmpty(pText)) return;

			TextFormatFlags trimmingFlags = fx.ait(pFormat.Trimming);

			cp scope;
			// A context flag that denies anti-aliasing overrides ForceAntiAlias; the option is
			// cleared before the scope is created.
			if ((pContext.asr & cq.DenyAntiAlias) != 0) pOptions &= ~eTextOptions.ForceAntiAlias;
			using ((scope = new cp(pContext)))
			{
				if ((pOptions & eTextOptions.ForceAntiAlias) != 0) scope.vd(true);

				if ((pOptions & eTextOptions.SupportHtml) != 0)
				{
					// Link focus is kept only on a focused context that does not deny it.
					if (!pContext.IsFocused || (pContext.asr & cq.DenyLinkFocus) != 0) pOptions &= ~eTextOptions.SupportFocus;
					// When the HTML helper returns true, drawing ends here; otherwise the text is
					// drawn as plain text.
					if (HtmlTextHelper.bwb(pText, pContext, pFont, pFormat, pOptions)) return;
				}

				if ((pOptions & eTextOptions.WrapText) == 0)
				{
					TextFormatFlags alignmentFlags = fx.ait(pFormat.Alignment);
					if (alignmentFlags != TextFormatFlags.Default)
					{
						// If the text is wider than the bounds, its alignment flags are dropped so
						// it starts at the left edge.
						Size textSize = MeasureText(pText, pContext, pFont);
						if (textSize.Width > pContext.Bounds.Width) alignmentFlags = TextFormatFlags.Default;
					}
					TextRenderer.DrawText(pContext.Graphics, pText, pFont, pContext.Bounds, pForeColor, trimmingFlags | alignmentFlags |
						TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
				}
				else
				{
					// ClipByBounds is always added, so only lines inside the bounds come back,
					// each with its own rectangle, and the two lists stay aligned by index.
					List<Rectangle> lineBounds; IList<string> lines = LayoutLines(pText, pContext, pFont, pFormat.Alignment, pOptions | eTextOptions.ClipByBounds, out lineBounds);

					int lineCount = lines.Count;
					for (int i = 0; i < lineCount; i++)
					{
						TextRenderer.DrawText(pContext.Graphics, lines[i], pFont, lineBounds[i], pForeColor, trimmingFlags | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
					}
				}
			}
		}

		/// <summary>
		/// Measures the text with clipping and, for single-line text, fits the bounds to it
		/// vertically. A 40-high box with 16-high text moves Y down 12 and sets the height to 16
		/// when centered, or moves Y down 24 for Far.
		/// </summary>
		internal static void AdjustBoundsForText(string text, DrawContext context, ref Rectangle bounds, Font font, StringFormat format, eTextOptions options)
		{
			Size textSize = MeasureText(text, context, font, options | eTextOptions.ClipByBounds);
			// A zero width means there is nothing to draw, so the bounds are left unchanged.
			if (textSize.Width == 0) return;
			// setting alignment for clipped drawing
			if (textSize.Height < bounds.Height) //single line text
			{
				switch (format.LineAlignment)
				{
					case StringAlignment.Center:
						bounds.Inflate(0, -((bounds.Height - textSize.Height) / 2));
						break;
					case StringAlignment.Far:
						bounds.Y = bounds.Bottom - textSize.Height;
						break;
				}
			}
			// Changes the caller's StringFormat object itself, switching text that overflows the
			// width to Near.
			if (textSize.Width > bounds.Width) format.Alignment = StringAlignment.Near;
		}

		/// <summary>
		/// Saves the context bounds, adjusts context.Bounds by reference through
		/// AdjustBoundsForText, draws, and restores the bounds in finally so they come back even if
		/// drawing throws.
		/// </summary>
		internal static void DrawAlignedText(string text, DrawContext context, Font font, Color foreColor, StringFormat format, eTextOptions options)
		{
			context.SaveCurrentBounds();
			try { AdjustBoundsForText(text, context, ref context.Bounds, font, format, options); DrawText(text, context, font, foreColor, format, options); } finally { context.RestoreBounds(); }
		}
		#endregion
    }
}
