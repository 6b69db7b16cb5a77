/*
 * Popup that prompts the user to sign in: tapping the dismiss area just closes it, while the login
 * button closes it, makes a fresh navigation stack rooted at MainPage the app's root, and shows
 * LoginPage modally above it.
 */
using System;

using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Views.Pages;

using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace WelnoLin.Popups.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginRequest : Popup
    {
        public LoginRequest()
        {
            InitializeComponent();
            // Arabic switches the popup's layout to right-to-left; any other stored language keeps
            // left-to-right.
            FlowDirection = Settings.SelectLanguage == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Closes with a null result, so a caller awaiting the popup's result cannot tell this
            // from the login path.
            Dismiss(null);
        }



        async void LogIn_Clicked(object sender, EventArgs e)
        {
            HomeTabbedPage TabbedPage = new HomeTabbedPage();
            NavigationPage NavigationTarget = new NavigationPage(new MainPage());

            NavigationPage.SetHasNavigationBar(NavigationTarget, false);
            NavigationPage.SetHasNavigationBar(TabbedPage, false);
            Dismiss(null);

            // Replacing the root page discards the previous navigation history.
            Application.Current.MainPage = NavigationTarget;
            // The modal push is not awaited, so the handler returns while LoginPage is still
            // animating in.
            _ = Application.Current.MainPage.Navigation.PushModalAsync(new LoginPage());
        }





    }



}
