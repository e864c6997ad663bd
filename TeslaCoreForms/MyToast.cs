/*
 * A lazily created singleton that shows toast messages through the platform's IMessage
 * implementation.
 */
using Xamarin.Forms;

namespace TeslaCoreForms
{
    public class MyToast
    {
        static MyToast _instance;

        public static MyToast Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MyToast();
                }

                return _instance;
            }
        }
        MyToast()
        {
        }

        public void LongMessage(string message)
        {
            // Sending the call to the main thread lets background code, such as polling and login,
            // show toasts safely.
            Device.BeginInvokeOnMainThread(() =>
            {

                DependencyService.Get<IMessage>().LongAlert(message);
            });
        }

        public void ShortMessage(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {


                DependencyService.Get<IMessage>().ShortAlert(message);
            });
        }
    }
}
