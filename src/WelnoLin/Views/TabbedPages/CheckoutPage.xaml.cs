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

        private DataTemplate CreateOrderItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var productImage = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 70,
                    WidthRequest = 70
                };
                productImage.SetBinding(Image.SourceProperty, new Binding("Img", stringFormat: "https://images.shop.example/imgs/144x144{0}"));

                var imageFrame = new PancakeView
                {
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 10, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                imageFrame.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");
                imageFrame.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(35));
                imageFrame.Content = productImage;

                var lblName = new Label { FontSize = 15 };
                lblName.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                lblName.SetBinding(Label.TextProperty, "DisplayName");
                lblName.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");

                var spanUnit = new Span();
                spanUnit.SetBinding(Span.TextProperty, "DisplayProductUnit");
                var spanQty = new Span();
                spanQty.SetBinding(Span.TextProperty, "Qty");
                var formattedUnit = new FormattedString();
                formattedUnit.Spans.Add(spanUnit);
                formattedUnit.Spans.Add(new Span { Text = " X " });
                formattedUnit.Spans.Add(spanQty);

                var lblUnit = new Label { FontSize = 12 };
                lblUnit.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                lblUnit.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");
                lblUnit.FormattedText = formattedUnit;

                var attributes = new RepeaterView { VerticalOptions = LayoutOptions.FillAndExpand };
                attributes.SetBinding(RepeaterView.ItemsSourceProperty, "Atts");
                attributes.SetBinding(VisualElement.IsVisibleProperty, "ProductIsVisible");
                attributes.SetValue(RepeaterView.ItemTemplateProperty, CreateAttributeItemTemplate());

                var details = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                details.Children.Add(lblName);
                details.Children.Add(lblUnit);
                details.Children.Add(attributes);

                var lblPrice = new Label
                {
                    Margin = new Thickness(0, 0, 10, 0),
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                lblPrice.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                lblPrice.SetBinding(Label.TextProperty, new PriceFormat { Price = "Total" }.ProvideValue(null) as BindingBase);
                lblPrice.SetDynamicResource(Label.TextColorProperty, "PriceLabelColor");

                var itemLayout = new StackLayout
                {
                    Padding = new Thickness(5),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                itemLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
                var tapGestureRecognizerItem = new TapGestureRecognizer();
                tapGestureRecognizerItem.Tapped += ClickItem;
                itemLayout.GestureRecognizers.Add(tapGestureRecognizerItem);
                itemLayout.Children.Add(imageFrame);
                itemLayout.Children.Add(details);
                itemLayout.Children.Add(lblPrice);

                var swipeView = new SwipeView { Content = itemLayout };

                var itemFrame = new PancakeView
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0),
                    HeightRequest = 80
                };
                itemFrame.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");
                itemFrame.Content = swipeView;

                return new ViewCell { View = itemFrame };
            });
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

        private void ClickItem(object sender, EventArgs e)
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
                            var cachedData = downloader.DownloadAsync(url).Result;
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
                Task.Run(async () =>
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
