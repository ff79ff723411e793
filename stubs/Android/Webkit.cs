// Stand-in for Mono.Android's Android.Webkit: a WebView that keeps its settings, clients, address and
// history. It fetches and renders nothing: the callers call the clients as the renderer would.
using Android.Graphics;
using Android.Views;

namespace Android.Webkit
{
    public enum CacheModes { Default = -1, Normal = 0 }

    public enum ClientError
    {
        ProxyAuthentication = -5, Connect = -6, Io = -7, Timeout = -8, RedirectLoop = -9, FailedSslHandshake = -11, BadUrl = -12
    }

    public class WebView : View
    {
        readonly List<string> history = new();
        public WebSettings Settings { get; } = new();
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }
        public string Url => history.LastOrDefault();
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
        /// <summary>
        /// Only the address is recorded: nothing is fetched and no client is called, unlike
        /// Android's WebView.
        /// </summary>
        public void LoadUrl(string url) => history.Add(url);
        public void LoadData(string data, string mimeType, string encoding) => LoadUrl("data:" + mimeType + "," + data);
        public bool CanGoBack() => history.Count > 1;
        public void GoBack() => history.RemoveAt(history.Count - 1);
        public void ClearHistory() => history.RemoveRange(0, history.Count - 1);
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled, DomStorageEnabled, MediaPlaybackRequiresUserGesture = true;
        public CacheModes CacheMode = CacheModes.Default;
        /// <summary>
        /// The user agent is fixed here, where Android's default depends on the device and WebView
        /// version.
        /// </summary>
        public string UserAgentString = "Mozilla/5.0 (Linux; Android 14) Mobile Safari/537.36";
    }

    public interface IWebResourceRequest { bool IsForMainFrame { get; } }

    public class WebResourceError
    {
        public ClientError ErrorCode { get; init; }
        public string Description { get; init; }
    }

    public class WebViewClient
    {
        [Obsolete]
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        [Obsolete]
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
    }

    public class WebChromeClient
    {
        public virtual void OnPermissionRequest(PermissionRequest request) { }
    }

    public class PermissionRequest
    {
        readonly string[] resources;
        public PermissionRequest(string[] resources) => this.resources = resources;
        public string[] Granted { get; private set; }
        public string[] GetResources() => resources;
        public void Grant(string[] resources) => Granted = resources;
    }
}
