// Stand-in for Mono.Android's Android.Content, Android.OS, Android.Net, Android.Runtime, Android.Manifest,
// Java.Lang and Java.Util: contexts, intents, resources read from the app's files, handlers on timers.
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public class Context
    {
        public const string AlarmService = "alarm", NotificationService = "notification";
        internal static Application App => (Application)Application.Context;
        public Context ApplicationContext => Application.Context;
        public Resources Resources => new(GetType().Assembly.GetTypes().First(t => t.Name == "Resource"));
        /// <summary>
        /// Any name other than AlarmService gives the notification manager, unlike Android, which
        /// returns null for an unknown service name.
        /// </summary>
        public object GetSystemService(string name) => name == AlarmService ? App.Alarms : App.Notifications;
        public string GetString(int resId) => Resources.GetString(resId);
        public Permission CheckSelfPermission(string permission) => App.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void StartForegroundService(Intent service) => StartService(service);

        /// <summary>
        /// OnCreate runs before this returns, unlike Android, which starts the activity later on
        /// its main thread.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Create();
            lock (App.Activities)
            {
                App.Activities.Add(activity);
            }
        }

        public void StartService(Intent service)
        {
            if (!App.Running.TryGetValue(service.Component, out Service running))
            {
                App.Running[service.Component] = running = (Service)Activator.CreateInstance(service.Component);
                running.OnCreate();
            }
            // Flags and startId are always 0, unlike Android, which gives each start a new id.
            running.OnStartCommand(service, 0, 0);
        }

        public void StopService(Intent service)
        {
            if (App.Running.Remove(service.Component, out Service running))
            {
                running.OnDestroy();
            }
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW", ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryDefault = "android.intent.category.DEFAULT", CategoryBrowsable = "android.intent.category.BROWSABLE";
        public Intent(string action) => Action = action;
        public Intent(Context packageContext, Type type) => Component = type;
        public Intent(Context packageContext, Java.Lang.Class type) : this(packageContext, type.Type) { }
        public string Action { get; }
        public Type Component { get; init; }
        public Android.Net.Uri Data { get; set; }
        public Intent SetFlags(ActivityFlags flags) => this;
    }

    public enum ActivityFlags { SingleTop = 0x20000000 }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled, Exported;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum LaunchMode { SingleTask = 2 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum ForegroundService { TypeMediaPlayback = 2, TypeMicrophone = 128 }
}

namespace Android.Content.Res
{
    // Reads the ids of the app's Resource class, made by aapt, and the files it names.
    public class Resources
    {
        readonly Type resource;
        internal Resources(Type resource) => this.resource = resource;

        (string Type, string Name) Find(int id) => resource.GetNestedTypes()
            .SelectMany(t => t.GetFields().Where(f => (int)f.GetValue(null) == id).Select(f => (t.Name.ToLower(), f.Name))).First();

        internal int Find(string reference)
        {
            string[] parts = reference.TrimStart('@', '+').Split('/');
            return (int)resource.GetNestedTypes().First(t => t.Name.ToLower() == parts[0]).GetField(parts[1]).GetValue(null);
        }

        internal string File(int id)
        {
            (string type, string name) = Find(id);
            return Directory.GetFiles(Apk.Path("Resources", type), name + ".*").Single();
        }

        public string GetString(int id) => Directory.GetFiles(Apk.Path("Resources", "values"))
            .SelectMany(f => XElement.Load(f).Elements("string")).First(e => (string)e.Attribute("name") == Find(id).Name).Value;

        internal View Inflate(int id) => View.Inflate(XElement.Load(File(id)), this);
    }
}

namespace Android.OS
{
    public class Bundle { }
    public interface IBinder { }
    public class Looper { }
    public enum BuildVersionCodes { N = 24, O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            // Device setting: the API level.
            public static BuildVersionCodes SdkInt { get; set; } = (BuildVersionCodes)34;
        }
    }

    public class Handler
    {
        readonly Dictionary<Action, Timer> posted = new();
        public Handler(Looper looper) { }

        /// <summary>
        /// The action runs on a timer thread, unlike Android, which runs it on the handler's looper
        /// thread.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            lock (posted)
            {
                posted[action] = new Timer(_ => { RemoveCallbacks(action); action(); }, null, delayMillis, Timeout.Infinite);
            }
            return true;
        }

        public void RemoveCallbacks(Action action)
        {
            lock (posted)
            {
                posted.Remove(action, out Timer timer);
                timer?.Dispose();
            }
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly System.Uri uri;
        Uri(string uriString) => uri = new System.Uri(uriString);
        /// <summary>
        /// A string that System.Uri rejects, such as a relative one, throws here, unlike Android's
        /// Uri.Parse, which does not validate.
        /// </summary>
        public static Uri Parse(string uriString) => new(uriString);
        public string Scheme => uri.Scheme;
        public string Host => uri.Host;
        public string Path => uri.AbsolutePath;
    }
}

namespace Android.Runtime
{
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS", RecordAudio = "android.permission.RECORD_AUDIO";
            public const string ForegroundService = "android.permission.FOREGROUND_SERVICE";
            public const string ForegroundServiceMicrophone = "android.permission.FOREGROUND_SERVICE_MICROPHONE";
            public const string ForegroundServiceMediaPlayback = "android.permission.FOREGROUND_SERVICE_MEDIA_PLAYBACK";
        }
    }
}

namespace Java.Lang
{
    public class Class
    {
        public Type Type { get; private init; }
        public static Class FromType(Type type) => new() { Type = type };
    }
}

namespace Java.Util
{
    public enum CalendarField { Millisecond = 14 }

    public class Calendar : IDisposable
    {
        public static Calendar Instance => new();
        public long TimeInMillis { get; private set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        /// <summary>
        /// The field is ignored and the amount is always added as milliseconds, unlike Java, where
        /// the field sets the unit.
        /// </summary>
        public void Add(CalendarField field, int amount) => TimeInMillis += amount;
        public void Dispose() { }
    }
}
