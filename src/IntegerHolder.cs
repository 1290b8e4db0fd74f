/// <summary>
/// Mutable reference box for one int, which is zero until set.
/// </summary>
internal sealed class IntegerHolder
{
    private int number = 0;

    public int Value
    {
        get
        {
            return number;
        }
        set
        {
            number = value;
        }
    }
}
