/*
 * Starts a device session with no server and no stored login, and checks that the login dialog
 * opens first. Cancelling the dialog must leave the main page with five tabs, the first one
 * selected, and a Settings toolbar item.
 */
using Xunit;

namespace TeslaCoreForms.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsFiveTabsAndSettings_AndOpensLoginWithoutStoredLogin()
        {
            using var device = new DeviceSession();
            string screen = device.ShowUntil("== LoginDialog ==", 20);
            Assert.Contains("Entry Loginname", screen);

            device.Send("tap Cancel");
            string tops = device.ShowUntil("tabs:", 10);
            Assert.Contains("tabs: [0*] My Tesla Core  [1] Battery  [2] Command  [3] API RawData  [4] Vehicle", tops);
            Assert.Contains("toolbar: [Settings]", tops);
        }
    }
}
