/*
 * Base class for a five-stage symmetric cipher cascade. The constructor derives each stage's key
 * and IV from one password and salt. Transform runs data forward through the stages with
 * alternating encrypt and decrypt steps, or backward with the opposite steps to undo them. Static
 * helpers round lengths to multiples of four and read or write little-endian integers in byte
 * arrays for derived classes.
 */
using System.Security.Cryptography;

internal abstract class CascadeCipher
{
    /// <summary>
    /// The five stages are built once in the constructor and used by index in Transform.
    /// </summary>
    private readonly SymmetricAlgorithm[] algorithms;

    public CascadeCipher(byte[] password, byte[] salt)
    {
        // Every key and IV comes from this one generator, in the order key then IV for stages 0 to
        // 4. Decrypting therefore needs the same password and salt and the same build order as
        // encrypting.
        PaddingGenerator generator = new PaddingGenerator(password, salt, 1);
        SymmetricAlgorithm[] array = new SymmetricAlgorithm[5];
        for (int i = 0; i < 5; i++)
        {
            CascadeSymmetricAlgorithm algorithm = new CascadeSymmetricAlgorithm(new SymmetricAlgorithm[]
            {
                new SimpleBlockCipher()
            });
            // Key and IV sizes come from the stage itself, given in bits and divided by 8.
            algorithm.Key = generator.GetBytes(algorithm.KeySize / 8);
            algorithm.IV = generator.GetBytes(algorithm.GetFirstBlockSize() / 8);
            array[i] = algorithm;
        }
        algorithms = array;
    }

    protected static int RoundUpToFour(int length)
    {
        // Rounds up to a multiple of four: 5 becomes 8, 8 stays 8, and 0 stays 0.
        return (length + 3) / 4 * 4;
    }

    public static int PaddedLength(int length)
    {
        // Adds four bytes before rounding, so 5 gives 12 and 0 gives 4.
        return CascadeCipher.RoundUpToFour(length + 4);
    }

    protected static byte[] LongToBytes(long value)
    {
        byte[] bytes = new byte[8];
        CascadeCipher.WriteInt64(value, bytes, 0);
        return bytes;
    }

    protected static void WriteInt64(long value, byte[] buffer, int offset)
    {
        // Writes little-endian, least significant byte first, so the buffer needs 8 bytes from
        // offset.
        buffer[offset] = (byte)value;
        buffer[offset + 1] = (byte)(value >> 8);
        buffer[offset + 2] = (byte)(value >> 16);
        buffer[offset + 3] = (byte)(value >> 24);
        buffer[offset + 4] = (byte)(value >> 32);
        buffer[offset + 5] = (byte)(value >> 40);
        buffer[offset + 6] = (byte)(value >> 48);
        buffer[offset + 7] = (byte)(value >> 56);
    }

    protected static int ReadInt32(byte[] buffer, int offset)
    {
        // Inverse of WriteInt32: the bytes 04 03 02 01 read back as 0x01020304.
        return (int)buffer[offset] | (int)buffer[offset + 1] << 8 | (int)buffer[offset + 2] << 16 | (int)buffer[offset + 3] << 24;
    }

    protected static void WriteInt32(int value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte)value;
        buffer[offset + 1] = (byte)(value >> 8);
        buffer[offset + 2] = (byte)(value >> 16);
        buffer[offset + 3] = (byte)(value >> 24);
    }

    protected byte[] Transform(byte[] data, bool encrypt)
    {
        if (encrypt)
        {
            // Stages 0 to 4 run encrypt, decrypt, encrypt, decrypt, encrypt, because encrypt flips
            // after each stage.
            SymmetricAlgorithm[] array = this.algorithms;
            for (int i = 0; i < array.Length; i++)
            {
                SymmetricAlgorithm symmetricAlgorithm = array[i];
                if (encrypt)
                {
                    using (ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateEncryptor())
                    {
                        // Each stage processes the whole buffer as a final block, so the output
                        // length depends on that stage's padding and feeds the next stage.
                        data = cryptoTransform.TransformFinalBlock(data, 0, data.Length);
                    }
                }
                else
                {
                    using (ICryptoTransform cryptoTransform2 = symmetricAlgorithm.CreateDecryptor())
                    {
                        data = cryptoTransform2.TransformFinalBlock(data, 0, data.Length);
                    }
                }
                encrypt = !encrypt;
            }
        }
        else
        {
            // Undoes the forward pass by walking stages 4 down to 0 with the opposite steps:
            // decrypt, encrypt, decrypt, encrypt, decrypt.
            int num = 4;
            while (num >= 0)
            {
                SymmetricAlgorithm symmetricAlgorithm = this.algorithms[num];
                if (encrypt)
                {
                    using (ICryptoTransform cryptoTransform3 = symmetricAlgorithm.CreateEncryptor())
                    {
                        data = cryptoTransform3.TransformFinalBlock(data, 0, data.Length);
                    }
                }
                else
                {
                    using (ICryptoTransform cryptoTransform4 = symmetricAlgorithm.CreateDecryptor())
                    {
                        data = cryptoTransform4.TransformFinalBlock(data, 0, data.Length);
                    }
                }
                encrypt = !encrypt;
                num += -1;
            }
        }
        return data;
    }
}
