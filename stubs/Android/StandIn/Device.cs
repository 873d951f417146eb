// Stand-in for the phone itself: the folder where it keeps everything the app stores (files, preferences, key
// store, databases) and what it reports about the installed app and its screen; and the phone's system services
// that the app's code reaches through Android: the main thread (Loop), the activity manager (lifecycle, intents,
// back key, app links), the other apps that show URLs (browser, dialer), broadcasts and the app's manifest
// receivers, alarms, the notification shade, runtime permissions and the dialogs over the activity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace StandIn
{
    public static class Device
    {
        public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";

        /// <summary>
        /// Everything the device keeps lives under this folder; point it at a new folder for a fresh device.
        /// </summary>
        public static string DataFolder { get; set; } =
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SELRANEX_DEVICE_DIR"))
                ? Path.Combine(Path.GetTempPath(), "selranex-device")
                : Environment.GetEnvironmentVariable("SELRANEX_DEVICE_DIR");

        // The installed app as its package declares it.
        public static string PackageName { get; set; } = "nl.example.selranex";
        public static string AppName { get; set; } = "SELRANEX";
        public static string AppVersion { get; set; } = "1.0.0";

        /// <summary>
        /// The phone's language setting, as Java names it.
        /// </summary>
        public static string Language { get; set; } = "nl_NL";

        // The screen in pixels, and pixels per density-independent pixel.
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 2400;
        public static float Density { get; set; } = 3;

        static MainLoop _loop;
        static readonly List<(Type Type, ActivityAttribute Activity, IntentFilterAttribute[] Filters)> ManifestActivities = new List<(Type, ActivityAttribute, IntentFilterAttribute[])>();
        static readonly List<(Type Type, IntentFilterAttribute[] Filters)> ManifestReceivers = new List<(Type, IntentFilterAttribute[])>();
        static readonly List<Type> MessagingServices = new List<Type>();
        static readonly List<Activity> Task = new List<Activity>();
        static readonly List<string> OutsideApps = new List<string>();
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly List<(long At, PendingIntent Operation)> AlarmList = new List<(long, PendingIntent)>();
        static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
        static readonly List<Notification> Shade = new List<Notification>();
        static readonly List<Dialog> DialogList = new List<Dialog>();
        internal static readonly List<PendingIntent> PendingIntents = new List<PendingIntent>();
        static bool _inBackground;
        static int _pushes;

        /// <summary>
        /// The phone's main thread.
        /// </summary>
        public static MainLoop Loop => _loop ??= new MainLoop();

        /// <summary>
        /// Puts the app's package on the phone: its activities and receivers as its manifest declares them
        /// (the [Activity], [BroadcastReceiver] and [IntentFilter] attributes), in place of an earlier install.
        /// </summary>
        public static void Install(Assembly app)
        {
            ManifestActivities.Clear();
            ManifestReceivers.Clear();
            MessagingServices.Clear();
            foreach (var type in app.GetTypes().Where(t => !t.IsAbstract))
            {
                var filters = type.GetCustomAttributes<IntentFilterAttribute>().ToArray();
                if (typeof(Activity).IsAssignableFrom(type) && type.GetCustomAttribute<ActivityAttribute>() is ActivityAttribute activity)
                {
                    ManifestActivities.Add((type, activity, filters));
                }
                else if (typeof(BroadcastReceiver).IsAssignableFrom(type) && type.GetCustomAttribute<BroadcastReceiverAttribute>() != null)
                {
                    ManifestReceivers.Add((type, filters));
                }
                else if (typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(type) && type.GetCustomAttribute<ServiceAttribute>() != null
                    && filters.Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")))
                {
                    MessagingServices.Add(type);
                }
            }
        }

        /// <summary>
        /// Switches the phone on with what its data folder holds: a new main thread, no activities, alarms,
        /// notifications or dialogs.
        /// </summary>
        public static void PowerOn(string dataFolder = null)
        {
            DataFolder = dataFolder ?? DataFolder;
            // On the phone the app's personal folder (MyDocuments) is its files folder; .NET here takes it from
            // XDG_DOCUMENTS_DIR.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(Path.Combine(DataFolder, "files")).FullName);
            _loop?.Stop();
            _loop = new MainLoop();
            lock (Task)
            {
                Task.Clear();
                OutsideApps.Clear();
                Receivers.Clear();
                AlarmList.Clear();
                Shade.Clear();
                DialogList.Clear();
                PendingIntents.Clear();
                _inBackground = false;
            }
        }

        /// <summary>
        /// Switches the phone off: the app's main thread stops.
        /// </summary>
        public static void PowerOff() => _loop?.Stop();

        // ---------------------------------------------------------------- activities

        /// <summary>
        /// The app's activities, bottom first.
        /// </summary>
        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (Task)
                {
                    return Task.ToList();
                }
            }
        }

        /// <summary>
        /// The app's activity on the screen; null while another app (or the home screen) is in front.
        /// </summary>
        public static Activity ForegroundActivity
        {
            get
            {
                lock (Task)
                {
                    return _inBackground || OutsideApps.Count > 0 ? null : Task.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// What the other apps in front of this one show ("browser https://..."), the front one last.
        /// </summary>
        public static IReadOnlyList<string> Outside
        {
            get
            {
                lock (Task)
                {
                    return OutsideApps.ToList();
                }
            }
        }

        /// <summary>
        /// A tap on the app's icon: the launcher activity starts (as the app's process starts, the push service
        /// makes the app's token if it has none yet), or the app comes back to the front.
        /// </summary>
        public static void Launch()
        {
            var launcher = ManifestActivities.First(a => a.Activity.MainLauncher);
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            intent.Component = new ComponentName(Application.Context, launcher.Type);
            lock (Task)
            {
                if (Task.Count > 0)
                {
                    OutsideApps.Clear();
                    Loop.Post(() => BringToFront());
                    return;
                }
            }
            _ = PushToken;
            StartActivity(intent);
        }

        /// <summary>
        /// The user leaves the app for the home screen: the activity pauses and stops.
        /// </summary>
        public static void Home() => Loop.Post(SendToBack);

        /// <summary>
        /// The user returns to the app (from the home screen or the recent apps).
        /// </summary>
        public static void Resume()
        {
            lock (Task)
            {
                OutsideApps.Clear();
            }
            Loop.Post(() => BringToFront());
        }

        /// <summary>
        /// The back key: an open dialog closes, another app in front goes back to this one, else the activity
        /// decides.
        /// </summary>
        public static void PressBack()
        {
            Loop.Post(() =>
            {
                var dialog = Dialogs.LastOrDefault();
                if (dialog != null)
                {
                    dialog.Cancel();
                    return;
                }
                lock (Task)
                {
                    if (OutsideApps.Count > 0)
                    {
                        OutsideApps.RemoveAt(OutsideApps.Count - 1);
                        if (OutsideApps.Count > 0)
                        {
                            return;
                        }
                    }
                    else
                    {
                        Task.LastOrDefault()?.OnBackPressed();
                        return;
                    }
                }
                BringToFront();
            });
        }

        internal static void Back(Activity activity)
        {
            lock (Task)
            {
                if (Task.Count > 1)
                {
                    Finish(activity);
                    return;
                }
            }
            SendToBack();
        }

        static void SendToBack()
        {
            Activity top;
            lock (Task)
            {
                if (_inBackground || Task.Count == 0)
                {
                    _inBackground = true;
                    return;
                }
                _inBackground = true;
                top = Task.Last();
            }
            top.PerformPause();
            top.PerformStop();
            top.PerformSaveInstanceState(new Bundle());
        }

        static void BringToFront(Intent newIntent = null)
        {
            Activity top;
            lock (Task)
            {
                top = Task.LastOrDefault();
                if (top == null)
                {
                    return;
                }
                if (!_inBackground)
                {
                    if (newIntent != null)
                    {
                        top.PerformPause();
                        top.PerformNewIntent(newIntent);
                        top.PerformResume();
                    }
                    return;
                }
                _inBackground = false;
            }
            if (newIntent != null)
            {
                top.PerformNewIntent(newIntent);
            }
            top.PerformRestart();
            top.PerformStart();
            top.PerformResume();
        }

        internal static void Finish(Activity activity)
        {
            Loop.Post(() =>
            {
                bool wasTop;
                lock (Task)
                {
                    if (!Task.Contains(activity) || activity.IsFinishing)
                    {
                        return;
                    }
                    activity.IsFinishing = true;
                    wasTop = Task.Last() == activity && !_inBackground;
                    Task.Remove(activity);
                }
                if (wasTop)
                {
                    activity.PerformPause();
                    activity.PerformStop();
                }
                activity.PerformDestroy();
                lock (Task)
                {
                    if (Task.Count == 0)
                    {
                        _inBackground = false;
                        return;
                    }
                }
                if (wasTop)
                {
                    var below = Task.Last();
                    below.PerformRestart();
                    below.PerformStart();
                    below.PerformResume();
                }
            });
        }

        /// <summary>
        /// The activity manager takes an intent: to one of the app's activities (a new one, or the top one when
        /// it is single-top), or to another app on the phone, which comes to the front. Throws when no app on
        /// the phone handles it.
        /// </summary>
        internal static void StartActivity(Intent intent, Context from = null)
        {
            var target = ResolveAppActivity(intent);
            if (target == null)
            {
                var outside = ResolveOutside(intent) ?? throw new ActivityNotFoundException($"No Activity found to handle {intent}");
                int index;
                lock (Task)
                {
                    OutsideApps.Add(outside == "settings" ? $"settings {intent.Action.Substring("android.settings.".Length)}" : $"{outside} {intent.DataString}");
                    index = OutsideApps.Count - 1;
                }
                Loop.Post(SendToBack);
                if (outside == "browser")
                {
                    Browse(intent.DataString, index);
                }
                return;
            }

            var (type, attribute, _) = target.Value;
            Loop.Post(() =>
            {
                Activity top;
                lock (Task)
                {
                    OutsideApps.Clear();
                    top = Task.LastOrDefault();
                }
                var singleTop = attribute.LaunchMode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0;
                if (top != null && top.GetType() == type && singleTop)
                {
                    BringToFront(intent);
                    return;
                }

                var wasInBackground = _inBackground;
                if (top != null && !wasInBackground)
                {
                    top.PerformPause();
                }
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                lock (Task)
                {
                    Task.Add(activity);
                    _inBackground = false;
                }
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
                if (top != null && !wasInBackground)
                {
                    top.PerformStop();
                }
            });
        }

        internal static ComponentName ResolveActivity(Intent intent)
        {
            var app = ResolveAppActivity(intent);
            if (app != null)
            {
                return new ComponentName(Application.Context, app.Value.Type);
            }
            var outside = ResolveOutside(intent);
            return outside == null ? null : new ComponentName("com.android." + outside, outside);
        }

        static (Type Type, ActivityAttribute Activity, IntentFilterAttribute[] Filters)? ResolveAppActivity(Intent intent)
        {
            if (intent.Component != null)
            {
                var explicitTarget = ManifestActivities.Where(a => a.Type == intent.Component.Type).ToList();
                return explicitTarget.Count == 0 ? null : explicitTarget[0];
            }
            var matches = ManifestActivities.Where(a => a.Filters.Any(f => Matches(f, intent))).ToList();
            return matches.Count == 0 ? null : matches[0];
        }

        /// <summary>
        /// The phone's own apps: a browser for web pages, a dialer for phone numbers and the settings. No app
        /// store is installed.
        /// </summary>
        static string ResolveOutside(Intent intent)
        {
            if (intent.Action?.StartsWith("android.settings.", StringComparison.Ordinal) == true)
            {
                return "settings";
            }
            var scheme = intent.Data?.Scheme?.ToLowerInvariant();
            if (intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https"))
            {
                return "browser";
            }
            if ((intent.Action == Intent.ActionDial || intent.Action == Intent.ActionView) && scheme == "tel")
            {
                return "dialer";
            }
            return null;
        }

        /// <summary>
        /// The phone's browser loads the page: it follows redirects, and a redirect to an app link goes to the app
        /// (as after a DigiD login). Only the replacement servers on this machine are reached; a page elsewhere
        /// is shown by its address alone.
        /// </summary>
        static void Browse(string url, int index)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var start) || !start.IsLoopback)
            {
                return;
            }
            var busy = Loop.Busy();
            void Show(string text)
            {
                lock (Task)
                {
                    if (index < OutsideApps.Count && OutsideApps[index].StartsWith("browser ", StringComparison.Ordinal))
                    {
                        OutsideApps[index] = "browser " + text;
                    }
                }
            }
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    using var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false });
                    var current = start;
                    for (var hops = 0; hops < 10; hops++)
                    {
                        using var response = await http.GetAsync(current);
                        var status = (int)response.StatusCode;
                        if (status >= 300 && status < 400 && response.Headers.Location != null)
                        {
                            current = new Uri(current, response.Headers.Location);
                            if (IsAppLink(current.AbsoluteUri))
                            {
                                StartActivity(ViewIntent(current.AbsoluteUri));
                                return;
                            }
                            Show(current.AbsoluteUri);
                            if (!current.IsLoopback)
                            {
                                return;
                            }
                            continue;
                        }
                        Show($"{current.AbsoluteUri} ({status} {response.ReasonPhrase})");
                        return;
                    }
                }
                catch (System.Net.Http.HttpRequestException e)
                {
                    Show($"{url} (not reached: {e.Message})");
                }
                finally
                {
                    busy.Dispose();
                }
            });
        }

        static bool Matches(IntentFilterAttribute filter, Intent intent)
        {
            if (!filter.Actions.Contains(intent.Action))
            {
                return false;
            }
            if (intent.Categories.Any(c => !(filter.Categories ?? new string[0]).Contains(c) && c != Intent.CategoryDefault))
            {
                return false;
            }
            if (filter.DataScheme == null)
            {
                return intent.Data == null;
            }
            if (intent.Data == null || !Uri.TryCreate(intent.DataString, UriKind.Absolute, out var uri))
            {
                return false;
            }
            return string.Equals(uri.Scheme, filter.DataScheme, StringComparison.OrdinalIgnoreCase)
                && (filter.DataHost == null || string.Equals(uri.Host, filter.DataHost, StringComparison.OrdinalIgnoreCase))
                && (filter.DataPathPrefix == null || uri.AbsolutePath.StartsWith(filter.DataPathPrefix, StringComparison.Ordinal));
        }

        static Intent ViewIntent(string url) =>
            new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)).AddCategory(Intent.CategoryBrowsable);

        /// <summary>
        /// True when the phone opens the URL in the app itself (an app link or the app's own scheme).
        /// </summary>
        public static bool IsAppLink(string url) => ResolveAppActivity(ViewIntent(url)) != null;

        /// <summary>
        /// The phone opens the URL as a link tapped elsewhere: an app link goes to the app's activity (a new
        /// intent for the running one), any other URL to the phone's app for it (the browser loads a web page),
        /// which comes to the front. False when no app on the phone opens it.
        /// </summary>
        public static bool OpenUrl(string url)
        {
            try
            {
                StartActivity(ViewIntent(url));
                return true;
            }
            catch (ActivityNotFoundException)
            {
                return false;
            }
        }

        // ---------------------------------------------------------------- broadcasts and alarms

        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Task)
            {
                Receivers.Add((receiver, filter));
            }
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Task)
            {
                Receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        /// <summary>
        /// Delivers the broadcast on the main thread: to the receiver it names, else to every manifest receiver
        /// whose filter has its action and to every receiver registered for it.
        /// </summary>
        public static void SendBroadcast(Intent intent)
        {
            var targets = new List<BroadcastReceiver>();
            if (intent.Component?.Type != null)
            {
                targets.Add((BroadcastReceiver)Activator.CreateInstance(intent.Component.Type));
            }
            else
            {
                targets.AddRange(ManifestReceivers.Where(r => r.Filters.Any(f => f.Actions.Contains(intent.Action)))
                    .OrderByDescending(r => r.Filters.Max(f => f.Priority))
                    .Select(r => (BroadcastReceiver)Activator.CreateInstance(r.Type)));
                lock (Task)
                {
                    targets.AddRange(Receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver));
                }
            }
            foreach (var receiver in targets)
            {
                Loop.Post(() => receiver.OnReceive(Application.Context, intent));
            }
        }

        /// <summary>
        /// The phone restarts: its alarms are gone, and the boot broadcast goes out. (The app's process is the
        /// test's own, so it is not restarted.)
        /// </summary>
        public static void Reboot()
        {
            lock (Task)
            {
                AlarmList.Clear();
                Shade.Clear();
            }
            SendBroadcast(new Intent(Intent.ActionBootCompleted));
        }

        /// <summary>
        /// The alarms set, soonest first: when (local time) and the intent they send.
        /// </summary>
        public static IReadOnlyList<(DateTime At, Intent Intent)> Alarms
        {
            get
            {
                lock (Task)
                {
                    return AlarmList.OrderBy(a => a.At)
                        .Select(a => (DateTimeOffset.FromUnixTimeMilliseconds(a.At).LocalDateTime, new Intent(a.Operation.Intent))).ToList();
                }
            }
        }

        internal static void SetAlarm(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            if (type == AlarmType.ElapsedRealtime || type == AlarmType.ElapsedRealtimeWakeup)
            {
                triggerAtMillis += DateTimeOffset.Now.ToUnixTimeMilliseconds() - Environment.TickCount64;
            }
            lock (Task)
            {
                AlarmList.RemoveAll(a => a.Operation == operation);
                AlarmList.Add((triggerAtMillis, operation));
            }
        }

        internal static void CancelAlarm(PendingIntent operation)
        {
            lock (Task)
            {
                AlarmList.RemoveAll(a => a.Operation == operation);
            }
        }

        /// <summary>
        /// Fires every pending alarm now, soonest first; returns how many went off.
        /// </summary>
        public static int FireAlarms()
        {
            List<PendingIntent> due;
            lock (Task)
            {
                due = AlarmList.OrderBy(a => a.At).Select(a => a.Operation).ToList();
                AlarmList.Clear();
            }
            due.ForEach(operation => operation.Send());
            return due.Count;
        }

        // ---------------------------------------------------------------- notifications

        /// <summary>
        /// The notification shade, the newest last.
        /// </summary>
        public static IReadOnlyList<Notification> Notifications
        {
            get
            {
                lock (Task)
                {
                    return Shade.ToList();
                }
            }
        }

        internal static void CreateChannel(NotificationChannel channel)
        {
            lock (Task)
            {
                Channels[channel.Id] = channel;
            }
        }

        internal static void Notify(int id, Notification notification)
        {
            lock (Task)
            {
                if (!IsGranted(PostNotifications) || notification.ChannelId == null || !Channels.ContainsKey(notification.ChannelId))
                {
                    Console.Error.WriteLine($"[device] notification {id} dropped: no permission or no channel {notification.ChannelId}");
                    return;
                }
                Post(id, notification);
            }
        }

        static void Post(int id, Notification notification)
        {
            Shade.RemoveAll(n => n.Id == id);
            notification.Id = id;
            Shade.Add(notification);
        }

        internal static void CancelNotification(int id)
        {
            lock (Task)
            {
                Shade.RemoveAll(n => n.Id == id);
            }
        }

        internal static void CancelAllNotifications()
        {
            lock (Task)
            {
                Shade.Clear();
            }
        }

        /// <summary>
        /// A tap on a notification in the shade: its content intent goes out and it leaves the shade when it
        /// auto-cancels.
        /// </summary>
        public static void TapNotification(Notification notification)
        {
            lock (Task)
            {
                if (notification.AutoCancel)
                {
                    Shade.Remove(notification);
                }
            }
            notification.ContentIntent?.Send();
        }

        /// <summary>
        /// A push message arrives through the phone's push service (Firebase) with a deep link: the service shows
        /// it in the shade (when notifications are allowed), and a tap opens the launcher activity with the link
        /// in its "deeplink" extra (each message's with a request code of its own, so it opens its own link).
        /// </summary>
        public static void Push(string title, string body, string deeplink)
        {
            var launcher = ManifestActivities.First(a => a.Activity.MainLauncher);
            var intent = new Intent(Application.Context, launcher.Type).PutExtra("deeplink", deeplink);
            lock (Task)
            {
                if (!IsGranted(PostNotifications))
                {
                    Console.Error.WriteLine("[device] push message dropped: notifications are not allowed");
                    return;
                }
                var id = Shade.Count == 0 ? 1 : Shade.Max(n => n.Id) + 1;
                Post(id, new Notification.Builder(Application.Context, "fcm_fallback_notification_channel").SetContentTitle(title)
                    .SetContentText(body).SetAutoCancel(true).SetContentIntent(PendingIntent.GetActivity(Application.Context, ++_pushes, intent, PendingIntentFlags.Immutable)).Build());
            }
        }

        // ---------------------------------------------------------------- permissions and dialogs

        static string PermissionsFile => Path.Combine(DataFolder, "system", "permissions");

        /// <summary>
        /// Runtime permissions the user granted; kept by the phone across app starts.
        /// </summary>
        public static bool IsGranted(string permission) =>
            File.Exists(PermissionsFile) && File.ReadAllLines(PermissionsFile).Contains(permission);

        static void Grant(string permission) => SetGranted(permission, true);

        /// <summary>
        /// The user switches a permission in the phone's settings.
        /// </summary>
        public static void SetGranted(string permission, bool granted)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PermissionsFile));
            var granted_ = File.Exists(PermissionsFile) ? File.ReadAllLines(PermissionsFile).Where(p => p != permission).ToList() : new List<string>();
            if (granted)
            {
                granted_.Add(permission);
            }
            File.WriteAllLines(PermissionsFile, granted_);
        }

        /// <summary>
        /// The app's registration token with the phone's push service: made when first asked for, kept by the
        /// phone (in its data folder); a new one goes to the app's messaging services (OnNewToken).
        /// </summary>
        public static string PushToken
        {
            get
            {
                var path = Path.Combine(DataFolder, "system", "push-token");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    var token = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(48)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                    File.WriteAllText(path, token);
                    foreach (var service in MessagingServices.Distinct())
                    {
                        Loop.Post(() => ((Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(service)).OnNewToken(token));
                    }
                }
                return File.ReadAllText(path);
            }
        }

        /// <summary>
        /// The phone's permission dialog, one permission at a time; granted ones are not asked again. The answers
        /// go to the activity's OnRequestPermissionsResult.
        /// </summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => IsGranted(p) ? Permission.Granted : Permission.Denied).ToArray();
            void Ask(int index)
            {
                while (index < permissions.Length && results[index] == Permission.Granted)
                {
                    index++;
                }
                if (index == permissions.Length)
                {
                    activity.OnRequestPermissionsResult(requestCode, permissions, results);
                    return;
                }
                var dialog = new AlertDialog(activity);
                dialog.SetTitle($"{AppName} toestaan om {Describe(permissions[index])}?");
                dialog.SetButton("Toestaan", (s, e) =>
                {
                    Grant(permissions[index]);
                    results[index] = Permission.Granted;
                    Ask(index + 1);
                });
                dialog.SetButton2("Niet toestaan", (s, e) => Ask(index + 1));
                dialog.Show();
            }
            Loop.Post(() => Ask(0));
        }

        static string Describe(string permission) =>
            permission == PostNotifications ? "je meldingen te sturen" : permission == ReadExternalStorage ? "foto's en media op je apparaat te openen" : permission.Substring(permission.LastIndexOf('.') + 1);

        /// <summary>
        /// The dialogs open over the activity, the front one last.
        /// </summary>
        public static IReadOnlyList<Dialog> Dialogs
        {
            get
            {
                lock (Task)
                {
                    return DialogList.ToList();
                }
            }
        }

        internal static void ShowDialog(Dialog dialog)
        {
            lock (Task)
            {
                DialogList.Add(dialog);
            }
        }

        internal static void DismissDialog(Dialog dialog)
        {
            lock (Task)
            {
                DialogList.Remove(dialog);
            }
        }
    }
}
