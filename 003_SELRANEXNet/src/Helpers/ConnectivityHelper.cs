/*
 * Reports whether the internet can be reached: non-mobile platforms always count as connected,
 * while a mobile device without internet access shows an alert and gets false.
 */
using BraroNix.Extensions;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Essentials;

namespace SELRANEX.Net.Helpers;

public static class ConnectivityHelper
{
    public static bool IsConnectedToInternet()
    {
        if (!PlatformHelper.IsMobilePlatform())
        {
            return true;
        }
        
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            return true;
        }
        
        // The alert is started without being awaited, so false returns at once.
        Dialogs.AlertAsync(Resources.Resources.FO018, Resources.Resources.FO019, Resources.Resources.KN010).RunInBackground();

        return false;
    }
}
