/*
 * Contract for setting up notifications, scheduling one by title and message, and raising received
 * ones.
 */
using System;

namespace TeslaCoreForms.TeslaCoreBase
{
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;

        void Initialize();

        int ScheduleNotification(string title, string message);

        void ReceiveNotification(string title, string message);
    }
}
