/*
 * A navigation page with a blue background that passes Refresh on to the page it was built with,
 * plus static helpers that enable or disable input controls by walking a view tree recursively.
 */
using Xamarin.Forms;

namespace TeslaCoreForms.Views
{
    public class MyNavigationPage : NavigationPage, IRefresh
    {
        /// <summary>
        /// Set only by the page constructor; the parameterless constructor leaves it null, so
        /// Refresh then does nothing.
        /// </summary>
        private Page _page;
        private bool _isinitialized;

        public MyNavigationPage()
        {
            init();
        }
        public MyNavigationPage(Page page) : base(page)
        {
            _page = page;
            init();
        }
        private void init()
        {
            BackgroundColor = Color.Blue;
        }
        public void Refresh()
        {
            // The wrapped page is cast to IRefresh, so it must implement that interface.
            if (_page != null)
                ((IRefresh)_page).Refresh();
        }

        public static void Disable(View view)
        {
            Walkthrough(view, false);
        }

        public static void Enable(View view)
        {
            Walkthrough(view, true);
        }

        /// <summary>
        /// Matches exact runtime types, so subclasses are neither descended into nor toggled; only
        /// StackLayout, ScrollView and Grid are searched for children, and only Button, CheckBox,
        /// Slider and SfChip get IsEnabled set.
        /// </summary>
        private static void Walkthrough(View view, bool enable)
        {
            if (view.GetType() == typeof(StackLayout))
            {
                foreach (View child in ((StackLayout)view).Children)
                {
                    Walkthrough(child, enable);
                }
            }
            if (view.GetType() == typeof(ScrollView))
            {
                Walkthrough(((ScrollView)view).Content, enable);
            }
            if (view.GetType() == typeof(Grid))
            {
                foreach (View child in ((Grid)view).Children)
                {
                    Walkthrough(child, enable);
                }
            }
            if (view.GetType() == typeof(Button))
            {
                ((Button)view).IsEnabled = enable;
            }
            if (view.GetType() == typeof(CheckBox))
            {
                ((CheckBox)view).IsEnabled = enable;
            }
            if (view.GetType() == typeof(Slider))
            {
                ((Slider)view).IsEnabled = enable;
            }
            if (view.GetType() == typeof(Syncfusion.XForms.Buttons.SfChip))
            {
                ((Syncfusion.XForms.Buttons.SfChip)view).IsEnabled = enable;
            }
        }
    }
}
