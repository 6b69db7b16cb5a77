/*
 * Confirmation page whose continue action switches the home tabbed page to its home tab, then
 * closes itself by popping the modal stack; the casts assume the main page is a navigation page
 * currently showing that tabbed page.
 */
using WelnoLin.Helpers;
using WelnoLin.Models;
using WelnoLin.Views.Pages.Base;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;
namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuccessPage : BasePage
    {
        private List<ProductListModel> _procutListModel = new List<ProductListModel>();
        public SuccessPage()
        {
            InitializeComponent();

            // Turning off iOS safe-area insets lets the layout extend under the status bar and
            // notch.
            On<iOS>().SetUseSafeArea(false);
        }
        private async void ContinueClick(object sender, EventArgs e)
        {
            ((HomeTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).GoTOHome();
            // The tab is switched before the pop, so the page revealed underneath is already on
            // home.
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
