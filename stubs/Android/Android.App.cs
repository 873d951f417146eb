// Stand-in for Android.App: the activity and the application context.
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        public Window Window { get; } = new Window();
    }

    public class Application : Context
    {
        /// <summary>
        /// The one application context of the app's process.
        /// </summary>
        public static Context Context { get; } = new Application();
    }
}
