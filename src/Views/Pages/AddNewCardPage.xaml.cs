/*
 * Builds the add-card page in code. InitializeComponent creates a navigation bar, a card preview,
 * bound entry rows and two tap-driven button frames, and lays them out in a seven-row,
 * three-column grid inside scroll views. Static helpers place views in grid cells, wrap each row
 * in a styled PancakeView, create font-glyph icons and button frames, and apply a shared entry
 * style. The icons, the card image and the save frame's colour all bind to CardNumber through
 * converters found in the page's resources first, then the application's.
 */
using System;
using WelnoLin.Languages;
using WelnoLin.Renderers;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.PartialViews;
using Xamarin.Forms;
using XamarinFastEntrySample.FastEntry;

namespace WelnoLin.Views.Pages {
    public partial class AddNewCardPage : global::WelnoLin.Views.Pages.Base.BasePage {

        /// <summary>
        /// The four fields are assigned the same instances that are later placed in the grid. Each
        /// mask's MaxLength equals the mask length: for example, 19 for sixteen digits plus three
        /// dashes.
        /// </summary>
        private void InitializeComponent() {
            var nav = new NavigationBarPartialView { StyleId = "Navbar" };
            var cardNumberEntry = new BorderlessEntry { StyleId = "CardNumber" };
            var expirationEntry = new BorderlessEntry { StyleId = "CardExpirationDate" };
            var cvvEntry = new BorderlessEntry { StyleId = "CvvEntry" };
            Navbar = nav;
            CardNumber = cardNumberEntry;
            CardExpirationDate = expirationEntry;
            CvvEntry = cvvEntry;

            this.SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            this.SetValue(global::Xamarin.Forms.NavigationPage.HasNavigationBarProperty, false);
            this.SetValue(global::Xamarin.Forms.VisualElement.VisualProperty, new global::Xamarin.Forms.VisualTypeConverter().ConvertFromInvariantString("Material"));

            var cardColorConverter = FindStaticResource("CardColorConverter") as IValueConverter;
            var cardConverter = FindStaticResource("CardConverter") as IValueConverter;

            var stackLayout = new StackLayout { Margin = new Thickness(10d) };
            nav.BackButtonVisibler = true;
            nav.SetValue(global::WelnoLin.Views.PartialViews.NavigationBarPartialView.FavVisibleProperty, false);
            nav.SetValue(global::WelnoLin.Views.PartialViews.NavigationBarPartialView.IsModalpageProperty, true);
            nav.SetValue(global::WelnoLin.Views.PartialViews.NavigationBarPartialView.NavigationTitleProperty, global::WelnoLin.Languages.AppResources.AddNewCard);
            stackLayout.Children.Add(nav);

            var grid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) }
                },
                ColumnSpacing = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var creditCardView = new CreditCardDisplayView();
            PlaceInGrid(creditCardView, 0, 0, 3);
            grid.Children.Add(creditCardView);

            var firstEntry = new BorderlessEntry();
            firstEntry.SetBinding(Entry.TextProperty, new Binding("CardName"));
            StyleEntry(firstEntry);
            var firstRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            firstRow.Children.Add(CreateCardIcon("\uEC8E", cardColorConverter));
            firstRow.Children.Add(firstEntry);
            grid.Children.Add(CreatePancake(firstRow, 1, 0, 3, new Thickness(10d)));

            var cardImage = new Image { HeightRequest = 30 };
            cardImage.SetBinding(Image.SourceProperty, new Binding("CardNumber", converter: cardConverter));
            cardNumberEntry.Keyboard = Keyboard.Numeric;
            cardNumberEntry.Placeholder = AppResources.CardNumber;
            cardNumberEntry.SetBinding(Entry.TextProperty, new Binding("CardNumber", BindingMode.TwoWay));
            StyleEntry(cardNumberEntry);
            cardNumberEntry.Behaviors.Add(new XamarinFastEntryBehaviour { Mask = "####-####-####-####", MaxLength = 19 });
            var cardNumberRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            cardNumberRow.Children.Add(cardImage);
            cardNumberRow.Children.Add(cardNumberEntry);
            grid.Children.Add(CreatePancake(cardNumberRow, 2, 0, 3, new Thickness(10d)));

            expirationEntry.Keyboard = Keyboard.Numeric;
            expirationEntry.Placeholder = AppResources.Expiration;
            expirationEntry.SetBinding(Entry.TextProperty, new Binding("CardExpirationDate"));
            StyleEntry(expirationEntry);
            expirationEntry.Behaviors.Add(new XamarinFastEntryBehaviour { Mask = "##/##", MaxLength = 5 });
            var expirationRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            expirationRow.Children.Add(CreateCardIcon("\uEC45", cardColorConverter));
            expirationRow.Children.Add(expirationEntry);
            grid.Children.Add(CreatePancake(expirationRow, 3, 0, 2, new Thickness(10d, 0d, 0d, 0d)));

            cvvEntry.Placeholder = "CVV";
            cvvEntry.Keyboard = Keyboard.Numeric;
            cvvEntry.SetBinding(Entry.TextProperty, new Binding("CardCvv"));
            StyleEntry(cvvEntry);
            cvvEntry.Behaviors.Add(new XamarinFastEntryBehaviour { Mask = "###", MaxLength = 3 });
            var cvvRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            cvvRow.Children.Add(CreateCardIcon("\uEEF4", cardColorConverter));
            cvvRow.Children.Add(cvvEntry);
            grid.Children.Add(CreatePancake(cvvRow, 3, 2, 1, new Thickness(0d, 0d, 10d, 0d)));

            var buttonsLayout = new StackLayout { VerticalOptions = LayoutOptions.EndAndExpand };
            PlaceInGrid(buttonsLayout, 5, 0, 3);

            var scanFrame = CreateButtonFrame(AppResources.ScanCard, ScanCreditCard);
            scanFrame.BackgroundColor = new Color(0.003921568859368563, 0.3333333432674408, 0.5960784554481506, 1d);
            buttonsLayout.Children.Add(scanFrame);

            var saveFrame = CreateButtonFrame(AppResources.Save, SaveClick);
            PlaceInGrid(saveFrame, 5, 0, 3);
            saveFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CardNumber", converter: cardColorConverter));
            buttonsLayout.Children.Add(saveFrame);

            grid.Children.Add(buttonsLayout);

            var scrollView = new ScrollView { Content = grid };
            stackLayout.Children.Add(scrollView);
            Content = new ScrollView { Content = stackLayout };
        }

        private static void PlaceInGrid(View view, int row, int column, int columnSpan) {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnSpan);
        }

        private static PancakeView CreatePancake(View content, int row, int column, int columnSpan, Thickness margin) {
            var pancake = new PancakeView { Margin = margin };
            PlaceInGrid(pancake, row, column, columnSpan);
            pancake.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");
            pancake.Content = content;
            return pancake;
        }

        private static Image CreateCardIcon(string glyph, IValueConverter colorConverter) {
            var icon = new Image { HeightRequest = 25, WidthRequest = 25 };
            icon.SetDynamicResource(VisualElement.StyleProperty, "ImageStyleEntry");
            var source = new FontImageSource { Glyph = glyph, Size = 25 };
            source.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            source.SetBinding(FontImageSource.ColorProperty, new Binding("CardNumber", converter: colorConverter));
            icon.Source = source;
            return icon;
        }

        private static void StyleEntry(BorderlessEntry entry) {
            entry.SetDynamicResource(Entry.FontFamilyProperty, "VerdanaProRegular");
            entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            entry.SetDynamicResource(Entry.TextColorProperty, "WhiteDarkFontColor");
            entry.Visual = (IVisual)new VisualTypeConverter().ConvertFromInvariantString("Custom");
        }

        /// <summary>
        /// Because the handler is attached to a gesture recognizer on the frame, tapping anywhere
        /// on the frame raises it, not only on the label.
        /// </summary>
        private static Frame CreateButtonFrame(string text, EventHandler tapped) {
            var frame = new Frame { Margin = new Thickness(10d) };
            frame.SetDynamicResource(VisualElement.StyleProperty, "ButtonFrameStyle");
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            frame.GestureRecognizers.Add(tap);
            var label = new Label { Text = text };
            label.SetDynamicResource(VisualElement.StyleProperty, "ButtonLabelStyle");
            label.SetDynamicResource(Label.TextColorProperty, "LabelTextColor");
            var labelLayout = new StackLayout();
            labelLayout.Children.Add(label);
            frame.Content = labelLayout;
            return frame;
        }

        /// <summary>
        /// A page key hides an application key with the same name. If neither has the key, the
        /// result is null, and the callers' "as" casts also give null for values that are not
        /// converters.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            return null;
        }
    }
}
