/*
 * Stores six record header values, two signed and four unsigned 32-bit, behind plain properties
 * whose getters and setters read and write the matching private field with no checks or
 * conversion, so any value of the field's type is kept as given.
 */
#pragma warning disable 1591

/// <summary>
/// Holds the fields of a record header.
/// </summary>
internal sealed class RecordHeader
{
    #region Private members

    /// <summary>
    /// Each field starts at zero until its property is set, since the class declares no constructor
    /// that fills them.
    /// </summary>
    private int firstValue;

    private int secondValue;

    private uint firstCode;

    private uint secondCode;

    private uint timestamp;

    private uint extra;

    #endregion

    #region Properties

    public int FirstValue
    {
        get
        {
            return firstValue;
        }
        set
        {
            firstValue = value;
        }
    }

    public int SecondValue
    {
        get
        {
            return secondValue;
        }
        set
        {
            secondValue = value;
        }
    }

    /// <summary>
    /// The code and timestamp properties take uint, so negative values can't be stored in them.
    /// </summary>
    public uint FirstCode
    {
        get
        {
            return firstCode;
        }
        set
        {
            firstCode = value;
        }
    }

    public uint SecondCode
    {
        get
        {
            return secondCode;
        }
        set
        {
            secondCode = value;
        }
    }

    public uint Timestamp
    {
        get
        {
            return timestamp;
        }
        set
        {
            timestamp = value;
        }
    }

    public uint Extra
    {
        get
        {
            return extra;
        }
        set
        {
            extra = value;
        }
    }

    #endregion
}
