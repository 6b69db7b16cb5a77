/*
 * Code-behind for an order details page. The constructor wraps the passed order in an
 * OrderDetailsViewModel, turns the order's status string into a value for sp.Step and binds the
 * page to the view model. Tap handlers read the tapped StackLayout's BindingContext to do one of
 * three things: fetch a product by ID and open it modally (or show an out-of-stock toast), toggle
 * a list item's expanded state, or push a product page by Id. The remaining handlers forward to
 * the view model to cancel the order, set RateP or reload data when the page appears.
 */
using Target.Models;
using Target.ViewModels.GetProduct;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Models;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Services;
using WelnoLin.ViewModel;
using WelnoLin.Views.Pages.Base;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetails : BasePage
    {
        public Order order;
        bool _open = false;
        public OrderDetailsViewModel ViewModel;

        public OrderDetails(Order order)
        {
            InitializeComponent();
            LoadDataTemplate();
            ViewModel = new OrderDetailsViewModel(order);

            // Statuses "0" to "3" map to steps 1 to 4, so "2" gives step 3. Both "4" and any
            // unrecognised status give step 0.
            switch (order.Status)
            {
                case "0":
                    sp.Step = 1;
                    break;
                case "1":
                    sp.Step = 2;
                    break;
                case "2":
                    sp.Step = 3;
                    break;
                case "3":
                    sp.Step = 4;
                    break;
                case "4":
                    sp.Step = 0;
                    break;
                default:
                    sp.Step = 0;
                    break;
            }
            // ViewModel is already built at this point, so the page's bindings resolve against the
            // wrapped order.
            BindingContext = ViewModel;
            this.order = order;
        }

        private async void ClickItem(object sender, System.EventArgs e)
        {
            if (!(sender is StackLayout stackLayout))
            {
                return;
            }

            var productCM = stackLayout.BindingContext as ProductCM;
            if (productCM == null)
            {
                return;
            }
            var product = await APIServices.GetProduct(productCM.ID);
            // The loading popup is dismissed before the result is checked, so it closes on both
            // the toast path and the navigation path.
            PopupsHelper.Loading.Dismiss(null);

            if (product == null || !product.IsVisible)
            {
                // Android shows its toast through DependencyService. Other platforms use the
                // toolkit toast, which runs right-to-left when the selected language is "ar" and
                // lasts three seconds.
                if (Device.RuntimePlatform == "Android")
                {
                    DependencyService.Get<DependencyServices.Toast>().Show(AppResources.OutOfStockMessage2);
                }
                else
                {
                    // The toast task is discarded rather than awaited, so the handler returns
                    // straight away.
                    _ = this.DisplayToastAsync(new Xamarin.CommunityToolkit.UI.Views.Options.ToastOptions()
                    {
                        IsRtl = Settings.SelectLanguage == "ar",
                        Duration = System.TimeSpan.FromSeconds(3),
                        MessageOptions = new Xamarin.CommunityToolkit.UI.Views.Options.MessageOptions()
                        {
                            Message = AppResources.OutOfStockMessage2,
                        }
                    });
                }
                return;
            }

            if (product != null)
            {
                await Navigation.PushModalAsync(new ProductDetail(product));
            }

        }

        private void OpenDetailClick(object sender, System.EventArgs e)
        {
            if (!(sender is StackLayout stackLayout))
            {
                return;
            }
            var productListModel = stackLayout.BindingContext as ProductListModel;
            if (productListModel != null)
            {
                // With _open false, this line flips VisibleItemDelete (true becomes false, false
                // becomes true). The next line then sets Rotate to 90 when VisibleItemDelete is
                // now true and to 0 when it is false.
                productListModel.VisibleItemDelete = productListModel.VisibleItemDelete == _open;
                productListModel.Rotate = productListModel.VisibleItemDelete == _open ? 0 : 90;

            }
        }

        private async void ProductDetailClick(object sender, System.EventArgs e)
        {

            if (!(sender is StackLayout stackLayout))
            {
                return;
            }
            var productListModel = stackLayout.BindingContext as ProductListModel;

            if (productListModel is null)
            {
                return;
            }
            // This handler passes only the Id and pushes onto the stack. ClickItem instead fetches
            // the product first and opens it modally.
            await Navigation.PushAsync(new ProductDetail(productListModel.Id));
        }



        private void NB_DeleteButtonClick(object sender, System.EventArgs e)
        {
            ViewModel.CancelOrder();
        }

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Tapping here sets the order's RateP to 1.
            ViewModel.Order.RateP = 1;

        }

        private void TapGestureRecognizer_Tapped_1(object sender, System.EventArgs e)
        {
            // Tapping here sets the order's RateP to 2.
            ViewModel.Order.RateP = 2;

        }

        private void TapGestureRecognizer_Tapped_2(object sender, System.EventArgs e)
        {

        }

        private async void BasePage_Appearing(object sender, System.EventArgs e)
        {
            // The view model reloads each time the page appears, not only on first display.
            await ViewModel.Load();
        }
    }
}
