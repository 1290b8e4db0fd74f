/*
 * Helpers that treat null and DBNull.Value alike as missing, plus a maximum over an integer list.
 */
using System;
using System.Collections.Generic;

internal static class NullableValues
{
    public static bool IsNullOrDBNull(object a)
    {
        if (a == null)
        {
            return true;
        }
        return a == DBNull.Value;
    }

    public static T ConvertOrDefault<T>(object a)
    {
        if (a == null || a == DBNull.Value)
        {
            return default(T);
        }
        // This is a plain cast, so a boxed value of another type throws InvalidCastException.
        return (T)a;
    }

    /// <summary>
    /// Returns the largest of e and all items, so an empty list returns e. For example, {3, 9, 4}
    /// with e = 5 gives 9.
    /// </summary>
    public static int ClampUpward(IList<int> a, int e)
    {
        foreach (int value in a)
        {
            if (value > e)
            {
                e = value;
            }
        }
        return e;
    }
}
