// Stands in for FFImageLoading.Forms' CachedImage: an Image (Source, Aspect; a bound URL string becomes an
// ImageSource) with the caching/placeholder settings the app gives it, which change nothing since nothing is drawn.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }
        public bool DownsampleUseDipUnits { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }
        public ImageSource LoadingPlaceholder { get; set; }
    }
}
