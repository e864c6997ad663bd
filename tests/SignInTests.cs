/*
 * Drives sign-in through a DeviceSession attached to an OwnerApiServer, then checks the screen
 * text and the stored UserData file. A password sign-in must fill the first tab from the server's
 * vehicle record, store the email and a token, and connect once. Bad credentials must raise an
 * alert and reopen the dialog, with nothing stored. A token is accepted only after the server has
 * checked it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using OwnerApi;
using Xunit;

namespace TeslaCoreForms.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// UserData keeps its email and token as Base64 of UTF-8 text, so each element is decoded
        /// before it is compared.
        /// </summary>
        private static string Decode(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));

        [Fact]
        public void SignIn_WithEmailAndPassword_StoresTokenAndFillsTops()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());

            string tops = device.SignIn(server.Email, server.Password);

            // The VIN parsed from the screen selects the server record whose display name and
            // state the labels must show.
            var v = server.Vehicle(DeviceSession.Vin(tops));
            Assert.Contains("Label Name: " + v["display_name"], tops);
            Assert.Contains("Label Status: " + v["state"], tops);
            var ud = XDocument.Load(Path.Combine(device.Documents, "UserData")).Root;
            Assert.Equal(server.Email, Decode(ud.Element("email").Value));
            Assert.StartsWith("qts-", Decode(ud.Element("token").Value));
            // Leaving the first tab and coming back must not reconnect: exactly one Connecting
            // toast line may appear in the whole output.
            device.Send("tab 1");
            device.Send("tab 0");
            Assert.Single(device.Output.Split('\n'), l => l == "[toast] Connecting...");
        }

        [Theory]
        [InlineData("owner@example.com", "wrong-password")]
        [InlineData("", "model3owner")]
        public void SignIn_WithBadCredentials_AlertsAndOpensTheDialogAgain(string email, string password)
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            device.ShowUntil("== LoginDialog ==", 20);
            // An empty email leaves the Loginname entry untouched, so the second case submits only
            // a password.
            if (email != "")
                device.Send("type Loginname " + email);
            device.Send("type Password " + password);
            device.Send("tap OK");

            string alert = device.ShowUntil("== alert: Login ==", 20);
            Assert.Contains("Username/Password or Acess Token incorrect - (Note: MFA is currently not supported)", alert);
            device.Send("tap OK");
            device.ShowUntil("== LoginDialog ==", 20);
            // A refused login must leave no UserData file behind.
            Assert.False(File.Exists(Path.Combine(device.Documents, "UserData")));
        }

        [Fact]
        public void SignIn_WithToken_IsCheckedOnline()
        {
            using var server = new OwnerApiServer(OwnerApiServer.DefaultDataFile, TextWriter.Null);
            using var device = new DeviceSession(server.Start());
            // A made-up token is rejected with an alert, then the server's own token is entered in
            // the reopened dialog.
            device.ShowUntil("== LoginDialog ==", 20);
            device.Send("tap UseToken");
            device.Send("type Token not-a-token");
            device.Send("tap OK");
            Assert.Contains("Acess Token invalid - (Note: MFA is currently not supported)", device.ShowUntil("== alert: Login ==", 20));
            device.Send("tap OK");

            device.ShowUntil("== LoginDialog ==", 20);
            device.Send("type Token " + server.Token);
            device.Send("tap OK");
            device.ShowUntil("Label Vin: 5YJ", 20);
            var ud = XDocument.Load(Path.Combine(device.Documents, "UserData")).Root;
            Assert.Equal(server.Token, Decode(ud.Element("token").Value));
            // A token sign-in stores the token and an empty email.
            Assert.Equal("", Decode(ud.Element("email").Value));
        }
    }
}
