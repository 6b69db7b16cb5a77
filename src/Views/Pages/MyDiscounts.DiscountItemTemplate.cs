/*
 * Builds in code the list cell for one discount: a styled card with a four-row grid of captions
 * and bound values, and a tappable icon beside it. Captions show fixed localized text, while
 * values bind to the item's Code, ExpiryDate, StatusText, Value and BGColor properties. The icon's
 * ClassId is bound to Code, and its tap goes to TapGestureRecognizer_Tapped in the page's other
 * partial, which reads that ClassId back to copy the code. Fonts, colors and the card style are
 * set as dynamic resources, so they follow changes to the matching resource keys.
 */
using WelnoLin.Languages;
using WelnoLin.Views.CustomView;
using Xamarin.Forms;

namespace WelnoLin.Views.Pages
{
    public partial class MyDiscounts : Base.BasePage
    {
        internal object LoadDataTemplate()
        {
            // Every grid label shares size 15, vertical centring and the themed text color, so
            // only the font key and horizontal placement vary: captions use the regular font
            // aligned to the start, and values use the light font.
            Label CreateLabel(string fontKey, LayoutOptions horizontalOptions)
            {
                var label = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = horizontalOptions,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                label.SetDynamicResource(Label.FontFamilyProperty, fontKey);
                label.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
                return label;
            }

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
            // Column 0 holds the captions and column 1 the bound values, each sized to its
            // content.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // One auto-height row for each of the four fields: code, expiry date, status and
            // value.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var codeCaption = CreateLabel("VerdanaProRegular", LayoutOptions.StartAndExpand);
            codeCaption.Text = AppResources.Code;
            // Children.Add takes the column first and then the row, so (0, 0) is the caption in
            // the top-left cell.
            grid.Children.Add(codeCaption, 0, 0);

            var codeValue = CreateLabel("VerdanaProLight", LayoutOptions.CenterAndExpand);
            codeValue.FontAttributes = FontAttributes.Bold;
            // The path is resolved against each item's binding context, so the same template shows
            // a different code in every cell.
            codeValue.SetBinding(Label.TextProperty, "Code");
            grid.Children.Add(codeValue, 1, 0);

            var expiryCaption = CreateLabel("VerdanaProRegular", LayoutOptions.StartAndExpand);
            expiryCaption.Text = AppResources.ExpiryDate;
            grid.Children.Add(expiryCaption, 0, 1);

            var expiryValue = CreateLabel("VerdanaProLight", LayoutOptions.CenterAndExpand);
            expiryValue.SetBinding(Label.TextProperty, "ExpiryDate");
            grid.Children.Add(expiryValue, 1, 1);

            var statusCaption = CreateLabel("VerdanaProRegular", LayoutOptions.StartAndExpand);
            statusCaption.Text = AppResources.OrderStatus;
            grid.Children.Add(statusCaption, 0, 2);

            // Centred rather than expanding, so the frame around it fits the status text and reads
            // as a badge.
            var statusLabel = CreateLabel("VerdanaProLight", LayoutOptions.Center);
            statusLabel.SetBinding(Label.TextProperty, "StatusText");

            var statusFrame = new Frame
            {
                Margin = new Thickness(0),
                CornerRadius = 5,
                Padding = new Thickness(10, 2),
                Content = statusLabel
            };
            // The badge color comes from the item, so each status can carry its own background.
            statusFrame.SetBinding(VisualElement.BackgroundColorProperty, "BGColor");

            // Holds the badge in column 1 and centres it there.
            var statusStack = new StackLayout { HorizontalOptions = LayoutOptions.Center };
            statusStack.Children.Add(statusFrame);
            grid.Children.Add(statusStack, 1, 2);

            var valueCaption = CreateLabel("VerdanaProRegular", LayoutOptions.StartAndExpand);
            valueCaption.Text = AppResources.Value;
            grid.Children.Add(valueCaption, 0, 3);

            var valueLabel = CreateLabel("VerdanaProLight", LayoutOptions.CenterAndExpand);
            valueLabel.SetBinding(Label.TextProperty, "Value");
            grid.Children.Add(valueLabel, 1, 3);

            var okButton = new Image
            {
                StyleId = "OkButton",
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30
            };
            // Carries the item's code on the view itself, so the tap handler can read it from the
            // sender alone.
            okButton.SetBinding(Element.ClassIdProperty, "Code");
            Grid.SetRow(okButton, 0);
            Grid.SetColumn(okButton, 2);

            var tapGesture = new TapGestureRecognizer();
            // The handler is defined in the page's other partial file.
            tapGesture.Tapped += TapGestureRecognizer_Tapped;
            okButton.GestureRecognizers.Add(tapGesture);

            // The icon is drawn from a font glyph, and its family and color come from theme
            // resources.
            var icon = new FontImageSource
            {
                Glyph = "\uEDEA",
                Size = 50
            };
            icon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
            icon.SetDynamicResource(FontImageSource.ColorProperty, "IconBgColor");
            okButton.Source = icon;

            // Places the grid and the icon side by side, with the icon on the right.
            var stack = new StackLayout { Orientation = StackOrientation.Horizontal };
            stack.Children.Add(grid);
            stack.Children.Add(okButton);

            // Fixed height of 120 with padding of 20 on all sides; the rest of its look comes from
            // the PancakeFrameStyle resource.
            var card = new PancakeView
            {
                Padding = new Thickness(20),
                HeightRequest = 120,
                Content = stack
            };
            card.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");

            return new ViewCell { View = card };
        }
    }
}
