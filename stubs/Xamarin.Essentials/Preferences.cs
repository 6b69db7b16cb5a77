// Stands in for Xamarin.Essentials.Preferences: a key-value store kept in memory and, when the host sets
// StorageFile, loaded from and saved to that JSON file (so a second start finds what the first one kept).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly KeyValueFile store = new KeyValueFile();

        public static string StorageFile
        {
            get => store.File;
            set => store.File = value;
        }

        public static void Clear() => store.Clear();

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, s => s);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        public static void Set(string key, string value) => store.Set(key, value);
        public static void Set(string key, bool value) => store.Set(key, value.ToString());
        public static void Set(string key, int value) => store.Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, DateTime value) => store.Set(key, value.ToString("o", CultureInfo.InvariantCulture));

        static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            var s = store.Get(key);
            return s != null ? parse(s) : defaultValue;
        }
    }

    /// <summary>Strings by key, in memory and, once File is set, loaded from and saved to that JSON file
    /// (Preferences and SecureStorage each keep one).</summary>
    internal sealed class KeyValueFile
    {
        readonly object gate = new object();
        Dictionary<string, string> values = new Dictionary<string, string>();
        string file;

        public string File
        {
            get => file;
            set
            {
                lock (gate)
                {
                    file = value;
                    values = value != null && System.IO.File.Exists(value)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(value)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
            }
        }

        /// <summary>The value kept under the key, or null.</summary>
        public string Get(string key)
        {
            lock (gate)
                return values.TryGetValue(key, out var s) ? s : null;
        }

        public void Set(string key, string value)
        {
            lock (gate)
            {
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Save();
            }
        }

        public void Clear()
        {
            lock (gate)
            {
                values.Clear();
                Save();
            }
        }

        void Save()
        {
            if (file == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            System.IO.File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
