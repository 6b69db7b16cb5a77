/*
 * Backs a product search results list that has an initial load, a retry, pull-to-refresh, a new
 * keyword search and paging on scroll. All requests go through one shared SearchModel, whose
 * ProductPage and KeyWords these methods change in place. PagesLoaded records which page numbers
 * were already requested, so repeated scroll events do not fetch the same page twice. MainState
 * switches the layout between loading, empty, error and content, and a non-empty result for a
 * non-blank search adds the term to the home page's SearchList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Target.Models;
using Target.ViewModels.GetProduct;
using WelnoLin.Helpers;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Popups.Views;
using WelnoLin.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace WelnoLin.ViewModel
{
    public class FullProductsListPageViewModel : BaseVm
    {
        /// <summary>
        /// Page 0 is pre-marked because Load, Retry, Refreshing and Search fetch the first page
        /// themselves.
        /// </summary>
        private List<int> PagesLoaded = new List<int> { 0 };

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

        public Category Category { get; }
        private string _NTitle;

        public string NTitle
        {
            get => _NTitle;
            set
            {
                _NTitle = value;
                OnPropertyChanged("NTitle");
            }
        }
        private bool _IsRefreshing;

        public bool IsRefreshing
        {
            get => _IsRefreshing; set
            {
                _IsRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        private bool _Islogin;

        public bool Islogin
        {
            get => _Islogin; set
            {
                _Islogin = value;
                OnPropertyChanged(nameof(Islogin));
            }
        }


        private bool _IsFinish;

        public bool IsFinish
        {
            get => _IsFinish;
            set
            {
                _IsFinish = value;
                OnPropertyChanged("IsFinish");
            }
        }

        private bool _IsLoading;


        public bool IsLoading
        {
            get => _IsLoading; set
            {
                _IsLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }


        private ObservableCollection<GetProduct> _Products;
        public ObservableCollection<GetProduct> Products
        {
            get => _Products;
            set
            {
                _Products = value;
                OnPropertyChanged("Products");
            }
        }
        public SearchModel SearchModel { get; }
        public Command SearchCommand { get; }
        /// <summary>
        /// An empty Title falls back to the localized search-result title. SearchModel is used as
        /// given and its keywords are not built from SearchT here.
        /// </summary>
        public FullProductsListPageViewModel(SearchModel searchModel, string Title = "", string SearchT = "",Category category = null)
        {
            SearchText = SearchT;
            Category = category;
            if (Title == "")
            {
                NTitle = Languages.AppResources.SearchResult;
            }
            else
                NTitle = Title;
            SearchCommand = new Command(Search);
            SearchModel = searchModel;
            RetryCommand = new Command(Retry);

            Islogin = Settings.IsLogin;
        }
        public Command RetryCommand { get; set; }

        /// <summary>
        /// Repeats Load's request without the ISLoad guard and without switching to the loading
        /// layout, so it can be used after an error.
        /// </summary>
        public async void Retry()
        {
            IsBusy = true;
            var Result = await APIServices.Search(SearchModel, false);
            if (Result != null)
            {
                Products = new ObservableCollection<GetProduct>(Result);
                if (Products.Count == 0)
                    MainState = LayoutState.Empty;
                else
                {
                    MainState = LayoutState.None;
                    if (!string.IsNullOrWhiteSpace(SearchText))
                    {
                        if (!HomePageViewModel.Instance.SearchList.Contains(SearchText))
                            HomePageViewModel.Instance.SearchList.Add(SearchText);
                    }
                }
                ISLoad = true;
            }
            else
                MainState = LayoutState.Error;
            IsBusy = false;
        }
        /// <summary>
        /// Skips work once a load has succeeded. It returns false only when the API gave no result,
        /// and an empty list still counts as success.
        /// </summary>
        public async Task<bool> Load()
        {

            if (ISLoad) return true;

            IsBusy = true;
            MainState = LayoutState.Loading;
            var Result = await APIServices.Search(SearchModel, false);
            if (Result != null)
            {
                Products = new ObservableCollection<GetProduct>(Result);
                if (Products.Count == 0)
                    MainState = LayoutState.Empty;
                else
                {
                    MainState = LayoutState.None;
                    if (!string.IsNullOrWhiteSpace(SearchText))
                    {
                        if (!HomePageViewModel.Instance.SearchList.Contains(SearchText))
                            HomePageViewModel.Instance.SearchList.Add(SearchText);
                    }
                }
                ISLoad = true;
            }
            else
                MainState = LayoutState.Error;
            IsBusy = false;
            return Result != null;
        }

        /// <summary>
        /// The next page number is Products.Count divided by ProductCount with integer division.
        /// With ProductCount 20, 40 items request page 2; 45 items also give page 2, which is
        /// already recorded, so no request is made. The page is recorded before awaiting so
        /// overlapping scroll events skip it, and it is removed on failure so it can be tried
        /// again. A short page sets IsFinish, and a ProductCount of 0 would throw.
        /// </summary>
        public async Task<bool> GetProduct()
        {
            if (PagesLoaded.Contains(Products.Count / SearchModel.ProductCount))
            {
                IsRefreshing = false;
                return true;
            }
            PagesLoaded.Add(Products.Count / SearchModel.ProductCount);
            SearchModel.ProductPage = Products.Count / (SearchModel.ProductCount);
            IsLoading = true;
            var ProductsList = await APIServices.Search(SearchModel, false);
            if (ProductsList != null)
            {
                foreach (var item in ProductsList)
                    Products.Add(item);
                if (ProductsList.Count < SearchModel.ProductCount)
                    IsFinish = true;
            }
            else
                PagesLoaded.Remove(SearchModel.ProductPage);
            IsLoading = false;
            IsRefreshing = false;
            return ProductsList != null;

        }

        /// <summary>
        /// Resets paging and rebuilds keywords, but Products is cleared only after a response
        /// arrives, so on failure the old items stay behind the error layout. Unlike Search, it
        /// does not record the term in SearchList.
        /// </summary>
        public async Task<bool> Refreshing()
        {
            IsBusy = true;
            MainState = LayoutState.Loading;
            if (Products == null)
                Products = new ObservableCollection<GetProduct>();

            SearchModel.ProductPage = 0;
            PagesLoaded = new List<int> { 0 };
            // Splitting on single spaces leaves empty entries for doubled spaces, and List.Remove
            // drops only the first one, so "a  b" becomes ["a", "b"] while "a   b" keeps one empty
            // entry.
            SearchModel.KeyWords = SearchText.Split(' ').ToList();
            if (SearchModel.KeyWords.Count > 0)
                SearchModel.KeyWords.Remove("");
            var Result = await APIServices.Search(SearchModel, false);
            if (Result != null)
            {
                Products.Clear();
                foreach (var item in Result)
                    Products.Add(item);
                if (Products.Count == 0)
                    MainState = LayoutState.Empty;
                else
                    MainState = LayoutState.None;
            }
            else
                MainState = LayoutState.Error;
            IsBusy = false;
            return Result != null;
        }
        /// <summary>
        /// Clears the list before requesting so stale results are never shown, and resets paging to
        /// page 0. Empty keyword entries are not stripped here.
        /// </summary>
        public async void Search()
        {
            IsBusy = true;
            MainState = LayoutState.Loading;
            if (Products == null)
                Products = new ObservableCollection<GetProduct>();
            else
                Products.Clear();
            
            SearchModel.ProductPage = 0;
            PagesLoaded = new List<int> { 0 };
            SearchModel.KeyWords = SearchText.Split(' ').ToList();
            var Result = await APIServices.Search(SearchModel, false);
            if (Result != null)
            {
                Products.Clear();
                foreach (var item in Result)
                    Products.Add(item);
                if (Products.Count == 0)
                    MainState = LayoutState.Empty;
                else
                {
                    MainState = LayoutState.None;
                    if (!string.IsNullOrWhiteSpace(SearchText))
                    {
                        if (!HomePageViewModel.Instance.SearchList.Contains(SearchText))
                            HomePageViewModel.Instance.SearchList.Add(SearchText);
                    }
                }
            }
            else
                MainState = LayoutState.Error;
            IsBusy = false;
        }

    }
}
