/*
 * Receives broadcasts carrying a title and message and shows them as a local notification.
 */
using Android.Content;

namespace SELRANEX.Droid.Helpers
{
    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Broadcast Receiver")]
    public class AlarmHandler : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Intents without extras are ignored. Missing title or message extras are passed to
            // Show as null.
            if (intent?.Extras != null)
            {
                string title = intent.GetStringExtra("title");
                string message = intent.GetStringExtra("message");

                // Reuses the existing notification manager instance when one is set, and creates
                // one otherwise.
                var manager = DependencyServices.AndroidNotificationManager.Instance ?? new DependencyServices.AndroidNotificationManager();
                manager.Show(title, message);
            }
        }

    }
}
