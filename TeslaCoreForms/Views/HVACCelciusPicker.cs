/*
 * Pickers that schedule an HVAC task for the current vehicle at a chosen time and temperature. The
 * Celsius and Fahrenheit variants only supply the unit, range, basis, factor and step, and the
 * shared OK handler builds and schedules the task.
 */
using System.Threading;
using TeslaCoreForms.TeslaBase;

namespace TeslaCoreForms.Views
{
    public class HVACCelciusPicker : HVACTimePicker
    {
        public HVACCelciusPicker(double current) :
            base("C", 15, 28, current, 0, 1, 0.5)
        {
        }
    }

    public class HVACFahrenheitPicker : HVACTimePicker
    {
        public HVACFahrenheitPicker(double current) :
            base("F", 15, 28, current, 32, 1.8, 1)
        {
        }
    }

    public class HVACTimePicker : TimePicker
    {
        public HVACTimePicker(string unit, double min, double max, double current, double basis, double factor, double stepper) :
            base("Schedule HVAC", "Please select temperature", unit, min, max, current, basis, factor, stepper)
        {
        }

        public override void OnOK(int hour, int minute, double value)
        {
            string desc = "(HVAC at " + hour.ToString("00") + ":" + minute.ToString("00") + " temp:" + value + _unit + ")";
            // The shown value is converted back as (value - basis) / factor, so 77 F gives (77 -
            // 32) / 1.8 = 25, while Celsius, with basis 0 and factor 1, is passed through
            // unchanged.
            HVACSchedule ts = new HVACSchedule(LoginManager.Instance.Token, VehicleManager.Instance.CurrentVehicleID, (value - _base)/_factor, desc);
            CancellationTokenSource cts = SchedulerService.Instance.ScheduleTask(hour, minute, desc, ts);

            OnTimePickerOKEvent(cts);
        }
    }
}
