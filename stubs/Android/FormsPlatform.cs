// Stand-in for Xamarin.Forms' Android platform (Forms.Init, FormsAppCompatActivity) and for Android's
// main looper. There are no renderers: pages live headless, and the device shows them as text
// (Screen.cs).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.OS
{
    /// <summary>The main thread's message queue, with a SynchronizationContext that posts to it.</summary>
    public static class MainLooper
    {
        private static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();
        private static Thread s_thread;

        public static bool IsMainThread => Thread.CurrentThread == s_thread;

        public static void Post(Action action) => s_queue.Add(action);

        /// <summary>Runs posted work on this thread until Quit.</summary>
        public static void Loop()
        {
            s_thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperContext());
            foreach (Action action in s_queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception from posted work is printed and the loop carries on in this
                    // stub. On Android, an uncaught exception on the main thread ends the app.
                    Android.App.Screen.Print("[crash] " + e);
                }
            }
        }

        public static void Quit() => s_queue.CompleteAdding();

        private class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLooper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    MainLooper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new Xamarin.Forms.Platform.Android.AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Xamarin.Forms.Platform.Android.SystemResourcesProvider>();
            Assembly app = activity.GetType().Assembly;
            Xamarin.Essentials.AppInfo.VersionString = app.GetName().Version.ToString();
            var designer = app.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
            if (designer != null)
                Android.App.Resources.ResourceClass = app.GetType(designer.FullName);
            if (!IsInitialized)
                MessagingCenter.Subscribe<Page, AlertArguments>(Android.App.Screen.Instance, Page.AlertSignalName, (page, args) => Android.App.Screen.Instance.OpenAlert(args));
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _paused;

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Android.App.Screen.Instance.Activity = this;
        }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Attach(application.MainPage);
            };
            application.ModalPushed += (s, e) => Attach(e.Modal);
            Attach(application.MainPage);
            application.SendStart();
        }

        /// <summary>What a renderer does for a page: the page now has a platform and may show alerts.</summary>
        private static void Attach(Page page)
        {
            if (page != null)
                page.IsPlatformEnabled = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            _paused = true;
            _application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_paused)
            {
                _paused = false;
                _application?.SendResume();
            }
        }
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub returns an empty dictionary, whereas the Android provider fills it with the
        /// platform's system styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient s_http = new HttpClient();

        public bool IsInvokeRequired => !global::Android.OS.MainLooper.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The theme is always Light in this stub, whereas Android reports the light or dark mode
        /// the device is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => global::Android.OS.MainLooper.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>Android's sizes in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 14;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => s_http.GetStreamAsync(uri);

        /// <summary>
        /// This stub throws NotSupportedException, whereas Android returns the application's
        /// isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on this device");

        /// <summary>
        /// Opening a URI only prints a line in this stub, whereas Android starts a view activity
        /// for it.
        /// </summary>
        public void OpenUriAction(Uri uri) => global::Android.App.Screen.Print("[activity] action=android.intent.action.VIEW data=" + uri + " package=");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => global::Android.OS.MainLooper.Quit();

        /// <summary>
        /// Every native size is zero in this stub, whereas Android measures the native view within
        /// the given constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        private class LooperTicker : Ticker
        {
            private Timer _timer;

            protected override void EnableTimer()
            {
                _timer = new Timer(_ => global::Android.OS.MainLooper.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}
