/*
 * Backs the login screen. It binds the phone number and password, marks empty fields red, and
 * replaces Application.Current.MainPage when the user signs in or continues as a guest. Login
 * calls APIServices.LogIn, then sends unconfirmed accounts to a RegisterPage and confirmed ones to
 * the tabbed home page after scaling up a box on the page. A failed login shows an error popup
 * instead.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using WelnoLin.Services;
using WelnoLin.Helpers;
using Xamarin.CommunityToolkit.Extensions;

namespace WelnoLin.ViewModel
{
    public class LoginPageViewModel : BaseVm
    {
        /// <summary>
        /// Backing field for IsBusy2, which only the guest path sets.
        /// </summary>
        private bool _IsBusy2;
        public bool IsBusy2
        {
            get
            {
                return _IsBusy2;
            }
            set
            {
                _IsBusy2 = value;
                OnPropertyChanged(nameof(IsBusy2));
            }
        }
        public string PhoneNumber
        {
            get
            {
                return _PhoneNumber;
            }
            set
            {
                _PhoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }
        private string _PhoneNumber;
        public string Pass
        {
            get
            {
                return _Pass;
            }
            set
            {
                _Pass = value;
                OnPropertyChanged(nameof(Pass));
            }
        }
        private string _Pass;
        public ICommand LoginCommand { get; }
        public ICommand LoginAsGuestCommand { get; }

        /// <summary>
        /// Field colour for the phone entry; BC2 below does the same for the password. CheckInput
        /// sets both to red or white.
        /// </summary>
        private Color _BC;
        public Color BC
        {
            get
            {
                return _BC;
            }
            set
            {
                _BC = value;
                OnPropertyChanged(nameof(BC));
            }
        }
        private Color _BC2;
        public Color BC2
        {
            get
            {
                return _BC2;
            }
            set
            {
                _BC2 = value;
                OnPropertyChanged(nameof(BC2));
            }
        }

        public Views.Pages.LoginPage Page { get; }

        /// <summary>
        /// The page is kept so Login can animate its InnerBoxView before leaving.
        /// </summary>
        public LoginPageViewModel(Views.Pages.LoginPage Page)
        {
            LoginAsGuestCommand = new Command(LoginAsGuest);
            LoginCommand = new Command(Login);
            PhoneNumber = "";
            Pass = "";
            this.Page = Page;
        }

        private async void LoginAsGuest()
        {
            IsBusy2 = true;
            // The global guest flag is set before the home page is built, so that page and its
            // view models see a guest session.
            Helpers.Settings.IsGuest = true;
            var p1 = new Views.TabbedPages.HomePage();
            var p2 = new Xamarin.Forms.NavigationPage(new Views.TabbedPages.HomePage());
            NavigationPage.SetHasNavigationBar(p2, false);
            NavigationPage.SetHasNavigationBar(p1, false);
            Application.Current.MainPage = p2;
        }

        private async void Login()
        {
            // CheckInput runs first and colours both fields before any network call; with either
            // field blank nothing else happens.
            if (!CheckInput()) { return; }
            IsBusy = true;
            var Result = await APIServices.LogIn(PhoneNumber, Pass);
            if (Result)
            {
                // Settings.IsConfirm chooses the route after a successful sign-in: false opens
                // RegisterPage constructed with true, and true opens the tabbed home page.
                if (!Settings.IsConfirm)
                { 
                    var p1 = new Views.Pages.HomeTabbedPage();
                    var p2 = new Xamarin.Forms.NavigationPage(new Views.Pages.RegisterPage(true));
                    NavigationPage.SetHasNavigationBar(p2, false);
                    NavigationPage.SetHasNavigationBar(p1, false);
                    Application.Current.MainPage = p2;
                }
                else
                {
                    Page.InnerBoxView.IsVisible = true;
                    // Grows the box to 50 times its size over 1000 ms and waits for that before
                    // the main page is replaced.
                    await Page.InnerBoxView.ScaleTo(50, 1000);
                    var p1 = new Views.Pages.HomeTabbedPage();
                    var p2 = new Xamarin.Forms.NavigationPage(new Views.Pages.HomeTabbedPage());
                    NavigationPage.SetHasNavigationBar(p2, false);
                    NavigationPage.SetHasNavigationBar(p1, false);
                    Application.Current.MainPage = p2;
                }
            }
            else
            {
                // IsBusy is cleared only on failure, because on success the whole page is
                // replaced.
                IsBusy = false;
                Application.Current.MainPage.ShowPopup(new Popups.Views.MessageBox(Languages.AppResources.LoginFaild, "error.png"));
            }
            // Dismisses the shared loading popup after both a successful and a failed sign-in, but
            // not when CheckInput stops the method early.
            PopupsHelper.Loading.Dismiss(null);
        }
        /// <summary>
        /// Sets both colours on every call, so a corrected field turns white again. Whitespace-only
        /// text counts as empty.
        /// </summary>
        bool CheckInput()
        {
            BC = string.IsNullOrWhiteSpace(PhoneNumber) ? Color.Red : Color.White;
            BC2 = string.IsNullOrWhiteSpace(Pass) ? Color.Red : Color.White;
            if (string.IsNullOrWhiteSpace(PhoneNumber) || string.IsNullOrWhiteSpace(Pass))
            {
                return false;
            }
            return true;
        }
    }
}
