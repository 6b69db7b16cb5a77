/*
 * Shows a category page bound to a view model built from the given category. Tapping a category
 * card pushes a product list page filtered by that card's category ID, asking for page 0 with 20
 * products.
 */
using System;
using FFImageLoading.Forms;
using WelnoLin.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryListPage : Pages.Base.BasePage
    {
        public Target.Models.Category Category { get; }

        public CategoryListPage(Target.Models.Category Category)
        {
            InitializeComponent();
            BindingContext = new CategorysListPageViewModel(Category);
            this.Category = Category;
        }

        private void ProductDetailClick(object sender, EventArgs e)
        {
            // Taps are ignored unless they come from a PancakeView whose BindingContext is a
            // Category.
            if (!(sender is CustomView.PancakeView pancakeView)) return;
            if (!(pancakeView.BindingContext is Target.Models.Category category)) return;
            // The empty keyword list means only the category ID narrows the search.
            Application.Current.MainPage.Navigation.PushAsync(new FullProductsListPage(new WelnoLin.Models.ApiViewModel.SearchModel()
            {
                KeyWords = new System.Collections.Generic.List<string>(),
                CategoryID = category.ID,
                ProductPage = 0,
                ProductCount = 20,
            }, category.DisplayName, ""));
        }
	}
}
