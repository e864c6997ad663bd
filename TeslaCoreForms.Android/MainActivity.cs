/*
 * Starts the Android side of the app. OnCreate initializes Xamarin.Forms and registers the Android
 * implementations of the four shared interfaces with the DependencyService. It loads the shared
 * App only after that, so the services are already registered when App runs. OnNewIntent takes the
 * title and message extras from an intent sent to the running activity and passes them to the
 * registered notification manager.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using TeslaCoreBase.Droid;
using TeslaCoreForms.TeslaCoreBase;
using Xamarin.Forms;

namespace TeslaCoreForms.Droid
{
    /// <summary>
    /// SingleTop makes Android pass a new intent for this activity to OnNewIntent when the activity
    /// is already on top of its task, instead of creating a second instance.
    /// </summary>
    [Activity(Label = "My Tesla Core", Icon = "@drawable/outline_favorite", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            DependencyService.Register<IMessage, MessageAndroid>();
            DependencyService.Register<IBackGround, BackGroundAndroid>();
            DependencyService.Register<IGoogleMaps, GoogleMapsAndroid>();
            DependencyService.Register<INotificationManager, AndroidNotificationManager>();
            LoadApplication(new App());
        }

        /// <summary>
        /// A tapped notification's intent carries its title and message back to the app.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            if (intent != null)
            {
                string title = intent.GetStringExtra(AndroidNotificationManager.TitleKey);
                string message = intent.GetStringExtra(AndroidNotificationManager.MessageKey);
                // An intent with neither extra is ignored. When only one extra is present, the
                // other reaches ReceiveNotification as null.
                if (title != null || message != null)
                {
                    DependencyService.Get<INotificationManager>().ReceiveNotification(title, message);
                }
            }
        }
    }
}
