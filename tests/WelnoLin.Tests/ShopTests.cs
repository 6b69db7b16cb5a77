/*
 * Checks the shopping screens end to end against the in-process server: home and its offline
 * cache, categories, search paging and error states, view-all lists, product detail limits,
 * basket, favourites and the back button. Screens are read as text. Cards counts product cards,
 * and Between cuts out one section by the names of the controls around it. Server effects are read
 * through Customer, and several tests stop the server part way.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace WelnoLin.Tests
{
    /// <summary>Jobs 12-18 and 28: home, categories, search, view-all lists, product detail, basket, favourites, back button.</summary>
    public class ShopTests
    {
        /// <summary>
        /// Takes the first stored user as the customer whose cart and favourites the tests check.
        /// </summary>
        static ShopServer.User Customer(Shop shop) => shop.Server.Services.GetRequiredService<ShopServer.Shop>().Data.Users[0];

        /// <summary>
        /// Each product card shows its image at 144x144 in the screen text, so counting that marker
        /// counts cards; the first search page below gives 20.
        /// </summary>
        static int Cards(string screen) => Regex.Matches(screen, "image=144x144").Count;

        /// <summary>The part of the screen from the line holding <paramref name="from"/> to the one holding <paramref name="to"/>.</summary>
        static string Between(string screen, string from, string to)
        {
            // The end marker is searched only from the start marker on, so an earlier match of it
            // is skipped. Math.Max keeps the index at zero when the start marker is missing.
            // Example: from at 10 and to at 50 gives the 40 characters from 10. A missing start
            // gives an empty string, and a missing end runs to the screen's end.
            int a = screen.IndexOf(from), b = screen.IndexOf(to, Math.Max(a, 0));
            return a < 0 ? "" : screen.Substring(a, (b < 0 ? screen.Length : b) - a);
        }

        [Fact]
        public void HomeShowsTheShopAndTheCacheOnTheNextStart()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                var screen = shop.Show();
                Assert.Contains("slide-apples.png", screen);
                Assert.Contains("Fruits & Vegetables", Between(screen, "CategoriesScrollView", "BestSellerViewAll"));
                Assert.Contains("Tomato", Between(screen, "BestSellerViewAll", "FavViewAllLabel"));
                Assert.Contains("Banana", Between(screen, "FavViewAllLabel", "RandomProducts"));
                Assert.Equal(8, Cards(Between(screen, "RandomProducts", "[tabs]")));
                // The slide has no text, so it is tapped by its element number taken from its
                // screen line.
                shop.Phone.Tap(Regex.Match(screen, @"(#\d+) CachedImage image=slide-apples").Groups[1].Value);
                Assert.Contains("NameLabel \"Red apple\"", shop.Show());
                shop.Phone.Tap("BackButton");
                Assert.Contains("[page] HomePage", shop.Show());
                shop.Phone.Tap("Cow milk");
                shop.Phone.Back();
                // Opening a product and going back adds it to the recently viewed section.
                Assert.Contains("Cow milk", Between(shop.Show(), "LastViewViewAll", "RandomProducts"));

                // With the server stopped, the restarted app still shows categories, recently
                // viewed and eight random cards, so home is rebuilt from what the last run kept in
                // the data folder.
                shop.Server.StopAsync().GetAwaiter().GetResult();
                shop.Start();
                screen = shop.Show();
                Assert.Contains("Fruits & Vegetables", screen);
                Assert.Contains("Cow milk", Between(screen, "LastViewViewAll", "RandomProducts"));
                Assert.Equal(8, Cards(Between(screen, "RandomProducts", "[tabs]")));
            }
        }

        [Fact]
        public void CategoryWithSubcategoriesListsThemOtherwiseItsProducts()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.Phone.Tap("Fruits & Vegetables");
                var screen = shop.Show();
                // A category with subcategories opens their list. A subcategory opens the products
                // page, titled with its name and showing only its products.
                Assert.Contains("[page] CategoryListPage", screen);
                Assert.Contains("Seasonal fruits", screen);
                shop.Phone.Tap("Vegetables");
                screen = shop.Show();
                Assert.Contains("[page] FullProductsListPage", screen);
                Assert.Contains("Title \"Vegetables\"", screen);
                Assert.Contains("Tomato", screen);
                Assert.DoesNotContain("Banana", screen);

                // Two backs leave the products page and the subcategory list, ending on home.
                shop.Phone.Tap("BackButton");
                shop.Phone.Tap("BackButton");
                shop.Phone.Tap("Dairy");
                screen = shop.Show();
                Assert.Contains("[page] FullProductsListPage", screen);
                Assert.Contains("Cow milk", screen);
                Assert.DoesNotContain("Tomato", screen);
            }
        }

        [Fact]
        public void SearchOffersEarlierSearchesAndLoadsMorePagesOnScrolling()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.Phone.Type("SearchEntry", "a e");
                shop.Phone.Enter("SearchEntry");
                Assert.Contains("Title \"Search results\"", shop.Show());
                // The broad query fills a first page of 20 cards; scrolling the list loads more,
                // 25 in all.
                Assert.Equal(20, Cards(shop.Show()));
                shop.Phone.Scroll("BestSeller");
                Assert.Equal(25, Cards(shop.Show()));

                // a new search on the results page starts its pages again
                shop.Phone.Type("SearchEntry", "pepper");
                shop.Phone.Enter("SearchEntry");
                // Two cards, not 22, show that the pepper results replaced the earlier ones. The
                // broad query plus one scroll gives 25 again, so paging restarted from the first
                // page.
                Assert.Equal(2, Cards(shop.Show()));
                shop.Phone.Type("SearchEntry", "a e");
                shop.Phone.Enter("SearchEntry");
                shop.Phone.Scroll("BestSeller");
                Assert.Equal(25, Cards(shop.Show()));

                shop.Phone.Tap("BackButton");
                shop.Phone.Type("SearchEntry", "pe");
                // Earlier searches are offered filtered by the typed text: "pe" lists pepper
                // alone, leaving out the earlier "a e".
                Assert.Contains("suggestions=[pepper]", shop.Show());
            }
        }

        [Fact]
        public void SearchShowsNoItemsAndTheErrorStateWhenTheServerIsGone()
        {
            // The change hook edits the seed data before the server starts, leaving the first
            // product without units.
            using (var shop = Shop.Open(signedIn: true, change: d => d["Products"][0]["Units"] = new Newtonsoft.Json.Linq.JArray()))
            {
                // a product that has no units left is still listed
                shop.Phone.Type("SearchEntry", "apple");
                shop.Phone.Enter("SearchEntry");
                // No crash line may reach the phone's output while a product without units is
                // listed.
                Assert.DoesNotContain("[crash]", shop.Phone.TakeOutput());
                Assert.Contains("\"Red apple\"", shop.Show());
                shop.Phone.Tap("BackButton");

                shop.Phone.Type("SearchEntry", "zzz");
                shop.Phone.Enter("SearchEntry");
                Assert.Contains("Nothing here yet", shop.Show());
                shop.Phone.Tap("BackButton");

                // Once the server stops, a search shows the error text and a Retry button with no
                // cards.
                shop.Server.StopAsync().GetAwaiter().GetResult();
                shop.Phone.Type("SearchEntry", "pepper");
                shop.Phone.Enter("SearchEntry");
                var screen = shop.Show();
                Assert.Contains("We encountered a problem", screen);
                Assert.Contains("Button \"Retry\"", screen);
                Assert.Equal(0, Cards(screen));

                // a search from the results page fails the same way
                shop.Phone.Enter("SearchEntry");
                // Enter on the results page repeats the search for the text still in the entry,
                // which also fails.
                Assert.Contains("We encountered a problem", shop.Show());
            }
        }

        [Fact]
        public void SearchFetchesAPageAgainAfterItFailed()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.Phone.Type("SearchEntry", "a e");
                shop.Phone.Enter("SearchEntry");
                // The address is kept so a new server can start where the app's API URL still
                // points.
                var url = shop.Server.Urls.First();
                shop.Server.StopAsync().GetAwaiter().GetResult();
                shop.Phone.Scroll("BestSeller");
                Assert.DoesNotContain("ActivityIndicator (running)", shop.Show());
                // The new server starts with the default seed data. Scrolling again must fetch the
                // page that failed, giving 25 cards as in the search test above.
                var again = ShopServer.Server.StartAsync(url).GetAwaiter().GetResult();
                try
                {
                    shop.Phone.Scroll("BestSeller");
                    Assert.Equal(25, Cards(shop.Show()));
                }
                finally
                {
                    // Shop.Dispose only stops its own Server, so this second one is stopped here.
                    again.StopAsync().GetAwaiter().GetResult();
                }
            }
        }

        [Fact]
        public void ViewAllOpensTheListsOfProducts()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                // Best sellers lists 6 cards, the seeded favourites list holds only Banana, and
                // recently viewed holds just the product opened in this test.
                shop.Phone.Tap("BestSellerViewAll");
                var screen = shop.Show();
                Assert.Contains("[page] ProductsListPage", screen);
                Assert.Contains("Title \"Best sellers\"", screen);
                Assert.Equal(6, Cards(screen));
                shop.Phone.Tap("BackButton");
                shop.Phone.Tap("FavViewAllLabel");
                screen = shop.Show();
                Assert.Contains("Title \"My favourites\"", screen);
                Assert.Contains("Banana", screen);
                Assert.Equal(1, Cards(screen));
                shop.Phone.Tap("BackButton");
                shop.Phone.Tap("Tomato");
                shop.Phone.Back();
                shop.Phone.Tap("LastViewViewAll");
                screen = shop.Show();
                Assert.Contains("Title \"Recently viewed\"", screen);
                Assert.Contains("Tomato", screen);
                Assert.Equal(1, Cards(screen));
            }
        }

        [Fact]
        public void ProductDetailFollowsUnitBaseAttributeAndQuantityLimits()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.Phone.Tap("Red apple");
                var screen = shop.Show();
                Assert.Contains("CatLabel \"Fruits\"", screen);
                // The related-products strip, cut out between BestSellerScrollView and
                // MinusButton, must not offer the T-shirt from another category.
                Assert.DoesNotContain("T-shirt", Between(screen, "BestSellerScrollView", "MinusButton"));
                Assert.Contains("PriceLabel \"4,000 SP\"", screen);
                shop.Phone.Tap("PlusButton");
                shop.Phone.Tap("PlusButton");
                Assert.Contains("FloatQtyEntry text=\"1.2\"", shop.Show());
                // Thirteen minus taps go further down than the quantity allows, so it must stop at
                // its floor of 0.1 instead of reaching zero or below.
                foreach (var i in Enumerable.Range(0, 13))
                    shop.Phone.Tap("MinusButton");
                Assert.Contains("FloatQtyEntry text=\"0.1\"", shop.Show());
                // The Box unit counts whole items. Four plus taps stop at 3, the most that can be
                // added, as the basket test below also shows.
                shop.Phone.Pick("UnitPicker", "Box");
                foreach (var i in Enumerable.Range(0, 4))
                    shop.Phone.Tap("PlusButton");
                screen = shop.Show();
                Assert.Contains("PriceLabel \"35,000 SP\"", screen);
                Assert.Contains("ProductCountLabel \"3\"", screen);
                shop.Phone.Tap("BackButton");

                shop.Phone.Tap("Clothes");
                shop.Phone.Tap("Red cotton T-shirt");
                shop.Phone.TakeOutput();
                shop.Phone.Tap("ImageArea");
                shop.Phone.Pick("BaseAttrPicker", "Blue");
                shop.Phone.Tap("ImageArea");
                // The gallery reports its photo count and base attribute; after picking Blue it
                // shows 2 photos from Blue. Carriage returns are removed so the match does not
                // depend on line endings.
                Assert.Contains("from Red\n[gallery] 2 photos, from Blue", shop.Phone.TakeOutput().Replace("\r", ""));
                screen = shop.Show();
                // Picking Blue puts the blue photo first in ImagesView, changes the price and
                // narrows the size picker to M and L.
                Assert.Matches("ImagesView\\s+#\\d+ CachedImage image=comptshirt-blue.png\\s+#\\d+ Label NameLabel", screen);
                Assert.Contains("PriceLabel \"27,000 SP\"", screen);
                Assert.Contains("items=[M, L]", screen);
                shop.Phone.Tap("BackButton");
                shop.Phone.Tap("BackButton");

                shop.Phone.Type("SearchEntry", "pepper");
                shop.Phone.Enter("SearchEntry");
                shop.Phone.Tap("Red pepper");
                Assert.Contains("Green pepper", Between(shop.Show(), "BestSellerScrollView", "MinusButton"));
            }
        }

        [Fact]
        public void AddToBasketReachesTheServerAndTheBasketTabWithinStock()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.Phone.Tap("Red apple");
                shop.Phone.Pick("UnitPicker", "Box");
                shop.Phone.Tap("PlusButton");
                shop.Phone.Tap("PlusButton");
                // Drains earlier output so the toast check sees only what the add writes.
                shop.Phone.TakeOutput();
                shop.Phone.Tap("AddBasket");
                Assert.Contains("[toast] The product was added to your basket", shop.Phone.TakeOutput());
                // A box with two plus taps reaches the server cart as quantity 3 on product 1, and
                // the basket tab shows it as Box X 3.
                Assert.Equal(3, Customer(shop).Cart.Single(l => l.ProductID == 1).Qty);
                shop.Phone.Tap("Basket");
                var screen = shop.Show();
                Assert.Contains("Red apple", screen);
                Assert.Contains("Box X 3", screen);

                shop.Phone.Tap("Home");
                shop.Phone.Tap("Red apple");
                shop.Phone.Pick("UnitPicker", "Box");
                shop.Phone.Tap("AddBasket");
                // One more box on top of the 3 already in the basket is refused with a toast. The
                // detail page stays, and the server line keeps 3.
                Assert.Contains("[toast] The quantity is not available", shop.Phone.TakeOutput());
                Assert.Contains("[page] ProductDetail", shop.Show());
                Assert.Equal(3, Customer(shop).Cart.Single(l => l.ProductID == 1).Qty);

                shop.Phone.Tap("BackButton");
                shop.Phone.Tap("Clothes");
                shop.Phone.Tap("Red cotton T-shirt");
                shop.Phone.Pick("BaseAttrPicker", "Blue");
                shop.Phone.Tap("PlusButton");
                shop.Phone.Tap("AddBasket");
                shop.Phone.Tap("Red cotton T-shirt");
                shop.Phone.Pick("BaseAttrPicker", "Blue");
                // Picks L in the size picker that currently shows M.
                shop.Phone.Pick("M", "L");
                shop.Phone.Tap("AddBasket");
                Assert.Contains("[toast] The quantity is not available", shop.Phone.TakeOutput());
                // After two blue shirts were added, the add in another size is refused, and the
                // server lines for product 302 still total 2.
                Assert.Equal(2, Customer(shop).Cart.Where(l => l.ProductID == 302).Sum(l => l.Qty));
            }
        }

        [Fact]
        public void GuestIsAskedToSignInToAddToBasketOrFavourite()
        {
            using (var shop = Shop.Open())
            {
                // These preferences skip the first-launch pages and choose English but hold no
                // login, so the restarted app starts signed out.
                File.WriteAllText(Path.Combine(shop.DataDir, "preferences.json"), "{\"FirstLaunch\":\"False\",\"SelectLanguage\":\"en\"}");
                shop.Start();
                shop.Phone.Tap("Continue as guest");
                shop.Phone.Tap("Red apple");
                shop.Phone.Tap("AddBasket");
                // Both the basket button and the heart ask a guest to sign in through the
                // LoginRequest popup. Later closes it, Sign in opens LoginPage, and the server
                // cart stays empty.
                Assert.Contains("[popup] LoginRequest", shop.Show());
                shop.Phone.Tap("Later");
                shop.Phone.Tap("favImage");
                Assert.Contains("[popup] LoginRequest", shop.Show());
                shop.Phone.Tap("Sign in");
                Assert.Contains("[page] LoginPage", shop.Show());
                Assert.Empty(Customer(shop).Cart);
            }
        }

        [Fact]
        public void FavouriteHeartReachesTheServerAndHome()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.Phone.Tap("Red apple");
                shop.Phone.Tap("favImage");
                // The filled heart shows as favImage2. After going back, product id 1 is in the
                // server favourites and in the home favourites section.
                Assert.Contains("favImage2", shop.Show());
                shop.Phone.Back();
                Assert.Contains(1L, Customer(shop).Favs);
                Assert.Contains("Red apple", Between(shop.Show(), "FavViewAllLabel", "RandomProducts"));

                // off again from another list than the favourites one
                shop.Phone.Tap("Banana");
                shop.Phone.Tap("favImage2");
                shop.Phone.Back();
                // Banana leaves both the server list and the home favourites section, cut out up
                // to LastViewViewAll, while Red apple stays.
                Assert.DoesNotContain(2L, Customer(shop).Favs);
                var favourites = Between(shop.Show(), "FavViewAllLabel", "LastViewViewAll");
                Assert.DoesNotContain("Banana", favourites);
                Assert.Contains("Red apple", favourites);
            }
        }

        [Fact]
        public void BackButtonAsksTwiceOnHomeAndLeadsBasketAndProfileHome()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                shop.Phone.TakeOutput();
                shop.Phone.Back();
                // The first back on home only shows a toast and stays; the second is reported as
                // not handled by the app.
                Assert.Contains("[toast] Press back again to exit", shop.Phone.TakeOutput());
                Assert.Contains("[page] HomePage", shop.Show());
                shop.Phone.Back();
                Assert.Contains("[back] nothing handled it", shop.Phone.TakeOutput());

                // Back from the basket and profile tabs selects the home tab instead.
                shop.Phone.Tap("Basket");
                shop.Phone.Back();
                Assert.Contains("[page] HomePage", shop.Show());
                shop.OpenProfileTab();
                Assert.Contains("[page] ProfilePage", shop.Show());
                shop.Phone.Back();
                Assert.Contains("[page] HomePage", shop.Show());
            }
        }
    }
}
