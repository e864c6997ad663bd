/*
 * Collects periodic vehicle snapshots and estimates battery health from them for each vehicle id.
 * The constructor loads the saved traces, groups them by id, records the first and last timestamp
 * for each id and runs CalcBattery for each id. FootPrint later adds one snapshot per vehicle at
 * most every three minutes and repeats those steps. CalcBattery turns the snapshots into a
 * projected range at 100 percent and matches it against per-model range tables to pick a pack and
 * compute degradation. The Battery* and ProjectedFull properties return those results for
 * VehicleManager's current vehicle, or 0 when there are none.
 */
using System;
using System.Collections.Generic;
using TeslaCoreForms.TeslaCoreBase;


namespace TeslaCoreForms.TeslaBase
{
    public class Record
    {
        private static Record _instance = null;

        private int[] m3cap = { 46, 50, 62, 74, 74 };
        /// <summary>
        /// These arrays are parallel: index k of a range table pairs with index k of the model-name
        /// table for the same line. Each range table is ascending, so the first entry that fits is
        /// the smallest pack.
        /// </summary>
        private int[] m3epa = { 220, 240, 264, 310, 325 };
        private int[] msepa = { 208, 230, 253, 265, 270, 294, 335 };
        private int[] mxepa = { 200, 238, 257, 325 };
        private string[] msmodel = { "S60", "S70", "S85D", "P85", "S85", "S90D", "S100" };
        private string[] m3model = { "SR", "SR+", "MR", "LR AWD", "LR RWD" };
        private string[] mxmodel = { "X60D", "X75D", "X90D", "X100D" };

        /// <summary>
        /// Together with _firstcalled, this gates FootPrint. The first call always records; later
        /// calls record only after 180000 ms, that is three minutes.
        /// </summary>
        private DateTime _lastcalled = DateTime.Now;
        private bool _firstcalled = true;
        /// <summary>
        /// One flag shared by all vehicles. Once any vehicle reaches the table lookup, BatteryModel
        /// stops triggering calculations for vehicles that still have no model.
        /// </summary>
        private bool _calcdone = false;

        /// <summary>
        /// _tlist holds every trace in load order and is the list that gets saved. _clist holds the
        /// same traces grouped by vehicle id.
        /// </summary>
        private List<Trace> _tlist;
        private Dictionary<string, List<Trace>> _clist;
        private Dictionary<string, DateTime> _firsttrace;
        private Dictionary<string, DateTime> _lasttrace;
        private Dictionary<string, int> _batterynew = new Dictionary<string, int>();
        private Dictionary<string, int> _batterycurrent = new Dictionary<string, int>();
        private Dictionary<string, string> _batterymodel = new Dictionary<string, string>();
        private Dictionary<string, double> _batterydegradation = new Dictionary<string, double>();
        private Dictionary<string, double> _projectedfull = new Dictionary<string, double>();

        public static Record Instance
        {
            get
            {
                _instance = _instance ?? new Record();
                return _instance;
            }
        }

        public int BatteryNew
        {
            get
            {
                if (VehicleManager.Instance.CurrentVehicleID != null && _batterynew.ContainsKey(VehicleManager.Instance.CurrentVehicleID))
                    return _batterynew[VehicleManager.Instance.CurrentVehicleID];
                return 0;
            }
        }
        public int BatteryCurrent
        {
            get
            {
                if (VehicleManager.Instance.CurrentVehicleID != null && _batterycurrent.ContainsKey(VehicleManager.Instance.CurrentVehicleID))
                    return _batterycurrent[VehicleManager.Instance.CurrentVehicleID];
                return 0;
            }
        }
        public string BatteryModel
        {
            get
            {
                if (VehicleManager.Instance.CurrentVehicleID != null && _batterymodel.ContainsKey(VehicleManager.Instance.CurrentVehicleID))
                    return _batterymodel[VehicleManager.Instance.CurrentVehicleID];
                // A missing model triggers one calculation, but this call still returns the
                // placeholder text. A computed model appears on the next read.
                if (!_calcdone && VehicleManager.Instance.CurrentVehicleID != null)
                    CalcBattery(VehicleManager.Instance.CurrentVehicleID);

                return "insufficient data";

            }
        }
        public double BatteryDegradation
        {
            get
            {

                if (VehicleManager.Instance.CurrentVehicleID != null && _batterydegradation.ContainsKey(VehicleManager.Instance.CurrentVehicleID))
                    return _batterydegradation[VehicleManager.Instance.CurrentVehicleID];
                return 0;
            }
        }

        public double ProjectedFull
        {
            get
            {
                if (VehicleManager.Instance.CurrentVehicleID != null && _projectedfull.ContainsKey(VehicleManager.Instance.CurrentVehicleID))
                    return _projectedfull[VehicleManager.Instance.CurrentVehicleID];
                return 0;
            }
        }

        public Dictionary<string, List<Trace>> CList
        {
            get
            {
                _clist = _clist ?? new Dictionary<string, List<Trace>>();
                return _clist;
            }
        }
        public Dictionary<string, DateTime> FirstTrace
        {
            get
            {
                _firsttrace = _firsttrace ?? new Dictionary<string, DateTime>();
                return _firsttrace;
            }
        }
        public Dictionary<string, DateTime> LastTrace
        {
            get
            {
                _lasttrace = _lasttrace ?? new Dictionary<string, DateTime>();
                return _lasttrace;
            }
        }

        /// <summary>
        /// Gives the whole number of days between the first and last trace of the id, rounded. It
        /// is 0 when the id has no traces.
        /// </summary>
        public double SpanDays(string id)
        {
            if (LastTrace.ContainsKey(id) && FirstTrace.ContainsKey(id))
                return Math.Round((LastTrace[id] - FirstTrace[id]).TotalDays, 0);
            return 0;
        }

        /// <summary>
        /// Averages range per percent of charge over the qualifying snapshots. Example: snapshots
        /// at 80% with 200 range and at 60% with 150 range give 350 / 140 * 100 = 250. For a Model
        /// 3 the table walk passes 220 and 240, since 225 and 245 are both below 250, and stops at
        /// 264. The new value is then 264, the model is MR, and degradation is 100 - 250 / 264 *
        /// 100 = 5.3. Exceptions are logged.
        /// </summary>
        public void CalcBattery(string id)
        {
            double totallevel = 0;
            double totalrange = 0;
            double fullrange = 0;


            try
            {

                if (CList.ContainsKey(id))
                {
                    int num = CList[id].Count;
                    if (num > 0)
                    {
                        int i = 0;
                        double previousOdo = 0;
                        // Walks from the newest trace to the oldest. A snapshot counts only at 50%
                        // charge or more and only when its odometer differs from the last counted
                        // one, so repeated readings at the same odometer are counted once.
                        for (int j = num - 1; j >= 0; j--)
                        {
                            Trace t = CList[id][j];

                            if (t.battery_level >= 50 && Math.Abs(previousOdo - t.odometer) > 0)
                            {
                                previousOdo = t.odometer;

                                totallevel = totallevel + t.battery_level;
                                totalrange = totalrange + t.battery_range;
                                i++;
                            }

                        }

                        if (totallevel > 0)
                        {
                            // The range-per-percent ratio is scaled by 100 to project the range at
                            // full charge.
                            fullrange = totalrange / totallevel;
                            fullrange = fullrange * 100;

                            if (_projectedfull.ContainsKey(id))
                                _projectedfull[id] = Math.Round(fullrange, 2);
                            else
                                _projectedfull.Add(id, Math.Round(fullrange, 2));
                        }

                        // With no qualifying snapshot, fullrange stays 0. The current value is
                        // then stored as 0 and degradation below is left unchanged.
                        if (_batterycurrent.ContainsKey(id))
                            _batterycurrent[id] = Convert.ToInt32(fullrange);
                        else
                            _batterycurrent.Add(id, Convert.ToInt32(fullrange));

                        // When more than one model check matches, the later assignment wins. For a
                        // vehicle that matches none, no table is chosen, and the new value and
                        // model keep whatever they held before.
                        int[] epatable = null;
                        string[] modeltable = null;
                        if (VehicleManager.Instance.IsModel3(id))
                        {
                            epatable = m3epa;
                            modeltable = m3model;
                        }
                        if (VehicleManager.Instance.IsModelS(id))
                        {
                            epatable = msepa;
                            modeltable = msmodel;
                        }
                        if (VehicleManager.Instance.IsModelX(id))
                        {
                            epatable = mxepa;
                            modeltable = mxmodel;
                        }

                        if (epatable != null && modeltable != null)
                        {
                            for (int k = 0; k < epatable.Length; k++)
                            {
                                _calcdone = true;
                                // The +5 margin lets a reading slightly above a table entry still
                                // map to that entry. A reading above every entry plus 5 sets
                                // nothing.
                                if (_batterycurrent[id] <= (epatable[k] + 5))
                                {
                                    if (_batterynew.ContainsKey(id))
                                        _batterynew[id] = epatable[k];
                                    else
                                        _batterynew.Add(id, epatable[k]);

                                    if (_batterymodel.ContainsKey(id))
                                        _batterymodel[id] = modeltable[k];
                                    else
                                        _batterymodel.Add(id, modeltable[k]);

                                    break;
                                }

                            }
                        }

                        // Both values must be non-zero, which also prevents division by zero.
                        // Degradation comes out negative when the current value lies within the +5
                        // margin above the matched entry.
                        if (_batterynew.ContainsKey(id) && _batterynew[id] != 0 && _batterycurrent.ContainsKey(id) && _batterycurrent[id] != 0)
                        {
                            double degradation = Math.Round((100 - ((double)_batterycurrent[id] / Convert.ToDouble(_batterynew[id]) * 100)), 2);

                            if (_batterydegradation.ContainsKey(id))
                                _batterydegradation[id] = degradation;
                            else
                                _batterydegradation.Add(id, degradation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt("Record", ex);
            }

        }

        /// <summary>
        /// Takes one snapshot per entry in VehicleManager.VehicleDatas and looks up Vehicle_List by
        /// the same key, so both collections must share ids. A missing key or any other exception
        /// ends the loop and is logged. The method returns true once at least one snapshot has been
        /// recorded.
        /// </summary>
        public bool FootPrint()
        {
            bool r = false;
            try
            {
                if ((DateTime.Now - _lastcalled).TotalMilliseconds > 180000 || _firstcalled)
                {
                    foreach (string id in VehicleManager.Instance.VehicleDatas.Keys)
                    {
                        VehicleData vd = VehicleManager.Instance.VehicleDatas[id];
                        Vehicle v = VehicleManager.Instance.Vehicle_List[id];

                        Trace t = new Trace
                        {
                            vin = v.vin,
                            id = v.id,
                            timestamp = vd.vehicle_state.timestamp,
                            sw = vd.vehicle_state.car_version,
                            temp_in = Toolbox.ConvertToDouble(vd.climate_state.inside_temp),
                            temp_out = Toolbox.ConvertToDouble(vd.climate_state.outside_temp),
                            odometer = Toolbox.ConvertToDouble(vd.vehicle_state.odometer),
                            battery_level = Toolbox.ConvertToDouble(vd.charge_state.battery_level),
                            battery_range = Toolbox.ConvertToDouble(vd.charge_state.battery_range),
                            est_battery_range = Toolbox.ConvertToDouble(vd.charge_state.est_battery_range),
                            ideal_battery_range = Toolbox.ConvertToDouble(vd.charge_state.ideal_battery_range),
                            useable_battery_level = Toolbox.ConvertToDouble(vd.charge_state.usable_battery_level)
                        };
                        // The whole list is saved after each added snapshot, and then the grouped
                        // lists, the first and last dates and the battery figures are updated.
                        _tlist.Add(t);

                        FileManager.SaveProtected(_tlist, FileManager.TraceFile);
                        AddtoCList(t);
                        FirstLastTrace(t);
                        CalcBattery(id);
                        r = true;
                        _firstcalled = false;
                        _lastcalled = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt(this, ex);
            }
            return r;
        }

        /// <summary>
        /// The first trace is set once per id, and the last is overwritten on every call. Traces
        /// must therefore arrive in time order for these to be the earliest and latest.
        /// </summary>
        public void FirstLastTrace(Trace t)
        {
            if (!FirstTrace.ContainsKey(t.id))
                FirstTrace.Add(t.id, Toolbox.TimeStamp_ToDateTime(t.timestamp));
            if (LastTrace.ContainsKey(t.id))
                LastTrace[t.id] = Toolbox.TimeStamp_ToDateTime(t.timestamp);
            else
                LastTrace.Add(t.id, Toolbox.TimeStamp_ToDateTime(t.timestamp));
        }

        /// <summary>
        /// Creates the list for an id the first time that id is seen.
        /// </summary>
        private void AddtoCList(Trace t)
        {
            if (CList.ContainsKey(t.id))
            {
                CList[t.id].Add(t);

            }
            else
            {
                CList.Add(t.id, new List<Trace>());
                CList[t.id].Add(t);
            }

        }


        private Record()
        {
            try
            {
                try
                {
                    _tlist = new List<Trace>();
                    // A load that throws falls back to an empty list in the catch below.
                    _tlist = (List<Trace>)FileManager.Load(_tlist, FileManager.TraceFile);
                }
                catch (Exception)
                {
                    _tlist = new List<Trace>();
                }

                if (_tlist != null && _tlist.Count > 0)
                {

                    foreach (Trace t in _tlist)
                    {
                        // Traces without an id stay in _tlist but are neither grouped nor dated.
                        if (!string.IsNullOrEmpty(t.id))
                        {
                            AddtoCList(t);
                            FirstLastTrace(t);
                        }
                    }

                    foreach (string id in CList.Keys)
                    {
                        CalcBattery(id);
                    }
                }


            }
            catch (Exception ex)
            {
                LogManager.Instance.LogIt(this, ex);
            }
        }

    }
}
