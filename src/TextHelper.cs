using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;

#pragma warning disable 1591

/// <summary>
/// Provides text measuring, word splitting and alignment conversion helpers.
/// </summary>
internal static class TextHelper
{
    #region Static work elements

    /// <summary>
    /// <c>Bitmap</c> used for <c>TextRenderer</c> measurements.
    /// </summary>
    private static readonly Bitmap bmp = new Bitmap(100, 1, PixelFormat.Format32bppArgb);

    /// <summary>
    /// Width of the last measurement drawn on the <c>bmp</c> <c>Bitmap</c>.
    /// </summary>
    private static int bmpWidth;

    #endregion

    /// <summary>
    /// The first clear must cover the whole row, so the remembered width starts at the bitmap's
    /// full width.
    /// </summary>
    static TextHelper()
    {
        //Bitmap Initialization
        bmpWidth = bmp.Width;
    }

    /// <summary>
    /// Measures a <c>String</c> using the <c>TextRenderer</c> class.
    /// </summary>
    /// <param name="text"><c>String</c> to measure.</param>
    /// <param name="font">Font that is used to draw the <c>text</c>.</param>
    /// <returns>Width of <c>text</c> in pixel.</returns>
    internal static int MeasureTextWidth(string text, Font font)
    {
        //Clear bitmap
        bmp.ClearPixelRow(bmpWidth);

        //Draws the string on the bitmap
        using (Graphics g = Graphics.FromImage(bmp))
        {
            // Mono's TextRenderer paints no back colour: fill the text's cell as Windows' TextRenderer does.
            if (!MessageHelper.NativeMethods.HasUser32)
                g.FillRectangle(Brushes.Red, new Rectangle(Point.Empty, TextRenderer.MeasureText(g, text, font, Size.Empty, TextFormatFlags.NoPadding)));
            // The text is drawn with a red back colour on a one-pixel-high bitmap, and the width
            // is read back from the bitmap afterwards rather than taken from MeasureText. Nothing
            // past the bitmap's 100 pixels is drawn, so that width bounds what can be read. Every
            // call draws on the same static bitmap, so calls must not run at the same time on
            // different threads.
            TextRenderer.DrawText(g, text, font, Point.Empty, Color.Empty, Color.Red);
        }

        //Calculates the drawn width and returns its value
        int width = bmp.MeasureTransparentGap();
        // The next call only needs to clear what this one drew. A zero result gives no such bound,
        // so the next clear covers the whole row again. Example: a result of 37 makes the next
        // call clear 37 pixels.
        bmpWidth = width == 0 ? bmp.Width : width;
        return width;
    }

    /// <summary>
    /// Splits a <c>string</c> on the space character.
    /// </summary>
    /// <param name="text"><c>String</c> to split.</param>
    /// <param name="splitMultiCharacter">Indicates if line breaks inside the words have to be split as well.</param>
    /// <returns><c>String</c> array that contains split <c>text</c>.</returns>
    internal static string[] SplitWords(string text, bool splitMultiCharacter)
    {
        //Initialization
        int length = text.Length;
        var lines = new System.Collections.Generic.List<string>();
        bool foundChar = false;
        int substarstart = 0;
        int index;

        // A piece ends at each space that follows a non-space; that space and any spaces after it
        // begin the next piece. Example: "ab  cd " gives "ab" and "  cd ", with the trailing space
        // appended after the loop.
        for (index = 0; index < length; index++)
        {
            if (text[index] == ' ')
            {
                // A run of spaces is cut only once, at its first space, because foundChar stays
                // false until the next non-space.
                if (foundChar)
                {
                    AnalyzeText(lines, text, substarstart, index, splitMultiCharacter);
                    // The cut point stays on the space itself, so spaces move to the front of the
                    // next piece and no character is lost.
                    substarstart = index;
                    foundChar = false;
                }
            }
            else
                foundChar = true;
        }

        //Looks for words that doesn't end with white space.
        if (foundChar)
            AnalyzeText(lines, text, substarstart, index, splitMultiCharacter);
        //There are some last white space(s).
        else if (substarstart <= index - 1)
        {
            // Trailing spaces join the last piece. Text made only of spaces, such as "   ",
            // becomes a single piece.
            if (lines.Count > 0)
                lines[lines.Count - 1] += text.Substring(substarstart, index - substarstart);
            else
                lines.Add(text.Substring(substarstart, index - substarstart));
        }

        // Empty text skips both branches and returns an empty array. Null text throws on the
        // Length read.
        return lines.ToArray();
    }

    /// <summary>
    /// Adds text[substarstart, index) to splittText. With splitMultiCharacter set, each line break
    /// inside the piece becomes a null entry that marks the break.
    /// </summary>
    private static void AnalyzeText(System.Collections.Generic.IList<string> splittText, string text, int substarstart, int index, bool splitMultiCharacter)
    {
        //Gets the sub-part of the text to analyze.
        string subtext = text.Substring(substarstart, index - substarstart);

        //Just adds the sub-part of text if line breaks don't have to be split.
        if (!splitMultiCharacter)
        {
            // Line breaks stay inside the piece unchanged.
            splittText.Add(subtext);
            return;
        }

        //Splits the string in order to support literal "\r\n", "\n\r" and '\n' escape sequences 
        string[] subtextSplitted = subtext.Split(new string[] { "\r\n", "\n\r", "\n" }, StringSplitOptions.None);

        //Adds the string if no slit was done or appends all the sub-parts.
        if (subtextSplitted.Length == 1)
            splittText.Add(subtextSplitted[0]);
        else
        {
            // There is one separator per break. "\r\n" is listed before "\n", so a CRLF pair does
            // not leave a stray "\r" in the text.
            int i;
            // Example: "a\n\nb" splits into "a", "", "b" and adds "a", null, null, "b".
            for (i = 0; i < subtextSplitted.Length; i++)
            {
                //Inserts a line break marker between the sub-parts.
                if (i > 0)
                    splittText.Add(null);

                string s = subtextSplitted[i];
                // Empty parts from adjacent breaks or breaks at either edge are dropped, leaving
                // only the null markers.
                if (s.Length != 0)
                    splittText.Add(s);
            }
        }
    }

    /// <summary>
    /// Converts a <c>ContentAlignment</c> to the corresponding horizontal <c>StringAlignment</c>.
    /// </summary>
    /// <param name="align"><c>ContentAlignment</c> to convert.</param>
    /// <returns><c>StringAlignment</c> with horizontal alignment.</returns>
    internal static StringAlignment ToHorzStringAlignment(ContentAlignment align)
    {
        // Only the three Left values map to Near and the three Right values map to Far. The Center
        // values and any undefined value fall to Center.
        switch (align)
        {
            case ContentAlignment.TopLeft:
            case ContentAlignment.MiddleLeft:
            case ContentAlignment.BottomLeft:
                return StringAlignment.Near;

            case ContentAlignment.TopRight:
            case ContentAlignment.MiddleRight:
            case ContentAlignment.BottomRight:
                return StringAlignment.Far;

            default:
                return StringAlignment.Center;
        }
    }

    /// <summary>
    /// Converts a <c>ContentAlignment</c> to the corresponding vertical <c>StringAlignment</c>.
    /// </summary>
    /// <param name="align"><c>ContentAlignment</c> to convert.</param>
    /// <returns><c>StringAlignment</c> with vertical alignment.</returns>
    internal static StringAlignment ToVertStringAlignment(ContentAlignment align)
    {
        // Only the three Top values map to Near and the three Bottom values map to Far. The Middle
        // values and any undefined value fall to Center.
        switch (align)
        {
            case ContentAlignment.TopLeft:
            case ContentAlignment.TopCenter:
            case ContentAlignment.TopRight:
                return StringAlignment.Near;

            case ContentAlignment.BottomLeft:
            case ContentAlignment.BottomCenter:
            case ContentAlignment.BottomRight:
                return StringAlignment.Far;

            default:
                return StringAlignment.Center;
        }
    }

    /// <summary>
    /// Converts a <c>StringAlignment</c> to the corresponding horizontal <c>TextFormatFlags</c>.
    /// </summary>
    /// <param name="align"><c>StringAlignment</c> to convert.</param>
    /// <returns><c>TextFormatFlags</c> with horizontal alignment.</returns>
    internal static TextFormatFlags ToHorizontalFlags(StringAlignment align)
    {
        // Near needs no flag, because TextFormatFlags.Default is 0, the same value as Left.
        switch (align)
        {
            case StringAlignment.Center:
                return TextFormatFlags.HorizontalCenter;

            case StringAlignment.Far:
                return TextFormatFlags.Right;

            default:
                return TextFormatFlags.Default;
        }
    }

    /// <summary>
    /// Converts a <c>StringTrimming</c> to the corresponding <c>TextFormatFlags</c>.
    /// </summary>
    /// <param name="trimming"><c>StringTrimming</c> to convert.</param>
    /// <returns><c>TextFormatFlags</c> with trimming mode.</returns>
    internal static TextFormatFlags ToTrimmingFlags(StringTrimming trimming)
    {
        // None, Character and Word have no matching ellipsis flag and map to Default, so no
        // ellipsis is drawn for them.
        switch (trimming)
        {
            case StringTrimming.EllipsisCharacter:
                return TextFormatFlags.EndEllipsis;

            case StringTrimming.EllipsisPath:
                return TextFormatFlags.PathEllipsis;

            case StringTrimming.EllipsisWord:
                return TextFormatFlags.WordEllipsis;

            default:
                return TextFormatFlags.Default;
        }
    }
}
