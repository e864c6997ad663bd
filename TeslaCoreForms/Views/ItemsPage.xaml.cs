/*
 * Shows a grid that ItemsPageHelper fills from an IToDict source whenever Refresh is called,
 * passing along the page's initialized and sorted flags and keeping the initialized flag it
 * returns. A double tap on the grid flips the sort flag and resets the initialized flag.
 */
using System;
using Xamarin.Forms;
using TeslaCoreForms.Views;
using System.ComponentModel;
using TeslaCoreForms.TeslaCoreBase;

namespace TeslaCoreForms.Views
{
    [DesignTimeVisible(false)]
    public partial class ItemsPage : ContentPage, IRefreshDetail
    {
        Grid _grid;
        bool _isinitialized;
        bool _sorted;
        TapGestureRecognizer _tgr;

        public Grid _Grid
        {
            get { return this._grid; }
        }

        public ItemsPage()
        {
            InitializeComponent();
            this._grid = MainGrid;
            this._tgr = new TapGestureRecognizer() { NumberOfTapsRequired = 2 };
            this._tgr.Tapped += _tgr_Tapped;
            this._grid.GestureRecognizers.Add(this._tgr);
        }

        public void Refresh(IToDict tb)
        {
            _isinitialized = ItemsPageHelper.Instance.Refresh(tb, this._grid, this._isinitialized,this._sorted);
        }

        private void _tgr_Tapped(object sender, EventArgs e)
        {
            // Clearing this makes the next Refresh call pass false to the helper, together with
            // the new sort order.
            this._isinitialized = false;
            this._sorted = !_sorted;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
