/// <summary>
/// Holds a minimum and maximum integer, and as a ByteSource always reports 3 as its next byte.
/// </summary>
internal sealed class IntRange : ByteSource
{
    private int minimum;
    private int maximum;

    public int Minimum() { return minimum; }

    public void Minimum(int value) { minimum = value; }

    public int Maximum() { return maximum; }

    public void Maximum(int value) { maximum = value; }

    public override byte NextByte { get { return 3; } }
}
