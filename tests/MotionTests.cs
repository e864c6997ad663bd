/*
 * Checks the motion warning with the phone in its default locale and again in a locale with
 * decimal commas. The app must read coordinates correctly in both.
 */
using System.IO;
using OwnerApi;
using Xunit;

namespace TeslaCoreForms.Tests
{
    public class MotionTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData("de_DE.UTF-8")] // a phone whose numbers use a decimal comma
        public void MotionWarning_NotifiesAndAlertsWhenTheCarMovesOverOneKm_AndTheNotificationOpens(string locale)
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start(), locale: locale);
            string vin = device.SignInOnline(server);
            device.Send("tab 2");
            device.ShowUntil("CheckBox WarnOnMove: [ ]", 10);
            // The warning is armed only after the wake answer, shown by the "Done" toast after
            // this line.
            int from = device.LineCount;
            device.Send("tap WarnOnMove");
            device.WaitFor("[toast] Done", 10, from); // the wake answer arms the warning

            var ds = server.Vehicle(vin)["data"]["drive_state"];
            double lat = (double)ds["latitude"] + 0.005; // about 560 m: not yet
            // The move body is written with the invariant culture, so the server always gets a
            // decimal point whatever the test machine's locale.
            DeviceSession.Post(server, "world/vehicles/" + server.Vehicle(vin)["id"] + "/move", "{\"latitude\":" + lat.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"speed\":20,\"shift_state\":\"D\",\"miles\":0.4}");
            device.Send("tab 0");
            // Waits for the header to show shift state D, proving the first move has been polled
            // before the test checks that no warning was given.
            device.ShowUntil("Chip headerspeed: D", 10);
            device.Send("tab 2");
            Assert.DoesNotContain("vehicle in motion", device.Output);

            // 0.015° in all is about 1.7 km at 111 km per degree, over the 1 km threshold.
            lat += 0.01;
            DeviceSession.Post(server, "world/vehicles/" + server.Vehicle(vin)["id"] + "/move", "{\"latitude\":" + lat.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"miles\":0.7}");
            device.WaitFor("[notification 0] My Tesla Core: Attention - vehicle in motion!", 10);
            Assert.Contains("Attention - vehicle in motion!", device.ShowUntil("== alert: Message ==", 10));
            device.Send("tap OK");
            // Dismissing the alert leaves the warning unticked again.
            device.ShowUntil("CheckBox WarnOnMove: [ ]", 10);

            // Opening the first notification is expected to lead to a second one with the same
            // text.
            device.Send("open 0");
            device.WaitFor("[notification 1] My Tesla Core: Attention - vehicle in motion!", 5);
        }
    }
}
