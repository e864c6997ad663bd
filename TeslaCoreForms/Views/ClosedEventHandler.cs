/*
 * Delegate signature for a closed event that carries only the sender.
 */
namespace TeslaCoreForms.Views
{
    public delegate void ClosedEventHandler(object sender);
}
