#pragma warning disable 1591

/// <summary>
/// Byte source entry that holds a crypto state, a label and a check flag.
/// </summary>
internal sealed class OptionEntry : ByteSource
{
    #region Private members

    /// <summary>
    /// Plain storage with no validation, so a null state or label is accepted.
    /// </summary>
    private CryptoState state;

    private string label;

    private bool isChecked;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the crypto state of this entry.
    /// </summary>
    public CryptoState State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
        }
    }

    /// <summary>
    /// Gets or sets the label of this entry.
    /// </summary>
    public string Label
    {
        get
        {
            return label;
        }
        set
        {
            label = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating if this entry is checked.
    /// </summary>
    public bool IsChecked
    {
        // The check flag is independent of State and Label. Setting it changes neither of them.
        get
        {
            return isChecked;
        }
        set
        {
            isChecked = value;
        }
    }

    /// <summary>
    /// Gets the next byte; always 1.
    /// </summary>
    public override byte NextByte => 1;

    #endregion
}
