using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Columns.Controls;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base;

#if OBFUSCATOR_RUNTIME // the obfuscator's runtime: nothing of the control calls it (see README)
internal sealed partial class CascadeSymmetricAlgorithm : SymmetricAlgorithm
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly SymmetricAlgorithm[] cascade;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int firstBlockSize;
    public CascadeSymmetricAlgorithm(params SymmetricAlgorithm[] algorithms)
    {
        algorithms = (SymmetricAlgorithm[])algorithms.Clone();
        Array.Sort(algorithms, (SymmetricAlgorithm x, SymmetricAlgorithm y) => x.BlockSize.CompareTo(y.BlockSize));
        cascade = algorithms;
        int keySize = 0;
        foreach (SymmetricAlgorithm algorithm in algorithms)
        {
            keySize += algorithm.KeySize;
            algorithm.Mode = CipherMode.ECB;
            algorithm.Padding = PaddingMode.None;
        }

        BlockSizeValue = algorithms[algorithms.Length - 1].BlockSize;
        LegalBlockSizesValue = new KeySizes[] { new KeySizes(BlockSizeValue, BlockSizeValue, 0) };
        KeySizeValue = keySize;
        LegalKeySizesValue = new KeySizes[] { new KeySizes(keySize, keySize, 0) };
        firstBlockSize = algorithms[0].BlockSize;
        Mode = CipherMode.ECB;
        Padding = PaddingMode.None;
    }

    public int GetFirstBlockSize()
    {
        return firstBlockSize;
    }

    public override byte[] IV
    {
        get
        {
            return base.IV;
        }
        set
        {
            IVValue = (byte[])value.Clone();
        }
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        ICryptoTransform transform = CreateTransform(rgbKey, rgbIV, false);
        return transform;
    }
    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        ICryptoTransform transform = CreateTransform(rgbKey, rgbIV, true);
        return transform;
    }
    private ICryptoTransform CreateTransform(byte[] key, byte[] iv, bool encrypt)
    {
        if (key.Length * 8 != KeySize)
            throw new ArgumentException(ResourceStrings.GetString(-552956462), ResourceStrings.GetString(-552959446));

        if (iv.Length * 8 != GetFirstBlockSize())
            throw new ArgumentException(ResourceStrings.GetString(-552959427), ResourceStrings.GetString(-552959468));

        return new CascadeTransform(cascade, key, iv, encrypt);
    }
    public override void GenerateIV()
    {
        throw new NotSupportedException();
    }
    public override void GenerateKey()
    {
        throw new NotSupportedException();
    }

    private sealed partial class CascadeTransform : ICryptoTransform, IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly byte[] key;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly byte[] iv;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SymmetricAlgorithm[] algorithms;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICryptoTransform[] transforms;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool encrypt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int blockSize;
        public CascadeTransform(SymmetricAlgorithm[] algorithms, byte[] key, byte[] iv, bool encrypt)
        {
            this.key = key;
            this.iv = iv;
            this.algorithms = algorithms;
            this.encrypt = encrypt;
            blockSize = algorithms[algorithms.Length - 1].BlockSize / 8;
        }

        public int InputBlockSize
        {
            get
            {
                return blockSize;
            }
        }

        public int OutputBlockSize
        {
            get
            {
                return blockSize;
            }
        }

        public bool CanTransformMultipleBlocks
        {
            get
            {
                return true;
            }
        }

        public bool CanReuseTransform
        {
            get
            {
                return true;
            }
        }

        public void Dispose()
        {
            if (transforms != null)
            {
                foreach (ICryptoTransform transform in transforms)
                {
                    if (transform != null)
                    {
                        transform.Dispose();
                    }
                }
                transforms = null;
            }
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] output = new byte[inputCount];
            TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
            return output;
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            Buffer.BlockCopy(inputBuffer, inputOffset, outputBuffer, outputOffset, inputCount);
            this.EnsureTransforms();
            if (encrypt)
            {
                this.EncryptBlocks(outputBuffer, outputOffset, inputCount);
            }
            else
            {
                DecryptBlocks(outputBuffer, outputOffset, inputCount);
            }
            return inputCount;
        }
    }
}
#endif

internal sealed class RegistryAccessor : IRegistryAccess
{
    public string ReadValue(RegistryHive hive, string keyPath, string valueName = null)
    {
        object[] args = new object[] { this, hive, keyPath, valueName };
        return (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "3GiYPBPD41", args);
    }

    public Microsoft.Win32.RegistryKey ReadValueOrDefault(RegistryHive hive, string keyPath, object defaultValue, string valueName = null)
    {
        object[] args = new object[] { this, hive, keyPath, defaultValue, valueName };
        return (Microsoft.Win32.RegistryKey)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "Uht!fBPD3R", args);
    }

    private static Microsoft.Win32.RegistryKey GetBaseKey(RegistryHive hive)
    {
        object[] args = new object[] { hive };
        return (Microsoft.Win32.RegistryKey)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "[r$#$BPD3I", args);
    }

    private static Microsoft.Win32.RegistryValueKind GetValueKind(object value)
    {
        if (value is int)
            return Microsoft.Win32.RegistryValueKind.DWord;
        if (value is long)
            return Microsoft.Win32.RegistryValueKind.DWord;
        if (value is string)
            return Microsoft.Win32.RegistryValueKind.String;
        return Microsoft.Win32.RegistryValueKind.Unknown;
    }

    public Microsoft.Win32.RegistryKey ReadValue(RegistryHive hive, string keyPath)
    {
        object[] args = new object[] { this, hive, keyPath };
        return (Microsoft.Win32.RegistryKey)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "_/4(.BPD3Z", args);
    }

    public Microsoft.Win32.RegistryKey OpenSubKey(RegistryHive hive, string keyPath, string subKeyName)
    {
        object[] args = new object[] { this, hive, keyPath, subKeyName };
        return (Microsoft.Win32.RegistryKey)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "1Mq#JBPD3:", args);
    }

    public Microsoft.Win32.RegistryKey OpenSubKey(RegistryHive hive, string keyPath)
    {
        object[] args = new object[] { this, hive, keyPath };
        return (Microsoft.Win32.RegistryKey)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "FDYo6BPD3,", args);
    }
}

internal sealed class EntryWriter : IKeyValueWriter
{
    public void WriteValue(string name, string value)
    {
        object[] args = new object[] { this, name, value };
        MethodInterpreter interpreter = EmbeddedResources2.GetRenderer();
        Stream resource = EmbeddedResources2.GetResourceStream();
        interpreter.Run(resource, "$#OQuBPD2t", args);
    }
}

internal sealed class TreeColumnHandler : TreeColumnHeader
{
    public TreeColumnHandler(QuataVik.FlexibleTreeView.FlexibleTreeView treeview)
        : base(treeview, null)
    {
    }

    public void AttachColumns(TreeColumn column, TreeColumnControl control)
    {
        Column = column;
        ColumnControl = control;
    }

    internal override void HandleMouseDown(MouseActionArgs args, DrawContext context)
    {
        ObjectBounds columnBounds = Column.Bounds;
        ObjectBounds controlBounds = Column.GetControlBounds(ColumnControl);
        Rectangle rowBounds = TreeViewHost.GetHeaderBounds();
        context.Bounds = new Rectangle(columnBounds.StartPos + controlBounds.StartPos - TreeViewHost.ScrollXShift, rowBounds.Y, controlBounds.Size, rowBounds.Height);
        ColumnControl.MouseDown(args, context);
    }
}

internal sealed class OwnerRendererArgs : ControlRendererArgs
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ButtonState owner;

    public ButtonState GetOwner()
    {
        return owner;
    }

    public void SetOwner(ButtonState value)
    {
        owner = value;
    }
}

#if OBFUSCATOR_RUNTIME // the obfuscator's runtime: nothing of the control calls it (see README)
internal static partial class AssemblyResolver
{
    [DllImport("kernel32.dll", EntryPoint = "MoveFileEx")]
    private static extern bool MoveFileEx(string existingFileName, string newFileName, int flags);

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller()
    {
        if (!IsCalledFromOwnAssembly())
        {
            return false;
        }
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsCalledFromOwnAssembly()
    {
        StackTrace trace = new StackTrace();
        StackFrame frame = trace.GetFrame(3);
        MethodBase method = frame == null ? null : frame.GetMethod();
        Type declaringType = method == null ? null : method.DeclaringType;
        if (declaringType == typeof(RuntimeMethodHandle))
        {
            return false;
        }
        if (declaringType == null)
        {
            return false;
        }
        if (declaringType.Assembly != typeof(AssemblyResolver).Assembly)
        {
            return false;
        }
        return true;
    }

    internal static void RegisterResolver()
    {
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
    }

    internal static Assembly ResolveAssembly(string name)
    {
        Assembly assembly = LoadAssembly(name);
        return assembly;
    }

    private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        Assembly assembly = LoadAssembly(args.Name);
        return assembly;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Assembly LoadAssembly(string name)
    {
        AssemblyNameInfo requested = new AssemblyNameInfo(name.ToUpperInvariant());
        AssemblyIndex.AssemblyEntry entry = null;
        bool versionMismatch = false;

        if (!requested.HasPublicKeyToken || requested.PublicKeyToken != null)
        {
            foreach (AssemblyIndex.AssemblyEntry candidate in AssemblyIndex.Find((string)null))
            {
                if (!candidate.GetFullName().StartsWith(ResourceStrings.GetString(-552946664), StringComparison.Ordinal))
                {
                    continue;
                }

                AssemblyNameInfo info = new AssemblyNameInfo(candidate.GetFullName().Substring(5));
                if (info.Name != requested.Name || info.Culture != requested.Culture)
                {
                    continue;
                }
                if (requested.HasPublicKeyToken && info.PublicKeyToken != requested.PublicKeyToken)
                {
                    continue;
                }
                if (requested.HasVersion && info.Version != requested.Version)
                {
                    versionMismatch = true;
                    continue;
                }

                entry = candidate;
                break;
            }
        }

        if (entry == null && !versionMismatch)
        {
            string displayName = requested.Format(false);
            string lookupKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(displayName));
            foreach (AssemblyIndex.AssemblyEntry candidate in AssemblyIndex.Find(lookupKey))
            {
                entry = candidate;
                break;
            }
        }

        if (entry == null)
        {
            return null;
        }

        Dictionary<string, Assembly> cache = AssemblyCache.LoadedAssemblies;
        lock (cache)
        {
            Assembly assembly;
            if (!cache.TryGetValue(entry.Key, out assembly))
            {
                byte[] data = AssemblyIndex.ReadBytes(entry);
                if (data == null)
                {
                    return null;
                }

                bool loadFromFile = entry.LoadFromFile;
                if (!loadFromFile)
                {
                    try
                    {
                        assembly = Assembly.Load(data);
                    }
                    catch (FileLoadException)
                    {
                        loadFromFile = true;
                    }
                    catch (BadImageFormatException)
                    {
                        loadFromFile = true;
                    }
                }

                if (loadFromFile)
                {
                    try
                    {
                        string path = AssemblyIndex.ExtractToFile(entry, true, data);
                        assembly = Assembly.LoadFrom(path);
                    }
                    catch
                    {
                    }
                }

                cache.Add(entry.Key, assembly);
            }
            return assembly;
        }
    }

    private static int ReadHeaderInt32(byte[] data, int offset)
    {
        return data[offset] | data[offset + 1] << 24 | data[offset + 2] << 8 | data[offset + 3] << 16;
    }

    private static int ReadLengthInt32(byte[] data, int offset)
    {
        return data[offset] << 16 | data[offset + 1] << 24 | data[offset + 2] << 8 | data[offset + 3];
    }

    private static byte[] Decompress(byte[] data)
    {
        int signature = ReadHeaderInt32(data, 0);
        if (signature != -1686991929)
        {
            throw new Exception();
        }
        int length = ReadLengthInt32(data, 4);
        Stream stream = new MemoryStream(data, false);
        stream.Position = 8L;
        stream = new DeflateStream(stream, CompressionMode.Decompress);
        BinaryReader reader = new BinaryReader(stream);
        data = reader.ReadBytes(length);
        reader.Close();
        if (data.Length != length)
        {
            throw new Exception();
        }
        return data;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static byte[] Decrypt(byte[] data)
    {
        byte[] key = Convert.FromBase64String(ResourceStrings.GetString(-552946580));
        IntegrityGuard.XorWithSeed(key);
        Rc4State cipher = new Rc4State(key);
        int length = data.Length;
        byte counter = 0;
        byte keyByte = 121;
        byte[] mask = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        for (int i = 0; i != length; i++)
        {
            if (counter == 0)
            {
                keyByte = cipher.NextByte();
            }
            counter++;
            if (counter == 32)
            {
                counter = 0;
            }
            data[i] ^= (byte)(keyByte ^ mask[i >> 2 & 3] ^ mask[counter & 3]);
        }
        return data;
    }

    private static partial class AssemblyIndex
    {
        internal struct FileSource
        {
            private readonly string path;
            private FileStream stream;

            public FileSource(string path)
            {
                this = default(FileSource);
                this.path = path;
            }
        }

        internal sealed partial class AssemblyEntry
        {
            public string Name;
            private string rawName;
            public string Culture;
            public string Key;
            public bool IsCached;
            public bool IsCompressed;
            public bool LoadFromFile;
            public bool IsEmbedded;
            public bool IsSatellite;
            public bool IsResource;
            public string Location;
            private string hash;
        }
    }

    private sealed partial class Rc4State
    {
        private int i;
        private int j;
        private byte[] state = new byte[256];

        public Rc4State(byte[] key)
        {
            int keyLength = key.Length;
            i = 0;
            while (i < 256)
            {
                state[i] = (byte)i;
                i++;
            }
            i = j = 0;
            while (i < 256)
            {
                j = (j + key[i % keyLength] + state[i]) & 255;
                Swap(i, j);
                i++;
            }
        }
    }

    private partial struct AssemblyNameInfo
    {
        public Version Version;
        public bool HasVersion;
        public string Name;
        public string Culture;
        public bool HasCulture;
        public string PublicKeyToken;
        public bool HasPublicKeyToken;

        public AssemblyNameInfo(string fullName)
        {
            this = default(AssemblyNameInfo);
            Version = new Version();
            Name = string.Empty;
            foreach (string part in fullName.Split(new char[] { ',' }))
            {
                string item = part.Trim();
                if (item.StartsWith(ResourceStrings.GetString(-552947437), StringComparison.OrdinalIgnoreCase))
                {
                    Version = new Version(item.Substring(ResourceStrings.GetString(-552947437).Length));
                    HasVersion = true;
                }
                else if (item.StartsWith(ResourceStrings.GetString(-552947358), StringComparison.OrdinalIgnoreCase))
                {
                    Culture = item.Substring(ResourceStrings.GetString(-552947358).Length);
                    if (Culture.Equals(ResourceStrings.GetString(-552947343), StringComparison.OrdinalIgnoreCase))
                    {
                        Culture = null;
                    }
                    HasCulture = true;
                }
                else if (item.StartsWith(ResourceStrings.GetString(-552947385), StringComparison.OrdinalIgnoreCase))
                {
                    PublicKeyToken = item.Substring(ResourceStrings.GetString(-552947385).Length);
                    if (PublicKeyToken.Equals(ResourceStrings.GetString(-552947363), StringComparison.OrdinalIgnoreCase))
                    {
                        PublicKeyToken = null;
                    }
                    HasPublicKeyToken = true;
                }
                else
                {
                    Name = item;
                }
            }
        }
    }

    private static class AssemblyCache
    {
        internal static readonly Dictionary<string, Assembly> LoadedAssemblies = new Dictionary<string, Assembly>(StringComparer.Ordinal);
    }
}

internal sealed class BlockTransform : ICryptoTransformer
{
    private BlockCodec codec;
    private readonly int inputBlockSize;
    private readonly int outputBlockSize;
    public BlockTransform(bool encrypt, KeyInfo key)
    {
        codec = new BlockCodec();
        codec.Initialize(encrypt, key);
        inputBlockSize = codec.GetInputBlockSize();
        outputBlockSize = codec.GetOutputBlockSize();
    }

    public int GetInputBlockSize()
    {
        return inputBlockSize;
    }

    public int GetOutputBlockSize()
    {
        return outputBlockSize;
    }

    public int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        BigNumber block = codec.CreateBlock(input, inputOffset, inputCount);
        BigNumber result = codec.BuildBlock(block);
        return codec.PadAndWrite(result, output, outputOffset);
    }
}

internal sealed class SecureStringBuffer : IByteBuffer, IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SecureString buffer = new SecureString();

    public int Length()
    {
        return buffer.Length;
    }

    public IByteBuffer Clone()
    {
        return new SecureStringBuffer();
    }

    public void ReadByte(int index, out byte value)
    {
        if (index < 0 || index >= Length())
            throw new ArgumentOutOfRangeException();

        IntPtr pointer = IntPtr.Zero;
        char character = '\0';
        try
        {
            pointer = Marshal.SecureStringToGlobalAllocUnicode(buffer);

            character = (char)Marshal.ReadInt16(pointer, index * 2);
            value = DecodeChar(character, index);
        }
        finally
        {
            VolatileAccessor.Transfer(ref character);

            if (pointer != IntPtr.Zero)
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
        }
    }

    public void WriteByte(int index, ref byte value)
    {
        int length = buffer.Length;
        while (true)
        {
            if (length > index)
            {
                buffer.SetAt(index, EncodeByte(value, index));
            }
            else if (length == index)
            {
                buffer.AppendChar(EncodeByte(value, length));
            }
            else
            {
                buffer.AppendChar(EncodeByte((byte)0, length));
                length++;
                continue;
            }
            break;
        }
    }

    private static char EncodeByte(byte value, int index)
    {
        ushort encoded = (ushort)(value + 1);

        return (char)encoded;
    }

    private static byte DecodeChar(char value, int index)
    {
        byte decoded = (byte)(value - 1);

        return decoded;
    }

    public void Flush()
    {
        buffer.Clear();
    }

    public void Dispose()
    {
        buffer.Dispose();
        buffer = null;
    }
}

internal sealed class CounterValue : UnsupportedValueBase
{
    private int counter;
    public int Counter()
    {
        return counter;
    }
    public void SetCounter(int value)
    {
        counter = value;
    }

    public override ValueBase CopyFrom(ValueBase source)
    {
        this.SetFlags(source.GetFlags());
        if (source.GetKind() == 23)
        {
            SetCounter(((CounterValue)source).Counter());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override ValueBase Clone()
    {
        CounterValue copy = new CounterValue();
        copy.SetCounter(this.counter);

        copy.SetFlags(GetFlags());
        return copy;
    }
}
#endif
