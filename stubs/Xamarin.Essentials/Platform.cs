// Stand-in for Xamarin.Essentials.Platform on Android: the activity Essentials works with (the one Init was given,
// or the app's activity the phone has in front since), the application context, and the runtime permission
// requests Essentials makes, answered through OnRequestPermissionsResult as the activity passes the results on.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        static readonly Dictionary<int, TaskCompletionSource<Permission[]>> Requests = new Dictionary<int, TaskCompletionSource<Permission[]>>();
        static Activity _initActivity;
        static int _nextRequestCode = 20000;

        public static void Init(Activity activity, Bundle bundle) => _initActivity = activity;

        /// <summary>
        /// The app's activity the phone shows (or showed last); the one given to Init before any is shown.
        /// </summary>
        public static Activity CurrentActivity => StandIn.Device.Activities.LastOrDefault() ?? _initActivity;

        public static Context AppContext => Application.Context;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            TaskCompletionSource<Permission[]> request;
            lock (Requests)
            {
                if (!Requests.Remove(requestCode, out request))
                {
                    return;
                }
            }
            request.TrySetResult(grantResults);
        }

        /// <summary>
        /// Asks the user through the current activity; completes when the activity passes the answers on.
        /// </summary>
        internal static Task<Permission[]> RequestPermissionsAsync(string[] permissions)
        {
            var request = new TaskCompletionSource<Permission[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            int requestCode;
            lock (Requests)
            {
                requestCode = _nextRequestCode++;
                Requests[requestCode] = request;
            }
            CurrentActivity.RequestPermissions(permissions, requestCode);
            return request.Task;
        }
    }
}
