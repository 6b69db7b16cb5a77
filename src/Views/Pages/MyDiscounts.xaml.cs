/*
 * Discount-list page that creates a MyDiscountsViewModel as its binding context and calls Load on
 * it at every appearance. Tapping an item's icon copies that item's code from the icon's ClassId
 * to the clipboard and confirms with a message.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyDiscounts : Base.BasePage
    {
        private bool _open;

        private ViewModel.MyDiscountsViewModel ViewModel;
        public MyDiscounts()
        {
            InitializeComponent();
            ViewModel = new ViewModel.MyDiscountsViewModel();
            BindingContext = ViewModel;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so the list is reloaded when the user
            // comes back to the page.
            ViewModel.Load();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                Clipboard.SetTextAsync(((Image)(sender)).ClassId.ToString());
                // Android uses a platform toast service; other platforms use the toolkit toast for
                // 3 seconds, laid out right to left when the language setting is "ar".
                if (Device.RuntimePlatform == "Android")
                    DependencyService.Get<DependencyServices.Toast>().Show(Languages.AppResources.CopiedToClipboard);
                else
                    this.DisplayToastAsync(new ToastOptions() { 
                        IsRtl = Helpers.Settings.SelectLanguage == "ar" ,
                        Duration = TimeSpan.FromSeconds(3),
                        MessageOptions = new MessageOptions()
                        {
                            Message = Languages.AppResources.CopiedToClipboard
                        }
                    });
            }
            catch
            {

            }
        }
    }
}
