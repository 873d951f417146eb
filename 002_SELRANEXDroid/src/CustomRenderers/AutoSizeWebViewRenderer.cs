/*
 * Renders AutoSizeWebView with a WebViewClient that keeps growing the view's requested height
 * until it fits the loaded page, and that sends phone and web links out of the WebView. Every
 * element property change installs a new client bound to the current element and to this renderer.
 */
using System;
using SELRANEX.Net.View.Controls.Views;
using Android.Content;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using WebView = Android.Webkit.WebView;

[assembly: ExportRenderer(typeof(SELRANEX.Net.View.Controls.Views.AutoSizeWebView), typeof(SELRANEX.Droid.CustomRenderers.AutoSizeWebViewRenderer))]
namespace SELRANEX.Droid.CustomRenderers
{
    public class AutoSizeWebViewRenderer : WebViewRenderer
    {
        public AutoSizeWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null)
            {
                Control.SetWebViewClient(new ExtendedWebViewClient(Element as AutoSizeWebView, this));
            }
        }

        private class ExtendedWebViewClient : FormsWebViewClient
        {

            /// <summary>
            /// The Forms element whose HeightRequest is adjusted; it is null when Element is not an
            /// AutoSizeWebView, and then no resizing happens.
            /// </summary>
            readonly AutoSizeWebView xwebView;

            public ExtendedWebViewClient(AutoSizeWebView webView, WebViewRenderer renderer) : base(renderer)
            {
                xwebView = webView;
            }

            public override async void OnPageFinished(WebView view, string url)
            {
                try
                {
                    if (xwebView != null)
                    {
                        var stop = false;

                        // Polls every 500 ms and copies ContentHeight into HeightRequest until a
                        // read matches the value already set: with heights 800, 1200, 1200 it sets
                        // 800, then 1200, then stops.
                        while (!stop)
                        {
                            await Task.Delay(500);
                            if (xwebView.HeightRequest == view.ContentHeight)
                            {
                                stop = true;
                            }

                            xwebView.HeightRequest = view.ContentHeight;
                        }


                    }
                    // The base handler runs only after polling ends; if the view is disposed while
                    // polling, the exception is swallowed and this call is skipped.
                    base.OnPageFinished(view, url);
                }
                catch (ObjectDisposedException odEx) { }
            }

            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                var url = request.Url.ToString();
                // tel: links open the dialer with the scheme removed, and http and https links
                // open in the system browser; returning true stops the WebView loading them, while
                // any other scheme returns false and loads in place.
                if (url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
                {
                                      PhoneDialer.Open(url.Replace("tel:", string.Empty));
                return true;
                }
                if (url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
                {
                    Browser.OpenAsync(url);
                    return true;
                }
                else return false;
            }
        }


    }



}
