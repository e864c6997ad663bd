/*
 * Categories for log entries: exceptions, logic, unexpected events and performance.
 */
using Xamarin.Essentials;

namespace TeslaCoreForms.TeslaCoreBase
{
    public enum LogClass
    {
        exception,
        logic,
        unexpected,
        performance
    }
}
