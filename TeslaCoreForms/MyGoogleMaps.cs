/*
 * A lazily created singleton that passes requests for driving directions to the platform's
 * IGoogleMaps implementation.
 */
using TeslaCoreForms.Views;
using Xamarin.Forms;

namespace TeslaCoreForms
{
    public class MyGoogleMaps
    {
        static MyGoogleMaps _instance;

        public static MyGoogleMaps Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MyGoogleMaps();
                }

                return _instance;
            }
        }

        MyGoogleMaps()
        {
        }

        /// <summary>
        /// The strings are passed through unchanged, with longitude before latitude.
        /// </summary>
        public void DirectionsTo(string longitude, string latitude, string name)
        {
            DependencyService.Get<IGoogleMaps>().DirectionsTo(longitude, latitude, name);
        }
    }
}
