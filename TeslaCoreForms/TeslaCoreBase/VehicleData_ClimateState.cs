/*
 * Receives the climate block of vehicle data from JSON, holding every scalar value as a string
 * whatever its JSON type. Temperatures and flags therefore stay text until a caller parses them;
 * no parsing happens in this class. The ToDict it inherits from TeslaBaseClass lists each property
 * under its C# name, and converts timestamp into a date string there.
 */
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Newtonsoft.Json;


namespace TeslaCoreForms.TeslaCoreBase
{
    public class VehicleData_ClimateState : TeslaBaseClass
    {
        /// <summary>
        /// Kept in the text form of the JSON value; no unit conversion takes place here.
        /// </summary>
        [JsonProperty("inside_temp")]
        public string inside_temp { get; set; }


        [JsonProperty("outside_temp")]
        public string outside_temp { get; set; }


        [JsonProperty("driver_temp_setting")]
        public string driver_temp_setting { get; set; }


        [JsonProperty("passenger_temp_setting")]
        public string passenger_temp_setting { get; set; }


        [JsonProperty("left_temp_direction")]
        public string left_temp_direction { get; set; }


        [JsonProperty("right_temp_direction")]
        public string right_temp_direction { get; set; }


        [JsonProperty("climate_keeper_mode")]
        public string climate_keeper_mode { get; set; }


        [JsonProperty("is_front_defroster_on")]
        public string is_front_defroster_on { get; set; }


        [JsonProperty("defrost_mode")]
        public string defrost_mode { get; set; }

        [JsonProperty("is_rear_defroster_on")]
        public string is_rear_defroster_on { get; set; }


        [JsonProperty("fan_status")]
        public string fan_status { get; set; }


        [JsonProperty("is_climate_on")]
        public string is_climate_on { get; set; }


        [JsonProperty("min_avail_temp")]
        public string min_avail_temp { get; set; }


        /// <summary>
        /// Bound to JSON key max_avail_temp, while the property itself is max_avail_tempn, which is
        /// the name ToDict and other code use.
        /// </summary>
        [JsonProperty("max_avail_temp")]
        public string max_avail_tempn { get; set; }


        [JsonProperty("seat_heater_left")]
        public string seat_heater_left { get; set; }


        [JsonProperty("seat_heater_right")]
        public string seat_heater_right { get; set; }


        /// <summary>
        /// JSON key seat_heater_rear_left fills the property sseat_heater_rear_left, and that
        /// property name is the label ToDict shows.
        /// </summary>
        [JsonProperty("seat_heater_rear_left")]
        public string sseat_heater_rear_left { get; set; }


        [JsonProperty("seat_heater_rear_right")]
        public string seat_heater_rear_right { get; set; }


        [JsonProperty("seat_heater_rear_center")]
        public string seat_heater_rear_center { get; set; }

        [JsonProperty("seat_heater_rear_right_back")]
        public string seat_heater_rear_right_back { get; set; }


        [JsonProperty("seat_heater_rear_left_back")]
        public string seat_heater_rear_left_back { get; set; }


        [JsonProperty("battery_heater")]
        public string battery_heater { get; set; }


        [JsonProperty("battery_heater_no_power")]
        public string battery_heater_no_power { get; set; }


        [JsonProperty("steering_wheel_heater")]
        public string steering_wheel_heater { get; set; }


        [JsonProperty("wiper_blade_heater")]
        public string wiper_blade_heater { get; set; }


        [JsonProperty("side_mirror_heaters")]
        public string side_mirror_heaters { get; set; }


        [JsonProperty("is_preconditioning")]
        public string is_preconditioning { get; set; }


        [JsonProperty("smart_preconditioning")]
        public string smart_preconditioning { get; set; }


        [JsonProperty("is_auto_conditioning_on")]
        public string is_auto_conditioning_on { get; set; }


        [JsonProperty("remote_heater_control_enabled")]
        public string remote_heater_control_enabled { get; set; }


        /// <summary>
        /// ToDict converts only non-empty values; an empty or missing timestamp stays "".
        /// </summary>
        [JsonProperty("timestamp")]
        public string timestamp { get; set; }
    }
}
