/*
 * Lays out parsed html tags of a text into rows that fit the drawing bounds, then places each row
 * and yields the tags that remain visible. A first pass measures each tag with TextHelper,
 * wrapping by words when WrapText is set, and stores each finished row in a dictionary keyed by
 * its packed width and top. A second pass aligns each row horizontally and assigns final bounds,
 * which in measure-only mode are yielded at once. Otherwise a last pass styles and colours link
 * tags, making the link under the cursor hot, before yielding. An optional IHtmlTagInspector on
 * the context owner sees each tag during layout or, for links, after styling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView
{
    // Contains methods to lay out and display html text for the DrawContext class.
    public static partial class HtmlTextHelper
    {
        #region Static Enumerators
        // Lays out the html tags of a text in rows and enumerates the visible tags.
        static IEnumerable<HtmlTextTag> IterateVisibleTags(object text, DrawContext context,
            Font font, StringAlignment alignment, eTextOptions options)
        {
            // Only a null font is rejected here; a null context fails later on its first use.
            if (font == null) throw new ArgumentNullException();
            bool bWrap = (options & eTextOptions.WrapText) != 0;
            bool bClip = (options & eTextOptions.ClipByBounds) != 0;
            int nDx = context.Bounds.Width, nDy = context.Bounds.Height;
            // With wrapping or clipping, a zero or negative height leaves no room for any row, so
            // nothing is yielded.
            if ((bWrap || bClip) && nDy <= 0) yield break;
            // Get the parsed html tags...
            IList<object> tags = GetTags(text);
            // A null tag list yields a single null element, which callers can tell apart from an
            // empty enumeration.
            if (tags == null)
            {
                yield return null;
                yield break;
            }
            // Iterate through the tags and get the rectangles
            int nTagsCount = tags.Count - 1;
            if (nTagsCount < 0) yield break;
            int nBottom = context.Bounds.Bottom;
            // Each key packs a row as (width << 16) | top; for example width 120 and top 34 give
            // 7864354, which the placement pass reads back as 120 and 34.
            var rows = new Dictionary<int, List<HtmlTextTag>>();
            var tagRow = new List<HtmlTextTag>(10);
            int nY = context.Bounds.Top, nRowWidth = 0,
                nMaxHeight = 0, nPadding;
            Size measure;
            bool bBreak = false, bLineBreak = false, bNew = false,
                bOneLineTag, bTagThanFits;
            int nH = font.Height;
            IHtmlTagInspector inspector;
            HtmlTextTag htmlTag, wordTag = null;
            Font wordStyle;
            bool bReadOnly = (options & eTextOptions.MeasureOnly) != 0;
            IList<string> words;

            inspector = context.Owner as IHtmlTagInspector;

            // Because this is an iterator, the measure state stays active until the caller
            // finishes or disposes the enumeration.
            using (new MeasureState(context))
            {
                for (int i = 0; i <= nTagsCount; i++)
                {
                    HtmlTextTag tag = tags[i] as HtmlTextTag;
                    if (tag == null)
                    {
                        // Any list element that is not a tag must be the line-break token; any
                        // other token throws.
                        if ((eHtmlToken)tags[i] != eHtmlToken.LineBreak)
                            throw new InvalidOperationException();
                        bLineBreak = true;
                        // A line break ends the skipping of clipped tags that follows an overflow
                        // without wrapping.
                        bBreak = false;
                    }
                    else if (bReadOnly || tag.Link == null)
                    {
                        // Linked tags skip the inspector here when not measuring only; they reach
                        // it after link styling in the last pass.
                        if (inspector != null)
                            inspector.ProcessHtmlTag(tag, context);
                    }
                    if (!bLineBreak)
                    {
                        // Set after an overflowing tag when clipping without wrapping, so the rest
                        // of that line is dropped.
                        if (bBreak)
                            continue;
                        tag.FontStyle |= font.Style;
                        TextHelper.Measure(context.Graphics, tag.Text,
                            tag.FontStyle, font, null, out measure, out nPadding);
                        // Tags that measure to zero width take no part in layout.
                        if (measure.Width == 0)
                            continue;
                        measure.Width += nPadding;
                        tag.Bounds.Size = measure;
                        if (measure.Height > nMaxHeight)
                            nMaxHeight = measure.Height;
                        // The tag does not fit in what is left of the current row.
                        if (nRowWidth + measure.Width > nDx)
                        {
                            if (bWrap)
                            {
                                words = TextHelper.Split(tag.Text);
                                if (words.Count > 1)
                                {
                                    // A separate font is built only when the tag style differs
                                    // from the base font; it is disposed in the finally block
                                    // below.
                                    wordStyle = (tag.FontStyle != font.Style) ?
                                        new Font(font, tag.FontStyle) : font;
                                }
                                else
                                {
                                    // A single word cannot be split, so it either starts a fresh
                                    // row or, if wider than the bounds, gets a row of its own.
                                    bTagThanFits = measure.Width <= nDx;
                                    if (nRowWidth > 0)
                                    {
                                        rows.Add((nRowWidth << 16) | nY, tagRow);
                                        tagRow = new List<HtmlTextTag>(10);
                                        nY += nMaxHeight;
                                        if (bClip && nY > nBottom)
                                            break;
                                    }
                                    if (bTagThanFits)
                                    {
                                        tagRow.Add(tag);
                                        nRowWidth = tag.Bounds.Width;
                                        continue;
                                    }
                                    tagRow.Add(tag);
                                    // An oversized word is closed into its own row at once, and
                                    // bNew keeps a following line break from adding its height
                                    // again.
                                    rows.Add((tag.Bounds.Width << 16) | nY, tagRow);
                                    tagRow = new List<HtmlTextTag>(10);
                                    nY += measure.Height;
                                    if (bClip && nY > nBottom)
                                        break;
                                    nRowWidth = 0;
                                    nMaxHeight = 0;
                                    bNew = true;
                                    continue;
                                }

                                try
                                {
                                    wordTag = null;
                                    // customWidth holds the padding of the previously added word,
                                    // so padding is counted once when words join one tag.
                                    int customWidth = 0;
                                    int wordCount = words.Count;
                                    for (int wordIndex = 0; wordIndex < wordCount; wordIndex++)
                                    {
                                        string word = words[wordIndex];
                                        // A leading space is dropped from a word that would start
                                        // a row, unless it is the first word of the tag.
                                        if (nRowWidth == 0 && wordIndex > 0 && word[0] == ' ')
                                            word = word.TrimStart(' ');
                                        TextHelper.Measure(context.Graphics, word,
                                            tag.FontStyle, font, wordStyle, out measure, out nPadding);
                                        if (measure.Width == 0)
                                            continue;
                                        measure.Width += nPadding;
                                        // Example: row width 50, previous padding 4, word width 30
                                        // with padding; the test uses 46 + 30, and the joined tag
                                        // grows by 26.
                                        if (nRowWidth - customWidth + measure.Width <= nDx)
                                        {
                                            if (wordTag == null)
                                            {
                                                wordTag = new HtmlTextTag(tag);
                                                wordTag.Bounds.Size = measure;
                                                wordTag.Text = word;
                                                tagRow.Add(wordTag);
                                            }
                                            else
                                            {
                                                wordTag.Bounds.Width += (measure.Width - customWidth);
                                                nRowWidth -= customWidth;
                                                wordTag.Text += word;
                                            }
                                            nRowWidth += measure.Width;
                                            customWidth = nPadding;
                                            bNew = false;
                                            continue;
                                        }
                                        // The word overflows, so it becomes a new tag that starts
                                        // the next row.
                                        wordTag = new HtmlTextTag(tag);
                                        wordTag.Bounds.Size = measure;
                                        wordTag.Text = word;
                                        if (nRowWidth > 0)
                                        {
                                            rows.Add((nRowWidth << 16) | nY,
                                                tagRow);
                                            tagRow = new List<HtmlTextTag>(10);
                                            nRowWidth = 0;
                                            nY += nMaxHeight;
                                            if (bClip && nY > nBottom)
                                                break;
                                            nMaxHeight = measure.Height;
                                        }
                                        // Leading spaces of a word moved to a new row are trimmed
                                        // and the word is measured again for its real width.
                                        if (wordIndex > 0 && word[0] == ' ')
                                        {
                                            wordTag.Text = word.TrimStart(' ');
                                            TextHelper.Measure(context.Graphics, wordTag.Text,
                                                tag.FontStyle, font, wordStyle,
                                                out measure, out nPadding);
                                            measure.Width += nPadding;
                                            wordTag.Bounds.Width = measure.Width;
                                        }
                                        if (measure.Width <= nDx)
                                        {
                                            nRowWidth = measure.Width;
                                            tagRow.Add(wordTag);
                                            bNew = false;
                                        }
                                        else
                                        {
                                            // A word wider than the bounds is closed into its own
                                            // row, like an oversized single word.
                                            tagRow.Add(wordTag);
                                            rows.Add(
                                                (wordTag.Bounds.Width << 16) | nY,
                                                tagRow);
                                            tagRow = new List<HtmlTextTag>(10);
                                            nY += measure.Height;
                                            if (bClip && nY > nBottom)
                                                break;
                                            nRowWidth = 0;
                                            wordTag = null;
                                            bNew = true;
                                        }
                                        customWidth = nPadding;
                                    }
                                    continue;
                                }
                                finally
                                {
                                    if (wordStyle != font)
                                        wordStyle.Dispose();
                                }
                            }
                            // Reached only without wrapping; the overflowing tag is still added
                            // below, but later tags until a line break are skipped.
                            if (bClip)
                                bBreak = true;
                        }
                        tagRow.Add(tag);
                        nRowWidth += measure.Width;
                    }
                    if (bLineBreak)
                    {
                        // A line break closes the current row if it holds any width.
                        if (nRowWidth > 0)
                        {
                            rows.Add((nRowWidth << 16) | nY, tagRow);
                            tagRow = new List<HtmlTextTag>(10);
                            nRowWidth = 0;
                        }
                        bLineBreak = false;
                        if (!bNew)
                            nY += nMaxHeight <= 0 ? nH : nMaxHeight;
                        nMaxHeight = 0;
                    }
                    bNew = false;
                }
                // Flushes the last row, which no line break has closed.
                if (tagRow.Count > 0)
                    rows.Add((nRowWidth << 16) | nY, tagRow);
                if (rows.Count <= 0)
                    yield break;
                Point cursor;
                bool bHighlight;
                Color hotColor, norColor;
                if (!bReadOnly)
                {
                    cursor = context.GetCursorPosition();
                    // Highlighting applies only with HighlightTag set and the cursor inside the
                    // bounds.
                    bHighlight = context.Bounds.Contains(cursor) &&
                        ((options & eTextOptions.HighlightTag) != 0);
                    hotColor = context.GetColor(eColor.LinkForeColorHot);
                    norColor = context.GetColor(eColor.LinkForeColor);
                }
                else
                {
                    bHighlight = false;
                    cursor = Point.Empty;
                    hotColor = Color.Empty;
                    norColor = Color.Empty;
                }
                // A cookie of -1 means no link lies under the cursor.
                int nLinkCookie = -1, nX;

                foreach (var kp in rows)
                {
                    // The row's x start comes from the alignment and the width unpacked from the
                    // key's high 16 bits.
                    nX = TextHelper.AlignH(
                        alignment,
                        context, kp.Key >> 16);
                    tagRow = kp.Value;
                    nTagsCount = tagRow.Count;
                    for (int j = 0; j < nTagsCount; j++)
                    {
                        htmlTag = tagRow[j];
                        // The top is unpacked from the key's low 16 bits; tags of a row sit side
                        // by side from nX.
                        htmlTag.Bounds.Y = kp.Key & 0xFFFF;
                        htmlTag.Bounds.X = nX;
                        nX += htmlTag.Bounds.Width;
                        // Clipping may shrink a tag to zero width, which then counts as invisible
                        // in both passes.
                        if (bClip) htmlTag.Bounds.Intersect(context.Bounds);
                        if (htmlTag.Bounds.Width > 0)
                        {
                            if (bReadOnly)
                                yield return htmlTag;
                            else
                            {
                                if (bHighlight && htmlTag.Link != null)
                                {
                                    // All tags of one link share a LinkID, so a link split across
                                    // words or rows becomes hot as a whole.
                                    if (htmlTag.Bounds.Contains(cursor))
                                        nLinkCookie = htmlTag.LinkID;
                                }
                            }
                        }
                    }
                }

                // In measure-only mode the visible tags were already yielded with their bounds.
                if (bReadOnly)
                    yield break;
                foreach (var kp in rows)
                {
                    tagRow = kp.Value;
                    nTagsCount = tagRow.Count;
                    for (int j = 0; j < nTagsCount; j++)
                    {
                        htmlTag = tagRow[j];
                        if (htmlTag.Bounds.Width <= 0) continue;
                        if (htmlTag.Link != null)
                        {
                            // True when the tag belongs to the link under the cursor, which gets
                            // the hot style and colour.
                            bOneLineTag = htmlTag.LinkID == nLinkCookie;
                            htmlTag.TextStyle =  htmlTag.TextStyle |
                                (bOneLineTag ? context.Theme.LinkHotStyle : context.Theme.LinkStyle);
                            htmlTag.ForeColor = bOneLineTag ? hotColor : norColor;
                            // Linked tags reach the inspector only now, after their style and
                            // colour are set.
                            if (inspector != null)
                                inspector.ProcessHtmlTag(htmlTag, context);
                        }
                        yield return htmlTag;
                    }

                }
            }
        }
        #endregion
    }
}
