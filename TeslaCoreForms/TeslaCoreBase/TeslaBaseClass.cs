/*
 * Flattens the public properties of any derived object into one string dictionary through
 * reflection. Nested objects in speed_limit_mode, software_update or media_state are written into
 * the same dictionary after an upper-case header key. Properties named for the larger state blocks
 * are left out. The dictionary lives in _dict, so repeat calls and nested objects update shared
 * entries instead of starting fresh.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TeslaCoreForms.TeslaCoreBase
{
    /// <summary>
    /// A base class so that we can handle several response answers including state
    /// </summary>
    public class TeslaBaseClass : IToDict
    {
        /// <summary>
        /// Target dictionary, created lazily by ToDict() or handed in by a parent, and kept between
        /// calls.
        /// </summary>
        private Dictionary<string, string> _dict;

        /// <summary>
        /// A later property with the same label, such as a nested timestamp, replaces the earlier
        /// value.
        /// </summary>
        private void AddDictItem(string label, string value)
        {
            if (_dict.ContainsKey(label))
            {
                _dict[label] = value;
            }
            else
            {
                _dict.Add(label, value);
            }
        }

        /// <summary>
        /// Lets a parent pass its dictionary so this object adds its entries there.
        /// </summary>
        public Dictionary<string, string> ToDict(Dictionary<string, string> dict)
        {
            _dict = dict;
            return ToDict();
        }

        public Dictionary<string, string> ToDict()
        {
            PropertyInfo[] properties = GetType().GetProperties();

            if (_dict == null)
            {
                _dict = new Dictionary<string, string>();
            }

            foreach (PropertyInfo prop in properties)
            {
                string label = prop.Name;
                string value = "";
                object o = null;
                // Arrays are joined with commas, e.g. {"a","b","c"} gives "a,b,c"; a null array
                // gives "".
                if (prop.PropertyType == typeof(string[]))
                {
                    string[] val = (string[])prop.GetValue(this, null);
                    if (val != null)
                    {
                        for (int i = 0; i < val.Length; i++)
                        {
                            value += value == "" ? val[i] : "," + val[i];
                        }
                    }
                    AddDictItem(label, value);
                }
                else if (label == "timestamp")
                {
                    o = prop.GetValue(this, null);
                    value = o == null ? "" : o.ToString();
                    // A non-empty value goes through Toolbox.TimeStamp_ToDateTime and is stored as
                    // that DateTime's culture-dependent ToString.
                    if (!String.IsNullOrEmpty(value))
                    {
                        value = Toolbox.TimeStamp_ToDateTime(value).ToString();
                    }
                    AddDictItem(label, value);
                }
                else if (label == "speed_limit_mode" || label== "software_update" || label== "media_state")
                {
                    // The upper-case label is an empty header entry; a null nested object adds
                    // only the header.
                    AddDictItem(label.ToUpper(), "");
                     o = prop.GetValue(this, null);
                    ((TeslaBaseClass)o)?.ToDict(_dict);
                }
                else if (label != "gui_settings" && label != "vehicle_state" && label != "drive_state" && label != "climate_state" && label != "vehicle_config" && label != "charge_state")
                {
                    // Every other property, numbers and booleans included, is stored via ToString,
                    // with null stored as "".
                    o = prop.GetValue(this, null);
                    value = o == null ? "" : o.ToString();
                    AddDictItem(label, value);
                }
            }

            return _dict;
        }
    }
}
