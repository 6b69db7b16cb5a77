/*
 * Builds the template for a checkout item's attribute rows: each row is a ViewCell with one small
 * label whose formatted text joins the bound DisplayName and DisplayValue with " : ", so a name of
 * "Size" and a value of "L" show as "Size : L". The lambda runs for each cell, so every row gets
 * its own spans.
 */
using System;
using WelnoLin.MarkupExtensions;
using WelnoLin.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WelnoLin.Views.TabbedPages
{
    public partial class CheckoutPage : Pages.Base.BasePage
    {
		private static DataTemplate CreateAttributeItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var nameSpan = new Span();
				nameSpan.SetBinding(Span.TextProperty, "DisplayName");

				var separatorSpan = new Span { Text = " : " };

				var valueSpan = new Span();
				valueSpan.SetBinding(Span.TextProperty, "DisplayValue");

				var formattedText = new FormattedString();
				formattedText.Spans.Add(nameSpan);
				formattedText.Spans.Add(separatorSpan);
				formattedText.Spans.Add(valueSpan);

				var detailLabel = new Label { FontSize = 12 };
				detailLabel.SetDynamicResource(Label.FontFamilyProperty, "VerdanaProRegular");
				detailLabel.SetDynamicResource(Label.TextColorProperty, "DescLabelColor");
				detailLabel.FormattedText = formattedText;

				var layout = new StackLayout();
				layout.Children.Add(detailLabel);

				return new ViewCell { View = layout };
			});
		}
    }
}
