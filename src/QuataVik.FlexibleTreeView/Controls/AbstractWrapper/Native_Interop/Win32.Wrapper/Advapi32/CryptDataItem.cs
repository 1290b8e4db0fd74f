/*
 * Holds a string as a ValueBase variant, readable as Text or through the untyped Value. It can
 * copy itself from another variant or clone itself along with its Type.
 */
using System;

internal sealed class StringVariant : ValueBase
{
    private string str;

    public string Text
    {
        get
        {
            return str;
        }
        set
        {
            str = value;
        }
    }

    public override object Value
    {
        get
        {
            return Text;
        }
        set
        {
            Text = (string)value;
        }
    }

    /// <summary>
    /// Type is copied first, then the text. ID 7 reads it from an ObjectCell and ID 10 from another
    /// StringVariant; any other ID throws after Type has already changed.
    /// </summary>
    public override ValueBase Assign(ValueBase settings)
    {
        Type = settings.Type;
        int iD = settings.ID;
        bool flag = iD != 7;
        if (!flag)
        {
            Text = (string)((ObjectCell)settings).GetValue();
        }
        else
        {
            bool flag2 = iD != 10;
            if (flag2)
            {
                throw new ArgumentOutOfRangeException();
            }
            Text = ((StringVariant)settings).Text;
        }
        return this;
    }

    public override ValueBase Clone()
    {
        StringVariant stringVariant = new StringVariant();
        stringVariant.Text = str;
        stringVariant.Type = Type;
        return stringVariant;
    }
}
