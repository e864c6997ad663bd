/*
 * Handles sign-in to Tesla's account service and a cached token check against the vehicles
 * endpoint. DoLogin stores the Tokens returned by TeslaAuthHelper, and LoginManager then reads
 * them through TeslaToken. After a successful check, CheckToken calls the API again only once more
 * than ten minutes have passed, and returns the cached outcome in between. Reset clears both the
 * token and that cache.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TeslaAuth;
using TeslaCoreForms.TeslaCoreBase;

namespace TeslaCoreForms.TeslaBase
{
    public class TeslaLogin
    {
        /// <summary>
        /// While a DoLogin call is running, another call returns false at once instead of starting
        /// a second authentication.
        /// </summary>
        private bool _busy = false;

        private DateTime? _last_online_token_check = null;
        private bool _last_online_token_check_result = false;

        private const string USER_AGENT = "TeslaCore";

        private TeslaAuthHelper _authHelper;
        private static TeslaLogin _instance;

        private Tokens _teslatoken = null;

        private string _error;

        public static TeslaLogin Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TeslaLogin();
                }
                return _instance;
            }
        }

        public Tokens TeslaToken => _teslatoken;
        public string Error => _error;

        private TeslaLogin()
        {
            Reset();
            _authHelper = new TeslaAuthHelper(USER_AGENT);
        }

        /// <summary>
        /// LoginManager calls this before each new login, so a cached success from an earlier token
        /// is not reused.
        /// </summary>
        public void Reset()
        {
            _teslatoken = null;

            _busy = false;
            _last_online_token_check = null;
            _last_online_token_check_result = false;
        }

        public async Task<bool> DoLogin(string user, string pw)
        {
            if (_busy) return false;
            _busy = true;

            try
            {
                TeslaAccountRegion region = TeslaAccountRegion.Unknown;
                // The region stays Unknown unless the China location option is set.
                if (OptionsManager.ChinaLocation)
                    region = TeslaAccountRegion.China;
                TeslaAuthHelper auth = new TeslaAuthHelper("TeslaCore/1.0");
                _teslatoken = await auth.AuthenticateAsync(user, pw, null, region);
                return true;
            }
            catch (Exception exc)
            {
                // The message is kept for Error, and _teslatoken keeps its value from before the
                // call.
                _error = exc.Message;
                return false;
            }
            finally
            {
                _busy = false;
            }
        }

        /// <summary>
        /// The cache is not tied to a token. Within ten minutes of a success any non-empty token
        /// gets the stored result, and an empty token gets it at any time. A failed response does
        /// not update the timestamp, so the next call queries the API again.
        /// </summary>
        public async Task<bool> CheckToken(string token)
        {
            try
            {
                if (!string.IsNullOrEmpty(token))
                {
                    // Only if we last checked over 10 minutes ago!
                    if (_last_online_token_check == null || (DateTime.Now - _last_online_token_check.Value).TotalMinutes > 10)
                    {
                        using (HttpClient hc = new HttpClient())
                        {
                            // A timeout or network error goes to the catch and returns false
                            // without changing the cached result.
                            hc.Timeout = TimeSpan.FromSeconds(10);
                            hc.DefaultRequestHeaders.Add("User-Agent", USER_AGENT);
                            hc.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
                            HttpResponseMessage resp = await hc.GetAsync(AsyncGetClient._apiaddress + "api/1/vehicles").ConfigureAwait(false);

                            if (resp.StatusCode == HttpStatusCode.OK)
                            {
                                _last_online_token_check = DateTime.Now;
                                _last_online_token_check_result = true;
                            }
                            else
                            {
                                _last_online_token_check_result = false;
                            }
                        }
                    }
                }
                return _last_online_token_check_result;
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt("TeslaLogin - CheckToken", ex);
                return false;
            }
        }
    }
}
