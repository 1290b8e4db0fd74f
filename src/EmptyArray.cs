/// <summary>
/// Shares one zero-length array per element type, so callers can return an empty array without
/// allocating a new one each time.
/// </summary>
internal static class EmptyArray<T>
{
	public static readonly T[] Empty = new T[0];
}
