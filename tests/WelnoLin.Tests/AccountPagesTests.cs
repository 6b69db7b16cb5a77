/*
 * Drives the shop app through a simulated phone, against a shop server kept in the same process,
 * to check the Profile tab's account pages: addresses, orders with their rating and cancelling,
 * and discount codes. Each test opens a signed-in Shop, sometimes with the seed data edited as
 * JSON first. It taps and types by visible text or element name, then checks both the screen text
 * from Show and the server's stored user read through User. Where several elements share a label,
 * Tap("#n") picks one by the number the screen dump gives it. TakeOutput returns the toast, popup
 * and clipboard lines and is drained before an action, so the next read holds only that action's
 * lines.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using WelnoLin.Views.ModalPages;
using Xamarin.Forms;
using Xunit;

namespace WelnoLin.Tests
{
    // Jobs 22-24: addresses, orders, discount codes (Profile tab).
    public class AccountPagesTests
    {
        [Fact]
        public void AddressesAreListedAddedMadePrimaryAndDeleted()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                Profile(shop, "My addresses");
                Assert.Contains("شارع الجلاء", shop.Show());
                shop.Phone.Tap("AddButton");
                AddAddress(shop, "Work");
                var screen = shop.Show();
                Assert.Contains("[page] MyAddress", screen);
                Assert.Contains("\"Baramkeh\"", screen);
                // Index 1 is the second "Set as primary" swipe item in the dump, which the next
                // assert shows belongs to the newly added Work address.
                shop.Phone.Tap("#" + Regex.Matches(screen, "#(\\d+) SwipeItem \"Set as primary\"")[1].Groups[1].Value);
                Assert.Equal("Work", User(shop).Addresses.Single(a => a.Primary).Name);
                // The first "Delete" on screen removes the seeded address. The server keeps it
                // with Deleted set rather than dropping it, so the check below filters on
                // !a.Deleted.
                shop.Phone.Tap("Delete");
                screen = shop.Show();
                Assert.DoesNotContain("شارع الجلاء", screen);
                Assert.Contains("\"Work\"", screen);
                Assert.Equal("Work", User(shop).Addresses.Single(a => !a.Deleted).Name);
            }
        }

        [Fact]
        public void AddressFormMarksEmptyFieldsAndRefusesPointsOutsideTheArea()
        {
            // Empties the first seeded user's address list, so the page opens on its empty state.
            using (var shop = Shop.Open(signedIn: true, change: d => d["Users"][0]["Addresses"] = new JArray()))
            {
                Profile(shop, "My addresses");
                Assert.Contains("Nothing here yet", shop.Show());
                shop.Phone.Tap("AddButton");
                shop.Phone.Tap("Add address");
                Assert.Contains("[page] AddNewAddressPage", shop.Show());
                // Before anything is typed, BC and BC7 on the form's view model are Color.Red.
                // They are read through Phone.Ui from the page on top.
                Assert.Equal(Color.Red, shop.Phone.Ui(() => ((AddNewAddressPage)Application.Current.TopPage).ViewModel.BC));
                Assert.Equal(Color.Red, shop.Phone.Ui(() => ((AddNewAddressPage)Application.Current.TopPage).ViewModel.BC7));
                // The device position is set only for this tap and cleared afterwards. A device
                // position alone brings up no OkButton, and after going back BC7 is still red.
                Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(33.70, 36.30);
                shop.Phone.Tap("Mark your place on the map");
                Xamarin.Essentials.Geolocation.Current = null;
                Assert.DoesNotContain("OkButton", shop.Show());
                shop.Phone.Back();
                Assert.Equal(Color.Red, shop.Phone.Ui(() => ((AddNewAddressPage)Application.Current.TopPage).ViewModel.BC7));
                shop.Phone.Tap("Mark your place on the map");
                // A map tap at the same point gives the refusal popup, while AddAddress taps
                // 33.50, 36.25, which the tests treat as accepted.
                shop.Phone.Map(33.70, 36.30);
                Assert.Contains("[popup] MessageBox \"Sorry, we do not deliver to this place\"", shop.Phone.TakeOutput());
                shop.Phone.Tap("OK");
                Assert.DoesNotContain("OkButton", shop.Show());
                shop.Phone.Back();
                // After both refused attempts the server holds no address.
                Assert.Empty(User(shop).Addresses);
                AddAddress(shop, "Home");
                var screen = shop.Show();
                Assert.Contains("\"Home\"", screen);
                Assert.DoesNotContain("Nothing here yet", screen);
            }
        }

        [Fact]
        public void OrderDetailShowsStepsProductsTotalsTakesALikeAndOpensAProduct()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                Profile(shop, "My orders");
                var screen = shop.Show();
                Assert.Contains("\"1002\"", screen);
                Assert.Contains("\"11,500 SP\"", screen);
                shop.Phone.Tap("1001");
                screen = shop.Show();
                Assert.Contains("\"✓ Delivered\"", screen);
                Assert.Contains("\"Red apple\"", screen);
                Assert.Contains("\"K.G X 2\"", screen);
                Assert.Contains("\"11790 \"", screen);
                // Drained so that the toast check below sees only what the like produced.
                shop.Phone.TakeOutput();
                shop.Phone.Tap("LikeButton");
                Assert.Contains("[toast] Thank you for your rating", shop.Phone.TakeOutput());
                Assert.DoesNotContain("LikeButton", shop.Show());
                // A like stores Rate 1, and a dislike with its note (DislikeSendsItsText) stores
                // Rate 2.
                Assert.Equal(1, User(shop).Orders.Single(o => o.Number == 1001).Rate);
                shop.Phone.Tap("Red apple");
                screen = shop.Show();
                Assert.Contains("[page] ProductDetail", screen);
                Assert.Contains("NameLabel \"Red apple\"", screen);
            }
        }

        [Fact]
        public void DislikeSendsItsText()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                Profile(shop, "My orders");
                shop.Phone.Tap("1001");
                shop.Phone.Tap("DislikeButton");
                shop.Phone.Type("ProblemEditor", "the milk was warm");
                shop.Phone.TakeOutput();
                shop.Phone.Tap("RateButton");
                Assert.Contains("[toast] Thank you, we will look into it", shop.Phone.TakeOutput());
                var order = User(shop).Orders.Single(o => o.Number == 1001);
                Assert.Equal(2, order.Rate);
                Assert.Equal("the milk was warm", order.BadNote);
            }
        }

        [Fact]
        public void CancelAsksFirstAndTheServerMayRefuse()
        {
            // Sets the second seeded order's Status to "0", which the detail page shows as "✓
            // Waiting" with a DeleteButton.
            using (var shop = Shop.Open(signedIn: true, change: d => d["Users"][0]["Orders"][1]["Status"] = "0"))
            {
                // This is the server's own order object, so writing its Status below changes what
                // the server sees on the next cancel.
                var order = User(shop).Orders.Single(o => o.Number == 1002);
                Profile(shop, "My orders");
                shop.Phone.Tap("1002");
                Assert.Contains("\"✓ Waiting\"", shop.Show());
                shop.Phone.Tap("DeleteButton");
                shop.Phone.Alert(false);
                Assert.Equal("0", order.Status);
                // With Status "1" on the server, a confirmed cancel is refused: a MessageBox pops
                // up and the status stays "1".
                order.Status = "1";
                shop.Phone.Tap("DeleteButton");
                shop.Phone.Alert(true);
                Assert.Contains("[popup] MessageBox", shop.Phone.TakeOutput());
                Assert.Equal("1", order.Status);
                shop.Phone.Tap("OK");
                // Back at "0", the confirmed cancel succeeds, the server stores "4" and the phone
                // returns to MyOrderPage.
                order.Status = "0";
                shop.Phone.Tap("DeleteButton");
                shop.Phone.Alert(true);
                Assert.Contains("[toast] The order has been cancelled", shop.Phone.TakeOutput());
                Assert.Equal("4", order.Status);
                var screen = shop.Show();
                Assert.Contains("[page] MyOrderPage", screen);
                Assert.Contains("\"Cancelled by you\"", screen);
            }
        }

        [Fact]
        public void DiscountCodesShowStatusAndValueAndATapCopiesTheCode()
        {
            using (var shop = Shop.Open(signedIn: true))
            {
                Profile(shop, "Discount codes");
                var screen = shop.Show();
                // (.|\n)* lets each match cross lines, so these checks only fix the order in the
                // dump: the code, then its status, then its value.
                Assert.Matches("\"SAVE10\"(.|\n)*\"Available\"(.|\n)*\"10 %\"", screen);
                Assert.Matches("\"OLD15\"(.|\n)*\"Expired\"", screen);
                Assert.Matches("\"WELCOME\"(.|\n)*\"Used\"(.|\n)*\"1000 SP\"", screen);
                shop.Phone.TakeOutput();
                // The lazy (.|\n)*? stops at the first "Image OkButton" after MINUS2000, and group
                // 2 holds that image's number.
                var copy = Regex.Match(screen, "\"MINUS2000\"(.|\n)*?#(\\d+) Image OkButton").Groups[2].Value;
                shop.Phone.Tap("#" + copy);
                var output = shop.Phone.TakeOutput();
                Assert.Contains("[clipboard] MINUS2000", output);
                Assert.Contains("[toast] Copied to the clipboard", output);
            }
        }

        /// <summary>
        /// Finds the first seeded user by phone number in the server's Shop service, so the tests
        /// read and change the server's data directly.
        /// </summary>
        static ShopServer.User User(Shop shop) =>
            shop.Server.Services.GetRequiredService<ShopServer.Shop>().Data.Users.Single(u => u.PhoneNumber == "0991000001");

        /// <summary>
        /// Opens the Profile tab and taps the tile whose text is given.
        /// </summary>
        static void Profile(Shop shop, string tile)
        {
            shop.OpenProfileTab();
            shop.Phone.Tap(tile);
        }

        /// <summary>
        /// Fills the address form by its placeholder texts and marks a map point. OkButton confirms
        /// the point, then "Add address" saves. The form must already be on screen.
        /// </summary>
        static void AddAddress(Shop shop, string name)
        {
            shop.Phone.Type("e.g. Home", name);
            shop.Phone.Type("e.g. Old Town", "Mazzeh");
            shop.Phone.Type("e.g. Main Street", "Baramkeh");
            shop.Phone.Type("e.g. Building 12", "Tower 5");
            shop.Phone.Type("e.g. 3", "2");
            shop.Phone.Type("e.g. next to the pharmacy", "near the bank");
            shop.Phone.Tap("Mark your place on the map");
            shop.Phone.Map(33.50, 36.25);
            shop.Phone.Tap("OkButton");
            shop.Phone.Tap("Add address");
        }
    }
}
