/*
 * Answers environment queries through helpers that each pack their arguments into an object array
 * and hand them, with a fixed key string, to the invoker returned by
 * EmbeddedResources2.GetRenderer together with EmbeddedResources2.GetResourceStream. The untyped
 * result is then cast to the method's return type. CurrentDomainNameMatches is the one check done
 * directly, comparing the current AppDomain's friendly name without regard to case.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

internal static class EnvironmentHelper
{
    internal static bool CurrentDomainNameMatches()
    {
        return string.Equals(AppDomain.CurrentDomain.FriendlyName, "FlexibleTreeViewVisualStudio.exe", StringComparison.InvariantCultureIgnoreCase);
    }

    internal static string GetConfigString()
    {
		// No arguments are passed, and the result is cast to string.
		return (string)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "eST2BBPD2_", null);
	}

	internal static bool IsExcludedFrame(StackFrame[] callStack, string frameworkNameSpaceCheck)
	{
		object[] arguments = new object[] { callStack, frameworkNameSpaceCheck };
		// The call stack and the namespace string go in that order, and the result is unboxed to
		// bool.
		return (bool)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "(N\"&.BPD2b", arguments);
	}

	internal static Hashtable ReadTableFromStream(Stream stream, string version)
	{
		object[] arguments = new object[] { stream, version };
		return (Hashtable)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "/8]9CBPD2u", arguments);
	}

	public static DateTime NormalizeDate(this DateTime time)
	{
		object[] arguments = new object[] { time };
		// Exposed as an extension on DateTime; the result is unboxed back to DateTime.
		return (DateTime)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "4)JkRBPD3&", arguments);
	}

    public static DateTime AdjustDate(this DateTime time)
    {
		object[] arguments = new object[] { time };
		return (DateTime)EmbeddedResources2.GetRenderer().Invoke(EmbeddedResources2.GetResourceStream(), "->dX=BPD5?", arguments);
    }
}
