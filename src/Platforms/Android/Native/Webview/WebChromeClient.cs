/*
 * Answers web page permission requests by first asking the user for the Android microphone
 * permission. Once that is granted, it grants every resource the page requested, on the UI thread.
 */
using Android.App;
using Android.Webkit;
using System;
using Xamarin.Essentials;

namespace telreTec
{
    public class WebChromeClient : Android.Webkit.WebChromeClient
    {
        private Activity context;
        public WebChromeClient(Activity context)
        {
            this.context = context;
        }

        public async override void OnPermissionRequest(PermissionRequest? request)
        {
            PermissionStatus status = await Permissions.RequestAsync<Permissions.Microphone>();
            if (status == PermissionStatus.Granted)
            {
                context.RunOnUiThread(() =>
                {
                    request.Grant(request.GetResources());
                });
            }
        }
    }
}
