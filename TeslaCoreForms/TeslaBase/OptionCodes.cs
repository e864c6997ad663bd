/*
 * Loads a table of option codes and their descriptions once, then looks up comma-separated code
 * lists against it. init must run before Codes or CheckCodes are used, because the table stays
 * null until then.
 */
using System;
using System.Collections.Generic;


namespace TeslaCoreForms.TeslaBase
{
    public static class OptionCodes
    {
        private static Dictionary<string, string> _codes = null;
        public static Dictionary<string, string> Codes
        {
            get
            {
                return _codes;
            }
        }

        /// <summary>
        /// Returns one entry per code, in input order, with an empty string for unknown codes. A
        /// code listed twice makes Add throw. Splitting is on commas only, so "A, B" looks up " B"
        /// with its space.
        /// </summary>
        public static Dictionary<string, string> CheckCodes(string codes_tocheck)
        {
            Dictionary<string, string> res_dic = new Dictionary<string, string>();
            string[] codes_arr = codes_tocheck.Split(',');

            foreach (var item in codes_arr)
            {
                if (Codes.ContainsKey(item))
                {
                    res_dic.Add(item, Codes[item]);
                }
                else
                {
                    res_dic.Add(item, "");
                }
            }
            return res_dic;
        }
        /// <summary>
        /// Only the first call builds the table. Each line is cut on '|' and needs at least three
        /// fields: field 1 becomes the trimmed key and field 2 the trimmed text, so "|X1|Some
        /// text|" stores X1 -&gt; "Some text". For a duplicate key, the first one wins.
        /// </summary>
        public static void init(string content)
        {
            if (_codes == null)
            {
                _codes = new Dictionary<string, string>();
                string[] content_arr = content.Split('\n');
               
                    foreach (var item in content_arr)
                    {
                    string[] splitted_item =  item.Split('|');
                    if (splitted_item.Length < 3)
                    {
                        continue;
                    }
                    string key = splitted_item[1].Trim();
                    if (!_codes.ContainsKey(key))
                    {
                        _codes.Add(key, splitted_item[2].Trim());
                    }
                }
            }
        }
    }
}
