using System.Threading;

namespace TeslaCoreForms.TeslaBase
{
    /// <summary>
    /// A process-wide gate with a single slot. Every GET and POST in the app waits on it, so only
    /// one request to the service is in flight at a time.
    /// </summary>
    public class AsyncSemaphore
    {
        private SemaphoreSlim _semaphore;
        private static AsyncSemaphore _instance;

        public SemaphoreSlim Semaphore { get => _semaphore; }

        public static AsyncSemaphore Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Only the first of two racing callers stores its instance, so all share one gate.
                    Interlocked.CompareExchange(ref _instance, new AsyncSemaphore(), null);
                }
                return _instance;
            }
        }

        private AsyncSemaphore()
        {
            _semaphore = new SemaphoreSlim(1, 1);
        }
    }
}
