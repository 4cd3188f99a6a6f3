/*
 * Tears down a previous session: listeners, an ad, the DragonBones factory, the mainapp bundles,
 * resources, Lua state and Messenger. It then loads a loading canvas that survives scene loads,
 * fades out its Block overlay and activates its Script child.
 */
using LuaFramework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainAppLoadingPage : MonoBehaviour
{
    private Image _loading;

    private void Start()
    {
        if (GlobalManager.Instance.onAppResume != null)
        {
            GlobalManager.Instance.onAppResume.RemoveAllListeners();
        }

        if (GlobalManager.Instance.onInterstitialWillShow != null)
        {
            GlobalManager.Instance.onInterstitialWillShow.RemoveAllListeners();
        }

        PluginManager.Instance.adsPlugin.RemoveAd(2720);
        Util.SendCanShowInterstitialAd(false);

        // The factory clock is cleared before the factory itself.
        DragonBones.UnityFactory.factory.clock.Clear();
        DragonBones.UnityFactory.factory.Clear();

        if (AssetBundleManager.IsInited())
        {
            // The shared bundle and the five music bundles that the launch page can load.
            string[] assetNames = new[]
            {
                "mainapp/mainapp_comm.unity3d",
                "mainapp/mainapp_bgm1.unity3d",
                "mainapp/mainapp_bgm2.unity3d",
                "mainapp/mainapp_bgm3.unity3d",
                "mainapp/mainapp_bgm4.unity3d",
                "mainapp/mainapp_bgm5.unity3d"
            };
            AssetBundleManager.Instance.DisposeAll(assetNames);
        }

        if (ResManager.IsInited())
        {
            ResManager.Instance.DisposeAll();
        }

        if (LuaManager.IsInited)
        {
            LuaManager.Instance.Close();
            Destroy(LuaManager.Instance.gameObject);
            AudioManager.Instance.StopAll(false);
        }

        Messenger.Cleanup();

        AssetBundleManager.Instance.LoadAsset("mainapp/mainapp_loadingpage_assets.unity3d", obj =>
        {
            GameObject loading = Instantiate(obj.LoadAsset<GameObject>("LoadingCanvas.prefab"));
            DontDestroyOnLoad(loading);
            loading.name = "[MainAppLoading]";
            Image block = loading.transform.Find("Block").GetComponent<Image>();
            block.gameObject.SetActive(true);
            // After a 0.1 s delay and a 0.4 s fade, the block stops catching input and unused
            // assets are unloaded. Script is enabled only if the canvas has not been destroyed.
            block.DOFade(0, 0.4f).SetDelay(0.1f).OnComplete(() =>
            {
                block.raycastTarget = false;
                Resources.UnloadUnusedAssets();
                if (loading)
                {
                    loading.transform.Find("Script").gameObject.SetActive(true);
                }
            });
        });
    }

    private void _download(string file, System.Action callBack)
    {
        // The same callback runs on success and on failure; the remote path is wrapVersion/file.
        AppUpdateAndDownloader.Instance.DownloadAFile("mainapp", AppConst.wrapVersion + "/" + file, file, null, callBack, callBack, false);
    }
}
