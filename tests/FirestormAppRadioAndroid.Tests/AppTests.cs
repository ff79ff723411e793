/*
 * Runs the app's activities, boot receiver and service on the Android classes here and checks what
 * the user would see: the WebView address and settings, view visibility, toasts, notifications and
 * granted permissions. xUnit builds a new AppTests for each test, and the constructor makes that
 * instance's Application the static context and resets the static device settings that other tests
 * change. Launch goes through Context.StartActivity, which runs OnCreate before returning, so the
 * activity can be inspected at once. The WebView here fetches nothing, so tests call the
 * WebViewClient and WebChromeClient callbacks themselves, in the order a renderer would.
 */
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Xamarin.Essentials;
using Xunit;

namespace telreTec.Tests
{
    // Each part of the app started as Android starts it, on a new phone: Android 14, a tall display, a user who allows.
    public class AppTests
    {
        /// <summary>
        /// Login is the first page the app is expected to load; Painel is a second page on the same
        /// host, used to build a history.
        /// </summary>
        const string Login = "https://inforemote.example/login", Painel = "https://inforemote.example/painel";
        readonly Application app = new();

        /// <summary>
        /// Application.Context, UserAllows, SdkInt and MainDisplayInfo are static and outlive a
        /// test, so each is set back to the new-phone values here before every test.
        /// </summary>
        public AppTests()
        {
            Application.Context = app;
            Application.UserAllows = true;
            Build.VERSION.SdkInt = (BuildVersionCodes)34;
            DeviceDisplay.MainDisplayInfo = new(1080, 2400, DisplayRotation.Rotation0);
        }

        NotificationManager Notifications => (NotificationManager)app.GetSystemService(Context.NotificationService);

        /// <summary>
        /// With no intent this is an explicit start, as from the launcher icon.
        /// Context.StartActivity adds the activity to Activities after OnCreate has run, so Last is
        /// this one unless OnCreate itself started another.
        /// </summary>
        MainActivity Launch(Intent intent = null)
        {
            app.StartActivity(intent ?? new Intent(app, typeof(MainActivity)));
            return (MainActivity)app.Activities.Last();
        }

        /// <summary>
        /// Granted for the media-playback foreground permission can only come from
        /// Activity.RequestPermissions, which grants a name only when UserAllows is set and the
        /// packaged manifest lists it.
        /// </summary>
        [Fact]
        public void Open_FirstTime_AsksPermissionsShowsToastAndLoadsLogin()
        {
            MainActivity activity = Launch();

            Assert.StartsWith("Permita as notificações", Assert.Single(app.Toasts));
            Assert.Empty(Notifications.Active);
            Assert.Equal(Permission.Granted, activity.CheckSelfPermission(Android.Manifest.Permission.ForegroundServiceMediaPlayback));
            Assert.Equal(WindowManagerFlags.KeepScreenOn, activity.Window.Flags);
            WebSettings settings = activity.webview.Settings;
            Assert.True(settings.JavaScriptEnabled && settings.DomStorageEnabled && !settings.MediaPlaybackRequiresUserGesture);
            Assert.Equal(CacheModes.Normal, settings.CacheMode);
            Assert.EndsWith(" telreTecApp/InfoRemote/v1.0", settings.UserAgentString);
            Assert.Equal(Login, activity.webview.Url);
        }

        /// <summary>
        /// Landscape is expected only for a display wider than tall at Rotation0: the same 2400 by
        /// 1080 display at Rotation90 expects Portrait.
        /// </summary>
        [Theory]
        [InlineData(1080, 2400, DisplayRotation.Rotation0, ScreenOrientation.Portrait)]
        [InlineData(2400, 1080, DisplayRotation.Rotation0, ScreenOrientation.Landscape)]
        [InlineData(2400, 1080, DisplayRotation.Rotation90, ScreenOrientation.Portrait)]
        public void Open_LandscapeOnlyWhenWideAtRotation0(double width, double height, DisplayRotation rotation, ScreenOrientation expected)
        {
            DeviceDisplay.MainDisplayInfo = new(width, height, rotation);

            Assert.Equal(expected, Launch().RequestedOrientation);
        }

        [Fact]
        public void AppLink_LoadsItsAddress()
        {
            string convite = "https://inforemote.example/convite";

            Assert.Equal(convite, Launch(new Intent(Intent.ActionView) { Component = typeof(MainActivity), Data = Android.Net.Uri.Parse(convite) }).webview.Url);
        }

        /// <summary>
        /// Returning false keeps the address in the WebView; true means the app took the link, here
        /// by passing it to Launcher. Launcher.Opened is static and never cleared, so only its last
        /// entry is checked.
        /// </summary>
        [Fact]
        public void Links_SameSiteStaysInWebView_OtherGoesToBrowser()
        {
            WebView webview = Launch().webview;

            Assert.False(webview.WebViewClient.ShouldOverrideUrlLoading(webview, Painel));
            Assert.True(webview.WebViewClient.ShouldOverrideUrlLoading(webview, "https://outro.example/ajuda"));
            Assert.Equal("https://outro.example/ajuda", Launcher.Opened.Last());
        }

        /// <summary>
        /// Nothing renders, so the test calls OnPageStarted and OnPageFinished by hand; the splash
        /// is expected back on a later page start, not only the first.
        /// </summary>
        [Fact]
        public void LoadingPicture_ShownWhileLoading_WebViewShownAfterFirstPage()
        {
            MainActivity activity = Launch();
            WebView webview = activity.webview;
            View splash = activity.FindViewById<View>(Resource.Id.imgSplash);

            webview.WebViewClient.OnPageStarted(webview, Login, null);
            Assert.Equal((ViewStates.Invisible, ViewStates.Visible), (webview.Visibility, splash.Visibility));
            webview.WebViewClient.OnPageFinished(webview, Login);
            Assert.Equal((ViewStates.Visible, ViewStates.Invisible), (webview.Visibility, splash.Visibility));
            webview.WebViewClient.OnPageStarted(webview, Painel, null);
            Assert.Equal(ViewStates.Visible, splash.Visibility);
        }

        /// <summary>
        /// The inline data covers both OnReceivedError overloads. The expected address is the
        /// packaged error page with its query given in full, and CanGoBack must be false, so the
        /// error page has to be the only history entry left.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LoadError_LoadsErrorPageAndClearsHistory(bool sinceAndroid6)
        {
            MainActivity activity = Launch();
            WebView webview = activity.webview;
            webview.LoadUrl(Painel);

            if (sinceAndroid6)
            {
                webview.WebViewClient.OnReceivedError(webview, new Request(true), new WebResourceError { ErrorCode = ClientError.Timeout, Description = "net::ERR_TIMED_OUT" });
            }
            else
            {
                webview.WebViewClient.OnReceivedError(webview, ClientError.Timeout, "net::ERR_TIMED_OUT", Painel);
            }

            Assert.Equal("file:///android_asset/error.html?url=aHR0cHM6Ly9pbmZvcmVtb3RlLmV4YW1wbGUvbG9naW4=&errorCode=VGltZW91dA==&errorDescription=bmV0OjpFUlJfVElNRURfT1VU", webview.Url);
            Assert.False(webview.CanGoBack());
            Assert.Equal(ViewStates.Invisible, activity.FindViewById<View>(Resource.Id.imgSplash).Visibility);
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", "error.html")));
        }

        /// <summary>
        /// A request with IsForMainFrame false stands for a failed subresource: the page and its
        /// two-entry history must stay.
        /// </summary>
        [Fact]
        public void SubresourceError_KeepsPage()
        {
            WebView webview = Launch().webview;
            webview.LoadUrl(Painel);

            webview.WebViewClient.OnReceivedError(webview, new Request(false), new WebResourceError { ErrorCode = ClientError.Io });

            Assert.Equal(Painel, webview.Url);
            Assert.True(webview.CanGoBack());
        }

        record Request(bool IsForMainFrame) : IWebResourceRequest;

        /// <summary>
        /// The first back press pops Painel; the second, with one entry left, must not leave Login.
        /// </summary>
        [Fact]
        public void BackKey_GoesBackInHistory_StaysOnFirstPage()
        {
            MainActivity activity = Launch();
            activity.webview.LoadUrl(Painel);

            activity.OnBackPressed();
            Assert.Equal(Login, activity.webview.Url);
            activity.OnBackPressed();
            Assert.Equal(Login, activity.webview.Url);
        }

        /// <summary>
        /// SdkInt is set to 32 for this test. When the user refuses, Grant is never called and
        /// Granted stays null.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PageMicrophone_GrantedOnlyWhenTheUserAllows(bool allows)
        {
            Build.VERSION.SdkInt = (BuildVersionCodes)32;
            Application.UserAllows = allows;
            var request = new PermissionRequest(new[] { "android.webkit.resource.AUDIO_CAPTURE" });

            Launch().webview.WebChromeClient.OnPermissionRequest(request);

            Assert.Equal(allows ? request.GetResources() : null, request.Granted);
        }

        /// <summary>
        /// One activity is started and finished before the checked launch. Notification 1820 must
        /// be posted once: calling startNotifications again leaves the same object in Active, and
        /// sending its content intent starts a third MainActivity, since Finish leaves activities
        /// in Activities.
        /// </summary>
        [Fact]
        public void Service_PostsItsOngoingNotificationOnce_TapOpensTheApp()
        {
            Launch().Finish();
            MainActivity activity = Launch();

            Notification notification = Notifications.Active[1820];
            Assert.Equal(("1820", "InfoRemote", "O sistema está sendo executado.", true), (notification.ChannelId, notification.Title, notification.Text, notification.Ongoing));
            Assert.Equal("InfoRemote", Notifications.Channels["1820"].Name);
            Assert.Equal(Resource.Drawable.icon, notification.SmallIcon);
            Assert.EndsWith("eldelor_padrao.png", notification.LargeIcon.File);
            activity.startNotifications();
            Assert.Same(notification, Notifications.Active[1820]);
            notification.ContentIntent.Send();
            Assert.IsType<MainActivity>(app.Activities[2]);
        }

        /// <summary>
        /// On API level 26, Defaults -1 is NotificationDefaults.All and Priority 2 is
        /// NotificationCompat.PriorityMax.
        /// </summary>
        [Fact]
        public void Service_OnAndroid8_NotificationWithDefaultsAndPriority()
        {
            Build.VERSION.SdkInt = BuildVersionCodes.O;
            Launch();

            Assert.Equal((-1, 2), (Notifications.Active[1820].Defaults, Notifications.Active[1820].Priority));
        }

        /// <summary>
        /// The blank page's address comes from WebView.LoadData, which joins data:, the MIME type,
        /// a comma and the data, so this expects text/html; charset=UTF-8 and the text InfoRemote.
        /// </summary>
        [Fact]
        public void Close_StopsTheServiceAndBlanksTheWebView()
        {
            Launch().Finish();
            MainActivity activity = Launch();
            Assert.NotEmpty(Notifications.Active);

            activity.Finish();

            Assert.Empty(Notifications.Active);
            Assert.Equal("data:text/html; charset=UTF-8,InfoRemote", activity.webview.Url);
        }

        /// <summary>
        /// MainActivity is expected to start off the calling thread, so the test waits up to two
        /// seconds for it.
        /// </summary>
        [Fact]
        public void Boot_AlarmOpensTheAppOnLogin()
        {
            new BootReceiver().OnReceive(app, new Intent(Intent.ActionBootCompleted));

            Assert.True(SpinWait.SpinUntil(() => app.Activities.Count == 1, 2000));
            Assert.Equal(Login, Assert.IsType<MainActivity>(app.Activities[0]).webview.Url);
        }

        /// <summary>
        /// On a 2400 by 1080 display, Rotation90 expects Landscape here and Rotation0 Portrait.
        /// MainActivity must follow at least 650 ms after the splash starts and within five
        /// seconds; Activities[0] is the splash itself.
        /// </summary>
        [Theory]
        [InlineData(DisplayRotation.Rotation90, ScreenOrientation.Landscape)]
        [InlineData(DisplayRotation.Rotation0, ScreenOrientation.Portrait)]
        public void Splash_OpensTheAppAfter650ms(DisplayRotation rotation, ScreenOrientation expected)
        {
            DeviceDisplay.MainDisplayInfo = new(2400, 1080, rotation);
            var clock = Stopwatch.StartNew();

            app.StartActivity(typeof(SplashActivity));

            Assert.Equal(expected, app.Activities[0].RequestedOrientation);
            Assert.True(SpinWait.SpinUntil(() => app.Activities.Count == 2, 5000));
            Assert.InRange(clock.ElapsedMilliseconds, 650, 5000);
            Assert.IsType<MainActivity>(app.Activities[1]);
        }
    }
}
