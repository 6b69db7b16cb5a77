/*
 * Runs the checkout tab, which lists the cart's products, lets the user change quantities or
 * remove items, and opens a product's detail page. The constructor creates one
 * CheckoutPageViewModel as the binding context and builds the list rows in code through
 * CreateOrderItemTemplate. Each handler reads the tapped product from the sender's BindingContext
 * and then calls ViewModel.CalculateTotal so the totals follow the change. The shared
 * BasketPageViewModel.Instance is serialized to preferences under "CartViewModel" when the page
 * disappears and after each successful server-side delete.
 */
using System;
using System.Linq;
using WelnoLin.CustomControl;
using WelnoLin.DependencyServices;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.MarkupExtensions;
using WelnoLin.Models;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Services;
using WelnoLin.ViewModel;
using Target.ViewModels.GetProduct;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages;
using WelnoLin.Views.Pages.Base;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutPage : BasePage
    {
        /// <summary>
        /// Created once in the constructor and used as the BindingContext, so handlers and bindings
        /// share the same product list and totals.
        /// </summary>
        private CheckoutPageViewModel ViewModel;

        public CheckoutPage()
        {
            InitializeComponent();
            ViewModel = new CheckoutPageViewModel();
            BindingContext = ViewModel;
            // The row layout comes from code rather than XAML; each row's BindingContext is one
            // product from the view model's list.
            OrderList.ItemTemplate = CreateOrderItemTemplate();
            // Offers delivery hours of 1 through 23. Range(1, 23) yields 23 values ending at 23,
            // not 24. Each value is cast to a nullable TimeSpan.
            DeliveryPicker.ItemsSource = Enumerable.Range(1, 23).Select(h => (TimeSpan?)TimeSpan.FromHours(h)).ToList();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Reloads the view model every time the page appears, so returning to the tab
            // refreshes the cart.
            await ViewModel.Load();
        }

        protected override void OnDisappearing()
        {
            // Persists the shared basket model as JSON under the "CartViewModel" key. This runs
            // before the base call, whenever the user leaves the tab.
            Preferences.Set("CartViewModel", JsonConvert.SerializeObject(BasketPageViewModel.Instance));
            base.OnDisappearing();
        }

        private void DeleteItemSwipe(object sender, SwipedEventArgs e)
        {
            // Ignores the swipe unless it comes from a PancakeView whose context is a
            // ProductListModel.
            if (!(sender is PancakeView pancakeView)) return;

            if (!(pancakeView.BindingContext is ProductListModel product)) return;
            product.VisibleItemDelete = true;
            VisibleDelete(product.Id);
        }
        private void UndeleteItem(object sender, SwipedEventArgs e)
        {
            if (!(sender is PancakeView pancakeView)) return;

            if (!(pancakeView.BindingContext is ProductListModel product)) return;
            product.VisibleItemDelete = false;
            VisibleDelete(product.Id);
        }
        private void VisibleDelete(int id)
        {
        }

        /// <summary>
        /// Tap handler attached to each row's horizontal StackLayout, so the sender is that layout
        /// and its context is the row's ProductCM.
        /// </summary>
        private async void ClickItem(object sender, EventArgs e)
        {
            if (!(sender is StackLayout stack)) return;
            if (!(stack.BindingContext is ProductCM item)) return;
            // Fetches fresh product data by ID, so availability is checked at tap time rather than
            // taken from the cart copy.
            var product = await APIServices.GetProduct(item.ID);
            PopupsHelper.Loading.Dismiss(null);
            // A null result and an unavailable product are handled the same way: a toast is shown
            // and no navigation happens.
            if (product == null || !product.isAvailable)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Android uses the app's Toast dependency service. Other platforms use the
                    // toolkit toast, shown for 3 seconds and right-to-left when the selected
                    // language is "ar".
                    DependencyService.Get<Toast>().Show(AppResources.OutOfStockMessage);
                }
                else
                {
                    ToastOptions options = new ToastOptions
                    {
                        IsRtl = Settings.SelectLanguage == "ar",
                        Duration = TimeSpan.FromSeconds(3d),
                        MessageOptions = new MessageOptions()
                        {
                            Message = AppResources.OutOfStockMessage,
                        },
                    };
                    this.DisplayToastAsync(options);
                }

                return;
            }
            await Navigation.PushModalAsync(new ProductDetail(product));
        }

        private async void ContinueWithPaypal(Object sender, EventArgs e)
        {
        }

        #region Actions

        void MinusClick(object sender, System.EventArgs e)
        {
            if (!(sender is Image image)) return;
            if (!(image.BindingContext is ProductCM product)) return;
            // Keeps quantity at least 1. For example, Qty 1 stays 1, while Qty 3 becomes 2. The
            // total is recalculated in either case.
            if (product.Qty > 1)
            {
                product.Qty--;
            }

            ViewModel.CalculateTotal();
        }
        void PlusClick(object sender, System.EventArgs e)
        {
            if (!(sender is Image image)) return;
            if (!(image.BindingContext is ProductCM product)) return;
            // No upper limit is applied here. The total is recalculated right after the change.
            product.Qty++;
            ViewModel.CalculateTotal();
        }

        #endregion

        private async void SwipeItem_Invoked(object sender, EventArgs e)
        {
            if (!(sender is SwipeItem swipeItem)) return;
            if (!(swipeItem.BindingContext is ProductCM product)) return;
            // Removes the row from the list before the server call so the UI responds at once.
            ViewModel.Products.Remove(product);

            // When the server delete succeeds, the basket is saved and the totals are
            // recalculated. When it fails, the product is added back; Add appends it to the end of
            // the list rather than restoring its old position.
            if (await APIServices.DeleteProduct(product.DetailsID, false))
            {
                Preferences.Set("CartViewModel", JsonConvert.SerializeObject(BasketPageViewModel.Instance));

                ViewModel.CalculateTotal();
            }
            else
            {
                ViewModel.Products.Add(product);
            }
        }

        /// <summary>
        /// Each row is a ViewCell holding an 80-high PancakeView. That view wraps a SwipeView
        /// containing a horizontal layout of the image, the name, unit and attribute details, and
        /// the price.
        /// </summary>
        private DataTemplate CreateOrderItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var productImage = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 70,
                    WidthRequest = 70
                };
                // The StringFormat places the product's Img value after a fixed image base path,
                // so Img is expected to be a path fragment.
                productImage.SetBinding(Image.SourceProperty, new Binding("Img", stringFormat: "https://images.shop.example/imgs/144x144{0}"));

                var imageFrame = new PancakeView
                {
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 10, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                imageFrame.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");
                // A corner radius of half the 70-unit image size makes the thumbnail round.
                imageFrame.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(35));
                imageFrame.Content = productImage;

                var lblName = new Label { FontSize = 15 };
                lblName.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                lblName.SetBinding(Label.TextProperty, "DisplayName");
                lblName.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");

                var spanUnit = new Span();
                spanUnit.SetBinding(Span.TextProperty, "DisplayProductUnit");
                var spanQty = new Span();
                spanQty.SetBinding(Span.TextProperty, "Qty");
                var formattedUnit = new FormattedString();
                formattedUnit.Spans.Add(spanUnit);
                formattedUnit.Spans.Add(new Span { Text = " X " });
                // Renders as "unit X qty". The Qty span is bound, so it updates when PlusClick or
                // MinusClick change the quantity.
                formattedUnit.Spans.Add(spanQty);

                var lblUnit = new Label { FontSize = 12 };
                lblUnit.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                lblUnit.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");
                lblUnit.FormattedText = formattedUnit;

                var attributes = new RepeaterView { VerticalOptions = LayoutOptions.FillAndExpand };
                attributes.SetBinding(RepeaterView.ItemsSourceProperty, "Atts");
                // The attribute list is shown only when the product's ProductIsVisible is true.
                attributes.SetBinding(VisualElement.IsVisibleProperty, "ProductIsVisible");
                attributes.SetValue(RepeaterView.ItemTemplateProperty, CreateAttributeItemTemplate());

                var details = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                details.Children.Add(lblName);
                details.Children.Add(lblUnit);
                details.Children.Add(attributes);

                var lblPrice = new Label
                {
                    Margin = new Thickness(0, 0, 10, 0),
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                lblPrice.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                // Uses the PriceFormat markup extension to build a binding on the row's "Total"
                // property.
                lblPrice.SetBinding(Label.TextProperty, new PriceFormat { Price = "Total" }.ProvideValue(null) as BindingBase);
                lblPrice.SetDynamicResource(Label.TextColorProperty, "PriceLabelColor");

                var itemLayout = new StackLayout
                {
                    Padding = new Thickness(5),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                itemLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
                var tapGestureRecognizerItem = new TapGestureRecognizer();
                // This wiring is why ClickItem checks that the sender is a StackLayout.
                tapGestureRecognizerItem.Tapped += ClickItem;
                itemLayout.GestureRecognizers.Add(tapGestureRecognizerItem);
                itemLayout.Children.Add(imageFrame);
                itemLayout.Children.Add(details);
                itemLayout.Children.Add(lblPrice);

                var swipeView = new SwipeView { Content = itemLayout };

                var itemFrame = new PancakeView
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0),
                    HeightRequest = 80
                };
                itemFrame.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");
                itemFrame.Content = swipeView;

                return new ViewCell { View = itemFrame };
            });
        }
    }
}
