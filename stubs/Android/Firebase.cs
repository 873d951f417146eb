// Stand-in for Firebase (Xamarin.Firebase.Iid, Xamarin.Firebase.Messaging) on the phone: the app's registration
// token with the phone's push service, which StandIn.Device keeps and hands to the app's messaging service when it
// makes one. Push messages arrive through StandIn.Device.Push.
namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        FirebaseInstanceId()
        {
        }

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token => StandIn.Device.PushToken;
    }
}

namespace Firebase.Messaging
{
    /// <summary>
    /// The app's receiver of the push service (a [Service] with the MESSAGING_EVENT filter).
    /// </summary>
    public class FirebaseMessagingService : Android.App.Service
    {
        /// <summary>
        /// The push service made a new token for the app on this phone.
        /// </summary>
        public virtual void OnNewToken(string token)
        {
        }
    }
}
