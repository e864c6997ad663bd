/*
 * Builds the tabbed main window when the app starts and links the app's singleton managers to what
 * the user sees. init creates five navigation tabs, subscribes to the vehicle, warnings and
 * dispatcher events, and then starts the dispatcher's polling loop on a background task. Tab
 * changes and dispatcher refresh events both lead to RefreshPage. Message events show one alert at
 * a time, guarded by _message_in_progress. Login-required events first try a silent login and fall
 * back to a modal dialog, with LoginManager.LoginInProgress keeping more than one dialog from
 * opening.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.Licensing;
using TeslaCoreForms.TeslaBase;
using TeslaCoreForms.TeslaCoreBase;
using TeslaCoreForms.Views;
using System.Net.Http;

namespace TeslaCoreForms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        MyNavigationPage _topspage;
        MyNavigationPage _batterypage;
        MyNavigationPage _commandpage;
        MyNavigationPage _apipage;
        MyNavigationPage _vehiclepage;
        /// <summary>
        /// The tab refreshed on every refresh after the first one, taken from
        /// TabbedPage.CurrentPage and cast to IRefresh.
        /// </summary>
        IRefresh _currentpage;
        /// <summary>
        /// Holds the TabIndex of the selected tab, which AddItemToNavPage sets to the tab's
        /// position (0 to 4).
        /// </summary>
        int _currentpagenum = 0;
        bool _isinitialized = false;
        /// <summary>
        /// True from the moment an alert is queued until it is dismissed; message events that
        /// arrive in that window are dropped, not queued.
        /// </summary>
        bool _message_in_progress = false;
        readonly object _message_lock = new object();
        /// <summary>
        /// Makes the first RefreshPage call refresh all five tabs instead of just the current one.
        /// </summary>
        bool _firstrefresh = true;
        public App()
        {
        }


        /// <summary>
        /// Called from OnStart, so the UI is built when the app starts rather than in the
        /// constructor.
        /// </summary>
        private void init()
        {
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

                // Options are loaded before any page is built.
                OptionsManager.Load();
                // Must be set before the AddItemToNavPage calls, because each of them casts
                // MainPage to TabbedPage and adds its tab as a child.
                MainPage = new MainPage();
                _topspage = AddItemToNavPage(new TopsPage { Title = Toolbox.AppName }, "Tops", 0, "outline_favorite");
                _batterypage = AddItemToNavPage(new ChargingPage { Title = "Battery" }, "Battery", 1, "outline_battery");
                _commandpage = AddItemToNavPage(new CommandPage { Title = "Command" }, "Command", 2, "outline_launch");
                _apipage = AddItemToNavPage(new ApiPage { Title = "API RawData" }, "Api", 3, "outline_view_list");
                _vehiclepage = AddItemToNavPage(new VehiclePage { Title = "Vehicle" }, "Vehicle", 4, "outline_info");
                _currentpage = _topspage;
                _currentpagenum = 0;

                ((TabbedPage)MainPage).CurrentPageChanged += CurrentPageChanged;
                this.InitializeComponent();
                // All handlers are attached before polling starts below, so events raised by the
                // first poll are not missed.
                VehicleManager.Instance.VehicleCommandEvent += Instance_VehicleCommandEvent;
                WarningsManager.Instance.MessageEvent += Instance_MessageEvent;
                LocationManager.Instance.Init();
                TeslaBase.Dispatcher.Instance.MessageEvent += Instance_MessageEvent;
                TeslaBase.Dispatcher.Instance.DispatcherRefreshEvent += Instance_DispatcherRefreshEvent;
                TeslaBase.Dispatcher.Instance.LoginRequiredEvent += Instance_LoginRequiredEvent;

                // The task is not awaited, so init finishes while the dispatcher keeps polling in
                // the background.
                Task.Run(async () =>
                {
                    await TeslaBase.Dispatcher.Instance.DoPollWork();
                });
                // Set only when every step above completed without throwing.
                _isinitialized = true;
            }
            catch (Exception e)
            {

                // Startup failures show the full exception text directly, without going through
                // the message event handler.
                ShowMessageBoxAsync(this.ToString(), e.ToString());
            }
        }

        /// <summary>
        /// Shared handler for the WarningsManager and Dispatcher message events.
        /// </summary>
        private void Instance_MessageEvent(object sender, string title, string message)
        {
            // Check and set together, so two messages raised at once can't both pass.
            lock (_message_lock)
            {
                if (!_message_in_progress)
                {
                    ShowMessageBoxAsync(title, message);
                }
            }
        }

        /// <summary>
        /// The flag is set before the alert is handed to the main thread, so a second message that
        /// arrives before this alert appears is dropped. The flag is cleared when the alert is
        /// dismissed or throws.
        /// </summary>
        private void ShowMessageBoxAsync(string title, string message)
        {
            _message_in_progress = true;
            // Since this is an async func, have to do it this way since actually being called back within the first screen
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await MainPage.DisplayAlert(title, message, "OK");
                    _message_in_progress = false;
                }
                catch (Exception)
                {
                    _message_in_progress = false;
                }
            });
        }

        /// <summary>
        /// Results of vehicle commands are shown as a short toast.
        /// </summary>
        private void Instance_VehicleCommandEvent(object sender, string answer)
        {
            MyToast.Instance.ShortMessage(answer);
        }

        /// <summary>
        /// On Android the tab shows only its icon; on other platforms it also gets a title. Only
        /// tab 0 gets the Settings toolbar item. Each call also sets the same colours on the
        /// TabbedPage again.
        /// </summary>
        MyNavigationPage AddItemToNavPage(Page page, string title, int tabindex, string iconimagesource)
        {
            MyNavigationPage newpage = null;

            if (Device.RuntimePlatform == Device.Android)
            {
                newpage = new MyNavigationPage(page) { TabIndex = tabindex, IconImageSource = iconimagesource };
            }
            else
            {
                newpage = new MyNavigationPage(page) { Title = title, TabIndex = tabindex, IconImageSource = iconimagesource };
            }

            newpage.BarBackgroundColor = Color.FromHex("#464646");
            newpage.BackgroundColor = Color.White;
            newpage.BarTextColor = Color.White;
            if (tabindex == 0)
            {
                newpage.ToolbarItems.Add(settings());
            }
            ((TabbedPage)MainPage).Children.Add(newpage);
            ((TabbedPage)MainPage).BarTextColor = Color.White;
            ((TabbedPage)MainPage).BackgroundColor = Color.White;
            ((TabbedPage)MainPage).BarBackgroundColor = Color.FromHex("#464646");
            return newpage;
        }


        void CurrentPageChanged(object sender, EventArgs e)
        {

            // A page that doesn't implement IRefresh makes this cast throw; the null check only
            // covers the case where no page is selected.
            _currentpage = (IRefresh)((TabbedPage)MainPage).CurrentPage;
            if (_currentpage != null)
            {
                _currentpagenum = ((TabbedPage)MainPage).CurrentPage.TabIndex;
                RefreshPage();
            }
        }

        /// <summary>
        /// Builds the toolbar button that opens the login dialog.
        /// </summary>
        ToolbarItem settings()
        {
            var toolbaritem = new ToolbarItem
            {
                Text = "Settings",
                IconImageSource = "outline_settings",
                Order = ToolbarItemOrder.Primary,
                Priority = 0
            };
            toolbaritem.Clicked += Settings_Clicked;
            return toolbaritem;
        }

        private void Settings_Clicked(object sender, EventArgs e)
        {
            OpenLoginDialog();
        }

        /// <summary>
        /// Runs on the main thread. The first call refreshes all five tabs and shows
        /// "Connecting...". Later calls turn the battery icon red while the battery heater is on,
        /// then refresh only the current tab. Exceptions are logged instead of being allowed to
        /// reach the UI thread.
        /// </summary>
        void RefreshPage()
        {
           
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_firstrefresh)
                    {

                        _topspage.Refresh();
                        _batterypage.Refresh();
                        _commandpage.Refresh();
                        _apipage.Refresh();
                        _vehiclepage.Refresh();
                        _firstrefresh = false;
                        MyToast.Instance.LongMessage("Connecting...");
                    }
                    else
                    {
                        if (VehicleManager.Instance.IsBatteryHeaterOn())
                        {
                            _batterypage.IconImageSource = "outline_battery_red";
                        }
                        else
                        {
                            _batterypage.IconImageSource = "outline_battery";
                        }
                        _currentpage.Refresh();
                    }
                }
                catch (Exception e)
                {
                    LogManager.Instance.LogIt("Main RefreshPage", e);
                }
            });

        }
        protected override void OnStart()
        {
            init();
        }

     
        /// <summary>
        /// Opens only when no modal is already shown and no login is in progress. LoginInProgress
        /// is set before the await and is cleared in LoginDialog_LoginResultEvent.
        /// </summary>
        private async void OpenLoginDialog()
        {
            if (MainPage.Navigation.ModalStack.Count == 0)
            {
                if (!LoginManager.Instance.LoginInProgress)
                {
                    LoginManager.Instance.LoginInProgress = true;
                    LoginDialog modal = new LoginDialog();
                    modal.LoginResultEvent += LoginDialog_LoginResultEvent;
                    await MainPage.Navigation.PushModalAsync(modal);
                }
            }
        }

        private async void LoginDialog_LoginResultEvent(LoginDialogResult result)
        {
            // Because of ConfigureAwait(false), the rest of this method may run off the UI thread,
            // which is why the toast below is sent to the main thread.
            await MainPage.Navigation.PopModalAsync().ConfigureAwait(false);
            if (result.action == LoginAction.ok)
            {
                // The token login returns its result directly, while the username/password login
                // is awaited.
                if (result.usetoken)
                {
                    if (!LoginManager.Instance.NewLogin(result.token))
                    {
                        ShowMessageBoxAsync("Login", "Acess Token invalid - (Note: MFA is currently not supported)");
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MyToast.Instance.LongMessage("Checking Credentials");
                    });
                    if (!await LoginManager.Instance.NewLogin(result.username, result.password).ConfigureAwait(false))
                    {
                        ShowMessageBoxAsync("Login", "Username/Password or Acess Token incorrect - (Note: MFA is currently not supported)");
                    }
                }
            }
          
            // Cleared after every result, including a cancel, so that Settings or a later
            // login-required event can open the dialog again.
            LoginManager.Instance.LoginInProgress = false;
        }

       /// <summary>
       /// Tries a silent login first and refreshes the page if it succeeds. On failure, the dialog
       /// opens only when an internet connection exists, so polling while offline doesn't keep
       /// bringing it up.
       /// </summary>
       private void Instance_LoginRequiredEvent(object sender)
        {
            if (!LoginManager.Instance.LoginInProgress)
            {
                if (!LoginManager.Instance.Login())
                {
                    if (LoginManager.Instance.HasInternetConnection())
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            OpenLoginDialog();
                        });
                    } 
                }
                else
                {
                    RefreshPage();
                }
            }

        }

        private void Instance_DispatcherRefreshEvent(object sender)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                RefreshPage();
            });
        }
        /// <summary>
        /// Tells the dispatcher the app is in the background; OnResume clears this.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            TeslaBase.Dispatcher.Instance.BackgroundMode = true;
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            TeslaBase.Dispatcher.Instance.BackgroundMode = false;
        }
    }
}
