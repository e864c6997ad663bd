/*
 * Schedules ISchedule jobs through Background and keeps each job's CancellationTokenSource
 * together with a description, so the job can be looked up or cancelled later. ScheduleTask with
 * an hour and minute turns a local clock time into a delay in milliseconds. Cancel unschedules the
 * job, removes it from the map and raises TaskCancelEvent.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using TeslaCoreForms.TeslaCoreBase;

namespace TeslaCoreForms.TeslaBase
{
    public class SchedulerService
    {
        private Dictionary<CancellationTokenSource, string> _timers;


        private static SchedulerService _instance = null;

        public Dictionary<CancellationTokenSource, string> Timers { get => _timers; }

        public static SchedulerService Instance
        {
            get
            {
                _instance = _instance ?? new SchedulerService();
                return _instance;
            }
        }
        private SchedulerService()
        {
            _timers = new Dictionary<CancellationTokenSource, string>();
        }

        public event TaskCancelEventHandler TaskCancelEvent;

        /// <summary>
        /// Returns false and raises no event for a source that is unknown or already cancelled.
        /// </summary>
        public bool Cancel(CancellationTokenSource cts)
        {
            if (Timers.ContainsKey(cts))
            {
                Background.Instance.UnSchedule(cts);
                Timers.Remove(cts);
                OnTaskCancelEvent(cts);
                return true;
            }
            return false;
        }

        public string GetMessage(CancellationTokenSource cts)
        {
            if (Timers.ContainsKey(cts))
                return Timers[cts];
            return "";
        }

        public bool IsValid(CancellationTokenSource cts)
        {
            if (Timers.ContainsKey(cts))
                return true;
            return false;
        }

        private void OnTaskCancelEvent(CancellationTokenSource cts)
        {
            TaskCancelEvent?.Invoke(this, cts);
        }

        private CancellationTokenSource ScheduleTask(int millis, string desc, ISchedule teslaschedule)
        {
            Background.Instance.Schedule(millis, teslaschedule);
            // Dictionary.Add throws if the same source is scheduled twice, and Background.Schedule
            // has already run by that point.
            _timers.Add(teslaschedule.CTS, desc);
            return teslaschedule.CTS;
        }

        public CancellationTokenSource ScheduleTask(int hour, int min, string desc, TeslaSchedule teslaschedule)
        {
            DateTime dt = DateTime.Now;
            // Times are counted in minutes since midnight, and the seconds of the current time are
            // ignored. Example: at 14:30 a target of 08:00 gives mi = 480 and ct = 870, so d =
            // (1440 - 870 + 480) * 60000 = 63,000,000 ms, which is 17.5 hours. A target equal to
            // the current minute is pushed a full day ahead.
            int mi = min + (hour * 60);
            int ct = dt.Minute + (dt.Hour * 60);
            int d = 0;
            if (mi <= ct)
            {
                d = ((24 * 60 - ct + mi) * 60000);
            }
            else
            {
                d = (mi - ct) * 60000;
            }
            return ScheduleTask(d, desc, teslaschedule);
        }
    }
}
