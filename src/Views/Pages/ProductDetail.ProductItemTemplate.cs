/*
 * Builds the data template for product cards in a list: each time a cell is needed, the lambda
 * creates a fresh card view tree. Every visible value comes from bindings on the item's binding
 * context or from dynamic theme resources. Only the tap handler comes from the page. The card's
 * single-column grid holds the image-and-info stack, and the count badge sits in the same cell on
 * top of it.
 */
using FFImageLoading.Forms;
using WelnoLin.Languages;
using WelnoLin.MarkupExtensions;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages {
	public partial class ProductDetail : BasePage {
		private DataTemplate CreateProductItemTemplate() {
			// The factory runs once per created cell, so no view or gesture recognizer is shared
			// between cards.
			return new DataTemplate(() => {
				var cardView = new PancakeView {
					Margin = new Thickness(5),
					HeightRequest = 300,
					WidthRequest = new OnIdiom<double> { Tablet = 150, Phone = 180 },
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.StartAndExpand
				};
				// A dynamic resource rather than a fixed colour, so the card recolours when the
				// application's resource dictionary swaps the ItemColor entry.
				cardView.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
				cardView.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(8));
				cardView.SetValue(PancakeView.ElevationProperty, 2);
				cardView.SetValue(PancakeView.HasShadowProperty, false);

				var tapGesture = new TapGestureRecognizer();
				// Every card wires the page's own handler, so all taps go to the same method with
				// the tapped card as sender.
				tapGesture.Tapped += ProductDetailClick;
				cardView.GestureRecognizers.Add(tapGesture);

				var grid = new Grid();
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var contentLayout = new StackLayout();
				Grid.SetColumn(contentLayout, 0);

				var imageLayout = new StackLayout { BackgroundColor = Color.White };
				// Padding, aspect and height of the image all come from the item, so each item can
				// size its picture differently.
				imageLayout.SetBinding(Layout.PaddingProperty, "ImagePadding");

				var productImage = new CachedImage {
					ErrorPlaceholder = "noimage",
					LoadingPlaceholder = "noimage"
				};
				productImage.SetBinding(CachedImage.AspectProperty, "ImageAspect");
				productImage.SetBinding(VisualElement.HeightRequestProperty, "ImageHeight");
				// The item's Image value is inserted at {0} after a fixed URL prefix. For example,
				// "/p1.jpg" becomes the prefix followed by "/p1.jpg".
				productImage.SetBinding(CachedImage.SourceProperty, new Binding("Image", stringFormat: "https://shop.example/imgs/144x144{0}"));
				imageLayout.Children.Add(productImage);
				contentLayout.Children.Add(imageLayout);

				var infoLayout = new StackLayout {
					Padding = new Thickness(5),
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				var nameLabel = new Label {
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start
				};
				nameLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
				nameLabel.SetBinding(Label.TextProperty, "Prod.DisplayName");
				nameLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
				infoLayout.Children.Add(nameLabel);

				var categoryLabel = new Label {
					FontSize = Device.RuntimePlatform == Device.iOS ? 14 : 12,
					HorizontalOptions = LayoutOptions.Start,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start
				};
				categoryLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
				categoryLabel.SetBinding(Label.TextProperty, "Prod.DisplayCategoryName");
				categoryLabel.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");
				infoLayout.Children.Add(categoryLabel);

				var priceLayout = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.EndAndExpand
				};
				// Price and out-of-stock rows use two separate flags, and nothing in this template
				// links them.
				priceLayout.SetBinding(VisualElement.IsVisibleProperty, "isAvailable");

				var priceLabel = new Label {
					FontSize = 16,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.EndAndExpand
				};
				priceLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProBold");
				// The markup extension is called directly with a null service provider. The
				// binding it returns drives the price text.
				priceLabel.SetBinding(Label.TextProperty, new PriceFormat { Price = "Price" }.ProvideValue(null));
				priceLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");
				priceLayout.Children.Add(priceLabel);
				infoLayout.Children.Add(priceLayout);

				var outOfStockLayout = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.EndAndExpand
				};
				outOfStockLayout.SetBinding(VisualElement.IsVisibleProperty, "isNotAvailable");

				var outOfStockLabel = new Label {
					FontSize = 16,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.EndAndExpand,
					Text = AppResources.OutOfStock
				};
				outOfStockLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
				outOfStockLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");
				outOfStockLayout.Children.Add(outOfStockLabel);
				infoLayout.Children.Add(outOfStockLayout);

				contentLayout.Children.Add(infoLayout);
				grid.Children.Add(contentLayout);

				// The badge is added after the content stack in the same grid cell, so it draws
				// over the top-left corner of the card.
				var countBadge = new PancakeView {
					Padding = new Thickness(5),
					Margin = new Thickness(3),
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Start,
					BackgroundColor = Color.Transparent
				};
				countBadge.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(5));
				Grid.SetColumn(countBadge, 0);
				countBadge.SetBinding(VisualElement.IsVisibleProperty, "ProductCountIsVisible");

				var countLabel = new Label {
					FontSize = Device.RuntimePlatform == Device.iOS ? 14 : 12,
					HorizontalOptions = LayoutOptions.Start,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start
				};
				countLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
				countLabel.SetBinding(Label.TextProperty, "ProductCount");
				countLabel.SetDynamicResource(Label.TextColorProperty, "MainColor");
				countBadge.Content = countLabel;
				grid.Children.Add(countBadge);

				cardView.Content = grid;

				// The card is wrapped in a ViewCell because the template must yield a cell for the
				// list.
				return new ViewCell { View = cardView };
			});
		}
	}
}
