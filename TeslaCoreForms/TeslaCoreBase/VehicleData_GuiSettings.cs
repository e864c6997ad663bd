/*
 * Receives display preferences from vehicle data, such as units and clock format, as strings. The
 * inherited ToDict lists them by property name.
 */
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace TeslaCoreForms.TeslaCoreBase
{
    public class VehicleData_GuiSettings : TeslaBaseClass
    {
        [JsonProperty("gui_distance_units")]
        public string gui_distance_units { get; set; }


        [JsonProperty("gui_temperature_units")]
        public string gui_temperature_units { get; set; }


        [JsonProperty("gui_charge_rate_units")]
        public string gui_charge_rate_units { get; set; }


        [JsonProperty("gui_24_hour_time")]
        public string gui_24_hour_time { get; set; }


        [JsonProperty("gui_range_display")]
        public string gui_range_display { get; set; }


        [JsonProperty("show_range_units")]
        public string show_range_units { get; set; }


        /// <summary>
        /// ToDict turns a non-empty value into a date string; in a shared dictionary it may replace
        /// another timestamp entry.
        /// </summary>
        [JsonProperty("timestamp")]
        public string timestamp { get; set; }
    }
}
