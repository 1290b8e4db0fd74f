/*
 * Draws an image inside HTML text, looking up the tag's src value again each time the tag is sized
 * or drawn. The src must have the form prefix:name with exactly one colon. The prefix picks one of
 * three lookups: the tree view's image resolver, a member of the current node object read by
 * reflection, or a static member of a named type. Any failure yields no image, so the tag then
 * measures as an empty size and draws nothing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Text.Html;

// Klasse, die zum Zeichnen von Bildern in Html-Text dient.
// Im <img>-Tag muss ein entsprechender src-Wert angegeben werden
sealed class HtmlImageTag : HtmlTextTag
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string source;

    public string GetSource() => source;
    public void SetSource(string a) => source = a;

    /// <summary>
    /// Never returns null: when there is no image, the result is a Size of 0 by 0.
    /// </summary>
    internal override System.Nullable<Size> GetPreferredSize(DrawContext a)
    => (System.Nullable<Size>)(GetImage(a)?.Size ?? new Size());

    // Holen des im src-Attribut vorgegebenen Bildes
    Image GetImage(DrawContext a)
    {
        if (string.IsNullOrEmpty(GetSource()))
            return null;

        // A value with no colon or with more than one, such as a type name that contains one,
        // splits into other than two parts and falls through to null.
        string[] parts = GetSource().Split(':');

        if (parts.Length == 2)
        {
            string kind = parts[0];

            if (kind == ResourceStrings.afh(-552946890))
                return GetImageFromTreeView(a, parts[1]);

            if (kind == ResourceStrings.afh(-552952651))
                return GetImageFromNode(a, parts[1]);

            if (kind == ResourceStrings.afh(-552946940))
                return GetImageFromStaticMember(parts[1]);
        }

        return null;
    }

    // Holen des Bildes über den TreeView
    static Image GetImageFromTreeView(DrawContext a, string e)
    => a.Treeview.ResolveNodeImage(e, a.Node);

    // Holen des Bildes aus einem statischen Member eines Typs
    static Image GetImageFromStaticMember(string a)
    {
        try
        {
            if (!ReflectionAccessor.SplitTypeName(a, out string typeName, out string memberName))
                return null;

            Type type = Type.GetType(typeName, false);

            if (type != null)
                return ReflectionAccessor.GetStaticValue(type, memberName) as Image;
        }
        catch (Exception) { }

        return null;
    }

    // Holen des Bildes von Objekt
    static Image GetImageFromNode(DrawContext a, string e)
    {
        if (a.Node == null)
            return null;

        try
        {
            return ReflectionAccessor.GetMemberValue(a.Node, e, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.GetProperty) as Image;
        }
        catch (Exception) { }

        return null;
    }

    // Bild zeichnen.
    public override void Draw(DrawContext a, Font e, TextFormatFlags m)
    {
        // The image is looked up again on every draw and stretched to fill the tag's bounds.
        Image image = GetImage(a);
        if (image != null)
            a.Graphics.DrawImage(image, Bounds);
    }
}
