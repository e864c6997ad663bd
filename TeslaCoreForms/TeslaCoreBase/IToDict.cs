/*
 * Contract for types that expose their data as a string-to-string dictionary.
 */
using System.Collections.Generic;

namespace TeslaCoreForms.TeslaCoreBase
{
    public interface IToDict
    {
        Dictionary<string, string> ToDict();
    }
}
