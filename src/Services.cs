/*
 * Small helpers: typed dictionary lookups with a fallback value, parsing an XML fragment under one
 * root element, and picking the first non-null of three strings.
 */
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

sealed class LookupDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public TResult GetOrDefault<TResult>(TKey key, TResult defaultValue)
    {
        // The value is cast through object, so a stored value that is not a TResult throws
        // InvalidCastException.
        if (ContainsKey(key))
            return (TResult)(object)this[key];
        else
            return defaultValue;
    }

    public TResult FindOrDefault<TResult>(TKey key)
    {
        if (ContainsKey(key))
            return (TResult)(object)this[key];
        else
            return default(TResult);
    }
}

abstract class XmlDocumentFactory
{
    public static XmlDocument CreateXmlDocument(string xmlSource)
    {
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        // Wrapping the source in Root lets a fragment with several top-level elements parse;
        // malformed input throws XmlException.
        document.InnerXml = $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><Root>{xmlSource}</Root>";
        return document;
    }
}

static class StringExtensions
{
    /// <summary>
    /// For example, (null, null, "x") returns "x".
    /// </summary>
    public static string CoalesceString(this string text, string actual, string replacement)
    {
        string str = text;

        if (str == null)
            str = actual;

        if (str == null)
            str = replacement;

        return str;
    }
}
