/*
 * Holds login and token data, mapped by JsonProperty names for JSON and by property names for
 * XmlSerializer. FileManager.SaveEncoded and LoadEncoded carry six of its eight fields, leaving
 * out client_id and client_secret.
 */
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Newtonsoft.Json;


namespace TeslaCoreForms.TeslaCoreBase
{
    public class UserData
    {
        [JsonProperty("client_id")]
        public string client_id { get; set; }
        [JsonProperty("client_secret")]
        public string client_secret { get; set; }
        [JsonProperty("email")]
        public string email { get; set; }
        [JsonProperty("password")]
        public string password { get; set; }
        [JsonProperty("token")]
        public string token { get; set; }
        [JsonProperty("refreshtoken")]
        public string refreshtoken { get; set; }
        [JsonProperty("date")]
        public string date { get; set; }

        [JsonProperty("expiredate")]
        public string expiredate { get; set; }
    }
}
