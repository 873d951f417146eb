using System;
using System.Linq;
using Android.App;
using Android.Content;
using SELRANEX.Droid.Helpers;
using SELRANEX.Net.Services.Notifications;

namespace SELRANEX.Droid.DependencyServices
{
    /// <summary>
    /// Local reminders: an alarm per id wakes AlarmHandler, which shows the reminder. It uses only the
    /// application context, because a broadcast can start it without an activity.
    /// </summary>
    public class AndroidNotificationManager : INotificationService
    {
        private const string ChannelId = "herinneringen";
        private const string ScheduledIdsKey = "ScheduledIds";
        private static int _shownId;

        private readonly Context _context = Application.Context;

        public AndroidNotificationManager()
        {
            var manager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(new NotificationChannel(ChannelId, "Herinneringen", NotificationImportance.Default));
            Instance = this;
        }

        /// <summary>
        /// The last one made; null until the first.
        /// </summary>
        public static AndroidNotificationManager Instance { get; private set; }

        private ISharedPreferences Scheduled => _context.GetSharedPreferences("AndroidNotificationManager", FileCreationMode.Private);

        /// <summary>
        /// The id is the alarm's request code, so scheduling an id again replaces its alarm.
        /// </summary>
        public void ScheduleNotification(string title, string message, DateTime notifyTime, int id)
        {
            var intent = new Intent(_context, typeof(AlarmHandler));
            intent.PutExtra("title", title);
            intent.PutExtra("message", message);
            var pendingIntent = PendingIntent.GetBroadcast(_context, id, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
            var alarmManager = (AlarmManager)_context.GetSystemService(Context.AlarmService);
            alarmManager.SetAndAllowWhileIdle(AlarmType.RtcWakeup, new DateTimeOffset(notifyTime).ToUnixTimeMilliseconds(), pendingIntent);

            var ids = ScheduledIds().Append(id).Distinct();
            Scheduled.Edit().PutString(ScheduledIdsKey, string.Join(",", ids)).Commit();
        }

        /// <summary>
        /// Cancels every alarm scheduled through ScheduleNotification.
        /// </summary>
        public void CancelAllLocalNotifications()
        {
            var alarmManager = (AlarmManager)_context.GetSystemService(Context.AlarmService);
            foreach (var id in ScheduledIds())
            {
                var pendingIntent = PendingIntent.GetBroadcast(_context, id, new Intent(_context, typeof(AlarmHandler)), PendingIntentFlags.NoCreate | PendingIntentFlags.Immutable);
                if (pendingIntent != null)
                {
                    alarmManager.Cancel(pendingIntent);
                    pendingIntent.Cancel();
                }
            }
            Scheduled.Edit().Remove(ScheduledIdsKey).Commit();
        }

        /// <summary>
        /// Takes the app's shown notifications out of the notification shade.
        /// </summary>
        public void RemovePendingNotifications()
        {
            var manager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            manager.CancelAll();
        }

        /// <summary>
        /// Android has no number on the app icon; the launcher marks the icon from the notifications shown.
        /// </summary>
        public void SetBadgeCount(int count)
        {
        }

        /// <summary>
        /// Shows a reminder; a tap opens the app.
        /// </summary>
        public void Show(string title, string message)
        {
            var open = new Intent(_context, typeof(MainActivity));
            var pendingIntent = PendingIntent.GetActivity(_context, 0, open, PendingIntentFlags.Immutable);
            var notification = new Notification.Builder(_context, ChannelId)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .Build();
            var manager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            manager.Notify(++_shownId, notification);
        }

        private int[] ScheduledIds() =>
            (Scheduled.GetString(ScheduledIdsKey, null) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
    }
}
