// Stands in for Xamarin.Essentials.VersionTracking: the app version sent with each request, settable by the host.
namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion { get; set; } = "1.0";
    }
}
