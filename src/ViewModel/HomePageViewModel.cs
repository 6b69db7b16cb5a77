/*
 * Holds what the home screen binds to (categories, sliders, best-selling, favourite, recently
 * viewed and random products, site settings and search text) and fills it in two stages. Load
 * first restores a whole HomePageViewModel snapshot saved as JSON in Preferences and copies it
 * into this instance through LoadLocal. It then asks APIServices.GetHomePage for fresh data,
 * builds a new instance from it and saves that as the next snapshot. GetProduct fetches random
 * products on its own and keeps a separate Preferences entry, which LoadLocal reads back.
 * ContentChanged fires after each copy and when Load finishes, so listeners can refresh.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using Target.Models;
using Target.ViewModels.GetProduct;
using WelnoLin.Services;
using Newtonsoft.Json;
using WelnoLin.Helpers;
using System.Collections.Specialized;
using WelnoLin.Models.ApiViewModel;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Xamarin.CommunityToolkit.UI.Views;

namespace WelnoLin.ViewModel
{
    public class HomePageViewModel : BaseVm
    {
        /// <summary>
        /// Backing field for IsBusy2, the busy flag that GetProduct sets while random products are
        /// fetched, kept apart from IsBusy used by Load.
        /// </summary>
        private bool _IsBusy2;
        public static HomePageViewModel Instance;
        public bool IsBusy2
        {
            get
            {
                return _IsBusy2;
            }
            set
            {
                _IsBusy2 = value;
                OnPropertyChanged(nameof(IsBusy2));
            }
        }
        public bool ProductIsload { get; set; }

        /// <summary>
        /// Raised with null event args after LoadLocal copies data in and again at the end of Load.
        /// </summary>
        public event EventHandler ContentChanged;

        /// <summary>
        /// Set by LoadLocal; once true, Load returns at once, so a later Load call does not fetch
        /// again.
        /// </summary>
        public bool ISLoadLocal { get; set; }
        /// <summary>
        /// Assigns the given instance's collections by reference rather than copying their items.
        /// Products is read from its own "RandomeProducts" entry instead of from the argument, so
        /// random products survive independently of the snapshot.
        /// </summary>
        public async Task LoadLocal(HomePageViewModel homePageViewModel)
        {
            // With nothing saved, the default is a serialized empty list, so Products becomes an
            // empty list rather than null.
            Products = JsonConvert.DeserializeObject<List<GetProduct>>(Xamarin.Essentials.Preferences.Get("RandomeProducts", JsonConvert.SerializeObject(new List<GetProduct>())));
            Categorys = homePageViewModel.Categorys;
            ISLoad = homePageViewModel.ISLoad;
            BestSellProducts = homePageViewModel.BestSellProducts;
            FavProducts = homePageViewModel.FavProducts;
            LastViews = homePageViewModel.LastViews;
            WebSetting = homePageViewModel.WebSetting;
            Sliders = homePageViewModel.Sliders;
            MobileSliders = homePageViewModel.MobileSliders;
            // Only a non-empty category list counts as loaded content; otherwise the loading
            // layout and busy flag are left as they are.
            if (Categorys != null && Categorys.Count != 0) 
            {
                IsBusy = false;
                MainState = LayoutState.None;
            }
            ISLoadLocal = true;

            ContentChanged?.Invoke(this, null);

        }
        private ObservableCollection<SliderModel> _MobileSliders;
        public ObservableCollection<SliderModel> MobileSliders
        {
            get
            {
                return _MobileSliders;
            }
            set
            {
                _MobileSliders = value;
                OnPropertyChanged(nameof(MobileSliders));
            }
        }
        private List<GetProduct> _Products;
        public List<GetProduct> Products
        {
            get
            {
                return _Products;
            }
            set
            {
                _Products = value;
                // ProductsIsVisible is computed from Products, so its change is raised together
                // with the list's.
                OnPropertyChanged(nameof(ProductsIsVisible));
                OnPropertyChanged(nameof(Products));
            }
        }

        void _Products_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Starts as an empty collection, and the setter swaps null for a new empty one, so
        /// SearchList is never null.
        /// </summary>
        private ObservableCollection<string> _SearchList = new ObservableCollection<string>();
        public ObservableCollection<string> SearchList
        {
            get
            {
                return _SearchList;
            }
            set
            {
                if (value == null)
                {
                    _SearchList = new ObservableCollection<string>();
                }
                else
                {
                    _SearchList = value;
                }
                OnPropertyChanged(nameof(SearchList));
                // Each assigned collection gets the handler, so every add or remove on it is
                // written to Preferences.
                _SearchList.CollectionChanged += _SearchList_CollectionChanged;
            }
        }

        void _SearchList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rewrites the whole list as a JSON array under the "SearchList" key on every change.
            Preferences.Set("SearchList", JsonConvert.SerializeObject(SearchList.ToList()));
        }

        public bool IsGuest { get; set; }
        public HomePageViewModel()
        {
            // Read once when the instance is built; Load checks Settings.IsGuest directly instead
            // of this copy.
            IsGuest = Settings.IsGuest;
            SearchText = "";
            SearchCommand = new Command(Search);
            // Starting with empty collections keeps FavIsVisible and PreviousViewedIsVisible false
            // and attaches their change handlers through the setters. This constructor also runs
            // for each new HomePageViewModel() in Load and when a snapshot is deserialized.
            Sliders = new ObservableCollection<WebSlider>();
            BestSellProducts = new ObservableCollection<GetProduct>();
            FavProducts = new ObservableCollection<GetProduct>();
            LastViews = new ObservableCollection<GetProduct>();
        }

        private void Search()
        {
            // Splits the search text on single spaces: "red shoe" gives ["red","shoe"], and "a  b"
            // gives ["a","","b"]. It asks for page 0 with 20 products in category 0 and pushes the
            // results page onto the current main page's navigation stack.
            var navigation = Application.Current.MainPage.Navigation;
            var searchModel = new SearchModel
            {
                CategoryID = 0,
                KeyWords = SearchText.Split(' ').ToList(),
                ProductCount = 20,
                ProductPage = 0,
            };
            navigation.PushAsync(new Views.Pages.FullProductsListPage(searchModel, Languages.AppResources.SearchResult, SearchText, null));
        }

        /// <summary>
        /// False when FavProducts is null or empty; the collection's change handler re-raises it
        /// whenever items are added or removed.
        /// </summary>
        public bool FavIsVisible 
        {
            get 
            {
                if (FavProducts == null) 
                {
                    return false;
                }
                return FavProducts.Count > 0;
            }
        }
        public bool ProductsIsVisible
        {
            get
            {
                if (Products == null)
                {
                    return false;
                }
                return Products.Count > 0;
            }
        }
        private ObservableCollection<GetProduct> _FavProducts;
        public ObservableCollection<GetProduct> FavProducts
        {
            get
            {
                return _FavProducts;
            }
            set
            {

                _FavProducts = value;

                // The value must not be null, because the subscription dereferences it; it lets
                // adds and removes update FavIsVisible.
                _FavProducts.CollectionChanged += _FavProducts_CollectionChanged;
                OnPropertyChanged(nameof(FavProducts));
                OnPropertyChanged(nameof(FavIsVisible));
            }
        }

        void _FavProducts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(FavIsVisible));
        }

        private ObservableCollection<GetProduct> _BestSellProducts;
        public ObservableCollection<GetProduct> BestSellProducts
        {
            get
            {
                return _BestSellProducts;
            }
            set
            {
                _BestSellProducts = value;
                OnPropertyChanged(nameof(BestSellProducts));

            }
        }
        private ObservableCollection<Category> _Categorys;
        public ObservableCollection<Category> Categorys
        {
            get
            {
                return _Categorys;
            }
            set
            {
                _Categorys = value;
                OnPropertyChanged(nameof(Categorys));
            }
        }
        private ObservableCollection<WebSlider> _Sliders;
        public ObservableCollection<WebSlider> Sliders
        {
            get
            {
                return _Sliders;
            }
            set
            {
                _Sliders = value;
                OnPropertyChanged(nameof(Sliders));
            }
        }
        private Setting _WebSetting;
        public Setting WebSetting
        {
            get
            {
                return _WebSetting;
            }
            set
            {
                _WebSetting = value;
                OnPropertyChanged(nameof(WebSetting));
            }
        }
        

        public bool PreviousViewedIsVisible 
        {
            get
            {
                if (LastViews == null)
                {
                    return false;
                }
                return LastViews.Count > 0;
            }
        }


        private ObservableCollection<GetProduct> _LastViews;
        public ObservableCollection<GetProduct> LastViews
        {
            get
            {
                return _LastViews;
            }
            set
            {

                _LastViews = value;

                // As with FavProducts, a null value would fail here; the handler keeps
                // PreviousViewedIsVisible in step with the list.
                _LastViews.CollectionChanged += _LastViews_CollectionChanged;
                
                
                OnPropertyChanged(nameof(LastViews));
                OnPropertyChanged(nameof(PreviousViewedIsVisible));
            }
        }

        void _LastViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(PreviousViewedIsVisible));
        }
        public Command SearchCommand { get; }
        /// <summary>
        /// Returns true without doing anything when data is already loaded, a load is running, or a
        /// snapshot was restored. Otherwise the result tells whether GetHomePage returned data.
        /// </summary>
        public async Task<bool> Load()
        {
            if (ISLoad || IsBusy || ISLoadLocal)
            {
                return true;
            }
            MainState = LayoutState.Loading;

            IsBusy = true;

            if (!ISLoadLocal)
            {
                try
                {
                    // The default is a serialized empty view model. Any failure while reading or
                    // copying the snapshot is swallowed, so the network fetch below still runs.
                    var saved = Preferences.Get("HomePageViewModel", JsonConvert.SerializeObject(new HomePageViewModel()));
                    await LoadLocal(JsonConvert.DeserializeObject<HomePageViewModel>(saved));
                }
                catch (Exception ex)
                {
                }
            }

            var Result = await APIServices.GetHomePage(false);
            // Not awaited, so the random products load alongside the rest of Load.
            GetProduct();
            if (Result != null)
            {

                // A separate instance is filled so it can be serialized whole as the snapshot for
                // the next start.
                var fresh = new HomePageViewModel();

                fresh.BestSellProducts = new ObservableCollection<GetProduct>(Result.BestSellProducts);
                fresh.FavProducts = new ObservableCollection<GetProduct>(Result.FavProducts);
                fresh.MobileSliders = new ObservableCollection<SliderModel>(Result.MobileSliders);
                try
                {
                    // Builds a two-level tree. Top-level items have CategoryID 0 and a non-zero
                    // ID, and each gets the items whose CategoryID equals its ID as children, with
                    // both levels ordered by Index. Example: {ID 1, CategoryID 0, Index 2}, {ID 2,
                    // CategoryID 0, Index 1}, {ID 3, CategoryID 1} gives [2, 1 with child 3]. If
                    // this throws, fresh.Categorys stays null.
                    fresh.Categorys = new ObservableCollection<Category>(Result.Categorys.Where(item => item.CategoryID == 0 && item.ID != 0).Select(a => new Category
                    {
                        Categorys = new ObservableCollection<Category>(Result.Categorys.Where(item => item.CategoryID == a.ID).OrderBy(item => item.Index).ToList()),
                        ID = a.ID,
                        Desc = a.Desc,
                        CategoryID = a.CategoryID,
                        DescEn = a.DescEn,
                        icon = a.icon,
                        Index = a.Index,
                        Image = a.Image,
                        Name = a.Name,
                        NameEn = a.NameEn,
                    }).OrderBy(item => item.Index).ToList());
                }
                catch (Exception ex)
                {

                }

                fresh.WebSetting = Result.Setting;
                fresh.Sliders = new ObservableCollection<WebSlider>(Result.Sliders);
                // Assigned here directly, so this instance shows fresh sliders even when the rest
                // of fresh is not copied in below.
                Sliders = fresh.Sliders;
                fresh.ISLoad = true;
                // Recently viewed products do not come from the API, so the current list is
                // carried into the snapshot.
                fresh.LastViews = LastViews;
                Preferences.Set("HomePageViewModel", JsonConvert.SerializeObject(fresh));

                // fresh is copied in only while ISLoad is false. After a restored snapshot that
                // had ISLoad set, the fresh data is only saved for the next start.
                if (!ISLoad) 
                {
                    LoadLocal(fresh);
                }
            }
            
            IsBusy = false;
            MainState = LayoutState.None;

            ContentChanged?.Invoke(this, null);
            // The basket is loaded only for signed-in users, not guests.
            if (!Settings.IsGuest)
            {
                BasketPageViewModel.Instance.Load();
            }
            return Result != null;

        }

        


        /// <summary>
        /// Replaces Products only when the current list is empty; otherwise the new list is only
        /// saved, and LoadLocal shows it next time. Products must already be set, as LoadLocal
        /// does, because Count is read without a null check.
        /// </summary>
        public async Task<bool> GetProduct()
        {
            IsBusy2 = true;
            var products = await APIServices.GetRandomProduct();
            if (products != null)
            {
                if (Products.Count == 0)
                {
                    Products = products;
                    Preferences.Set("RandomeProducts", JsonConvert.SerializeObject(products));
                }
                else
                {
                    Preferences.Set("RandomeProducts", JsonConvert.SerializeObject(products));
                }
            }
            IsBusy2 = false;
            return products != null;
        }

        private string _SearchText;
        public string SearchText
        {
            get
            {
                return _SearchText;
            }
            set
            {
                _SearchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }
        public Views.TabbedPages.HomePage HomePage { get; }
    }
}
