/*
 * Adds an extension that builds a query string from every name/value pair of a collection and
 * appends it to a URI, escaping each key and value.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace TeslaCoreForms.TeslaBase
{
    public static class ExtensionMethods
    {
        public static Uri AttachParameters(this Uri uri, NameValueCollection parameters)
        {
            var stringBuilder = new StringBuilder();
            // The separator is '?' for the first pair and '&' for each later one, so pairs a=1 and
            // b=2 give ?a=1&b=2.
            string str = "?";
            for (int i = 0; i < parameters.Count; i++)
            {
                stringBuilder.Append(str + Uri.EscapeDataString(parameters.AllKeys[i]) + "=" + Uri.EscapeDataString(parameters[i]));
                str = "&";
            }
            // With an empty collection nothing is appended and the same address comes back as a
            // new Uri.
            return new Uri(uri + stringBuilder.ToString());
        }
    }
}
