// Stands in for Xamarin.Essentials.VersionTracking: the app version sent with each request.
namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion { get; } = "1.0";
    }
}
