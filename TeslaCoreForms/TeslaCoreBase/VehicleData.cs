/*
 * Maps the JSON vehicle-data response onto plain C# objects for Newtonsoft.Json. VehicleData is
 * the root; its gui_settings, vehicle_state, charge_state, drive_state, climate_state and
 * vehicle_config properties hold nested section objects, and vehicle_state in turn holds
 * speed_limit_mode, software_update and media_state. Each JsonProperty attribute fixes the JSON
 * key, so renaming a C# property keeps the mapping, while editing the attribute string breaks it
 * without any error. Every scalar is kept as a string whatever its JSON type, which leaves parsing
 * to callers; the Toolbox converters, for instance, take such strings and read them with en-US
 * rules. A key missing from the payload leaves its property null, whole sections included, so code
 * that reads nested values must check each level.
 */
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Net.Http;
using TeslaCoreForms.TeslaBase;

namespace TeslaCoreForms.TeslaCoreBase
{
    /// <summary>
    /// Charge section, read from the charge_state key of the root object. The level, range, limit
    /// and current fields are separate strings, and this class enforces no relation among them,
    /// such as a limit lying between its min and max values, so check them before comparing.
    /// </summary>
    public class VehicleData_ChargeState : TeslaBaseClass
    {
        [JsonProperty("charging_state")]
        public string charging_state { get; set; }
        [JsonProperty("fast_charger_type")]
        public string fast_charger_type { get; set; }
        [JsonProperty("fast_charger_brand")]
        public string fast_charger_brand { get; set; }
        [JsonProperty("charge_limit_soc")]
        public string charge_limit_soc { get; set; }
        [JsonProperty("charge_limit_soc_std")]
        public string charge_limit_soc_std { get; set; }
        [JsonProperty("charge_limit_soc_min")]
        public string charge_limit_soc_min { get; set; }
        [JsonProperty("charge_port_cold_weather_mode")]
        public string charge_port_cold_weather_mode { get; set; }
        [JsonProperty("charge_limit_soc_max")]
        public string charge_limit_soc_max { get; set; }
        [JsonProperty("charge_to_max_range")]
        public string charge_to_max_range { get; set; }
        [JsonProperty("max_range_charge_counter")]
        public string max_range_charge_counter { get; set; }
        /// <summary>
        /// Flags such as fast_charger_present and charge_port_door_open are strings too; test them
        /// by parsing, for example with bool.TryParse, rather than by comparing against one fixed
        /// spelling.
        /// </summary>
        [JsonProperty("fast_charger_present")]
        public string fast_charger_present { get; set; }
        [JsonProperty("battery_range")]
        public string battery_range { get; set; }
        [JsonProperty("est_battery_range")]
        public string est_battery_range { get; set; }
        [JsonProperty("ideal_battery_range")]
        public string ideal_battery_range { get; set; }
        [JsonProperty("battery_level")]
        public string battery_level { get; set; }
        [JsonProperty("usable_battery_level")]
        public string usable_battery_level { get; set; }
        [JsonProperty("charge_energy_added")]
        public string charge_energy_added { get; set; }
        [JsonProperty("charge_miles_added_rated")]
        public string charge_miles_added_rated { get; set; }
        [JsonProperty("charge_miles_added_ideal")]
        public string charge_miles_added_ideal { get; set; }
        [JsonProperty("charger_voltage")]
        public string charger_voltage { get; set; }
        [JsonProperty("charger_pilot_current")]
        public string charger_pilot_current { get; set; }
        [JsonProperty("charger_actual_current")]
        public string charger_actual_current { get; set; }
        [JsonProperty("charger_power")]
        public string charger_power { get; set; }
        [JsonProperty("time_to_full_charge")]
        public string time_to_full_charge { get; set; }
        [JsonProperty("trip_charging")]
        public string trip_charging { get; set; }
        [JsonProperty("charge_rate")]
        public string charge_rate { get; set; }
        [JsonProperty("charge_port_door_open")]
        public string charge_port_door_open { get; set; }
        [JsonProperty("conn_charge_cable")]
        public string conn_charge_cable { get; set; }
        [JsonProperty("scheduled_charging_start_time")]
        public string scheduled_charging_start_time { get; set; }
        [JsonProperty("scheduled_charging_pending")]
        public string scheduled_charging_pending { get; set; }
        [JsonProperty("user_charge_enable_request")]
        public string user_charge_enable_request { get; set; }
        [JsonProperty("charge_enable_request")]
        public string charge_enable_request { get; set; }
        [JsonProperty("charger_phases")]
        public string charger_phases { get; set; }
        [JsonProperty("charge_port_latch")]
        public string charge_port_latch { get; set; }
        [JsonProperty("charge_current_request")]
        public string charge_current_request { get; set; }
        [JsonProperty("charge_current_request_max")]
        public string charge_current_request_max { get; set; }
        [JsonProperty("managed_charging_active")]
        public string managed_charging_active { get; set; }
        [JsonProperty("managed_charging_user_canceled")]
        public string managed_charging_user_canceled { get; set; }
        [JsonProperty("managed_charging_start_time")]
        public string managed_charging_start_time { get; set; }
        [JsonProperty("battery_heater_on")]
        public string battery_heater_on { get; set; }
        [JsonProperty("not_enough_power_to_heat")]
        public string not_enough_power_to_heat { get; set; }
        /// <summary>
        /// minutes_to_full_charge and time_to_full_charge map different keys, and nothing here
        /// keeps them consistent with each other.
        /// </summary>
        [JsonProperty("minutes_to_full_charge")]
        public string minutes_to_full_charge { get; set; }
        /// <summary>
        /// Time of this section's reading, held apart from the vehicle_state timestamp;
        /// Toolbox.TimeStamp_ToDateTime reads strings of whole milliseconds since the epoch.
        /// </summary>
        [JsonProperty("timestamp")]
        public string timestamp { get; set; }
    }
    /// <summary>
    /// Nested under vehicle_state.speed_limit_mode; it stays null when that key is absent.
    /// </summary>
    public class VehicleData_State_SpeedLimitMode : TeslaBaseClass
    {
        [JsonProperty("active")]
        public string active { get; set; }
        /// <summary>
        /// The JSON key current_limit_mph is read into the property named autopark_state, and
        /// serializing writes it back under that key. Code that wants the current limit must use
        /// this property, which has no link to VehicleData_State.autopark_state.
        /// </summary>
        [JsonProperty("current_limit_mph")]
        public string autopark_state { get; set; }
        [JsonProperty("max_limit_mph")]
        public string max_limit_mph { get; set; }
        [JsonProperty("min_limit_mph")]
        public string min_limit_mph { get; set; }
        [JsonProperty("pin_code_set")]
        public string pin_code_set { get; set; }
    }
    /// <summary>
    /// Nested under vehicle_state.software_update; the percentages and duration arrive as strings
    /// and need parsing before any arithmetic.
    /// </summary>
    public class VehicleData_State_SoftwareUpdate : TeslaBaseClass
    {
        [JsonProperty("download_perc")]
        public string download_perc { get; set; }
        [JsonProperty("expected_duration_sec")]
        public string expected_duration_sec { get; set; }
        [JsonProperty("install_perc")]
        public string install_perc { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("version")]
        public string version { get; set; }
    }
    /// <summary>
    /// Nested under vehicle_state.media_state and holds a single string field.
    /// </summary>
    public class VehicleData_Media_State : TeslaBaseClass
    {
        [JsonProperty("remote_control_enabled")]
        public string remote_control_enabled { get; set; }
    }
    /// <summary>
    /// Read from the vehicle_state key of the root object; besides its own strings it holds three
    /// nested objects, each null when its key is missing.
    /// </summary>
    public class VehicleData_State : TeslaBaseClass
    {
        [JsonProperty("api_version")]
        public string api_version { get; set; }
        [JsonProperty("autopark_state")]
        public string autopark_state { get; set; }
        [JsonProperty("autopark_state_v2")]
        public string autopark_state_v2 { get; set; }
        [JsonProperty("autopark_style")]
        public string autopark_style { get; set; }
        [JsonProperty("calendar_supported")]
        public string calendar_supported { get; set; }
        [JsonProperty("car_version")]
        public string car_version { get; set; }
        [JsonProperty("center_display_state")]
        public string center_display_state { get; set; }
        [JsonProperty("fd_window")]
        public string fd_window { get; set; }
        [JsonProperty("fp_window")]
        public string fp_window { get; set; }
        [JsonProperty("rd_window")]
        public string rd_window { get; set; }
        [JsonProperty("rp_window")]
        public string rp_window { get; set; }
        [JsonProperty("homelink_device_count")]
        public string homelink_device_count { get; set; }
        [JsonProperty("remote_start_enabled")]
        public string remote_start_enabled { get; set; }
        [JsonProperty("is_user_present")]
        public string is_user_present { get; set; }
        [JsonProperty("sentry_mode_available")]
        public string sentry_mode_available { get; set; }
        [JsonProperty("smart_summon_available")]
        public string smart_summon_available { get; set; }
        [JsonProperty("summon_standby_mode_enabled")]
        public string summon_standby_mode_enabled { get; set; }
        /// <summary>
        /// The two-letter properties df, dr, ft, pf, pr and rt map the JSON keys of the same names
        /// unchanged.
        /// </summary>
        [JsonProperty("df")]
        public string df { get; set; }
        [JsonProperty("dr")]
        public string dr { get; set; }
        [JsonProperty("ft")]
        public string ft { get; set; }
        [JsonProperty("homelink_nearby")]
        public string homelink_nearby { get; set; }
        [JsonProperty("last_autopark_error")]
        public string last_autopark_error { get; set; }
        [JsonProperty("locked")]
        public string locked { get; set; }
        [JsonProperty("notifications_supported")]
        public string notifications_supported { get; set; }
        /// <summary>
        /// Kept as text; parse it with an explicit culture, as the Toolbox helpers do, because the
        /// device culture may use a different decimal separator.
        /// </summary>
        [JsonProperty("odometer")]
        public string odometer { get; set; }
        [JsonProperty("parsed_calendar_supported")]
        public string parsed_calendar_supported { get; set; }
        [JsonProperty("pf")]
        public string pf { get; set; }
        [JsonProperty("pr")]
        public string pr { get; set; }
        [JsonProperty("remote_start")]
        public string remote_start { get; set; }
        [JsonProperty("remote_start_supported")]
        public string remote_start_supported { get; set; }
        [JsonProperty("rt")]
        public string rt { get; set; }
        [JsonProperty("sentry_mode")]
        public string sentry_mode { get; set; }
        [JsonProperty("sun_roof_percent_open")]
        public string sun_roof_percent_open { get; set; }
        [JsonProperty("sun_roof_state")]
        public string sun_roof_state { get; set; }
        [JsonProperty("valet_mode")]
        public string valet_mode { get; set; }
        [JsonProperty("valet_pin_needed")]
        public string valet_pin_needed { get; set; }
        /// <summary>
        /// Separate from the root's display_name; both map their own keys, and nothing here keeps
        /// them equal.
        /// </summary>
        [JsonProperty("vehicle_name")]
        public string vehicle_name { get; set; }
        /// <summary>
        /// Unlike the fields above, these three are objects, so a missing key leaves the whole
        /// object null rather than a single string.
        /// </summary>
        [JsonProperty("speed_limit_mode")]
        public VehicleData_State_SpeedLimitMode speed_limit_mode { get; set; }
        [JsonProperty("software_update")]
        public VehicleData_State_SoftwareUpdate software_update { get; set; }
        [JsonProperty("media_state")]
        public VehicleData_Media_State media_state { get; set; }
        /// <summary>
        /// Separate from charge_state.timestamp, so the two sections can carry different times.
        /// </summary>
        [JsonProperty("timestamp")]
        public string timestamp { get; set; }
    } 
    /// <summary>
    /// Root of the payload; besides its own identity strings it links all the section objects, each
    /// null until the payload supplies that key.
    /// </summary>
    public class VehicleData : TeslaBaseClass
    {
        /// <summary>
        /// id and id_s map separate keys and are both strings; nothing here ties one to the other.
        /// </summary>
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("user_id")]
        public string user_id { get; set; }
        [JsonProperty("vehicle_id")]
        public string vehicle_id { get; set; }
        [JsonProperty("display_name")]
        public string display_name { get; set; }
        /// <summary>
        /// Option codes stay a single string, and any list inside it is not split here.
        /// </summary>
        [JsonProperty("option_codes")]
        public string option_codes { get; set; }
        [JsonProperty("color")]
        public string color { get; set; }
        [JsonProperty("access_type")]
        public string access_type { get; set; }
        [JsonProperty("api_version")]
        public string api_version { get; set; }
        [JsonProperty("vin")]
        public string vin { get; set; }
        /// <summary>
        /// The only array-valued property: null when the key is absent, and empty when the payload
        /// sends an empty array.
        /// </summary>
        [JsonProperty("tokens")]
        public string[] tokens { get; set; }
        [JsonProperty("state")]
        public string state { get; set; }
        [JsonProperty("command_signing")]
        public string command_signing { get; set; }
        [JsonProperty("in_service")]
        public string in_service { get; set; }
        [JsonProperty("id_s")]
        public string id_s { get; set; }
        [JsonProperty("calendar_enabled")]
        public string calendar_enabled { get; set; }
        [JsonProperty("backseat_token")]
        public string backseat_token { get; set; }
        [JsonProperty("backseat_token_updated_at")]
        public string backseat_token_updated_at { get; set; }
        [JsonProperty("gui_settings")]
        public VehicleData_GuiSettings gui_settings { get; set; }
        [JsonProperty("vehicle_state")]
        public VehicleData_State vehicle_state { get; set; }
        [JsonProperty("charge_state")]
        public VehicleData_ChargeState charge_state { get; set; }
        [JsonProperty("drive_state")]
        public VehicleData_DriveState drive_state { get; set; }
        [JsonProperty("climate_state")]
        public VehicleData_ClimateState climate_state { get; set; }
        [JsonProperty("vehicle_config")]
        public VehicleData_VehicleConfig vehicle_config { get; set; }

    }
}
