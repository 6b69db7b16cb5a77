/*
 * Walks the sign-in page end to end on a driven phone. The typed password reaches the page's view
 * model through its binding, and the background changes when the theme changes. Its texts follow
 * the saved language after a restart, and its forgot-password handler opens the reset page.
 */
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace WelnoLin.Tests
{
    /// <summary>The stand-in platform the jobs rest on: a first-commit XAML page (LoginPage) loaded through the
    /// generated InitializeComponent, with its TwoWay binding, DynamicResource, x:Static texts and handlers.</summary>
    public class PlatformTests
    {
        [Fact]
        public void LoginPageBindsFollowsTheThemeSpeaksBothLanguagesAndWiresItsHandlers()
        {
            using (var shop = Shop.Open())
            {
                // Settings are written on the UI thread through Ui, and Start then reopens the app
                // on the same data folder, so the new launch skips the first-launch pages.
                shop.Phone.Ui(() => Settings.FirstLaunch = false);
                shop.Start();
                shop.Phone.Tap("SigninButton");
                Assert.Contains("[page] LoginPage", shop.Show());
                Assert.Contains("تسجيل الدخول", shop.Show());

                shop.Phone.Type("passentry", "abc123");
                Assert.Equal("abc123", shop.Phone.Ui(() => ((LoginPageViewModel)Application.Current.TopPage.BindingContext).Pass));

                var dark = shop.Phone.Ui(() => Application.Current.TopPage.BackgroundColor);
                shop.Phone.Ui(() => ThemeManager.ChangeTheme(ThemeManager.Themes.White));
                Assert.NotEqual(dark, shop.Phone.Ui(() => Application.Current.TopPage.BackgroundColor));

                // Taps by the localized resource text, so the tap works in whichever language is
                // current.
                shop.Phone.Tap(shop.Phone.Ui(() => AppResources.ForgotPass));
                Assert.Contains("[page] ResetPassword", shop.Show());

                shop.Phone.Ui(() => Settings.SelectLanguage = "en");
                shop.Start();
                shop.Phone.Tap("SigninButton");
                Assert.Contains("Sign in", shop.Show());
            }
        }
    }
}
