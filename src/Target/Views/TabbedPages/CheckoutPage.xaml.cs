using System;
using WelnoLin.CustomControl;
using WelnoLin.DependencyServices;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Models;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Services;
using WelnoLin.Validations;
using WelnoLin.ViewModel;
using Target.ViewModels.GetProduct;
using WelnoLin.Enums;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages;
using WelnoLin.Views.Pages.Base;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutPage : BasePage
    {
        private CheckoutPageViewModel ViewModel;

        public CheckoutPage()
        {
            InitializeComponent();
            ViewModel = new CheckoutPageViewModel();
            BindingContext = ViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await ViewModel.Load();
        }

        protected override void OnDisappearing()
        {
            Preferences.Set("CartViewModel", JsonConvert.SerializeObject(BasketPageViewModel.Instance));
            base.OnDisappearing();
        }

        private void DeleteItemSwipe(object sender, SwipedEventArgs e)
        {
            if (!((sender as PancakeView) is { } pancakeView)) return;

            if (!(pancakeView.BindingContext is ProductListModel product)) return;
            product.VisibleItemDelete = true;
            VisibleDelete(product.Id);
        }
        private void UndeleteItem(object sender, SwipedEventArgs e)
        {
            if (!((sender as PancakeView) is { } pancakeView)) return;

            if (!(pancakeView.BindingContext is ProductListModel product)) return;
            product.VisibleItemDelete = false;
            VisibleDelete(product.Id);
        }
        private void VisibleDelete(int id)
        {
        }

        private async void ClickItem(object sender, EventArgs e)
        {
            if (!((sender as StackLayout) is { } stack)) return;
            if (!(stack.BindingContext is ProductCM item)) return;
            var product = await APIServices.GetProduct(item.ID);
            PopupsHelper.Loading.Dismiss(null);
            if (product == null || product.isAvailable == false)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    DependencyService.Get<Toast>().Show(AppResources.OutOfStockMessage);
                }
                else
                {
                    ToastOptions options = new ToastOptions
                    {
                        IsRtl = Settings.SelectLanguage == "ar",
                        Duration = TimeSpan.FromSeconds(3d),
                        MessageOptions = new MessageOptions()
                        {
                            Message = AppResources.OutOfStockMessage,
                        },
                    };
                    this.DisplayToastAsync(options);
                }

                return;
            }
            await Navigation.PushModalAsync(new ProductDetail(product));
        }

        private async void ContinueWithPaypal(Object sender, EventArgs e)
        {
        }

        #region Actions

        void MinusClick(object sender, System.EventArgs e)
        {
            if (!((sender as Image) is { } image)) return;
            if (!(image.BindingContext is ProductCM product)) return;
            if (product.Qty > 1)
            {
                product.Qty--;
            }

            ViewModel.CalculateTotal();
        }
        void PlusClick(object sender, System.EventArgs e)
        {
            if (!((sender as Image) is { } image)) return;
            if (!(image.BindingContext is ProductCM product)) return;
            product.Qty++;
            ViewModel.CalculateTotal();
        }

        #endregion

        private async void SwipeItem_Invoked(object sender, EventArgs e)
        {
            if (!((sender as SwipeItem) is { } swipeItem)) return;
            if (!(swipeItem.BindingContext is ProductCM product)) return;
            ViewModel.Products.Remove(product);

            if (await APIServices.DeleteProduct(product.DetailsID, false))
            {
                Preferences.Set("CartViewModel", JsonConvert.SerializeObject(BasketPageViewModel.Instance));

                ViewModel.CalculateTotal();
            }
            else
            {
                ViewModel.Products.Add(product);
            }
        }
    }
}
