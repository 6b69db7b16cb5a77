/*
 * Popup that shows a message with an embedded-resource icon, mirrored right-to-left for Arabic,
 * and closes when tapped.
 */
using System;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Popups.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageBox : Popup
    {
        public MessageBox(string _Text,string Icon)
        {
            InitializeComponent ();
            FlowDirection =  Settings.SelectLanguage == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            LabText.Text = _Text;
            // Icon is appended to the resource prefix, so "ok.png" loads "WelnoLin.Images.ok.png".
            img.Source = ImageSource.FromResource("WelnoLin.Images." + Icon);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Closes the popup, returning null as its result.
            Dismiss(null);
        }
    }
}
