/*
 * Builds the item template for the order list, where each row shows order date, number, status and
 * total, plus a rating icon. Fonts, colors and styles come from dynamic resources so they follow
 * theme changes, and the order values come from bindings on each row's item (Date2, Number,
 * StatusText, BGColor, Total, IsRate, RotLike). The method only assigns MyOrderTemplate; the
 * lambda runs each time the list asks the template for a new cell, so every row gets its own views
 * and its own tap recognizer.
 */
using WelnoLin.MarkupExtensions;
using WelnoLin.Views.CustomView;
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    public partial class MyOrderPage : BasePage
    {
        private void LoadDataTemplate()
        {
            // Each call of this factory builds one ViewCell whose view tree is frameView, then
            // stackMain, then stackMain1, which holds the grid and the rating frame.
            MyOrderTemplate = new DataTemplate(() =>
            {
                ViewCell root = new ViewCell();
                PancakeView frameView = new PancakeView() { 
                    Padding=10,
                    HeightRequest=130,
                };
                // SetDynamicResource looks the style up by key and reapplies it if that resource
                // entry is replaced later, unlike a one-time assignment.
                frameView.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameStyle");

                StackLayout stackMain = new StackLayout();

                StackLayout stackMain1 = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                stackMain1.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemColor");
                // The tap is attached to stackMain1, which covers both the grid and the rating
                // frame, so a tap anywhere on them raises ProductDetailClick with stackMain1 as
                // sender; stackMain1 inherits the row item as its BindingContext.
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += ProductDetailClick;
                stackMain1.GestureRecognizers.Add(tap);
                Grid grid = new Grid()
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Two auto columns and four auto rows: captions go in column 0 and bound values in
                // column 1, except row 3, where the total spans both columns.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                Label labelDate = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = WelnoLin.Languages.AppResources.OrderDate,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                labelDate.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                labelDate.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
                // Adding without coordinates places the caption at column 0, row 0.
                grid.Children.Add(labelDate);

                Label labelDateValue = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };
                labelDateValue.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProLight");
                labelDateValue.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
                labelDateValue.SetBinding(Label.TextProperty, new Binding("Date2"));
                // Grid.Children.Add takes column first and row second, so this is column 1, row 0.
                grid.Children.Add(labelDateValue, 1, 0);

                Label labelNumberValue = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };
                labelNumberValue.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProLight");
                labelNumberValue.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
                labelNumberValue.SetBinding(Label.TextProperty, new Binding("Number"));
                // Column 1, row 1; its caption is added just below at column 0, row 1.
                grid.Children.Add(labelNumberValue, 1, 1);

                Label labelNumber = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = WelnoLin.Languages.AppResources.OrderNo,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                labelNumber.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                labelNumber.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
                grid.Children.Add(labelNumber, 0, 1);

                Label labelStatus = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = WelnoLin.Languages.AppResources.OrderStatus,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                labelStatus.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                labelStatus.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
                grid.Children.Add(labelStatus, 0, 2);

                // Unlike the other value labels, this one uses Center rather than CenterAndExpand,
                // so it stays at its text width inside the status frame.
                Label labelStatusValue = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                labelStatusValue.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProLight");
                labelStatusValue.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");
                labelStatusValue.SetBinding(Label.TextProperty, new Binding("StatusText"));
                // HasShadow is true only when running on Android and false on every other
                // platform.
                Frame statusFrame = new Frame()
                {
                    CornerRadius = 5,
                    HasShadow = Device.RuntimePlatform == Device.Android,
                    Padding = 5,
                    Margin = 0,
                    Content = labelStatusValue
                };
                // The frame's background color comes from the item's BGColor, so the status badge
                // color can differ from row to row.
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BGColor"));

                // The centered StackLayout holds the frame at the middle of column 1 instead of
                // letting it fill the cell.
                StackLayout statusStack = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Center,
                };
                statusStack.Children.Add(statusFrame);
                grid.Children.Add(statusStack, 1, 2);

                Label labelTotal = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 22,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                labelTotal.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                labelTotal.SetDynamicResource(Label.TextColorProperty, "PriceLabelColor");
                // PriceFormat's ProvideValue is called directly, with null in place of a service
                // provider, and its result is passed to SetBinding as the binding for the label's
                // text.
                labelTotal.SetBinding(Label.TextProperty, new PriceFormat() { Price = "Total" }.ProvideValue(null));
                // The span is set before the label is added to row 3, so it covers both columns
                // and is not limited to column 0.
                Grid.SetColumnSpan(labelTotal, 2);
                grid.Children.Add(labelTotal, 0, 3);

                PancakeView frameRate = new PancakeView() { 
                    VerticalOptions= LayoutOptions.FillAndExpand,
                    HorizontalOptions= LayoutOptions.Start,
                    Padding=new Thickness(0)
                };
                frameRate.SetDynamicResource(VisualElement.StyleProperty, "PancakeFrameOrderStyle");
                // The rating frame is shown only while the item's IsRate is true.
                frameRate.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRate"));

                Image image = new Image {
                    Margin = new Thickness(10, 0, 10, 0),
                    HeightRequest=25,
                    WidthRequest=25,
                };
                image.SetDynamicResource(VisualElement.StyleProperty, "ImageStyleEntry");
                // The image's rotation in degrees comes from the item's RotLike, so rows can show
                // the same icon turned differently.
                image.SetBinding(VisualElement.RotationProperty, new Binding("RotLike"));
                // The glyph is a character in the icon font named by the MaterialFontFamily
                // resource, drawn 25 units wide to match the image's requested size.
                FontImageSource iconSource = new FontImageSource()
                {
                    Glyph = "\uEF6E",
                    Size = 25,
                };
                iconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
                iconSource.SetDynamicResource(FontImageSource.ColorProperty, "IconBgColor");
                image.Source = iconSource;
                frameRate.Content = image;

                // The grid is added before frameRate, so the rating icon appears below the order
                // details inside the tappable stack.
                stackMain1.Children.Add(grid);
                stackMain1.Children.Add(frameRate);
                stackMain.Children.Add(stackMain1);
                frameView.Content = stackMain;

                // The ViewCell returned here is what the list shows for one order, and its
                // BindingContext is the item that all the bindings above read.
                root.View = frameView;
                return root;
            });
            
        }
    }
}
