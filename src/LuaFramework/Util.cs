/*
 * Small helpers: a platform check, a pass-through of the interstitial-ad flag to the plugin
 * bridge, and an extension that moves a RectTransform horizontally while keeping its anchored y.
 */
using UnityEngine;

namespace LuaFramework
{
    public static class Util
    {
        public static bool IsAndroid()
        {
            return Application.platform == RuntimePlatform.Android;
        }

        public static void SendCanShowInterstitialAd(bool canShow)
        {
            PluginManager.Instance.adsPlugin.SetCanShowInterstitialAd(canShow);
        }

        public static void SetAnchoredPosX(this RectTransform rectTransform, float x)
        {
            rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y);
        }
    }
}
