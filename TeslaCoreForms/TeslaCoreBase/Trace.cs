/*
 * Holds one snapshot of vehicle identity and readings: odometer, inside and outside temperatures,
 * ranges and battery levels. The numeric values are doubles, not text. It has no ToDict because it
 * does not derive from TeslaBaseClass.
 */
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TeslaCoreForms.TeslaCoreBase
{
    public class Trace
    {
        public string vin { get; set; }
        public string id { get; set; }
        public string timestamp { get; set; }
        public string sw { get; set; }
        public double odometer { get; set; }
        public double temp_in { get; set;}
        public double temp_out { get; set; }
        public double battery_range { get; set;}
        public double est_battery_range { get; set; }
        public double ideal_battery_range { get; set; }
        public double battery_level { get; set; }
        public double useable_battery_level { get; set; }
    }
}
