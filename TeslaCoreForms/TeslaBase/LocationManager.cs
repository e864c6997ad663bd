/*
 * Caches the device's last known position from Xamarin.Essentials Geolocation. Each read of
 * LastLocation starts a new lookup on the main thread but returns the cached value, so a read
 * reflects the lookup started by an earlier one.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TeslaCoreForms.TeslaBase
{
    public class LocationManager
    {
        private static LocationManager _instance;

        public static LocationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocationManager();
                }
                return _instance;
            }
        }

        private Location _lastlocation = new Location();
        public Location LastLocation 
        {
            get {
                // The lookup is not awaited, so this read returns before it completes.
                Device.InvokeOnMainThreadAsync(getlocation);
                return _lastlocation; // here the current one is asked for and will be avaialbe in a subsequent call
            }
        }

        private LocationManager()
        {
        }

        public void Init()
        {
            getlocation();
        }

        private async void getlocation()
        {
            try
            {
                // GetLastKnownLocationAsync can return null, which then replaces the cached
                // Location.
                _lastlocation = await Geolocation.GetLastKnownLocationAsync();
            }
            catch (Exception fnsEx)
            {
                // Any failure is swallowed, and the previous location is kept.
                fnsEx.ToString();
            }
        }
    }
}
