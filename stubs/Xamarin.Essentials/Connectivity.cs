// Stands in for Xamarin.Essentials.Connectivity: the network state: Internet.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; } = NetworkAccess.Internet;
    }
}
