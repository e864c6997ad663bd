/*
 * Delegate signature for a time picker closing, passing the sender and a CancellationTokenSource.
 */
namespace TeslaCoreForms.Views
{
    public delegate void TimePickerClosedEventHandler(object sender, System.Threading.CancellationTokenSource cts);
}
