/*
 * Receives the configuration block of vehicle data as string properties: body type, colors, trim,
 * seats, wheels and equipment flags. Booleans and numbers are therefore held as text rather than
 * typed values. The class adds no logic of its own. Its inherited ToDict reports each property
 * under its own name, so renaming a property changes the label shown.
 */
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TeslaCoreForms.TeslaCoreBase
{
    public class VehicleData_VehicleConfig : TeslaBaseClass
    {
        /// <summary>
        /// Flag properties like this keep the JSON value as a string; callers must compare text
        /// rather than test a bool.
        /// </summary>
        [JsonProperty("can_actuate_trunks")]
        public string can_actuate_trunks { get; set; }


        [JsonProperty("car_special_type")]
        public string car_special_type { get; set; }


        [JsonProperty("car_type")]
        public string car_type { get; set; }


        [JsonProperty("charge_port_type")]
        public string charge_port_type { get; set; }


        [JsonProperty("eu_vehicle")]
        public string eu_vehicle { get; set; }


        [JsonProperty("exterior_color")]
        public string exterior_color { get; set; }


        [JsonProperty("has_ludicrous_mode")]
        public string has_ludicrous_mode { get; set; }


        [JsonProperty("motorized_charge_port")]
        public string motorized_charge_port { get; set; }


        [JsonProperty("perf_config")]
        public string perf_config { get; set; }


        /// <summary>
        /// Bound to the JSON key of the same name and passed through unchanged.
        /// </summary>
        [JsonProperty("plg")]
        public string plg { get; set; }


        [JsonProperty("rear_seat_heaters")]
        public string rear_seat_heaters { get; set; }


        [JsonProperty("rear_seat_type")]
        public string rear_seat_type { get; set; }


        [JsonProperty("can_accept_navigation_requests")]
        public string can_accept_navigation_requests { get; set; }


        [JsonProperty("default_charge_to_max")]
        public string default_charge_to_max { get; set; }


        [JsonProperty("ece_restrictions")]
        public string ece_restrictions { get; set; }


        [JsonProperty("exterior_trim")]
        public string exterior_trim { get; set; }


        [JsonProperty("has_air_suspension")]
        public string has_air_suspension { get; set; }


        [JsonProperty("key_version")]
        public string key_version { get; set; }


        [JsonProperty("use_range_badging")]
        public string use_range_badging { get; set; }


        [JsonProperty("rhd")]
        public string rhd { get; set; }


        [JsonProperty("roof_color")]
        public string roof_color { get; set; }


        [JsonProperty("seat_type")]
        public string seat_type { get; set; }


        [JsonProperty("spoiler_type")]
        public string spoiler_type { get; set; }


        [JsonProperty("sun_roof_installed")]
        public string sun_roof_installed { get; set; }


        [JsonProperty("third_row_seats")]
        public string third_row_seats { get; set; }


        [JsonProperty("trim_badging")]
        public string trim_badging { get; set; }


        [JsonProperty("wheel_type")]
        public string wheel_type { get; set; }


        /// <summary>
        /// ToDict turns a non-empty value into a date string; an empty one stays "".
        /// </summary>
        [JsonProperty("timestamp")]
        public string timestamp { get; set; }
    }
}
