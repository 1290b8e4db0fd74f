/*
 * Checks a value against an expected byte array by encrypting it with a RecoveringTransform built
 * from a static modulus and exponent 65537, then comparing the two byte for byte. The transform is
 * built once, lazily, under syncRoot. PackAndWrap serializes items into one buffer and hands it
 * with a seed to HashVerifier. IsEmptyValue decides which inputs count as missing before any
 * encryption happens.
 */
using System;
using System.Collections;
using System.IO;

internal static class VerificationHelper
{
    private static readonly BigNumber exponent = BigNumber.ati(65537uL);

    private static readonly byte[] modulus = GetModulus();

    private static RecoveringTransform verifier;

    private static bool initialized;

    private static readonly object syncRoot = new object();

    private static void EnsureInitialized()
    {
        // Double-checked setup. initialized is set only after verifier is assigned, so callers
        // that pass the unlocked check see a built transform.
        if (initialized)
        {
            return;
        }
        object obj = syncRoot;
        System.Threading.Monitor.Enter(obj);
        try
        {
            if (initialized)
            {
                return;
            }
            BigNumber modulusNumber = new BigNumber(1, modulus);
            KeyInfo key = new KeyInfo(false, modulusNumber, exponent);
            verifier = new RecoveringTransform(true, key, false);
            initialized = true;
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
    }

    private static byte[] GetModulus()
    {
        return null;
    }

    /// <summary>
    /// Returns false for a null expected array. onNullReference selects the reaction to an empty
    /// value: 0 returns false, 1 throws ArgumentNullException, 2 throws NullReferenceException, and
    /// any other value throws ArgumentOutOfRangeException.
    /// </summary>
    public static bool VerifyValue(object value, byte[] expected, ulong seed, int onNullReference)
    {
        if (expected == null)
        {
            return false;
        }
        if (IsEmptyValue(value))
        {
            bool result;
            switch (onNullReference)
            {
                case 1:
                    throw new ArgumentNullException(ResourceStrings.afh(-552959144));
                case 2:
                    throw new NullReferenceException(ResourceStrings.afh(-552959144));
                case 0:
                    result = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(ResourceStrings.afh(-552959060));
            }
            return result;
        }
        // Encryption runs only for non-empty values, and only after the verifier exists.
        EnsureInitialized();
        byte[] actual = EncryptionHelper.EncryptObject(value, seed, verifier, null);
        return BytesEqual(expected, actual);
    }

    /// <summary>
    /// Both arrays must be non-null. Differing lengths fail at once; otherwise the first
    /// mismatching byte returns false.
    /// </summary>
    private static bool BytesEqual(byte[] a, byte[] e)
    {
        if (a.Length != e.Length)
        {
            return false;
        }
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != e[i])
            {
                return false;
            }
        }
        return true;
    }

    public static byte[] PackAndWrap(object[] items, byte[] salt, ulong seed)
    {
        if (items == null)
        {
            throw new ArgumentNullException(ResourceStrings.afh(-552959045));
        }
        if (salt == null)
        {
            throw new ArgumentNullException(ResourceStrings.afh(-552959090));
        }
        byte[] data;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            // Items are written back to back with no separators or counts, so the packed bytes
            // depend on item order.
            for (int i = 0; i < items.Length; i++)
            {
                byte[] bytes = EncryptionHelper.SerializeValue(items[i]);
                memoryStream.Write(bytes, 0, bytes.Length);
            }
            data = memoryStream.ToArray();
        }
        HashVerifier hashVerifier = new HashVerifier(data, (long)seed);
        return hashVerifier.rf(salt);
    }

    /// <summary>
    /// A value is empty when it is null, or when it is a non-string enumerable holding an empty
    /// item at any depth. For example, new object[] { 1, null } is empty, while new object[0] and
    /// an empty string are not.
    /// </summary>
    internal static bool IsEmptyValue(object value)
    {
        if (value == null)
        {
            return true;
        }
        if (!(value is string))
        {
            IEnumerable enumerable = value as IEnumerable;
            if (enumerable == null)
            {
                return false;
            }
            foreach (object item in enumerable)
            {
                if (IsEmptyValue(item))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
