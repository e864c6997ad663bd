// Stand-in for the car maker's owner API server and its sign-in: a small HttpListener on 127.0.0.1
// holding one account and its cars in memory, loaded from a data file (owner-api.json). Commands
// change the cars' state as the real ones would; the /world endpoints change a car as the world
// would (someone drives it, it falls asleep). Each request is logged on one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OwnerApi
{
    public class OwnerApiServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly JObject _account;
        private readonly List<JObject> _vehicles;
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly TextWriter _log;
        private HttpListener _listener;

        public string Address { get; private set; }
        public string Email => (string)_account["email"];
        public string Password => (string)_account["password"];
        public string Token => (string)_account["token"];

        /// <summary>
        /// Tokens only ever go into this set and are never taken out, so the account's token and
        /// every issued one stay valid for the life of the server.
        /// </summary>
        public OwnerApiServer(string dataFile, TextWriter log = null)
        {
            JObject data = JObject.Parse(File.ReadAllText(dataFile));
            _account = (JObject)data["account"];
            _vehicles = data["vehicles"].Cast<JObject>().ToList();
            _tokens.Add(Token);
            _log = log ?? Console.Out;
        }

        public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "owner-api.json");

        /// <summary>Listens on 127.0.0.1 at the port (0: a free one) and returns the address with its trailing /.</summary>
        public string Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(Address);
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "owner-api" }.Start();
            return Address;
        }

        public void Dispose()
        {
            try { _listener?.Close(); } catch (Exception) { }
        }

        /// <summary>A car's state as the server holds it, by id or VIN.</summary>
        public JObject Vehicle(string id)
        {
            lock (_lock)
                return (JObject)Find(id)?.DeepClone();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            int status;
            string body;
            string request = ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery;
            try
            {
                string input = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JObject json = string.IsNullOrWhiteSpace(input) ? new JObject() : JObject.Parse(input);
                // An empty segment, as in a double slash, names no resource.
                string[] path = ctx.Request.Url.AbsolutePath.Substring(1).Split('/');
                string auth = ctx.Request.Headers["Authorization"] ?? "";
                string token = auth.StartsWith("Bearer ") ? auth.Substring(7) : null;
                lock (_lock)
                    (status, body) = Route(ctx.Request.HttpMethod, path, json, token);
            }
            catch (Exception e)
            {
                (status, body) = (400, Error(e.Message));
            }
            lock (_log)
            {
                _log.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + request + " -> " + status);
                _log.Flush();
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private static string Error(string message) => new JObject { ["response"] = null, ["error"] = message }.ToString(Formatting.None);

        private static string Answer(JToken response) => new JObject { ["response"] = response }.ToString(Formatting.None);

        private JObject Find(string id) => _vehicles.FirstOrDefault(v => (string)v["id"] == id || (string)v["id_s"] == id || (string)v["vin"] == id);

        private static bool Online(JObject v) => (string)v["state"] == "online";

        private (int, string) Route(string method, string[] p, JObject json, string token)
        {
            // Any POST here is a password sign-in. A standard OAuth 2.0 token endpoint also
            // accepts grant_type refresh_token, but this stub checks every request against the
            // account's email and password, so the refresh_token it issues is never accepted.
            if (method == "POST" && p.SequenceEqual(new[] { "oauth2", "v3", "token" }))
                return SignIn(json);

            if (p.Length >= 3 && p[0] == "world" && p[1] == "vehicles")
                return World(p, json);

            if (p.Length < 3 || p[0] != "api" || p[1] != "1" || p[2] != "vehicles")
                return (404, Error("not_found"));
            if (token == null || !_tokens.Contains(token))
                return (401, Error("invalid bearer token"));

            if (p.Length == 3 && method == "GET")
                return (200, new JObject { ["response"] = new JArray(_vehicles.Select(Summary)), ["count"] = _vehicles.Count }.ToString(Formatting.None));

            JObject v = Find(p[3]);
            if (v == null)
                return (404, Error("not_found"));

            if (p.Length == 5 && p[4] == "data" && method == "GET")
            {
                if (!Online(v))
                    return (408, Error("vehicle unavailable: {:error=>\"vehicle unavailable:\"}"));
                return (200, Answer(Data(v)));
            }
            if (p.Length == 5 && p[4] == "wake_up" && method == "POST")
            {
                // A car out of reach stays offline; the answer says so.
                if ((string)v["state"] != "offline")
                    v["state"] = "online";
                return (200, Answer(Summary(v)));
            }
            if (p.Length == 6 && p[4] == "command" && method == "POST")
            {
                if (!Online(v))
                    return (408, Error("vehicle unavailable: {:error=>\"vehicle unavailable:\"}"));
                string reason = Command(v, p[5], json);
                if (reason == null)
                    return (404, Error("unknown command " + p[5]));
                return (200, Answer(new JObject { ["result"] = reason == "", ["reason"] = reason }));
            }
            return (404, Error("not_found"));
        }

        private (int, string) SignIn(JObject json)
        {
            if ((string)json["email"] != Email || (string)json["password"] != Password || string.IsNullOrEmpty(Email))
                return (401, new JObject { ["error"] = "invalid_grant", ["error_description"] = "Invalid credentials" }.ToString(Formatting.None));
            string access = "qts-" + Guid.NewGuid().ToString("N");
            _tokens.Add(access);
            return (200, new JObject
            {
                ["access_token"] = access,
                ["refresh_token"] = "ref-" + Guid.NewGuid().ToString("N"),
                ["token_type"] = "Bearer",
                ["expires_in"] = 28800,
                ["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            }.ToString(Formatting.None));
        }

        private static JObject Summary(JObject v)
        {
            var s = (JObject)v.DeepClone();
            s.Remove("data");
            return s;
        }

        /// <summary>The car and all its sections, each stamped with the time now in milliseconds.</summary>
        private static JObject Data(JObject v)
        {
            var d = Summary(v);
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            foreach (var section in (JObject)v["data"])
            {
                JToken copy = section.Value.DeepClone();
                if (copy is JObject o && o.ContainsKey("timestamp"))
                    o["timestamp"] = now;
                d[section.Key] = copy;
            }
            d["drive_state"]["gps_as_of"] = now / 1000;
            return d;
        }

        /// <summary>Carries out a command on the car; "" when done, else the reason it was refused, null when unknown.</summary>
        private static string Command(JObject v, string command, JObject json)
        {
            var cs = (JObject)v["data"]["charge_state"];
            var cl = (JObject)v["data"]["climate_state"];
            var vs = (JObject)v["data"]["vehicle_state"];
            bool charging = (string)cs["charging_state"] == "Charging";
            bool plugged = (string)cs["conn_charge_cable"] != "<invalid>";
            switch (command)
            {
                case "honk_horn":
                case "flash_lights":
                    return "";
                case "door_lock":
                case "door_unlock":
                    vs["locked"] = command == "door_lock";
                    return "";
                case "auto_conditioning_start":
                case "auto_conditioning_stop":
                    bool on = command == "auto_conditioning_start";
                    cl["is_climate_on"] = on;
                    cl["is_auto_conditioning_on"] = on;
                    cl["fan_status"] = on ? 4 : 0;
                    if (!on)
                    {
                        cl["is_front_defroster_on"] = false;
                        cl["is_rear_defroster_on"] = false;
                        cl["defrost_mode"] = 0;
                    }
                    return "";
                case "set_preconditioning_max":
                    bool max = (bool)json["on"];
                    cl["is_front_defroster_on"] = max;
                    cl["is_rear_defroster_on"] = max;
                    cl["defrost_mode"] = max ? 2 : 0;
                    if (max)
                    {
                        cl["is_climate_on"] = true;
                        cl["is_auto_conditioning_on"] = true;
                    }
                    return "";
                case "set_temps":
                    double driver = (double)json["driver_temp"];
                    if (driver < (double)cl["min_avail_temp"] || driver > (double)cl["max_avail_temp"])
                        return "temperature out of range";
                    cl["driver_temp_setting"] = driver;
                    cl["passenger_temp_setting"] = (double)json["passenger_temp"];
                    return "";
                case "charge_port_door_open":
                    cs["charge_port_door_open"] = true;
                    cs["charge_port_latch"] = "Disengaged";
                    return "";
                case "charge_port_door_close":
                    if (charging)
                        return "charging";
                    cs["charge_port_door_open"] = false;
                    cs["charge_port_latch"] = "Engaged";
                    return "";
                case "charge_start":
                    if (charging)
                        return "is_charging";
                    if (!plugged)
                        return "disconnected";
                    if ((int)cs["battery_level"] >= (int)cs["charge_limit_soc"])
                        return "complete";
                    cs["charging_state"] = "Charging";
                    cs["charger_power"] = 11;
                    cs["charger_voltage"] = 230;
                    cs["charger_actual_current"] = 16;
                    cs["charger_phases"] = 2;
                    cs["charge_rate"] = 44.7;
                    double hours = Math.Round(((int)cs["charge_limit_soc"] - (int)cs["battery_level"]) * 0.65 / 11 * 7.5, 2);
                    cs["time_to_full_charge"] = hours;
                    cs["minutes_to_full_charge"] = (int)(hours * 60);
                    v["data"]["drive_state"]["power"] = -11;
                    return "";
                case "charge_stop":
                    if (!charging)
                        return "not_charging";
                    cs["charging_state"] = "Stopped";
                    cs["charger_power"] = 0;
                    cs["charger_voltage"] = 2;
                    cs["charger_actual_current"] = 0;
                    cs["charger_phases"] = null;
                    cs["charge_rate"] = 0.0;
                    cs["time_to_full_charge"] = 0.0;
                    cs["minutes_to_full_charge"] = 0;
                    v["data"]["drive_state"]["power"] = 0;
                    return "";
                case "set_charge_limit":
                    int percent = (int)json["percent"];
                    if (percent < (int)cs["charge_limit_soc_min"] || percent > (int)cs["charge_limit_soc_max"])
                        return "invalid charge limit";
                    if (percent == (int)cs["charge_limit_soc"])
                        return "already_set";
                    cs["charge_limit_soc"] = percent;
                    return "";
                case "set_sentry_mode":
                    vs["sentry_mode"] = string.Equals((string)json["on"], "true", StringComparison.OrdinalIgnoreCase);
                    return "";
                case "actuate_trunk":
                    string which = (string)json["which_trunk"] == "front" ? "ft" : "rt";
                    if (which == "ft" && (int)vs["ft"] != 0)
                        return "frunk is open";
                    vs[which] = (int)vs[which] == 0 ? 1 : 0;
                    return "";
                case "trigger_homelink":
                    return (bool)vs["homelink_nearby"] ? "" : "homelink not nearby";
                case "window_control":
                    string wc = (string)json["command"];
                    if (wc != "vent" && wc != "close")
                        return "invalid command";
                    foreach (string w in new[] { "fd_window", "fp_window", "rd_window", "rp_window" })
                        vs[w] = wc == "vent" ? 1 : 0;
                    return "";
                case "speed_limit_activate":
                case "speed_limit_deactivate":
                    vs["speed_limit_mode"]["active"] = command == "speed_limit_activate";
                    return "";
                default:
                    return null;
            }
        }

        /// <summary>
        /// POST world/vehicles/{id}/move with any of latitude, longitude, speed, shift_state, heading
        /// and miles (added to the odometer): someone drives the car. POST world/vehicles/{id}/sleep:
        /// it falls asleep. POST world/vehicles/{id}/offline: it is out of reach and can't be woken.
        /// </summary>
        private (int, string) World(string[] p, JObject json)
        {
            JObject v = p.Length == 4 ? Find(p[2]) : null;
            if (v == null)
                return (404, Error("not_found"));
            switch (p[3])
            {
                case "sleep":
                    v["state"] = "asleep";
                    break;
                case "offline":
                    v["state"] = "offline";
                    break;
                case "move":
                    v["state"] = "online";
                    var ds = (JObject)v["data"]["drive_state"];
                    foreach (string key in new[] { "latitude", "longitude", "speed", "shift_state", "heading" })
                        if (json.ContainsKey(key))
                            ds[key] = json[key];
                    ds["native_latitude"] = ds["latitude"];
                    ds["native_longitude"] = ds["longitude"];
                    if (json.ContainsKey("miles"))
                        v["data"]["vehicle_state"]["odometer"] = Math.Round((double)v["data"]["vehicle_state"]["odometer"] + (double)json["miles"], 3);
                    break;
                default:
                    return (404, Error("not_found"));
            }
            return (200, Answer(Summary(v)));
        }
    }
}
