/*
 * Hosts a WebView on the remote site and starts a background service. OnCreate first fixes the
 * orientation. On Android 13 and later it then asks for the notification, microphone and
 * foreground-service permissions, and it starts the service when the microphone permission is
 * held. Finally it configures the WebView and loads the deep-link path from the launching intent,
 * or /login. serviceIntent is built at the top of OnCreate and shared with startNotifications and
 * OnDestroy, which stops the service.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using AndroidX.AppCompat.App;
using Xamarin.Essentials;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Runtime;

namespace telreTec
{
    [IntentFilter(new string[] { Intent.ActionView },
            Categories = new string[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
            DataSchemes = new string[] { "http", "https" },
            DataHosts = new string[] { "inforemote.example" },
            DataPathPrefixes = new string[] { "/login", "/pt/login", "/en/login", "/es/login", "/convite" },
            AutoVerify = true)]
    [Activity(Label = "InfoRemote", Icon = "@mipmap/ic_launcher", Theme = "@style/AppTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, Exported = true)]
    public class MainActivity : AppCompatActivity
    {
        private readonly string wurl = "https://inforemote.example";
        public Android.Webkit.WebView webview;
        public Android.Content.Intent serviceIntent;

        // Results go to Xamarin.Essentials too, so permission requests made through it can
        // complete.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // This is built before startNotifications runs further down, since that method passes
            // the field to the start call.
            serviceIntent = new Android.Content.Intent(ApplicationContext, Java.Lang.Class.FromType(typeof(Service)));

            // Detecta se está no modo paisagem com a rotação natural do dispositivo
            if (DeviceDisplay.MainDisplayInfo.Width > DeviceDisplay.MainDisplayInfo.Height && DeviceDisplay.MainDisplayInfo.Rotation == DisplayRotation.Rotation0)
            {
                // Configura a orientação da atividade para paisagem
                RequestedOrientation = ScreenOrientation.Landscape;
            }
            else
            {
                // Configura a orientação da atividade para retrato
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // On API 33 and above, one missing permission out of the five is enough to re-request
            // all of them.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Tiramisu && (CheckSelfPermission(Android.Manifest.Permission.PostNotifications) != Android.Content.PM.Permission.Granted || CheckSelfPermission(Android.Manifest.Permission.RecordAudio) != Android.Content.PM.Permission.Granted || CheckSelfPermission(Android.Manifest.Permission.ForegroundService) != Android.Content.PM.Permission.Granted || CheckSelfPermission(Android.Manifest.Permission.ForegroundServiceMicrophone) != Android.Content.PM.Permission.Granted || CheckSelfPermission(Android.Manifest.Permission.ForegroundServiceMediaPlayback) != Android.Content.PM.Permission.Granted))
            {
                RequestPermissions(new string[] { Android.Manifest.Permission.PostNotifications, Android.Manifest.Permission.RecordAudio, Android.Manifest.Permission.ForegroundService, Android.Manifest.Permission.ForegroundServiceMicrophone, Android.Manifest.Permission.ForegroundServiceMediaPlayback }, 0);
            }


            // The request above is answered asynchronously. On a first launch, RecordAudio is
            // still ungranted here, so the toast is shown and the service starts only on a later
            // launch.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Tiramisu || CheckSelfPermission(Android.Manifest.Permission.RecordAudio) == Android.Content.PM.Permission.Granted)
            {
                startNotifications();
            }
            else
            {
                Android.Widget.Toast.MakeText(ApplicationContext, "Permita as notificações e a captura de áudio e reinicie o aplicativo.", Android.Widget.ToastLength.Long).Show();
            }

            SetContentView(Resource.Layout.activity_main);

            // Keeps the display awake for as long as this window is visible.
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);

            webview = FindViewById<Android.Webkit.WebView>(Resource.Id.webview);
            ImageView splash = FindViewById<ImageView>(Resource.Id.imgSplash);
            webview.SetWebViewClient(new WebViewClient(wurl, splash));
            webview.SetWebChromeClient(new WebChromeClient(this));

            // This applies to every WebView in the process, not only this one.
            Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
            webview.Settings.JavaScriptEnabled = true;
            webview.Settings.DomStorageEnabled = true;
            webview.Settings.CacheMode = Android.Webkit.CacheModes.Normal;
            // Lets pages start audio or video without a user tap.
            webview.Settings.MediaPlaybackRequiresUserGesture = false;

            // Appends the app name and version to the default user agent, for example "
            // telreTecApp/InfoRemote/v" followed by the version string.
            webview.Settings.UserAgentString += " telreTecApp/InfoRemote/v" + AppInfo.VersionString;


            if (this.Intent != null && this.Intent.Data != null && this.Intent.Data.Path != null)
            {
                webview.LoadUrl(wurl + this.Intent.Data.Path);
            }
            else
            {
                webview.LoadUrl(wurl + "/login");
            }

        }

        public void startNotifications()
        {

            // Only versions above O (API 26) use StartForegroundService. API 26 itself takes the
            // StartService branch.
            if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.O)
            {
                StartForegroundService(serviceIntent);
            }
            else
            {
                StartService(serviceIntent);
            }
        }

        // The base method is not called, so with no WebView history the press does nothing and the
        // activity stays open.
        public override void OnBackPressed()
        {

            if (webview.CanGoBack())
            {
                webview.GoBack();
            }
        }

        protected override void OnStop()
        {

            base.OnStop();

        }

        protected override void OnDestroy()
        {
            // Stops the service started in OnCreate by startNotifications.
            StopService(serviceIntent);

            // Replaces the loaded site with a plain text page before the activity is torn down.
            webview.LoadData("InfoRemote", "text/html; charset=UTF-8", null);

            base.OnDestroy();
        }
    }
}
