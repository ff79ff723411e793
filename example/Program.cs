// The start, doing Android's part on the stand-in: no argument is a tap on the launcher icon; an
// https address is following that link, a VIEW intent to the activity whose [IntentFilter] matches
// it; "boot" is the BOOT_COMPLETED broadcast to the receivers that listen for it. Then it prints
// what the phone shows.
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Webkit;
using telreTec;

// A single shared application, so every activity, toast and notification printed below is gathered
// in one place.
var app = (Application)Application.Context;
Type[] types = typeof(MainActivity).Assembly.GetTypes();
if (args.Length == 0)
{
    // Single throws unless exactly one activity is marked MainLauncher.
    app.StartActivity(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
}
else if (args[0] == "boot")
{
    // A receiver needs both attributes, and its filter must list BOOT_COMPLETED; each gets a fresh
    // instance.
    foreach (Type receiver in types.Where(t => t.GetCustomAttribute<BroadcastReceiverAttribute>() != null && t.GetCustomAttribute<IntentFilterAttribute>()?.Actions.Contains(Intent.ActionBootCompleted) == true))
    {
        ((BroadcastReceiver)Activator.CreateInstance(receiver)).OnReceive(app, new Intent(Intent.ActionBootCompleted));
    }
    // Receivers may start an activity later, on a timer, so wait up to 5 s for the first one, then
    // print whatever exists.
    SpinWait.SpinUntil(() => app.Activities.Count > 0, 5000);
}
else
{
    var uri = Android.Net.Uri.Parse(args[0]);
    // The first activity whose filter has VIEW, the scheme, the host and a path prefix of the
    // address wins.
    Type activity = types.FirstOrDefault(t => t.GetCustomAttribute<IntentFilterAttribute>() is IntentFilterAttribute filter && filter.Actions.Contains(Intent.ActionView)
        && filter.DataSchemes.Contains(uri.Scheme) && filter.DataHosts.Contains(uri.Host) && filter.DataPathPrefixes.Any(uri.Path.StartsWith));
    if (activity == null)
    {
        Console.WriteLine("No activity of the app opens " + args[0] + ": nothing started.");
        // Exit code 1 tells the caller that nothing was started.
        return 1;
    }
    app.StartActivity(new Intent(Intent.ActionView) { Component = activity, Data = uri });
}

foreach (Activity activity in app.Activities)
{
    WebView webview = activity.FindViewById<WebView>(Resource.Id.webview);
    Console.WriteLine(activity.GetType().Name + ", " + activity.RequestedOrientation);
    Console.WriteLine("address: " + webview.Url);
    Console.WriteLine("user agent: " + webview.Settings.UserAgentString);
}
app.Toasts.ForEach(toast => Console.WriteLine("toast: " + toast));
foreach (var (id, notification) in ((NotificationManager)app.GetSystemService(Context.NotificationService)).Active)
{
    Console.WriteLine("notification " + id + ": " + notification.Title + " / " + notification.Text);
}
return 0;
