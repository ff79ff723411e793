// Stand-in for AndroidX's AppCompatActivity and NotificationCompat.Builder: a builder whose
// Notification holds what was set on it.
using Android.App;
using Android.Content;
using Android.Graphics;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityMax = 2;

        public class Builder
        {
            readonly Notification notification = new();
            public Builder(Context context, string channelId) => notification.ChannelId = channelId;
            public Builder SetAutoCancel(bool autoCancel) => Set(() => notification.AutoCancel = autoCancel);
            public Builder SetOngoing(bool ongoing) => Set(() => notification.Ongoing = ongoing);
            public Builder SetSmallIcon(int icon) => Set(() => notification.SmallIcon = icon);
            public Builder SetLargeIcon(Bitmap icon) => Set(() => notification.LargeIcon = icon);
            /// <summary>
            /// The sound is ignored here, unlike AndroidX, whose builder sets it on the
            /// notification.
            /// </summary>
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetContentTitle(string title) => Set(() => notification.Title = title);
            public Builder SetContentText(string text) => Set(() => notification.Text = text);
            public Builder SetContentIntent(PendingIntent intent) => Set(() => notification.ContentIntent = intent);
            public Builder SetColor(int argb) => Set(() => notification.Color = argb);
            public Builder SetDefaults(int defaults) => Set(() => notification.Defaults = defaults);
            public Builder SetPriority(int priority) => Set(() => notification.Priority = priority);
            /// <summary>
            /// Every call returns the one shared Notification, unlike AndroidX, which builds a new
            /// one.
            /// </summary>
            public Notification Build() => notification;

            Builder Set(Action set)
            {
                set();
                return this;
            }
        }
    }
}
