using System;
using System.Diagnostics;
using System.Security.Cryptography;

#pragma warning disable 1591

/// <summary>
/// Provides a small symmetric block cipher with a 32-bit block and an 80-bit key,
/// working in ECB mode without padding.
/// </summary>
internal sealed class SimpleBlockCipher : SymmetricAlgorithm
{
    #region Private methods and properties

    /// <summary>
    /// Func indexes this with byte values, so it must hold 256 entries before any block is
    /// transformed.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    static byte[] RijndaelSbox;

    /// <summary>
    /// Initializes a new instance of the <c>SimpleBlockCipher</c> class.
    /// </summary>
    public SimpleBlockCipher()
    {
        // Only 32-bit blocks and 80-bit keys (10 bytes) are legal. The base class checks sizes
        // assigned later against these lists.
        LegalBlockSizesValue = new KeySizes[1] { new KeySizes(32, 32, 0) };
        LegalKeySizesValue = new KeySizes[1] { new KeySizes(80, 80, 0) };

        BlockSizeValue = 32;
        KeySizeValue = 80;

        // Each 4-byte block is processed on its own, and nothing is padded. Input lengths must
        // therefore be multiples of 4.
        ModeValue = CipherMode.ECB;
        PaddingValue = PaddingMode.None;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Creates a decryptor object with the specified key; the initialization vector (IV) is not used.
    /// </summary>
    /// <param name="key">The secret key to use for the symmetric algorithm, with the same size as this <c>SymmetricAlgorithm</c> size.</param>
    /// <param name="iv">The initialization vector (IV), not used.</param>
    /// <returns>A decryptor object.</returns>
    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
        // The key array is kept by reference, so changing it later changes this transform. The iv
        // argument is ignored.
        return new CipherTransform(key, false);
    }

    /// <summary>
    /// Creates an encryptor object with the specified key; the initialization vector (IV) is not used.
    /// </summary>
    /// <param name="key">The secret key to use for the symmetric algorithm, with the same size as this <c>SymmetricAlgorithm</c> size.</param>
    /// <param name="iv">The initialization vector (IV), not used.</param>
    /// <returns>An encryptor object.</returns>
    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        return new CipherTransform(key, true);
    }

    /// <summary>
    /// Generating an initialization vector (IV) is not supported.
    /// </summary>
    /// <exception cref="System.NotSupportedException">Always thrown.</exception>
    public override void GenerateIV() => throw new NotSupportedException();

    /// <summary>
    /// Generating a key is not supported.
    /// </summary>
    /// <exception cref="System.NotSupportedException">Always thrown.</exception>
    public override void GenerateKey() => throw new NotSupportedException();

    #endregion

    /// <summary>
    /// Keyed 16-bit round function made of four S-box steps. Step k uses key byte (round*4+k) % 10,
    /// cycling through the 10-byte key. Round 3 uses bytes 2, 3, 4 and 5. The result packs t2 high
    /// and t3 low.
    /// </summary>
    static ushort Func(byte[] key, int round, ushort n)
    {
        byte h0 = (byte)(n >> 8);
        byte h1 = (byte)n;

        byte t0 = (byte)(RijndaelSbox[h1 ^ key[(round * 4) % 10]] ^ h0);
        byte t1 = (byte)(RijndaelSbox[t0 ^ key[(round * 4 + 1) % 10]] ^ h1);
        byte t2 = (byte)(RijndaelSbox[t1 ^ key[(round * 4 + 2) % 10]] ^ t0);
        byte t3 = (byte)(RijndaelSbox[t2 ^ key[(round * 4 + 3) % 10]] ^ t1);

        return (ushort)((t2 << 8) + t3);
    }

    /// <summary>
    /// Runs 12 iterations of two rounds each, for 24 rounds numbered 0 to 23. Decryption runs the
    /// same rounds in reverse order. Each round also XORs its round number into the function
    /// output.
    /// </summary>
    static void Block(byte[] key, byte[] src, int srcPos, byte[] dst, int dstPos, bool encrypting)
    {
        int increment, round;
        if (encrypting)
        {
            increment = 1;
            round = 0;
        }
        else
        {
            increment = -1;
            // 23 is the last round index: 12 iterations times 2 rounds, minus 1.
            round = 23;
        }

        // Bytes are read big-endian. Bytes 0x12 and 0x34 give l = 0x1234.
        ushort l = (ushort)((src[srcPos + 0] << 8) + src[srcPos + 1]);
        ushort r = (ushort)((src[srcPos + 2] << 8) + src[srcPos + 3]);

        for (int i = 0; i < 12; i++)
        {
            r ^= (ushort)(Func(key, round, l) ^ round);
            round += increment;

            l ^= (ushort)(Func(key, round, r) ^ round);
            round += increment;
        }

        // The halves are written swapped, r before l. This is what lets the same loop, run with
        // reversed round order, undo encryption.
        dst[dstPos + 0] = (byte)(r >> 8);
        dst[dstPos + 1] = (byte)r;
        dst[dstPos + 2] = (byte)(l >> 8);
        dst[dstPos + 3] = (byte)l;
    }

    /// <summary>
    /// Holds only the key and the direction, so it can be reused and can transform many blocks.
    /// </summary>
    private sealed class CipherTransform : ICryptoTransform
    {
        #region Private members

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] key;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool encrypting;

        #endregion

        public CipherTransform(byte[] key, bool encrypting)
        {
            this.key = key;
            this.encrypting = encrypting;
        }

        #region Public members

        /// <summary>
        /// Gets the input block size.
        /// </summary>
        public int InputBlockSize => 4;

        /// <summary>
        /// Gets the output block size.
        /// </summary>
        public int OutputBlockSize => 4;

        /// <summary>
        /// Gets a value indicating whether multiple blocks can be transformed.
        /// </summary>
        public bool CanTransformMultipleBlocks => true;

        /// <summary>
        /// Gets a value indicating whether the current transform can be reused.
        /// </summary>
        public bool CanReuseTransform => true;

        /// <summary>
        /// Holds no resources to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Transforms the specified region of the input byte array and copies the resulting transform to the specified region of the output byte array.
        /// </summary>
        /// <param name="inputBuffer">The input for which to compute the transform.</param>
        /// <param name="inputOffset">The offset into the input byte array from which to begin using data.</param>
        /// <param name="inputCount">The number of bytes in the input byte array to use as data.</param>
        /// <param name="outputBuffer">The output to which to write the transform.</param>
        /// <param name="outputOffset">The offset into the output byte array from which to begin writing data.</param>
        /// <returns>The number of bytes written.</returns>
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // Only whole 4-byte blocks are accepted. A count of 0 passes and writes nothing.
            if (inputCount % 4 != 0)
                throw new ArgumentOutOfRangeException();

            // Input and output may share a buffer, because Block reads all four bytes of a block
            // before writing any.
            for (int i = 0; i < inputCount; i += 4)
                SimpleBlockCipher.Block(key, inputBuffer, inputOffset + i, outputBuffer, outputOffset + i, encrypting);

            return inputCount;
        }

        /// <summary>
        /// Transforms the specified region of the specified byte array.
        /// </summary>
        /// <param name="inputBuffer">The input for which to compute the transform.</param>
        /// <param name="inputOffset">The offset into the input byte array from which to begin using data.</param>
        /// <param name="inputCount">The number of bytes in the input byte array to use as data.</param>
        /// <returns>The computed transform.</returns>
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // Nothing is padded or stripped, so the final block must also be a multiple of 4.
            // Empty input returns an empty array.
            byte[] outputBuffer = new byte[inputCount];
            TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, 0);
            return outputBuffer;
        }
        #endregion
    }
}
