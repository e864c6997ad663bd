/*
 * Schedules a charge task for the current vehicle at the picked time and level, then passes the
 * resulting cancellation source to the picker's OK event.
 */
using System.Threading;
using TeslaCoreForms.TeslaBase;

namespace TeslaCoreForms.Views
{
    public class ChargeTimePicker : TimePicker
    {
        public ChargeTimePicker(double current) :
            base("Schedule Charge", "Please select time & charge level", "%", 50, 100, current, 0, 1, 5)
        {
        }

        public override void OnOK(int hour, int minute, double value)
        {
            string desc = "Charging at " + hour.ToString("00") + ":" + minute.ToString("00") + " (" + value + _unit + ")";
            string startdesc = "Starting " + desc;
            // The level is truncated to an int for the charge task; the "Starting" text goes to
            // the scheduler, and the plain text goes into the task.
            CancellationTokenSource cts = SchedulerService.Instance.ScheduleTask(hour, minute, startdesc, new CHARGESchedule(LoginManager.Instance.Token, VehicleManager.Instance.CurrentVehicleID, (int)value, desc));

            OnTimePickerOKEvent(cts);
        }
    }
}
