/*
 * Starts Google Maps navigation toward a point by sending a view intent with a google.navigation
 * URI to the Maps package.
 */
using System;
using Android.Content;
using Xamarin.Forms;

namespace TeslaCoreForms
{
    public class GoogleMapsAndroid : IGoogleMaps
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GoogleMapsAndroid() { }

        public void DirectionsTo(string longitude, string latitude, string name)
        {
             // The URI puts latitude before longitude, the reverse of the parameter order, and
             // mode=w asks for walking directions.
             String uri = "google.navigation:q=" + latitude + "," + longitude + "&mode=w";

            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri));
            intent.SetPackage("com.google.android.apps.maps");
            // NewTask is needed because the activity is started from the application context
            // rather than from an activity.
            intent.SetFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);

          

        }
    }
}
