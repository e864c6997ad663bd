/*
 * Runs scheduled work after a delay while holding a partial wake lock, which keeps the CPU running
 * until the work ends even with the screen off. Schedule calls Init to take a counted hold on one
 * shared wake lock, then runs DoItAsync on the thread pool to wait out the interval and call the
 * schedule's Execute. Every way out of DoItAsync calls Release to drop that hold. The lock is
 * acquired when the count leaves zero and released when it returns to zero. Cancelling a
 * schedule's token source through UnSchedule ends its pending wait without running Execute.
 */
using Android.App;
using Android.OS;
using System;
using System.Threading;
using System.Threading.Tasks;
using TeslaCoreForms.TeslaBase;
using TeslaCoreForms.TeslaCoreBase;
using Xamarin.Essentials;

namespace TeslaCoreForms
{
    public class BackGroundAndroid : IBackGround
    {

        bool _isinitialized = false;
        PowerManager _powerManager;
        PowerManager.WakeLock _wakeLock;

        /// <summary>
        /// Number of outstanding holds. For two overlapping schedules it goes 0 to 1 (acquire), 1
        /// to 2, then 2 to 1 and 1 to 0 (release).
        /// </summary>
        int count;


        async public Task DoItAsync(ISchedule teslaschedule, TimeSpan interval)
        {
            // The delay watches the schedule's token, so a cancel makes the await below throw
            // TaskCanceledException instead of reaching Execute.
            Task task = Task.Delay(interval, teslaschedule.CTS.Token);

            try
            {
                await task;
                if (!task.IsCanceled)
                {
                    teslaschedule.Execute();
                   
                }
                    Release();

            }
            catch (TaskCanceledException)
            {
                //..ignore.. task is just canceled
                Release();
            }
            catch (Exception)
            {
                // A failed Execute still gives back its hold on the wake lock.
                Release();
                throw;
            }
        }

        void Release()
        {
            try
            {
                // Runs on completion, failure and cancellation, so each Init is matched by one
                // decrement. Init and Release may run on different threads at once.
                lock (this)
                {
                    count--;
                    if (count <= 0)
                    {
                        _wakeLock.Release();
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        void Init()
        {
            if (!_isinitialized)
            {
                _powerManager = (PowerManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.PowerService);
                // Created once and shared by every later schedule; only the counting below decides
                // when it is held.
                _wakeLock = _powerManager.NewWakeLock(WakeLockFlags.Partial, "MyTeslaCore");
                _isinitialized = true;
            }


            lock (this)
            {
                if(count == 0)
                {
                    _wakeLock.Acquire();
                }

                count++;
            }
        }


        public async void Schedule(int millis, ISchedule teslaschedule)
        {
            try
            {
                Init();

                await Task.Factory.StartNew(async () =>
                {
                    await DoItAsync(teslaschedule, TimeSpan.FromMilliseconds(millis));
                });

            }
            catch (Exception e)
            {
                e.ToString();
            }

        }

        public void UnSchedule(CancellationTokenSource toksource)
        {
            try
            {
                toksource.Cancel();
            }
            catch (Exception e)
            {
                LogManager.Instance.LogIt(this, e);
            }
        }

    }
}
