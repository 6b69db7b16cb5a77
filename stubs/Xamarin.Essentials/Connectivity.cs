// Stands in for Xamarin.Essentials.Connectivity: the network state, Internet unless the host says otherwise.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }
}
