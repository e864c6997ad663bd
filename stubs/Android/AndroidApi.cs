// Stand-in for the Android APIs that the Android head calls (Android.App, .Content, .OS, .Net, .Views,
// .Widget, AndroidX.Core.App, Java.Lang). The phone's visible effects (toasts, notifications,
// started activities) are printed as text lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Java.Lang
{
    public class String
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// SdkInt is always Q in this stub, whereas Android reports the API level of the device
            /// the app runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1
    }

    public class PowerManager
    {
        /// <summary>Holds of all wake locks, as the device sees them.</summary>
        public static int Held { get; internal set; }

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(tag);

        public class WakeLock
        {
            private int _count;

            public WakeLock(string tag)
            {
                Tag = tag;
            }

            public string Tag { get; }
            public bool IsHeld => _count > 0;

            public void Acquire()
            {
                _count++;
                Held++;
            }

            public void Release()
            {
                if (_count <= 0)
                    throw new InvalidOperationException("WakeLock under-locked " + Tag);
                _count--;
                Held--;
            }
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        SingleTop = 0x20000000
    }

    public class Context
    {
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string LayoutInflaterService = "layout_inflater";

        private static readonly Dictionary<string, object> s_services = new Dictionary<string, object>();

        public object GetSystemService(string name)
        {
            lock (s_services)
            {
                if (!s_services.TryGetValue(name, out object service))
                {
                    switch (name)
                    {
                        case NotificationService: service = new Android.App.NotificationManager(); break;
                        case PowerService: service = new Android.OS.PowerManager(); break;
                        case LayoutInflaterService: service = new Android.Views.LayoutInflater(); break;
                        default: return null;
                    }
                    s_services[name] = service;
                }
                return service;
            }
        }

        /// <summary>Another app's activity: the device prints what it would open.</summary>
        public virtual void StartActivity(Intent intent)
        {
            // Starting an activity only prints its action, data and package in this stub, whereas
            // Android launches the matching activity.
            Android.App.Screen.Print("[activity] action=" + intent.Action + " data=" + intent.Data + " package=" + intent.Package);
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";

        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public Type Component { get; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out string v) ? v : null;

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        Bottom = 80,
        Center = 17
    }

    public class View
    {
        private readonly List<View> _children = new List<View>();

        public int Id { get; set; }
        public IList<View> Children => _children;

        public View FindViewById(int id)
        {
            if (Id == id)
                return this;
            foreach (View child in _children)
            {
                View found = child.FindViewById(id);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class ViewGroup : View
    {
    }

    /// <summary>
    /// Builds views from the head's layout files (Resources/layout/NAME.xml beside the app), with ids
    /// from its Resource class, as Android's inflater does from the compiled resources.
    /// </summary>
    public class LayoutInflater
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public View Inflate(int resource, ViewGroup root)
        {
            Type resourceType = Android.App.Resources.ResourceClass ?? throw new InvalidOperationException("No Resource class");
            string name = Android.App.Resources.NameOf(resourceType, "Layout", resource) ?? throw new ArgumentException("No layout " + resource);
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml");
            View view = Build(XDocument.Load(file).Root, resourceType);
            // This stub always returns the inflated view, even when a root is given. Android's
            // Inflate returns the root once it has attached the inflated view to it.
            root?.Children.Add(view);
            return view;
        }

        private View Build(XElement e, Type resourceType)
        {
            View v = e.Name.LocalName == "TextView" ? new Android.Widget.TextView() : e.HasElements ? new ViewGroup() : new View();
            string id = (string)e.Attribute(AndroidNs + "id");
            if (id != null)
                v.Id = Android.App.Resources.IdOf(resourceType, "Id", id.Substring(id.IndexOf('/') + 1));
            if (v is Android.Widget.TextView tv)
                tv.Text = (string)e.Attribute(AndroidNs + "text") ?? "";
            foreach (XElement child in e.Elements())
                v.Children.Add(Build(child, resourceType));
            return v;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class TextView : Android.Views.View
    {
        public string Text { get; set; }
    }

    public class Toast
    {
        public Toast(Android.Content.Context context)
        {
        }

        public ToastLength Duration { get; set; }
        public Android.Views.View View { get; set; }

        /// <summary>
        /// Gravity and offsets are ignored in this stub, whereas Android uses them to position the
        /// toast on screen.
        /// </summary>
        public void SetGravity(Android.Views.GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        /// <summary>Prints the text of the toast's TextViews.</summary>
        public void Show()
        {
            Android.App.Screen.Print("[toast] " + string.Join(" ", Texts(View)));
        }

        private static IEnumerable<string> Texts(Android.Views.View v)
        {
            if (v is TextView tv)
                yield return tv.Text;
            foreach (var c in v.Children)
                foreach (var t in Texts(c))
                    yield return t;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Android.Content.Context
    {
        /// <summary>The application's context, set when the device starts the app.</summary>
        public static Android.Content.Context Context { get; set; }
    }

    /// <summary>Finds the head's resource ids by name and names by id in its Resource class.</summary>
    public static class Resources
    {
        public static Type ResourceClass { get; set; }

        public static string NameOf(Type resource, string kind, int id)
        {
            Type nested = resource.GetNestedType(kind);
            return nested?.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;
        }

        public static int IdOf(Type resource, string kind, string name)
        {
            FieldInfo f = resource.GetNestedType(kind)?.GetField(name);
            return f == null ? 0 : (int)f.GetValue(null);
        }
    }

    public class Activity : Android.Content.Context
    {
        public Android.Content.Intent Intent { get; set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Android.Content.Intent intent)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        // The system's calls into the activity's lifecycle.
        public void PerformCreate(Android.OS.Bundle bundle) => OnCreate(bundle);
        public void PerformNewIntent(Android.Content.Intent intent) => OnNewIntent(intent);
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x08000000
    }

    public class NotificationChannel
    {
        /// <summary>
        /// The importance argument is dropped in this stub, whereas an Android channel keeps it and
        /// it decides how the channel's notifications interrupt the user.
        /// </summary>
        public NotificationChannel(string id, Java.Lang.String name, NotificationImportance importance)
        {
            Id = id;
            Name = name.ToString();
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    /// <summary>
    /// As on Android, a pending intent is known by its request code and its intent's target, action
    /// and data, not its extras: asking again for a live one returns it with its first extras. A
    /// OneShot one is used up by its first send.
    /// </summary>
    public class PendingIntent
    {
        private static readonly List<PendingIntent> s_live = new List<PendingIntent>();
        private readonly int _requestCode;
        private readonly bool _oneShot;

        private PendingIntent(int requestCode, Android.Content.Intent intent, PendingIntentFlags flags)
        {
            _requestCode = requestCode;
            Intent = intent;
            _oneShot = flags.HasFlag(PendingIntentFlags.OneShot);
        }

        public Android.Content.Intent Intent { get; }

        public static PendingIntent GetActivity(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags)
        {
            lock (s_live)
            {
                // This stub ignores UpdateCurrent, so a matching live pending intent keeps its
                // first extras. On Android, UpdateCurrent replaces those extras with the new
                // intent's.
                PendingIntent live = s_live.FirstOrDefault(p => p._requestCode == requestCode && p.Intent.Component == intent.Component
                    && p.Intent.Action == intent.Action && Equals(p.Intent.Data?.ToString(), intent.Data?.ToString()));
                if (live != null)
                    return live;
                live = new PendingIntent(requestCode, intent, flags);
                s_live.Add(live);
                return live;
            }
        }

        /// <summary>The intent to deliver, or null once a OneShot one was used.</summary>
        public Android.Content.Intent Send()
        {
            lock (s_live)
            {
                // A pending intent that is no longer live gives null in this stub, whereas
                // Android's send throws a CanceledException.
                if (!s_live.Contains(this))
                    return null;
                if (_oneShot)
                    s_live.Remove(this);
                return Intent;
            }
        }
    }

    public class Notification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public PendingIntent ContentIntent { get; set; }
    }

    public class NotificationManager
    {
        /// <summary>Posted notifications, in order; the device lists and opens them.</summary>
        public static List<Notification> Posted { get; } = new List<Notification>();
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // A channel whose id already exists is ignored in this stub, whereas Android updates
            // that channel's name and description.
            if (!_channels.ContainsKey(channel.Id))
                _channels[channel.Id] = channel;
        }

        /// <summary>
        /// The id is ignored in this stub, so every call appends a new notification. Android
        /// replaces a posted notification that has the same id.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            int n;
            lock (Posted)
            {
                Posted.Add(notification);
                n = Posted.Count - 1;
            }
            Screen.Print("[notification " + n + "] " + notification.Title + ": " + notification.Text);
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple,
        SingleTop
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            private readonly Android.App.Notification _n = new Android.App.Notification();

            public Builder(Android.Content.Context context, string channelId)
            {
            }

            public Builder SetContentIntent(Android.App.PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            /// <summary>
            /// The icon and defaults are discarded in this stub, whereas Android's builder stores
            /// them in the notification it builds.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetDefaults(int defaults) => this;
            public Android.App.Notification Build() => _n;
        }
    }
}
