/*
 * Sends vehicle commands as JSON POST requests and reports each outcome through
 * PostAsyncCommandEvent instead of a return value. Each public command method picks an endpoint
 * under api/1/vehicles/{id}/, serializes a small dictionary body where one is needed, and calls
 * PostAsyncCommand. That method is async void, so callers return at once and the answer arrives
 * later as an event. Requests queue on the same semaphore as the GET client, because both clients
 * rewrite their headers on every call. The finally block raises a false answer whenever no answer
 * was marked as sent.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using TeslaCoreForms.TeslaCoreBase;
using System.Text;


namespace TeslaCoreForms.TeslaBase
{
    /// <summary>
    /// Two separate instances exist, Instance and ScheduleInstance, the one the timer schedules
    /// use. Each has its own HttpClient and its own event subscribers, but both share the
    /// process-wide semaphore.
    /// </summary>
    public class AsyncPostClient
    {
        /// <summary>
        /// Shares the GET client's base address, so OWNER_API_ADDRESS redirects commands as well.
        /// </summary>
        public static readonly String _apiaddress = AsyncGetClient._apiaddress;
        private HttpClient _httpClient;
        private static AsyncPostClient _instance;
        private static AsyncPostClient _scheduleinstance;
        /// <summary>
        /// Subscribers receive a CommandAnswer holding the answer type and a success flag; for
        /// wake-up replies it also carries the returned Vehicle.
        /// </summary>
        public event PostAsyncCommandEventHandler PostAsyncCommandEvent;

        public static AsyncPostClient Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AsyncPostClient();
                }
                return _instance;
            }
        }

        public static AsyncPostClient ScheduleInstance
        {
            get
            {
                if (_scheduleinstance == null)
                {
                    _scheduleinstance = new AsyncPostClient();
                }
                return _scheduleinstance;
            }
        }

        /// <summary>
        /// Commands time out after 5 seconds, half the GET client's limit. A timeout becomes an
        /// exception, and the caller receives a false answer from the finally block.
        /// </summary>
        private AsyncPostClient()
        {
            _httpClient = new HttpClient();
            _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("TeslaCore");
            _httpClient.Timeout = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Takes the semaphore, sets the bearer header, and posts data to
        /// "api/1/vehicles/{id}/{command}". It then reports the result according to ct. No
        /// exception escapes, since everything is caught and logged.
        /// </summary>
        private async void PostAsyncCommand(String token, String id, String command, String data, CommandAnswerType ct)
        {
            Boolean sent = false;
            try
            {
                await AsyncSemaphore.Instance.Semaphore.WaitAsync();

                _httpClient.DefaultRequestHeaders.Clear();
                _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("TeslaCore");
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                // When data is "" the request still carries the application/json content type,
                // with an empty body.
                var content = new StringContent(data, Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(
                    new Uri(_apiaddress + "api/1/vehicles/" + id + "/" + command), content);

                // For plain commands, any completed request is reported: the result is true only
                // for status 200, and sent is set either way.
                if (ct == CommandAnswerType.commandanswer)
                {
                    OnPostAsyncCommandEvent(new CommandAnswer() { commandanswertype = ct, result = (response.StatusCode == HttpStatusCode.OK) });
                    sent = true;
                }
                // A wake-up is parsed only on 200; any other status falls through to the false
                // answer in finally.
                if (ct == CommandAnswerType.vehiclestatusanswer && response.StatusCode == HttpStatusCode.OK)
                {
                    // The "response" value is turned back into JSON text and parsed as a single
                    // Vehicle, which is passed on in the event.
                    foreach (KeyValuePair<String, Object> kvp in JsonConvert.DeserializeObject<Dictionary<String, Object>>(await response.Content.ReadAsStringAsync()))
                    {
                        if (kvp.Key == "response")
                        {
                            Vehicle v = JsonConvert.DeserializeObject<Vehicle>(kvp.Value.ToString());
                            OnPostAsyncCommandEvent(new CommandAnswer() { commandanswertype = ct, result = (response.StatusCode == HttpStatusCode.OK), vehicle = v });
                            sent = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.LogIt("AsyncPostClient", e);
            }
            finally
            {
                // Covers a non-200 wake-up, a reply without a "response" key, and any exception,
                // including one thrown by an event handler before sent was set.
                if (!sent)
                {
                    OnPostAsyncCommandEvent(new CommandAnswer() { commandanswertype = ct, result = false  });
                }
                // Released after the event is raised, so other GET and POST calls wait until the
                // synchronous part of every handler has returned.
                AsyncSemaphore.Instance.Semaphore.Release();
            }
        }

        /// <summary>
        /// The sender is this client, so a subscriber can tell Instance answers from
        /// ScheduleInstance answers.
        /// </summary>
        private void OnPostAsyncCommandEvent(CommandAnswer co)
        {
            if (PostAsyncCommandEvent != null)
            {
                PostAsyncCommandEvent(this, co);
            }
        }

        /// <summary>
        /// Uses vehiclestatusanswer, so a successful answer carries the Vehicle parsed from the
        /// wake_up reply.
        /// </summary>
        public void Wakeup(String token, String id)
        {
            this.PostAsyncCommand(token, id, "wake_up", "", CommandAnswerType.vehiclestatusanswer);
        }
        public void Horn(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/honk_horn", "", CommandAnswerType.commandanswer);
        }
        public void DoorUnlock(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/door_unlock", "", CommandAnswerType.commandanswer);
        }
        
        public void DoorLock(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/door_lock", "", CommandAnswerType.commandanswer);
        }

        public void FlashLight(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/flash_lights", "", CommandAnswerType.commandanswer);
        }

        public void HVACStart(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/auto_conditioning_start", "", CommandAnswerType.commandanswer);
        }

        public void HVACStop(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/auto_conditioning_stop", "", CommandAnswerType.commandanswer);
        }

        /// <summary>
        /// The flag is serialized as a JSON boolean, for example {"on":true}.
        /// </summary>
        public void MaxDefrost(String token, String id, Boolean onoff)
        {
            String content = JsonConvert.SerializeObject(new Dictionary<String, Boolean> { { "on", onoff } });
            this.PostAsyncCommand(token, id, "command/set_preconditioning_max", content, CommandAnswerType.commandanswer);
        }

        /// <summary>
        /// The parameters arrive as lon, lat, but the body lists them as {"lat":lat,"lon":lon},
        /// with both values sent as strings.
        /// </summary>
        public void Homelink(String token, String id, String lon, String lat)
        {
            String content = JsonConvert.SerializeObject(new Dictionary<String, String> { { "lat", lat }, { "lon", lon } });
            this.PostAsyncCommand(token, id, "command/trigger_homelink", content, CommandAnswerType.commandanswer);
        }

        public void WindowVent(String token, String id, String lon, String lat)
        {
            this.Window(token, id, lon, lat, "vent");
        }

        public void WindowClose(String token, String id, String lon, String lat)
        {
            this.Window(token, id, lon, lat, "close");
        }

        /// <summary>
        /// WindowVent, for example, sends {"lat":lat,"lon":lon,"command":"vent"}.
        /// </summary>
        public void Window(String token, String id, String lon, String lat, String command)
        {
            String content = JsonConvert.SerializeObject(new Dictionary<String, String> { { "lat", lat }, { "lon", lon }, {"command", command } });
            this.PostAsyncCommand(token, id, "command/window_control", content, CommandAnswerType.commandanswer);
        }

        public void MaxDefrostOn(String token, String id)
        {
            this.MaxDefrost(token, id,true);
        }

        public void MaxDefrostOff(String token, String id)
        {
            this.MaxDefrost(token, id,false);
        }

        public void ChargePortOpen(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/charge_port_door_open", "", CommandAnswerType.commandanswer);
        }

        public void ChargePortClose(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/charge_port_door_close", "", CommandAnswerType.commandanswer);
        }

        public void StartCharging(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/charge_start", "", CommandAnswerType.commandanswer);
        }

        public void StopCharging(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/charge_stop", "", CommandAnswerType.commandanswer);
        }

        /// <summary>
        /// Unlike MaxDefrost, "on" is sent as the JSON string "true" or "false", not as a boolean.
        /// </summary>
        private void Sentry(String token, String id, String truefalse)
        {
            String content = JsonConvert.SerializeObject(new Dictionary<String, String> { { "on", truefalse } });
            this.PostAsyncCommand(token, id, "command/set_sentry_mode", content, CommandAnswerType.commandanswer);
        }

        public void SentryOn(String token, String id)
        {
            this.Sentry(token, id,"true");
        }

        public void SentryOff(String token, String id)
        {
            this.Sentry(token, id,"false");
        }

        public void SpeedLimitActivate(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/speed_limit_activate", "", CommandAnswerType.commandanswer);
        }
        public void SpeedLimitDeActivate(String token, String id)
        {
            this.PostAsyncCommand(token, id, "command/speed_limit_deactivate", "", CommandAnswerType.commandanswer);
        }

        /// <summary>
        /// The endpoint receives ft as which_trunk; ActuateFrunk passes "front" and ActuateTrunk
        /// passes "rear".
        /// </summary>
        public void ActuateTrunkFrunk(String token, String id, String ft)
        {
            String content = JsonConvert.SerializeObject(new Dictionary<String, String> { { "which_trunk", ft } });
            this.PostAsyncCommand(token, id, "command/actuate_trunk", content, CommandAnswerType.commandanswer);
        }

        public void ActuateFrunk(String token, String id)
        {
            this.ActuateTrunkFrunk(token, id, "front");
        }

        public void ActuateTrunk(String token, String id)
        {
            this.ActuateTrunkFrunk(token, id, "rear");
        }

        /// <summary>
        /// Both seats get the same value, so 21.5 gives {"driver_temp":21.5,"passenger_temp":21.5}.
        /// </summary>
        public void SetTemperature(String token, String id, double temp)
        {
            String content = JsonConvert.SerializeObject(new Dictionary<String, double> { { "driver_temp", temp }, { "passenger_temp", temp } });
            this.PostAsyncCommand(token, id, "command/set_temps", content, CommandAnswerType.commandanswer);
        }

        /// <summary>
        /// No range check is made here; 80 is sent as {"percent":80}.
        /// </summary>
        public void SetChargeLimit(String token, String id, int limit)
        {
            String content = JsonConvert.SerializeObject(new Dictionary<String, int> { { "percent", limit } });
            this.PostAsyncCommand(token, id, "command/set_charge_limit", content, CommandAnswerType.commandanswer);
        }
    }
}
