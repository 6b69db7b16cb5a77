/*
 * A XAML markup extension that loads an image from this assembly's embedded resources by
 * ResourceId, which is its content property. A blank id yields null, so no image is shown.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelnoLin.MarkupExtensions
{
    [ContentProperty(nameof(ResourceId))]
    public class EmbeddedImage : IMarkupExtension
    {
        public string ResourceId { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrWhiteSpace(ResourceId))
                return null;
            // The lookup uses the assembly that defines EmbeddedImage, so ResourceId must be a
            // full manifest name from that assembly.
            return ImageSource.FromResource(ResourceId, typeof(EmbeddedImage).GetTypeInfo().Assembly);
        }
    }
}
