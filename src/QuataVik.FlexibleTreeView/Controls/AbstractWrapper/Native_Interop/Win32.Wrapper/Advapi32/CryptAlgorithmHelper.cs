/*
 * Turns a value into bytes and encrypts them with a block transformer. SerializeValue flattens
 * numbers, strings, byte arrays and nested sequences into bytes, with numbers in big-endian order.
 * EncryptBytes pads the data to whole input blocks, runs BlockCipher.Encrypt over the buffer with
 * the salt, and then passes each block to the transformer's TransformBlock. EncryptObject chains
 * these steps, with the salt serialized as eight big-endian bytes.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

internal static class EncryptionHelper
{
    public static byte[] EncryptObject(object value, ulong salt, ICryptoTransformer algorithm, RandomNumberGenerator rng)
    {
        return EncryptBytes(SerializeValue(value), GetBytesFromULong(salt), algorithm, rng);
    }
    /// <summary>
    /// Pads and encrypts the bytes block by block.
    /// </summary>
    /// <param name="bytes">The bytes.</param>
    /// <param name="saltBytes">The salt bytes.</param>
    /// <param name="crypt">The block transformer.</param>
    /// <param name="rng">The random number generator.</param>
    /// <returns>System.Byte[].</returns>
    /// <exception cref="System.ArgumentException"></exception>
    public static byte[] EncryptBytes(byte[] bytes, byte[] saltBytes, ICryptoTransformer crypt, RandomNumberGenerator rng)
    {
        int length = bytes.Length;
        // Empty input throws ArgumentException, since it would yield zero blocks.
        if (length == 0)
        {
            throw new ArgumentException();
        }
        int blockSize = crypt.GetInputBlockSize();
        int outSize = crypt.GetOutputBlockSize();
        // With length 20 and block size 16, reminder is 4 and numBlocks rounds up to 2; with
        // length 32, reminder is 0 and numBlocks is 2.
        int reminder = length % blockSize;
        int numBlocks = (length + (blockSize - 1)) / blockSize;
        byte[] srcBytes;
        // Data that already fills whole blocks is copied unchanged and gets no padding.
        if (reminder == 0)
        {
            srcBytes = new byte[length];
            System.Buffer.BlockCopy(bytes, 0, srcBytes, 0, length);
        }
        else
        {
            // The padding block comes from PaddingGenerator, seeded with the data, the salt and an
            // iteration count. A tail of 8 or more bytes uses 1 iteration, a shorter tail 200.
            int iterations = GetIterationsCount(reminder);
            PaddingGenerator paddingGenerator = new PaddingGenerator(bytes, saltBytes, iterations);
            byte[] paddingBlock = paddingGenerator.GetBytes(blockSize);
            if (numBlocks == 1)
            {
                srcBytes = paddingBlock;
            }
            else
            {
                // The padding block goes into the last block, and the data is then copied over
                // from offset 0. For length 20 and block size 16, bytes 20 to 31 of the 32-byte
                // buffer keep padding bytes 4 to 15. With one block, the padding array itself is
                // overwritten by the data.
                srcBytes = new byte[blockSize * numBlocks];
                System.Buffer.BlockCopy(paddingBlock, 0, srcBytes, blockSize * (numBlocks - 1), blockSize);
            }
            System.Buffer.BlockCopy(bytes, 0, srcBytes, 0, bytes.Length);
        }
        // The range handed to BlockCipher.Encrypt is the buffer length rounded down to a multiple
        // of 4; a 13-byte buffer would pass 12.
        BlockCipher.Encrypt(srcBytes, 0, srcBytes.Length / 4 * 4, saltBytes);
        // There is one output-sized block per input block: two blocks with an output size of 128
        // give 256 bytes.
        byte[] dstBytes = new byte[crypt.GetOutputBlockSize() * numBlocks];
        for (int numIndex = 0; numIndex < numBlocks; numIndex++)
        {
            // Block i is read at blockSize * i and written at outSize * i, so the input and output
            // block sizes may differ.
            crypt.TransformBlock(srcBytes, blockSize * numIndex, blockSize, dstBytes, outSize * numIndex, rng);
        }
        return dstBytes;
    }
    private static int GetIterationsCount(int reminder)
    {
        if (reminder >= 8)
        {
            return 1;
        }
        return 200;
    }
    /// <summary>
    /// Numbers become big-endian arrays of their own size. A byte array is returned as the same
    /// instance, and strings become UTF-16 little-endian bytes. Null and any unhandled type throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static byte[] SerializeValue(object value)
    {
        if (value is sbyte)
        {
            return new byte[1] { (byte)(sbyte)value };
        }
        if (value is byte)
        {
            return new byte[1] { (byte)value };
        }
        if (value is short)
        {
            return GetBytesFromShort((short)value);
        }
        if (value is ushort)
        {
            return GetBytesFromUShort((ushort)value);
        }
        if (value is int)
        {
            return GetBytesFromInt((int)value);
        }
        if (value is uint)
        {
            return GetBytesFromUInt((uint)value);
        }
        if (value is long)
        {
            return GetBytesFromLong((long)value);
        }
        if (value is ulong)
        {
            return GetBytesFromULong((ulong)value);
        }
        if (value is byte[])
        {
            return (byte[])value;
        }
        if (value is string)
        {
            return System.Text.Encoding.Unicode.GetBytes((string)value);
        }
        // This test comes after string and byte[], which are also IEnumerable, so they keep their
        // own encoding. Items are serialized recursively and concatenated, and an item such as a
        // char makes the whole call throw.
        if (value is IEnumerable)
        {
            MemoryStream memoryStream = new MemoryStream();
            IEnumerable enumerable = (IEnumerable)value;
            object current;
            foreach (object item in enumerable)
            {
                current = item;
                byte[] bytesFromAny = SerializeValue(current);
                memoryStream.Write(bytesFromAny, 0, bytesFromAny.Length);
            }
            return memoryStream.ToArray();
        }
        throw new ArgumentOutOfRangeException(nameof(value));
    }
    /// <summary>
    /// Signed values are reinterpreted as unsigned, so a short of -1 gives FF FF.
    /// </summary>
    private static byte[] GetBytesFromShort(short value)
    {
        return GetBytesFromUShort((ushort)value);
    }
    private static byte[] GetBytesFromUShort(ushort value)
    {
        // The most significant byte comes first: 0x1234 gives 12 34.
        byte[] array = new byte[2];
        array[1] = (byte)value;
        array[0] = (byte)(value >> 8);
        return array;
    }
    private static byte[] GetBytesFromInt(int value)
    {
        return GetBytesFromUInt((uint)value);
    }
    private static byte[] GetBytesFromUInt(uint value)
    {
        byte[] array = new byte[4];
        array[3] = (byte)value;
        array[2] = (byte)(value >> 8);
        array[1] = (byte)(value >> 16);
        array[0] = (byte)(value >> 24);
        return array;
    }
    private static byte[] GetBytesFromLong(long value)
    {
        return GetBytesFromULong((ulong)value);
    }
    private static byte[] GetBytesFromULong(ulong value)
    {
        byte[] array = new byte[8];
        array[7] = (byte)value;
        array[6] = (byte)(value >> 8);
        array[5] = (byte)(value >> 16);
        array[4] = (byte)(value >> 24);
        array[3] = (byte)(value >> 32);
        array[2] = (byte)(value >> 40);
        array[1] = (byte)(value >> 48);
        array[0] = (byte)(value >> 56);
        return array;
    }
}
