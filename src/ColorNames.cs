/*
 * Finds the name of a non-system known color whose ARGB value equals a given color. It scans every
 * KnownColor value from a Lazy array whose factory delegate is stored once in a static field of a
 * nested holder.
 */
using System;
using System.Drawing;

internal static partial class ColorNames
{
    private static Lazy<Array> CreateKnownColors()
    {
        Func<Array> factory = ColorCacheHolder.ArrayFactory;
        if (factory == null)
        {
            factory = ColorCacheHolder.Instance.CreateKnownColorArray;
            ColorCacheHolder.ArrayFactory = factory;
        }
        return new Lazy<Array>(factory);
    }

    /// <summary>
    /// The first match in KnownColor order wins, and matches that are system colors are skipped. So
    /// a color that equals only system colors gives false and a null name.
    /// </summary>
    public static bool TryGetKnownName(this Color color, out string result)
    {
        Color resultColor = default;
        foreach (object knownColor in CreateKnownColors().Value)
        {
            var color2 = Color.FromKnownColor((KnownColor)knownColor);

            resultColor = color2;

            if (color.ToArgb() != resultColor.ToArgb())
                continue;

            if (resultColor.IsSystemColor == false)
            {
                result = resultColor.Name;
                return true;
            }
        }
        result = null;
        return false;
    }

    [Serializable]
    private sealed partial class ColorCacheHolder
    {
        public static Func<Array> ArrayFactory;
        public static readonly ColorCacheHolder Instance = new ColorCacheHolder();

        internal Array CreateKnownColorArray()
        {
            return Enum.GetValues(typeof(KnownColor));
        }
    }
}
