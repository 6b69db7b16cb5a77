/*
 * Language choice step: preselects the language whose ID matches the given code, then continues to
 * FirstLaunchPage.
 */
using System;
using System.Linq;
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectLangPage : BasePage
    {
        public SelectLangPage(string lang)
        {
            InitializeComponent();
            var viewModel = new SelectLangPageViewModel();
            // First throws if no language has that ID.
            viewModel.SelectedLang = viewModel.Langs.First(l => l.ID == lang);
            BindingContext = viewModel;
            viewModel.ISLoad = true;
        }

        private void NextClick(object sender, EventArgs e)
        {
            // Replacing MainPage rather than pushing leaves no page to go back to.
            Application.Current.MainPage = new FirstLaunchPage();
        }
    }
}
