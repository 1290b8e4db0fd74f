using QuataVik.FlexibleTreeView.Interface;
using System.Security.Cryptography;

internal interface IRegistryAccess
{
	string ReadValue(RegistryHive hive, string keyPath, string valueName);

	IRegistryKey ReadValueOrDefault(RegistryHive hive, string keyPath, object defaultValue, string valueName);

	IRegistryKey ReadValue(RegistryHive hive, string keyPath);

	IRegistryKey OpenSubKey(RegistryHive hive, string keyPath, string valueName);

	IRegistryKey OpenSubKey(RegistryHive hive, string keyPath);
}
