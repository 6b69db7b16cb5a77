/*
 * Shows one product's details, drawn into DetailsLoader2 by the drawing service, above a strip of
 * product images read from the local database. PageParam picks the path: a positive integer is
 * treated as a product id and fetched from the API, and anything else is cast to BaseProdDetail
 * and drawn at once. ParentObject keeps the last drawn product. IsCancelClick makes the toolbar
 * action alternate between redrawing ParentObject and fetching again. Tapping a strip image
 * collects photos for an attribute of the cached parent product and opens them in a modal viewer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Target.ViewModels;
using WelnoLin.ApiService;
using WelnoLin.DbService;
using WelnoLin.Enum;
using WelnoLin.Generic;
using WelnoLin.Methods;
using WelnoLin.Methods.DetailsDisplay;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Models.LocationModel;
using WelnoLin.Models.StaticModels;
using WelnoLin.Services;
using WelnoLin.Views.Mores;
using WelnoLin.Views.Pages.Base;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetail : BasePage {

        /// <summary>
        /// True while DetailsLoader2 holds no child views, for example right after LoadApiDataAsync
        /// clears it and before the response arrives.
        /// </summary>
        protected override bool HasLoaded() => DetailsLoader2.Children.Count == 0;

        /// <summary>
        /// LoadContent uses _drawingService and ShowBestSellers uses _dbManagerService, so both
        /// must be resolved before those methods run.
        /// </summary>
        protected override void InjectServices() {
            _apiDeliveryService = __Resolve<IApiDeliveryService>();
            _apiService = __Resolve<IApiManagerService>();
            _drawingService = __Resolve<IDrawingService>();
            _dbManagerService = __Resolve<IDbManagerService>();
            _settingsService = __Resolve<ISettingsService>();
        }

        /// <summary>
        /// Clearing IsCancelClick means the first toolbar action redraws ParentObject instead of
        /// fetching again.
        /// </summary>
        protected override void ViewIsReady() {
            ProductCountLabel.IsVisible = false;
            IsCancelClick = false;
            MainScroll.VerticalScrollBarVisibility =
                ScrollBarVisibility.Never;
            BestSellerScrollView.VerticalScrollBarVisibility =
                ScrollBarVisibility.Never;
        }

        /// <summary>
        /// The strip is built first on both paths. For example, PageParam 42 fetches product 42,
        /// while a BaseProdDetail is stored and drawn without a network call.
        /// </summary>
        protected override async void PageIsLoaded() {
            ShowBestSellers();
            if (__Int(PageParam) > 0) {
                await LoadApiDataAsync();
                return;
            }
            UpdateParentObjecet((BaseProdDetail)PageParam);
            LoadContent((BaseProdDetail)PageParam);
        }

        /// <summary>
        /// The first action sets the flag and redraws the stored product. The next action clears it
        /// and fetches again, so taps alternate between the two.
        /// </summary>
        protected override async void ToolbarAction() {
            if (IsCancelClick) {
                IsCancelClick = false;
                await LoadApiDataAsync();
                return;
            }
            IsCancelClick = true;
            LoadContent(ParentObject);
        }

        /// <summary>
        /// Null means the strip has not been built yet, so ShowBestSellers fills it only once for
        /// each page instance.
        /// </summary>
        List<Api_BaseProduct_List_Result> BestSellers = null;

        void ShowBestSellers() {
            if (BestSellers == null) {
                BestSellers = _dbManagerService.NewSelectedProductList();
                if (BestSellers?.Count > 0) {
                    // The template closure shares this counter. Each view it creates takes the
                    // next value (0, 1, 2, and so on), and the tap handler later uses that value
                    // as an attribute index.
                    var position = 0;
                    BestSellerList.ItemTemplate = new DataTemplate(() => {
                        CachedImage ImageLoader = new CachedImage() {
                            ErrorPlaceholder = "noimage",
                            Aspect = Aspect.AspectFit,
                            Margin = 0,
                        };
                        // Both bindings format the bound item itself into a URL. The 144x144 image
                        // is the placeholder shown while the full image loads.
                        ImageLoader.SetBinding(CachedImage.LoadingPlaceholderProperty, new Binding(".", stringFormat: "https://media.shop.example/imgs/144x144{0}"));
                        ImageLoader.SetBinding(CachedImage.SourceProperty, new Binding(".", stringFormat: "https://media.shop.example/imgs/comp{0}"));
                        var tapGesture = new TapGestureRecognizer { CommandParameter = position++ };
                        tapGesture.Tapped += TapGestureRecognizer_Tapped;
                        ImageLoader.GestureRecognizers.Add(tapGesture);
                        return new ContentView { Content = ImageLoader };
                    });
                    BestSellerList.ItemsSource = BestSellers;
                } else {
                    // A null or empty list hides the whole strip.
                    BestSellerScrollView.IsVisible = false;
                }
            }
        }

        private BaseProdDetail ParentObject = null;
        bool IsCancelClick = false;

        /// <summary>
        /// The container stays hidden while it is drawn. UseBinding is on only for these calls, and
        /// the filler product is drawn only when LoadBaseProduct returns true.
        /// </summary>
        void LoadContent(BaseProdDetail baseModel) {
            DetailsLoader2.IsVisible = false;
            _drawingService.UseBinding = true;
            if (_drawingService.LoadBaseProduct(DetailsLoader2, baseModel)) {
                _drawingService.LoadFillerProduct(DetailsLoader2, null);
            };
            _drawingService.UseBinding = false;
            DetailsLoader2.IsVisible = true;
        }

        void UpdateParentObjecet(BaseProdDetail baseModel) {
            ParentObject = baseModel;
        }

        void UpdateCarouselView(Api_BaseProduct_Detail_Result res) {
            ProductCountLabel.IsVisible = false;
            // Only active products that have attributes are processed. Attributes with no detail
            // images are dropped, and imgCount sums the rest: attributes with 3 and 0 images leave
            // one entry and imgCount 3.
            if (res.Attributes?.Count > 0 && res.IsActive == true) {
                var imgCount = 0;
                var attrs = res.Attributes.Select((a) => new AttributeCM {
                    Attribute = a.Attribute,
                    AttrDetail = a.AttrDetail.Select((a1) => {
                        return new Stormlion.PhotoBrowser.Photo() {
                            Title = a1.DisplayName,
                            URL = $"https://media.shop.example/imgs/comp{a1.Img}",
                        };
                    }).ToArray()
                }).Where((m) => m.AttrDetail.Length > 0).ToList();

                var attrDetails = new List<Stormlion.PhotoBrowser.Photo>();
                foreach (var item in attrs) {
                    
                    attrDetails.AddRange(item.AttrDetail);
                    imgCount += item.AttrDetail.Length;
                }
            }
        }

        /// <summary>
        /// The spinner is shown on the main thread. Clearing the container makes HasLoaded report
        /// true until the callback draws new content.
        /// </summary>
        async Task LoadApiDataAsync() {
            Device.BeginInvokeOnMainThread(() => ButtonWithSpinner.VisibilityStatus(true));
            DetailsLoader2.Children.Clear();
            // Content is drawn before it is stored as ParentObject. Null content and the error
            // callback both hide the spinner and show an alert on the root page of the navigation
            // stack.
            await ApiService.GetBaseProductDetail((object po, ResponseLog<BaseProdDetail> res) => {
                if(res.Content != null) {
                    LoadContent(res.Content);
                    UpdateParentObjecet(res.Content);
                } else {
                    (Navigation.NavigationStack[0]).ShowInfoAlert($"Product could not be loaded");
                }
                ButtonWithSpinner.VisibilityStatus(false);
            }, (res, o) => {
                ButtonWithSpinner.VisibilityStatus(false);
                (Navigation.NavigationStack[0]).ShowInfoAlert($"Product could not be loaded");
            }, __Int(PageParam));
        }

        /// <summary>
        /// The position comes from the first gesture recognizer, which ShowBestSellers attached.
        /// The method returns after the BaseProduct branch even when no cached detail matches, so
        /// the alert appears only for a null position or another parent type.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e) {
            var obj = (CachedImage)sender;
            var pos = obj.GestureRecognizers[0].CommandParameter;
            if (pos != null) {
                var posn = __Int(pos);
                if (ParentObject?.ParentType == "BaseProduct") {
                    var baseProductDetail = Name_Value.BaseProductDetailList.FirstOrDefault((b) => b.ProdDetailId == ParentObject.ParentDetailId);
                    if (baseProductDetail != null) {
                        var res = baseProductDetail.BaseProductDetailValue.Attributes.OrderBy(s => s.AttrOrder).ToList();
                        // A position of 2 selects the third attribute by AttrOrder, and that
                        // attribute's images are then ordered by DetailOrder.
                        var attrDetails = res[posn].AttrDetail.OrderBy(s => s.DetailOrder).ToList();
                        List<Stormlion.PhotoBrowser.Photo> photos = new List<Stormlion.PhotoBrowser.Photo>();
                        foreach (var item in attrDetails) {
                            string url = $"https://media.shop.example/imgs/comp{item.Img}";
                            var photo = new Stormlion.PhotoBrowser.Photo() {
                                Title = item.DisplayName,
                                URL = url,
                            };
                            photos.Add(photo);
                        }
                        ShowCarousel(photos, posn);
                    }
                    return;
                }
            }
            (Navigation.NavigationStack[0]).ShowInfoAlert($"Piture could not be found");
        }

        /// <summary>
        /// The viewer receives the built photos together with the tapped position.
        /// </summary>
        private async void ShowCarousel(List<Stormlion.PhotoBrowser.Photo> photos, int posn) {
            await Navigation.PushModalAsync(new PopupPages.WiewImageList(photos, posn));
        }

    }
}
