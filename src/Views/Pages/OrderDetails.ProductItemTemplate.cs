/*
 * Sets OrderList's item template in code: each order line becomes a ViewCell whose 60-unit rounded
 * card holds a tappable horizontal row, with the product image on the left and, beside it, the
 * display name above a "unit X qty" line. The image source is built by formatting the bound Img
 * value into a fixed address prefix, and a tap on the row calls ClickItem.
 */
using System;
using WelnoLin.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    public partial class OrderDetails : Base.BasePage
    {
        private void LoadDataTemplate()
        {
            // The lambda runs for each cell the list creates, so every row gets its own views and
            // its own recognizer, and its bindings resolve against that row's item.
            OrderList.ItemTemplate = new DataTemplate(() =>
            {
                // ***** ROOT *****
                WelnoLin.Views.CustomView.PancakeView root = new WelnoLin.Views.CustomView.PancakeView()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0),
                    HeightRequest = 60
                };
                root.SetDynamicResource(StyleProperty, "PancakeFrameStyle");

                StackLayout stackBackColor = new StackLayout() { Padding = new Thickness(5) };
                stackBackColor.SetDynamicResource(BackgroundColorProperty, "ItemColor");
                stackBackColor.Orientation = StackOrientation.Horizontal;
                stackBackColor.VerticalOptions = LayoutOptions.FillAndExpand;
                // The recognizer sits on the padded row layout rather than on the root card, so
                // the tap area is that row.
                TapGestureRecognizer recognizer = new TapGestureRecognizer();
                recognizer.Tapped += ClickItem;
                stackBackColor.GestureRecognizers.Add(recognizer);

                SwipeView swipeView = new SwipeView();


                WelnoLin.Views.CustomView.PancakeView pancake = new WelnoLin.Views.CustomView.PancakeView() { Padding = new Thickness(0), HorizontalOptions = LayoutOptions.Start };
                pancake.SetDynamicResource(StyleProperty, "PancakeFrameStyle");
                pancake.VerticalOptions = LayoutOptions.FillAndExpand;

                Image image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 50 };
                // The string format puts the bound Img value at {0}, so an Img of "/a.jpg" yields
                // the prefix followed by "/a.jpg", and the Image turns that text into its source.
                image.SetBinding(Image.SourceProperty, new Binding("Img", BindingMode.Default, null, null, "https://shop.example/imgs/144x144{0}"));
                image.WidthRequest = 50;

                pancake.Content = image;

                stackBackColor.Children.Add(pancake);

                // EndAndExpand takes the row's spare width and places the name and unit lines at
                // the bottom of the row.
                StackLayout stackLayout2 = new StackLayout() { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.EndAndExpand };

                Label NameProduct = new Label();
                NameProduct.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                NameProduct.FontSize = 15;
                NameProduct.SetBinding(Label.TextProperty, new Binding("DisplayName"));
                NameProduct.SetDynamicResource(Label.TextColorProperty, "WhiteDarkFontColor");

                stackLayout2.Children.Add(NameProduct);


                Label ProductUnitRate = new Label();
                ProductUnitRate.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                ProductUnitRate.FontSize = 12;
                ProductUnitRate.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");
                Span unitSpan = new Span();
                unitSpan.SetBinding(Span.TextProperty, new Binding("DisplayProductUnit"));
                Span qtySpan = new Span();
                qtySpan.SetBinding(Span.TextProperty, new Binding("Qty"));
                // The three spans read, for example, "kg X 2" when DisplayProductUnit is "kg" and
                // Qty is 2.
                ProductUnitRate.FormattedText = new FormattedString { Spans = { unitSpan, new Span { Text = " X " }, qtySpan } };

                stackLayout2.Children.Add(ProductUnitRate);

                stackBackColor.Children.Add(stackLayout2);

                
                swipeView.Content = stackBackColor;

                // The finished nesting is root card, then swipe view, then the tappable row with
                // the image card and the text block.
                root.Content = swipeView;

                // *** SET CELL VIEW ***

                return new ViewCell
                {
                    View = root
                };

            });
        }
    }
}
