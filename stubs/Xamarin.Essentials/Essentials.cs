// Stand-in for Xamarin.Essentials (Connectivity, NetworkAccess, Geolocation, Location, AppInfo): the
// served package's netstandard build throws NotImplementedInReferenceAssemblyException for these and
// its Android build needs Android. The device (stubs/Android, stubs/Device) sets what the phone knows.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>Internet unless the device switches it off.</summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public class Location
    {
        public Location()
        {
        }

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
        /// <summary>The device's last location; none until the device sets one.</summary>
        public static Location LastKnownLocation { get; set; }

        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(LastKnownLocation);
        }
    }

    public static class AppInfo
    {
        /// <summary>The app's version, set by the platform when the app's activity starts.</summary>
        public static string VersionString { get; set; } = "";
    }
}
