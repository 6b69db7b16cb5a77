using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace WelnoLin.Tests
{
    /// <summary>One test's world: the shop server in-process on a free port with fresh data, and the phone
    /// (the host's driver) running the app against it with a fresh data folder.</summary>
    public sealed class Shop : IDisposable
    {
        public WebApplication Server { get; private set; }
        public Phone Phone { get; private set; }
        /// <summary>
        /// A new folder per instance, so tests running side by side never share preferences or
        /// caches.
        /// </summary>
        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "welnolin-test-" + Guid.NewGuid().ToString("N"));
        public string ApiUrl { get; private set; }

        /// <summary>A fresh phone; signedIn: the phone already keeps the session of the server's seeded
        /// customer (0991000001 / secret1, confirmed), past the first-launch pages, in English.</summary>
        public static Shop Open(bool signedIn = false, Action<JObject> change = null)
        {
            var shop = new Shop();
            // Port 0 lets the system pick a free port; the address actually bound is read back
            // from Server.Urls on the next line.
            shop.Server = ShopServer.Server.StartAsync("http://127.0.0.1:0", null, change).GetAwaiter().GetResult();
            // TrimEnd keeps the joined URL from getting a double slash.
            shop.ApiUrl = shop.Server.Urls.First().TrimEnd('/') + "/api/Cleints/Cleints/";
            if (signedIn)
            {
                // The files must be written before Start, so that the app's very first launch
                // already reads a signed-in, confirmed, English state.
                Directory.CreateDirectory(shop.DataDir);
                File.WriteAllText(Path.Combine(shop.DataDir, "preferences.json"), new JObject
                {
                    ["FirstLaunch"] = "False", ["SelectLanguage"] = "en", ["IsLogin"] = "True", ["IsConfirm"] = "True",
                    ["PhoneNumber"] = "0991000001",
                }.ToString());
                File.WriteAllText(Path.Combine(shop.DataDir, "securestorage.json"), new JObject { ["Password"] = "secret1" }.ToString());
            }
            shop.Start();
            return shop;
        }

        /// <summary>Starts the app (again) on the same data folder, as a phone does after it was closed.</summary>
        public void Start()
        {
            // The old phone is closed first because the new one reuses the same DataDir, which is
            // what makes this a restart rather than a fresh install.
            Phone?.Dispose();
            Phone = Phone.Start(() => new App(), ApiUrl, DataDir);
        }

        public string SmsCode(string phone) => Server.Services.GetRequiredService<ShopServer.Shop>().SmsCode(phone);

        public string Show() => Phone.Show();

        /// <summary>Taps the Profile tab (it has no title, so by its number on the screen).</summary>
        public void OpenProfileTab() =>
            Phone.Tap("#" + Regex.Matches(Show(), @"#(\d+) ProfilePage\s*$", RegexOptions.Multiline).Last().Groups[1].Value);

        public void Dispose()
        {
            Phone?.Dispose();
            Server?.StopAsync().GetAwaiter().GetResult();
            // DirectoryNotFoundException is an IOException, so a folder that was never created is
            // ignored here too.
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
