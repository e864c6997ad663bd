/*
 * Keeps two opt-in alerts for the selected vehicle. One fires when the car moves more than 1000 m
 * from where it stood when the alert was armed. The other fires when the car comes within 1000 m
 * of the phone's last known location. Arming sets a pending mode and wakes the car, and the next
 * vehicle status answer from the async post client records the reference position and turns the
 * alert on. HasMoved and HasNarrowed then check given drive states; once a limit is crossed they
 * notify the user, raise the event with true and then false, and disarm the alert, so each arming
 * fires at most once.
 */
using System;
using TeslaCoreForms.TeslaCoreBase;

using Xamarin.Essentials;
using Location = Xamarin.Essentials.Location;

namespace TeslaCoreForms.TeslaBase
{
    public class WarningsManager
    {
        /// <summary>
        /// Reference position for the move alert, in degrees; it is reset to zero when the move
        /// alert is disarmed.
        /// </summary>
        private double _lon = 0;
        private double _lat = 0;
        /// <summary>
        /// Mode awaiting the wake answer: 0 none, 1 move alert, 2 proximity alert.
        /// </summary>
        private int _pendingwarning = 0;

        private bool _movewarning = false;
        private bool _proximitywarning = false;

        /// <summary>
        /// Created lazily on first access, with no locking.
        /// </summary>
        private static WarningsManager _instance=null;
        public static WarningsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WarningsManager();
                }
                return _instance;
            }
        }

        public event HasMovedEventHandler HasMovedEvent;
        public event HasNarrowedEventHandler HasNarrowedEvent;
        public event MessageEventHandler MessageEvent;

        private WarningsManager()
        {
            // This subscription is the only way wake answers reach this class, and it lasts as
            // long as the singleton.
            TeslaApi.Instance.AsyncPostClient.PostAsyncCommandEvent += AsyncPostClient_PostAsyncCommandEvent;
        }

        /// <summary>
        /// Haversine great-circle distance in metres between two points given in degrees, on a
        /// sphere of radius 6378.137 km. Example: points 0.01 degree of latitude apart give dLat ≈
        /// 0.0001745 rad and c ≈ 0.0001745, so d ≈ 1113 m, just over the 1000 m limits used below.
        /// </summary>
        private double calc_distance(double lat1, double lon1, double lat2, double lon2)
        {

            double R = 6378.137;
            double dLat = lat2 * System.Math.PI / 180 - lat1 * System.Math.PI / 180;
            double dLon = lon2 * System.Math.PI / 180 - lon1 * System.Math.PI / 180;
            double a = System.Math.Sin(dLat / 2) * System.Math.Sin(dLat / 2) +
            System.Math.Cos(lat1 * System.Math.PI / 180) * System.Math.Cos(lat2 * System.Math.PI / 180) *
            System.Math.Sin(dLon / 2) * System.Math.Sin(dLon / 2);
            double c = 2 * System.Math.Atan2(System.Math.Sqrt(a), System.Math.Sqrt(1 - a));
            double d = R * c * 1000.0; // Distance in m
            return d;
        }

        /// <summary>
        /// Arming only requests a wake-up; _movewarning becomes true later, when the status answer
        /// arrives.
        /// </summary>
        public void SetMoveWarning(bool active)
        {
            if (active)
            {
                // Without a selected vehicle nothing is armed and _pendingwarning is left
                // unchanged.
                if (!string.IsNullOrEmpty(VehicleManager.Instance.CurrentVehicleID))
                {
                    _pendingwarning = 1;
                    TeslaApi.Instance.Wakeup(VehicleManager.Instance.CurrentVehicleID);
                }

            }
            else
            {
                // Clearing the reference position makes a later re-arm record a fresh one, and a
                // wake answer still pending no longer arms it.
                _lon = 0;
                _lat = 0;
                _movewarning = false;
                if (_pendingwarning == 1)
                    _pendingwarning = 0;
            }
        }

        /// <summary>
        /// Unlike the move alert, disarming leaves _pendingwarning as it is, so a status answer
        /// that is still outstanding switches the proximity alert on again.
        /// </summary>
        public void SetProximityWarning(bool active)
        {
            if (active)
            {

                if (!string.IsNullOrEmpty(VehicleManager.Instance.CurrentVehicleID))
                {
                    _pendingwarning = 2;
                    TeslaApi.Instance.Wakeup(VehicleManager.Instance.CurrentVehicleID);
                }
            }
            else
            {
                _proximitywarning = false;
            }
        }



        /// <summary>
        /// Handles every async command answer. Only a vehicle status answer with a request pending
        /// arms an alert, but _pendingwarning is reset after any answer, so an answer of another
        /// type arriving first ends the request without arming.
        /// </summary>
        private void AsyncPostClient_PostAsyncCommandEvent(object sender, CommandAnswer co)
        {
            try
            {
                if (co.commandanswertype == CommandAnswerType.vehiclestatusanswer)
                {
                    if (_pendingwarning > 0)
                    {
                        // Read for both modes, but only arming the move warning records the
                        // reference position.
                        double lat = VehicleManager.Instance.CurrentVehicleData.drive_state.GetLat();
                        double lon = VehicleManager.Instance.CurrentVehicleData.drive_state.GetLon();


                        if (_pendingwarning == 1)
                        {
                            _lat = lat;
                            _lon = lon;
                            _movewarning = true;
                        }
                        else
                        {
                            _proximitywarning = true;
                        }
                    }
                }
            }
            catch (Exception)
            {

                // A failure while reading the position is treated as the car not being awake: the
                // requested alert is switched off, its event is raised with false, and the user is
                // told to wake the car.
                if (_pendingwarning == 1)
                {
                    _movewarning = false;
                    if (HasMovedEvent != null)
                    {
                        HasMovedEvent(this, false);
                    }
                }
                else
                {
                    _proximitywarning = false;
                    if (HasNarrowedEvent != null)
                    {
                        HasNarrowedEvent(this, false);
                    }
                }
                OnMessageEvent("Error", "Wake up car first");
            }
            _pendingwarning = 0;
        }

        public void HasMoved(TeslaCoreBase.VehicleData_DriveState vd)
        {
            try
            {
                if (_movewarning)
                {
                    double newlon = vd.GetLon();
                    double newlat = vd.GetLat();
                    double dlon = (newlon - _lon);
                    double dlat = (newlat - _lat);
                    // Skips the distance calculation when the position is exactly unchanged.
                    if ((dlon != 0) || (dlat != 0))
                    {
                        double dist = calc_distance(_lat, _lon, newlat, newlon);
                        // The distance must be strictly more than 1000 m from the reference; see
                        // the 0.01 degree example at calc_distance.
                        if (dist > 1000)
                        {
                            if (HasMovedEvent != null)
                            {
                                HasMovedEvent(this, true);
                            }
                            string message = "Attention - vehicle in motion!";
                            MyNotification.Instance.ShowNotification(message);
                            OnMessageEvent("Message", message);
                            // The alert is disarmed after firing and the event is raised again
                            // with false, so listeners see true followed by false for one trigger.
                            _movewarning = false;
                            HasMovedEvent?.Invoke(this, false);
                        }
                    }
                }
            }
            catch (Exception)
            {

                // Any failure while checking reports false to listeners but leaves _movewarning
                // unchanged.
                HasMovedEvent?.Invoke(this, false);

            }
        }

        public void HasNarrowed(TeslaCoreBase.VehicleData_DriveState vd)
        {
            try
            {
                if (_proximitywarning)
                {
                    double newlon = vd.GetLon();
                    double newlat = vd.GetLat();

                    // This is the phone's own position; without one no distance can be checked,
                    // and the alert stays armed for the next call.
                    Location l = LocationManager.Instance.LastLocation;
                    if (l != null)
                    {
                        double dist = calc_distance(l.Latitude, l.Longitude, newlat, newlon);
                        // The distance between phone and car must be strictly less than 1000 m.
                        if (dist < 1000)
                        {
                            if (HasNarrowedEvent != null)
                            {
                                HasNarrowedEvent(this, true);
                            }
                            string message = "Attention - vehicle is within a 1000 meters distance! ";
                            MyNotification.Instance.ShowNotification(message);
                            OnMessageEvent("Message", message);
                            _proximitywarning = false;
                            HasNarrowedEvent?.Invoke(this, false);
                        }
                    }

                }
            }
            catch (Exception)
            {
                // Any failure here is reported as missing privileges, and _proximitywarning stays
                // unchanged.
                OnMessageEvent("Error", "Insufficient privileges");
                HasNarrowedEvent?.Invoke(this, false);
            }
        }

        /// <summary>
        /// Raises MessageEvent with a title and text, but only when it has subscribers.
        /// </summary>
        private void OnMessageEvent(string title, string message)
        {
            if (MessageEvent != null)
            {
                MessageEvent(this, title, message);
            }
        }
    }

    
}
