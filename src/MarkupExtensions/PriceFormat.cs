using System;
using WelnoLin.Languages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.MarkupExtensions
{
    // {local:PriceFormat Price=Total}: binds to the price and shows it as "1,500 SP" in the current language.
    [ContentProperty(nameof(Price))]
    public class PriceFormat : IMarkupExtension<BindingBase>
    {
        public string Price { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(Price, stringFormat: "{0:n0} " + AppResources.SP);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
