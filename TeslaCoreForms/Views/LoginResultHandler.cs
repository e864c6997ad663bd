/*
 * Delegate signature that takes a LoginDialogResult value as its only argument.
 */
using TeslaCoreForms.Views;

namespace TeslaCoreForms.Views
{
    public delegate void LoginResultHandler(LoginDialogResult result);
}
