namespace QuataVik.FlexibleTreeView
{
	using System.Collections.Generic;

	/// <summary>
	/// Looks up the library's messages by their resource name.
	/// </summary>
	internal static class Localizer
	{
		private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
		{
			{ "Err_TreeviewAlreadyDisposed", "The FlexibleTreeView has already been disposed." },
		};

		/// <summary>
		/// Gets the message of the given resource name; the name itself when no message has that name.
		/// </summary>
		internal static string GetString(string name)
		{
			string text;
			// A null or unknown name returns the name itself, so a missing message shows its key
			// instead of failing.
			if (name != null && strings.TryGetValue(name, out text))
				return text;
			return name;
		}
	}
}
