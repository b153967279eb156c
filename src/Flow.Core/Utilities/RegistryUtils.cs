/*
 * Offers static helpers that open a registry hive, read or write one DWORD value, and dispose the
 * keys they open.
 */
using Microsoft.Win32;

namespace Flow.Core.Utilities
{
    /// <summary>
    /// Reads and writes DWORD values of the registry.
    /// </summary>
    public static class RegistryUtils
    {
        public static bool IsAvailable()
        {
            try
            {
                // Opening and disposing the current user's hive is the whole test. Any exception
                // gives false.
                using (RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false, leaving value alone, when the key or the value is missing.
        /// </summary>
        public static bool ReadInt32(RegistryHive hive, string key, string name, ref int value)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey subKey = baseKey.OpenSubKey(key))
            {
                // OpenSubKey returns null for a missing key, so a missing key and a missing value
                // both end here as null.
                object stored = subKey?.GetValue(name);
                if (stored == null)
                {
                    return false;
                }
                // A stored value of another type throws InvalidCastException here instead of
                // returning false.
                value = (int)stored;
                return true;
            }
        }

        public static void WriteInt32(RegistryHive hive, string key, string name, int value)
        {
            // CreateSubKey creates any missing keys in the path and opens the last one for
            // writing.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey subKey = baseKey.CreateSubKey(key))
            {
                subKey.SetValue(name, value, RegistryValueKind.DWord);
            }
        }
    }
}
