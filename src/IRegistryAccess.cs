using Microsoft.Win32;
using System.Security.Cryptography;

/// <summary>
/// Internal registry reading contract keyed by hive and key path: one overload returns a value as a
/// string, and the others return RegistryKey objects, one of them taking a default value.
/// </summary>
internal interface IRegistryAccess
{
	string ReadValue(RegistryHive hive, string keyPath, string valueName);

	RegistryKey ReadValueOrDefault(RegistryHive hive, string keyPath, object defaultValue, string valueName);

	RegistryKey ReadValue(RegistryHive hive, string keyPath);

	RegistryKey OpenSubKey(RegistryHive hive, string keyPath, string valueName);

	RegistryKey OpenSubKey(RegistryHive hive, string keyPath);
}
