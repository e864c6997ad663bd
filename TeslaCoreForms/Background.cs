/*
 * Passes scheduling requests to the platform's IBackGround implementation through a lazily created
 * singleton. DependencyService resolves that implementation on every call.
 */
using System.Threading;
using TeslaCoreForms.TeslaBase;
using Xamarin.Forms;

namespace TeslaCoreForms
{
    public class Background
    {
        static Background _instance;

        public static Background Instance
        {
            get
            {
                if(_instance==null)
                {
                    _instance = new Background();
                }

                return _instance;
            }
        }

        Background()
        {
        }

        /// <summary>
        /// The delay in milliseconds and the task are passed to the platform implementation
        /// unchanged.
        /// </summary>
        public void Schedule(int millis, ISchedule task)
        {
            DependencyService.Get<IBackGround>().Schedule(millis, task);

        }

        /// <summary>
        /// The token source passed in identifies which scheduled work to cancel.
        /// </summary>
        public void UnSchedule(CancellationTokenSource cts)
        {
            DependencyService.Get<IBackGround>().UnSchedule(cts);
        }
    }
}
