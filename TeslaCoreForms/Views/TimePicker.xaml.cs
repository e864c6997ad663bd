/*
 * Shows a modal page with an hour/minute picker and a slider whose range and labels are the raw
 * min, max and current values mapped through base + value × factor. The picker selection is held
 * in two int fields, seeded from def.Selected and refreshed on each selection change. OK hands
 * those fields and the slider's scaled value to the overridable OnOK and then closes the page;
 * Cancel only closes it.
 */
using Syncfusion.SfPicker.XForms;
using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TeslaCoreForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimePicker : ContentPage
    {

        protected double _base = 0;
        private TimeDef def = new TimeDef();
        private double _min = 0;
        private double _max = 100;
        private double _stepper = 1;
        private double _current = 0;
        protected double _factor = 1;
        private string _headline = "";
        private string _explanation = "";
        protected string _unit = "";
        private int _selected_hh = 0;
        private int _selected_mm = 0;

        public event TimePickerClosedEventHandler TimePickerOKEvent;

        public TimePicker()
        {
            InitializeComponent();

            picker.SelectedItem= def.Selected;
            // Seeding these here means OK still yields the default time if the user never touches
            // the picker.
            _selected_hh = Convert.ToInt32(def.Selected[0]);
            _selected_mm = Convert.ToInt32(def.Selected[1]);
            picker.ItemsSource = def.Times;
            picker.ColumnHeaderText = def.ColumnHeader;

            OK.Clicked += OK_Clicked;
            Cancel.Clicked += Cancel_Clicked;
            range.ValueChanged += Range_ValueChanged;
            picker.SelectionChanged += Picker_SelectionChanged;

        }

        public TimePicker(
            string pheadline,
            string pexplanation,
            string punit,
            double pmin,
            double pmax,
            double pcurrent,
            double pbase,
            double pfactor,
            double pstepper
        ) : this()
        {
            // Only the current value is clamped into [min, max], and this happens before any
            // scaling.
            if (pcurrent < pmin)
                pcurrent = pmin;
            if (pcurrent > pmax)
                pcurrent = pmax;
            _headline = pheadline;
            _explanation = pexplanation;
            _unit = punit;
            _min = pmin;
            _max = pmax;
            _stepper = pstepper;
            _factor = pfactor;
            _current = pcurrent;
            _base = pbase;

            explanation.Text = _explanation;
            headline.Text = _headline;
            // For example, base 10, min 0, max 100 and factor 0.5 give a slider running from 10 to
            // 60.
            range.Minimum = _base + (_min * _factor);
            range.Maximum = _base + (_max * _factor);
            range.Value = _base + (_current * _factor);

            // The labels round only the scaled part to a whole number before adding base, so min 5
            // with factor 0.3 and base 10 shows 12 plus the unit.
            lblmin.Text = (_base + Math.Round(_min * _factor, 0)).ToString() + _unit;
            lblmax.Text = (_base + Math.Round(_max * _factor, 0)).ToString() + _unit;
            lblcurrent.Text = (_base + Math.Round(_current * _factor, 0)).ToString() + _unit;

        }



        public void OnTimePickerOKEvent(System.Threading.CancellationTokenSource cts)
        {
            // The event is raised only when there is at least one subscriber.
            if (TimePickerOKEvent != null)
            {
                TimePickerOKEvent(this, cts);
            }
        }

        private void Picker_SelectionChanged(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            var selection = picker.SelectedItem as ObservableCollection<object>;
           // Column 0 of the selection holds the hour and column 1 holds the minute.
           _selected_hh = Convert.ToInt32(selection[0]);
           _selected_mm = Convert.ToInt32(selection[1]);
        }

        private void Range_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The value is snapped down to a multiple of the stepper, so 7.46 with stepper 2
            // becomes 7.5 and then 6. Setting range.Value raises this handler again with 6, which
            // is already a multiple of 2 and stays unchanged.
            double d = Math.Round(e.NewValue, 1);
            d = d - (d % _stepper);
            range.Value = d;
            lblcurrent.Text = e.NewValue.ToString() + _unit;
        }

        /// <summary>
        /// This does nothing here, and subclasses can override it to receive the chosen time and
        /// value.
        /// </summary>
        public virtual void OnOK(int hour, int minute, double value)
        {

        }

        private async void OK_Clicked(object sender, EventArgs e)
        {
            // Passes the hour and minute from the last selection change, or the pre-selected
            // default if the picker was never moved. The value passed is the scaled slider value,
            // not the raw one.
            OnOK(_selected_hh, _selected_mm, range.Value);
            await this.Navigation.PopModalAsync();
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            // The page closes without calling OnOK, so the selection is discarded.
            await this.Navigation.PopModalAsync();
        }

    }
}
