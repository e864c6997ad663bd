/*
 * Sends vehicle reads and commands through one shared instance. Every method takes the signed-in
 * user's token from LoginManager.Instance.UD and forwards it, with the vehicle id and any extra
 * arguments, to the shared AsyncGetClient for reads or AsyncPostClient for commands. The two read
 * methods await the get client and return its bool. The command methods return nothing;
 * VehicleManager learns the outcome by subscribing to the post client's PostAsyncCommandEvent.
 * When no user data is loaded, command methods do nothing.
 */
using System;
using System.Threading.Tasks;
using TeslaCoreForms.TeslaCoreBase;
using Xamarin.Essentials;

namespace TeslaCoreForms.TeslaBase
{
    public class TeslaApi
    {
        private AsyncGetClient _asyncGetClient;
        private AsyncPostClient _asyncpostclient;
        /// <summary>
        /// Created on first access through Instance. The constructor is private, so this one object
        /// is the only TeslaApi there is.
        /// </summary>
        private static TeslaApi _instance;

        public AsyncGetClient AsyncGetClient { get => _asyncGetClient; }
        public AsyncPostClient AsyncPostClient { get => _asyncpostclient; }

        public static TeslaApi Instance
        {
            get
            {
                // Lazy creation: the first read builds the instance and its two clients, and later
                // reads return the same object.
                if (_instance == null)
                {
                    _instance = new TeslaApi();
                }
                return _instance;
            }
        }

        private TeslaApi()
        {
            // Raises the process-wide number of concurrent connections per host that
            // ServicePointManager allows. Without it, parallel requests to the same host would
            // queue behind the lower default limit.
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;
            // Both clients are themselves shared instances, so every TeslaApi call goes through
            // the same get and post client objects.
            _asyncGetClient = AsyncGetClient.Instance;
            _asyncpostclient = AsyncPostClient.Instance;
        }

        /// <summary>
        /// Needs LoginManager.Instance.UD to be loaded first, because this method reads its token
        /// directly without the null test the command methods make. The bool is passed through from
        /// the get client unchanged.
        /// </summary>
        public async Task<bool> VehicleDataAsync(string id)
        {
            return await _asyncGetClient.GetVehicleDataAsync(LoginManager.Instance.UD.token, id);
        }

        /// <summary>
        /// Same precondition as VehicleDataAsync. The account token alone is sent, since the call
        /// is not tied to one vehicle.
        /// </summary>
        public async Task<bool> VehiclesAsync()
        {
            return await _asyncGetClient.GetVehiclesAsync(LoginManager.Instance.UD.token);
        }


        /// <summary>
        /// Every command method below follows this pattern. When UD is null, the request is skipped
        /// and no error or event results. Otherwise the token and id go to the post client, and the
        /// outcome is neither awaited nor returned here.
        /// </summary>
        public void Wakeup(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.Wakeup(LoginManager.Instance.UD.token, id);
            }
        }

        public void Horn(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.Horn(LoginManager.Instance.UD.token, id);
            }
        }

        public void FlashLights(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.FlashLight(LoginManager.Instance.UD.token, id);
            }
        }

        public void DoorLock(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.DoorLock(LoginManager.Instance.UD.token, id);
            }
        }

        public void DoorUnLock(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.DoorUnlock(LoginManager.Instance.UD.token, id);
            }
        }

        public void HVACStart(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.HVACStart(LoginManager.Instance.UD.token, id);
            }
        }

        public void HVACStop(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.HVACStop(LoginManager.Instance.UD.token, id);
            }
        }

        public void MaxDefrostOn(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.MaxDefrostOn(LoginManager.Instance.UD.token, id);
            }
        }
        public void MaxDefrostOff(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.MaxDefrostOff(LoginManager.Instance.UD.token, id);
            }
        }

        public void SpeedLimitActivate(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.SpeedLimitActivate(LoginManager.Instance.UD.token, id);
            }
        }
        public void SpeedLimitDeActivate(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.SpeedLimitDeActivate(LoginManager.Instance.UD.token, id);
            }
        }

        public void ChargePortClose(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.ChargePortClose(LoginManager.Instance.UD.token, id);
            }
        }
        public void ChargePortOpen(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.ChargePortOpen(LoginManager.Instance.UD.token, id);
            }
        }

        public void StartCharging(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.StartCharging(LoginManager.Instance.UD.token, id);
            }
        }
        public void StopCharging(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.StopCharging(LoginManager.Instance.UD.token, id);
            }
        }
        /// <summary>
        /// limit is forwarded as given; no range is enforced at this level.
        /// </summary>
        public void SetChargeLimit(string id, int limit)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.SetChargeLimit(LoginManager.Instance.UD.token, id, limit);
            }
        }

        /// <summary>
        /// temp is sent as given. VehicleManager.SetTempSetting converts Fahrenheit input to
        /// Celsius before calling this.
        /// </summary>
        public void SetTempSetting(string id, double temp)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.SetTemperature(LoginManager.Instance.UD.token, id, temp);
            }
        }

        public void ActuateTrunk(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.ActuateTrunk(LoginManager.Instance.UD.token, id);
            }
        }

        public void SentryOn(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.SentryOn(LoginManager.Instance.UD.token, id);
            }
        }

        public void SentryOff(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.SentryOff(LoginManager.Instance.UD.token, id);
            }
        }

        public void ActuateFrunk(string id)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.ActuateFrunk(LoginManager.Instance.UD.token, id);
            }
        }

        /// <summary>
        /// lon comes before lat both in this signature and in the forwarded call. VehicleManager
        /// passes the current data's drive_state coordinates in that order. WindowClose and
        /// WindowVent below take the same three arguments.
        /// </summary>
        public void Homelink(string id, string lon, string lat)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.Homelink(LoginManager.Instance.UD.token, id, lon, lat);
            }
        }

        public void WindowClose(string id, string lon, string lat)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.WindowClose(LoginManager.Instance.UD.token, id, lon, lat);
            }
        }

        public void WindowVent(string id, string lon, string lat)
        {
            if (LoginManager.Instance.UD != null)
            {
                _asyncpostclient.WindowVent(LoginManager.Instance.UD.token, id, lon, lat);
            }
        }





    }
}
