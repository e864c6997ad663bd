/*
 * Drives multi-step car commands through AsyncPostClient.ScheduleInstance. Execute loops, calling
 * a subclass's DoPhase to send the command for the current phase, and the answer event handler
 * either advances the phase or counts a retry. _pending links the two: DoPhase sends only when it
 * is false and sets it, the handler clears it, and Execute sleeps while it is set. When the run
 * ends, a notification reports success or the phase reached, and the token source is passed to
 * SchedulerService.
 */
using System;

namespace TeslaCoreForms.TeslaBase
{
    /// <summary>
    /// Runs a fixed sequence of car commands. Each phase sends one command, and the shared
    /// command-answer event moves to the next phase or counts a retry. One schedule runs at a
    /// time, so every answer it hears while running is its own.
    /// </summary>
    public class TeslaSchedule : ISchedule
    {
        /// <summary>
        /// A static lock shared by every schedule, so a second Execute waits until the first has
        /// finished.
        /// </summary>
        private static readonly object _running = new object();
        protected string _token;
        protected string _id;
        protected System.Threading.CancellationTokenSource _cts;
        protected int phase;
        protected int retry;
        protected bool _pending;

        protected int _maxphase;
        private string _message;

        public System.Threading.CancellationTokenSource CTS
        {
            get
            {
                return _cts;
            }
        }
            
        public TeslaSchedule(string token, string id, string message)
        {
            _token = token;
            _id = id;
            _message = message;

            _cts = new System.Threading.CancellationTokenSource();
        }

        /// <summary>
        /// A successful command answer, or a status answer showing the vehicle online, moves to the
        /// next phase and resets retries. Any other outcome of these two types adds a retry. Other
        /// answer types change neither, but _pending is still cleared, so the same command is sent
        /// again.
        /// </summary>
        private void ScheduleInstance_PostAsyncCommandEvent(object sender, CommandAnswer answer)
        {
            switch (answer.commandanswertype) {
                
                    case CommandAnswerType.commandanswer:

                        if (answer.result == true)
                        {
                            phase++;
                            retry = 0;
                        }
                        else
                        {
                            retry++;
                        }
                        break;
                    case CommandAnswerType.vehiclestatusanswer:
                        if (answer.vehicle != null && answer.vehicle.state == "online")
                        {
                            phase++;
                            retry = 0;
                        }
                        else
                        {
                            retry++;
                        }
                    break;


                }
            
            _pending = false;
        }

        public virtual void DoPhase()
        {
        }
        public void Execute()
        {
            System.Threading.Monitor.Enter(_running);
            // Hears the shared answer event only while it runs, and alone.
            AsyncPostClient.ScheduleInstance.PostAsyncCommandEvent += ScheduleInstance_PostAsyncCommandEvent;
            phase = 0;
            _pending = false;
            try
            {

                // Stops once every phase has succeeded, or after six failed answers with no
                // success between them. While an answer is pending, each wait is two seconds.
                while(phase < MaxPhase && retry < 6)
                {
                    DoPhase();
                    if (_pending)
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                }
            } 
            catch(Exception ex)
            {
                // The exception is logged and not rethrown, so the finally block still reports the
                // outcome.
                TeslaCoreForms.TeslaCoreBase.LogManager.Instance.LogIt(ToString(), ex);
            }
            finally
            {
                AsyncPostClient.ScheduleInstance.PostAsyncCommandEvent -= ScheduleInstance_PostAsyncCommandEvent;
                System.Threading.Monitor.Exit(_running);
                // phase counts the phases that succeeded. For example, "failed (1)" on an HVAC run
                // means the wake-up was confirmed but setting the temperature was not.
                if (phase < MaxPhase)
                {
                    TeslaCoreForms.TeslaCoreBase.MyNotification.Instance.ShowNotification($"{_message} failed ({phase})");
                }
                else
                {
                    TeslaCoreForms.TeslaCoreBase.MyNotification.Instance.ShowNotification($"{_message} successfull");
                }
                // Once the run is over, hands this schedule's own token source to
                // SchedulerService's Cancel.
                SchedulerService.Instance.Cancel(CTS);
            }
        }

        public int MaxPhase
        {
            get => _maxphase;
        }
    }
    public class HVACSchedule : TeslaSchedule
    {
        private double _temp;

        public HVACSchedule(string token, string id, double temp, string message) : base(token, id, message)
        {
            _temp = temp;
            // Matches the three phases in DoPhase; Execute counts the run a success once phase
            // reaches this value.
            _maxphase = 3;
        }

        /// <summary>
        /// Phases 0, 1 and 2 wake the car, set the temperature to _temp, and start the HVAC. Only
        /// the branch for the current phase runs, and nothing is sent while an answer is pending.
        /// </summary>
        public override void DoPhase()
        {
            {
                if (!_pending)
                {
                    if (phase == 0)
                    {
                        _pending = true;
                        AsyncPostClient.ScheduleInstance.Wakeup(_token, _id);
                    }

                    if (phase == 1)
                    {
                        _pending = true;
                        AsyncPostClient.ScheduleInstance.SetTemperature(_token, _id, _temp);
                    }

                    if (phase == 2)
                    {
                        _pending = true;
                        AsyncPostClient.ScheduleInstance.HVACStart(_token, _id);
                    }
                }

            }
                }
            }
    public class CHARGESchedule : TeslaSchedule
    {
        private int _limit;

        public CHARGESchedule(string token, string id, int limit, string msg) : base(token, id, msg)
        {
            _limit = limit;
            _maxphase = 3;
        }
        /// <summary>
        /// Follows the same three-phase pattern as HVACSchedule: wake the car, set the charge limit
        /// to _limit, then start charging.
        /// </summary>
        public override void DoPhase()
        {
            {
                if (!_pending)
                {
                    if (phase == 0)
                    {
                        _pending = true;
                        AsyncPostClient.ScheduleInstance.Wakeup(_token, _id);
                    }

                    if (phase == 1)
                    {
                        _pending = true;
                        AsyncPostClient.ScheduleInstance.SetChargeLimit(_token, _id, _limit);
                    }

                    if (phase == 2)
                    {
                        _pending = true;
                        AsyncPostClient.ScheduleInstance.StartCharging(_token, _id);
                    }
                }

            }
        }
    }
    
}
