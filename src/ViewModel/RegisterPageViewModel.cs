/*
 * Drives a two-stage sign-up screen, a registration form and a confirmation-code form, shown one
 * at a time on the RegisterPage it is given. Typed values reach the bound string properties, then
 * CheckInput colours each field red or white through the BC properties and may show a toast, and
 * then APIServices.Register is called; on success the view cross-fades to the code form. A single
 * flag, RegisterViewIsVisible, decides which form shows, and its setter also raises
 * ConfirmViewIsVisible. Confirm sends the code and on success replaces the application's main page
 * with a HomeTabbedPage, while Logout resets settings and returns to MainPage.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using WelnoLin.DependencyServices;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Services;
using WelnoLin.Views.Pages;
using Xamarin;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.ViewModel

{
    public class RegisterPageViewModel : BaseVm

    {

        private string _FirstName;
        private string _LastName;
        private string _Mail;
        private string _PhoneNumber;
        private string _Pass;
        private string _PassCon;
        private DateTime _BarthDay;
        private bool _RegisterViewIsVisible;
        private bool _IsVisibleBack;
        private bool _IsVisibleResend;
        private string _LableText;
        private string _ConfirmationCode;
        private bool _IsVisibleLogout;
        /// <summary>
        /// Page whose named views (RegisterScrollView, ConfirmScrollView, InnerBoxView) are
        /// animated directly by Register, Back and Confirm, outside of bindings.
        /// </summary>
        private RegisterPage SPage;
        private bool _CodeErorr;
        /// <summary>
        /// Border colours for input fields. CheckInput sets BC, BC2, BC4, BC5 and BC6, and Confirm
        /// sets BC8, using red for invalid and white for valid.
        /// </summary>
        private Color _BC, _BC2, _BC3, _BC4, _BC5, _BC6, _BC7, _BC8;
        public string FirstName
        {
            get => _FirstName;
            set
            {
                _FirstName = value;
                OnPropertyChanged("FirstName");
            }
        }
        public string LastName
        {
            get => _LastName;
            set
            {
                _LastName = value;
                OnPropertyChanged("LastName");
            }
        }
        public string Mail
        {
            get => _Mail;
            set
            {
                _Mail = value;
                OnPropertyChanged("Mail");
            }
        }
        public string PhoneNumber
        {
            get => _PhoneNumber;
            set
            {
                _PhoneNumber = value;
                // Live phone check, on Android only: it looks at the "09" prefix but not at
                // length, which CheckInput checks later.
                if (Device.RuntimePlatform == "Android")
                {
                    // Nothing is judged until two characters exist. For example "0" leaves the
                    // colour as it was, "08" turns it red and "09" turns it white.
                    if (_PhoneNumber.Length > 1)
                    {
                        if (_PhoneNumber.StartsWith("09"))
                        {
                            BC4 = Color.White;
                        }
                        else
                        {
                            BC4 = Color.Red;
                        }
                    }
                }
                OnPropertyChanged("PhoneNumber");

            }
        }

        public string Pass
        {
            get => _Pass;
            set
            {
                _Pass = value;
                OnPropertyChanged("Pass");
            }
        }

        public string PassCon
        {
            get => _PassCon;
            set
            {
                _PassCon = value;
                OnPropertyChanged("PassCon");
            }
        }

        public DateTime BarthDay
        {
            get => _BarthDay;
            set
            {
                _BarthDay = value;
                OnPropertyChanged("BarthDay");
            }
        }

        public bool RegisterViewIsVisible
        {
            get => _RegisterViewIsVisible;
            set
            {
                _RegisterViewIsVisible = value;
                OnPropertyChanged("RegisterViewIsVisible");
                // ConfirmViewIsVisible has no setter, so it gets change notices only from here.
                // This keeps the two forms in opposite visibility states.
                OnPropertyChanged("ConfirmViewIsVisible");

            }
        }
        public bool ConfirmViewIsVisible
        {
            get => !_RegisterViewIsVisible;
        }

        public bool IsVisibleBack
        {
            get => _IsVisibleBack;
            set
            {
                _IsVisibleBack = value;
                OnPropertyChanged("IsVisibleBack");
            }
        }


        public bool IsVisibleResend
        {
            get => _IsVisibleResend;
            set
            {
                _IsVisibleResend = value;
                OnPropertyChanged("IsVisibleResend");
            }
        }

        public ICommand RegisterCommand { get; }
        public ICommand BackToRegister { get; }
        public ICommand ConfirmCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand ReSendCommand { get; }

        public string LableText
        {
            get => _LableText;
            set
            {
                _LableText = value;
                OnPropertyChanged("LableText");
            }
        }
        public string ConfirmationCode
        {
            get => _ConfirmationCode;
            set
            {
                _ConfirmationCode = value;
                OnPropertyChanged("ConfirmationCode");
            }
        }


        public bool IsVisibleLogout
        {
            get => _IsVisibleLogout;
            set
            {
                _IsVisibleLogout = value;
                OnPropertyChanged("IsVisibleLogout");
            }
        }

        public Color BC
        {
            get => _BC;
            set
            {
                _BC = value;
                OnPropertyChanged("BC");

            }
        }

        public Color BC2
        {
            get => _BC2;
            set
            {
                _BC2 = value;
                OnPropertyChanged("BC2");

            }
        }
        public Color BC3
        {
            get => _BC3;
            set
            {
                _BC3 = value;
                OnPropertyChanged("BC3");

            }
        }
        public Color BC4
        {
            get => _BC4;
            set
            {
                _BC4 = value;
                OnPropertyChanged("BC4");

            }
        }
        public Color BC5
        {
            get => _BC5;
            set
            {
                _BC5 = value;
                OnPropertyChanged("BC5");

            }
        }
        public Color BC6
        {
            get => _BC6;
            set
            {
                _BC6 = value;
                OnPropertyChanged("BC6");

            }
        }
        public Color BC7
        {
            get => _BC7;
            set
            {
                _BC7 = value;
                OnPropertyChanged("BC7");

            }
        }
        public Color BC8
        {
            get => _BC8;
            set
            {
                _BC8 = value;
                OnPropertyChanged("BC8");

            }
        }

        public RegisterPageViewModel(RegisterPage page)

        {

            // Starts on the registration form. IsVisibleBack and IsVisibleLogout keep their
            // default false.
            RegisterViewIsVisible = true;
            IsVisibleResend = true;
            LableText = AppResources.Signup;
            RegisterCommand = new Command(Register);
            BackToRegister = new Command(Back);
            ConfirmCommand = new Command(Confirm);
            LogoutCommand = new Command(Logout);
            ReSendCommand = new Command(ReSend);
            SPage = page;
            BarthDay = DateTime.Now;
            // Fields start as empty strings, so the StartsWith and Replace calls in CheckInput
            // have a string to work on before the user types.
            Pass = "";
            PassCon = "";
            PhoneNumber = "";
            FirstName = "";
            LastName = "";
            Mail = "";

        }


        public RegisterPageViewModel(RegisterPage page, bool IsConfirm)
        {

            // When IsConfirm is true, the page opens directly on the code form, with Back hidden
            // and Logout shown. Otherwise this constructor sets up the same state as the first
            // one.
            if (IsConfirm)
            {
                RegisterViewIsVisible = false;
                IsVisibleBack = false;
                IsVisibleLogout = true;
            }
            else
            {
                RegisterViewIsVisible = true;
            }
            IsVisibleResend = true;
            LableText = AppResources.Signup;
            RegisterCommand = new Command(Register);
            BackToRegister = new Command(Back);
            ConfirmCommand = new Command(Confirm);
            LogoutCommand = new Command(Logout);
            ReSendCommand = new Command(ReSend);
            SPage = page;
            BarthDay = DateTime.Now;
            Pass = "";
            PassCon = "";
            PhoneNumber = "";
            FirstName = "";
            LastName = "";
            Mail = "";

        }

        private async void ReSend()
        {
            if (await APIServices.ReSendSMS())
            {
                // The timer task is discarded rather than awaited, so the command handler finishes
                // while the countdown keeps running.
                _ = StartResendTimer();
            }
        }

        private async Task StartResendTimer()
        {
            // Hides the resend control for 120 seconds after a resend succeeds, then shows it
            // again.
            IsVisibleResend = false;

            await Task.Delay(TimeSpan.FromSeconds(120));

            IsVisibleResend = true;
        }

        private async void Register()
        {

            // Nothing is sent unless every check passes. CheckInput has already coloured the
            // fields and shown any toast.
            if (CheckInput())
            { IsBusy = true;
                // Spaces are removed from the phone number before sending, so "0912 345 678" goes
                // out as "0912345678".
                if (await APIServices.Register(PhoneNumber.Replace(" ", ""), FirstName, LastName, Pass, BarthDay, true, "", "app@example.com"))
                {
                    Helpers.PopupsHelper.Loading.Dismiss(null);
                    ConfirmationCode = "";
                    // The steps run in a set order: fade the form out, flip the visibility flag,
                    // set the code form's opacity to 0, then fade it in. Without the opacity
                    // reset, the code form would appear at full opacity before its fade.
                    await SPage.RegisterScrollView.FadeTo(0, 100);
                    RegisterViewIsVisible = false;
                    SPage.ConfirmScrollView.Opacity = 0;
                    LableText = AppResources.ConfirmPhoneNumber;
                    await SPage.ConfirmScrollView.FadeTo(1, 100);

                    IsBusy = false; 
                }
                else
                {
                    // On failure the form stays on screen and only the busy flag is cleared. No
                    // message is shown here.
                    IsBusy = false;
                }

            }

        }

        private static bool ValidatePassword(string passWord)
        {
            // Only length is checked, and it must be more than five: "abcde" fails and "abcdef"
            // passes.
            return passWord.Length > 5;
        }


        private bool CheckInput()
        {
            // Every field is coloured before any early return, so all empty fields turn red in one
            // pass.
            BC = (string.IsNullOrWhiteSpace(FirstName)) ? Color.Red : Color.White;
            BC2 = (string.IsNullOrWhiteSpace(LastName)) ? Color.Red : Color.White;
            BC4 = (string.IsNullOrWhiteSpace(PhoneNumber)) ? Color.Red : Color.White;
            BC5 = (string.IsNullOrWhiteSpace(Pass)) ? Color.Red : Color.White;
            BC6 = (string.IsNullOrWhiteSpace(PassCon)) ? Color.Red : Color.White;
            // On Android, BC4 is replaced by a stricter rule: the number must start with "09" and
            // be exactly 10 characters once spaces are removed.
            if (Device.RuntimePlatform == "Android")
            {
                if (_PhoneNumber.StartsWith("09") && _PhoneNumber.Replace(" ", "").Length == 10)
                {
                    BC4 = Color.White;
                }
                else
                {
                    BC4 = Color.Red;
                }
            }

            // The mismatch check runs before the length check and returns at once. For example,
            // Pass "abc" with PassCon "abd" shows only the mismatch toast. Android uses the
            // injected Toast service; other platforms use a Community Toolkit toast for 3 seconds,
            // right-to-left when the language setting is "ar".
            if (Pass != PassCon)
            {
                if (Device.RuntimePlatform == "Android")
                {
                    DependencyService.Get<Toast>().Show(WelnoLin.Languages.AppResources.PasswordConfErorr);

                }
                else
                {
                    Application.Current.MainPage.DisplayToastAsync(new ToastOptions
                    {
                        IsRtl = WelnoLin.Helpers.Settings.SelectLanguage == "ar"
                        ,
                        Duration = TimeSpan.FromSeconds(3),
                        MessageOptions = new MessageOptions
                        {
                            Message = WelnoLin.Languages.AppResources.PasswordConfErorr
                        }
                    });


                }
                // Only the confirmation field is forced red here. BC5 keeps whatever the emptiness
                // check gave it.
                BC6 = Color.Red;
                return false;
            }



            // The length rule is reached only when both password entries match.
            if (!ValidatePassword(Pass))
            {
                if (Device.RuntimePlatform == "Android")
                {
                    DependencyService.Get<Toast>().Show(WelnoLin.Languages.AppResources.PasswordRequiresLower);

                }
                else
                {
                    Application.Current.MainPage.DisplayToastAsync(new ToastOptions
                    {
                        IsRtl = WelnoLin.Helpers.Settings.SelectLanguage == "ar"
                        ,
                        Duration = TimeSpan.FromSeconds(3),
                        MessageOptions = new MessageOptions
                        {
                            Message = WelnoLin.Languages.AppResources.PasswordRequiresLower
                        }
                    });


                }
                BC5 = Color.Red ;
                return false;
            }
            else
            {
                BC5 = Color.White;
            }
            // This is the final gate, and it returns false without a toast because the colours
            // already show the problem. For example, "0812 345 678" passes on other platforms,
            // which need only 10 characters, but fails on Android, which also needs the "09"
            // prefix.
            if (Device.RuntimePlatform == "Android")
            {
                if (string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName) || string.IsNullOrWhiteSpace(PhoneNumber) || string.IsNullOrWhiteSpace(Pass) || string.IsNullOrWhiteSpace(PassCon) || (!_PhoneNumber.StartsWith("09")) || _PhoneNumber.Replace(" ", "").Length != 10)
                {
                    return false;
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName) || string.IsNullOrWhiteSpace(PhoneNumber) || string.IsNullOrWhiteSpace(Pass) || string.IsNullOrWhiteSpace(PassCon) || (_PhoneNumber.Replace(" ", "").Length != 10))
                {
                    return false;
                }
            }

            return true;
        }


        private async void Back()

        {
            // Reverses the Register transition: clears the code, fades the code form out, shows
            // the registration form at opacity 0, then fades it in.
            ConfirmationCode = "";
            await SPage.ConfirmScrollView.FadeTo(0, 100);
            RegisterViewIsVisible = true;
            SPage.RegisterScrollView.Opacity = 0;
            LableText = AppResources.Signup;
            await SPage.RegisterScrollView.FadeTo(1, 100);
        }




        private void Logout()
        {
            // Clears the stored settings, then makes a NavigationPage around a new MainPage, with
            // its navigation bar hidden, the application's main page.
            Helpers.Settings.Reset();
            HomeTabbedPage site = new HomeTabbedPage();
            NavigationPage view = new NavigationPage(new MainPage());
            NavigationPage.SetHasNavigationBar(view, false);
            NavigationPage.SetHasNavigationBar(site, false);
            Application.Current.MainPage = view;
        }

        /// <summary>
        /// Set to true after the server rejects a code and to false after it accepts one.
        /// </summary>
        public bool CodeErorr
        {
            get => _CodeErorr;
            set
            {
                _CodeErorr = value;
                OnPropertyChanged("CodeErorr");
            }
        }
        private async void Confirm()
        {

            // An empty or whitespace-only code turns the field red and is never sent to the
            // server.
            BC8 = (string.IsNullOrWhiteSpace(ConfirmationCode)) ? Color.Red : Color.White;


            if (!string.IsNullOrWhiteSpace(ConfirmationCode))
            {
                IsBusy = true;
                if (await APIServices.ConfirmRegister(ConfirmationCode))
                {
                    // Shows InnerBoxView and scales it to 50 times its size over 1000 ms. Because
                    // this is awaited, the page swap happens only after the animation ends.
                    SPage.InnerBoxView.IsVisible = true;
                    await SPage.InnerBoxView.ScaleTo(50, 1000);
                    Helpers.PopupsHelper.Loading.Dismiss(null);
                    HomeTabbedPage site = new HomeTabbedPage();
                    NavigationPage view = new NavigationPage(site);
                    NavigationPage.SetHasNavigationBar(view, false);
                    NavigationPage.SetHasNavigationBar(site, false);
                    // Replaces the whole navigation stack with the tabbed home page, with
                    // navigation bars hidden on both the wrapper and the page.
                    Application.Current.MainPage = view;
                    CodeErorr = false;


                }
                else
                {
                    // On a rejected code, the input is cleared, the page's Shack method is called,
                    // and CodeErorr is raised for bindings.
                    ConfirmationCode = "";

                    SPage.Shack();
                    CodeErorr = true;
                }
                // Runs on both paths, including after the main page has been replaced.
                IsBusy = false;

            }


        }
    }

}
