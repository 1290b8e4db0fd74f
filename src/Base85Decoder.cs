/*
 * Decodes Base85 text in the Ascii85 alphabet into bytes. Characters '!' to 'u' are base-85
 * digits, and each five digits form a big-endian 32-bit group that WriteGroup emits as four bytes.
 * A short final group is padded and emits fewer bytes.
 */
using System;
using System.IO;

internal static class Base85Decoder
{
    /// <summary>
    /// These are the place values of a group's five digits, most significant first: 85^4 down to
    /// 85^0.
    /// </summary>
    private static readonly uint[] powersOf85 = new uint[]
    {
        52200625u,
        614125u,
        7225u,
        85u,
        1u
    };

    public static byte[] Decode(string text)
    {
        if (text == null)
        {
            throw new Exception();
        }
        using (MemoryStream memoryStream = new MemoryStream(text.Length * 4 / 5))
        {
            int position = 0;
            uint num = 0u;
            int num2 = 0;
            while (num2 < text.Length)
            {
                char c = text[num2];
                // A 'z' is taken as four zero bytes only at a group boundary, where num is still
                // zero. Anywhere else it fails the range check below, because 'z' is above 'u'.
                if (c == 'z' && position == 0)
                {
                    Base85Decoder.WriteGroup(memoryStream, num, 0);
                }
                else
                {
                    if (c < '!' || c > 'u')
                    {
                        throw new Exception();
                    }
                    // Checked arithmetic turns a group that exceeds 32 bits into an
                    // OverflowException. For example, a group that starts with 'u' gives 84 ×
                    // 52200625, which is above uint.MaxValue.
                    num = checked(num + (uint)(Base85Decoder.powersOf85[position] * (long)(c - '!')));
                    position += 1;
                    if (position == 5)
                    {
                        Base85Decoder.WriteGroup(memoryStream, num, 0);
                        position = 0;
                        num = 0u;
                    }
                }
                num2++;
            }
            // A single leftover digit cannot encode even one byte, so it is rejected.
            if (position == 1)
            {
                throw new Exception();
            }
            if (position > 1)
            {
                // Missing digits are filled with 84 ('u'), then 5 - position bytes are dropped.
                // For a trailing "!!" the value is 84 × (7225 + 85 + 1) = 614124, and its top
                // byte, 0, is the one byte written.
                for (int i = position; i < 5; i++)
                {
                    num = checked(num + 84u * Base85Decoder.powersOf85[i]);
                }
                Base85Decoder.WriteGroup(memoryStream, num, 5 - position);
            }
            return memoryStream.ToArray();
        }
    }

    /// <summary>
    /// Writes value big-endian. Skip 0 writes all four bytes, and skip 1 to 3 drop that many
    /// trailing bytes.
    /// </summary>
    private static void WriteGroup(Stream stream, uint value, int skip)
    {
        stream.WriteByte((byte)(value >> 24));
        if (skip == 3)
        {
            return;
        }
        stream.WriteByte((byte)(value >> 16));
        if (skip == 2)
        {
            return;
        }
        stream.WriteByte((byte)(value >> 8));
        if (skip == 1)
        {
            return;
        }
        stream.WriteByte((byte)value);
    }
}
