/*
 * Checks the helper rules behind the tabs and commands: clock text and minutes from decimal charge
 * hours, temperature conversion, query strings on the vehicle data URI, and VIN decoding.
 */
using System;
using System.Collections.Specialized;
using TeslaCoreForms.TeslaBase;
using TeslaCoreForms.TeslaCoreBase;
using Xunit;

namespace TeslaCoreForms.Tests
{
    /// <summary>Rules the tabs and commands rest on, through the first commit's own code.</summary>
    public class RulesTests
    {
        /// <summary>
        /// 2.25 h is 2 h 15 min, so 02:15 and 135 minutes. Text that does not parse gives 00:00 and
        /// 0.
        /// </summary>
        [Theory]
        [InlineData("2.25", "02:15", 135)]
        [InlineData("0.5", "00:30", 30)]
        [InlineData("not a number", "00:00", 0)]
        public void ChargeTime_HoursBecomeClockTextAndMinutes(string hours, string clock, int minutes)
        {
            Assert.Equal(clock, Toolbox.ConvertHours(hours));
            Assert.Equal(minutes, Toolbox.ToMinutes(hours));
        }

        [Fact]
        public void Temperatures_ConvertBothWays_RoundedToOneDecimal()
        {
            Assert.Equal(21.1, Toolbox.ConvertFahrenheitToCelcius(70));
            // 21.5 × 1.8 + 32 = 70.7.
            Assert.Equal(70.7, Toolbox.ConvertCelciusToFahrenheit(21.5));
        }

        [Fact]
        public void VehicleDataUri_GetsItsIdParameter()
        {
            var uri = new Uri("http://127.0.0.1/api/1/vehicles/7/data").AttachParameters(new NameValueCollection { { "ID", "7" }, { "x", "y" } });
            // Parameters are appended in the order they were added, joined by & after a single ?.
            Assert.Equal("http://127.0.0.1/api/1/vehicles/7/data?ID=7&x=y", uri.ToString());
        }

        [Fact]
        public void VinDecoder_ReadsModelMotorYearAndFactory_AndLeavesLowercaseUnknown()
        {
            // VINDecoder is a singleton, and each Decode replaces the result that ToDict reports.
            // The tenth character gives the year: K is 2019 and G is 2016.
            VINDecoder.Instance.Decode("5YJ3E1EB4KF123456");
            var d = VINDecoder.Instance.ToDict();
            Assert.Equal("Model 3", d["Car Type"]);
            Assert.Equal("2019", d["Model Year"]);
            Assert.Equal("USA Fremont, CA", d["Manufactured in"]);

            VINDecoder.Instance.Decode("5YJSA7E26GF654321");
            d = VINDecoder.Instance.ToDict();
            Assert.Equal("Model S", d["Car Type"]);
            Assert.Equal("True", d["AWD"]);
            Assert.Equal("2016", d["Model Year"]);

            // 'P' is 2023: I, O and Q are skipped. Motor F is dual performance.
            VINDecoder.Instance.Decode("7SAYGDEF1PF123456");
            d = VINDecoder.Instance.ToDict();
            Assert.Equal("Model Y", d["Car Type"]);
            Assert.Equal("True", d["AWD"]);
            Assert.Equal("2023", d["Model Year"]);

            // The same VIN in lowercase is not recognised, so the car type is "unknown".
            VINDecoder.Instance.Decode("5yjsa7e26gf654321");
            Assert.Equal("unknown", VINDecoder.Instance.ToDict()["Car Type"]);
        }
    }
}
