/*
 * Carries a login dialog's chosen action, its credentials or token, and whether to use the token.
 */
namespace TeslaCoreForms.Views
{
    public class LoginDialogResult
    {
        public LoginAction action;
        public bool usetoken;
        public string username;
        public string password;
        public string token;
    }
}
