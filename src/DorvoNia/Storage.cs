using System;
using System.Globalization;
using Microsoft.Win32;

namespace DorvoNia
{
    /// <summary>
    /// The program's stored settings, kept in the registry under one key of its own. Open returns
    /// 0 once the key is open; Value writes one setting; Write opens, writes and closes.
    /// </summary>
    public static class Save
    {
        internal const string KeyName = @"Software\MidaVex\LTE Analyzer";
        private static RegistryKey key;

        public static int Open()
        {
            key = Registry.CurrentUser.CreateSubKey(KeyName);
            return key == null ? -1 : 0;
        }

        public static void Value<T>(string name, T value)
        {
            key.SetValue(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public static void Close()
        {
            key.Close();
            key = null;
        }

        public static void Write<T>(string name, T value)
        {
            if (Open() == 0)
            {
                Value(name, value);
                Close();
            }
        }
    }

    /// <summary>
    /// Reads what Save stored; a value that is absent reads as the given default.
    /// </summary>
    public static class Restore
    {
        private static RegistryKey key;

        public static int Open()
        {
            key = Registry.CurrentUser.CreateSubKey(Save.KeyName);
            return key == null ? -1 : 0;
        }

        public static T Value<T>(string name, T dflt)
        {
            object stored = key.GetValue(name);
            if (stored == null)
                return dflt;
            return (T)Convert.ChangeType(stored, typeof(T), CultureInfo.InvariantCulture);
        }

        public static void Close()
        {
            key.Close();
            key = null;
        }

        public static T Read<T>(string name, T dflt)
        {
            T ret = dflt;
            if (Open() == 0)
            {
                ret = Value(name, dflt);
                Close();
            }
            return ret;
        }
    }
}
