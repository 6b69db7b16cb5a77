/*
 * Start page with three choices. Sign-in opens LoginPage modally, sign-up pushes RegisterPage onto
 * the navigation stack, and guest runs the guest login command of a new LoginPageViewModel built
 * with null.
 */
using System;
using WelnoLin.ViewModel;
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : BasePage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        private async void SigninClick(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new LoginPage());
        }

        private async void SignupClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RegisterPage());
        }

        private void GuestClick(object sender, EventArgs e)
        {
            new LoginPageViewModel(null).LoginAsGuestCommand.Execute(null);
        }
    }
}
