/*
 * Checks where the app starts. A fresh data folder opens the language page in Arabic, right to
 * left, and saved settings open the main page. Signing in with an unconfirmed number leads to the
 * SMS code step, which survives a restart until the server's code is entered and the tabs take
 * over.
 */
using WelnoLin.Helpers;
using Xamarin.Forms;
using Xunit;

namespace WelnoLin.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheLanguagePageInArabicRightToLeft()
        {
            using (var shop = Shop.Open())
            {
                var screen = shop.Show();
                Assert.Contains("[page] SelectLangPage", screen);
                Assert.Contains("اختر لغتك", screen);
                Assert.Equal(FlowDirection.RightToLeft, shop.Phone.Ui(() => Application.Current.MainPage.FlowDirection));
            }
        }

        [Fact]
        public void SignedInStartGoesToTheSmsCodeStepUntilConfirmedThenToTheTabs()
        {
            // The change hook marks the seeded customer's number unconfirmed before the server
            // starts.
            using (var shop = Shop.Open(change: d => d["Users"][0]["PhoneNumberConfirmed"] = false))
            {
                shop.Phone.Ui(() => { Settings.FirstLaunch = false; Settings.SelectLanguage = "en"; Settings.SelectedTheme = 1; });
                shop.Start();
                Assert.Contains("[page] MainPage", shop.Show());
                Assert.Equal(FlowDirection.LeftToRight, shop.Phone.Ui(() => Application.Current.MainPage.FlowDirection));
                // Theme 1 shows in the status-bar line of the phone's output.
                Assert.Contains("[statusbar] #FFF4F4F6", shop.Phone.TakeOutput());
                shop.Phone.Tap("SigninButton");
                shop.Phone.Type("Phone number", "0991000001");
                shop.Phone.Type("passentry", "secret1");
                shop.Phone.Tap("ButtonWithSpinner");
                Assert.Contains("PINView1", shop.Show());

                shop.Start();
                // After a restart the app returns to the code step, not the sign-in page.
                Assert.Contains("PINView1", shop.Show());
                shop.Phone.Tap("Resend the code");
                // SmsCode reads the code the server last issued for the number.
                shop.Phone.Type("PINView1", shop.SmsCode("0991000001"));
                Assert.Contains("[tabs]", shop.Show());

                shop.Start();
                var screen = shop.Show();
                Assert.Contains("[tabs]", screen);
                Assert.Contains("HomePage", screen);
                Assert.True(shop.Phone.Ui(() => Settings.IsLogin && Settings.IsConfirm));
            }
        }
    }
}
