/*
 * Runs the app's endless polling loop. Each pass checks connectivity and login, refreshes the
 * vehicle list, fetches data for each online vehicle, and then signals subscribers through events.
 * Passes are spaced by wait(), which keeps them at least 3 seconds apart by blocking the thread
 * with Thread.Sleep. In BackgroundMode with background polling switched off, the loop skips all
 * work but keeps waiting. LoginRequiredEvent fires on a failed login, and MessageEvent fires when
 * there is no connection.
 */
using System;
using System.Threading.Tasks;
using TeslaCoreForms.TeslaCoreBase;

namespace TeslaCoreForms.TeslaBase
{
    public class Dispatcher
    {
        /// <summary>
        /// Starts as DateTime.MinValue, so the first wait() does not sleep and logs a very large
        /// elapsed time.
        /// </summary>
        private DateTime _lastpolling;
        public event DispatcherRefresh DispatcherRefreshEvent;
        public event LoginRequired LoginRequiredEvent;
        public event MessageEventHandler MessageEvent;
        /// <summary>
        /// Set from outside; it only matters together with OptionsManager.BackgroundPolling.
        /// </summary>
        private Boolean _backgroundmode;

        public Boolean BackgroundMode
        {
            get { return _backgroundmode; }
            set { _backgroundmode = value; }
        }

        
        private static Dispatcher _instance;

        private Dispatcher()
        {
        }

        public static Dispatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Dispatcher();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Sleeps out the rest of a 3000 ms period. If 1200 ms have passed since the last wait, it
        /// sleeps 1800 ms; at 3000 ms or more it sleeps nothing and logs the elapsed time as a
        /// performance entry.
        /// </summary>
        private void wait()
        {
            var now = DateTime.Now;
            TimeSpan tp = now - _lastpolling;
            if (tp.TotalMilliseconds < 3000)
            {
                int delay = 3000 - (int)tp.TotalMilliseconds;
                System.Threading.Thread.Sleep(delay);
            } else
            {
                LogManager.Instance.LogIt(LogClass.performance, "Dispatcher", tp.TotalMilliseconds.ToString () +" ms");
            }
            // Taken after the sleep, so the next pass is measured from when this wait returned.
            _lastpolling = DateTime.Now;

        }

        /// <summary>
        /// This never returns. Exceptions are logged and the loop carries on after the usual pause.
        /// </summary>
        public async Task<bool> DoPollWork()
        {
            while (true)
            {
                try
                {
                    // Background mode alone does not stop polling; a pass is skipped only when
                    // background polling is also disabled.
                    if (BackgroundMode)
                    {
                        if (!OptionsManager.BackgroundPolling)
                        {
                            wait();
                            continue;
                        }
                    }
                    if (LoginManager.Instance.HasInternetConnection())
                    {
                        if (LoginManager.Instance.Login())
                        {
                            // If the vehicle list cannot be fetched, no data is read and no
                            // refresh event fires for this pass.
                            if (await TeslaApi.Instance.VehiclesAsync())
                            {
                                Record.Instance.FootPrint();
                                foreach (var vehicle in VehicleManager.Instance.Vehicle_List)
                                {
                                    // If no vehicle is current yet, the first vehicle enumerated
                                    // becomes the current one.
                                    if (VehicleManager.Instance.CurrentVehicleID == null)
                                    {
                                        VehicleManager.Instance.SetCurrentVehicle(vehicle.Key);
                                    }
                                    // Offline vehicles are skipped, so no data request is made
                                    // that would need the car awake.
                                    if (VehicleManager.Instance.IsOnline(vehicle.Key))
                                    {
                                        if (await TeslaApi.Instance.VehicleDataAsync(vehicle.Key))
                                        {
                                            // Movement is checked only after the new data was
                                            // stored, and only for the current vehicle, whose
                                            // position armed the warning.
                                            if (vehicle.Key == VehicleManager.Instance.CurrentVehicleID)
                                                WarningsManager.Instance.HasMoved(VehicleManager.Instance.VehicleDatas[vehicle.Key].drive_state);
                                        }
                                    }
                                }
                                // und auf redraw triggern
                                if (Dispatcher.Instance.DispatcherRefreshEvent != null)
                                {
                                    // The refresh event fires once per pass, after every vehicle
                                    // was read, so a changed value stays marked until the next pass.
                                    Dispatcher.Instance.DispatcherRefreshEvent(this);
                                }
                            }
                        }
                        else
                        {
                            // Raised on every pass while login fails, with a wait of at least 3
                            // seconds between attempts.
                            if (Dispatcher.Instance.LoginRequiredEvent != null)
                            {
                                Dispatcher.Instance.LoginRequiredEvent(this);
                            }
                        }
                    }
                    else
                    {
                        if (Dispatcher.Instance.MessageEvent != null)
                        {
                            // Repeats on every pass for as long as the connection check fails.
                            Dispatcher.Instance.MessageEvent(this, "Error", "No internet connection");
                        }
                    }
                    wait();
                }
                catch (Exception e)
                {
                    // The pause after an exception uses the same 3-second spacing, so a recurring
                    // error is logged at most once every 3 seconds.
                    LogManager.Instance.LogIt("Dispatcher", e);
                    wait();
                }
            }
        }
    }

}
