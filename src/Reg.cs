using Microsoft.Win32;

namespace ZalraDex
{
    /// <summary>
    /// Reads and writes the program's values in the Windows registry.
    /// </summary>
    internal static class Reg
    {
        internal enum Hive
        {
            CurrentUser
        }

        internal static bool IsValueSet(Hive hive, string path, string name)
        {
            using (RegistryKey key = Root(hive).OpenSubKey(path))
            {
                return key?.GetValue(name) != null;
            }
        }

        internal static bool IsValueSet(Hive hive, string path, string name, object value)
        {
            using (RegistryKey key = Root(hive).OpenSubKey(path))
            {
                return value.Equals(key?.GetValue(name));
            }
        }

        internal static bool IsPathSet(Hive hive, string path)
        {
            using (RegistryKey key = Root(hive).OpenSubKey(path))
            {
                return key != null;
            }
        }

        /// <summary>
        /// Stores a string as a string, an int as a DWord and a byte[] as binary, creating the key when needed.
        /// </summary>
        internal static void SetValue(Hive hive, string path, string name, object value)
        {
            using (RegistryKey key = Root(hive).CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }

        internal static string GetValueString(Hive hive, string path, string name)
        {
            using (RegistryKey key = Root(hive).OpenSubKey(path))
            {
                return key?.GetValue(name) as string ?? string.Empty;
            }
        }

        internal static int GetValueDWord(Hive hive, string path, string name)
        {
            using (RegistryKey key = Root(hive).OpenSubKey(path))
            {
                return key?.GetValue(name) is int value ? value : 0;
            }
        }

        /// <summary>
        /// Returns true when the value was there and is gone.
        /// </summary>
        internal static bool DeleteValue(Hive hive, string path, string name)
        {
            using (RegistryKey key = Root(hive).OpenSubKey(path, true))
            {
                if (key?.GetValue(name) == null)
                {
                    return false;
                }

                key.DeleteValue(name);
                return key.GetValue(name) == null;
            }
        }

        private static RegistryKey Root(Hive hive)
        {
            /* CurrentUser is the only hive the program uses */
            return Registry.CurrentUser;
        }
    }
}
