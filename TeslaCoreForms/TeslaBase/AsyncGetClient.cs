/*
 * Fetches the vehicle list and per-vehicle data with HTTP GET, takes the "response" member of each
 * JSON reply and passes the parsed objects to VehicleManager. Both fetch methods wait on the
 * process-wide AsyncSemaphore before touching the shared HttpClient, because each call clears its
 * default headers and rewrites them with the caller's bearer token. The semaphore is released in
 * finally. Failures are counted in the two public counters and logged, and the methods return
 * false instead of throwing. GetVehiclesAsync and GetVehicleDataAsync supply the relative paths.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

using TeslaCoreForms.TeslaCoreBase;

namespace TeslaCoreForms.TeslaBase
{
    /// <summary>
    /// Created lazily on first read of Instance, so every caller shares one HttpClient and one pair
    /// of error counters.
    /// </summary>
    public class AsyncGetClient
    {
        // The environment variable OWNER_API_ADDRESS (with its trailing /) points every call at another server.
        public static readonly String _apiaddress = Environment.GetEnvironmentVariable("OWNER_API_ADDRESS") ?? "https://owner-api.teslamotors.com/";
        /// <summary>
        /// A single client is reused for all fetches; its default headers are shared mutable state
        /// and are rewritten under the semaphore on every call.
        /// </summary>
        private HttpClient _httpClient;
        private static AsyncGetClient _instance;

        /// <summary>
        /// Counts replies other than 200 OK; only the vehicle-data fetch increments it, because a
        /// failed vehicle-list fetch surfaces as an exception instead.
        /// </summary>
        public int Error_HTTP_NOT_OK;
        /// <summary>
        /// Incremented by both fetch methods for any caught exception, including timeouts and JSON
        /// parse errors.
        /// </summary>
        public int Error_Exception;
        public static AsyncGetClient Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AsyncGetClient();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Requests slower than 10 seconds are cancelled by HttpClient; the resulting exception is
        /// caught and counted in Error_Exception.
        /// </summary>
        private AsyncGetClient()
        {
            _httpClient = new HttpClient();
            _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("TeslaCore");
            _httpClient.Timeout = TimeSpan.FromSeconds(10);
        }

        /// <summary>
        /// Returns true only when the reply has a top-level "response" key whose value parses as a
        /// list of Vehicle; each vehicle is handed to TryAddVehicle, and that call's result does
        /// not affect the return value.
        /// </summary>
        public async Task<Boolean> AwaitableGetAsyncVehicles(String path, String token)
        {
            Boolean ret = false;
            try
            {
                await AsyncSemaphore.Instance.Semaphore.WaitAsync();

                Uri uri = new Uri(_apiaddress + path);
                // Clear also removes the user agent set in the constructor, which is why it is
                // added again on the next line.
                _httpClient.DefaultRequestHeaders.Clear();
                _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("TeslaCore");
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // GetStringAsync throws on a non-success status, so a rejected token ends in the
                // catch block and returns false.
                var task = _httpClient.GetStringAsync(uri).ConfigureAwait(false);
                // Newtonsoft stores nested values of an Object dictionary as JSON tokens, so
                // kvp.Value.ToString() yields JSON text that is parsed a second time below.
                foreach (KeyValuePair<String, Object> kvp in JsonConvert.DeserializeObject<Dictionary<String, Object>>(await task))
                {
                    if (kvp.Key == "response")
                    {
                        foreach (Vehicle v in JsonConvert.DeserializeObject<List<Vehicle>>(kvp.Value.ToString()))
                        {
                            VehicleManager.Instance.TryAddVehicle(v);
                        }
                        ret = true;
                    }
                }
            }
            catch (Exception e)
            {
                Error_Exception++;
                LogManager.Instance.LogIt("AsynGetClient", e);
            }
            finally
            {
                AsyncSemaphore.Instance.Semaphore.Release();
            }
            return ret;
        }

        /// <summary>
        /// The id is used both in the path built by GetVehicleDataAsync and, through
        /// AttachParameters, under the key "ID". The result is whatever TryAddVehicleData reports.
        /// </summary>
        public async Task<Boolean> AwaitableGetAsyncVehicleData(String path, String token, String id)
        {
            Boolean ret = false;
            try
            {
                await AsyncSemaphore.Instance.Semaphore.WaitAsync();

                Uri uri = new Uri(_apiaddress + path).AttachParameters ( new System.Collections.Specialized.NameValueCollection { { "ID", id } });
                _httpClient.DefaultRequestHeaders.Clear();
                _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("TeslaCore");
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                var response = await _httpClient.GetAsync(uri).ConfigureAwait(false);
                // Only exactly 200 is accepted; any other status, including other 2xx codes, goes
                // to the error branch.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Reading the body with .Result blocks this thread until the content has been
                    // read.
                    String vehicle = response.Content.ReadAsStringAsync().Result;
                    // An empty body returns false without touching either error counter.
                    if (!String.IsNullOrEmpty(vehicle))
                    {
                        foreach (KeyValuePair<String, Object> kvp in JsonConvert.DeserializeObject<Dictionary<String, Object>>(vehicle))
                        {
                            if (kvp.Key == "response")
                            {
                                VehicleData v = JsonConvert.DeserializeObject<VehicleData>(kvp.Value.ToString());
                                ret = VehicleManager.Instance.TryAddVehicleData(v);
                            }
                        }
                    }
                }
                else
                {
                    Error_HTTP_NOT_OK++;
                    LogManager.Instance.LogIt(LogClass.unexpected, "AsyncGetClient", response.StatusCode.ToString ());
                }
            }
            catch (Exception e)
            {
                Error_Exception++;
                LogManager.Instance.LogIt("AsyncGetClient", e);
            }
            finally
            {
                AsyncSemaphore.Instance.Semaphore.Release();
            }
            return ret;
        }

        public async Task<Boolean> GetVehiclesAsync(String token)
        {
             return await AwaitableGetAsyncVehicles("api/1/vehicles", token);
        }

        public async Task<Boolean> GetVehicleDataAsync(String token, String id)
        {
            // For id "123" the path becomes "api/1/vehicles/123/data".
            return await AwaitableGetAsyncVehicleData("api/1/vehicles/"+id + "/data", token, id);
        }
    }
}
