/*
 * Holds a private copy of a cipher key taken from a whole array or a range of one, and hands out
 * only copies of it.
 */
using System;

internal sealed class ByteKey : CipherParameters
{
    private readonly byte[] key;

    public ByteKey(byte[] get)
    {
        if (get == null)
            throw new ArgumentNullException("get");

        key = (byte[])get.Clone();
    }

    public ByteKey(byte[] data, int offset, int length)
    {
        if (data == null)
            throw new ArgumentNullException("data");

        // Offset may equal data.Length, so an 8-byte array with offset 8 and length 0 gives an
        // empty key.
        if (offset < 0 || offset > data.Length)
            throw new ArgumentOutOfRangeException("offset");

        if (length < 0 || offset + length > data.Length)
            throw new ArgumentOutOfRangeException("length");

        key = new byte[length];

        Array.Copy(data, offset, key, 0, length);
    }

    public byte[] ToArray()
    {
        return (byte[])key.Clone();
    }
}
