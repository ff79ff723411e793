/*
 * Controls navigation and loading state for a WebView. Links under the base URL stay in the
 * WebView and all others open externally. A loading image is shown while a page loads and hidden
 * when it finishes. Main-frame load errors replace the page with a bundled error page that carries
 * base64-encoded details.
 */
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace telreTec
{
    public class WebViewClient : Android.Webkit.WebViewClient
    {
        private List<ClientError> Errors = new List<ClientError>
        {
            ClientError.BadUrl,
            ClientError.RedirectLoop,
            ClientError.ProxyAuthentication,
            ClientError.Connect,
            ClientError.Timeout,
            ClientError.FailedSslHandshake,
            ClientError.Io
        };


        /// <summary>
        /// Base URL prefix that decides in-app navigation; it is also the root of the login link
        /// given to the error page.
        /// </summary>
        private string wurl;
        private ImageView loadingImageView;

        public WebViewClient(string wurl, ImageView loadingImageView) : base()
        {
            this.wurl = wurl;
            this.loadingImageView = loadingImageView;
        }

        [Obsolete]
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            if (url.StartsWith(wurl))
            {
                return false;
            }
            else
            {
                Launcher.OpenAsync(url);
                return true;
            }
        }

        public override void OnPageStarted(WebView? view, string? url, Bitmap? favicon)
        {
            base.OnPageStarted(view, url, favicon);
            if (loadingImageView.Visibility == ViewStates.Invisible)
            {
                loadingImageView.Visibility = ViewStates.Visible;
            }
        }


        public override void OnPageFinished(WebView? view, string? url)
        {
            base.OnPageFinished(view, url);
            // The WebView becomes visible after the first finished load, including when the
            // bundled error page finishes loading.
            if (view.Visibility != ViewStates.Visible)
            {
                view.Visibility = ViewStates.Visible;
            }
            if (loadingImageView.Visibility == ViewStates.Visible)
            {
                loadingImageView.Visibility = ViewStates.Invisible;
            }
        }

#pragma warning disable CS0672
        [Obsolete]
        public override void OnReceivedError(WebView webview, ClientError error, string description, string failingUrl) //Android 6 abaixo
        {
            displayError(webview, error, description);
        }

        public override void OnReceivedError(WebView? webview, IWebResourceRequest? request, WebResourceError? error) //Android 6 acima
        {
            // Only main-frame failures show the error page, so failed images, scripts or iframes
            // leave the current page in place.
            if (request.IsForMainFrame)
            {
                displayError(webview, error.ErrorCode, error.Description);
            }
        }
#pragma warning restore CS0672

        private void displayError(WebView webview, ClientError error, string error_description)
        {
            // The query holds wurl plus "/login", the error enum name and the description, each
            // run through Utils.encodeToBase64, which gives an empty value if encoding fails.
            webview.LoadUrl("file:///android_asset/error.html" +
                                "?url=" + Utils.encodeToBase64(wurl + "/login") +
                                "&errorCode=" + Utils.encodeToBase64(error.ToString()) +
                                "&errorDescription=" + Utils.encodeToBase64(error_description));
            webview.ClearHistory();
            if (loadingImageView.Visibility == ViewStates.Visible)
            {
                loadingImageView.Visibility = ViewStates.Invisible;
            }
        }
    }
}
