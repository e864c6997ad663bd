/*
 * User preferences: the nullable flags can hold null for a setting never chosen, while usemetrics
 * and hidebar_if_landscape default to false.
 */
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace TeslaCoreForms.TeslaCoreBase
{
    public class UserOptions
    {
        public bool? background_polling { get; set; }
        public bool? usecelcius { get; set; }
        public bool usemetrics { get ; set; }
        public bool hidebar_if_landscape { get; set; }
        public bool? usetoken { get; set;  }
        public bool? chinalocation { get; set; }
    }
}
