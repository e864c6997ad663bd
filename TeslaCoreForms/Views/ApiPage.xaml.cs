/*
 * Shows one vehicle's API data as a main grid plus a set of detail pages, one per section of the
 * current vehicle data. Each button handler picks a lazily created ItemsPage and records its
 * section number in _index. It calls Refresh to load that section into the page, then pushes the
 * page onto the navigation stack. Refresh, also reachable through IRefresh, feeds the last opened
 * page again and then has ItemsPageHelper redraw the main grid. _currentpage and _index are shared
 * state and must always be set together.
 */
using System;
using TeslaCoreForms.TeslaBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TeslaCoreForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApiPage : ContentPage, IRefresh
    {
        /// <summary>
        /// Set from the XAML MainGrid in the constructor and handed to ItemsPageHelper on every
        /// Refresh.
        /// </summary>
        private Grid _grid;
        /// <summary>
        /// Starts false and is replaced by the value ItemsPageHelper returns, so each call tells
        /// the helper whether the grid was already built.
        /// </summary>
        private bool _isinitialized;
        /// <summary>
        /// Never assigned in this class, so Refresh always passes false for it.
        /// </summary>
        private bool _sorted;

        /// <summary>
        /// Selects the data section in Refresh: 0 charge, 1 drive, 2 GUI settings, 3 vehicle state,
        /// 4 climate, 5 config, 6 the whole vehicle data object.
        /// </summary>
        private int _index;
        /// <summary>
        /// Null until the first button click; while null, Refresh skips the detail step but still
        /// refreshes the grid.
        /// </summary>
        private IRefreshDetail _currentpage;

        private ItemsPage _guiPage;
        private ItemsPage _configPage;
        private ItemsPage _climatePage;
        private ItemsPage _chargePage;
        private ItemsPage _drivePage;
        private ItemsPage _vehiclePage;
        private ItemsPage _vehicleDataPage;

        /// <summary>
        /// Each section page is created on first use and then reused, so later refreshes reach the
        /// same instance the user has open.
        /// </summary>
        private ItemsPage GUIPage
        {
            get
            {
                if (_guiPage == null)
                {
                    _guiPage = new ItemsPage {Title = "GUI Settings"};
                }

                return _guiPage;
            }
        }

        private ItemsPage ConfigPage
        {
            get
            {
                if (_configPage == null)
                {
                    _configPage = new ItemsPage {Title = "Vehicle Config"};
                }

                return _configPage;
            }
        }

        private ItemsPage ClimatePage
        {
            get
            {
                if (_climatePage == null)
                {
                    _climatePage = new ItemsPage {Title = "Climate State"};
                }

                return _climatePage;
            }
        }

        private ItemsPage ChargePage
        {
            get
            {
                if (_chargePage == null)
                {
                    _chargePage = new ItemsPage {Title = "Charge State"};
                }

                return _chargePage;
            }
        }

        private ItemsPage DrivePage
        {
            get
            {
                if (_drivePage == null)
                {
                    _drivePage = new ItemsPage {Title = "Drive State"};
                }

                return _drivePage;
            }
        }

        private ItemsPage VehiclePage
        {
            get
            {
                if (_vehiclePage == null)
                {
                    _vehiclePage = new ItemsPage() {Title = "Vehicle State"};
                }

                return _vehiclePage;
            }
        }

        private ItemsPage VehicleDataPage
        {
            get
            {
                if (_vehicleDataPage == null)
                {
                    _vehicleDataPage = new ItemsPage() {Title = "Vehicle Data"};
                }

                return _vehicleDataPage;
            }
        }

        public ApiPage()
        {
            InitializeComponent();
            // Kept in a field so Refresh passes the same grid instance every time.
            _grid = MainGrid;
            DriveState.Clicked += DriveState_Clicked;
            ChargeState.Clicked += ChargeState_Clicked;
            GUISettings.Clicked += GUISettings_Clicked;
            VehicleState.Clicked += VehicleState_Clicked;
            ClimateState.Clicked += ClimateState_Clicked;
            VehicleConfig.Clicked += VehicleConfig_Clicked;
            VehicleData.Clicked += VehicleData_Clicked;
        }

        /// <summary>
        /// Refresh runs before PushAsync so the page already holds current data when it appears.
        /// </summary>
        private async void VehicleData_Clicked(object sender, EventArgs e)
        {
            _currentpage = VehicleDataPage;
            _index = 6;
            Refresh();
            await Navigation.PushAsync(VehicleDataPage);
        }

        private async void VehicleConfig_Clicked(object sender, EventArgs e)
        {
            _currentpage = ConfigPage;
            _index = 5;
            Refresh();
            await Navigation.PushAsync(ConfigPage);
        }

        private async void ClimateState_Clicked(object sender, EventArgs e)
        {
            _currentpage = ClimatePage;
            _index = 4;
            Refresh();
            await Navigation.PushAsync(ClimatePage);
        }

        private async void VehicleState_Clicked(object sender, EventArgs e)
        {
            _currentpage = VehiclePage;
            _index = 3;
            Refresh();
            await Navigation.PushAsync(VehiclePage);
        }

        private async void GUISettings_Clicked(object sender, EventArgs e)
        {
            _currentpage = GUIPage;
            _index = 2;
            Refresh();
            await Navigation.PushAsync(GUIPage);
        }

        private async void ChargeState_Clicked(object sender, EventArgs e)
        {
            _currentpage = ChargePage;
            // Charge is index 0 and drive is index 1, matching the switch in Refresh rather than
            // the order the buttons are wired.
            _index = 0;
            Refresh();
            await Navigation.PushAsync(ChargePage);
        }

        private async void DriveState_Clicked(object sender, EventArgs e)
        {
            _currentpage = DrivePage;
            _index = 1;
            Refresh();
            await Navigation.PushAsync(DrivePage);
        }

        private async void OnPreviousPageButtonClicked(object sender, EventArgs e)
        {
            // Returns to whatever page sits below this one on the navigation stack.
            await Navigation.PopAsync();
        }

        public void Refresh()
        {
            try
            {
                // Without a selected page there is no section to push, so only the grid refresh
                // below runs.
                if (_currentpage != null)
                {
                    switch (_index)
                    {
                        case 0:
                            _currentpage.Refresh (VehicleManager.Instance.CurrentVehicleData.charge_state);
                            break;
                        case 1:
                            _currentpage.Refresh (VehicleManager.Instance.CurrentVehicleData.drive_state);
                            break;
                        case 2:
                            _currentpage.Refresh (VehicleManager.Instance.CurrentVehicleData.gui_settings);
                            break;
                        case 3:
                            _currentpage.Refresh (VehicleManager.Instance.CurrentVehicleData.vehicle_state);
                            break;
                        case 4:
                            _currentpage.Refresh (VehicleManager.Instance.CurrentVehicleData.climate_state);
                            break;
                        case 5:
                            _currentpage.Refresh (VehicleManager.Instance.CurrentVehicleData.vehicle_config);
                            break;
                        case 6:
                            // Index 6 passes the complete data object instead of one of its
                            // sub-sections.
                            _currentpage.Refresh(VehicleManager.Instance.CurrentVehicleData);
                            break;
                        // An index outside 0 to 6 leaves the detail page untouched.
                        default:
                            break;
                    }
                }

                // The helper's return value is stored back into _isinitialized, so the next call
                // passes the updated flag.
                _isinitialized = ItemsPageHelper.Instance.Refresh (VehicleManager.Instance.CurrentVehicle,
                    _grid, _isinitialized, _sorted);
            }
            catch (Exception e)
            {
                // Any exception from either step ends here and is not rethrown, so a failed
                // refresh never reaches the caller or the button handlers.
                e.ToString();
            }
        }
    }
}
