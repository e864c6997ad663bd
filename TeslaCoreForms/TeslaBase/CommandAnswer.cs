/*
 * Groups a command answer's type, a boolean result and the related vehicle into one data object.
 */
using TeslaCoreForms.TeslaCoreBase;

namespace TeslaCoreForms.TeslaBase
{
    public class CommandAnswer
    {
        public CommandAnswerType commandanswertype{get;set;}
        public bool result{get;set;}
        public Vehicle vehicle{get;set;}
    }
}
