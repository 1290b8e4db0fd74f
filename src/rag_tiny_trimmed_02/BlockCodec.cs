using System;

#pragma warning disable 1591

/// <summary>
/// Converts data blocks with a key made of an exponent and a modulus.
/// </summary>
internal sealed class BlockCodec
{
    #region Private members

    private KeyInfo key;

    private int keyBits;

    private int inputBlockSize;

    private int outputBlockSize;

    #endregion

    /// <summary>
    /// Sets the key and computes the block sizes for the given direction.
    /// </summary>
    /// <param name="forEncryption"><c>true</c> to encrypt; <c>false</c> to decrypt.</param>
    /// <param name="key">Key to use.</param>
    public void Init(bool forEncryption, KeyInfo key)
    {
        this.key = key;
        // Both block sizes are derived from the modulus bit length.
        keyBits = this.key.GetModulus().BitLength();
        InputBlockSize = GetInputBlockSize(keyBits, forEncryption);
        OutputBlockSize = GetOutputBlockSize(keyBits, forEncryption);
    }

    #region Properties

    /// <summary>
    /// Gets the size in bytes of an input block.
    /// </summary>
    public int InputBlockSize
    {
        get
        {
            return inputBlockSize;
        }
        private set
        {
            inputBlockSize = value;
        }
    }

    /// <summary>
    /// Gets the size in bytes of an output block.
    /// </summary>
    public int OutputBlockSize
    {
        get
        {
            return outputBlockSize;
        }
        private set
        {
            outputBlockSize = value;
        }
    }

    #endregion

    /// <summary>
    /// The encryption input is one byte shorter than the modulus, so the block value stays below
    /// it. A 1024-bit modulus gives 127 input and 128 output bytes for encryption, and the reverse
    /// for decryption.
    /// </summary>
    private static int GetInputBlockSize(int bits, bool forEncryption)
    {
        if (forEncryption)
            return (bits - 1) / 8;
        return (bits + 7) / 8;
    }

    private static int GetOutputBlockSize(int bits, bool forEncryption)
    {
        if (forEncryption)
            return (bits + 7) / 8;
        return (bits - 1) / 8;
    }

    /// <summary>
    /// Creates a positive number from a part of a byte array.
    /// </summary>
    public BigNumber CreateBlock(byte[] data, int offset, int length)
    {
        return new BigNumber(1, data, offset, length);
    }

    /// <summary>
    /// Writes the number into the output, padded with leading zeros to the output block size.
    /// </summary>
    /// <returns>Number of bytes written.</returns>
    public int PadAndWrite(BigNumber number, byte[] output, int offset)
    {
        // Leading zeros make every block exactly OutputBlockSize bytes. A 126-byte number in a
        // 128-byte block gets 2 zero bytes.
        int padding = OutputBlockSize - number.ByteLength();
        Array.Clear(output, offset, padding);
        offset += padding;
        number.WriteTo(output, offset);
        // Returns the block size, not the byte length of the number.
        return OutputBlockSize;
    }

    /// <summary>
    /// Raises the input to the key's exponent modulo the key's modulus.
    /// </summary>
    public BigNumber BuildBlock(BigNumber input)
    {
        // The same operation serves both directions; the key supplied decides which one it is.
        return input.ModPow(key.GetExponent(), key.GetModulus());
    }
}
