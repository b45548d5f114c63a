/*
 * Reads a registry value, returning null when the key or the value is absent.
 */
using Microsoft.Win32;

namespace Jalmenex.Configuration
{
    public static class RegistryExtensions
    {
        public static object GetRegValue(RegistryView view, string regPath, string valueName = "", RegistryHive hive = RegistryHive.LocalMachine)
        {
            RegistryKey localMachine = RegistryKey.OpenBaseKey(hive, view);
            RegistryKey regKey = localMachine?.OpenSubKey(regPath);
            // An empty valueName reads the key's default (unnamed) value.
            return regKey?.GetValue(valueName);
        }

        public static object GetRegValue(string regPath, string valueName = "", RegistryHive hive = RegistryHive.LocalMachine)
        {
            // Tries the 64-bit view first and falls back to the 32-bit view only when that yields
            // null.
            object value = GetRegValue(RegistryView.Registry64, regPath, valueName, hive) ?? GetRegValue(RegistryView.Registry32, regPath, valueName, hive);
            return value;
        }
    }
}
