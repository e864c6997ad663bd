/*
 * Builds the data for a two-column hour/minute picker: zero-padded hour and five-minute lists,
 * their headers, and a preselected time just ahead of now.
 */
using System;
using System.Collections.ObjectModel;

namespace TeslaCoreForms.Views
{
    public class TimeDef
    {
        public ObservableCollection<object> Times;
        public ObservableCollection<string> Hours;
        public ObservableCollection<string> Minutes;
        public ObservableCollection<object> Selected;
        public ObservableCollection<string> ColumnHeader { get; set; }

        public TimeDef()
        {
            Times = new ObservableCollection<object>();
            Selected = new ObservableCollection<object>();
            Hours = new ObservableCollection<string>();
            Minutes = new ObservableCollection<string>();

            ColumnHeader = new ObservableCollection<string>();
            ColumnHeader.Add("Hour");
            ColumnHeader.Add("Minute");

            Selected = new ObservableCollection<object>();
            Selected.Add(DateTime.Now.Hour.ToString("00"));
            int selectedminute = DateTime.Now.Minute;
            // Rounds down to a five-minute mark and then moves one step ahead, so 12:07 becomes
            // 12:10 and 12:10 becomes 12:15.
            selectedminute -= (selectedminute % 5);
            selectedminute += 5;
            // From :55 on, the minute wraps to 00 and the hour advances, and the modulo turns hour
            // 23 into 00.
            if (selectedminute >= 60)
            {
                selectedminute = 0;
                Selected[0] = ((DateTime.Now.Hour + 1) % 24).ToString("00");
            }
            Selected.Add(selectedminute.ToString("00"));

            for (int i = 0; i < 12; ++i)
            {
                Minutes.Add((i * 5).ToString("00"));
            }

            for (int i = 0; i < 24; ++i)
            {
                Hours.Add(i.ToString("00"));
            }

            // The column order here matches ColumnHeader and the order of the values in Selected.
            Times.Add(Hours);
            Times.Add(Minutes);
        }
    }
}
