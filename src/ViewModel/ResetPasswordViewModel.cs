/*
 * Drives a three-step password reset in which the Step1, Step2 and Step3 flags choose which part
 * of the page shows. Each command moves forward only on a good server reply. Request sends the
 * phone number and moves to code entry, Confirm checks the code and keeps the returned Token, and
 * Reset sends the phone, code, new password and Token, then replaces the app's main page. Phone
 * numbers are sent with spaces removed, and PhoneNumber is locked after the first successful
 * request because every later call reuses it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Target.Areas.API.Model;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Popups.Views;
using WelnoLin.Services;
using WelnoLin.Views.Pages;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace WelnoLin.ViewModel
{
    public class ResetPasswordViewModel : BaseVm
    {
        /// <summary>
        /// A page reference used only to shake the page after a wrong code.
        /// </summary>
        private ResetPassword SPage;
        /// <summary>
        /// Set by a successful code check and sent together with the new password. It is null
        /// before that.
        /// </summary>
        private string Token;
        /// <summary>
        /// Step1 starts true, and along the path Request then Confirm exactly one step flag is true
        /// at a time.
        /// </summary>
        private bool _Step1;
        private bool _Step2;
        private bool _Step3;
        private bool _PhoneNumberIsEnabled;
        private bool _CodeIsEnabled;
        /// <summary>
        /// True after a rejected code, and cleared by a good code or a resend.
        /// </summary>
        private bool _CodeErorr;
        private bool _IsVisibleResend;
        private string _PhoneNumber;
        private string _ConfirmationCode;
        private string _Pass;
        private string _PassCon;
        /// <summary>
        /// Border colors for the phone (BC), the new password (BC2) and its confirmation (BC3); Red
        /// marks bad input.
        /// </summary>
        private Color _BC;
        private Color _BC2;
        private Color _BC3;

        public bool Step1
        {
            get => _Step1;
            set
            {
                _Step1 = value;
                OnPropertyChanged("Step1");
            }
        }
        public bool Step2
        {
            get => _Step2;
            set
            {
                _Step2 = value;
                OnPropertyChanged("Step2");
            }
        }
        public bool Step3
        {
            get => _Step3;
            set
            {
                _Step3 = value;
                OnPropertyChanged("Step3");
            }
        }
        public bool PhoneNumberIsEnabled
        {
            get => _PhoneNumberIsEnabled;
            set
            {
                _PhoneNumberIsEnabled = value;
                OnPropertyChanged("PhoneNumberIsEnabled");
            }
        }
        public bool CodeIsEnabled
        {
            get => _CodeIsEnabled;
            set
            {
                _CodeIsEnabled = value;
                OnPropertyChanged("CodeIsEnabled");
            }
        }
        public bool CodeErorr
        {
            get => _CodeErorr;
            set
            {
                _CodeErorr = value;
                OnPropertyChanged("CodeErorr");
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
        public string PhoneNumber
        {
            get => _PhoneNumber;
            set
            {
                _PhoneNumber = value;
                OnPropertyChanged("PhoneNumber");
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

        public ICommand RequestCommand { get; }
        public ICommand ConfirmCommand { get; }
        public ICommand ReSendCommand { get; }
        public ICommand ResetCommand { get; }

        /// <summary>
        /// Text fields start as empty strings rather than null, so the Replace calls on PhoneNumber
        /// have a string to work on.
        /// </summary>
        public ResetPasswordViewModel(ResetPassword page)
        {
            SPage = page;
            Step1 = true;
            PhoneNumberIsEnabled = true;
            CodeIsEnabled = true;
            IsVisibleResend = true;
            PhoneNumber = "";
            ConfirmationCode = "";
            Pass = "";
            PassCon = "";
            BC = BC2 = BC3 = Color.Gray;
            RequestCommand = new Command(Request);
            ConfirmCommand = new Command(Confirm);
            ReSendCommand = new Command(ReSend);
            ResetCommand = new Command(Reset);
        }

        /// <summary>
        /// A blank number only turns BC red. Spaces are stripped before sending, e.g. "12 34 56"
        /// goes out as "123456".
        /// </summary>
        private async void Request()
        {
            var empty = string.IsNullOrWhiteSpace(PhoneNumber);
            BC = empty ? Color.Red : Color.Gray;
            if (empty)
            {
                return;
            }
            IsBusy = true;
            if (await APIServices.RequestResetPass(PhoneNumber.Replace(" ", "")))
            {
                // On success the number is frozen and any old code is cleared. On failure the user
                // stays on step one and can retry.
                PhoneNumberIsEnabled = false;
                ConfirmationCode = "";
                Step1 = false;
                Step2 = true;
            }
            IsBusy = false;
        }

        /// <summary>
        /// A blank code is ignored, and the code box is disabled while the server checks the code.
        /// </summary>
        private async void Confirm()
        {
            if (string.IsNullOrWhiteSpace(ConfirmationCode))
            {
                return;
            }
            IsBusy = true;
            CodeIsEnabled = false;
            var result = await APIServices.ChackCodeResetPass(PhoneNumber.Replace(" ", ""), ConfirmationCode);
            // A null reply counts as a failed check, the same as any state other than OK.
            if (result != null && result.State == ResetPassStatus.OK)
            {
                Token = result.Token;
                CodeErorr = false;
                Step2 = false;
                Step3 = true;
            }
            else
            {
                // A wrong code is cleared and flagged, and the page is shaken; the user stays on
                // step two.
                ConfirmationCode = "";
                CodeErorr = true;
                SPage.Shack();
            }
            // Re-enabled in both branches so another code can be typed.
            CodeIsEnabled = true;
            IsBusy = false;
        }

        /// <summary>
        /// Sets no busy state. On success it clears the code and the error flag and hides the
        /// resend control for 120 seconds. A failed request changes nothing.
        /// </summary>
        private async void ReSend()
        {
            if (await APIServices.RequestResetPass(PhoneNumber.Replace(" ", "")))
            {
                ConfirmationCode = "";
                CodeErorr = false;
                IsVisibleResend = false;
                // The await yields to the UI, so the page stays usable during the cooldown.
                await Task.Delay(TimeSpan.FromSeconds(120));
                IsVisibleResend = true;
            }
        }

        private async void Reset()
        {
            // A password is bad when it is blank or at most 5 characters long, so 6 is the
            // minimum: "abc12" fails and "abc123" passes. The confirmation must match exactly.
            var badPass = string.IsNullOrWhiteSpace(Pass) || Pass.Length <= 5;
            var badCon = Pass != PassCon;
            BC2 = badPass ? Color.Red : Color.Gray;
            BC3 = badCon ? Color.Red : Color.Gray;
            if (badCon || badPass)
            {
                // Both borders are already set. When both checks fail, the message names the
                // mismatch.
                Application.Current.MainPage.ShowPopup(new MessageBox(badCon ? AppResources.PasswordConfErorr : AppResources.PasswordRequiresLower, "error.png"));
                return;
            }
            IsBusy = true;
            // Uses the Token kept from Confirm, together with the same phone number and code.
            if (await APIServices.ResetPass(PhoneNumber.Replace(" ", ""), ConfirmationCode, Pass, Token))
            {
                // Settings.IsConfirm picks either the home tabs or RegisterPage(true) as the new
                // root. Replacing MainPage drops the whole navigation stack, so going back cannot
                // return to this page.
                Page root = Settings.IsConfirm ? (Page)new HomeTabbedPage() : new RegisterPage(true);
                NavigationPage.SetHasNavigationBar(root, false);
                Application.Current.MainPage = new NavigationPage(root);
            }
            // Also reached after a failed reset, so the buttons come back for another try.
            IsBusy = false;
        }
    }
}
