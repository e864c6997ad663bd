/*
 * Signs in to an OwnerApiServer and checks what each tab shows against the server's vehicle JSON.
 * The tests change the car through server posts or screen taps, then wait for the next screen text
 * that reflects the change. Expected values are derived in the test itself: miles become km by the
 * factor 1.60934, and degradation and projected range are computed from the charge state. The last
 * test writes an earlier Trace file into a fresh data directory and checks that the app both uses
 * it and saves a new record to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using OwnerApi;
using TeslaCoreForms.TeslaCoreBase;
using Xunit;

namespace TeslaCoreForms.Tests
{
    public class TabsTests
    {
        /// <summary>
        /// The server's numeric vehicle id, needed in the command and world post paths, differs
        /// from the VIN the screen shows.
        /// </summary>
        private static string Id(OwnerApiServer server, string vin) => (string)server.Vehicle(vin)["id"];

        [Fact]
        public void Tops_ShowsTheCar_ThenCharging_ThenTheOfflineView()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            var data = server.Vehicle(vin)["data"];

            string tops = device.ShowUntil("GaugeHeader txtbattery: " + data["charge_state"]["battery_level"] + "%", 10);
            Assert.Contains("Label Vin: " + vin, tops);
            Assert.Contains("Label SoftwareVersion: " + data["vehicle_state"]["car_version"], tops);
            // Odometer miles become km rounded to two places and are formatted with "n", which
            // adds group separators by culture; for example, 1000 miles gives 1609.34, shown as
            // "1,609.34" in en-US.
            double km = Math.Round(1.60934 * (double)data["vehicle_state"]["odometer"], 2);
            Assert.Contains("Label Milage: " + km.ToString("n") + " km", tops);
            Assert.Contains("Label UseableBattery: " + data["charge_state"]["usable_battery_level"] + "%", tops);
            Assert.Contains("Label Range: " + Math.Round(1.60934 * (double)data["charge_state"]["battery_range"], 2) + " km", tops);
            Assert.Contains("Label TempIn: " + data["climate_state"]["inside_temp"] + "°C", tops);
            Assert.Contains("Pointer battery: " + data["charge_state"]["battery_level"] + " #FF008000", tops); // 21-80 % green
            Assert.Contains("Pointer power: 0 #FF008000", tops);
            Assert.Contains("Chip headerspeed: Sentry mode off", tops);

            // Starting a charge through the server, not the screen, tests that polling alone
            // brings the charging view.
            DeviceSession.Post(server, "api/1/vehicles/" + Id(server, vin) + "/command/charge_start");
            tops = device.ShowUntil("Label headerbattery: Ready: ", 10);
            Assert.Contains("Label headerpower: Time 0", tops);
            Assert.Contains("Pointer power: 11 ", tops);
            Assert.Contains("Label lblbattery: Charge (11kW)", tops);
            Assert.Contains("GaugeHeader txtpower: 230V\n16A (3)", tops); // phases "2" read as 3

            // Once the car sleeps, the battery level must read "-" with the pointer at 0, Wakeup
            // must appear, and Unlock must be disabled.
            DeviceSession.Post(server, "world/vehicles/" + Id(server, vin) + "/sleep");
            tops = device.ShowUntil("Label Status: asleep", 10);
            Assert.Contains("GaugeHeader txtbattery: -", tops);
            Assert.Contains("Pointer battery: 0 ", tops);
            // The newline after Wakeup means no "(disabled)" suffix may follow it; appending one
            // to tops also matches the button when it is the last line.
            Assert.Contains("Button Wakeup: Wakeup\n", tops + "\n");
            Assert.Contains("Button Unlock: Unlock (disabled)", tops);
        }

        [Fact]
        public void TopsButtons_WakeUnlockAndSentry_ChangeTheCar()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);

            // The line count before the car sleeps is passed to WaitFor, so a Failed toast from
            // earlier output cannot satisfy the wait.
            int asleep = device.LineCount;
            DeviceSession.Post(server, "world/vehicles/" + Id(server, vin) + "/sleep");
            device.Send("tap Unlock"); // before the next poll shows it: the sleeping car refuses
            device.WaitFor("[toast] Failed", 5, asleep);
            device.ShowUntil("Label Status: asleep", 10);
            device.Send("tap Wakeup");
            device.WaitFor("[toast] Wakeup", 5);
            device.ShowUntil("Label Status: online", 10);
            Assert.Equal("online", (string)server.Vehicle(vin)["state"]);

            // The newline rules out "Unlock (disabled)", so the tap comes only after the woken
            // car's button is enabled again.
            device.ShowUntil("Button Unlock: Unlock\n", 10);
            int from = device.LineCount;
            device.Send("tap Unlock");
            device.WaitFor("[toast] Unlock", 5, from);
            device.WaitFor("[toast] Done", 5, from);
            Assert.False((bool)server.Vehicle(vin)["data"]["vehicle_state"]["locked"]);
            device.ShowUntil("Button Unlock: Lock", 10);

            // Tapping the speed header chip turns sentry mode on, shown in red and confirmed in
            // the server's vehicle state.
            device.Send("tap headerspeed");
            device.ShowUntil("Chip headerspeed: Sentry mode on #FFFF0000", 10);
            Assert.True((bool)server.Vehicle(vin)["data"]["vehicle_state"]["sentry_mode"]);
        }

        [Fact]
        public void Battery_ShowsLevelModelDegradationAndChargeState()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            var cs = server.Vehicle(vin)["data"]["charge_state"];
            device.Send("tab 1");

            // one trace: full range = range / level * 100, matched to the model's table
            double full = (double)cs["battery_range"] / (double)cs["battery_level"] * 100;
            // The fourth VIN character picks the reference range: 310 for '3' (LR AWD), otherwise
            // 253 (S85D); full is truncated to an int first. For example, range 120 at level 50
            // gives full 240, and 100 - 240/310*100 = 22.58.
            string expected = vin[3] == '3' ? "LR AWD/" + Math.Round(100 - (int)full / 310.0 * 100, 2) : "S85D/" + Math.Round(100 - (int)full / 253.0 * 100, 2);
            string battery = device.ShowUntil("Label Degradation: " + expected + "%", 10);
            Assert.Contains("Label BatteryLevel: " + cs["battery_level"] + "%", battery);
            // Projected full range is shown in km, computed from full rounded to two places and
            // rounded again after conversion.
            Assert.Contains("Label ProjectedFull: " + Math.Round(1.60934 * Math.Round(full, 2), 2), battery);
            Assert.Contains("  charge_limit_soc = " + cs["charge_limit_soc"], battery);
        }

        [Fact]
        public void ApiRawData_OpensEachPage_MarksChangesRed_AndSortsOnDoubleTap()
        {
            // The cars report no media state; the vehicle state page still lists the rest.
            string file = DeviceSession.DataFile(d => { foreach (var v in d["vehicles"]) ((Newtonsoft.Json.Linq.JObject)v["data"]["vehicle_state"]).Remove("media_state"); });
            // DataFile applies the edit above to the server data and returns the path of a file,
            // which this test deletes at the end.
            using var server = new OwnerApiServer(file, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            device.Send("tab 3");
            device.ShowUntil("  vin = " + vin, 10);

            // Each key is a button on the API RawData page; each value is a field that the page it
            // opens must list.
            var pages = new Dictionary<string, string>
            {
                ["ChargeState"] = "battery_level", ["DriveState"] = "latitude", ["ClimateState"] = "inside_temp",
                ["GUISettings"] = "gui_distance_units", ["VehicleConfig"] = "car_type", ["VehicleState"] = "car_version",
                ["VehicleData"] = "display_name",
            };
            foreach (var page in pages)
            {
                device.Send("tap " + page.Key);
                string screen = device.ShowUntil("  " + page.Value + " = ", 10);
                // The opened page must replace the RawData list, and back must return to it.
                Assert.DoesNotContain("API RawData ==", screen);
                device.Send("back");
                device.ShowUntil("== API RawData ==", 5);
            }

            device.Send("tap VehicleState");
            device.ShowUntil("(red)", 10); // the timestamp changes on every poll
            // Before the double tap, the fourth line of the screen is the api_version row.
            Assert.StartsWith("  api_version = ", device.Show().Split('\n')[3]);
            device.Send("doubletap MainGrid");
            // active sorts before api_version, so the second wait passes only once the grid shows
            // the sorted order.
            device.ShowUntil("Grid MainGrid:\n  api_version = ", 10);
            string sorted = device.ShowUntil("Grid MainGrid:\n  active = ", 10);
            // Keeps the rows after the Grid line, drops empty ones and takes the first word of
            // each, so "  active = True" yields "active".
            var keys = sorted.Split('\n').SkipWhile(l => !l.StartsWith("Grid")).Skip(1).Where(l => l != "").Select(l => l.Trim().Split(' ')[0]).ToList();
            // CurrentCulture ordering does not put every upper-case key ahead of the lower-case
            // ones, as ordinal ordering would; an upper-case key must sit among the rows in that
            // order.
            Assert.Equal(keys.OrderBy(k => k, StringComparer.CurrentCulture).ToList(), keys);
            Assert.Contains("SPEED_LIMIT_MODE", keys);
            File.Delete(file);
        }

        [Fact]
        public void Vehicle_DecodesTheVin_ShowsTheVersion_AndSortsOnDoubleTap()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = DeviceSession.Vin(device.SignIn(server.Email, server.Password));
            device.Send("tab 4");
            // The car type label follows the fourth VIN character, and the model year follows the
            // tenth: 2019 for 'K', otherwise 2016.
            string screen = device.ShowUntil("  Car Type = Model " + vin[3], 10);
            Assert.Contains("  Manufactured in = USA Fremont, CA", screen);
            Assert.Contains("  Model Year = " + (vin[9] == 'K' ? "2019" : "2016"), screen);
            Assert.Contains("Label VersionInfo: (c) 2021   MyTeslaCore Version 1.0.0", screen);
            // Before the double tap Car Type is the first grid row; after it, AWD leads.
            Assert.Contains("Grid MainGrid:\n  Car Type = ", screen);

            device.Send("doubletap MainGrid");
            device.ShowUntil("Grid MainGrid:\n  AWD = ", 10);
        }

        [Fact]
        public void BatteryRecord_IsSavedAndReloadedAtStart()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            // A GUID in "N" form gives each run its own data directory, which the device session
            // receives as its data root.
            string data = Path.Combine(Path.GetTempPath(), "teslacore-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            // An earlier full charge of each car, as the Trace file keeps it.
            var earlier = new List<Trace>
            {
                new Trace { id = "1492931337155540", vin = "5YJ3E1EB4KF123456", timestamp = "1639000000000", battery_level = 100, battery_range = 200, odometer = 100 },
                new Trace { id = "2252185042117360", vin = "5YJSA7E26GF654321", timestamp = "1639000000000", battery_level = 100, battery_range = 200, odometer = 100 },
            };
            // The earlier records are written in the same XML list form the app's Trace file is
            // read back in below.
            using (var w = new StreamWriter(Path.Combine(data, "Documents", "Trace")))
                new XmlSerializer(typeof(List<Trace>)).Serialize(w, earlier);

            using var device = new DeviceSession(server.Start(), data);
            string vin = device.SignInOnline(server);
            var cs = server.Vehicle(vin)["data"]["charge_state"];
            device.Send("tab 1");
            // The projection pools the earlier full charge with the current state. For example,
            // range 150 at level 50 gives (200+150)/(100+50)*100 = 233.33, shown as 375.51 km.
            double full = Math.Round((200 + (double)cs["battery_range"]) / (100 + (double)cs["battery_level"]) * 100, 2);
            device.ShowUntil("Label ProjectedFull: " + Math.Round(1.60934 * full, 2), 15);

            var saved = (List<Trace>)new XmlSerializer(typeof(List<Trace>)).Deserialize(File.OpenRead(Path.Combine(data, "Documents", "Trace")));
            // A new record at the current battery level must be saved for this VIN, and both
            // earlier records must be kept.
            Assert.Contains(saved, t => t.vin == vin && t.battery_level == (double)cs["battery_level"]);
            Assert.Equal(2, saved.Count(t => t.timestamp == "1639000000000"));
            // Saving also leaves a Trace.bak copy next to the file.
            Assert.True(File.Exists(Path.Combine(data, "Documents", "Trace.bak")));
            // The session is disposed here, ahead of its using scope, so it is shut down before
            // its data directory is deleted.
            device.Dispose();
            Directory.Delete(data, true);
        }
    }
}
