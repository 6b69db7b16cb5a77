/*
 * Applies the stored theme and language when the app is constructed, picks the first page, and
 * wires push notification events when the app starts. The constructor sets the culture before
 * calling Launch, which assigns MainPage from the login, confirmation and first-launch settings.
 * The flow direction is set only after Launch, because MainPage has no page until then. OnStart
 * resends a refreshed token for logged-in users and passes each received push's title and body to
 * Notifications.Show.
 */
using Plugin.FirebasePushNotification;
using System;
using System.Globalization;
using System.Threading;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Services;
using WelnoLin.Views;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages;
using Plugin.LocalNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace WelnoLin
{
    public partial class App : Xamarin.Forms.Application
    {
        protected override void OnStart()
        {
            base.OnStart();

            // The token is sent only while Settings.IsLogin is true, so a token refreshed while
            // logged out is not sent by this handler.
            CrossFirebasePushNotification.Current.OnTokenRefresh += async (s, p) =>
            {
                if (Settings.IsLogin)
                {
                    await APIServices.SendNotiToken();
                }
            };
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                // A missing key gives an empty string, while a key whose value is null gives null.
                Notifications.Show(p.Data.TryGetValue("title", out var title) ? title?.ToString() : "", p.Data.TryGetValue("body", out var body) ? body?.ToString() : "");
            };
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                foreach (var data in p.Data)
                {
                }
            };
        }

        protected override void OnSleep()
        {
            base.OnSleep();
        }
        private void Launch()
        {
            // The guest flag is cleared on every launch before the route is chosen.
            Settings.IsGuest = false;
            if (Settings.IsLogin)
            {
                // A logged-in user who is not confirmed lands on RegisterPage(true), inside a
                // navigation page with its bar hidden.
                if (!Settings.IsConfirm)
                {
                    var homeTabbedPage = new HomeTabbedPage();
                    var registerPage = new NavigationPage(new RegisterPage(true));
                    NavigationPage.SetHasNavigationBar(registerPage, false);
                    NavigationPage.SetHasNavigationBar(homeTabbedPage, false);
                    MainPage = registerPage;
                    return;
                }
                var homeTabbedPage3 = new HomeTabbedPage();
                // A confirmed user gets a HomeTabbedPage wrapped in a navigation page with its bar
                // hidden.
                var mainPage3 = new NavigationPage(new HomeTabbedPage());
                NavigationPage.SetHasNavigationBar(mainPage3, false);
                NavigationPage.SetHasNavigationBar(homeTabbedPage3, false);
                MainPage = mainPage3;
                return;
            }
            else
            {

                // On a first launch while logged out, SelectLangPage is shown with "ar" and no
                // navigation wrapper; later launches get MainPage wrapped in a navigation page.
                if (Settings.FirstLaunch)
                {
                    MainPage = new SelectLangPage("ar");
                    return;
                }

                var homeTabbedPage2 = new HomeTabbedPage();
                var mainPage = new NavigationPage(new MainPage());
                NavigationPage.SetHasNavigationBar(mainPage, false);
                NavigationPage.SetHasNavigationBar(homeTabbedPage2, false);
                MainPage = mainPage;
            }

        }
        public App()
        {
            InitializeComponent();
            // A stored theme of 0 selects Dark, and any other value selects White.
            if (Settings.SelectedTheme == 0)
            {
                ThemeManager.ChangeTheme(ThemeManager.Themes.Dark);
            }
            else
            {
                ThemeManager.ChangeTheme(ThemeManager.Themes.White);
            }

            FlowListView.Init();
            Device.SetFlags(new[] { "SwipeView_Experimental", "DragAndDrop_Experimental", "Shapes_Experimental" });


            // Both branches set the thread UI culture and AppResources to the stored code, so
            // localized strings resolve in that language.
            if (Settings.SelectLanguage == "en")
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                AppResources.Culture = new CultureInfo("en");
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.SelectLanguage);
                AppResources.Culture = new CultureInfo(Settings.SelectLanguage);
            }

            Launch();

            // Only "ar" gives right-to-left, and every other language code gives left-to-right.
            Xamarin.Forms.Application.Current.MainPage.FlowDirection = Settings.SelectLanguage == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }


    }
}
