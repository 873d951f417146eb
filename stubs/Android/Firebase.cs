// Stand-in for Firebase (Xamarin.Firebase.Iid) on the phone: the app's registration token with the phone's push
// service, which StandIn.Device keeps. Push messages arrive through StandIn.Device.Push.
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
