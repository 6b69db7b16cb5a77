/*
 * Event handlers for the basket page's cart list. Each handler takes the cart item from the tapped
 * control's BindingContext, finds its position in CartList.Items and reads the item at that
 * position from CartList.ItemsSource. Depending on the handler, it then opens the product popup,
 * changes the quantity within its limits, or removes the item and records the removal. Any
 * exception, including a non-numeric quantity string, is caught and shown in an alert dialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelnoLin.Helpers;
using WelnoLin.Services;
using WelnoLin.Views.Pages.Catalogs;
using WelnoLin.Views.Pages.Details;
using WelnoLin.Views.Pages.PopupPages;
using WelnoLin.Views.Pages.ProfilePages;
using WelnoLin.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FirebasePushNotification;
using WelnoLin.Views.Pages.ProductPages;
using WelnoLin.Views.Pages.Base;
using WelnoLin.Languages;
using WelnoLin.CustomControl;
using WelnoLin.MarkupExtensions;
using WelnoLin.Views.CustomView;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketPage : BasePage
    {

        public BasketPage() : base(false)
        {
            InitializeComponent();
        }

        private void BackButton_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // Closes the popup page on top of the popup stack.
                Navigation.PopPopupAsync();
            }
            catch (Exception exception)
            {
                Methods.AlertDialog(exception.Message);
            }
        }

        private async void ClickItem(object sender, EventArgs e)
        {
            try
            {
                var data = (sender as StackLayout)?.BindingContext as Data_Cart;
                if (data == null)
                    return;

                var index = CartList.Items.IndexOf(data);
                var d = CartList.ItemsSource[index] as Data_Cart;
                if (d == null)
                    return;

                // The explicit comparison with true means both false and a missing value take the
                // else branch and show the no-result alert.
                if (d.ProductIsVisible == true)
                {
                    await PopupNavigation.Instance.PushAsync(new ProductPage(d.ProductID));
                }
                else
                {
                    Methods.AlertDialog(AppResources.NoResult);
                }
            }
            catch (Exception exception)
            {
                Methods.AlertDialog(exception.Message);
            }
        }

        private void MinusClick(object sender, EventArgs e)
        {
            try
            {
                var data = (sender as Image)?.BindingContext as Data_Cart;
                if (data == null)
                    return;

                var index = CartList.Items.IndexOf(data);
                var d = CartList.ItemsSource[index] as Data_Cart;
                if (d == null)
                    return;

                // Qty, Qty_Min and Qty_Step are strings, so a non-numeric value throws here and
                // the catch shows the error message.
                int qty = int.Parse(d.Qty);
                int minQty = int.Parse(d.Qty_Min);
                int unitQty = int.Parse(d.Qty_Step);

                // A decrease is skipped when it would drop below the minimum. For example, with
                // Qty "5", Qty_Min "2" and Qty_Step "2", the first tap sets Qty to "3", and the
                // next tap leaves it alone because 1 is less than 2.
                if (qty - unitQty >= minQty)
                {
                    d.Qty = (qty - unitQty).ToString();
                    UpdateCart(d);
                }
            }
            catch (Exception exception)
            {
                Methods.AlertDialog(exception.Message);
            }
        }

        private void PlusClick(object sender, EventArgs e)
        {
            try
            {
                var data = (sender as Image)?.BindingContext as Data_Cart;
                if (data == null)
                    return;

                var index = CartList.Items.IndexOf(data);
                var d = CartList.ItemsSource[index] as Data_Cart;
                if (d == null)
                    return;

                int qty = int.Parse(d.Qty);
                int maxQty = int.Parse(d.Qty_Max);
                int unitQty = int.Parse(d.Qty_Step);

                // A step is allowed only while the result stays at or below the maximum. With Qty
                // "3", Qty_Max "6" and Qty_Step "2", Qty becomes "5", and the next tap shows the
                // limit message because 7 is greater than 6.
                if (qty + unitQty <= maxQty)
                {
                    d.Qty = (qty + unitQty).ToString();
                    UpdateCart(d);
                }
                else
                {
                    Xamarin.Forms.DependencyService.Get<IMethodsHelper>().ShowMessage("", $"{AppResources.TheAmountCannotExceed} : {d.Qty_Max}");
                }
            }
            catch (Exception exception)
            {
                Methods.AlertDialog(exception.Message);
            }
        }

        async void SwipeItem_Invoked(object sender, EventArgs e)
        {
            try
            {
                var data = (sender as SwipeItem)?.BindingContext as Data_Cart;
                if (data == null)
                    return;

                // Visibility is toggled and DeleteCart is set on the bound item before the 300 ms
                // wait, so the row is removed from ItemsSource only after these changes.
                data.IsCartVisible = !data.IsCartVisible;
                data.DeleteCart = true;

                await Task.Delay(300);

                var index = CartList.Items.IndexOf(data);
                CartList.ItemsSource.RemoveAt(index);

                // The record is written back with DeleteCart set, so the table keeps the item
                // marked as deleted instead of having the row removed.
                DbFunction.InsertOrReplaceCartTable(data);

                // Only a PrimaryMasterDetailPage at the top of the navigation stack is told to
                // refresh its basket. Any other page makes the cast yield null and the call is
                // skipped.
                BasePage mPage = Navigation.NavigationStack.Last() as BasePage;
                (mPage as PrimaryMasterDetailPage)?.UpdateBasketPage();

                await UpdateCart(data, false);
            }
            catch (Exception exception)
            {
                Methods.AlertDialog(exception.Message);
            }
        }
    }
}
