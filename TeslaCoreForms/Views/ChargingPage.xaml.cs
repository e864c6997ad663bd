/*
 * Shows the current vehicle's charging state on a page that implements IRefresh. Refresh fills the
 * battery, degradation and projected-range widgets only while the vehicle is online, then always
 * passes the charge state to ItemsPageHelper to fill MainGrid.
 */
using System;
using TeslaCoreForms.TeslaBase;
using TeslaCoreForms.TeslaCoreBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TeslaCoreForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChargingPage : ContentPage, IRefresh
    {
        /// <summary>
        /// _isinitialized is passed into each helper Refresh call and replaced by the value it
        /// returns.
        /// </summary>
        bool _isinitialized = false, _sorted = false;

        public ChargingPage()
        {
            InitializeComponent();
        }

        public void Refresh()
        {
            VehicleData_ChargeState charge = VehicleManager.Instance.CurrentVehicleData.charge_state;

            if (VehicleManager.Instance.IsOnline())
            {
                // battery_level is a percentage scaled to the 0–1 progress range, so 80 gives 0.8.
                PBatteryLevel.Progress = Convert.ToDouble(charge.battery_level) / 100;
                BatteryLevel.Text = charge.battery_level + "%";

                // The bar shows the capacity that remains, so a degradation of 10 gives (100 - 10)
                // / 100 = 0.9.
                PDegradationLevel.Progress = (100d - Record.Instance.BatteryDegradation) / 100d;
                Degradation.Text = Record.Instance.BatteryModel + "/" + Record.Instance.BatteryDegradation + "%";

                ProjectedFull.Text = Toolbox.ConvertMiles(Record.Instance.ProjectedFull).ToString();
            }

            // This runs even when offline, using whatever charge_state the vehicle data holds.
            _isinitialized = ItemsPageHelper.Instance.Refresh(charge, MainGrid, _isinitialized, _sorted);
        }
    }
}
