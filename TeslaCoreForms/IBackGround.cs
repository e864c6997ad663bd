/*
 * Contract for scheduling an ISchedule task with a millisecond count, and unscheduling by
 * CancellationTokenSource.
 */
using System.Threading;
using TeslaCoreForms.TeslaBase;

namespace TeslaCoreForms
{

    public interface IBackGround
    {
        void Schedule(int millis, ISchedule task);
        void UnSchedule(CancellationTokenSource toksource);
    }
}
