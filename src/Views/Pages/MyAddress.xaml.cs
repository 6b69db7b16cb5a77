/*
 * Shows the user's addresses through a view model that is built and bound once, then reloaded each
 * time the page appears. Swipe items hand their bound address to the view model to delete it or
 * make it primary, and tapping an order pushes its detail page. The add button opens a modal page.
 * When that page disappears with a non-null address, the address is appended to the bound list.
 */
using System;
using WelnoLin.Models;
using WelnoLin.Views.ModalPages;
using WelnoLin.ViewModel;
using WelnoLin.Views.Pages.Base;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAddress : BasePage
    {
        #region Private Members
        /// <summary>
        /// Nothing here assigns this, so it stays false and the comparisons in OpenDetailClick act
        /// as negations.
        /// </summary>
        bool _open = false;
        #endregion
        #region ViewModel
        MyAddressPageViewModel ViewModel;
        #endregion
        #region End Pages
        OrderDetails OrderDetails;
        AddNewAddressPage AAPage;
        #endregion
        #region Outer Class
        #endregion
        public MyAddress()
        {
            InitializeComponent();
            ViewModel = new MyAddressPageViewModel();
            BindingContext = ViewModel;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list reloads after returning from pushed or modal
            // pages.
            ViewModel.Load();
        }
        #region Events
        private void OpenDetailClick(object sender, EventArgs e)
        {
            if (!(sender is StackLayout stackLayout))
                return;

            if (!(stackLayout.BindingContext is ProductListModel productListModel))
                return;
            // With _open false, this toggles the flag: true becomes false and false becomes true.
            productListModel.VisibleItemDelete = productListModel.VisibleItemDelete == _open;
            // Reads the already toggled flag, so a shown delete item gets a rotation of 90 and a
            // hidden one gets 0.
            productListModel.Rotate = productListModel.VisibleItemDelete == _open ? 0 : 90;

        }
        private async void ProductDetailClick(object sender, EventArgs e)
        {
            if (!(sender is StackLayout stackLayout))
                return;

            if (!(stackLayout.BindingContext is Target.Models.Order order))
                return;
            OrderDetails = new OrderDetails(order);
            OrderDetails.Disappearing += OrderDetails_Disappearing;
            await Navigation.PushAsync(OrderDetails);
        }
        private void OrderDetails_Disappearing(object sender, EventArgs e)
        {

        }
        private async void SwipeItem_Invoked(object sender, EventArgs e)
        {
            if (!(sender is SwipeItem swipeItem))
                return;

            if (!(swipeItem.BindingContext is Target.Models.UserAddress item))
                return;
            await ViewModel.Delete(item);
        }
        private async void SwipeItem_Invoked_1(object sender, EventArgs e)
        {
            if (!(sender is SwipeItem swipeItem))
                return;

            if (!(swipeItem.BindingContext is Target.Models.UserAddress item))
                return;
            await ViewModel.SetPrimary(item);
        }
        #endregion
        private void NavigationBarPartialView_AddButtonClick(object sender, EventArgs e)
        {
            AAPage = new AddNewAddressPage(ViewModel.Positions);
            AAPage.Disappearing += AAPage_Disappearing;
            // The call is not awaited. The new address is collected in AAPage_Disappearing
            // instead.
            Navigation.PushModalAsync(AAPage);
        }

        private void AAPage_Disappearing(object sender, EventArgs e)
        {
            // A null address leaves the list and the layout state unchanged.
            if (AAPage.ViewModel.Address != null)
            {
                ViewModel.Addresses.Add(AAPage.ViewModel.Address);
                // Resets the layout state after the add so the page shows its normal content
                // rather than a state layout.
                ViewModel.MainState = Xamarin.CommunityToolkit.UI.Views.LayoutState.None;
            }
        }
    }
}
