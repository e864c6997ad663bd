// Stand-in for the phone's touch screen: prints what the app shows as text and runs typed taps
// (show, tab, tap, type, slide, pick, doubletap, back, notifications, open, home, return,
// network, quit). Every command runs on the main looper.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Syncfusion.SfGauge.XForms;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.App
{
    public class Screen
    {
        private static readonly object s_out = new object();

        public static Screen Instance { get; } = new Screen();

        private AlertArguments _alert;

        public Activity Activity { get; set; }

        public static void Print(string line)
        {
            lock (s_out)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        public void OpenAlert(AlertArguments args)
        {
            _alert = args;
            Print("[alert] " + args.Title + ": " + args.Message);
        }

        /// <summary>Runs one typed command; an unknown command or name says so and changes nothing.</summary>
        public void Run(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                return;
            string rest = line.Trim().Substring(w[0].Length).Trim();
            try
            {
                switch (w[0])
                {
                    case "show": Print(Show()); break;
                    case "tab": Tab(rest); break;
                    case "tap": Tap(rest); break;
                    case "type": Named<Entry>(w, 2, e => e.Text = string.Join(" ", w.Skip(2))); break;
                    case "slide": Named<Slider>(w, 3, s => Slide(s, double.Parse(w[2], CultureInfo.InvariantCulture))); break;
                    case "pick": Named<SfPicker>(w, 4, p => p.SelectedItem = new ObservableCollection<object> { int.Parse(w[2]).ToString("00"), int.Parse(w[3]).ToString("00") }); break;
                    case "doubletap": Named<View>(w, 2, DoubleTap); break;
                    case "back": Back(); break;
                    case "notifications": Notifications(); break;
                    case "open": Open(rest); break;
                    // Only OnPause runs here, with no stop call, and "return" reports a resume to
                    // the app only after such a pause.
                    case "home": Activity.PerformPause(); Print("ok"); break;
                    case "return": Activity.PerformResume(); Print("ok"); break;
                    case "network":
                        if (rest != "on" && rest != "off") { Print("usage: network on|off"); break; }
                        Xamarin.Essentials.Connectivity.NetworkAccess = rest == "on" ? Xamarin.Essentials.NetworkAccess.Internet : Xamarin.Essentials.NetworkAccess.None;
                        Print("ok");
                        break;
                    case "quit": Android.OS.MainLooper.Quit(); break;
                    default: Print("unknown command: " + w[0]); break;
                }
            }
            catch (Exception e)
            {
                Print("error: " + e.Message);
            }
        }

        private static Xamarin.Forms.Application App => Xamarin.Forms.Application.Current;

        private static TabbedPage Tabs => App?.MainPage as TabbedPage;

        /// <summary>The page in front: the top modal page, else the current tab's top page.</summary>
        private static Page Front
        {
            get
            {
                var modals = App?.MainPage?.Navigation.ModalStack;
                if (modals != null && modals.Count > 0)
                    return modals[modals.Count - 1];
                Page p = Tabs?.CurrentPage ?? App?.MainPage;
                return p is NavigationPage np ? np.CurrentPage : p;
            }
        }

        public string Show()
        {
            var sb = new StringBuilder();
            if (_alert != null)
            {
                sb.AppendLine("== alert: " + _alert.Title + " ==");
                sb.AppendLine(_alert.Message);
                sb.Append("buttons:");
                if (_alert.Accept != null)
                    sb.Append(" [" + _alert.Accept + "]");
                sb.Append(" [" + _alert.Cancel + "]");
                return sb.ToString();
            }
            Page page = Front;
            if (page == null)
                return "(nothing on screen)";
            if (Tabs != null && (App.MainPage.Navigation.ModalStack.Count == 0))
                sb.AppendLine("tabs: " + string.Join("  ", Tabs.Children.Select((t, i) => "[" + i + (t == Tabs.CurrentPage ? "*" : "") + "] " + TabTitle(t))));
            sb.AppendLine("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ==");
            var toolbar = ToolbarItems(page).ToList();
            if (toolbar.Count > 0)
                sb.AppendLine("toolbar: " + string.Join(" ", toolbar.Select(t => "[" + t.Text + "]")));
            if (page is ContentPage cp && cp.Content != null)
                Render(cp.Content, sb);
            return sb.ToString().TrimEnd();
        }

        private static string TabTitle(Page tab)
        {
            if (!string.IsNullOrEmpty(tab.Title))
                return tab.Title;
            return tab is NavigationPage np ? np.RootPage?.Title : "";
        }

        private static IEnumerable<ToolbarItem> ToolbarItems(Page page)
        {
            if (page.Parent is NavigationPage np)
                foreach (ToolbarItem t in np.ToolbarItems)
                    yield return t;
            foreach (ToolbarItem t in page.ToolbarItems)
                yield return t;
        }

        private static string Name(Element e, string kind) => kind + (string.IsNullOrEmpty(e.StyleId) ? "" : " " + e.StyleId);

        private static string Red(Label l) => l.TextColor == Color.Red ? " (red)" : "";

        private static void Render(Element e, StringBuilder sb)
        {
            switch (e)
            {
                case Grid g when g.ColumnDefinitions.Count == 2 && g.Children.Count > 0 && g.Children.All(c => c is Label && string.IsNullOrEmpty(c.StyleId)):
                    sb.AppendLine(Name(g, "Grid") + ":");
                    foreach (var row in g.Children.GroupBy(Grid.GetRow).OrderBy(r => r.Key))
                    {
                        var cells = row.OrderBy(Grid.GetColumn).Cast<Label>().ToList();
                        sb.AppendLine("  " + cells[0].Text + " = " + string.Join(" ", cells.Skip(1).Select(l => l.Text + Red(l))));
                    }
                    return;
                case Layout<View> layout:
                    foreach (View child in layout.Children)
                        Render(child, sb);
                    return;
                case ScrollView sv:
                    if (sv.Content != null)
                        Render(sv.Content, sb);
                    return;
                case ContentView cv:
                    if (cv.Content != null)
                        Render(cv.Content, sb);
                    return;
                case Label l:
                    sb.AppendLine(Name(l, "Label") + ": " + l.Text + Red(l));
                    return;
                case Button b:
                    sb.AppendLine(Name(b, "Button") + ": " + b.Text + (b.IsEnabled ? "" : " (disabled)"));
                    return;
                case Entry en:
                    sb.AppendLine(Name(en, "Entry") + ": " + (en.IsPassword ? new string('*', (en.Text ?? "").Length) : en.Text) + (en.IsEnabled ? "" : " (disabled)"));
                    return;
                case CheckBox cb:
                    sb.AppendLine(Name(cb, "CheckBox") + ": " + (cb.IsChecked ? "[x]" : "[ ]") + (cb.IsEnabled ? "" : " (disabled)"));
                    return;
                case Slider s:
                    sb.AppendLine(Name(s, "Slider") + ": " + s.Value.ToString(CultureInfo.InvariantCulture) + " (" + s.Minimum + ".." + s.Maximum + ")" + (s.IsEnabled ? "" : " (disabled)"));
                    return;
                case ProgressBar p:
                    sb.AppendLine(Name(p, "ProgressBar") + ": " + Math.Round(p.Progress, 3).ToString(CultureInfo.InvariantCulture));
                    return;
                case SfCircularGauge gauge:
                    foreach (Header h in gauge.Headers)
                        sb.AppendLine(Name(h, "GaugeHeader") + ": " + h.Text);
                    foreach (Scale sc in gauge.Scales)
                        foreach (Pointer p in sc.Pointers)
                            sb.AppendLine(Name(p, "Pointer") + ": " + p.Value.ToString(CultureInfo.InvariantCulture) + " " + p.Color.ToHex());
                    return;
                case SfChip chip:
                    sb.AppendLine(Name(chip, "Chip") + ": " + chip.Text + " " + chip.BackgroundColor.ToHex() + (chip.IsEnabled ? "" : " (disabled)"));
                    return;
                case SfPicker picker:
                    sb.AppendLine(Name(picker, "Picker") + ": " + (picker.SelectedItem is IEnumerable<object> sel ? string.Join(":", sel) : picker.SelectedItem));
                    return;
            }
        }

        private static IEnumerable<Element> All(Element e)
        {
            yield return e;
            IEnumerable<Element> children = e is SfCircularGauge g
                ? g.Headers.Cast<Element>().Concat(g.Scales.SelectMany(s => s.Pointers))
                : e is Layout<View> l ? l.Children
                : e is ScrollView sv && sv.Content != null ? new Element[] { sv.Content }
                : e is ContentView cv && cv.Content != null ? new Element[] { cv.Content }
                : e is ContentPage cp && cp.Content != null ? new Element[] { cp.Content }
                : Enumerable.Empty<Element>();
            foreach (Element c in children)
                foreach (Element d in All(c))
                    yield return d;
        }

        private static T Find<T>(string name) where T : Element
        {
            Page page = Front;
            if (page == null)
                return null;
            var all = All(page).OfType<T>().ToList();
            return all.FirstOrDefault(e => e.StyleId == name)
                ?? all.FirstOrDefault(e => e is Button b && b.Text == name)
                ?? all.FirstOrDefault(e => e is SfChip c && c.Text == name);
        }

        private void Named<T>(string[] w, int count, Action<T> act) where T : Element
        {
            if (w.Length < count)
            {
                Print("usage: " + w[0] + " NAME" + (count > 2 ? " VALUE" : ""));
                return;
            }
            T el = Find<T>(w[1]);
            if (el == null)
            {
                Print("no " + typeof(T).Name + " named " + w[1]);
                return;
            }
            act(el);
            Print("ok");
        }

        private void Tab(string which)
        {
            if (Tabs == null)
            {
                Print("no tabs");
                return;
            }
            var children = Tabs.Children.ToList();
            Page target = int.TryParse(which, out int n) && n >= 0 && n < children.Count
                ? children[n]
                : children.FirstOrDefault(t => string.Equals(TabTitle(t), which, StringComparison.OrdinalIgnoreCase));
            if (target == null)
            {
                Print("no tab " + which);
                return;
            }
            Tabs.CurrentPage = target;
            Print("ok");
        }

        private void Tap(string name)
        {
            if (_alert != null)
            {
                if (name != _alert.Accept && name != _alert.Cancel)
                {
                    Print("the alert has no button " + name);
                    return;
                }
                AlertArguments a = _alert;
                _alert = null;
                a.SetResult(name == a.Accept && a.Accept != null);
                Print("ok");
                return;
            }
            Page page = Front;
            ToolbarItem item = page == null ? null : ToolbarItems(page).FirstOrDefault(t => t.Text == name);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                Print("ok");
                return;
            }
            Element el = Find<Element>(name);
            switch (el)
            {
                case Button b when !b.IsEnabled:
                case SfChip c when !c.IsEnabled:
                case CheckBox x when !x.IsEnabled:
                    Print(name + " is disabled");
                    return;
                case Button b:
                    b.SendClicked();
                    break;
                case SfChip c:
                    c.SendClicked();
                    break;
                case CheckBox x:
                    x.IsChecked = !x.IsChecked;
                    break;
                default:
                    Print("nothing to tap named " + name);
                    return;
            }
            Print("ok");
        }

        private static void Slide(Slider s, double value)
        {
            var c = (ISliderController)s;
            c.SendDragStarted();
            s.Value = value;
            c.SendDragCompleted();
        }

        private static void DoubleTap(View v)
        {
            var tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(t => t.NumberOfTapsRequired == 2);
            if (tap == null)
                throw new InvalidOperationException(v.StyleId + " takes no double tap");
            tap.SendTapped(v);
        }

        private void Back()
        {
            // Back only pops the current tab's navigation stack; it does not dismiss an open alert
            // or modal page as the Android back button would.
            if (Tabs?.CurrentPage is NavigationPage np && np.StackDepth > 1)
            {
                np.PopAsync(false);
                Print("ok");
            }
            else
                Print("nothing to go back from");
        }

        private void Notifications()
        {
            lock (NotificationManager.Posted)
            {
                if (NotificationManager.Posted.Count == 0)
                    Print("no notifications");
                for (int i = 0; i < NotificationManager.Posted.Count; i++)
                    Print("[" + i + "] " + NotificationManager.Posted[i].Title + ": " + NotificationManager.Posted[i].Text);
            }
        }

        private void Open(string which)
        {
            Notification n = null;
            lock (NotificationManager.Posted)
                if (int.TryParse(which, out int i) && i >= 0 && i < NotificationManager.Posted.Count)
                    n = NotificationManager.Posted[i];
            if (n == null)
            {
                Print("no notification " + which);
                return;
            }
            Android.Content.Intent intent = n.ContentIntent.Send();
            if (intent == null)
            {
                Print("notification " + which + " does nothing: its pending intent was used up");
                return;
            }
            Activity.PerformNewIntent(intent);
            Print("ok");
        }
    }
}
