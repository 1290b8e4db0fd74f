/*
 * A System.ComponentModel LicenseProvider that carries out license lookup, validation, storage and
 * date or integer conversion by passing a string identifier and an argument array to
 * EmbeddedResources2.GetRenderer(), along with EmbeddedResources2.GetResourceStream(). Invoke
 * returns a result that each method casts to its own return type, while Execute returns nothing.
 * The class shares static state across all instances: three replaceable helpers for registry
 * access, text decoding and value writing, each with a getter and setter, plus a lazily cached
 * product key. Methods that pass this give the invoked routine the current provider instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Win32;

internal sealed class ServiceLicenseProvider : LicenseProvider
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static bool initialized = false;

    /// <summary>
    /// Cache for GetProductKey, where null means no value has been obtained yet.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static string productKey;

    /// <summary>
    /// Default registry helper. The field is static, so SetValidator replaces it for every instance
    /// at once.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static IRegistryAccess validator = new RegistryAccessor();

    /// <summary>
    /// Default text codec, replaceable for all instances through SetReader.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static ITextCodec reader = new DefaultLicenseReader();

    /// <summary>
    /// Default writer used by SaveLicense, replaceable for all instances through SetFormatter.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static IKeyValueWriter formatter = new EntryWriter();

    /// <summary>
    /// Uses the same argument shape as ShowMessage but a different identifier, so the two run
    /// different embedded routines.
    /// </summary>
    private static void HandleMessage(string message)
    {
        EmbeddedResources2.GetRenderer().Execute(EmbeddedResources2.GetResourceStream(), "*Go\\4BPD5E", new object[]
        {
            message
        });
    }

    private bool IsValidContext(LicenseContext context, object instance)
    {
        // The boxed result is unboxed to bool, so the routine must return exactly a bool. A null
        // result throws NullReferenceException, and another type throws InvalidCastException.
        return (bool)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "!,ZUlBPD5X", new object[]
        {
            this,
            context,
            instance
        });
    }

    /// <summary>
    /// Overrides LicenseProvider.GetLicense by forwarding this and all four arguments. The result
    /// must be a License or null, otherwise the cast throws.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
        return (License)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "!c;gnBPD38", new object[]
        {
            this,
            context,
            type,
            instance,
            allowExceptions
        });
    }

    internal AboutInfo CreateLicense(LicenseContext context, Type type, out string key, out string message)
    {
        // Slots 3 and 4 start as null, and the invoked routine leaves the key and message there to
        // become the out parameters.
        object[] array = new object[]
        {
            this,
            context,
            type,
            null,
            null
        };
        AboutInfo result;
        try
        {
            result = (AboutInfo)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "UMXmeBPD2g", array);
        }
        finally
        {
            // Reading the slots in finally assigns key and message even when Invoke throws. A
            // caller that catches the exception still sees whatever the routine stored before it
            // failed.
            key = (string)array[3];
            message = (string)array[4];
        }
        return result;
    }

    /// <summary>
    /// Uses the same slot layout and finally read-back as CreateLicense, with a different routine
    /// identifier.
    /// </summary>
    internal AboutInfo ResolveLicense(LicenseContext context, Type type, out string key, out string message)
    {
        object[] array = new object[]
        {
            this,
            context,
            type,
            null,
            null
        };
        AboutInfo result;
        try
        {
            result = (AboutInfo)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "ib`ROBPD2^", array);
        }
        finally
        {
            key = (string)array[3];
            message = (string)array[4];
        }
        return result;
    }

    private AboutInfo ParseLicense(string text)
    {
        return (AboutInfo)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "eno;CBPD2a", new object[]
        {
            this,
            text
        });
    }

    private static AboutInfo FindLicense(LicenseContext context, Type type)
    {
        return (AboutInfo)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "8Sr?`BPD3'", new object[]
        {
            context,
            type
        });
    }

    private static string NormalizeKey(string text)
    {
        return (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "okeSbBPD3$", new object[]
        {
            text
        });
    }

    private static string GetMachineKey()
    {
        // Passes null instead of an argument array, so the routine receives no arguments.
        return (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "0l:fHBPD4/", null);
    }

    private static void ShowMessage(string message)
    {
        EmbeddedResources2.GetRenderer().Execute(EmbeddedResources2.GetResourceStream(), "f55DDBPD5E", new object[]
        {
            message
        });
    }

    private static void Reset()
    {
        // Takes no arguments and returns nothing, so its only effects are inside the invoked
        // routine.
        EmbeddedResources2.GetRenderer().Execute(EmbeddedResources2.GetResourceStream(), "]5;G(BPD5?", null);
    }

    private static string GetTypeKey(Type type)
    {
        return (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "`,0C1BPD3c", new object[]
        {
            type
        });
    }

    internal static bool IsLicensed()
    {
        return (bool)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), ":2OleBPD33", null);
    }

    private static void SaveLicense(string name, string key)
    {
        // The encoded text is stored through whatever IKeyValueWriter is current, under an entry
        // name taken from ResourceStrings rather than under name.
        string text = ServiceLicenseProvider.EncodeLicense(name, key);
        ServiceLicenseProvider.GetFormatter().WriteValue(ResourceStrings.GetString(-552954148), text);
    }

    internal static bool CheckLicense(string key)
    {
        return (bool)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "9l4cdBPD3j", new object[]
        {
            key
        });
    }

    private static void Refresh()
    {
        EmbeddedResources2.GetRenderer().Execute(EmbeddedResources2.GetResourceStream(), "ltpWYBPD5>", null);
    }

    private static string DecodeText(string text)
    {
        return (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "<GcVlBPD3u", new object[]
        {
            text
        });
    }

    private static string EncodeLicense(string name, string key)
    {
        return (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "%;g!$BPD4%", new object[]
        {
            name,
            key
        });
    }

    /// <summary>
    /// Accessor pair for the static validator. A value set here replaces the default for every
    /// instance.
    /// </summary>
    internal static IRegistryAccess GetValidator()
    {
        return ServiceLicenseProvider.validator;
    }

    internal static void SetValidator(IRegistryAccess value)
    {
        ServiceLicenseProvider.validator = value;
    }

    internal static ITextCodec GetReader()
    {
        return ServiceLicenseProvider.reader;
    }

    internal static void SetReader(ITextCodec value)
    {
        ServiceLicenseProvider.reader = value;
    }

    internal static IKeyValueWriter GetFormatter()
    {
        return ServiceLicenseProvider.formatter;
    }

    internal static void SetFormatter(IKeyValueWriter value)
    {
        ServiceLicenseProvider.formatter = value;
    }

    private static void StoreEntry(string name, string value)
    {
        EmbeddedResources2.GetRenderer().Execute(EmbeddedResources2.GetResourceStream(), "phaneBPD3A", new object[]
        {
            name,
            value
        });
    }

    internal uint GetLicenseFlags()
    {
        // The result is unboxed as uint, so the routine must return a boxed uint. A boxed int
        // would throw InvalidCastException.
        return (uint)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "I;Nk?BPD3W", new object[]
        {
            this
        });
    }

    internal TimedSequence GetUsage()
    {
        return (TimedSequence)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "&oDN)BPD3g", new object[]
        {
            this
        });
    }

    internal void SetUsage(TimedSequence usage)
    {
        EmbeddedResources2.GetRenderer().Execute(EmbeddedResources2.GetResourceStream(), "88W6_BPD30", new object[]
        {
            this,
            usage
        });
    }

    internal bool IsValid()
    {
        return (bool)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "V/:*gBPD3G", new object[]
        {
            this
        });
    }

    /// <summary>
    /// A null date boxes to null, so the routine sees a null array element rather than an empty
    /// Nullable.
    /// </summary>
    internal bool CheckExpiry(uint flags, DateTime? date)
    {
        return (bool)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "eST2BBPD3l", new object[]
        {
            this,
            flags,
            date
        });
    }

    private static string GetProductKey()
    {
        // The routine runs only while productKey is null. A null result is therefore never cached,
        // and the routine runs again on the next call.
        string text = ServiceLicenseProvider.productKey;
        if (text == null)
        {
            text = (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "4)JkRBPD3P", null);
            ServiceLicenseProvider.productKey = text;
        }
        return text;
    }

    internal static int TransformInt(int value)
    {
        return (int)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "phaneBPD4$", new object[]
        {
            value
        });
    }

    internal static int ReverseInt(int value)
    {
        return (int)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "1Mq#JBPD3V", new object[]
        {
            value
        });
    }

    internal static int ConvertDate(DateTime date)
    {
        return (int)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "NGWQOBPD3d", new object[]
        {
            date
        });
    }

    /// <summary>
    /// DateTime is a value type, so a null result throws NullReferenceException during unboxing.
    /// </summary>
    internal static DateTime ToDate(int value)
    {
        return (DateTime)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "HYmY=BPD36", new object[]
        {
            value
        });
    }

    private static string ReadRegistryValue(RegistryHive hive, string path, string name)
    {
        return (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "SS`7_BPD3D", new object[]
        {
            hive,
            path,
            name
        });
    }

    /// <summary>
    /// Takes the same three arguments as ReadRegistryValue, but uses a different identifier and is
    /// internal rather than private.
    /// </summary>
    internal static string FormatLicenseInfo(RegistryHive hive, string path, string name)
    {
        return (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "Hu3b>BPD4,", new object[]
        {
            hive,
            path,
            name
        });
    }
}
