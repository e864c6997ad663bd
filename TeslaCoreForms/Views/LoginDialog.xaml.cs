/*
 * Login and settings page that fills its controls from OptionsManager flags and LoginManager
 * credentials, then reports the outcome through LoginResultEvent. OK saves the option flags before
 * raising the event with the entered credentials, while Cancel raises it with only the cancel
 * action. Reset calls LoginManager's Reset and reloads every control.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TeslaCoreForms.TeslaBase;

namespace TeslaCoreForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginDialog : ContentPage
    {
        /// <summary>
        /// Raised by OK and Cancel. With no subscriber, OnLoginResult drops the result.
        /// </summary>
        public event LoginResultHandler LoginResultEvent;

        public LoginDialog()
        {
            InitializeComponent();
            // Must follow InitializeComponent because it reads the named controls. It calls enable
            // itself because the CheckedChanged handler is attached only afterwards.
            init();

            Cancel.Clicked += Cancel_Clicked;
            OK.Clicked += OK_Clicked;
            Reset.Clicked += Reset_Clicked;
            UseToken.CheckedChanged += UseToken_CheckedChanged;
        }

        private void UseToken_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            enable();
        }

        private void OnLoginResult(LoginDialogResult result)
        {
            if (LoginResultEvent != null)
                LoginResultEvent(result);
        }

        private void init()
        {
            Celcius.IsChecked = OptionsManager.UseCelcius;
            Metrics.IsChecked = OptionsManager.UseMetrics;
            Polling.IsChecked = OptionsManager.BackgroundPolling;
            UseToken.IsChecked = OptionsManager.UseToken;
            ChinaLocation.IsChecked = OptionsManager.ChinaLocation;

            Loginname.Text = LoginManager.Instance.Loginname;
            Password.Text = LoginManager.Instance.Password;
            Token.Text = LoginManager.Instance.Token;

            enable();
        }

        private void Reset_Clicked(object sender, EventArgs e)
        {
            LoginManager.Instance.Reset();
            // Reloads so the controls show whatever LoginManager holds after its Reset.
            init();
        }

        private void OK_Clicked(object sender, EventArgs e)
        {
            OptionsManager.UseCelcius = Celcius.IsChecked;
            OptionsManager.UseMetrics = Metrics.IsChecked;
            OptionsManager.UseToken = UseToken.IsChecked;
            OptionsManager.BackgroundPolling = Polling.IsChecked;
            OptionsManager.ChinaLocation = ChinaLocation.IsChecked;
            OptionsManager.Save();

            // Raised after Save, so a subscriber reading OptionsManager sees the new flags. In
            // token mode, username and password arrive as empty strings.
            OnLoginResult(new LoginDialogResult()
            {
                action = LoginAction.ok,
                username = Loginname.Text,
                password = Password.Text,
                token = Token.Text,
                usetoken = UseToken.IsChecked
            });
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            OnLoginResult(new LoginDialogResult()
            {
                action = LoginAction.cancel,
            });
        }

        private void enable()
        {
            if (UseToken.IsChecked)
            {
                Token.IsEnabled = true;

                Loginname.IsEnabled = false;
                Password.IsEnabled = false;
                // Cleared texts are not restored when token mode is switched off again.
                Loginname.Text = "";
                Password.Text = "";
            }
            else
            {
                // Token.Text is kept here, only disabled, so it still goes out in the OK result.
                Token.IsEnabled = false;
                Loginname.IsEnabled = true;
                Password.IsEnabled = true;
            }
        }
    }
}
