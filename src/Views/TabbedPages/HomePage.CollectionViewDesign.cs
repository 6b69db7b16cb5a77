/*
 * Builds the home tab: the constructor hands four controls declared in XAML to a new
 * HomePageViewModel, which becomes the page's binding context. A code-built DataTemplate describes
 * a product card whose labels, image and visibility flags all bind to each cell's binding context,
 * with fonts and colors drawn from dynamic resources. Tapping a card runs ProductDetailClick,
 * which reads the tapped card's binding context and opens a product popup only for an available
 * product with a positive id.
 */
using System;
using System.ComponentModel;

using WelnoLin.CustomControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelnoLin.ViewModels.TabbedPages;
using WelnoLin.Views.Pages.Others;
using WelnoLin.Models;
using Xamarin.Essentials;
using WelnoLin.Languages;
using Xamarin.Forms.Shapes;
using WelnoLin.Helpers.Services.Analytics;
using WelnoLin.Services;
using WelnoLin.Views.Pages;
using WelnoLin.Viewservice.WelnoLinservice.ImagePicker;
using Rg.Plugins.Popup.Services;
using FFImageLoading.Forms;
using WelnoLin.Views.CustomView;
using WelnoLin.Helpers.Services;
using System.Windows.Input;
using WelnoLin.MarkupExtensions;
using WelnoLin.Services.Enums;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : Pages.Base.BasePage
    {

        /// <summary>
        /// The as-cast yields null whenever BindingContext holds anything other than a
        /// HomePageViewModel, so ViewModel can be null and callers must check it.
        /// </summary>
        private HomePageViewModel _viewModel => BindingContext as HomePageViewModel;

        public HomePageViewModel ViewModel => _viewModel;

        public HomePage()
        {
            InitializeComponent();
            // InitializeComponent has to run first because it creates the named controls passed
            // here; before it they are still null, and the view model would receive nulls.
            BindingContext = new HomePageViewModel(CollectionViewApp, myProductList, ProductsListView, offerList);
        }

        /// <summary>
        /// The factory lambda runs once for each realized cell, so every cell gets its own fresh
        /// card tree. All data arrives through bindings on the cell's context, and the colors are
        /// dynamic resources, so a theme change restyles cards that already exist.
        /// </summary>
        private DataTemplate CreateProductItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Start
                };
                nameLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                nameLabel.SetBinding(Label.TextProperty, "Prod.DisplayName");
                nameLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");

                // The size is 14 on iOS and 12 on other platforms, and the count label below uses
                // the same rule.
                var categoryLabel = new Label
                {
                    FontSize = Device.RuntimePlatform == Device.iOS ? 14d : 12d,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                categoryLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                categoryLabel.SetBinding(Label.TextProperty, "Prod.DisplayCategoryName");
                categoryLabel.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");

                var priceLabel = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                priceLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProBold");
                // The markup extension is used from code: the binding that ProvideValue returns is
                // applied to the price label's Text.
                IMarkupExtension<BindingBase> priceFormat = new PriceFormat { Price = "Price" };
                priceLabel.SetBinding(Label.TextProperty, priceFormat.ProvideValue(null));
                priceLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");

                var availableLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                // Visibility comes from two separate flags, isAvailable and isNotAvailable, and
                // the template does not derive one from the other. If both are true, the price and
                // the out-of-stock text both show; if both are false, neither shows.
                availableLayout.SetBinding(VisualElement.IsVisibleProperty, "isAvailable");
                availableLayout.Children.Add(priceLabel);

                var outOfStockLabel = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Text = AppResources.OutOfStock
                };
                outOfStockLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                outOfStockLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");

                var notAvailableLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                notAvailableLayout.SetBinding(VisualElement.IsVisibleProperty, "isNotAvailable");
                notAvailableLayout.Children.Add(outOfStockLabel);

                var detailsLayout = new StackLayout
                {
                    Padding = new Thickness(5),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                detailsLayout.Children.Add(nameLabel);
                detailsLayout.Children.Add(categoryLabel);
                detailsLayout.Children.Add(availableLayout);
                detailsLayout.Children.Add(notAvailableLayout);

                // A failed load is retried up to 10 times, 500 ms apart, and the same placeholder
                // is shown while loading and on error.
                var productImage = new CachedImage
                {
                    RetryCount = 10,
                    RetryDelay = 500,
                    DownsampleUseDipUnits = true,
                    ErrorPlaceholder = "noimage",
                    LoadingPlaceholder = "noimage"
                };
                productImage.SetBinding(CachedImage.AspectProperty, "ImageAspect");
                productImage.SetBinding(VisualElement.HeightRequestProperty, "ImageHeight");
                // The bound Image value is placed into the format string after a fixed prefix that
                // ends in the 144x144 size segment. For example, an Image of "/a.jpg" produces
                // that prefix followed by "/a.jpg", so Image must carry its own leading separator.
                productImage.SetBinding(CachedImage.SourceProperty, new Binding("Image", stringFormat: "https://cdn.example/imgs/144x144{0}"));

                var imageLayout = new StackLayout
                {
                    BackgroundColor = Color.White
                };
                imageLayout.SetBinding(Layout.PaddingProperty, "ImagePadding");
                imageLayout.Children.Add(productImage);

                var contentLayout = new StackLayout();
                // The content stack and the count badge are both put in column 0 of a single star
                // column, so the two overlap.
                Grid.SetColumn(contentLayout, 0);
                contentLayout.Children.Add(imageLayout);
                contentLayout.Children.Add(detailsLayout);

                var countLabel = new Label
                {
                    FontSize = Device.RuntimePlatform == Device.iOS ? 14d : 12d,
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Start
                };
                countLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                countLabel.SetBinding(Label.TextProperty, "ProductCount");
                countLabel.SetDynamicResource(Label.TextColorProperty, "MainColor");

                var countView = new WelnoLin.Views.CustomView.PancakeView
                {
                    Padding = new Thickness(5),
                    Margin = new Thickness(3),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.Transparent
                };
                countView.SetValue(WelnoLin.Views.CustomView.PancakeView.CornerRadiusProperty, new CornerRadius(5));
                Grid.SetColumn(countView, 0);
                countView.SetBinding(VisualElement.IsVisibleProperty, "ProductCountIsVisible");
                countView.Content = countLabel;

                // The badge is added after the content, so it is drawn on top at the card's
                // top-left corner and is shown only when ProductCountIsVisible is true.
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(contentLayout);
                grid.Children.Add(countView);

                // Cards are 300 high; the width is 150 on tablets and 180 on other idioms.
                var card = new WelnoLin.Views.CustomView.PancakeView
                {
                    Margin = new Thickness(5),
                    HeightRequest = 300,
                    WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 150d : 180d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                card.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
                card.SetValue(WelnoLin.Views.CustomView.PancakeView.CornerRadiusProperty, new CornerRadius(8));
                // The elevation is set to 2 but HasShadow is false, so the card's depth depends on
                // how PancakeView handles that pair.
                card.SetValue(WelnoLin.Views.CustomView.PancakeView.ElevationProperty, 2);
                card.SetValue(WelnoLin.Views.CustomView.PancakeView.HasShadowProperty, false);

                // Each card gets its own recognizer, so inside ProductDetailClick the sender is
                // the tapped card, and its BindingContext is that cell's item.
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += ProductDetailClick;
                card.GestureRecognizers.Add(tapGesture);

                card.Content = grid;

                // Wrapping the card in a ViewCell makes the template usable where list templates
                // must return cells.
                return new ViewCell { View = card };
            });
        }

        /// <summary>
        /// Opens the product popup only when the tapped card's context is a Product, isAvailable is
        /// true and Prd_ID is above zero. For example, a product with Prd_ID 0, or one that is out
        /// of stock, does nothing on tap.
        /// </summary>
        private void ProductDetailClick(object sender, EventArgs e)
        {
            // A sender that is not a PancakeView, or a synchronous failure while building or
            // pushing the popup, is caught and discarded, so the tap then has no visible effect.
            try
            {
                if (((WelnoLin.Views.CustomView.PancakeView)sender).BindingContext is Product)
                {
                    var TheProduct_ = ((Product)((WelnoLin.Views.CustomView.PancakeView)sender).BindingContext);
                    if (TheProduct_.isAvailable == true && TheProduct_.Prd_ID > 0)
                    {
                        // The push is not awaited, so the handler returns at once. The popup
                        // receives null as its first argument, followed by the product's id and
                        // quantity.
                        PopupNavigation.Instance.PushAsync(new viewPopup(null, TheProduct_.Prd_ID, TheProduct_.Prd_Qty));
                    }
                }
            }catch(Exception ex)
            {

            }

        }
    }
}
