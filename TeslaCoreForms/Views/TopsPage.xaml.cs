/*
 * Shows the current vehicle's status, range, temperatures, speed, power and battery on labels,
 * progress bars and gauges, and sends button taps to the shared VehicleManager singleton. The
 * constructor wires three buttons to handlers for lock/unlock, wake-up and toggling sentry mode.
 * Refresh, the IRefresh member, reads the manager's current vehicle and its data. It then fills
 * the page in branches: no internet, then offline, then charging or not charging.
 * CurrentVehicleData must be non-null before Refresh runs, because its parts are read before any
 * check.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfGauge.XForms;

using TeslaCoreForms.TeslaBase;
using TeslaCoreForms.TeslaCoreBase;
using Syncfusion.XForms.Buttons;

namespace TeslaCoreForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopsPage : ContentPage, IRefresh
    {
        bool _isinitialized = false;

        public TopsPage()
        {
            InitializeComponent();

            Unlock.Clicked += Unlock_Clicked;
            Wakeup.Clicked += Wakeup_Clicked;

            headerspeed.Clicked += Headerspeed_Clicked;
        }

        /// <summary>
        /// Toggles sentry mode from the manager's own state rather than from the button text. A tap
        /// does nothing when no vehicle is selected.
        /// </summary>
        private void Headerspeed_Clicked(object sender, EventArgs e)
        {
            if (VehicleManager.Instance.CurrentVehicle != null) 
            {
                if (VehicleManager.Instance.IsSentryModeOn())
                {
                    VehicleManager.Instance.SentryModeOff();
                }
                else
                {
                    VehicleManager.Instance.SentryModeOn();
                }
            }
        }

        private void Unlock_Clicked(object sender, EventArgs e)
        {
            VehicleManager.Instance.HandleLockUnlock();
        }

        private void Wakeup_Clicked(object sender, EventArgs e)
        {
            VehicleManager.Instance.Wakeup();
        }

        public void Refresh()
        {
            // Full-scale value for the three range bars, where progress = converted range /
            // diviser. The default is replaced in the online branch before any bar uses it.
            var diviser = 500;
            var vehicle = VehicleManager.Instance.CurrentVehicle;
            var car_data = VehicleManager.Instance.CurrentVehicleData;

            var cd = car_data.climate_state;
            var cs = car_data.charge_state;
            var ds = car_data.drive_state;
            var vs = car_data.vehicle_state;

            if (LoginManager.Instance.HasInternetConnection())
            {
                Status.Text = vehicle.state;

                Name.Text = vehicle.display_name;
                Vin.Text = vehicle.vin;

                Unlock.IsEnabled = true;

                if (VehicleManager.Instance.IsOnline())
                {
                    Wakeup.IsEnabled = false;
                    headerspeed.IsEnabled = true;

                    if (VehicleManager.Instance.IsLocked())
                    {
                        Unlock.Text = "Unlock";
                    }
                    else
                    {
                        Unlock.Text = "Lock";
                    }

                    // With metric units full scale is 600, otherwise 370. For example, a converted
                    // range of 300 fills half a bar when metric (300 / 600 = 0.5) and about 0.81
                    // otherwise (300 / 370).
                    if (OptionsManager.UseMetrics)
                    {
                        diviser = 600;
                    }
                    else
                    {
                        diviser = 370;
                    }

                    Milage.Text = Toolbox.ConvertMilage(vs.odometer);
                    SoftwareVersion.Text = vs.car_version;


                    // The level is a percentage, so dividing by 100 gives the 0–1 range that
                    // Progress expects; 75 becomes 0.75.
                    PUseableBattery.Progress = Convert.ToDouble(cs.usable_battery_level) / 100;
                    UseableBattery.Text = cs.usable_battery_level + "%";

                    PRange.Progress = Toolbox.ConvertMiles(cs.battery_range) / diviser;
                    Range.Text = Toolbox.ConvertMilage(cs.battery_range);

                    PEstimatedRange.Progress = Toolbox.ConvertMiles(cs.est_battery_range) / diviser;
                    ERange.Text = Toolbox.ConvertMilage(cs.est_battery_range);

                    PIdealRange.Progress = Toolbox.ConvertMiles(cs.ideal_battery_range) / diviser;
                    IRange.Text = Toolbox.ConvertMilage(cs.ideal_battery_range);

                    TempIn.Text = Toolbox.ConvertTemp(cd.inside_temp);
                    TempOut.Text = Toolbox.ConvertTemp(cd.outside_temp);

                    double battery_level = Convert.ToDouble(cs.battery_level);
                    double current_power = Convert.ToDouble(ds.power);

                    // Raw speed text. The non-charging branch below replaces it with the converted
                    // value, so only while charging does this raw value stay shown.
                    txtspeed.Text = ds.speed;

                    // Power colour bands: below 40 is green, 40 up to but not including 80 is
                    // orange, and 80 or more is red; for example, exactly 40 is orange.
                    if (current_power < 40)
                    {
                        power.Color = Color.Green;
                    }
                    else if (current_power < 80)
                    {
                        power.Color = Color.Orange;
                    }
                    else
                    {
                        power.Color = Color.Red;
                    }

                    battery.Value = battery_level;
                    // Battery colour bands are symmetric: up to 10 red, up to 20 orange, up to 80
                    // green, up to 90 orange, up to 100 red. A value above 100 matches no branch,
                    // so the previous colour stays.
                    if (battery_level <= 10)
                    {
                        battery.Color = Color.Red;
                    }
                    else if (battery_level <= 20)
                    {
                        battery.Color = Color.Orange;
                    }
                    else if (battery_level <= 80)
                    {
                        battery.Color = Color.Green;
                    }
                    else if (battery_level <= 90)
                    {
                        battery.Color = Color.Orange;
                    }
                    else if (battery_level <= 100)
                    {
                        battery.Color = Color.Red;
                    }

                    // While driving, the header button shows the shift state. Otherwise it shows
                    // the sentry state in red (on) or gray (off), matching what a tap will toggle.
                    if (VehicleManager.Instance.IsDriving())
                    {
                        headerspeed.BackgroundColor = Color.Blue;
                        headerspeed.Text = ds.shift_state;
                    }
                    else
                    {
                        if (VehicleManager.Instance.IsSentryModeOn())
                        {
                            headerspeed.BackgroundColor = Color.Red;
                            headerspeed.Text = "Sentry mode on";
                        }
                        else
                        {
                            headerspeed.BackgroundColor = Color.Gray;
                            headerspeed.Text = "Sentry mode off";
                        }
                    }

                    // While charging, the speed gauge is pinned to 0 and the power gauge shows the
                    // negation of ds.power; for example, -11 is drawn as 11.
                    if (VehicleManager.Instance.IsCharging())
                    {
                        headerbattery.Text = "Ready: " + Toolbox.ProjectedEndTime(cs.time_to_full_charge);
                        headerpower.Text = "Time " + Toolbox.ConvertHours(cs.time_to_full_charge);

                        speed.Value = 0;
                        power.Value = 0 - Convert.ToDouble(ds.power);

                        // The needle copies speed.Value, so it must be set after the gauge value
                        // to stay in step.
                        speedneedle.Value = speed.Value;

                        txtbattery.Text = VehicleManager.Instance.ChargingText();
                        txtpower.Text = VehicleManager.Instance.ValueCharging();

                        lblpower.Text = "Power (" + ds.power + "kW)";
                        lblbattery.Text = "Charge (" + cs.charger_power + "kW)";
                    }
                    else
                    {
                        lblbattery.Text = "Battery";
                        lblpower.Text = "Power";

                        headerbattery.Text = "";
                        headerpower.Text = "";

                        speed.Value = Toolbox.ConvertMiles(ds.speed);

                        speedneedle.Value = speed.Value;

                        txtspeed.Text = Toolbox.ConvertMiles(ds.speed).ToString();
                        power.Value = Convert.ToDouble(ds.power);
                        txtbattery.Text = cs.battery_level + "%";
                        txtpower.Text = ds.power;
                    }
                }
                else
                {
                    // Offline: the page content is disabled, Wakeup is enabled, and every gauge is
                    // reset to 0 with "-" texts. The earlier Unlock.IsEnabled = true still applies
                    // here.
                    MyNavigationPage.Disable(Content);
                    Wakeup.IsEnabled = true;
                    lblbattery.Text = "Battery";
                    lblpower.Text = "Power";
                    speed.Value = 0;
                    speedneedle.Value = 0;
                    power.Value = 0;
                    battery.Value = 0;
                    txtbattery.Text = "-";
                    txtpower.Text = "-";
                    txtspeed.Text = "-";

                    headerspeed.Text = "Sentry mode";
                }
            }
            else
            {
                // Without internet only the status text changes; all other fields keep the values
                // from the last refresh.
                MyNavigationPage.Disable(Content);
                Status.Text = "No internet";
            }
        }
    }
}
