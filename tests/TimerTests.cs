using System;
using System.IO;
using System.Threading;
using OwnerApi;
using Xunit;

namespace TeslaCoreForms.Tests
{
    public class TimerTests
    {
        /// <summary>The next minute on the clock, not too close to its turn.</summary>
        private static DateTime NextMinute()
        {
            if (DateTime.Now.Second >= 55)
                Thread.Sleep(6000);
            return DateTime.Now.AddMinutes(1);
        }

        private static string Schedule(DeviceSession device, string button, string value)
        {
            device.Send("tap " + button);
            device.ShowUntil("Picker picker", 5);
            DateTime at = NextMinute();
            device.Send($"pick picker {at.Hour} {at.Minute}");
            device.Send("slide range " + value);
            device.Send("tap OK");
            return at.ToString("HH:mm");
        }

        [Fact]
        public void Timers_ChargeAndHvac_RunAtTheirTime_AndNotify()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            device.Send("tab 2");
            device.ShowUntil("Button ChargeTimer: Set Timer", 10);

            string at = Schedule(device, "ChargeTimer", "85");
            string screen = device.ShowUntil("Button ChargeTimer: Reset", 10);
            Assert.Contains("Label ChargeTimerText: Starting Charging at " + at + " (85%)", screen);
            device.WaitFor("Charging at " + at + " (85%) successfull", 100);
            var cs = server.Vehicle(vin)["data"]["charge_state"];
            Assert.Equal(85, (int)cs["charge_limit_soc"]);
            Assert.Equal("Charging", (string)cs["charging_state"]);
            device.ShowUntil("Button ChargeTimer: Set Timer", 10);

            at = Schedule(device, "HVACTimer", "22.5");
            device.ShowUntil("Label HVACTimerText: (HVAC at " + at + " temp:22.5C)", 10);
            device.ShowUntil("Button HVACTimer: Del Timer", 10);
            device.WaitFor("(HVAC at " + at + " temp:22.5C) successfull", 100);
            var cl = server.Vehicle(vin)["data"]["climate_state"];
            Assert.Equal(22.5, (double)cl["driver_temp_setting"]);
            Assert.True((bool)cl["is_climate_on"]);
        }

        [Fact]
        public void Timer_IsCancelledByItsButton_AndFailsAfterSixRetries()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            device.Send("tab 2");
            device.ShowUntil("Button HVACTimer: Set Timer", 10);

            Schedule(device, "HVACTimer", "21");
            device.ShowUntil("Button HVACTimer: Del Timer", 10);
            device.Send("tap HVACTimer");
            device.ShowUntil("Button HVACTimer: Set Timer", 10);
            device.ShowUntil("Label HVACTimerText:\n", 10);

            // The car is out of reach: every wake answers "offline".
            DeviceSession.Post(server, "world/vehicles/" + server.Vehicle(vin)["id"] + "/offline");
            device.ShowUntil("Button Wakeup: Wakeup\n", 10);
            string at = Schedule(device, "ChargeTimer", "85");
            device.WaitFor("Charging at " + at + " (85%) failed (0)", 120);
            Assert.Equal("Stopped", (string)server.Vehicle(vin)["data"]["charge_state"]["charging_state"]);
        }
    }
}
