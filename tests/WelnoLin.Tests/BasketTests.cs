/*
 * Checks the basket, the checkout and the success page by driving the phone and then comparing the
 * screen dump with the server's stored cart, orders and settings. Cart and Line seed the
 * customer's basket as JSON lines in the shape the server's data file uses. Some tests change the
 * live server data in the middle, such as stock, order limits, opening hours or addresses, to
 * provoke each refusal in turn. At finds the unnamed icons by their glyph text. Data reaches the
 * live server data, and Customer returns its first user, the signed-in customer.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WelnoLin.Tests
{
    /// <summary>Jobs 19-21: the basket, the checkout and the success page.</summary>
    public class BasketTests
    {
        /// <summary>
        /// These are the screen-dump texts of the plus and minus icons, which carry no name, so At
        /// locates them by this text.
        /// </summary>
        const string Plus = "Glyph: \uEFC2", Minus = "Glyph: \uEF9A";

        [Fact]
        public void BasketShowsWhatWasAddedEditsItOnTheServerAndEmpties()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                var p = shop.Phone;
                p.Tap("Cow milk");
                // Picks the Skimmed option, which the basket then lists as "Fat : Skimmed".
                p.Pick("Full fat", "Skimmed");
                p.Tap("AddBasket");
                p.Tap("Basket");
                Assert.Contains("Fat : Skimmed", shop.Show());
                // Two pluses and one minus leave a quantity of 2, checked both on screen and in
                // the server's cart, so each tap reaches the server.
                p.Tap(At(shop, Plus));
                p.Tap(At(shop, Plus));
                p.Tap(At(shop, Minus));
                var screen = shop.Show();
                Assert.Contains("Liter X 2", screen);
                // Two litres of skimmed milk at 4,000 SP each come to 8,000 SP.
                Assert.Contains("Label \"8,000 SP\"", screen);
                Assert.Equal(2f, Customer(shop).Cart.Single().Qty);

                // Tapping a line opens its product detail, and Back returns to the basket.
                p.Tap("Cow milk");
                Assert.Contains("[page] ProductDetail", shop.Show());
                p.Back();
                p.Tap("Check out");
                Assert.Contains("[page] CheckoutPage", shop.Show());
                p.Back();
                // a delete the server does not answer keeps the line
                p.Ui(() => WelnoLin.Services.APIServices.APIUrl = shop.ApiUrl + "gone/");
                p.Tap("Delete");
                Assert.DoesNotContain("[crash]", p.TakeOutput());
                p.Tap("OK");
                p.Ui(() => WelnoLin.Services.APIServices.APIUrl = shop.ApiUrl);
                Assert.Single(Customer(shop).Cart);
                // With the real URL, the delete empties the basket both on screen and on the
                // server.
                p.Tap("Delete");
                Assert.Contains("Your basket is empty", shop.Show());
                Assert.Empty(Customer(shop).Cart);
            }
        }

        [Fact]
        public void BasketKeepsEachLineWithinItsMaximumAndTellsWhatIsOutOfStock()
        {
            // blue T-shirt M (2 in stock, shared with the L line), full-fat milk, skimmed milk, mango (none in stock), blue T-shirt L
            using (var shop = Shop.Open(signedIn: true, change: Cart(Line(302, 1, (0, 0)), Line(201, 1, (0, 0)), Line(201, 1, (0, 1)), Line(4, 1), Line(302, 1, (0, 1)))))
            {
                var p = shop.Phone;
                p.Tap("Basket");
                // Plus on the M shirt stays at 1, because the L line already holds the second of
                // the 2 shared in stock. Minus on the full-fat milk stays at 1, the lowest
                // quantity. Plus on the skimmed milk goes to 2.
                p.Tap(At(shop, Plus, 0));
                p.Tap(At(shop, Minus, 1));
                p.Tap(At(shop, Plus, 2));
                Assert.Equal(new[] { 1f, 1f, 2f, 1f, 1f }, Customer(shop).Cart.Select(l => l.Qty));
                var screen = shop.Show();
                Assert.Contains("Out of stock", screen);
                Assert.Contains("Label \"67,500 SP\"", screen); // 27,000 + 3,500 + 2 x 4,000 + 29,000, the mango left out

                p.TakeOutput();
                // Tapping the out-of-stock mango shows a toast and stays on the basket instead of
                // opening the product.
                p.Tap("Mango");
                Assert.Contains("[toast] This product is out of stock", p.TakeOutput());
                Assert.Contains("[page] BasketPage", shop.Show());
            }
        }

        [Fact]
        public void BasketSendsAgainAQuantityTheServerRefused()
        {
            using (var shop = Shop.Open(signedIn: true, change: Cart(Line(101, 1), Line(103, 1))))
            {
                var p = shop.Phone;
                p.Tap("Basket");
                // With stock cut to 1, the server refuses the tomato's plus. Once stock is back at
                // 40, the next change sends that refused 2 again along with the new one, so both
                // lines end at 2.
                var tomato = Data(shop).Products.Single(x => x.ID == 101).Units[0];
                tomato.Stock = 1;
                p.Tap(At(shop, Plus, 0));
                tomato.Stock = 40;
                p.Tap(At(shop, Plus, 1));
                Assert.Equal(new[] { 2f, 2f }, Customer(shop).Cart.Select(l => l.Qty));
            }
        }

        [Fact]
        public void CheckoutPlacesTheOrderAndContinueShoppingGoesHome()
        {
            using (var shop = Shop.Open(signedIn: true, change: d =>
            {
                // Seeds two full-fat milks, 7,000 SP in all, and a second address named Work with
                // map coordinates.
                Cart(Line(201, 2, (0, 0)))(d);
                ((JArray)d["Users"][0]["Addresses"]).Add(new JObject { ["Name"] = "Work", ["Area"] = "Mezzeh", ["latitudes"] = "33.5000", ["longitude"] = "36.2500" });
            }))
            {
                var p = shop.Phone;
                p.Tap("Basket");
                p.Tap("Check out");
                // Applying a code, clearing it and switching to Work shows the undiscounted total
                // of 7,000 plus 290 delivery.
                p.Type("CodeEntry", "SAVE10");
                p.Tap("CheckCodeButton");
                p.Tap("OK");
                p.Type("CodeEntry", "");
                p.Pick("AddressPicker", "Work");
                Assert.Contains("TotalPriceLabel \"7,290 SP\"", shop.Show());
                // SAVE10 is applied again after the address change: 10 % of 7,000 is 700, so 7,290
                // minus 700 gives 6,590.
                p.Type("CodeEntry", "SAVE10");
                p.Tap("CheckCodeButton");
                p.Tap("OK");
                p.Type("NoteEditor", "Ring twice");
                p.Pick("DeliveryPicker", "18:00");
                var screen = shop.Show();
                Assert.Contains("TotalLabel \"7,000 SP\"", screen);
                Assert.Contains("DiscountLabel \"700 SP\"", screen);
                Assert.Contains("TotalPriceLabel \"6,590 SP\"", screen); // 7,000 + 290 delivery - 10 %

                p.Tap("PlaceOrderButton");
                Assert.Contains("Your order has been placed", shop.Show());
                var order = Customer(shop).Orders.Last();
                // The order keeps the chosen address, the note, the 18:00 delivery time and the
                // total before the discount.
                Assert.Equal(("Work", "Ring twice", TimeSpan.FromHours(18), 7000f), (order.UserAddress.Name, order.Note, order.RequestedTime, order.Total));
                Assert.Equal(Data(shop).Discounts.Single(x => x.Code == "SAVE10").ID, order.DiscountID);
                Assert.Empty(Customer(shop).Cart);

                p.Tap("Continue shopping");
                Assert.StartsWith("[page] HomePage", shop.Show());
            }
        }

        [Fact]
        public void CheckoutTellsUsedExpiredAndUnknownCodesAndChecksATypedCodeBeforeOrdering()
        {
            using (var shop = Shop.Open(signedIn: true, change: Cart(Line(201, 2, (0, 0)))))
            {
                var p = shop.Phone;
                p.Tap("Basket");
                p.Tap("Check out");
                // Each code gets its own refusal. The output is cleared before each check so that
                // the matched text belongs to that code.
                foreach (var (code, message) in new[] { ("WELCOME", "has been used"), ("OLD15", "has expired"), ("NOPE", "does not exist") })
                {
                    p.Type("CodeEntry", code);
                    p.TakeOutput();
                    p.Tap("CheckCodeButton");
                    Assert.Contains(message, p.TakeOutput());
                    p.Tap("OK");
                }
                // A code typed but never checked is still applied when the order is placed, as the
                // stored DiscountID shows.
                p.Type("CodeEntry", "MINUS2000");
                p.Tap("PlaceOrderButton");
                Assert.Contains("Your order has been placed", shop.Show());
                Assert.Equal(Data(shop).Discounts.Single(x => x.Code == "MINUS2000").ID, Customer(shop).Orders.Last().DiscountID);
            }
        }

        [Fact]
        public void PlaceOrderShowsEachRefusalOfTheServer()
        {
            // tomato 2,500 + milk 3,500: over the minimum of 5,000 until the tomatoes run out
            using (var shop = Shop.Open(signedIn: true, change: Cart(Line(101, 1), Line(201, 1, (0, 0)))))
            {
                var p = shop.Phone;
                p.Tap("Basket");
                p.Tap("Check out");
                var data = Data(shop);
                var me = Customer(shop);
                // Applies one server-side change, tries to place the order, dismisses the message
                // and returns what was said, so each case starts again from the checkout page.
                string Refusal(Action meanwhile)
                {
                    meanwhile();
                    p.TakeOutput();
                    p.Tap("PlaceOrderButton");
                    var said = p.TakeOutput();
                    p.Tap("OK");
                    return said;
                }
                // Each change is undone right after its check, so only one refusal is active at a
                // time.
                Assert.Contains("The address was not found", Refusal(() => me.Addresses[0].Deleted = true));
                me.Addresses[0].Deleted = false;
                var tomato = data.Products.Single(x => x.ID == 101).Units[0];
                // With no tomatoes only the 3,500 SP milk remains, which is under the 5,000
                // minimum.
                Assert.Contains("The minimum order is 5000", Refusal(() => tomato.Stock = 0));
                tomato.Stock = 40;
                // A maximum of 5,500 is below the 6,000 total.
                Assert.Contains("The maximum order is", Refusal(() => data.Setting.HeightOrder = 5500));
                data.Setting.HeightOrder = 300000;
                var hour = DateTime.Now.Hour;
                // Opening hours set two to three hours ahead, wrapped with mod 24, make the shop
                // closed now. At 22:00, for example, they become 00:00 to 01:00.
                Assert.Contains("We are closed now", Refusal(() => (data.Setting.Open, data.Setting.Close) = (TimeSpan.FromHours((hour + 2) % 24), TimeSpan.FromHours((hour + 3) % 24))));
                Assert.Contains("Your basket is empty", Refusal(() => me.Cart.Clear()));
                // Stopping the server makes the request fail. The app reports a connection problem
                // without a crash and stays on CheckoutPage.
                var said = Refusal(() => shop.Server.StopAsync().GetAwaiter().GetResult());
                Assert.Contains("Check your internet connection", said);
                Assert.DoesNotContain("[crash]", said);
                Assert.Contains("[page] CheckoutPage", shop.Show());
            }
        }

        [Fact]
        public void CheckoutOpensOnlyOnWhatTheServerAcceptsAndTakesANewAddress()
        {
            using (var shop = Shop.Open(signedIn: true, change: d =>
            {
                // Seeds one milk plus the unavailable mango, and no saved addresses.
                Cart(Line(201, 1, (0, 0)), Line(4, 1))(d);
                d["Users"][0]["Addresses"] = new JArray();
            }))
            {
                var p = shop.Phone;
                p.Tap("Basket");
                p.TakeOutput();
                p.Tap("Check out");
                // Check out first names the mango as unavailable. Next then weighs the rest, 3,500
                // SP, against the 5,000 minimum and returns to the basket.
                Assert.Contains("[popup] EditCart \"This product is no longer available\" \"Mango\"", p.TakeOutput());
                p.Tap("Next");
                Assert.Contains("The minimum order is 5000", p.TakeOutput()); // 3,500 without the mango
                p.Tap("OK");
                Assert.Contains("[page] BasketPage", shop.Show());

                // A second milk makes 7,000 SP, over the minimum, so checkout opens, and Back
                // returns to the basket.
                p.Tap(At(shop, Plus));
                p.Tap("Check out");
                p.Tap("Back");
                Assert.Contains("[page] BasketPage", shop.Show());
                // A maximum of 6,000 is under the 7,000 total, so Next is refused.
                Data(shop).Setting.HeightOrder = 6000;
                p.Tap("Check out");
                p.Tap("Next");
                Assert.Contains("The maximum order is 6000", p.TakeOutput());
                p.Tap("OK");
                Data(shop).Setting.HeightOrder = 300000;

                p.Tap("Check out");
                p.Tap("Next");
                p.TakeOutput();
                p.Tap("PlaceOrderButton");
                // With no address saved, placing the order asks for one. The new-address form is
                // filled through its placeholder texts and a map point, and the new address is
                // then selected.
                Assert.Contains("Please choose an address", p.TakeOutput());
                p.Tap("OK");
                p.Tap("AddAddressButton");
                foreach (var (field, text) in new[] { ("e.g. Home", "Office"), ("e.g. Old Town", "Mezzeh"), ("e.g. Main Street", "Jalaa"), ("e.g. Building 12", "B7"), ("e.g. 3", "2"), ("e.g. next to", "Corner") })
                {
                    p.Type(field, text);
                }
                p.Tap("Mark your place on the map");
                p.Map(33.51, 36.29);
                p.Tap("OkButton");
                p.Tap("Add address");
                Assert.Contains("AddressPicker selected=\"Office\"", shop.Show());
                p.Tap("PlaceOrderButton");
                Assert.Contains("Your order has been placed", shop.Show());
                Assert.Equal("Office", Customer(shop).Orders.Last().UserAddress.Name);
            }
        }

        /// <summary>The #n of the index-th element on the screen whose line holds <paramref name="text"/> (the unnamed + and − icons).</summary>
        static string At(Shop shop, string text, int index = 0) =>
            shop.Show().Split('\n').Where(l => l.Contains(text)).Select(l => l.Trim().Split(' ')[0]).ElementAt(index);

        /// <summary>
        /// Resolves the server's Shop service to reach the live data that the tests read and change
        /// in place.
        /// </summary>
        static ShopServer.ShopData Data(Shop shop) => shop.Server.Services.GetRequiredService<ShopServer.Shop>().Data;

        /// <summary>
        /// The first user is the seeded, signed-in customer, the same one whose basket Cart edits.
        /// </summary>
        static ShopServer.User Customer(Shop shop) => Data(shop).Users[0];

        /// <summary>The seeded customer's basket in the data file.</summary>
        static Action<JObject> Cart(params JObject[] lines) => d => d["Users"][0]["Cart"] = new JArray(lines);

        /// <summary>A basket line: the product's first unit, and (attribute, detail) indexes, with the ids the server gives them.</summary>
        static JObject Line(long product, float qty, params (int Attr, int Detail)[] attrs) => new JObject
        {
            ["DetailsID"] = Guid.NewGuid(),
            ["ProductID"] = product,
            ["Unit"] = $"00000001-0000-0000-0000-{product:x12}",
            ["Qty"] = qty,
            ["Attrs"] = new JArray(attrs.Select(a => $"00000003-{a.Attr:x4}-{a.Detail:x4}-0000-{product:x12}")),
        };
    }
}
