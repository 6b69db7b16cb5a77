/*
 * Drives a modal product detail page through a ProductDetailViewModel, built either from a product
 * already in hand or from an ID that is loaded when the page appears. Item templates are assigned
 * before the view model exists, and the view model's ContentChanged event re-centres the
 * best-seller strip. The button handlers change the quantity, add to the basket and toggle the
 * favourite through APIServices. They then copy the result into the shared BasketPageViewModel and
 * HomePageViewModel instances and save those as JSON in Preferences. Guests get a login popup
 * instead of the basket and favourite actions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelnoLin.CustomControl;
using WelnoLin.DependencyServices;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.Models;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Popups.Views;
using Target.ViewModels.GetProduct;
using WelnoLin.Services;
using WelnoLin.ViewModel;
using WelnoLin.Views.CustomView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Stormlion.PhotoBrowser;
using System.Linq;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]


    public partial class ProductDetail : Base.BasePage
    {
        /// <summary>
        /// Reads through ViewModel.Product, so it follows whatever product the view model holds at
        /// the moment.
        /// </summary>
        Target.ViewModels.GetProduct.GetProduct _products => ViewModel.Product;
        ProductDetailViewModel ViewModel;
        public ProductDetail(Target.ViewModels.GetProduct.GetProduct product)
        {
            InitializeComponent();
            LoadTemplates();
            ViewModel = new ProductDetailViewModel(product);
            // The two navbar flags start as opposites taken from ISFav, and Navbar_FavButtonClick
            // always flips both together, so they stay opposite.
            Navbar.FavVisible = !product.Prod.ISFav;
            Navbar.FavVisible2 = product.Prod.ISFav;
            ViewModel.ContentChanged += ViewModel_ContentChanged;
            BindingContext = ViewModel;
            // Centres the best-seller strip without animation; the returned task is not awaited,
            // so the constructor does not wait for it.
            BestSellerScrollView.ScrollToAsync(BestSellerScrollView.Content, ScrollToPosition.Center, false);
        }

        /// <summary>
        /// Replaces this modal with a detail page for the tapped best-seller item; senders that are
        /// not a PancakeView bound to a GetProduct, and unavailable products, are ignored.
        /// </summary>
        async void ProductDetailClick(object sender, EventArgs e)
        {
            if (!(sender is PancakeView btn))
                return;

            if (!(btn.BindingContext is Target.ViewModels.GetProduct.GetProduct product))
                return;

            if (product.isAvailable)
            {
                await Navigation.PopModalAsync();
                await Navigation.PushModalAsync(new ProductDetail(product));
            }
        }

        /// <summary>
        /// -1 marks a page built from a product object; any other value makes BasePage_Appearing
        /// load the product by this ID.
        /// </summary>
        long ID = -1;
        public ProductDetail(long ID)
        {
            InitializeComponent();
            LoadTemplates();
            this.ID = ID;
            // BindingContext is not set here; BasePage_Appearing sets it after calling Load.
            ViewModel = new ProductDetailViewModel(ID);
            ViewModel.ContentChanged += ViewModel_ContentChanged;
            BestSellerScrollView.ScrollToAsync(BestSellerScrollView.Content, ScrollToPosition.Center, false);
        }

        void LoadTemplates()
        {
            AtrrsList.ItemTemplate = CreateDetailsTemplate();
            OneValueList.ItemTemplate = CreateDetailRowTemplate();
            BestSellerList.ItemTemplate = CreateProductItemTemplate();
        }

        async void ViewModel_ContentChanged(object sender, EventArgs e)
        {
            // Waits 100 ms before scrolling, so the scroll runs after the content change rather
            // than in the same step.
            await Task.Delay(100);
            await BestSellerScrollView.ScrollToAsync(BestSellerScrollView.Content, ScrollToPosition.Center, false);
        }

        void PlusClick(object sender, EventArgs e)
        {
            // Caps the quantity at the selected unit's Max: with Max 5, a Qty of 5 stays 5, and a
            // Qty of 4 becomes 5 and the label shows 5.
            if (ViewModel.Qty >= ViewModel.SelectedProductUnit.Max)
                return;
            ProductCountLabel.Text = (++ViewModel.Qty).ToString();
        }

        void MinusClick(object sender, EventArgs e)
        {
            // The lower bound is 1; the pre-decrement updates the view model and the label in one
            // step.
            if (ViewModel.Qty == 1)
                return;
            ProductCountLabel.Text = (--ViewModel.Qty).ToString();
        }

        void MainScroll_Scrolled(object sender, ScrolledEventArgs e)
        {
        }

        async void CommentsPageClick(object sender, EventArgs e)
        {
        }

        async void AddBasketButton(object sender, EventArgs e)
        {
            if (Settings.IsGuest)
            {
                Application.Current.MainPage.ShowPopup(new LoginRequest());

                return;
            }

            AddToCartModel Res = await ViewModel.AddToBasket();

            // On QtyError a toast is shown, IsBusy is cleared, and the method returns without
            // touching the local basket.
            if (Res.Status == AddToCartStatus.QtyError)
            {
                // Android uses the Toast dependency service; other platforms use the toolkit
                // toast, laid out right to left when the language is "ar".
                if (Device.RuntimePlatform == "Android")
                {
                    DependencyService.Get<Toast>().Show(AppResources.QtyErorr);
                }
                else
                {
                    Application.Current.MainPage.DisplayToastAsync(new Xamarin.CommunityToolkit.UI.Views.Options.ToastOptions
                    {
                        IsRtl = Settings.SelectLanguage == "ar",
                        Duration = TimeSpan.FromSeconds(3),
                        MessageOptions = new Xamarin.CommunityToolkit.UI.Views.Options.MessageOptions
                        {
                            Message = AppResources.QtyErorr
                        }
                    });
                }
                ViewModel.IsBusy = false;
                return;
            }

            if (Res.Status != AddToCartStatus.Error)
            {
                // Basket lines are matched by the DetailsID the server returned: a match only gets
                // its quantity raised, otherwise a new ProductCM is built from the selected unit
                // and the chosen attribute values.
                var product = BasketPageViewModel.Instance.Products.Where(item => item.DetailsID == Res.DetailsID).FirstOrDefault();

                if (product != null)
                {
                    // ISFloatQty chooses FloatQty over the integer Qty, the same choice used for a
                    // new line.
                    product.Qty += ViewModel.ISFloatQty ? ViewModel.FloatQty : ViewModel.Qty;
                }
                else
                {

                    BasketPageViewModel.Instance.Products.Add(new ProductCM
                    {
                        ID = ViewModel.Product.Prod.ID,
                        Name = ViewModel.Product.Prod.Name,

                        Img = ViewModel.Product.Prod.img,
                        Price = ViewModel.SelectedProductUnit.Price,
                        Qty = ViewModel.ISFloatQty ? ViewModel.FloatQty : ViewModel.Qty,
                        NameEn = ViewModel.Product.Prod.NameEn,
                        ProductUnit = ViewModel.SelectedProductUnit.Name,
                        ProductUnitEn = ViewModel.SelectedProductUnit.NameEn,
                        DetailsID = Res.DetailsID,
                        IsAvailable = true,
                        Max = ViewModel.SelectedProductUnit.Max,
                        Atts = new System.Collections.ObjectModel.ObservableCollection<AttributeCM>(ViewModel.Atrrs.Select(a => new AttributeCM { Name = a.Name, Value = a.SelectedDetails.Name, PID=a.ID, NameEn = a.NameEn, ValueEn = a.SelectedDetails.NameEn, DID = a.SelectedDetails.ID }).ToList())
                    });
                }

                // Totals are recomputed before serializing, so the cart saved under
                // "CartViewModel" already includes this addition.
                BasketPageViewModel.Instance.CalculateTotal();
                Preferences.Set("CartViewModel", JsonConvert.SerializeObject(BasketPageViewModel.Instance));

                PopupsHelper.Loading.Dismiss(null);
                if (Device.RuntimePlatform == "Android")
                {
                    DependencyService.Get<Toast>().Show(AppResources.AddProductToCart);
                }
                else
                {
                    this.DisplayToastAsync(new Xamarin.CommunityToolkit.UI.Views.Options.ToastOptions
                    {
                        IsRtl = Settings.SelectLanguage == "ar",
                        Duration = TimeSpan.FromSeconds(3),
                        MessageOptions = new Xamarin.CommunityToolkit.UI.Views.Options.MessageOptions
                        {
                            Message = AppResources.AddProductToCart
                        }
                    });
                }
                
                // After a successful add the page closes; the Error branch leaves it open.
                Navigation.PopModalAsync();
            }
            else
            {
                // On Error it waits 200 ms before clearing IsBusy; the line after the branch
                // clears it again on every path that reaches it.
                await Task.Delay(200);
                ViewModel.IsBusy = false;
            }
            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// e is the favourite state being requested, and it is passed straight to UpdateFav.
        /// </summary>
        async void Navbar_FavButtonClick(object sender, bool e)
        {
            if (Settings.IsGuest)
            {
                Application.Current.MainPage.ShowPopup(new LoginRequest());

                return;
            }

            // Flips the icons before the API call; a failed call flips them back, so the icons
            // match the server's state.
            Navbar.FavVisible = !Navbar.FavVisible;
            Navbar.FavVisible2 = !Navbar.FavVisible2;
            var isDone = await APIServices.UpdateFav(_products.Prod.ID, e);
       
            if (!isDone)
            {
                Navbar.FavVisible = !Navbar.FavVisible;
                Navbar.FavVisible2 = !Navbar.FavVisible2;
            } else
            {
                // On success, favouriting inserts the product at the front of FavProducts, and
                // unfavouriting removes the first entry with the same Prod.ID; ISFav is then
                // updated and the home view model is saved.
                if (e)
                {
                    HomePageViewModel.Instance.FavProducts.Insert(0, _products);
                    
                }
                else
                {
                    HomePageViewModel.Instance.FavProducts.Remove(HomePageViewModel.Instance.FavProducts.FirstOrDefault(item => item.Prod.ID == _products.Prod.ID));
                }
                _products.Prod.ISFav = e;
                Preferences.Set("HomePageViewModel", JsonConvert.SerializeObject(HomePageViewModel.Instance));
            }
            PopupsHelper.Loading.Dismiss(null);
           
        }
        
        /// <summary>
        /// Opens a photo browser of the base attribute's detail images on every platform except
        /// iOS, and does nothing when Details is null.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
                return;
            if (ViewModel.Product.Prod.BaseAttr.Details is null)
                return;
            var list = ViewModel.Product.Prod.BaseAttr.Details.Select(a => new Photo { Title = a.DisplayName, URL = $"https://shop.example/imgs/comp{a.Img}" }).ToList();

            // With an empty Details list, the browser falls back to a single photo of the
            // product's main image.
            if (ViewModel.Product.Prod.BaseAttr.Details.Count == 0)
            {
                list.Add(new Photo { Title = ViewModel.Product.Prod.DisplayName, URL = $"https://shop.example/imgs/comp{ViewModel.Product.Prod.img}" });
            }

            // Starts at the selected detail's position, matched by ID, or at 0 if there is no
            // match: for detail IDs 7, 9 and 12 with 9 selected, the index is 1.
            var index = 0;
            for (int i = 0; i < ViewModel.Product.Prod.BaseAttr.Details.Count; i++)
            {
                if (ViewModel.Product.Prod.BaseAttr.Details[i].ID == ViewModel.SelectedBaseAttrDetail.ID)
                {
                    index = i; break;
                }
            }

            new PhotoBrowser
            {
                // SelectedTheme 0 gets the darker background; any other theme gets the light one.
                Photos = list,
                BackgroundColor = Settings.SelectedTheme == 0 ? Color.FromHex("222831") : Color.FromHex("f4f4f6"),
                StartIndex = index
            }.Show();
        }

        /// <summary>
        /// On focus, sets the selection length to 3, so up to three characters from the cursor are
        /// selected and typing replaces them.
        /// </summary>
        void BorderlessEntry_Focused(object sender, FocusEventArgs e)
        {
            (sender as Renderers.BorderlessEntry).SelectionLength = 3;
        }

        /// <summary>
        /// Each time the page appears, it saves local state first; for ID-based pages it then loads
        /// the product and binds it.
        /// </summary>
        void BasePage_Appearing(object sender, EventArgs e)
        {
            ViewModel.SaveLocal();
            if(ID!=-1)
            {
                ViewModel.Load(ID);
                BindingContext = ViewModel;

            }

            // Resets the displayed image to the selected base detail's image, but only when there
            // are related products and a detail is selected.
            if (ViewModel.ProductList != null && ViewModel.ProductList.Count > 0 &&  ViewModel.SelectedBaseAttrDetail!=null)
            {
              
                ViewModel.SelectedImage = ViewModel.SelectedBaseAttrDetail.Img;
            }

        }
    }

}
