/*
 * Builds, in code, the cell used to show one product on the home page: a rounded card with an
 * image, name, category, and either a price or an out-of-stock line, plus a count badge over the
 * top-left corner. Every text and visibility value is bound to properties of the item the cell is
 * bound to, and colours and fonts come from dynamic resources, so they follow resource changes at
 * runtime. A tap anywhere on the card goes to the owning page's ProductDetailClick handler. The
 * method returns a fresh ViewCell, so the view tree is rebuilt for each cell.
 */
using FFImageLoading.Forms;
using WelnoLin.Languages;
using WelnoLin.MarkupExtensions;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.TabbedPages {
    public partial class HomePage : BasePage {
        private sealed partial class ProductItemTemplate {
            /// <summary>
            /// Owning page; it must be set before LoadDataTemplate runs, because the tap handler is
            /// read from it while the cell is built and a null value throws at that point.
            /// </summary>
            internal HomePage root;
            internal object LoadDataTemplate() {
                var card = new PancakeView();
                card.Margin = new Thickness(5.0);
                card.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
                card.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(8));
                card.SetValue(PancakeView.ElevationProperty, 2);
                card.SetValue(PancakeView.HasShadowProperty, false);
                card.HeightRequest = 300.0;
                card.HorizontalOptions = LayoutOptions.StartAndExpand;
                card.VerticalOptions = LayoutOptions.StartAndExpand;
                // Width depends on the device type: 150 on tablets and 180 on phones. Any other
                // idiom keeps the default request and takes its width from layout, while the
                // height stays fixed at 300.
                if (Device.Idiom == TargetIdiom.Tablet) {
                    card.WidthRequest = 150.0;
                } else if (Device.Idiom == TargetIdiom.Phone) {
                    card.WidthRequest = 180.0;
                }

                // The recognizer sits on the card itself, so taps on the image, labels or badge
                // all raise the same handler, with the card as sender.
                var tap = new TapGestureRecognizer();
                tap.Tapped += root.ProductDetailClick;
                card.GestureRecognizers.Add(tap);

                var grid = new Grid();
                // The grid has a single star column and no row definitions, so both content and
                // the badge land in the same cell and overlap.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var content = new StackLayout();
                Grid.SetColumn(content, 0);

                var imageHolder = new StackLayout();
                // Padding and background frame the image in white; the padding, the image's aspect
                // and its height all come from the bound item, so each product can size its own
                // picture.
                imageHolder.SetBinding(Layout.PaddingProperty, "ImagePadding");
                imageHolder.BackgroundColor = Color.White;

                var image = new CachedImage();
                // A failed load is retried up to 10 times, 500 ms apart. The same file serves as
                // both the loading and the error placeholder, so a failed image looks the same as
                // one still loading.
                image.RetryCount = 10;
                image.RetryDelay = 500;
                image.DownsampleUseDipUnits = true;
                image.SetBinding(CachedImage.AspectProperty, "ImageAspect");
                image.SetBinding(VisualElement.HeightRequestProperty, "ImageHeight");
                image.ErrorPlaceholder = ImageSource.FromFile("noimage");
                image.LoadingPlaceholder = ImageSource.FromFile("noimage");
                // The bound Image value is put into the format string's {0} slot, so it must hold
                // only the part of the address that follows the fixed prefix.
                image.SetBinding(CachedImage.SourceProperty, new Binding("Image", stringFormat: "https://shop.example/imgs/144x144{0}"));
                imageHolder.Children.Add(image);
                content.Children.Add(imageHolder);

                var details = new StackLayout();
                details.Padding = new Thickness(5.0);
                details.VerticalOptions = LayoutOptions.FillAndExpand;

                var nameLabel = new Label();
                nameLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                nameLabel.SetBinding(Label.TextProperty, "Prod.DisplayName");
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                nameLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
                nameLabel.VerticalOptions = LayoutOptions.Start;
                details.Children.Add(nameLabel);

                var categoryLabel = new Label();
                categoryLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                // Font size is set only for Android (12) and iOS (14); other platforms keep the
                // label's default size.
                if (Device.RuntimePlatform == Device.Android) {
                    categoryLabel.FontSize = 12.0;
                } else if (Device.RuntimePlatform == Device.iOS) {
                    categoryLabel.FontSize = 14.0;
                }
                categoryLabel.HorizontalOptions = LayoutOptions.Start;
                categoryLabel.SetBinding(Label.TextProperty, "Prod.DisplayCategoryName");
                categoryLabel.LineBreakMode = LineBreakMode.TailTruncation;
                categoryLabel.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");
                categoryLabel.VerticalOptions = LayoutOptions.Start;
                details.Children.Add(categoryLabel);

                // Price and out-of-stock rows both use EndAndExpand, so whichever is shown sits at
                // the bottom of the details area. Their visibility comes from two separate item
                // flags, so the item must keep isAvailable and isNotAvailable opposite for exactly
                // one row to show.
                var availableRow = new StackLayout();
                availableRow.Orientation = StackOrientation.Horizontal;
                availableRow.VerticalOptions = LayoutOptions.EndAndExpand;
                availableRow.SetBinding(VisualElement.IsVisibleProperty, "isAvailable");

                var priceLabel = new Label();
                priceLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProBold");
                priceLabel.FontSize = 16.0;
                priceLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                priceLabel.VerticalOptions = LayoutOptions.EndAndExpand;
                var priceFormat = new PriceFormat();
                priceFormat.Price = "Price";
                // The PriceFormat markup extension is called by hand with no service provider, and
                // what it returns becomes the binding for the price text, built from the "Price"
                // property name.
                priceLabel.SetBinding(Label.TextProperty, priceFormat.ProvideValue(null));
                priceLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");
                availableRow.Children.Add(priceLabel);
                details.Children.Add(availableRow);

                var unavailableRow = new StackLayout();
                unavailableRow.Orientation = StackOrientation.Horizontal;
                unavailableRow.VerticalOptions = LayoutOptions.EndAndExpand;
                unavailableRow.SetBinding(VisualElement.IsVisibleProperty, "isNotAvailable");

                var outOfStockLabel = new Label();
                outOfStockLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                outOfStockLabel.FontSize = 16.0;
                outOfStockLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                outOfStockLabel.VerticalOptions = LayoutOptions.EndAndExpand;
                // This text comes from the localized resources when the cell is built, not from a
                // binding, so it does not change while the cell exists.
                outOfStockLabel.Text = AppResources.OutOfStock;
                outOfStockLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");
                unavailableRow.Children.Add(outOfStockLabel);
                details.Children.Add(unavailableRow);

                content.Children.Add(details);
                grid.Children.Add(content);

                // The badge is added to the grid after content, so it is drawn over the image's
                // top-left corner. Its transparent background leaves only the count text visible,
                // and it is shown only while ProductCountIsVisible is true.
                var countBadge = new PancakeView();
                countBadge.Padding = new Thickness(5.0);
                countBadge.Margin = new Thickness(3.0);
                countBadge.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(5));
                countBadge.HorizontalOptions = LayoutOptions.Start;
                countBadge.VerticalOptions = LayoutOptions.Start;
                Grid.SetColumn(countBadge, 0);
                countBadge.SetBinding(VisualElement.IsVisibleProperty, "ProductCountIsVisible");
                countBadge.BackgroundColor = Color.Transparent;

                var countLabel = new Label();
                countLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                if (Device.RuntimePlatform == Device.Android) {
                    countLabel.FontSize = 12.0;
                } else if (Device.RuntimePlatform == Device.iOS) {
                    countLabel.FontSize = 14.0;
                }
                countLabel.HorizontalOptions = LayoutOptions.Start;
                countLabel.SetBinding(Label.TextProperty, "ProductCount");
                countLabel.LineBreakMode = LineBreakMode.TailTruncation;
                countLabel.SetDynamicResource(Label.TextColorProperty, "MainColor");
                countLabel.VerticalOptions = LayoutOptions.Start;
                countBadge.Content = countLabel;
                grid.Children.Add(countBadge);

                card.Content = grid;

                // The card is wrapped in a ViewCell because the template is expected to return a
                // cell rather than a bare view.
                var viewCell = new ViewCell();
                viewCell.View = card;
                return viewCell;
            }
        }
    }
}
