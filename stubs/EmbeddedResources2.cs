// STAND-IN for the obfuscator's embedded method interpreter (EmbeddedResources2 / MethodInterpreter).
// In the shipped assembly the licensing bodies (ServiceLicenseProvider, RegistryAccessor, EntryWriter,
// EnvironmentHelper, ...) run as interpreted code read from an embedded resource; that code is not in the
// repository. This stand-in does not run anything: it REFUSES every licence call. No key is found, read,
// checked or stored, nothing is ever activated; the licence answers are the "not licensed" ones, so the
// control runs as an unactivated trial (IsTrial() && !IsActivated: the trial text is painted). Every other
// interpreted body throws NotSupportedException.
using System;
using System.ComponentModel;
using System.IO;

internal static class EmbeddedResources2
{
	private static readonly MethodInterpreter renderer = new MethodInterpreter();

	internal static MethodInterpreter GetRenderer()
	{
		return renderer;
	}

	/// <summary>The interpreted code resource; it is not in the repository, so the stream is empty.</summary>
	internal static Stream GetResourceStream()
	{
		return Stream.Null;
	}
}

internal sealed class MethodInterpreter
{
	// Entry points of ServiceLicenseProvider (see src/ServiceLicenseProvider.cs).
	private const string GetLicenseId = "!c;gnBPD38";
	private const string CreateLicenseId = "UMXmeBPD2g";
	private const string ResolveLicenseId = "ib`ROBPD2^";
	private const string IsValidContextId = "!,ZUlBPD5X";
	private const string ParseLicenseId = "eno;CBPD2a";
	private const string FindLicenseId = "8Sr?`BPD3'";
	private const string IsLicensedId = ":2OleBPD33";
	private const string CheckLicenseId = "9l4cdBPD3j";
	private const string GetLicenseFlagsId = "I;Nk?BPD3W";
	private const string IsValidId = "V/:*gBPD3G";
	private const string CheckExpiryId = "eST2BBPD3l";

	/// <summary>Runs the interpreted body <paramref name="methodId" /> and returns its result.</summary>
	internal object Invoke(Stream code, string methodId, object[] args)
	{
		switch (methodId)
		{
		case GetLicenseId:
		case CreateLicenseId:
		case ResolveLicenseId:
			// No licence key: the only licence there is is the unactivated trial.
			return AboutInfo.CreateTrial();
		case ParseLicenseId:
		case FindLicenseId:
			// No key text is accepted and no stored licence is found.
			return null;
		case IsValidContextId:
		case IsLicensedId:
		case CheckLicenseId:
		case IsValidId:
		case CheckExpiryId:
			return false;
		case GetLicenseFlagsId:
			return 0u;
		default:
			throw Refuse(methodId);
		}
	}

	/// <summary>Runs the interpreted body <paramref name="methodId" /> that returns nothing.</summary>
	internal void Execute(Stream code, string methodId, object[] args)
	{
		throw Refuse(methodId);
	}

	/// <summary>Same as <see cref="Execute" /> (the form EntryWriter calls).</summary>
	internal void Run(Stream code, string methodId, object[] args)
	{
		Execute(code, methodId, args);
	}

	private static Exception Refuse(string methodId)
	{
		return new NotSupportedException("The interpreted licensing code (" + methodId + ") is not part of this build; licensing is refused.");
	}
}

/// <summary>
///   STAND-IN for the licence text codec whose bodies are interpreted code (not in the repository): it refuses.
/// </summary>
internal sealed class DefaultLicenseReader : ITextCodec
{
	public string Encode(string text)
	{
		throw new NotSupportedException("The licence codec is not part of this build.");
	}

	public string Decode(string text)
	{
		throw new NotSupportedException("The licence codec is not part of this build.");
	}

	public string Escape(string text)
	{
		throw new NotSupportedException("The licence codec is not part of this build.");
	}
}
