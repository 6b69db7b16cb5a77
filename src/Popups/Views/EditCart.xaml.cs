/*
 * A popup that binds to an EditCartModel and lays out right to left for Arabic. ContinueClicked
 * dismisses it with true and BackClicked with false, so the caller waiting on the popup's result
 * gets a yes or no answer.
 */
using System;
using WelnoLin.Helpers;
using WelnoLin.Popups.Model;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Popups.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditCart : Popup
    {
        public EditCart(EditCartModel Values)
        {
            InitializeComponent();
            FlowDirection = Settings.SelectLanguage == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            BindingContext = Values;
        }

        private void ContinueClicked(object sender, EventArgs e)
        {
            Dismiss(true);
        }

        private void BackClicked(object sender, EventArgs e)
        {
            Dismiss(false);
        }
    }
}
