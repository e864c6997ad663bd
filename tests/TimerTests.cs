/*
 * Sets the charge and HVAC timers on the Command tab through the picker dialog, then waits for the
 * notifications the app posts when a timer runs or fails. Schedule fills the dialog and returns
 * the HH:mm text that the labels and notifications quote. The first test checks the car's
 * resulting state on the server and reopens the notifications. The second test cancels timers with
 * their own buttons, then makes the car unreachable so that a timer ends in failure.
 */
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
            // From second 50 on, waiting 11 s pushes the time into the next minute. For example,
            // 12:00:55 becomes 12:01:06, and the timer is set for 12:02, about 54 s away. Without
            // the wait it would be 12:01, only 5 s away.
            if (DateTime.Now.Second >= 50)
                Thread.Sleep(11000);
            return DateTime.Now.AddMinutes(1);
        }

        private static string Schedule(DeviceSession device, string button, string value, DateTime? when = null)
        {
            device.Send("tap " + button);
            device.ShowUntil("Picker picker", 5);
            // Only hour and minute go to the picker, so the timer runs at the start of that
            // minute.
            DateTime at = when ?? NextMinute();
            device.Send($"pick picker {at.Hour} {at.Minute}");
            device.Send("slide range " + value);
            device.Send("tap OK");
            return at.ToString("HH:mm");
        }

        /// <summary>The number of the notification a device line announces.</summary>
        private static int Number(string line) => int.Parse(line.Substring(14, line.IndexOf(']') - 14));

        [Fact]
        public void Timers_ChargeAndHvac_RunAtTheirTime_AndNotify()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            device.Send("tab 2");
            device.ShowUntil("Button ChargeTimer: Set Timer", 10);

            // Both timers at the same minute: each runs all its own steps.
            DateTime when = NextMinute();
            // Both timers use the same minute, so neither may keep the other from running.
            string at = Schedule(device, "ChargeTimer", "85", when);
            string screen = device.ShowUntil("Button ChargeTimer: Reset", 10);
            Assert.Contains("Label ChargeTimerText: Starting Charging at " + at + " (85%)", screen);
            Schedule(device, "HVACTimer", "22.5", when);
            device.ShowUntil("Label HVACTimerText: (HVAC at " + at + " temp:22.5C)", 10);
            device.ShowUntil("Button HVACTimer: Del Timer", 10);

            string charged = "Charging at " + at + " (85%) successfull", heated = "(HVAC at " + at + " temp:22.5C) successfull";
            // The notification numbers show which timer finished later.
            int c = Number(device.WaitFor(charged, 100));
            int h = Number(device.WaitFor(heated, 100));
            var cs = server.Vehicle(vin)["data"]["charge_state"];
            Assert.Equal(85, (int)cs["charge_limit_soc"]);
            Assert.Equal("Charging", (string)cs["charging_state"]);
            device.ShowUntil("Button ChargeTimer: Set Timer", 10);
            var cl = server.Vehicle(vin)["data"]["climate_state"];
            Assert.Equal(22.5, (double)cl["driver_temp_setting"]);
            Assert.True((bool)cl["is_climate_on"]);

            // Each notification opens with its own message, the later one first.
            int from = device.LineCount;
            // Opening a notification posts a new one numbered after the highest so far. For
            // example, with c=3 and h=4, opening 4 gives notification 5 with the HVAC message, and
            // opening 3 then gives notification 6 with the charge message.
            device.Send("open " + Math.Max(c, h));
            device.WaitFor("[notification " + (Math.Max(c, h) + 1) + "] My Tesla Core: " + (c > h ? charged : heated), 5, from);
            device.Send("open " + Math.Min(c, h));
            device.WaitFor("[notification " + (Math.Max(c, h) + 2) + "] My Tesla Core: " + (c > h ? heated : charged), 5, from);
        }

        [Fact]
        public void Timer_IsCancelledByItsButton_AndFailsAfterSixRetries()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            string vin = device.SignInOnline(server);
            device.Send("tab 2");
            device.ShowUntil("Button HVACTimer: Set Timer", 10);

            // OK without turning the picker takes the time it shows.
            device.Send("tap ChargeTimer");
            // "Picker picker: " is 15 characters, so the rest is the time the picker shows.
            string shown = DeviceSession.Line(device.ShowUntil("Picker picker", 5), "Picker picker: ").Substring(15);
            device.Send("tap OK");
            device.ShowUntil("Label ChargeTimerText: Starting Charging at " + shown + " (", 10);
            // Tapping the button of a set timer cancels it and brings back Set Timer.
            device.Send("tap ChargeTimer");
            device.ShowUntil("Button ChargeTimer: Set Timer", 10);

            Schedule(device, "HVACTimer", "21");
            device.ShowUntil("Button HVACTimer: Del Timer", 10);
            device.Send("tap HVACTimer");
            device.ShowUntil("Button HVACTimer: Set Timer", 10);
            // The HVAC label must become empty, with the newline right after the colon.
            device.ShowUntil("Label HVACTimerText:\n", 10);

            // The car is out of reach: every wake answers "offline".
            DeviceSession.Post(server, "world/vehicles/" + server.Vehicle(vin)["id"] + "/offline");
            device.ShowUntil("Button Wakeup: Wakeup\n", 10);
            string at = Schedule(device, "ChargeTimer", "85");
            // This wait is longer than the 100 used for the successful timers, leaving room for
            // the retries before failure is reported.
            device.WaitFor("Charging at " + at + " (85%) failed (0)", 120);
            Assert.Equal("Stopped", (string)server.Vehicle(vin)["data"]["charge_state"]["charging_state"]);
        }
    }
}
