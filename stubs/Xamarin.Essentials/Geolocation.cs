// Stands in for Xamarin.Essentials.Geolocation: the phone's position is whatever the host sets.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Location Current { get; set; }

        public static Task<Location> GetLocationAsync() => Task.FromResult(Current);
    }
}
