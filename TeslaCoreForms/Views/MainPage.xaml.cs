/*
 * Code-behind for a Xamarin.Forms tabbed page whose content is declared in XAML.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TeslaCoreForms.Views
{
    [DesignTimeVisible(false)]
    public partial class MainPage : TabbedPage
    {
        public MainPage()
        {
            // Loads the page's XAML markup.
            InitializeComponent();
        }
    }
}
