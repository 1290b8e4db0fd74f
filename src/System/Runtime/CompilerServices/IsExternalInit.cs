namespace System.Runtime.CompilerServices {
	/// <summary>
	///   Lets the compiler emit init-only setters (such as <c>Node.IsTreeRoot</c>) on .NET Framework.
	/// </summary>
	internal static class IsExternalInit {
	}
}
