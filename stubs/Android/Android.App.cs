// Stand-in for Android.App: the activity with its lifecycle (StandIn.Device drives it as the phone's activity
// manager does), the application context, the manifest attributes, alarms and pending intents, notifications and
// their channels, and dialogs (alert and date picker) that show on the screen until a button dismisses them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        public Intent Intent { get; set; }

        public bool IsFinishing { get; internal set; }

        public override void StartActivity(Intent intent) => StandIn.Device.StartActivity(intent, this);

        public void Finish() => StandIn.Device.Finish(this);

        /// <summary>
        /// Shows the phone's permission dialog; the answer comes to OnRequestPermissionsResult.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => StandIn.Device.RequestPermissions(this, permissions, requestCode);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        /// <summary>
        /// The back key when nothing in the activity took it: a task's root activity goes to the background
        /// (Android 12 and later), any other finishes.
        /// </summary>
        public virtual void OnBackPressed() => StandIn.Device.Back(this);

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        // The activity manager's calls (StandIn.Device).
        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);
    }

    public class Application : Context
    {
        /// <summary>
        /// The one application context of the app's process.
        /// </summary>
        public static Context Context { get; } = new Application();
    }

    /// <summary>
    /// A component the phone starts without a screen (the app's manifest names it with [Service]).
    /// </summary>
    public class Service : Context
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
        public bool AutoVerify { get; set; }
        public int Priority { get; set; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000,
    }

    /// <summary>
    /// A token for an intent the phone sends later on the app's behalf. Asking again for the same kind, request
    /// code and intent (extras aside) gives the same token.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        static List<PendingIntent> Tokens => StandIn.Device.PendingIntents;

        PendingIntent(bool broadcast, int requestCode, Intent intent)
        {
            IsBroadcast = broadcast;
            RequestCode = requestCode;
            Intent = intent;
        }

        internal bool IsBroadcast { get; }
        internal int RequestCode { get; }
        internal Intent Intent { get; private set; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            Get(true, requestCode, intent, flags);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            Get(false, requestCode, intent, flags);

        static PendingIntent Get(bool broadcast, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Tokens)
            {
                var existing = Tokens.FirstOrDefault(t => t.IsBroadcast == broadcast && t.RequestCode == requestCode && t.Intent.FilterEquals(intent));
                if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
                {
                    Tokens.Remove(existing);
                    existing = null;
                }
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                    {
                        existing.Intent = new Intent(intent);
                    }
                    return existing;
                }
                if ((flags & PendingIntentFlags.NoCreate) != 0)
                {
                    return null;
                }
                var token = new PendingIntent(broadcast, requestCode, new Intent(intent));
                Tokens.Add(token);
                return token;
            }
        }

        public void Cancel()
        {
            lock (Tokens)
            {
                Tokens.Remove(this);
            }
        }

        /// <summary>
        /// The phone sends the intent: a broadcast to its receiver, or an activity start.
        /// </summary>
        public void Send()
        {
            if (IsBroadcast)
            {
                StandIn.Device.SendBroadcast(new Intent(Intent));
            }
            else
            {
                StandIn.Device.StartActivity(new Intent(Intent));
            }
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3,
    }

    /// <summary>
    /// The phone's alarm service: an alarm is kept (one per pending intent) until it is fired or cancelled.
    /// </summary>
    public class AlarmManager : Java.Lang.Object
    {
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => StandIn.Device.SetAlarm(type, triggerAtMillis, operation);

        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set(type, triggerAtMillis, operation);

        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set(type, triggerAtMillis, operation);

        public void SetAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set(type, triggerAtMillis, operation);

        public void Cancel(PendingIntent operation) => StandIn.Device.CancelAlarm(operation);
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        Notification()
        {
        }

        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public int SmallIcon { get; private set; }
        public bool AutoCancel { get; private set; }
        public PendingIntent ContentIntent { get; private set; }

        /// <summary>
        /// The id it was posted under (Notify).
        /// </summary>
        public int Id { get; internal set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                _notification.SmallIcon = icon;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Notification Build() => (Notification)_notification.MemberwiseClone();
        }
    }

    /// <summary>
    /// The phone's notification service: posted notifications stay in the notification shade (StandIn.Device
    /// .Notifications) until cancelled or tapped. Without the notification permission, or on a channel the app
    /// did not create, a notification is dropped, as Android 13 does.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) => StandIn.Device.CreateChannel(channel);

        public void Notify(int id, Notification notification) => StandIn.Device.Notify(id, notification);

        public void Cancel(int id) => StandIn.Device.CancelNotification(id);

        public void CancelAll() => StandIn.Device.CancelAllNotifications();

        public bool AreNotificationsEnabled() => StandIn.Device.IsGranted(StandIn.Device.PostNotifications);
    }

    /// <summary>
    /// A window over the activity until one of its buttons is tapped (or it is dismissed). The screen reads
    /// Title, Message, Items, Input and Buttons.
    /// </summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        public virtual string Title { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// A list to pick from (an action sheet); picking one is a click with its index.
        /// </summary>
        public string[] Items { get; set; }

        public EventHandler<DialogClickEventArgs> ItemsHandler { get; set; }

        /// <summary>
        /// A text field in the dialog (a prompt), null when there is none.
        /// </summary>
        public Android.Widget.EditText Input { get; set; }

        public event EventHandler DismissEvent;

        /// <summary>
        /// Raised when the dialog is closed without a button (the back key).
        /// </summary>
        public event EventHandler CancelEvent;

        /// <summary>
        /// The buttons, positive first: (which, text).
        /// </summary>
        public IReadOnlyList<(int Which, string Text)> Buttons => _buttons.Select(b => (b.Key, b.Value.Text)).ToList();

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => _buttons[whichButton] = (text, handler);

        public void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                StandIn.Device.ShowDialog(this);
            }
        }

        public void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                StandIn.Device.DismissDialog(this);
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Cancel()
        {
            if (IsShowing)
            {
                CancelEvent?.Invoke(this, EventArgs.Empty);
                Dismiss();
            }
        }

        /// <summary>
        /// A tap on a button: its handler runs (else the dialog's own action) and the dialog closes.
        /// </summary>
        public void Click(int which)
        {
            Dismiss();
            if (_buttons.TryGetValue(which, out var button) && button.Handler != null)
            {
                button.Handler(this, new DialogClickEventArgs(which));
            }
            else
            {
                OnClick(which);
            }
        }

        /// <summary>
        /// A tap on an item of the list; the dialog closes.
        /// </summary>
        public void ClickItem(int index)
        {
            Dismiss();
            ItemsHandler?.Invoke(this, new DialogClickEventArgs(index));
        }

        protected virtual void OnClick(int which)
        {
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonPositive, text, handler);

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNegative, text, handler);

        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNeutral, text, handler);
    }

    /// <summary>
    /// The phone's date dialog: its picker starts on the given date; OK (unless the app replaced the positive
    /// button) hands the picked date to the callback.
    /// </summary>
    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> _callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : base(context)
        {
            _callBack = callBack;
            DatePicker = new Android.Widget.DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetButton(ButtonPositive, "OK", null);
            SetButton(ButtonNegative, "Annuleren", null);
        }

        public Android.Widget.DatePicker DatePicker { get; }

        public override string Title
        {
            get => DatePicker.DateTime.ToString("ddd d MMM yyyy");
            set { }
        }

        protected override void OnClick(int which)
        {
            if (which == ButtonPositive)
            {
                _callBack?.Invoke(this, new DateSetEventArgs(DatePicker.DateTime));
            }
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date)
            {
                Date = date;
            }

            public DateTime Date { get; }
        }
    }
}
