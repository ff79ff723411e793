// Stand-in for Xamarin.Essentials: the display, the version from the manifest, the browser, and
// permissions asked through the activity that Platform.Init recorded.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public enum DisplayRotation { Rotation0 = 1, Rotation90 = 2 }
    public enum PermissionStatus { Denied = 1, Granted = 3 }
    public record struct DisplayInfo(double Width, double Height, DisplayRotation Rotation);

    public static class DeviceDisplay
    {
        // Device setting: the display.
        public static DisplayInfo MainDisplayInfo { get; set; } = new(1080, 2400, DisplayRotation.Rotation0);
    }

    public static class AppInfo
    {
        public static string VersionString => Apk.Attribute(Apk.Manifest, "versionName");
    }

    public static class Launcher
    {
        // What the device's browser was asked to open.
        public static readonly List<string> Opened = new();

        /// <summary>
        /// The address is only recorded in Opened and nothing opens, unlike Xamarin.Essentials,
        /// which hands it to the device's browser.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            Opened.Add(uri);
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        internal const int RequestCode = 24;
        internal static Activity Activity;
        internal static TaskCompletionSource<PermissionStatus> Request;
        public static void Init(Activity activity, Bundle bundle) => Activity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == RequestCode)
            {
                Request.TrySetResult(grantResults.All(r => r == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);
            }
        }
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            internal abstract string Name { get; }
        }

        public class Microphone : BasePermission
        {
            internal override string Name => Android.Manifest.Permission.RecordAudio;
        }

        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new()
        {
            string name = new T().Name;
            if (Platform.Activity.CheckSelfPermission(name) == Permission.Granted)
            {
                return Task.FromResult(PermissionStatus.Granted);
            }
            Platform.Request = new();
            Platform.Activity.RequestPermissions(new[] { name }, Platform.RequestCode);
            return Platform.Request.Task;
        }
    }
}
