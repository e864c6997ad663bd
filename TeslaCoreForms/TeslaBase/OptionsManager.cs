/*
 * Holds the user's settings in one shared options object, which FileManager reads from and writes
 * to a file under one fixed name. Load must run before any property is read or set. Each setter
 * changes the object and raises OptionsChangedEvent with it, but nothing reaches the file until
 * Save is called.
 */
namespace TeslaCoreForms.TeslaBase

{
    public static class OptionsManager
    {
        public  static event OptionsChangedEventHandler OptionsChangedEvent;
        
        /// <summary>
        /// The nullable settings are read with .Value, which throws while they are null, so Load
        /// fills them in first.
        /// </summary>
        public static bool UseCelcius
        {
            get => _op.usecelcius.Value;
            set
            {
                _op.usecelcius = value;
                OnOptionsChangedEvent();
            }
        }
        public static bool UseMetrics
        {
            get => _op.usemetrics;
            set
            {
                _op.usemetrics = value;
                OnOptionsChangedEvent();
            }
        }
        public static bool UseToken
        {
            get => _op.usetoken.Value;
            set
            {
                _op.usetoken = value;
                OnOptionsChangedEvent();
            }
        }
        public static bool ChinaLocation
        {
            get => _op.chinalocation.Value;
            set
            {
                _op.chinalocation = value;
                OnOptionsChangedEvent();
            }
        }
        public static bool BackgroundPolling
        {
            get => _op.background_polling.Value;
            set
            {
                _op.background_polling = value;
                OnOptionsChangedEvent();
            }
        }
       
        private const string  FILENAME = "UserOptions";
        private static TeslaCoreForms.TeslaCoreBase.UserOptions _op;
        private static void OnOptionsChangedEvent()
        {
            if (OptionsChangedEvent != null)
            {
                OptionsChangedEvent(_op);
            }
        }

        /// <summary>
        /// Reads the file only while nothing is in memory. If that yields nothing, it builds
        /// defaults and writes them out at once; metric units and Celsius are chosen when
        /// Toolbox.IsUSA is false.
        /// </summary>
        public static void Load()
        {
            if (_op == null)
            {
                _op = (TeslaCoreForms.TeslaCoreBase.UserOptions)TeslaCoreForms.TeslaCoreBase.FileManager.Load(typeof(TeslaCoreForms.TeslaCoreBase.UserOptions), FILENAME);
            }

            if(_op == null)
            {
                _op = new TeslaCoreForms.TeslaCoreBase.UserOptions();
                _op.background_polling = false;
                _op.usetoken = false;
                _op.usemetrics = !TeslaCoreForms.TeslaCoreBase.Toolbox.IsUSA();
                _op.usecelcius = !TeslaCoreForms.TeslaCoreBase.Toolbox.IsUSA();
                _op.hidebar_if_landscape = true;
                TeslaCoreForms.TeslaCoreBase.FileManager.Save(_op, FILENAME);
            }

            // A stored file may lack some values. Each null is filled here in memory only, without
            // saving. Celsius copies the metric choice, so a user with metric units gets Celsius.
            if(_op.background_polling == null)
            {
                _op.background_polling = false;
            }
            if(_op.usetoken == null)
            {
                _op.usetoken = false;
            }
            if (_op.chinalocation == null)
            {
                _op.chinalocation = false;
            }
            if(_op.usecelcius == null)
            {
                _op.usecelcius = _op.usemetrics;
            }
        }

        public static void Save()
        {
            TeslaCoreForms.TeslaCoreBase.FileManager.Save(_op, FILENAME);
        }
    }
}
