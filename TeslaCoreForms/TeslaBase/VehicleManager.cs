/*
 * Keeps the app's shared view of the account's vehicles and routes user commands to them.
 * TryAddVehicle and TryAddVehicleData store vehicles and their fetched data in concurrent
 * dictionaries keyed by vehicle id. SetCurrentVehicle then picks one, and only an id already in
 * Vehicle_List is accepted. The Is… queries and text helpers read the current vehicle's data and
 * compare its string fields to literals such as "true" or "1". Command methods pass the current id
 * to TeslaApi and raise VehicleCommandEvent with a label; when the post client later reports a
 * CommandAnswer, the same event fires again with "Done" or "Failed".
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TeslaCoreForms.TeslaCoreBase;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TeslaCoreForms.TeslaBase
{
    public class VehicleManager
    {
        private TeslaApi _teslaapi;
        private static VehicleManager _instance;
        private DateTime _lastpolling = DateTime.Now;
        /// <summary>
        /// Id and display-name pairs, added only when TryAddVehicle sees an id for the first time.
        /// </summary>
        private List<KeyValuePair<string, string>> _vehicle_display_list;

        private ConcurrentDictionary<string, Vehicle> _vehicle_list;
        /// <summary>
        /// Time at which each id's data was last stored by TryAddVehicleData.
        /// </summary>
        private ConcurrentDictionary<string, DateTime> _lastseen;
        private ConcurrentDictionary<string, VehicleData> _vehicledatas;
        private string _currentvehicleid;
        /// <summary>
        /// _vehicle and _vehicledata start as placeholders built in the constructor. Afterwards
        /// they hold the last entry that CurrentVehicle and CurrentVehicleData found for the
        /// current id.
        /// </summary>
        private Vehicle _vehicle;
        private VehicleData _vehicledata;
        /// <summary>
        /// Receives a short label for every command sent, then "Done" or "Failed" for each answer
        /// from the post client.
        /// </summary>
        public event VehicleCommandEventHandler VehicleCommandEvent;

        public TeslaApi TeslaApi { get => _teslaapi; }
        public bool UnBlock { get; set; }

        public static VehicleManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new VehicleManager();
                }
                return _instance;
            }
        }


        public List<KeyValuePair<string, string>> Vehicle_Display_List { get => _vehicle_display_list; }
        public ConcurrentDictionary<string, Vehicle> Vehicle_List { get => _vehicle_list; }
        public ConcurrentDictionary<string, DateTime> LastSeen { get => _lastseen; }
        public ConcurrentDictionary<string, VehicleData> VehicleDatas { get => _vehicledatas; }

        public string CurrentVehicleID { get => _currentvehicleid; }

        /// <summary>
        /// Looks up the current id on every read. When there is no current id, or it is not in
        /// Vehicle_List, it returns the value returned last. That value starts as the placeholder,
        /// so callers get the placeholder rather than null before any vehicle is selected.
        /// </summary>
        public Vehicle CurrentVehicle
        {
            get
            {
                if ((CurrentVehicleID != null) && (Vehicle_List != null) && (Vehicle_List.ContainsKey(CurrentVehicleID)))
                {
                    _vehicle = Vehicle_List[CurrentVehicleID];
                }
                return _vehicle;
            }
        }
        /// <summary>
        /// Uses the same fallback as CurrentVehicle, but over VehicleDatas. The placeholder's empty
        /// sub-objects let the queries below reach charge_state, vehicle_state and the others
        /// before real data arrives.
        /// </summary>
        public VehicleData CurrentVehicleData
        {
            get
            {
                if ((CurrentVehicleID != null) && (VehicleDatas != null) && (VehicleDatas.ContainsKey(CurrentVehicleID)))
                {
                    _vehicledata = VehicleDatas[CurrentVehicleID];
                }
                return _vehicledata;
            }
        }


        public int NumVehicles()
        {
            if (_vehicle_list != null)
            {
                return _vehicle_list.Count;
            }
            return 0;
        }

        /// <summary>
        /// Matches "online" case-insensitively. The placeholder's state "Undefined" gives false.
        /// </summary>
        public bool IsOnline()
        {
            if ((CurrentVehicle != null) && (CurrentVehicle.state.ToLower() == "online"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the given id rather than the current one. An id not in Vehicle_List gives false.
        /// </summary>
        public bool IsOnline(string id)
        {
            if ((Vehicle_List != null) && (Vehicle_List.ContainsKey(id)) && (Vehicle_List[id].state.ToLower() == "online"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// String flags are compared exactly, so only a lower-case "true" counts as locked. The
        /// same holds for the other "true" checks below.
        /// </summary>
        public bool IsLocked()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.vehicle_state.locked == "true"))
            {
                return true;
            }
            return false;
        }

        public bool IsBatteryHeaterOn()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.climate_state.battery_heater == "true"))
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Counts as open if any one of the four window fields equals "1".
        /// </summary>
        public bool IsWindowOpen()
        {
            if ((CurrentVehicleData != null) && ((CurrentVehicleData.vehicle_state.fd_window == "1") ||
                (CurrentVehicleData.vehicle_state.rd_window == "1") ||
                (CurrentVehicleData.vehicle_state.fp_window == "1") ||
                (CurrentVehicleData.vehicle_state.rp_window == "1")))
            {
                return true;
            }
            return false;

        }
        public bool IsCharging()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.charge_state != null))
            {
                if ((!string.IsNullOrEmpty(CurrentVehicleData.charge_state.charging_state)) && (CurrentVehicleData.charge_state.charging_state.ToLower() == "charging"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Any non-empty shift_state counts as driving, whatever its value. Only null or empty
        /// means not driving.
        /// </summary>
        public bool IsDriving()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.drive_state != null))
            {
                if ((!string.IsNullOrEmpty(CurrentVehicleData.drive_state.shift_state)) && (CurrentVehicleData.drive_state.shift_state.ToLower() != ""))
                {
                    return true;
                }
            }

            return false;
        }
        public bool IsHVACOn()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.climate_state != null) && (CurrentVehicleData.climate_state.is_climate_on == "true"))
            {
                return true;
            }
            return false;
        }

        public bool IsSentryModeOn()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.vehicle_state != null) && (CurrentVehicleData.vehicle_state.sentry_mode == "true"))
            {
                return true;
            }
            return false;
        }

        public bool IsSentryModeAvailable()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.vehicle_state != null) && (CurrentVehicleData.vehicle_state.sentry_mode_available == "true"))
            {
                return true;
            }
            return false;
        }

        public bool IsDefrostOn()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.climate_state != null) && (CurrentVehicleData.climate_state.is_front_defroster_on == "true"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// When car_type is null, the ?. expression yields null, the comparison fails and the
        /// result is false. The other model checks behave the same way.
        /// </summary>
        public bool IsModel3()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.vehicle_config.car_type?.ToLower() == "model3"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows battery level over charge limit, for example "80/90" for a level of 80 and a limit
        /// of 90. Returns an empty string when not charging.
        /// </summary>
        public string ChargingText()
        {
            string st = "";
            if (IsCharging())
            {
                VehicleData_ChargeState cs = CurrentVehicleData.charge_state;
                st = cs.battery_level.ToString() + "/" + cs.charge_limit_soc.ToString();
            }
            return st;
        }

        /// <summary>
        /// Example: voltage 230, current 16 and phases "2" give "230V\n16A (3)". Only a phases
        /// value of "2" is rewritten, to "3". Returns an empty string when not charging.
        /// </summary>
        public string ValueCharging()
        {
            string st = "";


            if (IsCharging())
            {
                VehicleData_ChargeState cs = CurrentVehicleData.charge_state;
                string charger_phases = (cs.charger_phases == "2") ? "3" : cs.charger_phases;
                st += cs.charger_voltage + "V\n" + cs.charger_actual_current + "A (" + charger_phases + ")";
            }

            return st;
        }

        /// <summary>
        /// Returns -1 when there is no current data or the conversion throws.
        /// </summary>
        public int GetChargeLimit()
        {
            try
            {
                if (CurrentVehicleData != null)
                {
                    return Convert.ToInt32(CurrentVehicleData.charge_state.charge_limit_soc);
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }

        /// <summary>
        /// Returns the driver setting in the unit chosen in OptionsManager. The comparison below is
        /// true for any value other than -1, so the -1 sentinel passes through unconverted. A
        /// stored setting of exactly -1 also comes back unconverted.
        /// </summary>
        public double GetTempSetting()
        {
            try
            {
                var temp = GetDriverTempSetting();
                if (System.Math.Abs(temp - -1) >0)
                {
                    if (OptionsManager.UseCelcius)
                    {
                        return temp;
                    }
                    else
                    {
                        return Toolbox.ConvertCelciusToFahrenheit(temp);
                    }
                }
                return temp;
            }
            catch (Exception)
            {
            }


            return -1;
        }

        /// <summary>
        /// Parsing with the invariant culture reads "21.5" the same way on devices whose locale
        /// uses a comma as the decimal separator. Missing data or a parse failure gives -1.
        /// </summary>
        public double GetDriverTempSetting()
        {
            try
            {
                if (CurrentVehicleData != null)
                {
                    return double.Parse(CurrentVehicleData.climate_state.driver_temp_setting, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
            }

            return -1;
        }

        /// <summary>
        /// This and the charge port, sentry and defrost commands send CurrentVehicleID as it is,
        /// without the empty check that Horn, Lock and the others make. They raise the event in
        /// either case.
        /// </summary>
        public void StartCharging()
        {
            TeslaApi.StartCharging(CurrentVehicleID);
            OnVehicleCommandEvent("Start charging");
        }

        public void StopCharging()
        {
            TeslaApi.StopCharging(CurrentVehicleID);
            OnVehicleCommandEvent("Stop charging");
        }

        public void OpenChargePort()
        {
            TeslaApi.ChargePortOpen(CurrentVehicleID);
            OnVehicleCommandEvent("Open Port");
        }

        public void CloseChargePort()
        {
            TeslaApi.ChargePortClose(CurrentVehicleID);
            OnVehicleCommandEvent("Close Port");
        }


        public void SentryModeOn()
        {
            TeslaApi.SentryOn(CurrentVehicleID);
            OnVehicleCommandEvent("Sentry mode on");
        }

        public void SentryModeOff()
        {
            TeslaApi.SentryOff(CurrentVehicleID);
            OnVehicleCommandEvent("Sentry mode off");
        }

        public bool IsChargePortDoorOpen()
        {
            if (CurrentVehicleData!=null)
            {
                if (CurrentVehicleData.charge_state.charge_port_door_open=="true")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// temp is in the user's unit. When the Celsius option is off, it is converted to Celsius
        /// before sending. The event text shows the value as entered, for example "Temperature to
        /// 70".
        /// </summary>
        public void SetTempSetting(double temp)
        {
            if (OptionsManager.UseCelcius)
            {
                TeslaApi.SetTempSetting(CurrentVehicleID, temp);
            }
            else
            {
                TeslaApi.SetTempSetting(CurrentVehicleID, Toolbox.ConvertFahrenheitToCelcius(temp));
            }
            OnVehicleCommandEvent("Temperature to "+temp.ToString());
        }

        /// <summary>
        /// For example, a limit of 80 raises "Charge limit to 80%". No range check happens here.
        /// </summary>
        public void SetChargeLimit(int limit)
        {
            TeslaApi.SetChargeLimit(CurrentVehicleID, limit);
            OnVehicleCommandEvent("Charge limit to "+limit.ToString()+"%");
        }

        /// <summary>
        /// Same test as IsModel3() but for a given id. An id with no stored data gives false.
        /// </summary>
        public bool IsModel3(string id)
        {
            if ((VehicleDatas != null) && (VehicleDatas.ContainsKey(id)) && (VehicleDatas[id].vehicle_config.car_type?.ToLower() == "model3"))
            {
                return true;
            }
            return false;
        }
        public bool IsModelS(string id)
        {
            if ((VehicleDatas != null) && (VehicleDatas.ContainsKey(id)) && (VehicleDatas[id].vehicle_config.car_type?.ToLower() == "models"))
            {
                return true;
            }
            return false;
        }

        public bool IsModelS()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.vehicle_config.car_type?.ToLower() == "models"))
            {
                return true;
            }
            return false;
        }

        public bool IsModelX()
        {
            if ((CurrentVehicleData != null) && (CurrentVehicleData.vehicle_config.car_type?.ToLower() == "modelx"))
            {
                return true;
            }
            return false;
        }

        public bool IsModelX(string id)
        {
            if ((VehicleDatas != null) && (VehicleDatas.ContainsKey(id)) && (VehicleDatas[id].vehicle_config.car_type?.ToLower() == "modelx"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ids not yet added through TryAddVehicle are ignored, and the current vehicle stays as it
        /// was. A null id throws from ContainsKey.
        /// </summary>
        public void SetCurrentVehicle(string id)
        {
            if (Vehicle_List.ContainsKey(id))
            {
                _currentvehicleid = id;
            }
        }

        /// <summary>
        /// For a known id, the data is replaced, its LastSeen time is refreshed and the result is
        /// true. For a new id, LastSeen is added first and the result comes from TryAdd. TryAdd is
        /// false if another thread added the same id between the check and the add.
        /// </summary>
        public bool TryAddVehicleData(VehicleData vdata)
        {
            if (VehicleDatas.ContainsKey(vdata.id))
            {
                VehicleDatas[vdata.id] = vdata;
                _lastseen[vdata.id] = DateTime.Now;
                return true;
            }
            else
            {
                LastSeen.TryAdd(vdata.id, DateTime.Now);
                return VehicleDatas.TryAdd(vdata.id, vdata);
            }
        }

        /// <summary>
        /// For a known id, the Vehicle is replaced but its display-list entry stays as first added,
        /// so a later display_name does not appear there. A new id is appended to
        /// Vehicle_Display_List before the dictionary add.
        /// </summary>
        public bool TryAddVehicle(Vehicle ve)
        {
            if (Vehicle_List.ContainsKey(ve.id))
            {
                Vehicle_List[ve.id] = ve;
                return true;
            }
            else
            {
                Vehicle_Display_List.Add(new KeyValuePair<string, string>(ve.id, ve.display_name));
                return Vehicle_List.TryAdd(ve.id, ve);
            }
        }


        public void Wakeup()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.Wakeup(CurrentVehicleID);
                OnVehicleCommandEvent("Wakeup");
            }
        }
        public void Horn()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.Horn(CurrentVehicleID);
                OnVehicleCommandEvent("Horn");
            }
        }
        public void FlashLight()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.FlashLights(CurrentVehicleID);
                OnVehicleCommandEvent("Flashlight");
            }
        }

        /// <summary>
        /// Does the opposite of the lock state in the current data. With the placeholder data,
        /// IsLocked is false, so this locks.
        /// </summary>
        public void HandleLockUnlock()
        {
            if (IsLocked())
            {
                UnLock();
            }
            else
            {
                Lock();
            }
        }
        public void Lock()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.DoorLock(CurrentVehicleID);
                OnVehicleCommandEvent("Lock");
            }
        }
        public void UnLock()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.DoorUnLock(CurrentVehicleID);
                OnVehicleCommandEvent("Unlock");
            }
        }

        public void OpenTrunk()
        {

        }

        public void HVACStart()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.HVACStart(CurrentVehicleID);
                OnVehicleCommandEvent("HVAC Start");
            }
        }
        public void HVACStop()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.HVACStop(CurrentVehicleID);
                OnVehicleCommandEvent("HVAC Stop");
            }
        }

        public void DefrostStart()
        {
            TeslaApi.MaxDefrostOn(CurrentVehicleID);
            OnVehicleCommandEvent("Max Defrost Start");
        }
        public void DefrostStop()
        {
            TeslaApi.MaxDefrostOff(CurrentVehicleID);
            OnVehicleCommandEvent("Max Defrost Stop");
        }

        public void ActuateTrunk()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.ActuateTrunk(CurrentVehicleID);
                OnVehicleCommandEvent("Actuate Trunk");
            }
        }
        public void ActuateFrunk()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.ActuateFrunk(CurrentVehicleID);
                OnVehicleCommandEvent("Actuate Frunk");
            }
        }


        /// <summary>
        /// Sends the current data's drive_state longitude, then latitude. These are the last
        /// fetched values, or the placeholder's unset fields before any data exists. WindowClose
        /// and WindowVent use the same coordinates.
        /// </summary>
        public void HomeLink()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.Homelink(CurrentVehicleID, CurrentVehicleData.drive_state.longitude, CurrentVehicleData.drive_state.latitude);
                OnVehicleCommandEvent("Homelink");
            }
        }

        public void WindowClose()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.WindowClose(CurrentVehicleID, CurrentVehicleData.drive_state.longitude, CurrentVehicleData.drive_state.latitude);
                OnVehicleCommandEvent("Windows Close");
            }
        }

        public void WindowVent()
        {
            if (!string.IsNullOrEmpty(CurrentVehicleID))
            {
                TeslaApi.WindowVent(CurrentVehicleID, CurrentVehicleData.drive_state.longitude, CurrentVehicleData.drive_state.latitude);
                OnVehicleCommandEvent("Windows Vent");
            }
        }




        /// <summary>
        /// Placeholder data with every sub-object created and a few numeric strings set to "0".
        /// Reads through CurrentVehicleData therefore work before the first fetch.
        /// </summary>
        private VehicleManager()
        {
            _vehicledata = new VehicleData
            {
                charge_state = new VehicleData_ChargeState() { battery_level = "0" },
                climate_state = new VehicleData_ClimateState(),
                drive_state = new VehicleData_DriveState() { speed = "0", power="0" },
                gui_settings = new VehicleData_GuiSettings(),
                vehicle_config = new VehicleData_VehicleConfig(),
                vehicle_state = new VehicleData_State()
            };

            _vehicle = new Vehicle() { state = "Undefined", display_name = "Name", vin = "Vin" };
            _lastseen = new ConcurrentDictionary<string, DateTime>();
            _vehicle_display_list = new List<KeyValuePair<string, string>>();
            _vehicle_list = new ConcurrentDictionary<string, Vehicle>();
            _vehicledatas = new ConcurrentDictionary<string, VehicleData>();
            _teslaapi = TeslaApi.Instance;
            // Subscribes once for the life of both shared instances. Every answer from the post
            // client, whichever vehicle it concerned, becomes a "Done" or "Failed" event.
            _teslaapi.AsyncPostClient.PostAsyncCommandEvent += AsyncPostClient_PostAsyncCommandEvent;
            UnBlock = false;
        }

        private void AsyncPostClient_PostAsyncCommandEvent(object sender, CommandAnswer answer)
        {
            if (answer.result)
            {
                OnVehicleCommandEvent("Done");
            }
            else
            {
                OnVehicleCommandEvent("Failed");
            }

        }

        /// <summary>
        /// Handlers run synchronously on the calling thread. With no subscribers, the label is
        /// dropped.
        /// </summary>
        void OnVehicleCommandEvent(string st)
        {
            if (VehicleCommandEvent!=null)
            {
                VehicleCommandEvent.Invoke(this, st);
            }
        }



    }
}
