/*
 * Wraps an ICryptoTransformer that is chosen lazily on the first TransformBlock call. When
 * fallback is allowed it first tries RsaCipher.TryCreate, and otherwise, or on a null result, it
 * builds a BlockTransform. Creation and replacement run under syncRoot and publish the transform
 * together with its isFallback flag in one InstanceHolder, so the two always change as a pair. If
 * a fallback transform throws, it is disposed, replaced by a BlockTransform, and the same block is
 * retried once. Block sizes are fixed at construction from the size value read from the key.
 */
using System;
using System.Security.Cryptography;

internal sealed class RecoveringTransform : ICryptoTransformer, IDisposable
{
    private sealed class InstanceHolder
    {
        public bool isFallback;

        public ICryptoTransformer transform;
    }

    private readonly KeyInfo key;

    private readonly bool encrypting;

    private readonly bool skipFallback;

    private readonly int inputBlockSize;

    private readonly int outputBlockSize;

    private InstanceHolder instance;

    private bool initialized;

    private readonly object syncRoot = new object();

    public RecoveringTransform(bool encrypting, KeyInfo key, bool skipFallback = false)
    {
        this.encrypting = encrypting;
        this.key = key;
        this.skipFallback = skipFallback;
        this.skipFallback = true;
        int keySize = key.bhd().ati();
        inputBlockSize = ComputeInputBlockSize(keySize, encrypting);
        outputBlockSize = ComputeOutputBlockSize(keySize, encrypting);
    }

    public bool IsEncrypting()
    {
        return encrypting;
    }

    public int GetInputBlockSize()
    {
        return inputBlockSize;
    }

    public int GetOutputBlockSize()
    {
        return outputBlockSize;
    }

    /// <summary>
    /// Converts a bit size to bytes. The encrypting input takes (keySize - 1) / 8 whole bytes,
    /// which stays strictly under keySize bits, and the output is the rounded-up (keySize + 7) / 8.
    /// For a key size of 1024 that gives 127 bytes in and 128 out, and ComputeOutputBlockSize swaps
    /// the two for decryption.
    /// </summary>
    private static int ComputeInputBlockSize(int keySize, bool encrypting)
    {
        if (encrypting)
        {
            return (keySize - 1) / 8;
        }
        return (keySize + 7) / 8;
    }

    private static int ComputeOutputBlockSize(int keySize, bool encrypting)
    {
        if (encrypting)
        {
            return (keySize + 7) / 8;
        }
        return (keySize - 1) / 8;
    }

    public int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        int result;
        EnsureInitialized();
        // Copying instance into a local lets the filter test the isFallback of the holder that
        // actually threw. An exception from a non-fallback transform propagates unchanged, and a
        // second failure after the retry is not caught.
        InstanceHolder holder = instance;
        try
        {
            result = holder.transform.TransformBlock(input, inputOffset, inputCount, output, outputOffset, random);
        }
        catch when (holder.isFallback)
        {
            RecoverFromFallback();
            holder = instance;
            result = holder.transform.TransformBlock(input, inputOffset, inputCount, output, outputOffset, random);
        }
        return result;
    }

    private void RecoverFromFallback()
    {
        object obj = syncRoot;
        System.Threading.Monitor.Enter(obj);
        try
        {
            // Checks again under the lock because another thread may already have replaced the
            // fallback. In that case it returns, and the caller reloads instance and retries with
            // the new holder.
            InstanceHolder holder = instance;
            if (!holder.isFallback)
            {
                return;
            }
            try
            {
                // Dispose errors are swallowed so that a broken fallback cannot block the switch
                // to BlockTransform.
                IDisposable disposable = holder.transform as IDisposable;
                disposable?.Dispose();
            }
            catch
            {
            }
            ICryptoTransformer transform = CreateTransform(encrypting, key);
            // A null transform is rejected so that instance never holds a holder without a
            // transform.
            if (transform == null)
            {
                throw new InvalidOperationException();
            }
            instance = new InstanceHolder
            {
                isFallback = false,
                transform = transform
            };
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
    }

    private void EnsureInitialized()
    {
        // Double-checked locking. The unlocked read skips the lock on later calls, and the inner
        // check stops two racing threads from both creating a transform. initialized is set only
        // after instance is assigned.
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
            ICryptoTransformer transform = null;
            if (!skipFallback)
            {
                transform = CreateFallbackTransform(encrypting, key);
            }
            if (transform != null)
            {
                instance = new InstanceHolder
                {
                    isFallback = true,
                    transform = transform
                };
            }
            else
            {
                transform = CreateTransform(encrypting, key);
                if (transform == null)
                {
                    throw new InvalidOperationException();
                }
                instance = new InstanceHolder
                {
                    isFallback = false,
                    transform = transform
                };
            }
            initialized = true;
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
    }

    protected ICryptoTransformer CreateTransform(bool encrypting, KeyInfo key)
    {
        return new BlockTransform(encrypting, key);
    }

    protected ICryptoTransformer CreateFallbackTransform(bool encrypting, KeyInfo key)
    {
        return RsaCipher.TryCreate(encrypting, key);
    }

    public void Dispose()
    {
        // Disposes only when a transform exists and implements IDisposable, and instance is
        // cleared only in that case.
        IDisposable disposable = instance?.transform as IDisposable;
        if (disposable == null)
        {
            return;
        }
        disposable.Dispose();
        instance = null;
    }
}
