/*
 * Posts local notifications on a single default channel and hands incoming notification data to
 * listeners. ScheduleNotification first makes sure the channel and the system notification manager
 * exist. It then gives each notification the next id and attaches a pending intent that opens
 * MainActivity, with the title and message as extras under TitleKey and MessageKey.
 * ReceiveNotification wraps a title and message in NotificationEventArgs and raises
 * NotificationReceived.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using System;
using TeslaCoreForms.Droid;
using TeslaCoreForms.TeslaCoreBase;

namespace TeslaCoreBase.Droid
{
    public class AndroidNotificationManager : INotificationManager
    {
        /// <summary>
        /// Starts at -1 so the first notification gets id 0. Because ids only grow, each Notify
        /// call adds a new notification instead of replacing an earlier one.
        /// </summary>
        private int messageId = -1;
        const string channelId = "default";
        const string channelName = "Default";
        const string channelDescription = "The default channel for notifications.";
        const int pendingIntentId = 0;

        public const string TitleKey = "title";
        public const string MessageKey = "message";

        bool channelInitialized = false;
        NotificationManager manager;

        public event EventHandler NotificationReceived;

        public void Initialize()
        {
            CreateNotificationChannel();
        }

        public int ScheduleNotification(string title, string message)
        {
            // The manager field is set only in CreateNotificationChannel, so this check also sets
            // it up when Initialize was never called before Notify runs.
            if (!channelInitialized)
            {
                CreateNotificationChannel();
            }

            messageId++;

            var intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            intent.PutExtra(TitleKey, title);
            intent.PutExtra(MessageKey, message);

            // Each notification's request code follows its id, so Android keeps their pending
            // intents apart, each with its own extras; OneShot makes only a tapped one unusable.
            PendingIntent pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, pendingIntentId + messageId, intent, PendingIntentFlags.OneShot);

            NotificationCompat.Builder builder = new NotificationCompat.Builder(Android.App.Application.Context, channelId)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(Resource.Drawable.nb_poi_default)
                .SetDefaults((int)(NotificationDefaults.Sound | NotificationDefaults.Vibrate));


            // Building the notification
            var notification = builder.Build();

            // Sending the notification to system.
            manager.Notify(messageId, notification);
            return messageId;
        }

        public void ReceiveNotification(string title, string message)
        {
            var args = new NotificationEventArgs()
            {
                Title = title,
                Message = message,
            };
            // Raised with a null sender, so listeners must read the title and message from the
            // args.
            NotificationReceived?.Invoke(null, args);
        }

        void CreateNotificationChannel()
        {
            manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

            // Notification channels exist only from API level 26. On older versions this step is
            // skipped and the notification posts without a channel.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                var name = new Java.Lang.String(channelName);

                var channel = new NotificationChannel(channelId, name, NotificationImportance.Default)
                {
                    Description = channelDescription
                };

                manager.CreateNotificationChannel(channel);
            }

            channelInitialized = true;
        }
    }
}
