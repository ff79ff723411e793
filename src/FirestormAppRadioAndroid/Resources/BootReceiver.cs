/*
 * Relaunches the app once the device finishes booting. On the boot-completed broadcast it
 * schedules an exact wake-up alarm one millisecond ahead, and the alarm's pending intent opens
 * MainActivity.
 */
using Android.App;
using Android.Content;

namespace telreTec
{
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { Intent.ActionBootCompleted }, Categories = new[] { Intent.CategoryDefault }, Priority = int.MaxValue)]
    public class BootReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            AlarmManager alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
            using Java.Util.Calendar alarmStartTime = Java.Util.Calendar.Instance;
            // Adding one millisecond puts the alarm just after now, so it fires almost at once.
            // RtcWakeup makes it fire even while the device sleeps.
            alarmStartTime.Add(Java.Util.CalendarField.Millisecond, 1);
            Intent alarmIntent = new(Application.Context, typeof(MainActivity));
            PendingIntent pendingIntent = PendingIntent.GetActivity(Application.Context, 0, alarmIntent, PendingIntentFlags.Immutable | PendingIntentFlags.OneShot);
            alarmManager.SetExact(AlarmType.RtcWakeup, alarmStartTime.TimeInMillis, pendingIntent);
        }
    }
}
