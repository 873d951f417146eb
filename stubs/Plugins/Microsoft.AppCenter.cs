// Stand-in for Microsoft.AppCenter (with .Analytics and .Crashes): the service is retired, so every call is
// accepted and its data dropped.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }

        public static void SetUserId(string userId)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static Task SetEnabledAsync(bool enabled) => Task.CompletedTask;

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static Task SetEnabledAsync(bool enabled) => Task.CompletedTask;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }
}
