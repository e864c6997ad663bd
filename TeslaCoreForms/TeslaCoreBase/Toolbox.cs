/*
 * Formats and converts vehicle values for display. It parses numeric strings with en-US rules,
 * turns miles into kilometres and Celsius into Fahrenheit according to the OptionsManager flags
 * UseMetrics and UseCelcius, and renders decimal hours as clock text or as minutes. The string
 * overloads parse their input and then delegate to the numeric ones, and the label builders
 * ConvertSpeed, ConvertMilage and ConvertTemp are built on top of those. The converters catch
 * exceptions, log them through LogManager under "Toolbox" and return a neutral value such as 0 or
 * "00:00", so bad input shows up as zero instead of failing. The timestamp, HTML and date-string
 * helpers have no such catch and pass errors to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TeslaCoreForms.TeslaBase;

namespace TeslaCoreForms.TeslaCoreBase
{
    public static class Toolbox
    {
        public static string AppName
        {
            get
            {
                return "My Tesla Core";
            }
        }
        /// <summary>
        /// Reads the string as whole milliseconds since the Unix epoch and adds them to that
        /// instant, giving an unspecified DateTimeKind. For example, "1000" gives one second past
        /// the epoch and null gives the epoch itself. Non-numeric text throws, because nothing here
        /// catches it.
        /// </summary>
        public static DateTime TimeStamp_ToDateTime(string timestamp)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return dt.AddMilliseconds(Convert.ToInt64(timestamp));
        }
        /// <summary>
        /// Unit suffix that ConvertTemp appends; it reads the same UseCelcius flag as
        /// ConvertCelcius, so the number and the label agree.
        /// </summary>
        public static string GetTemperatureLabel()
        {
            if (OptionsManager.UseCelcius)
                return "°C";
            return "°F";
        }
        /// <summary>
        /// Exact match on the current culture name, so only en-US counts, not other English or
        /// other US cultures.
        /// </summary>
        public static bool IsUSA()
        {
            return CultureInfo.CurrentCulture.Name == "en-US";
        }
        /// <summary>
        /// Returns kilometres when UseMetrics is set and the unchanged miles otherwise, rounded to
        /// two places either way; 10 miles gives 16.09 km.
        /// </summary>
        public static double ConvertMiles(double miles)
        {
            try
            {
                if (OptionsManager.UseMetrics)
                    return Math.Round(1.60934 * miles, 2);
                return Math.Round(miles, 2);
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return 0;
            }

        }
        /// <summary>
        /// Parses with en-US rules, so a dot is the decimal separator on any device; null parses to
        /// 0, and text that can't be parsed is logged and yields 0.
        /// </summary>
        public static double ConvertMiles(string value)
        {
            try
            {
                return ConvertMiles(Convert.ToDouble(value, new System.Globalization.CultureInfo("en-US")));
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return 0;
            }
        }
        /// <summary>
        /// Rounds to one decimal: 212 gives 100 and 98.6 gives 37.
        /// </summary>
        public static double ConvertFahrenheitToCelcius(double value)
        {
            try
            {
                return Math.Round((value - 32) / 1.8, 1);
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return 0;
            }

        }
        /// <summary>
        /// Inverse of the method above, also rounded to one decimal: 21.5 gives 70.7.
        /// </summary>
        public static double ConvertCelciusToFahrenheit(double value)
        {
            try
            {
                return Math.Round((value * 1.8) + 32, 1);
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return 0;
            }
        }
        /// <summary>
        /// Treats the input as Celsius. With UseCelcius off it converts, so "20" becomes 68;
        /// otherwise it only rounds to one decimal.
        /// </summary>
        public static double ConvertCelcius(string value)
        {
            try
            {
                double dvalue = Convert.ToDouble(value, new System.Globalization.CultureInfo("en-US"));
                if (!OptionsManager.UseCelcius)
                    return ConvertCelciusToFahrenheit(dvalue);
                return Math.Round(dvalue, 1);
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return 0;
            }
        }

        /// <summary>
        /// Turns decimal hours into zero-padded hours and minutes: "1.5" gives "01:30" and "0.25"
        /// gives "00:15". Minutes use Math.Round's default round-half-to-even rule, and hour counts
        /// above 99 print with more digits.
        /// </summary>
        public static string ConvertHours(string value)
        {
            try
            {
                decimal hours = Convert.ToDecimal(value, new System.Globalization.CultureInfo("en-US"));
                int hrs = (int)hours;

                // Rounding can give 60 minutes, e.g. 1.999 hours, which carry into the hour: "02:00".
                int mins = (int)Math.Round((hours - hrs) * 60, 0);
                if (mins == 60)
                {
                    hrs++;
                    mins = 0;
                }

                return hrs.ToString("00") + ":" + mins.ToString("00");
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return "00:00";
            }
        }
        public static string ProjectedEndTime(string value)
        {
            try
            {
                // ToMinutes catches its own parse errors and returns 0, so input that can't be
                // parsed yields the current time here rather than the "00:00" fallback.
                int minutes = ToMinutes(value);

                DateTime end = DateTime.Now.AddMinutes(minutes);

                // Uses the short time pattern of the device culture, so the text follows the local
                // 24-hour or AM/PM style.
                return end.ToString("t", CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return "00:00";
            }
        }
        /// <summary>
        /// Same split as ConvertHours, but it sums the parts, so no carry is needed: "1.75" gives
        /// 60 + 45 = 105, and "1.999" gives 60 + 60 = 120.
        /// </summary>
        public static int ToMinutes(string value)
        {
            try
            {
                decimal hours = Convert.ToDecimal(value, new System.Globalization.CultureInfo("en-US"));
                int hrs = (int)hours;

                int mins = (int)Math.Round((hours - hrs) * 60, 0);

                return mins + (hrs * 60);
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return 0;
            }
        }
        /// <summary>
        /// Rounds the converted value to a whole number before adding the unit: "60" with
        /// UseMetrics gives 96.56 and then "97 kmh".
        /// </summary>
        public static string ConvertSpeed(string value)
        {
            double miles = Math.Round(Toolbox.ConvertMiles(value), 0);
            if (OptionsManager.UseMetrics)
                return miles.ToString() + " kmh";
            return miles.ToString() + " mph";
        }

        /// <summary>
        /// The "n" format adds group separators and two decimals in the current culture: "1234.5"
        /// with UseMetrics gives 1986.73, shown as "1,986.73 km" under en-US.
        /// </summary>
        public static string ConvertMilage(string value)
        {
            double miles = Toolbox.ConvertMiles(value);
            if (OptionsManager.UseMetrics)
                return miles.ToString("n") + " km";
            return miles.ToString("n") + " miles";
        }
        /// <summary>
        /// Unlike the string overload, this uses plain ToString, so there are no group separators
        /// and no fixed number of decimals.
        /// </summary>
        public static string ConvertMilage(double miles)
        {
            double dmiles = Toolbox.ConvertMiles(miles);
            if (OptionsManager.UseMetrics)
                return dmiles.ToString() + " km";
            return dmiles.ToString() + " miles";
        }
        /// <summary>
        /// Joins the converted number and its matching unit; "20" with Fahrenheit selected gives
        /// "68°F".
        /// </summary>
        public static string ConvertTemp(string value)
        {
            return Toolbox.ConvertCelcius(value).ToString() + GetTemperatureLabel();
        }
        /// <summary>
        /// Parses integers only: text with a decimal part such as "2.5" is logged and gives 0, as
        /// does any other failure; null gives 0 without logging.
        /// </summary>
        public static int ConvertToInt(string value)
        {
            int res = 0;
            try
            {
                res = Convert.ToInt32(value, new System.Globalization.CultureInfo("en-US"));
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
            }
            return res;
        }
        /// <summary>
        /// Decimal counterpart of ConvertToInt with the same en-US parsing; failures are logged and
        /// give 0.
        /// </summary>
        public static decimal ConvertToDec(string value)
        {
            try
            {
                return Convert.ToDecimal(value, new System.Globalization.CultureInfo("en-US"));
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return 0.0M;
            }
        }
        /// <summary>
        /// Double counterpart with the same en-US parsing; null parses to 0 without logging.
        /// </summary>
        public static double ConvertToDouble(string value)
        {
            try
            {
                return Convert.ToDouble(value, new System.Globalization.CultureInfo("en-US"));
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt($"Toolbox", ex);
                return 0.0;
            }
        }
        /// <summary>
        /// Builds a two-column table of each key and value, both HTML-escaped.
        /// </summary>
        public static string ToHtml(Dictionary<string, string> dict)
        {
            string html = "";
            html += "<!DOCTYPE html>";
            html += System.Environment.NewLine;
            html += "<html lang=\"en\">";
            html += System.Environment.NewLine;
            html += "<head>";
            html += System.Environment.NewLine;
            html += "<meta charset=\"utf-8\">";
            html += System.Environment.NewLine;
            html += "<title>TeslaCore API Dump</title>";
            html += System.Environment.NewLine;
            html += "</head>";
            html += System.Environment.NewLine;
            html += "<body>";
            html += System.Environment.NewLine;

            html += "<table>";
            html += System.Environment.NewLine;
            // A null dictionary throws here, since nothing catches it; an empty one yields an
            // empty table. Rows follow the dictionary's enumeration order.
            foreach (var kvp in dict)
            {
                // Both cells use th, and no newline follows </tr>, so all rows run together on one
                // line until the single newline after the loop.
                html += "<tr>";
                html += System.Environment.NewLine;
                html += "<th>";
                html += System.Net.WebUtility.HtmlEncode(kvp.Key);
                html += "</th>";
                html += System.Environment.NewLine;
                html += "<th>";
                html += System.Net.WebUtility.HtmlEncode(kvp.Value);
                html += "</th>";
                html += System.Environment.NewLine;
                html += "</tr>";
            }
            html += System.Environment.NewLine;

            html += "</table>";
            html += System.Environment.NewLine;
            html += "</body>";
            html += System.Environment.NewLine;
            html += "</html>";

            return html;
        }

        /// <summary>
        /// Exact inverse of DateTime_ToString; input in any other layout throws FormatException,
        /// which is not caught here.
        /// </summary>
        public static DateTime StringTo_DateTime(string datetime_string)
        {
            return DateTime.ParseExact(datetime_string, "yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// The invariant culture keeps the digits and separators the same on every device, and the
        /// underscores and hyphens keep the text free of colons and spaces.
        /// </summary>
        public static string DateTime_ToString(DateTime datetime)
        {
            return datetime.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
        }
    }
}
