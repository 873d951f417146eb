// Stand-in for the Plugin.CurrentActivity package (not served here): the app's current activity and context.
using System.Linq;
using Android.App;
using Android.Content;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }

        Context AppContext { get; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        class CurrentActivityImplementation : ICurrentActivity
        {
            /// <summary>
            /// The app's activity the phone has in front (or had last).
            /// </summary>
            public Activity Activity => StandIn.Device.Activities.LastOrDefault();

            public Context AppContext => Application.Context;
        }
    }
}
