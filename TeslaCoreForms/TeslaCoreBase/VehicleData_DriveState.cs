/*
 * Receives the drive block of vehicle data as strings. It adds two helpers that parse longitude
 * and latitude into doubles.
 */
using System;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TeslaCoreForms.TeslaCoreBase
{
    public class VehicleData_DriveState : TeslaBaseClass
    {
        [JsonProperty("shift_state")]
        public string shift_state { get; set; }


        [JsonProperty("speed")]
        public string speed { get; set; }


        [JsonProperty("power")]
        public string power { get; set; }


        [JsonProperty("latitude")]
        public string latitude { get; set; }


        [JsonProperty("longitude")]
        public string longitude { get; set; }


        [JsonProperty("heading")]
        public string heading { get; set; }


        [JsonProperty("gps_as_of")]
        public string gps_as_of { get; set; }


        [JsonProperty("native_location_supported")]
        public string native_location_supported { get; set; }


        [JsonProperty("native_latitude")]
        public string native_latitude { get; set; }


        [JsonProperty("native_longitude")]
        public string native_longitude { get; set; }


        [JsonProperty("native_type")]
        public string native_type { get; set; }


        /// <summary>
        /// ToDict turns a non-empty value into a date string.
        /// </summary>
        [JsonProperty("timestamp")]
        public string timestamp { get; set; }

        /// <summary>
        /// Parsing uses the invariant culture, so "52.37" reads as 52.37 even where the device
        /// culture uses a comma. A null value yields 0.0 from Convert and unparsable text also
        /// yields 0.0, so 0.0 cannot be told from a real coordinate of zero.
        /// </summary>
        public double GetLon()
        {
            try
            {
                return Convert.ToDouble(longitude, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Same rules as GetLon, applied to latitude.
        /// </summary>
        public  double GetLat()
        {
            try
            {
                return Convert.ToDouble(latitude, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                return 0.0;
            }
        }

    }
}
