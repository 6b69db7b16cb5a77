/*
 * Drives the app through a simulated phone against a test server to check the account flows:
 * language choice, first-launch slides, sign in, guest mode, sign up with an SMS code, password
 * reset, session expiry, the update page and push notifications. Each test opens a Shop and acts
 * through shop.Phone with Tap, Type, Pick and Enter. It then checks three things: the screen dump
 * from shop.Show(), the output lines drained by TakeOutput, and the app's Settings. Settings are
 * read and written only inside Phone.Ui calls. SignedOut and Register are shared setup steps,
 * while Customer, Numbered and Frames read state back for the assertions.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification;
using WelnoLin.Helpers;
using Xamarin.Forms;
using Xunit;

namespace WelnoLin.Tests
{
    /// <summary>Jobs 2-11: language, first-launch slides, sign in, guest, register, SMS code, reset password,
    /// session expiry, update prompt, notifications.</summary>
    public class AccountTests
    {
        // A phone past the language and first-launch pages, signed out, in English: the app shows MainPage.
        static Shop SignedOut(Action<JObject> change = null)
        {
            // The optional change callback edits the server's seed data as a JObject before the
            // app starts, so a test can alter users or settings.
            var shop = Shop.Open(change: change);
            // Setting these flags before Start skips the language and slide pages, so Start opens
            // on MainPage in English.
            shop.Phone.Ui(() => { Settings.FirstLaunch = false; Settings.SelectLanguage = "en"; });
            shop.Start();
            return shop;
        }

        /// <summary>
        /// Reads the live user record held by the server, not a copy sent to the phone. It returns
        /// null when no user has that phone number, which the sign-up test relies on to show that
        /// no account was made.
        /// </summary>
        static ShopServer.User Customer(Shop shop, string phone) =>
            shop.Server.Services.GetRequiredService<ShopServer.Shop>().Data.Users.Find(u => u.PhoneNumber == phone);

        // "#n" of the first element of a type on the screen (for views without a name or text, e.g. ResetPassword's PIN view).
        static string Numbered(Shop shop, string type) =>
            shop.Show().Split('\n').Select(l => l.Trim().Split(' ')).First(w => w.Length > 1 && w[1] == type)[0];

        // The border colours of the frames of the page on top, in tree order.
        static Color[] Frames(Shop shop) =>
            shop.Phone.Ui(() => Application.Current.TopPage.Descendants().OfType<Frame>().Select(f => f.BorderColor).ToArray());

        /// <summary>
        /// Fills the sign-up form with valid values and submits it with Enter on the last field,
        /// which leaves the app on the SMS code step. Callers pass a phone number that is not
        /// already registered.
        /// </summary>
        static void Register(Shop shop, string phone)
        {
            shop.Phone.Tap("SignupButton");
            shop.Phone.Type("FirstNameEntry", "Rami");
            shop.Phone.Type("LastNameEntry", "Saleh");
            shop.Phone.Type("PhoneNumberEntry", phone);
            shop.Phone.Type("PassEntry", "secret9");
            shop.Phone.Type("PassConEntry", "secret9");
            shop.Phone.Enter("PassConEntry");
        }

        [Fact]
        public void ChoosingEnglishSwitchesTextsAndDirectionThenShowsTheSlides()
        {
            using (var shop = Shop.Open())
            {
                // Before any choice the first screen shows the default-language heading.
                Assert.Contains("اختر لغتك", shop.Show());
                shop.Phone.Pick("LangPicker", "English");
                var screen = shop.Show();
                Assert.Contains("Choose your language", screen);
                Assert.Contains("NextButton \"Next\"", screen);
                // Choosing English must also flip the page to left-to-right, not only swap the
                // texts.
                Assert.Equal(FlowDirection.LeftToRight, shop.Phone.Ui(() => Application.Current.MainPage.FlowDirection));
                // The choice is stored in Settings, so it survives a restart.
                Assert.Equal("en", shop.Phone.Ui(() => Settings.SelectLanguage));
                shop.Phone.Tap("NextButton");
                Assert.Contains("[page] FirstLaunchPage", shop.Show());
            }
        }

        [Fact]
        public void SlidesGoNextAndBackAndEndOnMainPageNeverShownAgain()
        {
            using (var shop = Shop.Open())
            {
                shop.Phone.Pick("LangPicker", "English");
                shop.Phone.Tap("NextButton");
                // The slides' Next is found by its text. After one step the second slide's text
                // shows, and Back returns to the first slide, whose text is checked next.
                shop.Phone.Tap("Next");
                Assert.Contains("Pick your products", shop.Show());
                shop.Phone.Tap("BackButton");
                Assert.Contains("Sign up", shop.Show());
                // Three Nexts from the first slide pass the last slide and land on MainPage.
                shop.Phone.Tap("Next");
                shop.Phone.Tap("Next");
                shop.Phone.Tap("Next");
                Assert.Contains("[page] MainPage", shop.Show());
                Assert.False(shop.Phone.Ui(() => Settings.FirstLaunch));
                // Restarting proves that FirstLaunch stayed false, because the slides do not come
                // back.
                shop.Start();
                Assert.Contains("[page] MainPage", shop.Show());
            }
        }

        [Fact]
        public void SignInMarksEmptyFieldsRefusesAWrongPasswordAndOpensTheTabs()
        {
            using (var shop = SignedOut())
            {
                shop.Phone.Tap("SigninButton");
                // Submitting with both fields empty turns both frames red and shows no popup.
                shop.Phone.Tap("ButtonWithSpinner");
                Assert.Equal(new[] { Color.Red, Color.Red }, Frames(shop));
                Assert.DoesNotContain("[popup]", shop.Phone.TakeOutput());

                // Entries are addressed by their visible text or by their name.
                shop.Phone.Type("Phone number", "0991000001");
                shop.Phone.Type("passentry", "wrong1");
                shop.Phone.Enter("passentry");
                Assert.Contains("[popup] MessageBox \"Wrong phone number or password\"", shop.Phone.TakeOutput());
                Assert.False(shop.Phone.Ui(() => Settings.IsLogin));
                // Dismisses the message box so that the next Enter acts on the form.
                shop.Phone.Tap("OK");

                shop.Phone.Type("passentry", "secret1");
                shop.Phone.Enter("passentry");
                Assert.Contains("[tabs]", shop.Show());
                Assert.Equal("0991000001", shop.Phone.Ui(() => Settings.IsLogin && Settings.IsConfirm ? Settings.PhoneNumber : null));
                // A successful sign in sends the phone's push token to the server, where it is
                // stored on the user as NotiToken.
                Assert.Equal(CrossFirebasePushNotification.Current.Token, Customer(shop, "0991000001").NotiToken);
                // the password and the push token stay out of the plain preferences file
                var preferences = System.IO.File.ReadAllText(System.IO.Path.Combine(shop.DataDir, "preferences.json"));
                Assert.DoesNotContain("secret1", preferences);
                Assert.DoesNotContain(CrossFirebasePushNotification.Current.Token, preferences);
            }
        }

        [Fact]
        public void GuestReachesHomeAndIsAskedToSignInToAddToTheBasket()
        {
            using (var shop = SignedOut())
            {
                shop.Phone.Tap("SigninButton");
                shop.Phone.Tap("Continue as guest");
                Assert.Contains("[page] HomePage", shop.Show());
                Assert.True(shop.Phone.Ui(() => Settings.IsGuest && !Settings.IsLogin));
                // A guest may open a product, but adding it to the basket asks for sign in. The
                // popup's Sign in button leads to LoginPage.
                shop.Phone.Tap("Tomato");
                shop.Phone.Tap("AddBasket");
                Assert.Contains("[popup] LoginRequest \"Please sign in first\"", shop.Phone.TakeOutput());
                shop.Phone.Tap("Sign in");
                Assert.Contains("[page] LoginPage", shop.Show());
            }
        }

        [Fact]
        public void RegisterRefusesBadInputAndAUsedPhoneThenGoesToTheSmsCodeStep()
        {
            using (var shop = SignedOut())
            {
                shop.Phone.Tap("SignupButton");
                // Submitting the empty form marks the first five frames red: the two names, the
                // phone and the two passwords.
                shop.Phone.Tap("ButtonWithSpinner");
                Assert.Equal(new[] { Color.Red, Color.Red, Color.Red, Color.Red, Color.Red }, Frames(shop).Take(5));

                shop.Phone.Type("FirstNameEntry", "Rami");
                shop.Phone.Type("LastNameEntry", "Saleh");
                shop.Phone.Type("PhoneNumberEntry", "12345");
                shop.Phone.Type("PassEntry", "secret9");
                shop.Phone.Type("PassConEntry", "secret9");
                shop.Phone.Tap("ButtonWithSpinner");
                // Frame 2 is the phone frame in tree order, so a five-digit number is refused
                // there.
                Assert.Equal(Color.Red, Frames(shop)[2]);
                shop.Phone.Type("PhoneNumberEntry", "0991000077");
                shop.Phone.Type("PassConEntry", "secret8");
                shop.Phone.Tap("ButtonWithSpinner");
                // Mismatched passwords are caught on the phone and shown as a toast.
                Assert.Contains("[toast] The passwords do not match", shop.Phone.TakeOutput());
                shop.Phone.Type("PassEntry", "abc");
                shop.Phone.Type("PassConEntry", "abc");
                shop.Phone.Tap("ButtonWithSpinner");
                Assert.Contains("[toast] The password must have at least 6 characters, with a lower-case letter", shop.Phone.TakeOutput());
                shop.Phone.Type("PassEntry", "123456");
                shop.Phone.Type("PassConEntry", "123456");
                shop.Phone.Tap("ButtonWithSpinner");
                // A six-digit password with no letter comes back as an alert prefixed "Sorry:".
                // Alert(true) closes it, and the null from Customer proves that no account was
                // created.
                Assert.Contains("[alert] Sorry: The password must have at least 6 characters, with a lower-case letter", shop.Phone.TakeOutput());
                shop.Phone.Alert(true);
                Assert.Null(Customer(shop, "0991000077"));

                // 0991000001 is the seeded customer, so the server reports this number as taken.
                shop.Phone.Type("PhoneNumberEntry", "0991000001");
                shop.Phone.Type("PassEntry", "secret9");
                shop.Phone.Type("PassConEntry", "secret9");
                shop.Phone.Tap("ButtonWithSpinner");
                Assert.Contains("[alert] Sorry: This phone number is already registered", shop.Phone.TakeOutput());
                shop.Phone.Alert(true);

                shop.Phone.Type("PhoneNumberEntry", "0991000077");
                shop.Phone.Tap("ButtonWithSpinner");
                var screen = shop.Show();
                Assert.Contains("Title \"Confirm your phone number\"", screen);
                Assert.Contains("PINView1", screen);
                // Sign up signs in at once but leaves IsConfirm false until the SMS code is
                // entered.
                Assert.True(shop.Phone.Ui(() => Settings.IsLogin && !Settings.IsConfirm && Settings.PhoneNumber == "0991000077"));
            }
        }

        [Fact]
        public void SmsCodeStepRefusesAWrongCodeResendsAndConfirms()
        {
            using (var shop = SignedOut())
            {
                Register(shop, "0991000077");
                // A wrong code shows an error on the page and leaves IsConfirm false.
                shop.Phone.Type("PINView1", "0000");
                Assert.Contains("The code is not valid", shop.Show());
                Assert.False(shop.Phone.Ui(() => Settings.IsConfirm));

                // Clears the earlier output so that the sms line matched next comes from the
                // resend.
                shop.Phone.TakeOutput();
                shop.Phone.Tap("Resend the code");
                // shop.SmsCode returns the code the server sent to that number, so the test can
                // type the real code.
                Assert.Contains("[sms] 0991000077 " + shop.SmsCode("0991000077"), shop.Phone.TakeOutput());
                // The resend link is gone after one use.
                Assert.DoesNotContain("Resend the code", shop.Show());
                shop.Phone.Type("PINView1", shop.SmsCode("0991000077"));
                Assert.Contains("[tabs]", shop.Show());
                Assert.True(shop.Phone.Ui(() => Settings.IsConfirm));
                Assert.True(Customer(shop, "0991000077").PhoneNumberConfirmed);
            }
        }

        [Fact]
        public void SmsCodeStepGoesBackToTheFormAndLogsOut()
        {
            using (var shop = SignedOut())
            {
                Register(shop, "0991000077");
                // Back returns to the filled form with no frame left red.
                shop.Phone.Tap("Back");
                var screen = shop.Show();
                Assert.Contains("Title \"Sign up\"", screen);
                Assert.Contains("PhoneNumberEntry text=\"0991000077\"", screen);
                Assert.DoesNotContain(Color.Red, Frames(shop));

                // Restarting while signed in but unconfirmed offers Log out. Logging out returns
                // to MainPage and clears IsLogin.
                shop.Start();
                shop.Phone.Tap("Log out");
                Assert.Contains("[page] MainPage", shop.Show());
                Assert.False(shop.Phone.Ui(() => Settings.IsLogin));
            }
        }

        [Fact]
        public void ResetPasswordRefusesAnUnknownPhoneAndAWrongCodeThenSignsIn()
        {
            using (var shop = SignedOut())
            {
                shop.Phone.Tap("SigninButton");
                shop.Phone.Tap("Forgot your password?");
                shop.Phone.Type("Phone number", "0991999999");
                shop.Phone.Tap("Next");
                Assert.Contains("[popup] MessageBox \"This phone number is not registered\"", shop.Phone.TakeOutput());
                shop.Phone.Tap("OK");

                shop.Phone.Type("Phone number", "0991000001");
                shop.Phone.Tap("Next");
                // The PIN view has no name or text, so its #n handle is read from the screen dump.
                var pin = Numbered(shop, "PINView");
                shop.Phone.Type(pin, "0000");
                Assert.Contains("The code is not valid", shop.Show());
                shop.Phone.Type(pin, shop.SmsCode("0991000001"));
                shop.Phone.Type("Password", "newpass1");
                shop.Phone.Type("Confirm password", "newpass1");
                shop.Phone.Tap("Next");
                Assert.Contains("[tabs]", shop.Show());
                // The reset signs the user in with the new password, both in the phone's Settings
                // and on the server record.
                Assert.Equal("newpass1", shop.Phone.Ui(() => Settings.IsLogin ? Settings.Password : null));
                Assert.Equal("newpass1", Customer(shop, "0991000001").Password);
            }
        }

        [Fact]
        public void A401ToASignedInCallEndsTheSession()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.OpenProfileTab();
                shop.Phone.Tap("My orders");
                // Changing the password on the server makes the app's next signed-in call fail
                // with a 401, because the stored password no longer matches.
                Customer(shop, "0991000001").Password = "changed1";
                shop.Phone.TakeOutput();
                // Opening order 1001 makes that call. The app must show the expiry message without
                // a crash, drop to MainPage without a spinner left on screen, and clear the stored
                // password.
                shop.Phone.Tap("1001");
                var output = shop.Phone.TakeOutput();
                Assert.Contains("[popup] MessageBox \"Your session has expired, please sign in again\"", output);
                Assert.DoesNotContain("[crash]", output);
                var screen = shop.Show();
                Assert.Contains("[page] MainPage", screen);
                Assert.DoesNotContain("ActivityIndicator", screen);
                Assert.False(shop.Phone.Ui(() => Settings.IsLogin));
                Assert.Equal("", shop.Phone.Ui(() => Settings.Password));
            }
            // a 401 to a caller that reads the answer (a new push token sent with an expired session)
            using (var shop = Shop.Open(signedIn: true))
            {
                Customer(shop, "0991000001").Password = "changed1";
                shop.Phone.TakeOutput();
                // A new token triggers a call whose answer the app reads. This path must also end
                // the session without a crash.
                shop.Phone.Ui(() => CrossFirebasePushNotification.Current.Token = "fcm-refreshed");
                Assert.DoesNotContain("[crash]", shop.Phone.TakeOutput());
                Assert.Contains("[page] MainPage", shop.Show());
            }
        }

        [Fact]
        public void ANewerVersionOnTheServerShowsTheUpdatePage()
        {
            // Setting the server's Version to 1.1 makes it newer than the app, so the update page
            // opens first.
            using (var shop = Shop.Open(signedIn: true, change: d => d["Setting"]["Version"] = "1.1"))
            {
                var screen = shop.Show();
                Assert.Contains("[page] UpdatePage", screen);
                Assert.Contains("VersionLabel \"v1.1\"", screen);
                shop.Phone.Tap("UpdateButton");
                Assert.Contains("[open] https://play.example/welnolin", shop.Phone.TakeOutput());
                // Later goes on to the tabs, and after a restart the update page does not return.
                shop.Phone.Tap("Later");
                Assert.Contains("[tabs]", shop.Show());
                shop.Start();
                Assert.DoesNotContain("UpdatePage", shop.Show());
            }
        }

        [Fact]
        public void ANewTokenReachesTheServerAndAPushShowsANotification()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                // Setting the token fires the app's refresh handling, and the new token reaches
                // the server's user record before the next line runs.
                shop.Phone.Ui(() => CrossFirebasePushNotification.Current.Token = "fcm-refreshed");
                Assert.Equal("fcm-refreshed", Customer(shop, "0991000001").NotiToken);
                shop.OpenProfileTab();
                shop.Phone.Tap("Notifications");
                Assert.Contains("Nothing here yet", shop.Show());
                shop.Phone.TakeOutput();
                // Push delivers a message. The app logs a notification line and the message
                // appears in the open notifications list, replacing the empty-list text.
                shop.Phone.Push("Sale", "Apples -20%");
                Assert.Equal("[notification] Sale: Apples -20%", shop.Phone.TakeOutput().Trim());
                var screen = shop.Show();
                Assert.Contains("\"Apples -20%\"", screen);
                Assert.DoesNotContain("Nothing here yet", screen);
                // a notification whose data has no body
                shop.Phone.Push("Sale", "");
                Assert.Equal("[notification] Sale:", shop.Phone.TakeOutput().Trim());
            }
        }
    }
}
