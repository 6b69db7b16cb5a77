/*
 * Lists products through a view model built from the given collection and title, and opens a modal
 * detail page when an available product's card is tapped.
 */
using System;
using Target.ViewModels.GetProduct;
using WelnoLin.Languages;
using WelnoLin.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MView = Xamarin.Forms.View;

namespace WelnoLin.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsListPage
    {
        private async void ProductDetailClick(object sender, EventArgs e)
        {
            // Taps from anything other than a PancakeView bound to a GetProduct are ignored.
            if (!(sender is CustomView.PancakeView Frame)) { return; }
            if (!(Frame.BindingContext is GetProduct Product) ) { return; }
            // Unavailable products open nothing, so the tap does nothing.
            if (!Product.isAvailable)
            {
                return;
            }
            await Navigation.PushModalAsync(new ProductDetail(Product));
        }
        public ProductsListPage(System.Collections.ObjectModel.ObservableCollection<GetProduct> Products,string Title)
        {
            InitializeComponent();
            BindingContext = new ProductsListPageViewModel(Products,Title);
        }
    }
}
