// Stand-in for the TeslaAuth sign-in client (not served). It posts the email and password to the
// sign-in stand-in (stubs/OwnerApi) at OWNER_API_ADDRESS + "oauth2/v3/token" and returns the tokens
// it answers; a refused or failed sign-in throws, as the real client does.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TeslaAuth
{
    public class Tokens
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime TokenExpiryDate { get; set; }
    }

    public class TeslaAuthHelper
    {
        private readonly string _userAgent;

        public TeslaAuthHelper(string userAgent)
        {
            _userAgent = userAgent;
        }

        /// <summary>
        /// This stub ignores mfaCode and sends region as text; the real TeslaAuth client uses the
        /// code to answer a multi-factor prompt during its web sign-in.
        /// </summary>
        public async Task<Tokens> AuthenticateAsync(string username, string password, string mfaCode = null, TeslaAccountRegion region = TeslaAccountRegion.Unknown)
        {
            string address = Environment.GetEnvironmentVariable("OWNER_API_ADDRESS");
            if (string.IsNullOrEmpty(address))
                throw new InvalidOperationException("No sign-in server: OWNER_API_ADDRESS is not set");

            using (HttpClient hc = new HttpClient())
            {
                hc.Timeout = TimeSpan.FromSeconds(10);
                hc.DefaultRequestHeaders.Add("User-Agent", _userAgent);
                string body = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "email", username },
                    { "password", password },
                    { "region", region.ToString() }
                });
                HttpResponseMessage resp = await hc.PostAsync(address + "oauth2/v3/token", new StringContent(body, Encoding.UTF8, "application/json")).ConfigureAwait(false);
                string answer = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode)
                    throw new Exception("Sign-in refused: " + (int)resp.StatusCode + " " + answer);

                JObject o = JObject.Parse(answer);
                DateTime created = DateTimeOffset.FromUnixTimeSeconds((long)o["created_at"]).UtcDateTime;
                return new Tokens
                {
                    AccessToken = (string)o["access_token"],
                    RefreshToken = (string)o["refresh_token"],
                    CreatedAt = created,
                    TokenExpiryDate = created.AddSeconds((long)o["expires_in"])
                };
            }
        }
    }
}
