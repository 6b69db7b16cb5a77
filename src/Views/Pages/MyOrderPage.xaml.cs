/*
 * Xamarin.Forms page that binds to its view model, reloads that model each time the page appears,
 * toggles the expanded state of a tapped product row, and opens an order details page for a tapped
 * order.
 */
using System;
using System.Net.Http;

using Target.Models;

using WelnoLin.CustomControl;
using WelnoLin.Models;
using WelnoLin.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyOrderPage : WelnoLin.Views.Pages.Base.BasePage
    {
        bool _open = false;
        MyOrderPageViewModel ViewModel;
        OrderDetails OrderDetails;
        public MyOrderPage()
        {
            InitializeComponent();
            ViewModel = new MyOrderPageViewModel();
            this.BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the model is also reloaded when the user comes back
            // from the details page.
            ViewModel.Load();
        }

        void OpenDetailClick(object sender, EventArgs e)
        {
            if (!(sender is StackLayout stackLayout))
                return;
            if (!(stackLayout.BindingContext is ProductListModel productListModel))
                return;
            // Since _open stays false, this flips the flag: false becomes true, and true becomes
            // false.
            productListModel.VisibleItemDelete = productListModel.VisibleItemDelete == _open;
            // The rotation follows the new flag, so a row that becomes true is set to 90 and a row
            // that becomes false is set to 0.
            productListModel.Rotate = (productListModel.VisibleItemDelete == _open) ? 0 : 90;
        }

        async void ProductDetailClick(object sender, EventArgs e)
        {
            if (!(sender is StackLayout stackLayout))
                return;
            if (!(stackLayout.BindingContext is Target.Models.Order order))
                return;
            // A new details page is built for each tap, and it is kept in the field.
            OrderDetails = new OrderDetails(order);
            OrderDetails.Disappearing += OrderDetails_Disappearing;
            await Navigation.PushAsync(OrderDetails);
        }

        private void OrderDetails_Disappearing(object sender, EventArgs e)
        {
        }
    }
}
