/*
 * Shows toast messages that use the app's CustomToast layout instead of the platform's default
 * look. LongAlert and ShortAlert differ only in the duration they pass to Show.
 */
using Android.Views;
using Android.Widget;
using TeslaCoreForms.Droid;

namespace TeslaCoreForms
{
    public class MessageAndroid : IMessage
    {
        public MessageAndroid()
        {
        }
        public void LongAlert(string message)
        {
            Show(message, ToastLength.Long);
        }

        public void ShortAlert(string message)
        {
            Show(message, ToastLength.Short);

        }

        /// <summary>
        /// Each call inflates a fresh view from the application context and writes the message into
        /// its textViewtoast view. That view then becomes the toast's content, placed at the bottom
        /// with no offset.
        /// </summary>
        public void Show(string message, ToastLength tlength)
        {
            LayoutInflater inflater = global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.LayoutInflaterService) as LayoutInflater;
            var view = inflater.Inflate(Resource.Layout.CustomToast, null);
            TextView txtmessage = (TextView)view.FindViewById(Resource.Id.textViewtoast);

            txtmessage.Text = message;
            Toast toast = new Toast(global::Android.App.Application.Context);
            toast.SetGravity(GravityFlags.Bottom, 0, 0);
            toast.Duration = tlength;
            toast.View = view;
            toast.Show();

        }
    }
}
