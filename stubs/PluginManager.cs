// Stand-in for the native SDK bridge (device, ads, analytics; not rebuilt): logs what it is sent and
// answers at once; testMode and upgrade (checkVersion's answer, not on the editor) are settings.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginManager
{
    public static PluginManager Instance = new();
    public InternalSDK internalSDk = new();
    public AnalyticsPlugin analyticsPlugin = new();
    public AdsPlugin adsPlugin = new();
    public bool iapAutoAlert;
    public Action<bool> OnUpgradeAction;

    public void SetLanguage(string language) => Debug.Log("SetLanguage " + language);

    public void AddNetworkCheckCallBack(Action<string> callBack) => callBack?.Invoke("connected");
    public void AddUserDataCallBack(Action<string> callBack) => callBack?.Invoke("{}");
}

public class InternalSDK
{
    public bool testMode, upgrade;

    public bool isTestMode() => testMode;
    public void makeToast(string text) => Debug.Log("makeToast " + text);
    public void RecordCustomException(string name, string reason, string stackTrace) => Debug.Log("RecordCustomException " + name + " | " + reason);

    public void checkVersion()
    {
        Debug.Log("checkVersion");
        if (Application.platform != RuntimePlatform.OSXEditor) PluginManager.Instance.OnUpgradeAction?.Invoke(upgrade);
    }
}

public class AnalyticsPlugin
{
    public void SendEvent(string name, string value) => Debug.Log("SendEvent " + name + " " + value);
    public void SendEvent(string name, Dictionary<string, string> info) => Debug.Log("SendEvent " + name + " " + string.Join(" ", info));
}

public class AdsPlugin
{
    public void RemoveAd(int id) => Debug.Log("RemoveAd " + id);
    public void SetCanShowInterstitialAd(bool canShow) => Debug.Log("SetCanShowInterstitialAd " + canShow);
}

public static class MoreGameButton
{
    public static bool show;
}
