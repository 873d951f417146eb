// Stand-in for Xamarin.Essentials.MainThread: the device's one main thread, the same loop Xamarin.Forms
// dispatches to.
using System;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => !Xamarin.Forms.Device.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }
}
