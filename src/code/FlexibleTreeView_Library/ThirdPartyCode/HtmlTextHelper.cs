/*
 * Lays out and renders a small HTML-like markup. The text is wrapped in an <elements> root, parsed
 * with XmlDocument, and flattened by FillXmlToArray into a list of styled HtmlTextTag pieces and
 * line-break markers. GetTextTags measures those pieces, groups them into lines keyed by packed
 * width and top, positions them inside the DrawContext bounds and yields them lazily;
 * MeasureString, DrawString and GetTagAtMouse consume that iterator. A parse failure shows up as a
 * single null item, which each consumer checks. TextToHtml and ValidateHtmlText prepare and check
 * input, and all parsing shares one static XmlDocument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Text extension methods that are mainly intended
    /// to measure and draw very simple HTML-like texts.
    /// <br/>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
    /// </summary>
    public static class HtmlTextHelper
    {
        /// <summary>
        /// Single document reused by every parse. _SerializeToXmlDoc reloads it each time, so a
        /// returned reference holds only the latest text until the next parse or validation.
        /// </summary>
        private static readonly XmlDocument htmlDoc;
        /// <summary>
        /// Both patterns are compiled once here. ncrRegex is used only by TextToHtml and
        /// rexWithRegEx only by _Parse.
        /// </summary>
        private static readonly Regex rexWithRegEx, ncrRegex;

        #region Static Initialization

        static HtmlTextHelper()
        {
            // Matches either &# followed by decimal digits, or #x followed by hex digits or plus
            // signs and ending in a semicolon; TextToHtml deletes every match.
            ncrRegex = new Regex(@"&#(?<decvalue>\d*)|#x(?<hexvalue>[0-9a-fA-F+]*);", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Matches escaped tags of the form &lt;...&gt;. The tag group captures leading slashes
            // plus everything up to the next ampersand, so &lt;/b&gt; is captured as /b;
            // ExplicitCapture keeps only named groups.
            rexWithRegEx = new Regex("&lt;(?<tag>/*[^&]*)&gt;", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
            htmlDoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
            // markup.
            htmlDoc.XmlResolver = null;
            // LoadXml replaces the whole content on every parse, so this initial root is only a
            // placeholder.
            htmlDoc.AppendChild(htmlDoc.CreateElement("elements"));

        }

        #endregion Static Initialization

        #region Draw and Measure

        /// <summary>
        /// Iterator that turns markup into positioned tags. Phase one walks the flattened list and
        /// groups measured pieces into lines, splitting text word by word when wrapping is on.
        /// Phase two sets X from the alignment and Y from the packed key. In measure mode it yields
        /// the tags directly; in draw mode it first finds the link under the cursor and then yields
        /// every tag with link or hot-link styling. As an iterator, none of this runs, not even the
        /// null-font check, until the caller starts enumerating.
        /// </summary>
        internal static IEnumerable<HtmlTextTag> GetTextTags(string text, DrawContext context, Font font, StringAlignment alignment, eTextOptions options)
        {
            int tagWidth;
            bool wordWrap, clipByBounds;
            int contextWidth, contextHeight, contextBottom;
            string htmlText;
            IList<object> tagList;
            HtmlTextTag currentTag;
            int index;
            Dictionary<int, List<HtmlTextTag>> lines;
            List<HtmlTextTag> wordList;
            int clientTop;
            int lineHeight;
            int lineWidth;
            // Set once a line overflows while clipping without wrapping; later text tags are
            // skipped until the next line break clears it.
            bool isTag;
            bool cr;
            // True when the previous piece was an oversized piece placed on its own line, whose
            // height was already added to clientTop, so a following line break must not add
            // another line height. It is reset at the end of each iteration that does not leave
            // early through continue.
            bool flag1;
            int defaultLineHeight;
            IHtmlTagInspector tagInspector;
            bool measureOnly;

            if (font == null) throw new ArgumentNullException("font");
            wordWrap = (0 != (options & eTextOptions.WrapText));
            clipByBounds = (0 != (options & eTextOptions.ClipByBounds));
            contextWidth = context.Bounds.Width;
            contextHeight = context.Bounds.Height;
            // Wrapping or clipping into a zero or negative height yields nothing at all.
            if (wordWrap || clipByBounds)
            {
                if (contextHeight <= 0)
                    yield break;
            }

            htmlText = text;
            #region Process text and get related tags
            tagList = _XmlToArray(htmlText);
            // Markup that fails to parse is reported by yielding one null item, which
            // MeasureString, DrawString and GetTagAtMouse treat as failure.
            if (tagList == null)
            {
                yield return null;
                yield break;
            }
            #endregion Process text and get related tags

            #region Draw
            currentTag = null;
            // Each finished line is stored under a key that packs its width into the high bits and
            // its top offset into the low 16 bits. For example, width 120 at top 32 gives (120 <<
            // 16) | 32 = 7864352, later split back with k >> 16 and k & 0xffff. Decoding relies on
            // tops below 65536, and Add throws if two lines share both width and top.
            lines = new Dictionary<int, List<HtmlTextTag>>();
            wordList = new List<HtmlTextTag>(10);

            clientTop = 0;

            index = tagList.Count - 1;
            if (index < 0)
                yield break;

            contextBottom = contextHeight;

            lineHeight = 0;
            lineWidth = 0;
            isTag = false;
            cr = false;
            flag1 = false;

            // Used as the height of a line break on an empty line, so consecutive breaks still
            // move down one font line each.
            defaultLineHeight = font.Height;

            // When the owner inspects tags, text and non-link tags go to it during layout. In draw
            // mode, links go to it only after their link style and color are applied further down.
            tagInspector = context.Owner as IHtmlTagInspector;
            measureOnly = (0 != (options & eTextOptions.MeasureOnly));

            // The scope lives for the whole enumeration. A caller that stops early, such as
            // MeasureString on a null item or GetTagAtMouse on a hit, disposes the iterator, and
            // that still disposes the scope.
            using (new DrawContextScope(context))
            {
                #region Loop
                for (int i = 0; i <= index; i++)
                {
                    #region Get the item to test

                    currentTag = tagList[i] as HtmlTextTag;
                    if (currentTag == null)
                    {
                        #region Otherwise it is a break line item
                        // Non-tag entries come from FillXmlToArray, which adds only
                        // HtmlTextMarker.LineBreak. A break clears isTag, which ends the skipping
                        // of a clipped line's remainder.
                        if ((HtmlTextMarker)tagList[i] == HtmlTextMarker.LineBreak)
                        {
                            cr = true;
                            isTag = false;
                        }
                        else
                            throw new InvalidOperationException();
                        #endregion
                    }
                    else if (tagInspector != null)
                    {
                        if (measureOnly || currentTag.Link == null)
                        {
                            tagInspector.ProcessHtmlTag(currentTag, context);
                        }
                    }
                    #endregion Get the item to test

                    if (!cr)
                    {
                        // Skips the rest of a line that already overflowed in clipping mode.
                        if (isTag)
                            continue;

                        #region Get the item size

                        Size itemSize;

                        {
                            // Pieces with a constant size bypass text measurement. Text pieces are
                            // measured with their own style merged with the base font style, and
                            // the extra width returned in tagWidth is added once.
                            Size? constantSize = currentTag.GetConstantSize(context);

                            if (constantSize.HasValue)
                            {
                                itemSize = constantSize.Value;
                            }
                            else
                            {
                                currentTag.SetRequestedFontStyle(currentTag.GetRequestedFontStyle() | font.Style);
                                TextLayoutHelper.GetCharSize(context.Graphics, currentTag.Text, currentTag.GetRequestedFontStyle(), font, null, out itemSize, out tagWidth);
                                // Zero-width text is dropped entirely: it joins no line and does
                                // not raise the line height.
                                if (itemSize.Width == 0)
                                    continue;

                                itemSize.Width += tagWidth;
                            }
                        }
                        // Only the size is known now; the position is set once all lines are
                        // built.
                        currentTag.Bounds.Size = itemSize;

                        #endregion Get the item size

                        #region Update line height

                        if (itemSize.Height > lineHeight) lineHeight = itemSize.Height;

                        #endregion Update line height

                        #region Test if fits in line
                        // The piece does not fit in what is left of the current line.
                        if (lineWidth + itemSize.Width > contextWidth)
                        {
                            if (wordWrap)
                            {
                                #region Try breaking line

                                string[] words;

                                // With several words, the text is laid out word by word into new
                                // pieces copied from the current tag, and the original tag itself
                                // is added to no line.
                                words = text_format_ext.Split(currentTag.Text, false);

                                if (words.Length > 1)
                                {
                                    Font f;
                                    // A styled font is created only when the style differs from
                                    // the base font, and the finally block disposes it only in
                                    // that case.
                                    if (currentTag.GetRequestedFontStyle() != font.Style)
                                        f = new Font(font, currentTag.GetRequestedFontStyle());
                                    else
                                        f = font;

                                    #region Word by word
                                    try
                                    {
                                        HtmlTextTag currentRowPart = null;
                                        // m holds the tagWidth of the last word merged into
                                        // currentRowPart, so the extra width counts once per
                                        // piece. Example: a piece 50 wide including tagWidth 4,
                                        // then a word measuring 30 + 4. The fit test uses
                                        // lineWidth - 4 + 34, the piece grows by 30 to 80, and
                                        // lineWidth rises by 30 net.
                                        int m = 0;
                                        int count2 = words.Length;
                                        for (int j = 0; j < count2; j++)
                                        {
                                            string word = words[j];
                                            // A non-first word at the very start of a line loses
                                            // its leading spaces, so wrapped lines do not begin
                                            // indented.
                                            if (lineWidth == 0 && j > 0 && word[0] == ' ')
                                                word = word.TrimStart(' ');

                                            TextLayoutHelper.GetCharSize(context.Graphics, word, currentTag.GetRequestedFontStyle(), font, f, out itemSize, out tagWidth);
                                            if (itemSize.Width == 0)
                                                continue;
                                            itemSize.Width += tagWidth;

                                            if (lineWidth - m + itemSize.Width <= contextWidth)
                                            {
                                                #region Regroup word
                                                // The first fitting word starts a new piece, and
                                                // later fitting words are appended to that same
                                                // piece instead of getting one piece each.
                                                if (currentRowPart == null)
                                                {
                                                    currentRowPart = new HtmlTextTag(currentTag);
                                                    currentRowPart.Bounds.Size = itemSize;
                                                    currentRowPart.Text = word;
                                                    wordList.Add(currentRowPart);
                                                }
                                                else
                                                {
                                                    currentRowPart.Bounds.Width += (itemSize.Width - m);
                                                    lineWidth -= m;

                                                    currentRowPart.Text += word;
                                                }
                                                lineWidth += itemSize.Width;
                                                m = tagWidth;
                                                #endregion
                                                flag1 = false;
                                            }
                                            else
                                            {
                                                #region Cut word
                                                currentRowPart = new HtmlTextTag(currentTag);
                                                currentRowPart.Bounds.Size = itemSize;
                                                currentRowPart.Text = word;

                                                // Closes the current line first and moves down by
                                                // its height; the new line's height starts with this
                                                // word's height.
                                                if (lineWidth > 0)
                                                {
                                                    lines.Add((lineWidth << 16) | clientTop, wordList);
                                                    wordList = new List<HtmlTextTag>(10);
                                                    lineWidth = 0;

                                                    clientTop += lineHeight;
                                                    // This break leaves only the word loop; the outer
                                                    // loop then goes on with the next tag.
                                                    if (clipByBounds && clientTop > contextBottom)
                                                        break;

                                                    lineHeight = itemSize.Height;
                                                }

                                                // A word wrapped to a new line is re-measured
                                                // without its leading spaces, since its width and
                                                // the fit test below depend on the trimmed text.
                                                if (j > 0 && word[0] == ' ')
                                                {
                                                    currentRowPart.Text = word.TrimStart(' ');
                                                    TextLayoutHelper.GetCharSize(context.Graphics, currentRowPart.Text, currentTag.GetRequestedFontStyle(), font, f, out itemSize, out tagWidth);
                                                    itemSize.Width += tagWidth;
                                                    currentRowPart.Bounds.Width = itemSize.Width;
                                                }

                                                // A word that fits starts the new line. Otherwise it
                                                // is wider than the whole area and becomes a line of
                                                // its own, keyed by its own width, and flag1 tells a
                                                // following break that clientTop already moved.
                                                if (itemSize.Width <= contextWidth)
                                                {
                                                    lineWidth = itemSize.Width;
                                                    wordList.Add(currentRowPart);
                                                    flag1 = false;
                                                }
                                                else
                                                {
                                                    wordList.Add(currentRowPart);
                                                    lines.Add((currentRowPart.Bounds.Width << 16) | clientTop, wordList); // nao e` lineWidth
                                                    wordList = new List<HtmlTextTag>(10);

                                                    clientTop += itemSize.Height;
                                                    if (clipByBounds && clientTop > contextBottom)
                                                        break;

                                                    lineWidth = 0;
                                                    // Clearing the piece makes the next word start a
                                                    // fresh piece on the next line.
                                                    currentRowPart = null;

                                                    flag1 = true;
                                                }

                                                m = tagWidth;
                                                #endregion
                                            }
                                        }
                                        // Skips adding the original tag at the end of the loop
                                        // body and also skips resetting flag1, so the last word's
                                        // flag carries over to the next item.
                                        continue;
                                    }
                                    finally
                                    {
                                        if (f != font)
                                            f.Dispose();
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // A single word cannot be split, so it moves to a new line, or
                                    // onto a line of its own if it is wider than the area.
                                    bool fits = itemSize.Width <= contextWidth;

                                    if (lineWidth > 0)
                                    {
                                        lines.Add((lineWidth << 16) | clientTop, wordList);
                                        wordList = new List<HtmlTextTag>(10);

                                        clientTop += lineHeight;
                                        // Here break leaves the outer tag loop and ends layout;
                                        // the fresh empty word list adds no line afterwards.
                                        if (clipByBounds && clientTop > contextBottom)
                                            break;
                                    }

                                    if (fits)
                                    {
                                        wordList.Add(currentTag);
                                        lineWidth = currentTag.Bounds.Width;
                                        continue;
                                    }

                                    wordList.Add(currentTag);
                                    lines.Add((currentTag.Bounds.Width << 16) | clientTop, wordList);
                                    wordList = new List<HtmlTextTag>(10);

                                    clientTop += itemSize.Height;
                                    // This also leaves the outer loop, after the oversized tag's
                                    // line has been stored.
                                    if (clipByBounds && clientTop > contextBottom)
                                        break;

                                    lineWidth = 0;
                                    lineHeight = 0;
                                    flag1 = true;
                                    continue;
                                }
                                #endregion Try breaking line
                            }

                            // This point is reached only without wrapping. The overflowing tag is
                            // still added and later trimmed by Intersect; with clipping, the rest
                            // of the line is then skipped through isTag. Without clipping, the
                            // line simply grows past the area.
                            if (clipByBounds)
                            {
                                isTag = true;
                            }
                        }
                        #endregion Test if fits in line

                        wordList.Add(currentTag);
                        lineWidth += itemSize.Width;
                    }

                    if (cr)
                    {
                        #region Breaking Line

                        // A break stores the pending line; on an empty line only the vertical move
                        // happens.
                        if (lineWidth > 0)
                        {
                            lines.Add((lineWidth << 16) | clientTop, wordList);
                            wordList = new List<HtmlTextTag>(10);

                            lineWidth = 0;
                        }

                        cr = false;

                        // Skipped when the previous piece already moved clientTop by its own
                        // height; an empty line moves by the font height.
                        if (!flag1)
                            clientTop += lineHeight > 0 ? lineHeight : defaultLineHeight;

                        lineHeight = 0;
                        #endregion
                    }

                    flag1 = false;
                } // end for

                // The last line has no trailing break, so it is stored here.
                if (wordList.Count > 0)
                    lines.Add((lineWidth << 16) | clientTop, wordList);

                #region Gets the drawing commands

                if (lines.Count <= 0)
                {
                    // stop
                    yield break;
                }

                #endregion Gets the drawing commands
                #endregion Loop

                #region Draw Mode
                Point mouseLocation;
                bool highlight;
                Color highlightForeColor, foreColor;

                if (!measureOnly)
                {
                    // Hot styling is considered only while the cursor is inside the area and
                    // HighlightTag is requested.
                    if (context.Bounds.Contains(mouseLocation = context.GetCursorPositionAtArea()))
                    {
                        highlight = (0 != (options & eTextOptions.HighlightTag));
                    }
                    else
                    {
                        highlight = false;
                    }

                    highlightForeColor = context.GetColor(Themes.eColor.LinkForeColorHot);
                    foreColor = context.GetColor(Themes.eColor.LinkForeColor);
                }
                else
                {
                    highlight = false;
                    mouseLocation = Point.Empty;
                    highlightForeColor = foreColor = Color.Empty;
                }

                int currentLineLink = -1;
                Themes.RenderConfiguration render = context.RenderConfiguration;

                #region Draws each line
                foreach (int k in lines.Keys)
                {
                    // Each line's starting X comes from its packed width and the alignment; its
                    // pieces then follow left to right.
                    int currentLeft = TextLayoutHelper.GetXOfLine(alignment, context, k >> 16);
                    wordList = lines[k];

                    int count1 = wordList.Count;

                    #region Draws every word
                    for (int j = 0; j < count1; j++)
                    {
                        currentTag = wordList[j];
                        // Stored tops are relative, so the area's top is added.
                        currentTag.Bounds.Y = (k & 0xffff) + context.Bounds.Top;
                        currentTag.Bounds.X = currentLeft;
                        currentLeft += currentTag.Bounds.Width;
                        // Intersect leaves an empty rectangle for a piece fully outside the area,
                        // and the width test below then skips it.
                        if (clipByBounds)
                            currentTag.Bounds.Intersect(context.Bounds);

                        if (currentTag.Bounds.Width <= 0)
                            continue;

                        if (measureOnly)
                        {
                            {
                                yield return currentTag;
                            }
                        }
                        else
                        {
                            #region Process the mouse over
                            // Records the Index of the link piece under the cursor. This needs a
                            // full pass before any styling, because pieces earlier in the order
                            // with the same Index must also get the hot style.
                            if (highlight && currentTag.Link != null && currentTag.Bounds.Contains(mouseLocation))
                            {
                                currentLineLink = currentTag.Index;
                            }
                            #endregion Process the mouse over
                        }
                    }
                    #endregion Draws every word
                }
                #endregion Draws each line

                if (!measureOnly)
                {
                    #region Draw each word
                    // Second pass in draw mode: applies link style and color, then yields each
                    // visible piece for drawing.
                    IEnumerator<KeyValuePair<int, List<HtmlTextTag>>> v = lines.GetEnumerator();
                    bool linkHover;
                    while (v.MoveNext())
                    {
                        KeyValuePair<int, List<HtmlTextTag>> w = v.Current;
                        wordList = w.Value;
                        int count1 = wordList.Count;

                        for (int j = 0; j < count1; j++)
                        {
                            currentTag = wordList[j];

                            if (currentTag.Bounds.Width <= 0)
                                continue;

                            if (currentTag.Link != null)
                            {
                                linkHover = (currentTag.Index == currentLineLink);
                                // Style bits are OR-ed onto the tag. _XmlToArray rebuilds the tags
                                // on every call, so styles do not pile up across calls.
                                currentTag.TextStyle |= ((linkHover ? render.LinkHotStyle : render.LinkStyle));
                                currentTag.ForeColor = ((linkHover ? highlightForeColor : foreColor));
                                if (tagInspector != null)
                                {
                                    tagInspector.ProcessHtmlTag(currentTag, context);
                                }
                            }

                            yield return currentTag;
                        }
                    }
                    #endregion Draw each word
                }
                #endregion Draw Mode
            }
            #endregion Draw
        }


        /// <summary>
        /// Measures a string that should be interpreted as a limited subset of HTML tags.
        /// <br/>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="context"></param>
        /// <param name="font"></param>
        /// <param name="options"></param>
        /// <param name="stringSize"></param>
        /// <returns>true if successful.</returns>
        internal static bool MeasureString(string text, DrawContext context, Font font, eTextOptions options, out Size stringSize)
        {
            // Null or empty text counts as a successful measurement of zero size, without parsing.
            if (string.IsNullOrEmpty(text))
            {
                stringSize = Size.Empty;
                return true;
            }

            HtmlTextTag t = null;
            // Starts at the area's location with zero size and grows to cover every yielded tag.
            // Example: tags at (10,5,40,13) and (50,5,30,13) in an area at (10,5) set width to 50
            // - 10 = 40, then 80 - 10 = 70, and height to 13, giving 70 x 13.
            Rectangle r = new Rectangle(context.Bounds.Location, Size.Empty);

            // MeasureOnly makes the iterator yield positioned tags without reading the cursor or
            // theme colors.
            foreach (HtmlTextTag item in GetTextTags(text, context, font, StringAlignment.Near, options | eTextOptions.MeasureOnly))
            {
                t = item;
                if (t == null)
                {
                    // A null item means the markup did not parse; returning here disposes the
                    // iterator.
                    stringSize = Size.Empty;
                    return false;
                }

                Rectangle b = t.Bounds;
                if (b.X < r.X) r.X = b.X;
                if (b.Y < r.Y) r.Y = b.Y;

                if (b.Right > r.Right) r.Width = b.Right - r.X;
                if (b.Bottom > r.Bottom) r.Height = b.Bottom - r.Y;
            }

            stringSize = r.Size;
            return true;
        }

        /// <summary>
        /// Draws a string that should be interpreted as a limited subset of HTML tags.<br/>
        /// <br/>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="context"></param>
        /// <param name="font"></param>
        /// <param name="format"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        internal static bool DrawString(string text, DrawContext context, Font font, StringFormat format, eTextOptions options)
        {
            // The format's trimming becomes TextFormatFlags; prefix handling and padding are
            // turned off, and the graphics clip and translation are kept.
            TextFormatFlags flags = TextFormatFlags.NoPrefix
                | TextFormatFlags.PreserveGraphicsClipping
                | TextFormatFlags.PreserveGraphicsTranslateTransform
                | TextFormatFlags.NoPadding
                | text_format_ext.ToTextFormatFlags(format.Trimming);

            // Clipping is always forced when drawing, so pieces are trimmed to the area. Tags are
            // drawn as they are yielded, and a parse failure returns false before anything is
            // drawn.
            foreach (HtmlTextTag item in GetTextTags(text, context, font, format.Alignment, options | eTextOptions.ClipByBounds))
            {
                if (item == null)
                    return false;

                // Only pieces whose requested style differs from the base font get a temporary
                // font, which is disposed right after drawing.
                if (item.GetRequestedFontStyle() == font.Style)
                    item.Draw(context, font, flags);
                else
                {
                    using (Font f = new Font(font, item.GetRequestedFontStyle()))
                        item.Draw(context, f, flags);
                }
            }

            return true;
        }

        internal static HtmlTextTag GetTagAtMouse(string text, DrawContext context, Font font, StringFormat format, eTextOptions options)
        {
            // The cursor is read once. The method returns the first laid-out tag, in line order,
            // whose bounds contain the cursor, and null on a parse failure or a miss.
            Point p = context.GetCursorPositionAtArea();
            foreach (HtmlTextTag item in GetTextTags(text, context, font, format.Alignment, options | eTextOptions.ClipByBounds | eTextOptions.MeasureOnly))
            {
                if (item == null)
                    return null;

                if (item.Bounds.Contains(p))
                    return item;
            }

            return null;
        }

        #endregion Draw and Measure

        #region Helpers

        /// <summary>
        /// Performs a converstion
        /// </summary>
        /// <param name="htmlText"></param>
        /// <returns></returns>
        private static IList<object> _XmlToArray(string htmlText)
        {
            XmlDocument doc;
            List<object> list;
            // Any exception while loading or flattening, including XmlException for malformed
            // text, becomes a null result, which GetTextTags reports as a single null item.
            try
            {
                doc = _SerializeToXmlDoc(htmlText);
                list = new List<object>();

                // Called before any tag of this parse is created.
                HtmlTextTag.Clear();


                // Each top-level node under the <elements> root starts from a fresh empty tag, so
                // formatting never leaks between siblings.
                foreach (XmlNode n in doc.ChildNodes[0].ChildNodes)
                    FillXmlToArray(n, new HtmlTextTag(), list);

            }
            catch { return null; }

            return list;
        }

        /// <summary>
        /// Recursively flattens one XML node into the list in document order. Formatting elements
        /// create a tag derived from the parent with an added link, color or style, which their
        /// children inherit. Only text nodes, images, widgets, breaks and empty links add entries.
        /// Example: &lt;b&gt;Hi &lt;a href="x"&gt;there&lt;/a&gt;&lt;/b&gt;&lt;br/&gt;ok gives a
        /// bold "Hi " tag, a bold linked "there" tag, a line-break marker and a plain "ok" tag,
        /// with consecutive Index values on the three text tags.
        /// </summary>
        private static void FillXmlToArray(XmlNode node, HtmlTextTag parentTag, IList<object> list)
        {
            #region Controls the current node and creates a HtmlTextTag
            int i, n;
            XmlAttribute attribute;
            Color foreColor = System.Drawing.Color.Empty, bgcolor = System.Drawing.Color.Empty;
            string link = null;

            eTextStyle flags = eTextStyle.Regular;
            HtmlTextTag tag = null;

            // Element names are matched case-insensitively; anything not listed, text nodes
            // included, falls through with only inherited formatting.
            string currentTag = node.Name.ToLowerInvariant();

            switch (currentTag)
            {
                case "a":
                    if (node.Attributes != null)
                    {
                        for (n = node.Attributes.Count, i = 0; i < n; i++)
                        {
                            attribute = node.Attributes[i];
                            // If several attributes match href ignoring case, the last one wins.
                            if (string.Compare(attribute.Name, "href", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                link = attribute.Value;
                            }
                        }
                    }

                    break;

                case "font":
                    ProcessFontColor(node, ref foreColor);
                    break;

                case "bgcolor":
                    ProcessBgColorColor(node, ref bgcolor);
                    break;

                case "b":
                    flags |= eTextStyle.Bold;
                    break;

                case "i":
                    flags |= eTextStyle.Italic;
                    break;

                case "u":
                    flags |= eTextStyle.Underline;
                    break;

                case "s":
                    flags |= eTextStyle.Strikeout;
                    break;

                case "br":
                    list.Add(HtmlTextMarker.LineBreak);
                    // A break reuses the parent tag, so any children keep the surrounding
                    // formatting without a new tag.
                    tag = parentTag;
                    break;

                case "image":
                    tag = ProcessImage(node, parentTag);
                    // Images and widgets are added directly and also become the parent of any
                    // children they have.
                    list.Add(tag);
                    break;

                case "widget":
                    tag = ProcessWidget(node);
                    list.Add(tag);
                    break;
            }

            // Reached for every node except breaks, images and widgets.
            if (tag == null)
            {
                tag = new HtmlTextTag(parentTag);

                if (link != null)
                    tag.Link = link;

                tag.TextStyle |= flags;

                if (foreColor != System.Drawing.Color.Empty)
                    tag.ForeColor = foreColor;

                if (bgcolor != System.Drawing.Color.Empty)
                    tag.BackgroundColor = bgcolor;

                // Only text nodes become list entries here, each taking the next Index from the
                // shared counter.
                if (string.Compare(node.Name, "#text", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    tag.Text = node.Value;
                    tag.Index = HtmlTextTag.IndexPart++;

                    list.Add(tag);
                }
            }
            #endregion
            #region Process child nodes, if necessary
            if (node.HasChildNodes)
            {
                foreach (XmlNode child in node.ChildNodes)
                    FillXmlToArray(child, tag, list);
            }
            else if (link != null)
            {
                tag.Text = link;
                tag.Index = HtmlTextTag.IndexPart++;

                list.Add(tag);
            }
            #endregion
        }

        /// <summary>
        /// Images default to ImageIndex 20. An src attribute that is not an integer leaves 0,
        /// because int.TryParse sets its output to 0 on failure.
        /// </summary>
        private static HtmlTextTag ProcessImage(XmlNode node, HtmlTextTag parent)
        {
            int i, n;
            XmlAttribute attribute;
            HtmlTextTag tag = new HtmlTextTag(parent) { Index = HtmlTextTag.IndexPart++ };
            tag.ImageIndex = 20;

            if (node.Attributes == null)
                return tag;

            for (n = node.Attributes.Count, i = 0; i < n; i++)
            {
                attribute = node.Attributes[i];
                if (string.Compare(attribute.Name, "src", StringComparison.InvariantCultureIgnoreCase) == 0)
                    int.TryParse(attribute.Value, out tag.ImageIndex);
            }

            return tag;
        }

        private static WidgetTag ProcessWidget(XmlNode node)
        {
            int i, n;
            XmlAttribute attribute;
            // Widgets are built without the parent tag, and the last matching widgetkey attribute
            // wins.
            WidgetTag tag = new WidgetTag() { Index = HtmlTextTag.IndexPart++ };

            if (node.Attributes == null)
                return tag;

            for (n = node.Attributes.Count, i = 0; i < n; i++)
            {
                attribute = node.Attributes[i];
                if (string.Compare(attribute.Name, "widgetkey", StringComparison.InvariantCultureIgnoreCase) == 0)
                    tag.WidgetKey = attribute.Value;
            }

            return tag;
        }

        /// <summary>
        /// Changes the color only from a parsable color attribute; otherwise the caller's
        /// Color.Empty stays and FillXmlToArray applies no foreground color.
        /// </summary>
        private static void ProcessFontColor(XmlNode node, ref Color color)
        {
            if (node.Attributes == null)
                return;

            for (int n = node.Attributes.Count, i = 0; i < n; i++)
            {
                XmlAttribute attribute = node.Attributes[i];
                switch (attribute.Name.ToLower())
                {
                    case "color":
                        Color? c = TryParseColor(attribute.Value);
                        if (c.HasValue) color = c.Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Same rule as ProcessFontColor, but the caller applies the result as the background
        /// color.
        /// </summary>
        private static void ProcessBgColorColor(XmlNode node, ref Color color)
        {
            if (node.Attributes == null)
                return;

            for (int n = node.Attributes.Count, i = 0; i < n; i++)
            {
                XmlAttribute attribute = node.Attributes[i];
                switch (attribute.Name.ToLower())
                {
                    case "color":
                        Color? c = TryParseColor(attribute.Value);
                        if (c.HasValue) color = c.Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Accepts exactly #RRGGBB; for example #FF8000 gives (255, 128, 0). Other lengths after #
        /// return null, text without # goes to Color.FromName, and empty input or invalid hex
        /// returns null because the exception is swallowed.
        /// </summary>
        private static Color? TryParseColor(string hex)
        {
            try
            {

                if (hex.Length > 0)
                {
                    if (hex[0] == '#')
                    {
                        if (hex.Length == 7)
                            return Color.FromArgb(int.Parse(hex.Substring(1, 2), System.Globalization.NumberStyles.HexNumber), int.Parse(hex.Substring(3, 2), System.Globalization.NumberStyles.HexNumber), int.Parse(hex.Substring(5, 2), System.Globalization.NumberStyles.HexNumber));
                    }
                    else
                        return Color.FromName(hex);
                }
            }
            catch { }

            return null;
        }

        #endregion Helpers

        #region Html helpers

        /// <summary>
        /// Converts an ordinary text string to HTML-like text.
        /// </summary>
        /// <param name="pText">The ordinary text to convert.</param>
        /// <returns>The converted text.</returns>
        public static string TextToHtml(string pText)
        {
            // Null or empty input becomes the empty string.
            if (string.IsNullOrEmpty(pText))
            {
                return string.Empty;
            }

            // & is escaped first so entities added afterwards are not escaped again. \r\n is
            // replaced before \n so a Windows line end gives one break, and any remaining lone \r
            // is dropped. Example: "a<b\r\nc" becomes "a&lt;b&lt;br/&gt;c" after the next step.
            pText = pText
                .Replace("&", "&amp;")
                .Replace("\r\n", "&lt;br/&gt;")
                .Replace("\n", "&lt;br/&gt;")
                .Replace("\r", string.Empty);

            pText = pText
                .Replace("<", "&lt;")
                .Replace(">", "&gt;");

            pText = ncrRegex.Replace(pText, string.Empty);

            _Parse(ref pText);

            return pText;
        }

        private static XmlDocument _SerializeToXmlDoc(string rawHtml)
        {
            // A single root lets text with several top-level nodes, or bare text, load as one
            // well-formed document, and malformed input makes LoadXml throw XmlException.
            // Appending a null string adds nothing, which leaves an empty root.
            StringBuilder sb = new StringBuilder("<elements>");
            sb.Append(rawHtml);
            sb.Append("</elements>");

            htmlDoc.LoadXml(sb.ToString());
            return htmlDoc;
        }

        /// <summary>
        /// Validates the HTML-like text.
        /// </summary>
        /// <param name="pHtmlText">The HTML text.</param>
        /// <returns>The error message, or null if no error.</returns>
        public static string ValidateHtmlText(string pHtmlText)
        {
            try
            {
                // Validation loads the shared document, so it also replaces whatever the last
                // parse loaded.
                _SerializeToXmlDoc(pHtmlText);
                return null;
            }
            catch (Exception ex)
            {
                // The parser's message is returned instead of thrown; null means the text parsed.
                return ex.Message;
            }
        }

        /// <summary>
        /// Caso encontre qualquer marcação, formato &lt;b&&gt;, substitui-se pela conforme o formato: &lt;b&gt;&lt;/b&gt;.
        /// </summary>
        /// <param name="pString"></param>
        private static void _Parse(ref string pString)
        {
            int y, z;
            try
            {
                y = rexWithRegEx.GroupNumberFromName("tag");
                z = rexWithRegEx.GroupNumberFromName("style");

                int offset = 0;
                int tagsNameGroup = rexWithRegEx.GroupNumberFromName("tagName");
                int tagsNameValue = rexWithRegEx.GroupNumberFromName("tagValue");

                // Scans from offset. A match whose group at tagsNameGroup is non-empty is
                // rewritten in place by a single Replace that starts at offset.
                while (rexWithRegEx.IsMatch(pString, offset))
                {
                    Match m = rexWithRegEx.Match(pString, offset);
                    string tag = m.Groups[y].Value;
                    string tagName = m.Groups[z].Value;
                    string tagValue = m.Groups[tagsNameGroup].Value;

                    if (m.Groups[tagsNameGroup].Length > 0)
                    {
                        pString = rexWithRegEx.Replace(
                            pString,
                            string.Format(string.IsNullOrEmpty(m.Groups[tagsNameValue].Value) ? "&lt;{0}&gt;&lt;{1}&lt;/{0}&gt;&lt;/{0}&gt;" : "&lt;{0} {1}=\"{2}&gt;</span></{0}>\">", tag, tagName, tagValue),
                            1,
                            offset);
                    }

                    // The next scan starts two characters past the end of this match. Any
                    // exception, such as an offset beyond the string, ends the scan and keeps the
                    // replacements made so far.
                    offset = m.Index + m.Length + 2;
                }
            }
            catch
            {
                // Do nothing
            }
        }

        #endregion Parser Tag HTML
    }
}
