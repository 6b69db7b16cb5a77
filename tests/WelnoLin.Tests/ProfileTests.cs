/*
 * Exercises the profile tab against the in-process server: editing the name with its empty-field
 * check, the theme toggle, the language picker and the profile tiles. Checks read the screen text
 * through Show, live pages and Settings through Ui, and the stored user through the server's
 * dependency-injection container. Restarts on the same data folder show that a choice was saved.
 */
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using WelnoLin.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace WelnoLin.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void EditProfileMarksEmptyNamesAndSavesToServerAndSettings()
        {
            using (var shop = Shop.Open())
            {
                SignIn(shop);
                shop.OpenProfileTab();
                shop.Phone.Tap("My profile");
                Assert.Contains("text=\"Sami\"", shop.Show());
                Assert.Contains("text=\"Haddad\"", shop.Show());

                // Clearing the first name and saving must keep the edit page open, paint the first
                // Frame's border red and leave the server copy of the name untouched.
                shop.Phone.Type("First name", "");
                shop.Phone.Tap("Save");
                Assert.Contains("[page] ProfileEditPage", shop.Show());
                Assert.Equal(Color.Red, shop.Phone.Ui(() => Top().Descendants().OfType<Frame>().First().BorderColor));
                Assert.Equal("Sami", User(shop).FirstName);

                shop.Phone.Type("First name", "Samir");
                shop.Phone.Type("Last name", "Khoury");
                shop.Phone.Tap("Save");
                Assert.Contains("[page] ProfilePage", shop.Show());
                // A valid save returns to ProfilePage and updates both Settings, where Name holds
                // first and last name joined by a space, and the server user.
                Assert.Equal("Samir Khoury sami@mail.example", shop.Phone.Ui(() => Settings.Name + " " + Settings.Email));
                var user = User(shop);
                Assert.Equal("Samir Khoury sami@mail.example", user.FirstName + " " + user.LastNmae + " " + user.Email);
            }
        }

        [Fact]
        public void ThemeSwitchFollowsDynamicResourcesAndIsKept()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                // HomePage.xaml (a first-commit page): BestSellerViewAll TextColor="{DynamicResource DarkLabelTextColor}"
                Assert.Equal("#FFEEEEEE", HomeLabelColor(shop));
                shop.OpenProfileTab();
                shop.Phone.TakeOutput();
                shop.Phone.Tap("ThemImage");
                // The first tap leaves theme 0 for the other theme, whose status-bar colour
                // matches the SelectedTheme = 1 start in StartTests.
                Assert.Contains("[statusbar] #FFF4F4F6", shop.Phone.TakeOutput());
                Assert.Equal("#FF222831", HomeLabelColor(shop));
                Assert.Equal("#FF222831", shop.Phone.Ui(() => Top().Descendants().OfType<Label>().First(l => l.Text == "My orders").TextColor.ToHex()));

                // Restarting on the same data folder keeps the switched colour, so the choice was
                // saved.
                shop.Start();
                Assert.Equal("#FF222831", HomeLabelColor(shop));
                shop.OpenProfileTab();
                shop.Phone.Tap("ThemImage");
                Assert.Equal("#FFEEEEEE", HomeLabelColor(shop));
                Assert.Equal(0, shop.Phone.Ui(() => Settings.SelectedTheme));
            }
        }

        [Fact]
        public void SettingsLanguageSwitchesTextsAndDirectionAndIsKept()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.OpenProfileTab();
                shop.Phone.Tap("Settings");
                shop.Phone.Pick("LangPicker", "العربية");
                // The home label already shows Arabic text and the main page flows right to left,
                // before any restart.
                Assert.Contains("BestSellerViewAll \"الأكثر مبيعاً\"", shop.Show());
                Assert.Equal(FlowDirection.RightToLeft, shop.Phone.Ui(() => Application.Current.MainPage.FlowDirection));

                shop.Start();
                Assert.Contains("BestSellerViewAll \"الأكثر مبيعاً\"", shop.Show());
                Assert.Equal(FlowDirection.RightToLeft, shop.Phone.Ui(() => Application.Current.MainPage.FlowDirection));
            }
        }

        [Fact]
        public void ProfileTilesOpenTheirPages()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.OpenProfileTab();
                Assert.Contains("verlab \"v" + shop.Phone.Ui(() => VersionTracking.CurrentVersion) + "\"", shop.Show());
                // Each entry is "tile text:page type". Tapping the tile must push that page titled
                // with the tile text, and back must return to ProfilePage. Favourites and recently
                // viewed share ProductsListPage.
                foreach (var tile in new[] { "My orders:MyOrderPage", "My profile:ProfileEditPage", "Discount codes:MyDiscounts",
                    "My favourites:ProductsListPage", "My addresses:MyAddress", "Recently viewed:ProductsListPage",
                    "Notifications:NotificationPage", "Settings:SettingsPage" })
                {
                    var parts = tile.Split(':');
                    shop.Phone.Tap(parts[0]);
                    Assert.Contains("[page] " + parts[1], shop.Show());
                    Assert.Contains("Title \"" + parts[0] + "\"", shop.Show());
                    shop.Phone.Back();
                    Assert.Contains("[page] ProfilePage", shop.Show());
                }
                shop.Phone.TakeOutput();
                // These tiles leave the app instead of pushing pages, so they are checked through
                // the dial and open lines in the phone's output.
                shop.Phone.Tap("Call centre");
                shop.Phone.Tap("Facebook");
                shop.Phone.Tap("Instagram");
                var output = shop.Phone.TakeOutput();
                Assert.Contains("[dial] +963112000000", output);
                Assert.Contains("[open] https://facebook.example/welnolin", output);
                Assert.Contains("[open] https://instagram.example/welnolin", output);
            }
        }

        /// <summary>
        /// Signs the seeded customer in from a fresh data folder: English on the language page, one
        /// NextButton and three Next taps, then login by Enter on the password entry. It only fits
        /// a Shop opened without signedIn.
        /// </summary>
        static void SignIn(Shop shop)
        {
            shop.Phone.Pick("LangPicker", "English");
            shop.Phone.Tap("NextButton");
            for (int i = 0; i < 3; i++)
                shop.Phone.Tap("Next");
            shop.Phone.Tap("SigninButton");
            shop.Phone.Type("Phone number", "0991000001");
            shop.Phone.Type("passentry", "secret1");
            shop.Phone.Enter("passentry");
        }

        /// <summary>
        /// MainPage is a NavigationPage. When its current page is the TabbedPage, the selected tab
        /// is returned; otherwise the page pushed on top, such as the edit page, is returned.
        /// </summary>
        static Page Top() => ((NavigationPage)Application.Current.MainPage).CurrentPage is TabbedPage tabs ? tabs.CurrentPage
            : ((NavigationPage)Application.Current.MainPage).CurrentPage;

        /// <summary>
        /// Reads the best-sellers link colour on the first tab even while another tab is selected.
        /// It needs the TabbedPage on top of the navigation stack, so the cast fails while a page
        /// is pushed.
        /// </summary>
        static string HomeLabelColor(Shop shop) => shop.Phone.Ui(() => ((TabbedPage)((NavigationPage)Application.Current.MainPage).CurrentPage)
            .Children[0].Descendants().OfType<Label>().First(l => l.StyleId == "BestSellerViewAll").TextColor.ToHex());

        /// <summary>
        /// The seeded customer as the server now stores it, found by phone number; First throws if
        /// no user has that number.
        /// </summary>
        static ShopServer.User User(Shop shop) =>
            shop.Server.Services.GetRequiredService<ShopServer.Shop>().Data.Users.First(u => u.PhoneNumber == "0991000001");
    }
}
