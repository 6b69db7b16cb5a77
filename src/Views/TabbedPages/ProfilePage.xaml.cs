/*
 * Profile tab page. The constructor picks the background and theme icon from the saved theme,
 * shows the app version and binds the page to itself. Tapping a card routes on its ClassId to a
 * page pushed onto the navigation stack, or dials the call-center number, with a toast if dialing
 * fails. The social taps open links taken from the shared HomePageViewModel settings. Back is
 * redirected to the home tab instead of leaving the app.
 */
using System;
using WelnoLin.DependencyServices;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.ViewModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : WelnoLin.Views.Pages.Base.BasePage
    {
        public FontImageSource AImg { get; set; }
        public ProfilePage()
        {
            InitializeComponent();
            // Theme value 1 selects one background colour, and every other value selects the
            // other.
            BackgroundColor = Settings.SelectedTheme == 1 ? Color.FromHex("f4f4f6"): Color.FromHex("222831");
            FontImageSource fontIconSource = new FontImageSource()
            {
                Size = 50,
                Glyph = Settings.SelectedTheme == 1 ? "\xef9e" : "\xee81"
            };
            // Dynamic resources let the icon's font family and colour follow runtime changes to
            // the resource dictionary, such as a theme swap, without rebuilding this source.
            fontIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            fontIconSource.SetDynamicResource(FontImageSource.ColorProperty, "IconBgColor");
            ThemImage.Source = fontIconSource;
            // For example, a current version of 1.2 is shown as "v1.2".
            verlab.Text = "v" + VersionTracking.CurrentVersion;
                // Binding to the page itself makes XAML bindings resolve against page properties
                // such as AImg.
                BindingContext = this;
        }
        /// <summary>
        /// Assumes the main page is a NavigationPage whose current page is HomeTabbedPage, or the
        /// cast throws. Returning true consumes the back press, so the app switches to the home tab
        /// instead of closing.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((Pages.HomeTabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage).GoTOHome();
            return true;
        }
        private void OrderInfoClick(object sender, EventArgs e)
        {
            // Only PancakeView senders are handled. The ClassId set in XAML chooses the action,
            // and an unmatched id does nothing.
            if (sender is WelnoLin.Views.CustomView.PancakeView pancakeView)
            {
                switch (pancakeView.ClassId)
                {
                    case "MyOder":
                        OpenPage(new Pages.MyOrderPage());
                        break;
                    case "Profile":
                        OpenPage(new Pages.ProfileEditPage());
                        break;
                    case "Discounts":
                        OpenPage(new Pages.MyDiscounts());
                        break;
                    case "MyFav":
                        // Favourites and last-viewed reuse ProductsListPage with a different
                        // product collection and title.
                        OpenPage(new Pages.ProductsListPage(HomePageViewModel.Instance.FavProducts, AppResources.MyFavorites));
                        break;
                    case "MyAddress":
                        OpenPage(new Pages.MyAddress());
                        break;
                    case "LastView":
                        OpenPage(new Pages.ProductsListPage(HomePageViewModel.Instance.LastViews, AppResources.LastView));
                        break;
                    case "Notifications":
                        OpenPage(new Pages.NotificationPage());
                        break;
                    case "Settings":
                        OpenPage(new Pages.SettingsPage());
                        break;
                    case "CallCenter":
                        // If opening the dialer throws, the catch block shows the number in the
                        // message so the user can still dial it by hand.
                        try
                        {
                            PhoneDialer.Open(HomePageViewModel.Instance.WebSetting.CallCenter);
                        }
                        catch (Exception)
                        {
                         
                            // Android uses the Toast dependency service. Other platforms use the
                            // toolkit toast, shown right-to-left when the language is "ar" and for
                            // three seconds.
                            if (Device.RuntimePlatform == Device.Android)

                                DependencyService.Get<Toast>().Show(AppResources.CallCenterErorr + HomePageViewModel.Instance.WebSetting.CallCenter);
                            else 
                            
                            this.DisplayToastAsync(new ToastOptions()
                            {
                                MessageOptions = new MessageOptions()
                                {
                                    Message = AppResources.CallCenterErorr + HomePageViewModel.Instance.WebSetting.CallCenter
                                },
                                  IsRtl= Settings.SelectLanguage == "ar",
                                                Duration = TimeSpan.FromSeconds(3),
                            });
                        }
                        break;
                }
            }
        }
        private void OpenPage(Page page)
        {
            // PushAsync is not awaited, so the handler returns before the navigation finishes.
            Navigation.PushAsync(page);
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the Facebook link from the web settings. The empty catch ignores exceptions thrown
        /// while starting the launch.
        /// </summary>
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                Launcher.OpenAsync(HomePageViewModel.Instance.WebSetting.Facebook);
            }
            catch { }
        }

        /// <summary>
        /// Same as the Facebook handler, but uses the Insta link.
        /// </summary>
        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            try
            {
                Launcher.OpenAsync(HomePageViewModel.Instance.WebSetting.Insta);
            }
            catch { }
        }
    }
}
