// Stand-in for Mono.Android's Android.App: activities and services with their lifecycles, the
// application with what the phone holds for it, notifications, pending intents and alarms.
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool MainLauncher, NoHistory, Exported;
        public LaunchMode LaunchMode;
    }

    public class ServiceAttribute : Attribute
    {
        public bool Enabled;
        public ForegroundService ForegroundServiceType;
    }

    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions, Categories, DataSchemes, DataHosts, DataPathPrefixes;
        public int Priority;
        public bool AutoVerify;
    }

    // The app's files, packaged beside the build output as in an APK.
    internal static class Apk
    {
        internal static string Path(params string[] parts) => System.IO.Path.Combine([AppContext.BaseDirectory, .. parts]);
        internal static XElement Manifest => XElement.Load(Path("AndroidManifest.xml"));
        internal static string Attribute(XElement element, string name) => (string)element.Attribute(XNamespace.Get("http://schemas.android.com/apk/res/android") + name);
    }

    public class Application : Context
    {
        // Device settings: the user's answer when a permission is asked.
        public static bool UserAllows = true;
        public static Context Context { get; set; } = new Application();
        public static Looper MainLooper { get; } = new();
        public readonly List<Activity> Activities = new();
        public readonly List<string> Toasts = new();
        internal readonly HashSet<string> Granted = new();
        internal readonly Dictionary<Type, Service> Running = new();
        internal readonly AlarmManager Alarms = new();
        internal readonly NotificationManager Notifications = new();
    }

    public class Activity : Context
    {
        List<Action> answersAfterCreate;
        View content;
        public Intent Intent { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public Window Window { get; } = new();

        internal void Create()
        {
            answersAfterCreate = new();
            OnCreate(null);
            List<Action> answers = answersAfterCreate;
            answersAfterCreate = null;
            answers.ForEach(answer => answer());
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public void SetContentView(int layoutResID) => content = Resources.Inflate(layoutResID);
        public T FindViewById<T>(int id) where T : View => (T)content.Find(id);
        /// <summary>
        /// The action runs at once on the calling thread, unlike Android, which queues it for the
        /// UI thread when called from another thread.
        /// </summary>
        public void RunOnUiThread(Action action) => action();
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        /// <summary>
        /// Stop and destroy run at once and the activity stays in Application.Activities, unlike
        /// Android, where Finish only asks the system and the callbacks come later.
        /// </summary>
        public void Finish()
        {
            OnStop();
            OnDestroy();
        }

        // The user answers once the activity is up, never while it is still being created.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Action answer = () => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(Answer).ToArray());
            if (answersAfterCreate == null)
            {
                answer();
            }
            else
            {
                answersAfterCreate.Add(answer);
            }
        }

        Permission Answer(string permission)
        {
            if (Application.UserAllows && Apk.Manifest.Elements("uses-permission").Any(e => Apk.Attribute(e, "name") == permission))
            {
                App.Granted.Add(permission);
            }
            return CheckSelfPermission(permission);
        }
    }

    public abstract class Service : Context
    {
        int foregroundId;
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
        public abstract IBinder OnBind(Intent intent);
        public void StartForeground(int id, Notification notification) => App.Notifications.Active[foregroundId = id] = notification;
        public void StartForeground(int id, Notification notification, ForegroundService foregroundServiceType) => StartForeground(id, notification);
        public void StopForeground(StopForegroundFlags flags) => StopForeground(flags == StopForegroundFlags.Remove);
        public void StopSelf() => StopService(new Intent(this, GetType()));

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification)
            {
                App.Notifications.Cancel(foregroundId);
            }
        }
    }

    public enum StartCommandResult { Sticky = 1 }
    public enum StartCommandFlags { }
    public enum StopForegroundFlags { Remove = 1 }
    public enum AlarmType { RtcWakeup = 0 }
    public enum PendingIntentFlags { Immutable = 0x4000000, OneShot = 0x40000000 }
    public enum NotificationImportance { Max = 5 }
    public enum NotificationVisibility { Public = 1 }
    public enum NotificationDefaults { All = -1 }

    public class PendingIntent
    {
        Context context;
        Intent intent;
        /// <summary>
        /// The request code and flags are ignored, unlike Android, where they decide which pending
        /// intent is returned and how it behaves.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new() { context = context, intent = intent };
        public void Send() => context.StartActivity(intent);
    }

    public class AlarmManager
    {
        /// <summary>
        /// The type is ignored and the intent is sent from a thread-pool task in this process,
        /// unlike Android, where the system alarm service delivers it.
        /// </summary>
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) =>
            Task.Delay(TimeSpan.FromMilliseconds(Math.Max(0, triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()))).ContinueWith(_ => operation.Send());
    }

    public class Notification
    {
        public string ChannelId, Title, Text;
        public int SmallIcon, Color, Defaults, Priority;
        public Bitmap LargeIcon;
        public bool AutoCancel, Ongoing;
        public PendingIntent ContentIntent;
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) => (Id, Name, Importance) = (id, name, importance);
        public string Id, Name;
        public NotificationImportance Importance;
        public int LightColor;
        public NotificationVisibility LockscreenVisibility;
        /// <summary>
        /// Lights, vibration and sound settings are dropped, unlike Android, which stores them on
        /// the channel.
        /// </summary>
        public void EnableLights(bool lights) { }
        public void EnableVibration(bool vibration) { }
        public void SetSound(Android.Net.Uri sound, AudioAttributes audioAttributes) { }
    }

    public class NotificationManager
    {
        public readonly Dictionary<string, NotificationChannel> Channels = new();
        public readonly Dictionary<int, Notification> Active = new();
        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;
        public void Cancel(int id) => Active.Remove(id);
    }
}
