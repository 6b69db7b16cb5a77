using System;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Services;
using WelnoLin.Views.Pages;
using WelnoLin.Views.Pages.Base;
using WelnoLin.ViewModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketPage : BasePage
    {
        BasketPageViewModel ViewModel;
        protected override bool OnBackButtonPressed()
        {
            ((HomeTabbedPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage).GoTOHome();
            return true;
        }
        public BasketPage()
        {
            InitializeComponent();

            ViewModel = BasketPageViewModel.Instance =
new BasketPageViewModel(true);
            BindingContext = ViewModel;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ViewModel.Load();
        }

        protected override void OnDisappearing()
        {
            Preferences.Set("CartViewModel",
  Newtonsoft.Json.JsonConvert.SerializeObject(BasketPageViewModel.Instance));
            base.OnDisappearing();
        }
        async void AddAddressClick(object sender, EventArgs e)
        {

        }
        async void ContinueClick(object sender, EventArgs e)
        {
            if (ViewModel.ProductIsVisible == true)
            {
                await Navigation.PushAsync(new CheckoutPage());
            }
        }
        async void ClickItem(object sender, EventArgs e)
        {
            var grid = sender as StackLayout;
            if (grid == null)
                return;
            var item = grid.BindingContext as ProductCM;
            if (item == null)
                return;

            var Produtc = await APIServices.GetProduct(item.ID);
            PopupsHelper.Loading.Dismiss(null);
            if (Produtc == null || !Produtc.isAvailable)
            {
                if (Device.RuntimePlatform == "Android")
                {

                DependencyService.Get<DependencyServices.Toast>().Show(AppResources.OutOfStockMessage);
                }
                else
                {
                    _ = this.DisplayToastAsync(new Xamarin.CommunityToolkit.UI.Views.Options.ToastOptions
                    {
                        IsRtl = Settings.SelectLanguage == "ar" ? true : false,
                        Duration = TimeSpan.FromSeconds(3),

                        MessageOptions = new Xamarin.CommunityToolkit.UI.Views.Options.MessageOptions
                        {

                            Message = AppResources.OutOfStockMessage

                        }
                    });

                }
               
            }
            else
                await Navigation.PushModalAsync(new ProductDetail(Produtc));
        }
        void MinusClick(object sender, EventArgs e)
        {
            var image = sender as Image;
            if (image == null)
                return;
            var item = image.BindingContext as ProductCM;
            if (item == null)
                return;
            if (item.Qty > 1)
                item.Qty -= 1;
            ViewModel.CalculateTotal();
        }

        void PlusClick(object sender, EventArgs e)
        {
            var image = sender as Image;
            if (image == null)
                return;
            var item = image.BindingContext as ProductCM;
            if (item == null)
                return;
            if(item.Qty < item.Max)
            {
                item.Qty += 1;
                ViewModel.CalculateTotal();
            }
          
        }
        async void SwipeItem_Invoked(object sender, EventArgs e)
        {
            var swip = sender as SwipeItem;
            if (swip == null)
                return;
            var item = swip.BindingContext as ProductCM;
            if (item == null)
                return;
            ViewModel.Products.Remove(item);
            bool isDelete = await APIServices.DeleteProduct(item.DetailsID, false);
            if (isDelete)
            {
                ViewModel.CalculateTotal();
                Preferences.Set("CartViewModel",
Newtonsoft.Json.JsonConvert.SerializeObject(BasketPageViewModel.Instance));
            }
            else
            {
                ViewModel.Products.Add(item);
            }

        }
    }
}
