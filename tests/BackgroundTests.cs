using System.IO;
using System.Threading;
using OwnerApi;
using Xunit;

namespace TeslaCoreForms.Tests
{
    public class BackgroundTests
    {
        /// <summary>
        /// One log line stands for one request, so the count only has to grow or stay the same; the
        /// lock is taken on the writer the server logs to.
        /// </summary>
        private static int Polls(StringWriter log)
        {
            lock (log)
                return log.ToString().Split('\n').Length;
        }

        [Fact]
        public void Background_PausesPolling_UnlessBackgroundPollingIsOn()
        {
            var log = new StringWriter();
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, log);
            using var device = new DeviceSession(server.Start());
            device.SignInOnline(server);

            device.Send("home");
            Thread.Sleep(3500); // a pass under way may still finish
            int paused = Polls(log);
            Thread.Sleep(7000);
            Assert.Equal(paused, Polls(log));

            device.Send("return");
            Thread.Sleep(7000);
            Assert.True(Polls(log) > paused);

            device.Send("tap Settings");
            device.ShowUntil("== LoginDialog ==", 5);
            // Ticks background polling, which the settings dialog saves when OK is tapped.
            device.Send("tap Polling");
            device.Send("tap OK");
            device.ShowUntil("== My Tesla Core ==", 10);
            device.Send("home");
            Thread.Sleep(3500);
            int background = Polls(log);
            Thread.Sleep(7000);
            Assert.True(Polls(log) > background);
        }
    }
}
