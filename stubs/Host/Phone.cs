// Stand-in for the phone itself: the driver that starts the app on one UI thread and plays a person's
// commands (show, tap, type, enter, pick, back, map, push, alert). The console host and the tests use it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using WelnoLin.DependencyServices;
using WelnoLin.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Host
{
    public sealed partial class Phone : IDisposable
    {
        /// <summary>After a command: how long the app must stay idle, how long "nothing queued" ends the wait
        /// although async-void operations are outstanding (the app's long Task.Delay timers), and the overall cap.</summary>
        public static TimeSpan Grace = TimeSpan.FromMilliseconds(100), Quiet = TimeSpan.FromSeconds(1.5), Cap = TimeSpan.FromSeconds(30);

        readonly UiThread _ui = new UiThread();
        readonly OutputTee _out;
        readonly TextWriter _consoleBefore;

        Phone()
        {
            _consoleBefore = Console.Out;
            _out = new OutputTee();
            Console.SetOut(_out);
            _ui.Crashed = e => Console.WriteLine("[crash] " + e);
            HttpWatch.Start();
            HttpWatch.Ended = _ui.Touch;
            // HttpClient starts and ends each request on pool threads: when waiting threads hold the pool (the driver's, a
            // test runner's), a new one comes only after ~0.5 s, past settle's grace, and a request would be missed
            System.Threading.ThreadPool.SetMinThreads(16, 16);
        }

        /// <summary>Plays the device: URLs, Preferences file, platform services, then creates and starts the app and settles.</summary>
        public static Phone Start(Func<Application> createApp, string apiUrl, string dataDir)
        {
            var phone = new Phone();
            try
            {
                Directory.CreateDirectory(dataDir);
                SetApiUrls(apiUrl);
                Preferences.StorageFile = Path.Combine(dataDir, "preferences.json");
                SecureStorage.StorageFile = Path.Combine(dataDir, "securestorage.json");
                DependencyService.RegisterSingleton<Toast>(new PhoneToast());
                DependencyService.RegisterSingleton<IEnvironment>(new PhoneEnvironment());
                Page.AlertShown += phone.PrintAlert;
                phone._ui.Invoke(() => createApp().SendStart());
                phone.Settle();
                phone._ui.Invoke(phone.ReportPopups);
                return phone;
            }
            catch
            {
                phone.Dispose();
                throw;
            }
        }

        /// <summary>APIServices.APIUrl from --api, and the map URL as scheme://host:port/app/map.json beside it.</summary>
        static void SetApiUrls(string apiUrl)
        {
            APIServices.APIUrl = apiUrl;
            APIServices.MapUrl = new Uri(apiUrl).GetLeftPart(UriPartial.Authority) + "/app/map.json";
        }

        void PrintAlert(PendingAlert alert) => Console.WriteLine("[alert] " + alert);

        /// <summary>Runs code on the UI thread (e.g. to read the app's state from a test), then settles.</summary>
        public T Ui<T>(Func<T> action)
        {
            var r = _ui.Invoke(action);
            Settle();
            return r;
        }

        public void Ui(Action action) => Ui<object>(() => { action(); return null; });

        public void Settle() => _ui.Settle(Grace, Quiet, Cap, () => Page.PendingAlerts.Count > 0);

        /// <summary>Everything printed (toasts, alerts, popups, the app's own lines) since the last call; clears it.</summary>
        public string TakeOutput() => _out.Take();

        /// <summary>Runs one command line as the console host does and returns what it printed.</summary>
        public string Run(string line)
        {
            var parts = (line ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts.Length > 0 ? parts[0].ToLowerInvariant() : "", rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (cmd)
                {
                    case "": break;
                    case "show": Console.Write(Show()); break;
                    case "tap": Tap(rest); break;
                    case "type": Type(Head(ref rest), rest); break;
                    case "enter": Enter(rest); break;
                    case "pick": Pick(Head(ref rest), rest); break;
                    case "back": Back(); break;
                    case "scroll": Scroll(rest); break;
                    case "map": Map(Number(Head(ref rest)), Number(rest)); break;
                    case "push": Push(Head(ref rest), rest); break;
                    case "alert" when rest == "yes" || rest == "no": Alert(rest == "yes"); break;
                    case "quit": break;
                    default: Console.WriteLine("[error] commands: show, tap <name|text|#n>, type <name|#n> <text>, enter <name|#n>, pick <name|#n> <item>, back, scroll <list>, map <lat> <lon>, push <title> <body>, alert yes|no, quit"); break;
                }
            }
            catch (PhoneException e)
            {
                Console.WriteLine("[error] " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("[crash] " + e);
            }
            return TakeOutput();
        }

        /// <summary>First word of <paramref name="rest"/> (or a "quoted phrase"), leaving the remainder.</summary>
        static string Head(ref string rest)
        {
            int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
            if (rest.Length == 0 || (rest[0] == '"' && end < 0))
                throw new PhoneException("missing argument");
            if (end < 0)
                end = rest.Length;
            var head = rest[0] == '"' ? rest.Substring(1, end - 1) : rest.Substring(0, end);
            rest = end + 1 < rest.Length ? rest.Substring(end + 1).Trim() : "";
            return head;
        }

        static double Number(string s) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : throw new PhoneException("not a number: " + s);

        /// <summary>Closes what the app left open (alerts, popups), forgets the app and stops the UI thread.</summary>
        public void Dispose()
        {
            Page.AlertShown -= PrintAlert;
            try
            {
                _ui.Invoke(() =>
                {
                    foreach (var a in Page.PendingAlerts)
                        a.Answer(false);
                    foreach (var p in Popup.OpenPopups.ToList())
                        p.Dismiss(null);
                    Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Reset();
                    Application.Current = null;
                    Application.SyncContext = null;
                });
            }
            finally
            {
                _ui.Dispose();
                Console.SetOut(_consoleBefore);
            }
        }

        sealed class PhoneToast : Toast
        {
            public void Show(string message) => Console.WriteLine("[toast] " + message);
        }

        sealed class PhoneEnvironment : IEnvironment
        {
            public void SetStatusBarColor(Color color, bool darkStatusBarTint) =>
                Console.WriteLine("[statusbar] " + color.ToHex() + (darkStatusBarTint ? " dark tint" : " light tint"));
        }
    }

    /// <summary>A command the phone cannot play (nothing matches, nothing to type into ...).</summary>
    public sealed class PhoneException : Exception
    {
        public PhoneException(string message) : base(message) { }
    }
}
