using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OwnerApi;
using Xunit;

namespace TeslaCoreForms.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// World endpoints take the car's numeric id, not its VIN, so the id is read from the
        /// server's record of the car.
        /// </summary>
        private static string Id(OwnerApiServer server, string vin) => (string)server.Vehicle(vin)["id"];

        /// <summary>
        /// Output is searched only from the line count taken before the tap, so toasts left over
        /// from an earlier tap cannot match. Both searches start at that same line, so the order of
        /// the command's toast and "Done" is not checked.
        /// </summary>
        private static void Tap(DeviceSession device, string name, string toast)
        {
            int from = device.LineCount;
            device.Send("tap " + name);
            device.WaitFor("[toast] " + toast, 5, from);
            device.WaitFor("[toast] Done", 5, from);
        }

        [Fact]
        public void CommandButtons_SendTheirCommands_AndDirectionsOpensMaps()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            device.Send("tab 2");
            device.ShowUntil("Button Window: Windows Vent", 10);

            Tap(device, "Horn", "Horn");
            Tap(device, "Flashlight", "Flashlight");
            Tap(device, "Homelink", "Homelink");
            Tap(device, "Door", "Unlock");
            Tap(device, "Trunk", "Actuate Trunk");
            Tap(device, "Window", "Windows Vent");
            // After the six taps, the car on the server should be unlocked, with rt and fd_window
            // at 1.
            var vs = server.Vehicle(vin)["data"]["vehicle_state"];
            Assert.False((bool)vs["locked"]);
            Assert.Equal(1, (int)vs["rt"]);
            Assert.Equal(1, (int)vs["fd_window"]);
            // The labels flip once a poll brings the new state: Window offers Close and Door
            // offers Lock. Wakeup stays disabled while the car is online.
            string screen = device.ShowUntil("Button Window: Windows Close", 10);
            Assert.Contains("Button Door: Lock", screen);
            Assert.Contains("Button Wakeup: Wakeup (disabled)", screen);
            Tap(device, "Window", "Windows Close");
            Assert.Equal(0, (int)server.Vehicle(vin)["data"]["vehicle_state"]["fd_window"]);

            var ds = server.Vehicle(vin)["data"]["drive_state"];
            device.Send("tap Directions");
            // The expected intent is built from the car's latitude and longitude on the server, so
            // it must match the position the app last read.
            device.WaitFor("[activity] action=android.intent.action.VIEW data=google.navigation:q=" + ds["latitude"] + "," + ds["longitude"] + "&mode=w package=com.google.android.apps.maps", 5);
        }

        [Fact]
        public void ChargeAndClimateControls_ChangeTheCar_TemperatureSentInCelsius()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            device.Send("tab 2");
            device.ShowUntil("Button Charge: Start", 10);

            // The slider is moved to 73, but the label, the toast and the car all end at 75.
            device.Send("slide SChargeLimit 73");
            device.ShowUntil("Label ChargeLimit: 75", 10);
            device.WaitFor("[toast] Charge limit to 75%", 10);
            Tap(device, "Charge", "Start charging");
            string screen = device.ShowUntil("Button Charge: Stop", 10);
            // While charging, the port cannot be closed.
            Assert.Contains("Button Port: Close (disabled)", screen);
            Assert.Equal(75, (int)server.Vehicle(vin)["data"]["charge_state"]["charge_limit_soc"]);
            Tap(device, "Charge", "Stop charging");
            // ShowUntil adds a newline after the screen, so "Close\n" also matches the last line
            // and fails to match "Close (disabled)". The button is therefore enabled again once
            // charging has stopped.
            device.ShowUntil("Button Port: Close\n", 10);
            Tap(device, "Port", "Close Port");
            device.ShowUntil("Button Port: Open", 10);
            Assert.False((bool)server.Vehicle(vin)["data"]["charge_state"]["charge_port_door_open"]);

            Tap(device, "HVAC", "HVAC Start");
            device.ShowUntil("Button HVAC: HVAC off", 10);
            Tap(device, "Defrost", "Max Defrost Start");
            device.ShowUntil("Button Defrost: Max Off", 10);
            Assert.Equal(2, (int)server.Vehicle(vin)["data"]["climate_state"]["defrost_mode"]);

            // Fahrenheit: the slider shows °F and the car gets °C.
            device.Send("tab 0");
            device.Send("tap Settings");
            device.ShowUntil("== LoginDialog ==", 5);
            // The Celcius box starts ticked (the settings test reads usecelcius as true without
            // tapping it), so this tap switches the app to Fahrenheit.
            device.Send("tap Celcius");
            device.Send("tap OK");
            device.Send("tab 2");
            // 82.4°F is 28 °C converted: 28 × 9 / 5 + 32 = 82.4.
            device.ShowUntil("Label MaxTemp: 82.4°F", 10);
            device.Send("slide STemperature 70");
            device.WaitFor("[toast] Temperature to 70", 10);
            device.ShowUntil("Label SettingsTemp: 70", 10);
            // 70 °F becomes (70 − 32) × 5 / 9 = 21.11, rounded to one decimal as in
            // ConvertFahrenheitToCelcius.
            Assert.Equal(21.1, (double)server.Vehicle(vin)["data"]["climate_state"]["driver_temp_setting"]);
        }

        [Fact]
        public void Offline_DisablesTheControls_ButWakeupAndTimers()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            device.Send("tab 2");
            // The car is put to sleep from outside the app. The trailing newline in the next wait
            // requires an enabled Wakeup button.
            DeviceSession.Post(server, "world/vehicles/" + Id(server, vin) + "/sleep");
            string screen = device.ShowUntil("Button Wakeup: Wakeup\n", 10);
            Assert.Contains("Button Horn: Horn (disabled)", screen);
            // First throws if no Slider SChargeLimit line carries "(disabled)", so this line fails
            // unless the slider is disabled.
            Assert.Contains("Slider SChargeLimit: ", screen.Split('\n').First(l => l.Contains("(disabled)") && l.StartsWith("Slider SChargeLimit")));
            // The newline after "Set Timer" shows that both timer buttons stay enabled while the
            // car sleeps.
            Assert.Contains("Button ChargeTimer: Set Timer\n", screen);
            Assert.Contains("Button HVACTimer: Set Timer\n", screen);
            Assert.Contains("Label ChargeLimit: -", screen);
        }

        [Fact]
        public void Settings_OkSavesTheOptions_CancelCloses_ResetClearsLoginAndTraces()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            device.SignInOnline(server);
            // Distances start in km because the Metrics box starts ticked.
            device.ShowUntil("km", 10);
            device.Send("tap Settings");
            device.ShowUntil("== LoginDialog ==", 5);
            device.Send("tap Cancel");
            device.ShowUntil("== My Tesla Core ==", 5);

            device.Send("tap Settings");
            device.ShowUntil("CheckBox Metrics: [x]", 5);
            device.Send("tap Metrics");
            device.Send("tap ChinaLocation");
            device.Send("tap Polling");
            device.Send("tap OK");
            // The switch to " miles" shows that OK applied the options before the file is read.
            device.ShowUntil(" miles", 10);
            // Options are stored as XML in Documents/UserOptions, one element per option, with
            // values written as "true" or "false".
            var op = XDocument.Load(Path.Combine(device.Documents, "UserOptions")).Root;
            Assert.Equal("false", op.Element("usemetrics").Value);
            Assert.Equal("true", op.Element("chinalocation").Value);
            Assert.Equal("true", op.Element("background_polling").Value);
            Assert.Equal("true", op.Element("usecelcius").Value);

            // Waits up to 50 × 200 ms = 10 s for the trace file to be written after data arrives.
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(device.Documents, "Trace")); i++)
                System.Threading.Thread.Sleep(200);
            Assert.True(File.Exists(Path.Combine(device.Documents, "Trace")));
            device.Send("tap Settings");
            device.ShowUntil("== LoginDialog ==", 5);
            // Reset clears the stored login, so the name entry comes back empty and both UserData
            // and Trace are deleted.
            device.Send("tap Reset");
            device.ShowUntil("Entry Loginname: \n", 5);
            Assert.False(File.Exists(Path.Combine(device.Documents, "UserData")));
            Assert.False(File.Exists(Path.Combine(device.Documents, "Trace")));
        }
    }
}
