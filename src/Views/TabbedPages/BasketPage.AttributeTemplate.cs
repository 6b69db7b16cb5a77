/*
 * Builds the list cell template for the basket's attribute rows, where each row shows a bound name
 * and value on one label styled from app resources.
 */
using WelnoLin.Views.Pages.Base;
using Xamarin.Forms;

namespace WelnoLin.Views.TabbedPages
{
    public partial class BasketPage :BasePage
    {
        private DataTemplate LoadAttributeTemplate()
        {
            // The factory runs for each cell created, so every row gets its own spans and label,
            // and its bindings resolve against that row's item.
            return new DataTemplate(() =>
            {
                ViewCell viewCell = new ViewCell();
                StackLayout stackLayout = new StackLayout();

                Span spanName = new Span();
                spanName.SetBinding(Span.TextProperty, "DisplayName");
                Span spanValue = new Span();
                spanValue.SetBinding(Span.TextProperty, "DisplayValue");

                // The two bound spans and the literal separator render as one line, so an item
                // with DisplayName "Color" and DisplayValue "Red" shows "Color : Red".
                Label lblInfo = new Label()
                {
                    FormattedText = new FormattedString()
                    {
                        Spans =
                        {
                            spanName,
                            new Span { Text = " : " },
                            spanValue
                        }
                    }
                };
                // Dynamic resources re-apply whenever the keyed font or colour resource changes at
                // runtime.
                lblInfo.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
                lblInfo.FontSize = 12;
                lblInfo.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");
                stackLayout.Children.Add(lblInfo);
                viewCell.View = stackLayout;
                return viewCell;
            });
        }

    }
}
