/*
 * Reads the IBitFlags indexer at the enum value converted to UInt64.
 */
using System;

internal static class EnumExtensions
{
    public static bool Contains<T>(this IBitFlags enumsStatus, T value) where T : Enum
    {
        return enumsStatus[Convert.ToUInt64(value)];
    }
}
