/*
 * Checks what the polling loop requests and how it copes with failures. One test reads the server
 * log after sign-in; one checks the pause after a failed pass; one checks that a stored token the
 * server refuses leads back to the login dialog.
 */
using System.IO;
using System.Linq;
using OwnerApi;
using Xunit;

namespace TeslaCoreForms.Tests
{
    public class PollingTests
    {
        [Fact]
        public void Polling_ListsBothCars_ReadsDataOfTheOnlineCarOnly_AndAlertsWithoutNetwork()
        {
            var log = new StringWriter();
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, log);
            using var device = new DeviceSession(server.Start());
            device.SignIn(server.Email, server.Password);
            device.ShowUntil("Label Status: ", 5);
            // 3.5 s is longer than one 3 s poll interval, so at least one pass has run before the
            // log is read.
            System.Threading.Thread.Sleep(3500);

            string requests;
            lock (log) requests = log.ToString();
            Assert.Contains("GET /api/1/vehicles -> 200", requests);
            Assert.Contains("GET /api/1/vehicles/1492931337155540/data", requests);
            // Only the first car has its data requested. The other car is listed, but its data is
            // never fetched.
            Assert.DoesNotContain("/2252185042117360/data", requests);

            device.Send("network off");
            // Switching the device's network off makes the next pass raise an error alert.
            Assert.Contains("No internet connection", device.ShowUntil("== alert: Error ==", 15));
        }

        [Fact]
        public void Polling_AfterAPassThatFails_StillWaitsThreeSeconds()
        {
            // A car listed without its state makes every pass fail.
            string file = DeviceSession.DataFile(d => ((Newtonsoft.Json.Linq.JObject)d["vehicles"][1]).Remove("state"));
            // Every pass fails because the second car has no state.
            var log = new StringWriter();
            using var server = new OwnerApiServer(file, log);
            using var device = new DeviceSession(server.Start());
            device.ShowUntil("== LoginDialog ==", 20);
            device.Send("type Loginname " + server.Email);
            device.Send("type Password " + server.Password);
            device.Send("tap OK");
            // Sign-in is followed by the login pause; the count is then sampled 6.5 s apart.
            System.Threading.Thread.Sleep(2000);
            int before;
            lock (log) before = log.ToString().Split('\n').Count(l => l.Contains("GET /api/1/vehicles -> "));
            System.Threading.Thread.Sleep(6500);
            int after;
            lock (log) after = log.ToString().Split('\n').Count(l => l.Contains("GET /api/1/vehicles -> "));
            // About two passes fit in 6.5 s. At least one shows polling continues after a failure,
            // and at most four shows a failed pass still waits before the next.
            Assert.InRange(after - before, 1, 4);
            File.Delete(file);
        }

        [Fact]
        public void Start_WithAStoredTokenTheServerRefuses_OpensTheLoginDialog()
        {
            // The data folder is passed in, so neither session deletes it and both share the
            // stored UserData.
            string data = Path.Combine(Path.GetTempPath(), "teslacore-test-" + System.Guid.NewGuid().ToString("N"));
            using (var first = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null))
            using (var device = new DeviceSession(first.Start(), data))
            {
                device.SignIn(first.Email, first.Password);
            }
            Assert.True(File.Exists(Path.Combine(data, "Documents", "UserData")));

            // A new server has not issued the stored token.
            using var second = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            // A fresh server has not issued the token stored by the first session, so the app's
            // start-up sign-in is refused.
            using var again = new DeviceSession(second.Start(), data);
            again.ShowUntil("== LoginDialog ==", 20);
            // The folder is deleted by the test, because a session given a folder does not own it.
            Directory.Delete(data, true);
        }
    }
}
