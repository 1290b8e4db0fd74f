/*
 * Builds encrypt and decrypt transforms for a symmetric cipher set up through paired getter and
 * setter methods for mode, padding, key and IV. CreateTransform first tries a managed Rijndael
 * provider found by reflection in the System assembly, and copies the stored settings into it when
 * they have changed. If no provider can be made, it sets m_isFips and from then on builds a block
 * pipeline around AesEngine with optional padding. The provider type lookup, or a failure marker,
 * is cached in a static field shared by all instances. Padding other than None or PKCS7 throws
 * InvalidOperationException, and so does any mode but CBC on the provider path.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;

internal sealed partial class SymmetricCipher : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CipherMode2 m_cipherMode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PaddingMode2 m_paddingMode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] m_key;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] m_iv;

    /// <summary>
    /// Shared by all instances; typeof(ProviderFallback) records that the lookup already failed,
    /// and volatile makes a stored type visible to other threads.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static volatile Type m_managedProviderType;

    /// <summary>
    /// Once true, CreateTransform skips the managed provider for the rest of this instance's life.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool m_isFips;

    /// <summary>
    /// Set by the setters to tell CreateTransform to copy the settings into the provider again.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool m_settingsDirty;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SymmetricAlgorithm m_managedProvider;

    public SymmetricCipher()
    {
        // The mode and padding setters flag a change only when the new value differs from the
        // current one.
        Mode(CipherMode2.Cbc);
    }

    public void Dispose()
    {
        IDisposable managedProvider = m_managedProvider;

        if (managedProvider != null)
        {
            managedProvider.Dispose();
        }
    }

    public CipherMode2 Mode()
    {
        return m_cipherMode;
    }

    public void Mode(CipherMode2 cipherMode)
    {
        if (m_cipherMode == cipherMode) return;

        m_cipherMode = cipherMode;

        m_settingsDirty = true;
    }

    public PaddingMode2 Padding()
    {
        return m_paddingMode;
    }

    public void Padding(PaddingMode2 paddingMode)
    {
        if (m_paddingMode == paddingMode) return;

        m_paddingMode = paddingMode;

        m_settingsDirty = true;
    }

    public byte[] Key()
    {
        return m_key;
    }

    public void Key(byte[] key)
    {
        // The array is stored by reference without copying, and the settings are marked dirty even
        // when the same array is passed again.
        m_key = key;

        m_settingsDirty = true;
    }

    public byte[] IV()
    {
        return m_iv;
    }

    public void IV(byte[] iv)
    {
        m_iv = iv;

        m_settingsDirty = true;
    }

    private static SymmetricAlgorithm CreateManagedProvider()
    {
        if (m_managedProviderType != null)
        {
            if (m_managedProviderType == typeof(ProviderFallback))
            {
                return null;
            }

            return Activator.CreateInstance(m_managedProviderType) as SymmetricAlgorithm;
        }

        // The failure marker is stored before any attempt, so if every lookup below fails, later
        // calls return null at once without loading again.
        m_managedProviderType = typeof(ProviderFallback);

        Assembly assembly = null;

        try
        {
            // Load failures are swallowed; a null assembly means no provider.
            assembly = Assembly.Load("System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        }
        catch
        {
        }

        if (assembly == null)
        {
            return null;
        }

        try
        {
            Type typeA = assembly.GetType("System.Security.Cryptography.RijndaelManaged");

            if (typeA != null)
            {
                SymmetricAlgorithm algorithm = Activator.CreateInstance(typeA) as SymmetricAlgorithm;

                // The type is cached only after CreateInstance has returned without throwing.
                m_managedProviderType = typeA;

                return algorithm;
            }
        }
        catch
        {
        }

        try
        {
            // Reached only when the first type is missing or creating it throws.
            Type typeB = assembly.GetType("System.Security.Cryptography.RijndaelManagedT");

            if (typeB != null)
            {
                SymmetricAlgorithm algorithm = Activator.CreateInstance(typeB) as SymmetricAlgorithm;

                m_managedProviderType = typeB;

                return algorithm;
            }
        }
        catch
        {
        }

        return null;
    }

    private static CipherMode ToCipherMode(CipherMode2 cipherMode)
    {
        if (cipherMode != CipherMode2.Cbc)
        {
            throw new InvalidOperationException("AS3613_NOT_IMPLEMENTED");
        }

        return CipherMode.CBC;
    }

    private static PaddingMode ToPaddingMode(PaddingMode2 paddingMode)
    {
        if (paddingMode == PaddingMode2.None)
        {
            return PaddingMode.None;
        }

        if (paddingMode == PaddingMode2.Pkcs7)
        {
            return PaddingMode.PKCS7;
        }

        throw new InvalidOperationException("AS3613_NOT_IMPLEMENTED");
    }

    public ITransform CreateEncryptor()
    {
        return CreateTransform(true);
    }

    public ITransform CreateDecryptor()
    {
        return CreateTransform(false);
    }

    private ITransform CreateTransform(bool encrypt)
    {
        if (!m_isFips)
        {
            // Worked out before the provider is created, so a new provider is always configured.
            bool reconfigure = m_settingsDirty || m_managedProvider == null;

            if (m_managedProvider == null)
            {
                m_managedProvider = CreateManagedProvider();

                if (m_managedProvider == null)
                {
                    // A failed creation moves this instance to the fallback engine for good.
                    m_isFips = true;
                }
            }

            if (m_managedProvider != null)
            {
                if (reconfigure)
                {
                    // Key and IV are assigned before Mode and Padding, so an unsupported mode or
                    // padding throws here after the key and IV were already applied.
                    m_managedProvider.Key = this.Key();
                    m_managedProvider.IV = IV();
                    m_managedProvider.Mode = ToCipherMode(Mode());
                    m_managedProvider.Padding = ToPaddingMode(this.Padding());
                }

                return new TransformWrapper(encrypt ? m_managedProvider.CreateEncryptor() : m_managedProvider.CreateDecryptor());
            }
        }

        // Fallback path: m_cipherMode is not consulted here.
        BlockCipherEngine cipherEngine = new BlockCipherEngine(new AesEngine());

        BlockStreamBase engine;

        // With PKCS7 the engine is wrapped in a padding stream; with None the plain block stream
        // is used.
        if (this.Padding() != PaddingMode2.None)
        {
            engine = new BlockPaddingStream(cipherEngine, CreatePadding(this.Padding()));
        }
        else
        {
            engine = new BlockStreamBase(cipherEngine);
        }

        // ByteKey copies the key array, so later Key calls do not alter this transform, and it
        // throws ArgumentNullException if no key was set.
        ParametersWithIv keyParam = new ParametersWithIv(new ByteKey(this.Key()), IV());

        engine.InitializeMode(encrypt, keyParam);

        return new CryptoStreamAdapter(engine);
    }

    private static IStreamWriter CreatePadding(PaddingMode2 paddingMode)
    {
        if (paddingMode == PaddingMode2.None)
        {
            // Not reached from CreateTransform, which calls this only when padding is not None.
            return null;
        }

        if (paddingMode == PaddingMode2.Pkcs7)
        {
            return new Pkcs7Padding();
        }

        throw new InvalidOperationException("AS3613_NOT_IMPLEMENTED");
    }
}
