// Stands in for Xamarin.Essentials.SecureStorage: the device's key store for secrets, kept in memory and, when the
// host sets StorageFile, in that JSON file (apart from the Preferences file, as the device keeps them apart).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly KeyValueFile store = new KeyValueFile();

        public static string StorageFile
        {
            set => store.File = value;
        }

        /// <summary>The value kept under the key, or null.</summary>
        public static Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));

        /// <summary>
        /// A null value removes the key; Xamarin.Essentials throws.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            store.Set(key, value);
            return Task.CompletedTask;
        }

        public static void RemoveAll() => store.Clear();
    }
}
