/*
 * Code-behind for a login page: the constructor binds a view model built with this page and clears
 * the guest setting, and the handlers navigate between pages, move focus from the first entry to
 * the password entry, and run the login command.
 */
using System;
using System.Threading.Tasks;
using WelnoLin.CustomControl;
using WelnoLin.Renderers;
using WelnoLin.ViewModel;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Views.PartialViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BasePage
    {
        LoginPageViewModel ViewModel;
        public LoginPage()
        {
            InitializeComponent();
            ViewModel = new LoginPageViewModel(this);
            BindingContext = ViewModel;
            Helpers.Settings.IsGuest = false;
        }

        async void LoginButtonClick(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new HomeTabbedPage());
        }
        void BackButton(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }
        async void ForgetPassClick(object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
            await Navigation.PushModalAsync(new ResetPassword());
        }
        async void ButtonWithSpinner_Clicked(object sender, System.EventArgs e)
        {
            // Toggles the spinner; when it turns busy, after 3000 ms the handler calls itself,
            // flipping IsBusy back to false, so the spinner shows for three seconds.
            ButtonWithSpinner.IsBusy = !ButtonWithSpinner.IsBusy;
            if (ButtonWithSpinner.IsBusy)
            {
                 await Task.Delay(3000);
                ButtonWithSpinner_Clicked(this,EventArgs.Empty);
            }
        }

        void  BorderlessEntry_Completed(object sender, System.EventArgs e)
        {
            passentry.Focus();
        }

        void  passentry_Completed(System.Object sender, System.EventArgs e)
        {
            // Completing the password entry triggers the login command with no parameter.
            ViewModel.LoginCommand.Execute(null);
        }
    }
}
