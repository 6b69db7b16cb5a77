// Stands in for Xamarin.Essentials.SecureStorage: the device's key store for secrets, kept in memory and, when the
// host sets StorageFile, in that JSON file (apart from the Preferences file, as the device keeps them apart).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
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
                    values = Preferences.Load(value);
                }
            }
        }

        /// <summary>The value kept under the key, or null.</summary>
        public static Task<string> GetAsync(string key)
        {
            lock (gate)
                return Task.FromResult(values.TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (gate)
            {
                values[key] = value;
                Preferences.Save(storageFile, values);
            }
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            lock (gate)
            {
                values.Clear();
                Preferences.Save(storageFile, values);
            }
        }
    }
}
