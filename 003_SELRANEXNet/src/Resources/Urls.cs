/*
 * Holds store links for rating the app: an itms-apps link to the iOS App Store and a market link
 * for Android. The third is a web address for the Play Store listing, with hl=nl and a reviews
 * anchor.
 */
namespace SELRANEX.Net.Resources
{
    public static class Urls
    {
        public const string WaardeerAppItunes = "itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID";

        public const string WaardeerAppPlayStore = "market://details?id=YOUR_PLAY_STORE_APP_ID";

        public const string WaardeerAppPlayStoreWeb =
            "https://play.google.com/store/apps/details?id=YOUR_PLAY_STORE_APP_ID&hl=nl#details-reviews";
    }
}
