/*
 * Shows local notifications through the platform INotificationManager, obtained from the
 * Xamarin.Forms DependencyService and held by one lazily created instance. Each notification is
 * scheduled with the app name as its title. When the manager reports a notification as received,
 * the same message is scheduled again.
 */
using Xamarin.Forms;

namespace TeslaCoreForms.TeslaCoreBase
{
    public class MyNotification
    {
        private static MyNotification _instance = null;
        public static MyNotification Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MyNotification();
                }
                return _instance;
            }
        }

        INotificationManager notificationManager;
        int notificationNumber = 0;

        private MyNotification()
        {
            notificationManager = DependencyService.Get<INotificationManager>();
            // The handler casts the event arguments to NotificationEventArgs to read the message.
            notificationManager.NotificationReceived += (sender, eventArgs) =>
            {
                var evtData = (NotificationEventArgs)eventArgs;
                ShowNotification(evtData.Message);
            };

        }
        public void ShowNotification(string message)
        {
            notificationManager.ScheduleNotification(Toolbox.AppName, message);
        }
    }
}
