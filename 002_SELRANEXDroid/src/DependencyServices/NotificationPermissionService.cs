using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Notifications;
using Xamarin.Essentials;

namespace SELRANEX.Droid.DependencyServices
{
    /// <summary>
    /// From Android 13 the user grants the POST_NOTIFICATIONS permission; a refusal can only be undone in the
    /// app's notification settings. The push token comes from Firebase.
    /// </summary>
    public class NotificationPermissionService : INotificationPermissionService
    {
        public Task<bool> IsNotificationPermissionGrantedAsync()
        {
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            return Task.FromResult(manager.AreNotificationsEnabled());
        }

        /// <summary>
        /// Asks once through the system dialog; on a grant the app registers for push at once.
        /// </summary>
        public async Task<bool> RequestNotificationPermissionAsync()
        {
            var granted = await IsNotificationPermissionGrantedAsync();
            if (!granted && Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                granted = await Permissions.RequestAsync<PostNotificationsPermission>() == PermissionStatus.Granted;
            }
            if (granted)
            {
                RegisterForRemoteNotifications();
            }
            return granted;
        }

        /// <summary>
        /// Stores the device's push token where the MNS registration reads it.
        /// </summary>
        public void RegisterForRemoteNotifications()
        {
            var token = Firebase.Iid.FirebaseInstanceId.Instance.Token;
            if (!string.IsNullOrEmpty(token))
            {
                Preferences.Set(Constants.NotificationDeviceTokenKey, token);
                BraroNix.Notification.Notification.NotificationToken = token;
            }
        }

        /// <summary>
        /// Opens the app's notification settings; the flag makes the next check after return register again.
        /// </summary>
        public void OpenNotificationSettings()
        {
            Preferences.Set(Constants.HasOpenedOsNotificationSettings, true);
            var intent = new Intent(Settings.ActionAppNotificationSettings);
            intent.PutExtra(Settings.ExtraAppPackage, Application.Context.PackageName);
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        private class PostNotificationsPermission : Permissions.BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { ("android.permission.POST_NOTIFICATIONS", true) };
        }
    }
}
