/*
 * Sends vehicle commands through VehicleManager and shows the vehicle's state on a Xamarin.Forms
 * page. Most buttons toggle, picking the opposite action from the current vehicle state. Slider
 * handlers snap values to step sizes and set flags around drags. Refresh, called through IRefresh,
 * then either sends a finished drag's value to the vehicle or reloads the slider from vehicle
 * data, so a slider is not overwritten mid-drag. Timer buttons open modal pickers whose OK event
 * hands back a CancellationTokenSource; SchedulerService's cancel event clears it, and Refresh
 * labels the timer buttons from whether it is null.
 */
using System;
using System.Threading;
using TeslaCoreForms.TeslaBase;
using TeslaCoreForms.TeslaCoreBase;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TeslaCoreForms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CommandPage : ContentPage, IRefresh
	{
		/// <summary>
		/// Each slider has a flag pair: the "setting" flag is raised at DragStarted and the "set"
		/// flag at DragCompleted. Refresh sends the value and clears both when "set" is true, and
		/// leaves the slider untouched while only "setting" is true.
		/// </summary>
		private bool _setnewlimit = false;
		private bool _settingnewlimit = false;
		private bool _setnewtemp = false;
		private bool _settingnewtemp = false;

		/// <summary>
		/// Null means no timer of that kind is scheduled; a picker's OK event sets it and
		/// Instance_TaskCancelEvent clears it.
		/// </summary>
		private CancellationTokenSource _hvactimerid = null;
		private CancellationTokenSource _chargetimerid = null;

		/// <summary>
		/// Snap sizes for the sliders; MakeSettings changes the temperature step to 1 for
		/// Fahrenheit or 0.5 for Celsius.
		/// </summary>
		private double _chargestepvalue = 5;
		private double _tempstepvalue = 1;

		public CommandPage()
		{
			InitializeComponent();
			OptionsManager.OptionsChangedEvent += OptionsManager_OptionsChangedEvent;
			// Runs before the slider ValueChanged handlers are attached, so the range set here is
			// not snapped by them.
			MakeSettings();

			Horn.Clicked += Horn_Clicked;
			Wakeup.Clicked += Wakeup_Clicked;
			Directions.Clicked += Directions_Clicked;
			Flashlight.Clicked += Flashlight_Clicked;
			HVAC.Clicked += HVAC_Clicked;
			Defrost.Clicked += Defrost_Clicked;
			Charge.Clicked += Charge_Clicked;
			HVACTimer.Clicked += HVACTimer_Clicked;
			ChargeTimer.Clicked += ChargeTimer_Clicked;
			Port.Clicked += Port_Clicked;
			Door.Clicked += Door_Clicked;
			Trunk.Clicked += Trunk_Clicked;
			Homelink.Clicked += Homelink_Clicked;
			Window.Clicked += Window_Clicked;

			WarnOnMove.CheckedChanged += WarnOnMove_CheckedChanged;

			SChargeLimit.ValueChanged += SChargeLimit_ValueChanged;
			SChargeLimit.DragStarted += SChargeLimit_DragStarted;
			SChargeLimit.DragCompleted += SChargeLimit_DragCompleted;

			STemperature.DragStarted += STemperature_DragStarted;
			STemperature.DragCompleted += STemperature_DragCompleted;
			STemperature.ValueChanged += STemperature_ValueChanged;

			SchedulerService.Instance.TaskCancelEvent += Instance_TaskCancelEvent;
			WarningsManager.Instance.HasMovedEvent += Instance_HasMovedEvent;
			WarningsManager.Instance.HasNarrowedEvent += Instance_HasNarrowedEvent;
		}

		private void WarnOnProx_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			WarningsManager.Instance.SetProximityWarning(e.Value);
		}

		private void Instance_HasNarrowedEvent(object sender, bool flag)
		{

		}

		/// <summary>
		/// Assigning IsChecked raises CheckedChanged, so WarnOnMove_CheckedChanged passes the same
		/// flag back to SetMoveWarning.
		/// </summary>
		private void Instance_HasMovedEvent(object sender, bool flag)
		{
			WarnOnMove.IsChecked = flag;
		}

		private void WarnOnMove_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			WarningsManager.Instance.SetMoveWarning(e.Value);
		}

		private void Window_Clicked(object sender, EventArgs e)
		{
			if (VehicleManager.Instance.IsWindowOpen())
			{
				VehicleManager.Instance.WindowClose();
			}
			else
			{
				VehicleManager.Instance.WindowVent();
			}
		}

		private void Homelink_Clicked(object sender, EventArgs e)
		{
			VehicleManager.Instance.HomeLink();
		}

		private void Trunk_Clicked(object sender, EventArgs e)
		{
			VehicleManager.Instance.ActuateTrunk();
		}

		private void Door_Clicked(object sender, EventArgs e)
		{
			VehicleManager.Instance.HandleLockUnlock();
		}

		/// <summary>
		/// Matches by reference against both stored timers and clears whichever one was cancelled;
		/// the button text follows at the next Refresh.
		/// </summary>
		private void Instance_TaskCancelEvent(object sender, CancellationTokenSource cts)
		{
			if (_hvactimerid == cts)
			{
				_hvactimerid = null;
			}
			if (_chargetimerid == cts)
			{
				_chargetimerid = null;
			}
		}

		private void OptionsManager_OptionsChangedEvent(UserOptions op)
		{
			MakeSettings();
		}

		private void MakeSettings()
		{
			// Widening to 0..100 first means each later assignment keeps Minimum below Maximum in
			// both branches, e.g. Maximum 82.4 then Minimum 59 for Fahrenheit.
			STemperature.Minimum = 0;
			STemperature.Maximum = 100;

			if (!OptionsManager.UseCelcius)
			{
				STemperature.Maximum = Toolbox.ConvertCelciusToFahrenheit(28);
				STemperature.Minimum = Toolbox.ConvertCelciusToFahrenheit(15);
				_tempstepvalue = 1;
			}
			else
			{
				STemperature.Minimum = 15;
				STemperature.Maximum = 28;
				_tempstepvalue = 0.5;
			}
			MinTemp.Text = STemperature.Minimum.ToString() + Toolbox.GetTemperatureLabel();
			MaxTemp.Text = (STemperature.Maximum).ToString() + Toolbox.GetTemperatureLabel();
		}

		/// <summary>
		/// A button press with no stored charge timer opens a picker, and a press with one stored
		/// cancels it through SchedulerService.
		/// </summary>
		private async void ChargeTimer_Clicked(object sender, EventArgs e)
		{
			if (_chargetimerid == null)
			{
				// Skips opening a picker while any modal is already shown, so a second tap does
				// not stack pickers.
				if (Navigation.ModalStack.Count == 0)
				{
					var ct = new ChargeTimePicker(VehicleManager.Instance.GetChargeLimit());
					await Navigation.PushModalAsync(ct);
					ct.TimePickerOKEvent += Ct_TimePickerOKEvent;
				}
			}
			else
			{
				SchedulerService.Instance.Cancel(_chargetimerid);
			}
		}

		/// <summary>
		/// The display text for the timer is looked up in SchedulerService.Timers using the same
		/// CancellationTokenSource as key.
		/// </summary>
		private void Ct_TimePickerOKEvent(object sender, CancellationTokenSource cts)
		{
			_chargetimerid = cts;
			ChargeTimerText.Text = SchedulerService.Instance.Timers[cts];
		}

		/// <summary>
		/// Picks the Celsius or Fahrenheit picker from the current option and seeds it with the
		/// driver temperature setting.
		/// </summary>
		private async void HVACTimer_Clicked(object sender, EventArgs e)
		{
			if (_hvactimerid == null)
			{
				if (Navigation.ModalStack.Count == 0)
				{
					TimePicker m;

					if (OptionsManager.UseCelcius)
					{
						m = new HVACCelciusPicker(VehicleManager.Instance.GetDriverTempSetting());
					}
					else
					{
						m = new HVACFahrenheitPicker(VehicleManager.Instance.GetDriverTempSetting());
					}

					m.TimePickerOKEvent += HVAC_TimePickerOKEvent;
					await Navigation.PushModalAsync(m);
				}
			}
			else
			{
				SchedulerService.Instance.Cancel(_hvactimerid);
			}
		}

		private void HVAC_TimePickerOKEvent(object sender, CancellationTokenSource cts)
		{
			_hvactimerid = cts;
			HVACTimerText.Text = SchedulerService.Instance.Timers[cts];
		}

		private void Charge_Clicked(object sender, EventArgs e)
		{
			if (VehicleManager.Instance.IsCharging())
			{
				VehicleManager.Instance.StopCharging();
			}
			else
			{
				VehicleManager.Instance.StartCharging();
			}
		}

		private void Port_Clicked(object sender, EventArgs e)
		{
			// Clicks are ignored while charging; Refresh also disables Port in that state.
			if (!VehicleManager.Instance.IsCharging())
			{

				if (VehicleManager.Instance.IsChargePortDoorOpen())
				{
					VehicleManager.Instance.CloseChargePort();
				}
				else
				{
					VehicleManager.Instance.OpenChargePort();
				}
			}
		}
		private void Defrost_Clicked(object sender, EventArgs e)
		{
			if (VehicleManager.Instance.IsDefrostOn())
			{
				VehicleManager.Instance.DefrostStop();
			}
			else
			{
				VehicleManager.Instance.DefrostStart();
			}
		}

		private void HVAC_Clicked(object sender, EventArgs e)
		{
			if (VehicleManager.Instance.IsHVACOn())
			{
				VehicleManager.Instance.HVACStop();
			}
			else
			{
				VehicleManager.Instance.HVACStart();
			}
		}

		private void STemperature_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			// Snaps to the nearest step, e.g. Celsius 21.3 / 0.5 = 42.6, rounded to 43, giving
			// 21.5. Math.Round rounds midpoints to even.
			double temp = Math.Round(e.NewValue / _tempstepvalue);

			// Assigning the snapped value raises ValueChanged again, but that pass snaps to the
			// same value, so it settles.
			STemperature.Value = (temp * _tempstepvalue);
			SettingsTemp.Text = (STemperature.Value).ToString();
		}

		private void STemperature_DragCompleted(object sender, EventArgs e)
		{
			_setnewtemp = true;
		}

		private void STemperature_DragStarted(object sender, EventArgs e)
		{
			_settingnewtemp = true;
		}

		private void SChargeLimit_DragStarted(object sender, EventArgs e)
		{
			_settingnewlimit = true;
		}

		private void SChargeLimit_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			// Example: 83 / 5 = 16.6, rounded to 17, giving 85.
			double step = Math.Round(e.NewValue / _chargestepvalue);

			SChargeLimit.Value = (step * _chargestepvalue);
			ChargeLimit.Text = (SChargeLimit.Value).ToString();
		}

		private void SChargeLimit_DragCompleted(object sender, EventArgs e)
		{
			_setnewlimit = true;
		}

		private void Flashlight_Clicked(object sender, EventArgs e)
		{
			VehicleManager.Instance.FlashLight();
		}

		private void Directions_Clicked(object sender, EventArgs e)
		{
			MyGoogleMaps.Instance.DirectionsTo(VehicleManager.Instance.CurrentVehicleData.drive_state.longitude, VehicleManager.Instance.CurrentVehicleData.drive_state.latitude, VehicleManager.Instance.CurrentVehicle.display_name);
		}

		private void Wakeup_Clicked(object sender, EventArgs e)
		{
			VehicleManager.Instance.Wakeup();
		}


		private void Horn_Clicked(object sender, EventArgs e)
		{
			VehicleManager.Instance.Horn();
		}

		/// <summary>
		/// Clears timer labels for unset timers, then branches three ways: no internet disables the
		/// content, vehicle offline disables it and shows placeholders, vehicle online fills every
		/// control.
		/// </summary>
		public void Refresh()
		{
			if (_hvactimerid == null)
			{
				HVACTimerText.Text = "";
			}

			if (_chargetimerid == null)
			{
				ChargeTimerText.Text = "";
			}

			if (LoginManager.Instance.HasInternetConnection())
			{
				if (VehicleManager.Instance.IsOnline())
				{
					MyNavigationPage.Enable(Content);
					Wakeup.IsEnabled = false;

					VehicleData_ClimateState climatestate = VehicleManager.Instance.CurrentVehicleData.climate_state;
					// Update Battery, Temperatures, Charge Limit etc

					CurrentBattery.Text = VehicleManager.Instance.CurrentVehicleData.charge_state.battery_level + "%";
					CurrentInOutTemp.Text = Toolbox.ConvertTemp(climatestate.inside_temp) + "/" + Toolbox.ConvertTemp(climatestate.outside_temp);

					if (VehicleManager.Instance.IsLocked())
					{
						Door.Text = "Unlock";
					}
					else
					{
						Door.Text = "Lock";
					}
					if (VehicleManager.Instance.IsWindowOpen())
					{
						Window.Text = "Windows Close";
					}
					else
					{
						Window.Text = "Windows Vent";
					}

					// Display new chargelimit and check if new chargelimit changed by user
					if (_setnewlimit)
					{
						// Casts and truncates to a multiple of the step, e.g. 83 becomes 80; the
						// slider is normally already snapped, so this leaves the value unchanged.
						int value = (int)SChargeLimit.Value;
						value = value - (value % (int)_chargestepvalue);
						VehicleManager.Instance.SetChargeLimit(value);
						// Clearing both flags lets the next Refresh reload the limit from the
						// vehicle.
						_setnewlimit = false;
						_settingnewlimit = false;
					}
					else
					{
						// During a drag the vehicle's value is not written back, so the user's
						// thumb position survives the refresh.
						if (!_settingnewlimit)
						{
							int value = VehicleManager.Instance.GetChargeLimit();
							// -1 from GetChargeLimit is skipped so the slider keeps its last
							// value.
							if (value != -1)
							{
								ChargeLimit.Text = value.ToString();
								SChargeLimit.Value = value;
							}
						}
					}

					// While charging, the charge timer and port buttons are disabled and the port
					// label is not updated.
					if (VehicleManager.Instance.IsCharging())
					{
						Charge.Text = "Stop";
						ChargeTimer.IsEnabled = false;
						Port.IsEnabled = false;
					}
					else
					{
						Charge.Text = "Start";
						ChargeTimer.IsEnabled = true;
						Port.IsEnabled = true;

						if (VehicleManager.Instance.IsChargePortDoorOpen())
						{
							Port.Text = "Close";
						}
						else
						{
							Port.Text = "Open";
						}
					}

					if (_chargetimerid == null)
					{
						ChargeTimer.Text = "Set Timer";
					}
					else
					{
						ChargeTimer.Text = "Reset";
					}

					HVAC.IsEnabled = true;
					Defrost.IsEnabled = true;
					STemperature.IsEnabled = true;

					// Display new settings temp and check if new settings temp changed by user
					if (_setnewtemp)
					{
						// Sends the already snapped slider value; this temperature path has no
						// extra rounding.
						double value = STemperature.Value;
						VehicleManager.Instance.SetTempSetting(value);
						_setnewtemp = false;
						_settingnewtemp = false;
					}
					else
					{
						if (!_settingnewtemp)
						{
							double tempvalue = VehicleManager.Instance.GetTempSetting();
							// Only values above -1 are shown, so a -1 from GetTempSetting leaves
							// the slider as it was.
							if (tempvalue > -1)
							{
								SettingsTemp.Text = tempvalue.ToString();
								STemperature.Value = tempvalue;
							}
						}
					}

					if (VehicleManager.Instance.IsHVACOn())
					{
						HVAC.Text = "HVAC off";
					}
					else
					{
						HVAC.Text = "HVAC on";
					}

					if (VehicleManager.Instance.IsDefrostOn())
					{
						Defrost.Text = "Max Off";
					}
					else
					{
						Defrost.Text = "Max On";
					}

					if (_hvactimerid == null)
					{
						HVACTimer.Text = "Set Timer";
					}
					else
					{
						HVACTimer.Text = "Del Timer";
					}
				}
				else
				{
					// Offline: controls in Content are disabled, Wakeup is enabled so the vehicle
					// can be woken, and readouts show "-".
					MyNavigationPage.Disable(Content);
					Wakeup.IsEnabled = true;
					ChargeTimer.IsEnabled = true;
					HVACTimer.IsEnabled = true;
					HVAC.Text = "HVAC";
					Defrost.Text = "Defrost";
					SettingsTemp.Text = "-";
					CurrentBattery.Text = "-";
					CurrentInOutTemp.Text = "-";
					ChargeLimit.Text = "-";
					Window.Text = "Windows";
				}
			}
			else
			{
				// Without internet only the content is disabled; labels keep their last values.
				MyNavigationPage.Disable(Content);
			}
		}
	}
}
