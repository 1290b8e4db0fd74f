/*
 * Reflection helpers that classify types and take apart or rebuild their array, pointer and by-ref
 * layers. GetTypeModifiers and ParseTypeModifiers each walk from the outermost layer inward and
 * push one IndexPair per layer. Start serves as a kind: 0 for pointer, 1 for by-ref, 2 for array,
 * with End holding the rank. ApplyTypeModifiers pops the innermost layer first, so feeding it
 * either stack with the bare element type rebuilds the full type. GetTypeCode maps a type to an
 * integer code through a fixed table with category fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal static class TypeHelper
{
    private static class TypeCodeMap
    {
        /// <summary>
        /// Exact-type lookup table consulted before any category rules in GetTypeCode.
        /// </summary>
        public static readonly Dictionary<Type, int> codes = new Dictionary<Type, int>
        {
            {
                typeof(object),
                7
            },
            {
                typeof(byte),
                12
            },
            {
                typeof(sbyte),
                17
            },
            {
                typeof(short),
                26
            },
            {
                typeof(int),
                1
            },
            {
                typeof(long),
                13
            },
            {
                typeof(ushort),
                16
            },
            {
                typeof(uint),
                3
            },
            {
                typeof(ulong),
                14
            },
            {
                typeof(IntPtr),
                0
            },
            {
                typeof(UIntPtr),
                20
            },
            {
                typeof(float),
                22
            },
            {
                typeof(double),
                8
            },
            {
                typeof(bool),
                15
            },
            {
                typeof(char),
                6
            },
            {
                typeof(string),
                10
            }
        };
    }

    public static readonly Type ObjectType = typeof(object);

    public static readonly Type ValueTypeType = typeof(ValueType);

    public static readonly Type EnumType = typeof(Enum);

    public static readonly Type NullableDefinition = typeof(Nullable<>);

    public static readonly Type VoidType = typeof(void);

    public static readonly Assembly ThisAssembly = typeof(TypeHelper).Assembly;

    public static bool IsNullableType(Type type)
    {
        // Open definitions are excluded, so typeof(Nullable<>) returns false while typeof(int?)
        // returns true.
        if (!type.IsGenericType || type.IsGenericTypeDefinition)
        {
            return false;
        }
        return type.GetGenericTypeDefinition() == NullableDefinition;
    }

    public static Type GetInnermostElementType(Type a)
    {
        // Strips every array, pointer and by-ref layer, so int[][]* yields int.
        while (a.HasElementType)
        {
            a = a.GetElementType();
        }
        return a;
    }

    public static Type UnwrapByRefOrPointer(Type a)
    {
        // Removes one pointer or by-ref layer but leaves arrays alone: int& becomes int, int*&
        // becomes int*, and int[] stays int[].
        if (a.HasElementType && !a.IsArray)
        {
            a = a.GetElementType();
        }
        return a;
    }

    public static Stack<IndexPair> GetTypeModifiers(Type a)
    {
        // For int*[] the array layer is pushed first and the pointer second, so the pointer ends
        // up on top.
        Stack<IndexPair> stack = new Stack<IndexPair>();
        Type type = a;
        while (true)
        {
            if (type.IsArray)
            {
                stack.Push(new IndexPair { Start = 2, End = type.GetArrayRank() });
            }
            else if (type.IsByRef)
            {
                stack.Push(new IndexPair { Start = 1 });
            }
            else if (type.IsPointer)
            {
                stack.Push(new IndexPair { Start = 0 });
            }
            else
            {
                break;
            }
            type = type.GetElementType();
        }
        return stack;
    }

    /// <summary>
    /// Peels suffixes off the end of the name, one per loop pass, until none match, and leaves the
    /// text before them unused. The first two suffixes are single characters and push by-ref and
    /// pointer layers, and the third is two characters and pushes a rank-1 array.
    /// </summary>
    public static Stack<IndexPair> ParseTypeModifiers(string a)
    {
        string text = a;
        Stack<IndexPair> stack = new Stack<IndexPair>();
        while (true)
        {
            if (text.EndsWith(ResourceStrings.afh(-552959219), StringComparison.Ordinal))
            {
                stack.Push(new IndexPair { Start = 1 });
                text = text.Substring(0, text.Length - 1);
                continue;
            }
            if (text.EndsWith(ResourceStrings.afh(-552959211), StringComparison.Ordinal))
            {
                stack.Push(new IndexPair { Start = 0 });
                text = text.Substring(0, text.Length - 1);
            }
            else if (text.EndsWith(ResourceStrings.afh(-552959203), StringComparison.Ordinal))
            {
                stack.Push(new IndexPair { Start = 2, End = 1 });
                text = text.Substring(0, text.Length - 2);
            }
            else
            {
                if (!text.EndsWith(ResourceStrings.afh(-552959130), StringComparison.Ordinal))
                {
                    break;
                }
                int rank = 1;
                int start = -1;
                // Scans back from just before the final suffix character. Every ',' adds one to
                // the rank, and '[' ends the scan, so two commas give rank 3. Any other character
                // throws.
                for (int num = text.Length - 2; num >= 0; num--)
                {
                    switch (text[num])
                    {
                        case ',':
                            rank++;
                            break;
                        case '[':
                            start = num;
                            num = -1;
                            break;
                        default:
                            throw new InvalidOperationException(ResourceStrings.afh(-552959121));
                    }
                }
                // No '[' was found before the start of the text, so the bracket group is
                // incomplete and parsing throws.
                if (start < 0)
                {
                    throw new InvalidOperationException(ResourceStrings.afh(-552959107));
                }
                text = text.Substring(0, start);
                stack.Push(new IndexPair { Start = 2, End = rank });
            }
        }
        return stack;
    }

    public static Type ApplyTypeModifiers(Type a, Stack<IndexPair> e)
    {
        Type type = a;
        // Popping reverses the push order, so the innermost layer is applied to the base type
        // first. Pairs with an unknown Start are skipped.
        while (e.Count > 0)
        {
            IndexPair modifier = e.Pop();
            switch (modifier.Start)
            {
                default:
                    continue;
                case 2:
                    // Rank 1 uses MakeArrayType() because MakeArrayType(1) creates a
                    // multidimensional rank-1 array, which is a different type from an ordinary
                    // single-dimension array.
                    type = ((modifier.End != 1) ? type.MakeArrayType(modifier.End) : type.MakeArrayType());
                    continue;
                case 1:
                    type = type.MakeByRefType();
                    continue;
                case 0:
                    type = type.MakePointerType();
                    continue;
            }
        }
        return type;
    }

    public static int GetTypeCode(Type a)
    {
        int value;
        // Table hits win first, then arrays, then value types split into enums, Nullable<T> and
        // other structs, and all remaining reference types fall through to 4. For example, int? is
        // not in the table and is not an enum, so it returns 5, and DayOfWeek returns 19.
        if (TypeCodeMap.codes.TryGetValue(a, out value))
        {
            return value;
        }
        if (a.IsArray)
        {
            return 9;
        }
        if (a.IsValueType)
        {
            if (a.IsSubclassOf(EnumType))
            {
                return 19;
            }
            if (IsNullableType(a))
            {
                return 5;
            }
            return 25;
        }
        return 4;
    }
}
