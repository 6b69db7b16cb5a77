/*
 * A popup that binds to the Discount it is given and lays out right to left when the language is
 * "ar". OkClicked closes it with a null result.
 */
using System;
using Target.Models;
using WelnoLin.Helpers;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Popups.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscountCart : Popup
    {
        public DiscountCart(Discount discount)
        {
            InitializeComponent();
            FlowDirection = Settings.SelectLanguage == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            BindingContext = discount;
        }

        private void OkClicked(object sender, EventArgs e)
        {
            Dismiss(null);
        }
    }
}
