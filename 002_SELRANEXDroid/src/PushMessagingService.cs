using Android.App;
using Firebase.Messaging;
using SELRANEX.Net.Resources;
using Xamarin.Essentials;

namespace SELRANEX.Droid
{
    /// <summary>
    /// The app's receiver of the push service. Its token for this device is kept where MainActivity and the MNS
    /// registration read it; BraroNix holds it until it is initialised.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushMessagingService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            Preferences.Set(Constants.NotificationDeviceTokenKey, token);
            BraroNix.Notification.Notification.NotificationToken = token;
        }
    }
}
