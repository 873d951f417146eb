/*
 * Returns the Android asset folder URL, so relative paths resolve to files bundled in the app's
 * assets.
 */
using SELRANEX.Net.DependencyServices;

namespace SELRANEX.Droid.DependencyServices
{
    public class WebViewBaseUrl: IWebViewBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
