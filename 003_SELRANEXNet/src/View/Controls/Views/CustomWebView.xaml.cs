/*
 * Extends the Xamarin.Forms WebView with its own Navigating and Navigated events, whose arguments
 * carry the URL and, after a navigation, the cookies and navigation mode. Code calling
 * OnNavigating and OnNavigated raises these events. OnNavigated also copies the reported cookies
 * into the Cookies property, which raises PropertyChanged so bound consumers see them.
 */
using System;
using System.Net;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Views
{
    public class CustomWebview : WebView
    {

        /// <summary>
        /// These hide the base WebView events of the same names, so only subscriptions made through
        /// a CustomWebview reference receive these arguments.
        /// </summary>
        public event WebViewNavigatedHandler Navigated;
        public event WebViewNavigatingHandler Navigating;

        private CookieCollection cookies;
        public CookieCollection Cookies
        {
            get => cookies;
            set
            {
                // Assigning null over null, or the same collection again, raises no notification.
                if (object.Equals(cookies, value))
                    return;
                cookies = value;
                OnPropertyChanged(nameof(Cookies));
            }
        }

        public virtual void OnNavigated(CookieNavigatedEventArgs args)
        {
            // The local copy keeps a handler removed after the null check from causing a null
            // call.
            var navigated = Navigated;
            if (navigated != null)
            {
                navigated(this, args);
            }
            // Cookies update after any handlers run, also when none is subscribed.
            Cookies = args.Cookies;
        }

        public virtual void OnNavigating(CookieNavigationEventArgs args)
        {
            Navigating?.Invoke(this, args);
        }
    }

    public class CookieNavigationEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    public class CookieNavigatedEventArgs : CookieNavigationEventArgs
    {
        public CookieCollection Cookies { get; set; }
        public CookieNavigationMode NavigationMode { get; set; }
    }

    public delegate void WebViewNavigatedHandler(object sender, CookieNavigatedEventArgs args);

    public delegate void WebViewNavigatingHandler(object sender, CookieNavigationEventArgs args);

    /// <summary>
    /// How the page of a navigation was reached.
    /// </summary>
    public enum CookieNavigationMode
    {
        Back,
        Forward,
        New,
        Refresh
    }
}
