using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

internal sealed partial class RsaCipher : ICryptoTransformer, IDisposable
{
    /// <summary>
    /// The storage provider handle
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected NCryptNative.ProviderHandle AlgorithmHandle;
    /// <summary>
    /// The key handle
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected NCryptNative.KeyHandle KeyHandle;
    /// <summary>
    /// The size of the native buffers
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int BufferLength;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int inputBlockSize;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int outputBlockSize;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] tempBytesFrom;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] tempBytesTo;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isInitialized;

    /// <summary>
    /// Initializes a new instance of the <see cref="RsaCipher"/> class.
    /// </summary>
    /// <param name="useDefaultKeyLength">Selects how the input and output block sizes are derived from the key length.</param>
    /// <param name="parameters">The key parameters.</param>
    /// <exception cref="System.ArgumentNullException">parameters</exception>
    protected RsaCipher(bool useDefaultKeyLength, KeyInfo parameters)
    {
        if (parameters == null)
        {
            throw new ArgumentNullException(nameof(parameters));
        }
        // Every size below comes from the modulus bit length. For a 2048-bit modulus, BufferLength
        // is 256; with useDefaultKeyLength true, input is 255 and output is 256; with false, the
        // two swap.
        int keyLength = parameters.Modulus.BitLength;
        BufferLength = GetBlockSize(keyLength);
        SetInputBlockSize(GetMinLength(keyLength, useDefaultKeyLength));
        SetOutputBlockSize(GetMaxLength(keyLength, useDefaultKeyLength));
        // The provider has to be open before the key import below, which takes its handle.
        NCryptNative.ThrowIfFailed(NCryptNative.OpenStorageProvider(out AlgorithmHandle, "", 0u));
        string algorithm;
        byte[] keyBytes = ExportKeyBlob(parameters, out algorithm);
        NCryptNative.ThrowIfFailed(NCryptNative.ImportKey(AlgorithmHandle, IntPtr.Zero, algorithm, IntPtr.Zero, out KeyHandle, keyBytes, keyBytes.Length, 64u));
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    static bool isAvailable = true;

    /// <summary>
    /// Tries to create the RSA cipher; returns null when it is not available.
    /// </summary>
    /// <param name="useDefaultKeyLength">Selects how the input and output block sizes are derived from the key length.</param>
    /// <param name="parameters">The key parameters.</param>
    /// <returns>RsaCipher.</returns>
    public static RsaCipher TryCreate(bool useDefaultKeyLength, KeyInfo parameters)
    {
        // isAvailable is static: after any instance fails or is refused, every later call returns
        // null for the rest of the process without retrying.
        if (!isAvailable)
        {
            return null;
        }

        // Outside a remote session, creation is switched off for good rather than just for this
        // call.
        if (!WindowsVersionInfo.IsRemoteSession())
        {
            isAvailable = false;
            return null;
        }
        RsaCipher cryptAlgorithm = null;
        try
        {
            RsaCipher result = new RsaCipher(useDefaultKeyLength, parameters);
            cryptAlgorithm = result;
            return cryptAlgorithm;
        }
        catch
        {
            if (cryptAlgorithm != null)
            {
                cryptAlgorithm.Dispose();
            }
            // Any exception from the constructor switches creation off for all later callers.
            isAvailable = false;
            return null;
        }
    }

    /// <summary>
    /// Gets the input block size.
    /// </summary>
    /// <returns>The input block size.</returns>
    public int GetInputBlockSize()
    {
        return inputBlockSize;
    }

    /// <summary>
    /// Sets the input block size.
    /// </summary>
    /// <param name="value">The input block size.</param>
    private void SetInputBlockSize(int value)
    {
        inputBlockSize = value;
    }

    /// <summary>
    /// Gets the output block size.
    /// </summary>
    /// <returns>The output block size.</returns>
    public int GetOutputBlockSize()
    {
        return outputBlockSize;
    }

    /// <summary>
    /// Sets the output block size.
    /// </summary>
    /// <param name="value">The output block size.</param>
    private void SetOutputBlockSize(int value)
    {
        outputBlockSize = value;
    }

    /// <summary>
    /// Gets the input block size for a key length.
    /// </summary>
    /// <param name="length">The key length in bits.</param>
    /// <param name="useDefaultKeyLength">Selects the formula.</param>
    /// <returns>System.Int32.</returns>
    private static int GetMinLength(int length, bool useDefaultKeyLength)
    {
        bool flag = useDefaultKeyLength;
        if (!flag)
        {
            // Rounds bits up to whole bytes, e.g. 2047 bits gives 256.
            return (length + 7) / 8;
        }
        // One byte fewer than the modulus needs, so any value of this length stays numerically
        // below the modulus, e.g. 2048 bits gives 255.
        return (length - 1) / 8;
    }

    /// <summary>
    /// Gets the output block size for a key length.
    /// </summary>
    /// <param name="length">The key length in bits.</param>
    /// <param name="useDefaultKeyLength">Selects the formula.</param>
    /// <returns>System.Int32.</returns>
    private static int GetMaxLength(int length, bool useDefaultKeyLength)
    {
        bool flag = useDefaultKeyLength;
        if (!flag)
        {
            return (length - 1) / 8;
        }
        return (length + 7) / 8;
    }

    /// <summary>
    /// Gets the buffer length in bytes for a key length.
    /// </summary>
    /// <param name="keyLengthBit">The key length in bits.</param>
    /// <returns>System.Int32.</returns>
    private static int GetBlockSize(int keyLengthBit)
    {
        int num = keyLengthBit;
        return (num + 7) / 8;
    }

    /// <summary>
    /// Allocates the native buffers once.
    /// </summary>
    private void InitializeBlockSize()
    {
        // Both buffers are allocated once and reused by every call, so one instance must not
        // transform blocks on two threads at once.
        if (!isInitialized)
        {
            tempBytesFrom = new byte[BufferLength];
            tempBytesTo = new byte[BufferLength];
            isInitialized = true;
        }
    }

    /// <summary>
    /// Encrypts one block of the specified bytes.
    /// </summary>
    /// <param name="bytesFrom">The bytes to encrypt.</param>
    /// <param name="srcStart">The source start.</param>
    /// <param name="length">The length.</param>
    /// <param name="bytesTo">The array that receives the encrypted data.</param>
    /// <param name="destStart">The destination start.</param>
    /// <param name="rng">The random number generator.</param>
    /// <returns>The number of bytes written.</returns>
    public int TransformBlock(byte[] bytesFrom, int srcStart, int length, byte[] bytesTo, int destStart, RandomNumberGenerator rng)
    {
        InitializeBlockSize();
        byte[] tempDestBytes = tempBytesFrom;
        // Input is right-aligned in the buffer with zeros in front. With a 256-byte buffer and 255
        // input bytes, one leading zero is written. Input longer than the buffer gives a negative
        // offset, and the copy below throws.
        int paddingCount = tempDestBytes.Length - length;
        if (paddingCount > 0)
        {
            // The buffer is reused, so leading bytes left over from an earlier call must be
            // cleared.
            Array.Clear(tempDestBytes, 0, paddingCount);
        }
        System.Buffer.BlockCopy(bytesFrom, srcStart, tempDestBytes, paddingCount, length);
        NCryptNative.ThrowIfFailed(NCryptNative.Encrypt(KeyHandle, tempDestBytes, tempDestBytes.Length, IntPtr.Zero, tempBytesTo, BufferLength, out int cryptLength, 1));
        int outputLength = GetOutputBlockSize();
        // Keeps only the last outputLength bytes of the result. With cryptLength 256 and output
        // 255, copying starts at offset 1.
        int sourceStart = cryptLength - outputLength;
        System.Buffer.BlockCopy(tempBytesTo, sourceStart, bytesTo, destStart, outputLength);
        return outputLength;
    }

    /// <summary>
    /// Gets the key blob and its type.
    /// </summary>
    /// <param name="parameters">The key parameters.</param>
    /// <param name="algorithm">The blob type.</param>
    /// <returns>System.Byte[].</returns>
    protected byte[] ExportKeyBlob(KeyInfo parameters, out string algorithm)
    {
        algorithm = "CALG_3DES";
        KeyInfo keyBlob = parameters;
        return BuildKeyBlob(keyBlob);
    }

    /// <summary>
    /// Builds the key blob from a header, the exponent and the modulus.
    /// </summary>
    /// <param name="keyBlob">The key parameters.</param>
    /// <returns>System.Byte[].</returns>
    protected static byte[] BuildKeyBlob(KeyInfo keyBlob)
    {
        byte[] result = null;
        // Blob layout is the header, then the exponent, then the modulus. The header records the
        // modulus bit length and both byte lengths, so its fields must agree with the bytes
        // written after it.
        int keyBlobHeaderSize = Marshal.SizeOf(typeof(NCryptNative.NativeHeader));
        byte[] array = new byte[keyBlobHeaderSize + keyBlob.Exponent.ByteLength + keyBlob.Modulus.ByteLength];
        result = array;
        NCryptNative.NativeHeader algHeader = default(NCryptNative.NativeHeader);
        algHeader.Version = 826364754u;
        algHeader.Width = keyBlob.Modulus.BitLength;
        algHeader.Height = keyBlob.Exponent.ByteLength;
        algHeader.Stride = keyBlob.Modulus.ByteLength;
        CopyMemory(algHeader, result, 0);
        int startIndex = keyBlobHeaderSize;
        // WriteTo returns the number of bytes it wrote, which moves the offset on to the modulus.
        startIndex += keyBlob.Exponent.WriteTo(result, startIndex);
        startIndex += keyBlob.Modulus.WriteTo(result, startIndex);
        return result;
    }

    /// <summary>
    /// Each handle is nulled after disposal, so a second call does nothing.
    /// </summary>
    public void Dispose()
    {
        if (AlgorithmHandle != null)
        {
            AlgorithmHandle.Dispose();
            AlgorithmHandle = null;
        }
        if (KeyHandle != null)
        {
            KeyHandle.Dispose();
            KeyHandle = null;
        }
    }
}
