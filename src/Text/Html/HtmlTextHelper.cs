/*
 * Turns a small HTML-like markup into positioned text runs for measuring, drawing and mouse
 * hit-testing. Markup is wrapped in an html root and parsed by one shared XmlDocument. ProcessNode
 * walks the nodes into a flat list of HtmlTextTag runs and line-break markers, and each nested
 * element inherits its parent's style, colour and link. LayoutTags measures the runs, wraps them
 * into lines, aligns each line and yields the runs with final bounds. MeasureText, DrawText and
 * HitTestTag each consume that sequence. A parse failure reaches them as a single null item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Text.Html
{
    public static class HtmlTextHelper
    {
        /// <summary>
        /// Compiled pattern that FixLinkTags uses to find opening, closing or self-closing tags,
        /// including quoted, single-quoted or bare attribute values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Regex HtmlTagsRegex;

        /// <summary>
        /// One document reused by every LoadXml call. Each load replaces its content, so a returned
        /// reference stays valid only until the next load.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly XmlDocument XmlSingleton;

        /// <summary>
        /// Pattern for a word followed by = and a double-quoted value. TextToHtml replaces each
        /// match with a marker that embeds the matched text.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Regex AlphaNumericInAttributesRegex;

        static HtmlTextHelper()
        {
            AlphaNumericInAttributesRegex = new Regex("([\\w]+)\\s?=\\s?(\"(.\\n*?)\")", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // ExplicitCapture stops the unnamed parentheses from capturing, and Singleline lets
            // quoted values span line breaks.
            HtmlTextHelper.HtmlTagsRegex = new Regex("</?\\w+((\\s+\\w+\\s?=\\s?(\".*?\"|'.*?'|[^'\">\\s]+))|\\s)*\\s*/?>", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline);
            HtmlTextHelper.XmlSingleton = new XmlDocument();
            // With no resolver, the document does not fetch external resources such as DTDs or
            // entities referenced by the loaded text.
            HtmlTextHelper.XmlSingleton.XmlResolver = null;
            // Gives the document an html root before the first load; LoadXml replaces it with the
            // wrapped markup.
            HtmlTextHelper.XmlSingleton.AppendChild(HtmlTextHelper.XmlSingleton.CreateElement("html"));
        }

        /// <summary>
        /// Escapes plain text so only bold tags survive as markup. Null or empty input gives an
        /// empty string. For example, a&lt;b&gt;c&lt;/b&gt;&lt;i&gt; becomes
        /// a&lt;b&gt;c&lt;/b&gt;&amp;lt;i&amp;gt;.
        /// </summary>
        public static string TextToHtml(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // The angle brackets are escaped first, so the next line can restore exactly the
            // escaped forms of <b> and </b>. Double quotes are dropped entirely.
            text = text.Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", string.Empty);

            text = text.Replace("&lt;b&gt;", "<b>").Replace("&lt;/b&gt;", "</b>");
            text = HtmlTextHelper.AlphaNumericInAttributesRegex.Replace(text, "(removed wrong tag: [$0] )");
            HtmlTextHelper.FixLinkTags(ref text);
            return text;
        }

        /// <summary>
        /// Wraps the fragment in &lt;html&gt;...&lt;/html&gt;, so text with several top-level
        /// elements or bare text still forms one XML document. Malformed markup makes
        /// XmlDocument.LoadXml throw, and callers catch that.
        /// </summary>
        private static XmlDocument LoadXml(string htmlText)
        {
            StringBuilder stringBuilder = new StringBuilder("<html>");
            stringBuilder.Append(htmlText);
            stringBuilder.Append("</html>");
            HtmlTextHelper.XmlSingleton.LoadXml(stringBuilder.ToString());
            return HtmlTextHelper.XmlSingleton;
        }

        /// <summary>
        /// Returns null when the escaped text parses as XML, otherwise the parser's exception
        /// message. Callers can show that message directly.
        /// </summary>
        public static string ValidateHtmlText(string htmlText)
        {
            try
            {
                HtmlTextHelper.LoadXml(HtmlTextHelper.TextToHtml(htmlText));
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                return message;
            }

            return null;
        }

        /// <summary>
        /// Walks the tag matches from startIndex onward and reads four named groups by number. When
        /// the value group captured text, the first match at or after startIndex is replaced by an
        /// a element built from those group texts. Any exception ends the walk but keeps the edits
        /// made so far, because text is passed by reference.
        /// </summary>
        private static void FixLinkTags(ref string text)
        {
            int startIndex = 0;
            try
            {
                int infoGroup = HtmlTextHelper.HtmlTagsRegex.GroupNumberFromName("infoEscape");
                int nameGroup = HtmlTextHelper.HtmlTagsRegex.GroupNumberFromName("name");
                int valueGroup = HtmlTextHelper.HtmlTagsRegex.GroupNumberFromName("valueEscape");
                int itemGroup = HtmlTextHelper.HtmlTagsRegex.GroupNumberFromName("itemEscape");

                while (HtmlTextHelper.HtmlTagsRegex.IsMatch(text, startIndex))
                {
                    Match match = HtmlTextHelper.HtmlTagsRegex.Match(text, startIndex);
                    string indexAlphabet = match.Groups[infoGroup].Value;
                    string name = match.Groups[nameGroup].Value;
                    string value = match.Groups[valueGroup].Value;
                    if (match.Groups[valueGroup].Length > 0)
                    {
                        string newString;
                        if (String.IsNullOrEmpty(match.Groups[itemGroup].Value))
                            newString = "<a class=\"{0}-linkControlsDisable\" {1}=\"{2}\" />";
                        else
                            newString = "<a class=\"{0}-linkControlsDisable\" {1}=\"{2}\"/></{2}>";

                        // The count of 1 with startIndex limits the rewrite to the current match,
                        // leaving earlier text untouched.
                        text = HtmlTextHelper.HtmlTagsRegex.Replace(text, String.Format(newString, indexAlphabet, name, value), 1, startIndex);
                    }

                    // Resumes two characters past the end of the match. If that runs past the
                    // string's end, IsMatch throws and the empty catch ends the loop.
                    startIndex = match.Index + match.Length + 2;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the size of the union of all run bounds, always anchored at the context origin.
        /// Example: with origin (10,20) and runs (10,20,50,15), (60,20,30,15) and (10,35,40,15),
        /// the rightmost edge is 90 and the lowest edge is 50, giving size (80,30). It returns
        /// false only when parsing failed. Empty text gives Size.Empty and true.
        /// </summary>
        internal static bool MeasureText(string htmlText, DrawContext context, Font font, eTextOptions options, out Size size)
        {
            if (string.IsNullOrEmpty(htmlText))
            {
                size = Size.Empty;
                return true;
            }

            HtmlTextTag htmlTextTag = null;
            var mantainMeasure = new Rectangle(context.Bounds.Location, Size.Empty);
            // MeasureOnly makes LayoutTags yield runs before link colouring and without reading
            // the mouse. Leaving the loop early still disposes the iterator and its rendering
            // scope.
            foreach (HtmlTextTag current in HtmlTextHelper.LayoutTags(htmlText, context, font, StringAlignment.Near, options | eTextOptions.MeasureOnly))
            {
                htmlTextTag = current;
                // A null item is LayoutTags' signal that the markup could not be parsed.
                if (htmlTextTag == null)
                {
                    size = Size.Empty;
                    return false;
                }

                Rectangle bounds;
                bounds = htmlTextTag.Bounds;
                if (bounds.X < mantainMeasure.X)
                    mantainMeasure.X = bounds.X;

                if (bounds.Y < mantainMeasure.Y)
                    mantainMeasure.Y = bounds.Y;

                // Width and Height are recomputed from the possibly moved X and Y, so the
                // rectangle grows to cover the run without shifting its right or bottom edge.
                if (bounds.Right > mantainMeasure.Right)
                    mantainMeasure.Width = bounds.Right - mantainMeasure.X;

                if (bounds.Bottom > mantainMeasure.Bottom)
                    mantainMeasure.Height = bounds.Bottom - mantainMeasure.Y;
            }

            size = mantainMeasure.Size;
            return true;
        }

        /// <summary>
        /// Draws each laid-out run and returns false only when the markup failed to parse. Runs
        /// with no colour of their own use foreColor. The StringFormat supplies both the line
        /// alignment and the trimming flags.
        /// </summary>
        internal static bool DrawText(
          string htmlText,
          DrawContext context,
          Font font,
          Color foreColor,
          StringFormat frmt,
          eTextOptions options)
        {
            HtmlTextTag htmlTextTag = null;
            // The Preserve flags keep the caller's clip and translation on the Graphics. NoPrefix
            // makes & display literally instead of marking a mnemonic.
            TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextHelper.ToTrimmingFlags(frmt.Trimming);
            foreach (HtmlTextTag current in HtmlTextHelper.LayoutTags(htmlText, context, font, frmt.Alignment, options | eTextOptions.ClipByBounds))
            {
                htmlTextTag = current;
                if (htmlTextTag == null)
                {
                    return false;
                }

                if (htmlTextTag.ForeColor.IsEmpty)
                    htmlTextTag.ForeColor = foreColor;
                if (htmlTextTag.GetFontStyle() == font.Style)
                    htmlTextTag.Draw(context, font, flags);
                else
                {
                    // A font is created only when the run's style differs from the base font, and
                    // it is disposed as soon as that run is drawn.
                    using (var font2 = new Font(font, htmlTextTag.GetFontStyle()))
                        htmlTextTag.Draw(context, font2, flags);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first laid-out run whose bounds contain the mouse position, in layout order.
        /// It returns null when no run is hit or when parsing fails. ClipByBounds means parts
        /// outside the context bounds cannot be hit.
        /// </summary>
        internal static HtmlTextTag HitTestTag(
          string htmlText,
          DrawContext context,
          Font font,
          StringFormat frmt,
          eTextOptions options)
        {
            HtmlTextTag htmlTextTag = null;
            Point cursorPos = context.GetMousePosition();
            foreach (HtmlTextTag current in HtmlTextHelper.LayoutTags(htmlText, context, font, frmt.Alignment, options | eTextOptions.ClipByBounds | eTextOptions.MeasureOnly))
            {
                htmlTextTag = current;
                if (htmlTextTag == null)
                    return null;

                if (htmlTextTag.Bounds.Contains(cursorPos))
                    return htmlTextTag;
            }
            return null;
        }

        /// <summary>
        /// Lazy iterator: nothing runs until the caller enumerates. The first phase splits the
        /// parsed runs into lines and stores each in the dictionary under Point(line width, line
        /// top). The second phase aligns each line horizontally and yields the runs. In measure
        /// mode runs are yielded during the alignment pass. Otherwise a further pass applies link
        /// hot or normal styling and then yields them. An unparsable input yields one null.
        /// </summary>
        internal static IEnumerable<HtmlTextTag> LayoutTags(
          string htmlText,
          DrawContext context,
          Font font,
          StringAlignment align,
          eTextOptions options)
        {
            // The exception message comes from the resource table.
            ArgumentChecks.RequireNotNull(font, ResourceStrings.GetString(-552944349));
            var wrapText = (options & eTextOptions.WrapText) != 0;
            var clipByBounds = (options & eTextOptions.ClipByBounds) != 0;
            var width = context.Bounds.Width;
            var height = context.Bounds.Height;
            // When wrapping or clipping, a zero or negative height leaves no room for any line, so
            // nothing is yielded.
            if ((wrapText | clipByBounds) && height <= 0)
                yield break;

            var list = HtmlTextHelper.ParseTags(htmlText);
            if (list == null)
            {
                yield return null;
                yield break;
            }

            var currentMaxLine = list.Count - 1;
            if (currentMaxLine < 0)
                yield break;

            var clip = context.Bounds.Bottom;
            var dictionary = new Dictionary<Point, List<HtmlTextTag>>();
            var list2 = new List<HtmlTextTag>(10);
            var y = context.Bounds.Top;
            var lineHeight = 0;
            var xOff = 0;
            var skip = false;
            var isNewLine = false;
            var isNew = false;
            var fontHeight = font.Height;
            int spaceWidth;
            // An owner that implements IHtmlTagInspector sees every run in measure mode. In draw
            // mode it sees non-link runs here and link runs only after their link styling is
            // applied below.
            var inspector = context.Owner as IHtmlTagInspector;
            var measureOnly = (options & eTextOptions.MeasureOnly) != 0;
            using (new TextRenderingScope(context))
            {
                for (var i = 0; i <= currentMaxLine; i++)
                {
                    var htmlTextTag = list[i] as HtmlTextTag;
                    if (htmlTextTag == null)
                    {
                        // List entries are either runs or line-break markers; anything else makes
                        // the cast or this check throw.
                        if ((TextLineBreak)list[i] != TextLineBreak.LineBreak)
                            throw new InvalidOperationException();

                        isNewLine = true;
                        // A line break ends any clipping skip started by an overflowing run
                        // earlier on the line.
                        skip = false;
                    }
                    else if (inspector != null && (measureOnly || htmlTextTag.Link == null))
                        inspector.ProcessHtmlTag(htmlTextTag, context);

                    if (!isNewLine)
                    {
                        // Set after an unwrapped run overflowed a clipped line, so the rest of
                        // that line is dropped until the next break.
                        if (skip)
                            continue;

                        Size size;
                        var preferredSize = htmlTextTag.GetPreferredSize(context);
                        // Runs with their own preferred size skip text measurement. Other runs
                        // first take on the base font's style bits, then are measured with their
                        // trailing space included. Zero-width text is dropped.
                        if (preferredSize.HasValue)
                        {
                            size = preferredSize.Value;
                        }
                        else
                        {
                            htmlTextTag.SetFontStyle(htmlTextTag.GetFontStyle() | font.Style);
                            TextLayoutHelper.MeasureTextParts(context.Graphics, htmlTextTag.Text, htmlTextTag.GetFontStyle(), font, null, out size, out spaceWidth);
                            if (size.Width == 0)
                                continue;
                            size.Width += spaceWidth;
                        }

                        htmlTextTag.Bounds.Size = size;
                        // lineHeight tracks the tallest run placed on the current line and becomes
                        // the step to the next line.
                        if (size.Height > lineHeight)
                            lineHeight = size.Height;
                        if (xOff + size.Width > width)
                        {
                            if (wrapText)
                            {
                                var words = TextHelper.SplitWords(htmlTextTag.Text, false);
                                // A single word cannot be split, so it is either moved to a fresh
                                // line or, when wider than the whole width, put on a line of its
                                // own.
                                if (words.Length <= 1)
                                {
                                    var fits = size.Width <= width;
                                    if (xOff > 0)
                                    {
                                        dictionary.Add(new Point(xOff, y), list2);
                                        list2 = new List<HtmlTextTag>(10);
                                        y += lineHeight;
                                        if (clipByBounds && y > clip)
                                            break;
                                    }

                                    if (fits)
                                    {
                                        list2.Add(htmlTextTag);
                                        xOff = htmlTextTag.Bounds.Width;
                                        continue;
                                    }

                                    list2.Add(htmlTextTag);
                                    dictionary.Add(new Point(htmlTextTag.Bounds.Width, y), list2);
                                    list2 = new List<HtmlTextTag>(10);
                                    y += size.Height;
                                    if (clipByBounds && y > clip)
                                        break;
                                    xOff = 0;
                                    lineHeight = 0;
                                    // isNew records that y has already moved past this oversize
                                    // line. A following line break then does not add another line
                                    // height.
                                    isNew = true;
                                    continue;
                                }

                                // Words are measured with a font of the run's own style. A
                                // temporary font is made only when the style differs and is
                                // disposed in the finally block.
                                var wordFont = htmlTextTag.GetFontStyle() != font.Style
                                  ? new Font(font, htmlTextTag.GetFontStyle())
                                  : font;
                                try
                                {
                                    HtmlTextTag wordTag = null;
                                    var lastSpaceWidth = 0;
                                    for (var j = 0; j < words.Length; j++)
                                    {
                                        var text = words[j];
                                        // A word that starts a line loses its leading spaces,
                                        // except for the first word of the run.
                                        if (xOff == 0 && j > 0 && text[0] == ' ')
                                            text = text.TrimStart(' ');

                                        TextLayoutHelper.MeasureTextParts(context.Graphics, text, htmlTextTag.GetFontStyle(), font, wordFont, out size, out spaceWidth);
                                        if (size.Width == 0)
                                            continue;

                                        size.Width += spaceWidth;
                                        // The previous word's trailing space is not counted when
                                        // testing the fit, so a space at the line end does not
                                        // force a wrap. Example: with width 100, xOff 90 and
                                        // lastSpaceWidth 4, a 14-wide word gives 90 - 4 + 14 =
                                        // 100, which fits, and xOff becomes 100.
                                        if (xOff - lastSpaceWidth + size.Width <= width)
                                        {
                                            if (wordTag == null)
                                            {
                                                // Consecutive words that fit on a line are merged
                                                // into one run copied from the source run, so each
                                                // line holds at most one run per source run.
                                                wordTag = new HtmlTextTag(htmlTextTag);
                                                wordTag.Bounds.Size = size;
                                                wordTag.Text = text;
                                                list2.Add(wordTag);
                                            }
                                            else
                                            {
                                                wordTag.Bounds.Width += size.Width - lastSpaceWidth;
                                                xOff -= lastSpaceWidth;
                                                wordTag.Text = wordTag.Text + text;
                                            }
                                            xOff += size.Width;
                                            lastSpaceWidth = spaceWidth;
                                            isNew = false;
                                        }
                                        else
                                        {
                                            // The word starts a new run. If the current line has
                                            // content, that line is closed first and the word
                                            // becomes the first run of the next line.
                                            wordTag = new HtmlTextTag(htmlTextTag);
                                            wordTag.Bounds.Size = size;
                                            wordTag.Text = text;
                                            if (xOff > 0)
                                            {
                                                dictionary.Add(new Point(xOff, y), list2);
                                                list2 = new List<HtmlTextTag>(10);
                                                xOff = 0;
                                                y += lineHeight;
                                                if (clipByBounds && y > clip)
                                                    break;
                                                lineHeight = size.Height;
                                            }

                                            // A word moved to a new line is re-measured without
                                            // its leading spaces, so it starts flush at the line's
                                            // left edge.
                                            if (j > 0 && text[0] == ' ')
                                            {
                                                wordTag.Text = text.TrimStart(' ');
                                                TextLayoutHelper.MeasureTextParts(context.Graphics, wordTag.Text, htmlTextTag.GetFontStyle(), font, wordFont, out size, out spaceWidth);
                                                size.Width += spaceWidth;
                                                wordTag.Bounds.Width = size.Width;
                                            }

                                            if (size.Width <= width)
                                            {
                                                xOff = size.Width;
                                                list2.Add(wordTag);
                                                isNew = false;
                                            }
                                            else
                                            {
                                                // A word wider than the whole line is placed alone
                                                // on its own line, and that line is closed at once.
                                                list2.Add(wordTag);
                                                dictionary.Add(new Point(wordTag.Bounds.Width, y), list2);
                                                list2 = new List<HtmlTextTag>(10);
                                                y += size.Height;
                                                if (clipByBounds && y > clip)
                                                    break;
                                                xOff = 0;
                                                wordTag = null;
                                                isNew = true;
                                            }
                                            lastSpaceWidth = spaceWidth;
                                        }
                                    }
                                }
                                finally
                                {
                                    if (wordFont != font)
                                        wordFont.Dispose();
                                }
                                // The source run itself is never added after wrapping; only its
                                // word runs are. The continue also skips the isNew reset below.
                                continue;
                            }

                            // Without wrapping, the overflowing run is still added, but with
                            // clipping the following runs on the same line are skipped.
                            if (clipByBounds)
                                skip = true;
                        }

                        list2.Add(htmlTextTag);
                        xOff += size.Width;
                    }

                    if (isNewLine)
                    {
                        if (xOff > 0)
                        {
                            dictionary.Add(new Point(xOff, y), list2);
                            list2 = new List<HtmlTextTag>(10);
                            xOff = 0;
                        }

                        isNewLine = false;
                        if (!isNew)
                        {
                            // An empty line still advances by the font height, so two consecutive
                            // <br/> with no text give two lines of height font.Height.
                            y += lineHeight <= 0
                                ? fontHeight
                                : lineHeight;
                        }
                        lineHeight = 0;
                    }
                    isNew = false;
                }

                // Closes the last line when the text does not end in a line break.
                if (list2.Count > 0)
                    dictionary.Add(new Point(xOff, y), list2);

                if (dictionary.Count <= 0)
                    yield break;

                Point point;
                Color color;
                Color color2;
                bool highlight;
                if (!measureOnly)
                {
                    point = context.GetMousePosition();
                    // Links are highlighted only when HighlightTag is requested and the mouse is
                    // inside the context bounds.
                    highlight = context.Bounds.Contains(point) && (options & eTextOptions.HighlightTag) != 0;
                    color2 = context.GetColor(eColor.LinkForeColorHot);
                    color = context.GetColor(eColor.LinkForeColor);
                }
                else
                {
                    highlight = false;
                    point = Point.Empty;
                    color = (color2 = Color.Empty);
                }

                // -1 matches no run's Level, so without a hovered link every link gets the normal
                // style.
                var mouseInTagId = -1;
                foreach (var keyValuePair in dictionary)
                {
                    // GetAlignedX turns the line width stored in the key into that line's starting
                    // X for the requested alignment.
                    var value = TextLayoutHelper.GetAlignedX(align, context, keyValuePair.Key.X);
                    list2 = keyValuePair.Value;
                    var count = list2.Count;
                    for (var j = 0; j < count; j++)
                    {
                        var htmlTextTag = list2[j];
                        htmlTextTag.Bounds.Y = keyValuePair.Key.Y;
                        htmlTextTag.Bounds.X = value;
                        value += htmlTextTag.Bounds.Width;
                        if (clipByBounds)
                            htmlTextTag.Bounds.Intersect(context.Bounds);

                        if (htmlTextTag.Bounds.Width <= 0)
                            continue;

                        if (measureOnly)
                            yield return htmlTextTag;
                        else if (highlight && htmlTextTag.Link != null && htmlTextTag.Bounds.Contains(point))
                            mouseInTagId = htmlTextTag.Level;
                    }
                }

                if (!measureOnly)
                {
                    foreach (var keyValuePair in dictionary)
                    {
                        list2 = keyValuePair.Value;
                        var count = list2.Count;
                        for (var j = 0; j < count; j++)
                        {
                            var htmlTextTag = list2[j];
                            if (htmlTextTag.Bounds.Width <= 0)
                                continue;

                            if (htmlTextTag.Link != null)
                            {
                                // Every link run with the hovered run's Level is styled hot with
                                // the hot link colour. Other links get the normal link style and
                                // colour.
                                bool isHot = htmlTextTag.Level == mouseInTagId;
                                htmlTextTag.TextStyle = htmlTextTag.TextStyle | (isHot
                                  ? context.textStyle.LinkHotStyle
                                  : context.textStyle.LinkStyle);
                                htmlTextTag.ForeColor = isHot
                                  ? color2
                                  : color;

                                if (inspector != null)
                                    inspector.ProcessHtmlTag(htmlTextTag, context);
                            }
                            yield return htmlTextTag;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the flat list of runs and line-break markers, or null if the markup fails to
        /// parse. Levels restart on every parse because the id counter is reset first. Each
        /// top-level node starts from a fresh default run.
        /// </summary>
        private static IList<object> ParseTags(string htmlText)
        {
            List<object> list;
            try
            {
                var document = HtmlTextHelper.LoadXml(htmlText);
                list = new List<object>();
                HtmlTextTag.ResetNextId();
                foreach (XmlNode childNode in document.ChildNodes[0].ChildNodes)
                    HtmlTextHelper.ProcessNode(childNode, new HtmlTextTag(), list);
            }
            catch
            {
                return null;
            }
            return list;
        }

        /// <summary>
        /// Builds a run for this node that inherits from its parent, adding bold, italic, strikeout
        /// or underline bits, a link, or a fore or back colour. Only text nodes, href-only links
        /// and the two resource-named elements add entries to retVal. Other elements only pass
        /// their settings down to their children. A br adds a line-break marker and keeps its
        /// parent, so any children inherit unchanged.
        /// </summary>
        private static void ProcessNode(XmlNode xmlNode, HtmlTextTag parent, IList<object> retVal)
        {
            eTextStyle style = eTextStyle.Regular;
            string link = null;
            var ForeColor = Color.Empty;
            var BackgroundColor = Color.Empty;
            HtmlTextTag htmlTextTag = null;
            string localName = xmlNode.Name.ToLowerInvariant();
            switch (localName)
            {
                case "a":
                    if (xmlNode.Attributes != null)
                    {
                        int count = xmlNode.Attributes.Count;
                        for (int i = 0; i < count; i++)
                        {
                            XmlAttribute xmlAttribute = xmlNode.Attributes[i];
                            // The attribute name is matched ignoring case. When href appears more
                            // than once, the last value wins.
                            if (string.Compare(xmlAttribute.Name, "href", StringComparison.InvariantCultureIgnoreCase) == 0)
                                link = xmlAttribute.Value;
                        }
                        break;
                    }
                    break;
                case "b":
                    style = eTextStyle.Bold;
                    break;
                case "br":
                    retVal.Add(TextLineBreak.LineBreak);
                    htmlTextTag = parent;
                    break;
                case "font":
                    HtmlTextHelper.GetForeColor(xmlNode, ref ForeColor);
                    break;
                case "i":
                    style = eTextStyle.Italic;
                    break;
                case "s":
                    style = eTextStyle.Strikeout;
                    break;
                case "span":
                    HtmlTextHelper.GetBackgroundColor(xmlNode, ref BackgroundColor);
                    break;
                case "u":
                    style = eTextStyle.Underline;
                    break;
                default:
                    // The two element names come from the resource table. One produces an image
                    // run and the other a fixed-width run, and each is added and then used as the
                    // parent of its children.
                    if (localName == ResourceStrings.GetString(-552947062))
                    {
                        htmlTextTag = HtmlTextHelper.ProcessNode(xmlNode);
                        retVal.Add(htmlTextTag);
                    }
                    else if (localName == ResourceStrings.GetString(-552947044))
                    {
                        htmlTextTag = HtmlTextHelper.ProcessNode(xmlNode, parent);
                        retVal.Add(htmlTextTag);
                    }
                    break;
            }

            if (htmlTextTag == null)
            {
                htmlTextTag = new HtmlTextTag(parent);
                if (link != null)
                    htmlTextTag.Link = link;

                htmlTextTag.TextStyle = htmlTextTag.TextStyle | style;
                if (!ForeColor.IsEmpty)
                    htmlTextTag.ForeColor = ForeColor;

                if (!BackgroundColor.IsEmpty)
                    htmlTextTag.BackgroundColor = BackgroundColor;

                // Only text nodes carry visible text. Each gets the next Level, which HitTestTag
                // and link highlighting use to identify it.
                if (string.Compare(xmlNode.Name, "#text", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    htmlTextTag.Text = xmlNode.Value;
                    htmlTextTag.Level = HtmlTextTag.NextId++;
                    retVal.Add(htmlTextTag);
                }
            }

            // Children are processed with this node's run as their parent, which is how nested
            // styles, links and colours accumulate.
            if (xmlNode.HasChildNodes)
            {
                foreach (XmlNode node in xmlNode.ChildNodes)
                {
                    HtmlTextHelper.ProcessNode(node, htmlTextTag, retVal);
                }
            }
            else if (link != null)
            {
                // An empty link element such as <a href="x"/> shows its href as its text.
                htmlTextTag.Text = link;
                htmlTextTag.Level = HtmlTextTag.NextId++;
                retVal.Add(htmlTextTag);
            }
        }

        /// <summary>
        /// Creates an image run with the next Level. The value of the last src attribute, matched
        /// ignoring case, is passed to SetSource.
        /// </summary>
        private static HtmlImageTag ProcessNode(XmlNode xmlNode)
        {
            var imageTag = new HtmlImageTag { Level = HtmlTextTag.NextId++ };
            if (xmlNode.Attributes != null)
            {
                for (int i = 0; i < xmlNode.Attributes.Count; i++)
                {
                    XmlAttribute xmlAttribute = xmlNode.Attributes[i];
                    if (string.Compare(xmlAttribute.Name, "src", StringComparison.InvariantCultureIgnoreCase) == 0)
                        imageTag.SetSource(xmlAttribute.Value);
                }
            }
            return imageTag;
        }

        /// <summary>
        /// Creates a run with the next Level and a default Width of 20. An align attribute that
        /// parses as an integer sets Width; a value that fails to parse leaves Width at 0.
        /// </summary>
        private static HtmlTextTag ProcessNode(XmlNode xmlNode, HtmlTextTag parent)
        {
            HtmlTextTag htmlTextTag = new HtmlTextTag(parent)
            {
                Level = HtmlTextTag.NextId++,
                Width = 20
            };
            if (xmlNode.Attributes != null)
            {
                int count = xmlNode.Attributes.Count;
                for (int i = 0; i < count; i++)
                {
                    XmlAttribute xmlAttribute = xmlNode.Attributes[i];
                    if (string.Compare(xmlAttribute.Name, "align", StringComparison.InvariantCultureIgnoreCase) == 0)
                        int.TryParse(xmlAttribute.Value, out htmlTextTag.Width);
                }
            }
            return htmlTextTag;
        }

        /// <summary>
        /// Sets ForeColor from the color attribute, matched ignoring case. An unparsable value
        /// leaves ForeColor unchanged.
        /// </summary>
        private static void GetForeColor(XmlNode xmlNode, ref Color ForeColor)
        {
            if (xmlNode.Attributes == null)
            {
                return;
            }
            int count = xmlNode.Attributes.Count;
            for (int i = 0; i < count; i++)
            {
                XmlAttribute xmlAttribute = xmlNode.Attributes[i];
                if (xmlAttribute.Name.ToLower() == "color")
                {
                    Color? color = HtmlTextHelper.ParseColor(xmlAttribute.Value);
                    if (color.HasValue)
                    {
                        ForeColor = color.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Works like GetForeColor but reads the bgcolor attribute into BackgroundColor.
        /// </summary>
        private static void GetBackgroundColor(XmlNode xmlNode, ref Color BackgroundColor)
        {
            if (xmlNode.Attributes == null)
            {
                return;
            }
            int count = xmlNode.Attributes.Count;
            for (int i = 0; i < count; i++)
            {
                XmlAttribute xmlAttribute = xmlNode.Attributes[i];
                if (xmlAttribute.Name.ToLower() == "bgcolor")
                {
                    Color? color = HtmlTextHelper.ParseColor(xmlAttribute.Value);
                    if (color.HasValue)
                    {
                        BackgroundColor = color.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts #RRGGBB hex, where #FF8000 gives (255,128,0), or any name Color.FromName takes.
        /// A # string of another length, an empty string or a bad hex digit returns null.
        /// </summary>
        private static Color? ParseColor(string colorString)
        {
            if (colorString.Length <= 0)
            {
                return null;
            }
            try
            {
                if (colorString[0] == '#')
                {
                    if (colorString.Length == 7)
                    {
                        return Color.FromArgb(
                            int.Parse(colorString.Substring(1, 2), System.Globalization.NumberStyles.HexNumber),
                            int.Parse(colorString.Substring(3, 2), System.Globalization.NumberStyles.HexNumber),
                            int.Parse(colorString.Substring(5, 2), System.Globalization.NumberStyles.HexNumber));
                    }
                }
                else
                {
                    return Color.FromName(colorString);
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
