/*
 * Computes two flags once, in the static constructor, and the getters return the cached values.
 * The first is whether the OS is NT-based at version 6.0 or later. Only when it is, the second is
 * computed through HasUserSession, and any exception there leaves it false.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal static class WindowsVersionInfo
{
	private static readonly bool isModernWindows;

	private static readonly bool isRemoteSession;

	static WindowsVersionInfo()
	{
		OperatingSystem osVersion = Environment.OSVersion;
		isModernWindows = osVersion.Platform == PlatformID.Win32NT && osVersion.Version >= new Version(6, 0);
		if (!IsModernWindows())
		{
			return;
		}
		try
		{
			isRemoteSession = HasUserSession(osVersion);
		}
		catch
		{
			isRemoteSession = false;
		}
	}

	public static bool IsModernWindows()
	{
		return isModernWindows;
	}

	public static bool IsRemoteSession()
	{
		return isRemoteSession;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool HasUserSession(OperatingSystem osVersion)
	{
		// Returns false only on NT below 6.2.9200 when the current process runs in session 0. On
		// later versions it returns true without inspecting the process.
		if (osVersion.Platform == PlatformID.Win32NT && osVersion.Version < new Version(6, 2, 9200))
		{
			using (Process currentProcess = Process.GetCurrentProcess())
			{
				if (currentProcess.SessionId == 0)
				{
					return false;
				}
			}
		}
		return true;
	}
}
