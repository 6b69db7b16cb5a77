/*
 * Builds a reusable row template that shows a bold bound Title beside a bound Value, for list
 * items whose binding context exposes those two properties.
 */
using WelnoLin.MarkupExtensions;
using WelnoLin.Models;
using WelnoLin.Renderers;
using WelnoLin.Views.Pages.Base;
using Xamanimation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.Views.Pages
{
    public partial class ProductDetail : BasePage
    {
        private static DataTemplate CreateDetailRowTemplate()
        {
            // The factory lambda runs once for each cell created, so every row gets its own grid
            // and labels instead of sharing views.
            return new DataTemplate(() =>
            {
                var grid = new Grid { BackgroundColor = Color.Transparent };
                // The single row is fixed at 50 units, and CenterAndExpand centres both labels
                // vertically within it.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                // Both columns are Auto, so each is as wide as its text; since every row has its
                // own grid, values may not line up across rows.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var titleLabel = new Label
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0, 5, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Dynamic resources keep fonts and colours tied to resource keys, so changing a
                // resource updates rows already shown.
                titleLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProBold");
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                titleLabel.SetDynamicResource(Label.TextColorProperty, "PriceLabelColor");
                grid.Children.Add(titleLabel);

                var valueLabel = new Label
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0, 5, 0, 0),
                    FontSize = 18,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The title stays in the default column 0; the value sits right after it.
                Grid.SetColumn(valueLabel, 1);
                valueLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProBold");
                valueLabel.SetBinding(Label.TextProperty, new Binding("Value"));
                valueLabel.SetDynamicResource(Label.TextColorProperty, "LabelTextColor");
                grid.Children.Add(valueLabel);

                return new ViewCell { View = grid };
            });
        }
    }
}
