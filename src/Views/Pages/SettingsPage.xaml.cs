/*
 * Settings page whose language picker switches the app's language and rebuilds the home screen in
 * it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BasePage
    {
        private readonly SelectLangPageViewModel ViewModel;

        public SettingsPage()
        {
            InitializeComponent();
            ViewModel = new SelectLangPageViewModel();
            ViewModel.SelectedLang = ViewModel.Langs.First(l => l.ID == Settings.SelectLanguage);
            BindingContext = ViewModel;
        }

        private void LangPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var lang = LangPicker.SelectedItem as Lang;
            // A null pick, or the language already in use, does nothing, so re-picking the current
            // language rebuilds nothing.
            if (lang == null || lang.ID == Settings.SelectLanguage)
            {
                return;
            }
            Settings.SelectLanguage = lang.ID;
            // The thread's UI culture and the resource culture are both set before the new pages
            // are built, so their texts load in the chosen language. The whole page tree is then
            // replaced, and "ar" is the only ID that switches it to right-to-left.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang.ID);
            AppResources.Culture = new CultureInfo(lang.ID);
            var home = new HomeTabbedPage();
            NavigationPage.SetHasNavigationBar(home, false);
            Application.Current.MainPage = new NavigationPage(home)
            {
                FlowDirection = lang.ID == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight
            };
        }
    }
}
