/*
 * Page showing vehicle data in a grid, plus a version label. Refresh decodes the current vehicle's
 * VIN and passes the decoder, grid, stored initialized flag and sort flag to ItemsPageHelper,
 * keeping the flag it returns. A double tap on the grid flips the sort flag and clears the
 * initialized flag for the next Refresh.
 */
using System;
using TeslaCoreForms.TeslaBase;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TeslaCoreForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehiclePage : ContentPage, IRefresh
    {
		private Grid _grid;
		public Grid _Grid { get { return _grid; } }
		private Label _label;
		private bool _isinitialized;
		private bool _sorted;
		private TapGestureRecognizer _tgr;

		public VehiclePage()
		{
			InitializeComponent();
			_grid = MainGrid;
			_label = VersionInfo;
			_label.Text = "(c) 2021   MyTeslaCore Version " + AppInfo.VersionString;
			_tgr = new TapGestureRecognizer() { NumberOfTapsRequired = 2 };
			_tgr.Tapped += _tgr_Tapped;
			_grid.GestureRecognizers.Add(_tgr);
		}

		private void _tgr_Tapped(object sender, EventArgs e)
		{
			// Cleared so the next Refresh passes false for initialized, along with the toggled
			// sort flag.
			_isinitialized = false;
			_sorted = ! _sorted;
		}

		public void Refresh()
		{
			if (VehicleManager.Instance.CurrentVehicle != null)
			{
				// Skipped with no current vehicle; the helper below still runs with whatever the
				// decoder already holds.
				VINDecoder.Instance.Decode(VehicleManager.Instance.CurrentVehicle.vin);
			}
			// The returned value is stored and fed into the next call.
			_isinitialized = ItemsPageHelper.Instance.Refresh(VINDecoder.Instance, _grid, _isinitialized, _sorted);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
