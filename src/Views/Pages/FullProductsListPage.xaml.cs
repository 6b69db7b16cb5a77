/*
 * Code-behind for a product list page that builds its view model from the constructor's search
 * arguments, binds it, and awaits its Load whenever the page appears. Typing in the suggestion box
 * filters the shared search list, submitting runs the view model's search command, tapping an
 * available product opens its detail modally, and scrolling down past a threshold asks for more
 * products.
 */
using System;
using System.Collections.Generic;
using Target.ViewModels.GetProduct;
using System.Linq;
using dotMorten.Xamarin.Forms;
using WelnoLin.CustomControl;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.ViewModel;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullProductsListPage : BasePage
    {
        private FullProductsListPageViewModel ViewModel;
        /// <summary>
        /// Index of the last item shown, so paging only fires while scrolling downward.
        /// </summary>
        private int LastIndex = 0;

        public FullProductsListPage(SearchModel search,string Title="",string SearchT = "", Target.Models.Category category = null)
        {
            InitializeComponent();

            ViewModel = new FullProductsListPageViewModel(search,Title,SearchT, category);
            BindingContext = ViewModel;
        }

        void SearchEntry_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            var autoSuggestBox = (AutoSuggestBox)sender;
            autoSuggestBox.ItemsSource = GetSuggestions(autoSuggestBox.Text);
        }

        List<string> GetSuggestions(string input)
        {
            if (!string.IsNullOrWhiteSpace(input))
            {
                // Case-insensitive prefix match, so input "ap" matches "Apple".
                return HomePageViewModel.Instance.SearchList.Where(c => c.StartsWith(input, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return null;
        } 

        void SearchEntry_QuerySubmitted(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            ViewModel.SearchCommand.Execute(null);
        }
       
        async void ProductDetailClick(object sender, EventArgs e)
        {
            // Taps whose sender or binding context is not a product are ignored, and unavailable
            // products open nothing.
            if (!(sender is PancakeView ProductView)) return;

            if (!(ProductView.BindingContext is GetProduct model))
                return;

            if (model.isAvailable)
            {
               await Navigation.PushModalAsync(new ProductDetail(model));
            }
        }

        protected override async void OnAppearing()
        {
          
        }

        void BestSeller_Scrolled(object sender, ScrolledEventArgs e)
        {
        }

        void BestSeller_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // With 30 products the trigger index is (30 - 10) / 2 = 10, reached only when the
            // index has grown since the last call.
            if(LastIndex < e.ItemIndex && e.ItemIndex == (ViewModel.Products.Count - 10)/2)
            {
                ViewModel.GetProduct();
            }
             
            LastIndex = e.ItemIndex;
        }

        void BestSeller_Refreshing(object sender, EventArgs e)
        {
            ViewModel.Refreshing();
        }

        async void BasePage_Appearing(object sender, EventArgs e)
        {
            await ViewModel.Load();


        }
    }
}
