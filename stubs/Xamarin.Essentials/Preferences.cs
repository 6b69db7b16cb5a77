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
        static readonly object gate = new object();
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string storageFile;

        public static string StorageFile
        {
            get => storageFile;
            set
            {
                lock (gate)
                {
                    storageFile = value;
                    values = Load(value);
                }
            }
        }

        public static void Clear()
        {
            lock (gate)
            {
                values.Clear();
                Save();
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, s => s);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value.ToString());
        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, DateTime value) => Write(key, value.ToString("o", CultureInfo.InvariantCulture));

        static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (gate)
                return values.TryGetValue(key, out var s) && s != null ? parse(s) : defaultValue;
        }

        static void Write(string key, string value)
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

        static void Save() => Save(storageFile, values);

        /// <summary>The values kept in a JSON file (none when there is no file); SecureStorage keeps its own file the same way.</summary>
        internal static Dictionary<string, string> Load(string file) =>
            file != null && File.Exists(file)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();

        internal static void Save(string file, Dictionary<string, string> values)
        {
            if (file == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
