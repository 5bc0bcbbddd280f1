// Stand-in for the ZallaDex ads plug-in (no ad network): counts the interstitials the game asked to show.
namespace ZallaDexAds
{
    public static class AdsController
    {
        public static string appId;
        public static int shown;

        public static void init(string id) { appId = id; }
        public static void showInterstitial() { shown++; }
    }
}
