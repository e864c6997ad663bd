/*
 * Keeps log entries in an in-memory list on one lazily created shared instance; each LogIt
 * overload funnels into the three-argument form, which appends an entry and increments the count.
 */
using System;
using System.Collections.Generic;

namespace TeslaCoreForms.TeslaCoreBase
{
    public class LogManager
    {
        private static LogManager _instance;

        /// <summary>
        /// Incremented once per entry added by LogIt, so it tracks the size of _buglist.
        /// </summary>
        private int _numentries;

        private List<Bugs> _buglist = new List<Bugs>();

        internal class Bugs
        {
            public string module;
            public string problem;
            public DateTime dt;

            /// <summary>
            /// The timestamp is taken when the entry is built, which is the moment LogIt runs.
            /// </summary>
            public Bugs()
            {
                dt = DateTime.Now;
            }
        }


        public static LogManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LogManager();
                }
                return _instance;
            }
        }

        public int NumEntries => _numentries;

        public void LogIt(object o, Exception ex)
        {
            // The object's ToString text is used as the module name.
            LogIt(LogClass.exception, o.ToString(), ex.ToString());
        }

        public void LogIt(string module, Exception ex)
        {
            LogIt(LogClass.exception, module, ex.ToString());
        }

        public void LogIt(LogClass logClass, string module, string problem)
        {
            _buglist.Add(new Bugs { module = module, problem = problem });
            _numentries++;
        }
    }
}
