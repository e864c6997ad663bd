/*
 * Maps a vehicle summary from JSON onto string properties, with tokens kept as an array. Its
 * inherited ToDict lists every property by name and joins tokens into one value.
 */
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TeslaCoreForms.TeslaCoreBase
{
    /// <summary>
    /// Vehicle details (lite) class
    /// </summary>
    public class Vehicle : TeslaBaseClass
    {
        /// <summary>
        /// id and vehicle_id are separate JSON keys held as text, so a numeric value arrives as a
        /// string.
        /// </summary>
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("vehicle_id")]
        public string vehicle_id { get; set; }

        [JsonProperty("vin")]
        public string vin { get; set; }

        [JsonProperty("display_name")]
        public string display_name { get; set; }

        [JsonProperty("option_codes")]
        public string option_codes { get; set; }

        [JsonProperty("color")]
        public string color { get; set; }

        /// <summary>
        /// In ToDict two tokens a and b show as "a,b", and a null array shows as an empty entry.
        /// </summary>
        [JsonProperty("tokens")]
        public string[] tokens { get; set; }

        [JsonProperty("state")]
        public string state { get; set; }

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
    }
}
