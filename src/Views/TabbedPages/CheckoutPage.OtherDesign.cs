using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WelnoLin.Views.Pages.Base;
using WelnoLin.Controllers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Stormlion.PhotoBrowser;
using Xamarin.Essentials;
using dotMorten.Xamarin.Forms;
using WelnoLin.Helpers;
using WelnoLin.ViewModels;
using WelnoLin.CustomControl;
using WelnoLin.MarkupExtensions;
using WelnoLin.Views.CustomView;
using Xamarin.CommunityToolkit.Extensions;
#if AOS
using WelnoLin.Droid;
#endif

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\TabbedPages\\CheckoutPage.xaml")]
    public partial class CheckoutPage : BasePage
    {
        ObservableCollection<List<MyOrders>> OrdersStore { get; set; } = new ObservableCollection<List<MyOrders>>();
        private List<List<MyOrders>> CollOrders = new List<List<MyOrders>>();
        private List<List<MyOrders>> FilterCollOrders = new List<List<MyOrders>>();
        private List<List<MyOrders>> FirstStore;
        Dropdown Dropdown;
        ReflectedToolImage Icon;
        CancellationTokenSource SearchCancellationTokenSource;
        CancellationTokenSource AutoSuggestBoxTextChangedCancellationTokenSource;
        private async Task Search(string _key)
        {
            try
            {
                SearchCancellationTokenSource?.Cancel();
                await Task.Delay(10);
                SearchCancellationTokenSource?.Dispose();
                SearchCancellationTokenSource = new CancellationTokenSource();
                var token = SearchCancellationTokenSource.Token;

                await SearchMyOrders(_key, token);
            }
            catch (Exception) { }
        }

        public CheckoutPage()
        {
            try
            {
                InitializeComponent();

                listOrders.ItemTemplate = CreateOrderItemTemplate();

                SetLanguage();

                Dropdown = new Dropdown();
                Dropdown.OnTextChanged += async (sender, e) =>
                {
                    AutoSuggestBoxTextChangedCancellationTokenSource?.Cancel();
                    await Task.Delay(10);
                    AutoSuggestBoxTextChangedCancellationTokenSource?.Dispose();
                    AutoSuggestBoxTextChangedCancellationTokenSource = new CancellationTokenSource();
                    var token = AutoSuggestBoxTextChangedCancellationTokenSource.Token;

                    await SearchMyOrders((string)e.NewTextValue, token);
                };
                Dropdown.QuerySubmitted += async (o, s) =>
                {
                    SearchCancellationTokenSource?.Cancel();
                    await Task.Delay(10);
                    SearchCancellationTokenSource?.Dispose();
                    SearchCancellationTokenSource = new CancellationTokenSource();
                    var token = SearchCancellationTokenSource.Token;
                    await SearchMyOrders((string)s.QueryText, token);
                };

                if (IsIpad)
                    Dropdown.AddButtonWidth = 5.2;
                else if (String.IsNullOrEmpty(Helpers.Settings.Culture) || MainLang.Instance.CultureString.ToLower().Contains("en"))
                    Dropdown.AddButtonWidth = 3.2;

                Dropdown.PlaceholderText = long.Parse(Helpers.Settings.UserToken) <= 0 ? AppResources.Search : AppResources.FullText;
                Dropdown.AddButtonHeight = IsIpad ? 33 : 30;
                Dropdown.SetValue(Grid.ColumnProperty, 0);
                Dropdown.SetValue(Grid.ColumnSpanProperty, 2);

                grdCheckout.Children.Add(Dropdown, 0, 0);

                (Dropdown.Icon as ReflectedToolImage).TintColor = Color.FromHex("#999999");

                Icon = new ReflectedToolImage();
                Icon.ImageSource = "clearData";
                Icon.Margin = (Dropdown.Icon as ReflectedToolImage).Resize(5);
                Icon.MaxReflectionOpacity = 0.2f;
                Icon.IconSize = 5;
                Icon.Icon = "117";
                Icon.TextSize = 8;
                Icon.UseTintColor = true;
                Icon.TintColor = Color.FromHex("#999999");
                var tapGestureRecognizerClear = new TapGestureRecognizer();
                tapGestureRecognizerClear.Tapped += (s, e) =>
                {
                    MessagingCenter.Send<CheckoutPage, bool>(this, new object { }.ToString(), true);
                    Dropdown.cmbData.Text = String.Empty;
                };

                Icon.GestureRecognizers.Add(tapGestureRecognizerClear);

                (Dropdown as View).SetAddIconsToBorder(new List<View>() { Icon });

                FirstStore = (App.MainViewModel as MainViewModel).OrdersStore.OfMyOrders;
                CollOrders = (App.MainViewModel as MainViewModel).OrdersStore.OfMyOrders;
                listOrders.ItemsSource = FirstStore;

                lblToBePaid.IsVisible = long.Parse(Helpers.Settings.UserToken) > 0;
            }
            catch (Exception) { }
        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                MessagingCenter.Send<CheckoutPage, bool>(this, "StatusBarTintenColor#FDE6D9", true);

                if (!AppControl.IsSignedIn)
                    return;

                if ((App.MainViewModel as MainViewModel).IsNewOrder)
                {
                    var path = Preferences.Get(Constants.UserPath, FileSystem.AppDataDirectory);
                    var filename = Path.Combine(path, Constants.OrdersFileName);
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    (App.MainViewModel as MainViewModel).IsNewOrder = false;

                    listOrders.ItemsSource = null;
                    OrdersStore = new ObservableCollection<List<MyOrders>>();

                    CollOrders = new List<List<MyOrders>>();
                    FilterCollOrders = new List<List<MyOrders>>();
                    FirstStore = new List<List<MyOrders>>();

                    Dropdown.cmbData.Text = String.Empty;
                    OrdersStore = null;

                    MessagingCenter.Send<CheckoutPage, string>(this, Constants.Refresh, Constants.Refresh);
                }
            }
            catch (Exception) { }
        }

        private async void ClickItem(object sender, EventArgs e)
        {
            try
            {
                var frame = sender as Xamarin.Forms.StackLayout;

                var OrderMasterItemTappedCommand = new Command((_) =>
                {
                    var model = _ as MyOrders;
                    App.MainViewModel.OfOrder = model;
                    MainViewModel.CoreMethods.PushPageModel<OrderSummaryViewModel>(model);
                });

                var ProductImageTappedCommand = new Command(async (_) =>
                {
                    Task.Run(() => { HapticFeedback.Perform(HapticFeedbackType.LongPress); });
                    try
                    {
                        if(PlatformSpecificIOS.GetIsNavigationBarTranslucent(false))
                            PlatformSpecificIOS.SetIsNavigationBarTranslucent(true);

                        var img = _ as Image;
                        if (img.GetValue(PhotoBrowserImage.IsClickProperty) == null)
                        {
                            List<PhotoBrowserPhoto> photolist = new List<PhotoBrowserPhoto>();
                            var url = (img.Source as UriImageSource).Uri.AbsoluteUri;
                            photolist.Add(new PhotoBrowserPhoto()
                            {
                                URL = url,
                                Caption = "",
                            });

                            var downloader = new FFImageLoading.Forms.WebUtils.Downloader();
#if AOS
                            var cachedData = await downloader.DownloadAsync(url);
                            await Task.Run(() => { InitFullsGallary(photolist, cachedData.GetStream()); });
#elif IOS
                            await Task.Run(() =>
                            {
                                var cachedData = downloader.DownloadAsync(url).Result;
                                InitFullsGallary(photolist, cachedData.GetStream());
                            });
#endif
                        }
                    }
                    catch (Exception) { }
                });

                showIndicator.IsVisible = true;
                await Task.Run(async () =>
                {
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var model = frame.BindingContext as List<MyOrders>;
                        App.CheckoutPageD = model;

                        foreach (var item in model[0].Products)
                        {
                            var imgTap = (((((item as MyOrders).Images[0] as View).
                                Effects[2]).Element) as Grid).
                                Children.First(v => v.GetType() == typeof(Stormlion.PhotoBrowser.PhotoBrowserImage)) as Image;

                            var data = (item as MyOrders).CreationDate +
                                (item as MyOrders).DisplayOrderStatus + Math.Round((item as MyOrders).RemainingSeconds, 8);
                            if (imgTap.ClassId == data)
                            {
                                var _t = new CommencedWidgetTest(frame.BindingContext as List<MyOrders>,
                                    ProductImageTappedCommand, OrderMasterItemTappedCommand);
                                await Task.Run(async () =>
                                {
                                    await _t.GetAsync();
                                });
                                item.ImgOrderProductInfo = "Orders.png";
                                await Task.Delay(200);
                                item.ImgOrderProductInfo = "icon_Info.png";
                                _t.Close();
                            }
                        }
                    });
                });
            }
            catch (Exception) { }
            showIndicator.IsVisible = false;
        }

        public override void SetLanguage()
        {
            try
            {
                base.SetLanguage();

                if (Dropdown != null)
                    Dropdown.PlaceholderText = long.Parse(Helpers.Settings.UserToken) <= 0 ? 
                        AppResources.Search : 
                        AppResources.FullText;

                lblToBePaid.Text = AppResources.ToBePaid;
            }
            catch (Exception) { }
        }
    }
}
