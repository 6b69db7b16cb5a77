/*
 * Shows the shopping cart as a list whose cells are built in code, with swipe actions to delete an
 * item or change its quantity, and a tap that opens the item's product page. The constructor
 * creates a BasketPageViewModel, puts it in the static BasketPageViewModel.Instance and binds the
 * page to it. Cell gestures call back into this page's handlers, which change the bound ProductCM
 * and then call ViewModel.CalculateTotal, or remove the item through APIServices.DeleteProduct.
 * The cart is saved as JSON in Preferences under "CartViewModel" when the page disappears and
 * after each successful delete.
 */
using System;
using WelnoLin.CustomControl;
using WelnoLin.Helpers;
using WelnoLin.Languages;
using WelnoLin.MarkupExtensions;
using WelnoLin.Models.ApiViewModel;
using WelnoLin.Services;
using WelnoLin.Views.Pages;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using WelnoLin.ViewModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.TabbedPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketPage : BasePage
    {
        /// <summary>
        /// The constructor sets this field and BasketPageViewModel.Instance to the same object. The
        /// handlers use the field, while the Preferences writes serialize Instance.
        /// </summary>
        BasketPageViewModel ViewModel;
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press is handled, so the page is not popped
        /// and the app switches to the home tab instead. The casts throw InvalidCastException
        /// unless MainPage is a NavigationPage whose current page is a HomeTabbedPage.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((HomeTabbedPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage).GoTOHome();
            return true;
        }
        public BasketPage()
        {
            InitializeComponent();

            // Each new BasketPage replaces the static Instance with a fresh view model, so any
            // code reading Instance from then on sees this page's cart.
            ViewModel = BasketPageViewModel.Instance = new BasketPageViewModel(true);
            BindingContext = ViewModel;
            // The template is given as a factory, so every cell gets its own controls with
            // handlers wired to this page.
            CartList.ItemTemplate = new DataTemplate(LoadCartItemTemplate);
        }
        /// <summary>
        /// Because the override is async void, the page shows before Load completes, and no caller
        /// can observe a failure in Load.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ViewModel.Load();
        }

        protected override void OnDisappearing()
        {
            // Serializes the whole shared view model with Newtonsoft.Json, so the saved cart is
            // whatever Instance holds at this moment.
            Preferences.Set("CartViewModel", Newtonsoft.Json.JsonConvert.SerializeObject(BasketPageViewModel.Instance));
            base.OnDisappearing();
        }
        async void AddAddressClick(object sender, EventArgs e)
        {

        }
        async void ContinueClick(object sender, EventArgs e)
        {
            // The tap does nothing unless ProductIsVisible is true.
            if (ViewModel.ProductIsVisible)
            {
                await Navigation.PushAsync(new CheckoutPage());
            }
        }
        async void ClickItem(object sender, EventArgs e)
        {
            // The sender is the cell's content StackLayout that carries the tap recognizer, and
            // its BindingContext is the ProductCM for that row.
            var stackLayout = sender as StackLayout;
            if (stackLayout == null)
                return;
            var item = stackLayout.BindingContext as ProductCM;
            if (item == null)
                return;

            // Fetches the product again by ID instead of using the cart copy, so availability
            // comes from the API response at tap time.
            var product = await APIServices.GetProduct(item.ID);
            PopupsHelper.Loading.Dismiss(null);
            // A null result and an unavailable product both show the out-of-stock message. Android
            // uses the Toast dependency service. Other platforms use a three-second Community
            // Toolkit toast, right-to-left when the language is "ar". That toast task is discarded
            // and not awaited.
            if (product == null || !product.isAvailable)
            {
                if (Device.RuntimePlatform == "Android")
                {

                DependencyService.Get<DependencyServices.Toast>().Show(AppResources.OutOfStockMessage);
                }
                else
                {
                    _ = this.DisplayToastAsync(new Xamarin.CommunityToolkit.UI.Views.Options.ToastOptions
                    {
                        IsRtl = Settings.SelectLanguage == "ar",
                        Duration = TimeSpan.FromSeconds(3),

                        MessageOptions = new Xamarin.CommunityToolkit.UI.Views.Options.MessageOptions
                        {

                            Message = AppResources.OutOfStockMessage

                        }
                    });

                }
               
            }
            else
                await Navigation.PushModalAsync(new ProductDetail(product));
        }
        void MinusClick(object sender, EventArgs e)
        {
            var image = sender as Image;
            if (image == null)
                return;
            var item = image.BindingContext as ProductCM;
            if (item == null)
                return;
            // Quantity never drops below 1 here. For example, Qty 3 becomes 2, while Qty 1 stays
            // 1. The total is recalculated either way.
            if (item.Qty > 1)
                item.Qty -= 1;
            ViewModel.CalculateTotal();
        }

        void PlusClick(object sender, EventArgs e)
        {
            var image = sender as Image;
            if (image == null)
                return;
            var item = image.BindingContext as ProductCM;
            if (item == null)
                return;
            // Quantity is capped at item.Max. For example, with Qty 4 and Max 5 one tap gives 5,
            // and later taps change nothing and skip CalculateTotal.
            if(item.Qty < item.Max)
            {
                item.Qty += 1;
                ViewModel.CalculateTotal();
            }
          
        }
        async void SwipeItem_Invoked(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItem;
            if (swipeItem == null)
                return;
            var item = swipeItem.BindingContext as ProductCM;
            if (item == null)
                return;
            // The item is removed before the API call so the list updates at once. DeleteProduct
            // is keyed by DetailsID, not ID. If it returns false, the item is added back at the
            // end of the collection, and nothing is persisted.
            ViewModel.Products.Remove(item);
            bool isDelete = await APIServices.DeleteProduct(item.DetailsID, false);
            if (isDelete)
            {
                ViewModel.CalculateTotal();
                Preferences.Set("CartViewModel", Newtonsoft.Json.JsonConvert.SerializeObject(BasketPageViewModel.Instance));
            }
            else
            {
                ViewModel.Products.Add(item);
            }

        }

        private ViewCell LoadCartItemTemplate()
        {
            // Placed in left items with SwipeMode.Execute, so a full swipe runs the delete
            // directly instead of revealing a button.
            var deleteItem = new SwipeItem
            {
                Text = AppResources.Delete,
                BackgroundColor = Color.FromRgb(243, 71, 112)
            };
            deleteItem.Invoked += SwipeItem_Invoked;

            var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
            leftItems.Add(deleteItem);

            var minusIcon = new FontImageSource { Glyph = "\uEF9A", Size = 30 };
            minusIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            minusIcon.SetDynamicResource(FontImageSource.ColorProperty, "DarkLabelTextColor");

            var minusImage = new Image
            {
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(10, 0, 0, 0), Tablet = new Thickness(20, 0, 0, 0) },
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = minusIcon
            };
            // ClassId carries the product ID, but MinusClick reads the item from BindingContext,
            // not from ClassId.
            minusImage.SetBinding(Element.ClassIdProperty, "ID");
            var minusTap = new TapGestureRecognizer();
            minusTap.Tapped += MinusClick;
            minusImage.GestureRecognizers.Add(minusTap);

            var productCountLabel = new Label
            {
                StyleId = "ProductCountLabel",
                FontSize = 30,
                WidthRequest = 40,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            productCountLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProLight");
            // The count label follows the Qty changes made by MinusClick and PlusClick only if
            // ProductCM raises property-change notifications.
            productCountLabel.SetBinding(Label.TextProperty, "Qty");
            productCountLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");

            var plusIcon = new FontImageSource { Glyph = "\uEFC2", Size = 30 };
            plusIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            plusIcon.SetDynamicResource(FontImageSource.ColorProperty, "DarkLabelTextColor");

            var plusImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = plusIcon
            };
            plusImage.SetBinding(Element.ClassIdProperty, "ID");
            var plusTap = new TapGestureRecognizer();
            plusTap.Tapped += PlusClick;
            plusImage.GestureRecognizers.Add(plusTap);

            var quantityLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(15, 0),
                Children = { minusImage, productCountLabel, plusImage }
            };
            quantityLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");

            var quantityItem = new SwipeItemView { Content = quantityLayout };
            quantityItem.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");

            // RemainOpen keeps the quantity panel open after a tap, so plus and minus can be
            // pressed repeatedly without swiping again.
            var rightItems = new SwipeItems { SwipeBehaviorOnInvoked = SwipeBehaviorOnInvoked.RemainOpen };
            rightItems.Add(quantityItem);

            var productImage = new Image
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 70,
                WidthRequest = 70
            };
            // Img is appended directly after the fixed path prefix, so the bound value must carry
            // its own leading separator.
            productImage.SetBinding(Image.SourceProperty, "Img", stringFormat: "https://cdn.example/imgs/144x144{0}");

            var imageFrame = new PancakeView
            {
                Padding = 0,
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = productImage
            };
            imageFrame.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");
            // A corner radius of 35 is half the 70-unit image size, which makes the product image
            // a circle.
            imageFrame.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(35));

            var nameLabel = new Label { FontSize = 15 };
            nameLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
            nameLabel.SetBinding(Label.TextProperty, "DisplayName");
            nameLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");

            var unitSpan = new Span();
            unitSpan.SetBinding(Span.TextProperty, "DisplayProductUnit");
            var qtySpan = new Span();
            qtySpan.SetBinding(Span.TextProperty, "Qty");

            // Renders as unit, then " X ", then quantity, for example "1 kg X 3". The Qty span
            // updates together with the count label in the swipe panel.
            var unitLabel = new Label
            {
                FontSize = 12,
                FormattedText = new FormattedString { Spans = { unitSpan, new Span { Text = " X " }, qtySpan } }
            };
            unitLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
            unitLabel.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");

            var attributesView = new RepeaterView { VerticalOptions = LayoutOptions.FillAndExpand };
            // Atts and ProductIsVisible resolve against the cell's ProductCM, not the page view
            // model, so each row decides on its own whether attributes show.
            attributesView.SetBinding(RepeaterView.ItemsSourceProperty, "Atts");
            attributesView.SetBinding(VisualElement.IsVisibleProperty, "ProductIsVisible");
            attributesView.SetValue(RepeaterView.ItemTemplateProperty, LoadAttributeTemplate());

            var detailsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Children = { nameLabel, unitLabel, attributesView }
            };

            var totalLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            totalLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProBold");
            // The PriceFormat markup extension is called from code with a null service provider to
            // obtain a binding on the item's Total.
            totalLabel.SetBinding(Label.TextProperty, new PriceFormat { Price = "Total" }.ProvideValue(null));
            totalLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");

            var availableLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { totalLabel }
            };
            // The total shows only when IsAvailable is true. The out-of-stock text beside it is
            // driven separately by IsNotAvailable.
            availableLayout.SetBinding(VisualElement.IsVisibleProperty, "IsAvailable");

            var outOfStockLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = AppResources.OutOfStock
            };
            outOfStockLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
            outOfStockLabel.SetDynamicResource(Label.TextColorProperty, "DarkLabelTextColor");

            var outOfStockLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { outOfStockLabel }
            };
            outOfStockLayout.SetBinding(VisualElement.IsVisibleProperty, "IsNotAvailable");

            var contentLayout = new StackLayout
            {
                Padding = 5,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { imageFrame, detailsLayout, availableLayout, outOfStockLayout }
            };
            contentLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
            var itemTap = new TapGestureRecognizer();
            itemTap.Tapped += ClickItem;
            // Taps anywhere on the row content go to ClickItem, which relies on this sender being
            // a StackLayout.
            contentLayout.GestureRecognizers.Add(itemTap);

            var swipeView = new SwipeView
            {
                LeftItems = leftItems,
                RightItems = rightItems,
                Content = contentLayout
            };

            // The fixed height of 80 leaves room for the 70-unit image plus the content padding of
            // 5 on each side.
            var itemFrame = new PancakeView
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = 0,
                HeightRequest = 80,
                Content = swipeView
            };
            itemFrame.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");

            return new ViewCell { View = itemFrame };
        }
    }
}
