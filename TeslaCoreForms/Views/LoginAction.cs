/*
 * Two outcomes of a login dialog action: ok or cancel.
 */
namespace TeslaCoreForms.Views
{
    public enum LoginAction
    {
        ok,
        cancel
    }
}
