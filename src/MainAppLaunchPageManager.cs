/*
 * Drives the launch screen. It scales the canvas for tall screens, reads config.json, and asks
 * AppUpdateAndDownloader to initialise the game. When that first completes, it loads the shared
 * mainapp bundle, which holds a loading particle and a Chinese font, and a random background music
 * bundle. InitLoad then picks the language, starts the cycling name animation and waits on a
 * PluginManager callback. UpdateMainApp installs new downloader handlers that drive the loading
 * bar and either keep updating or activate luaCom. The downloader's OnComplete slot is shared by
 * these stages, so each stage replaces or clears it before the next one runs.
 */
using System.Collections;
using System.Collections.Generic;
using LuaFramework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainAppLaunchPageManager : MonoBehaviour
{
    /// <summary>
    /// Words cycled by ChangeName; InitLoad may replace them with a Chinese list of the same
    /// length, while _namesChangeIndex carries on.
    /// </summary>
    private string[] _names = new string[]
    {
        "Romance", "Betrayal", "Friendship", "Mystery", "Drama", "You & Me"
    };

    public GameObject luaCom;
    public Image loadingBg;
    public Image loadingBar;
    public CanvasGroup txtGroup;
    public Text txtName;
    public Text txtTitle;
    public Text txtInfo;

    private int _namesChangeIndex;
    private Font _chineseFont;

    private bool _isChinese;

    private void Awake()
    {
        // Reading Instance is what creates the message manager before Start runs.
        _ = GlobalMessageManager.Instance; // 初始化
    }

    IEnumerator Start()
    {
        // Screens taller than about 16:9 switch to a 720x1280 reference; for example, 1080x2340
        // gives 2.17, which is above 1.78125.
        if (Screen.height / (float) Screen.width > 1.78125f)
        {
            GetComponent<CanvasScaler>().referenceResolution = new Vector2(720, 1280);
        }

        PluginManager.Instance.iapAutoAlert = false;
        MoreGameButton.show = false;
        txtName.text = _names[_namesChangeIndex];
        txtGroup.alpha = 0;
        loadingBg.gameObject.SetActive(false);
        loadingBar.gameObject.SetActive(false);

        // If the read fails, AppConst keeps its current config and launch continues.
        WWW www = new WWW(ResManager.streamingAssetPath + "config.json");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            AppConst.SetConfig(www.text);
        }

        www.Dispose();

        AppUpdateAndDownloader downloader = AppUpdateAndDownloader.Instance;
        downloader.OnComplete = (string app) =>
        {
            print("======Enter Game========");

            //关闭显示游戏
            if (Util.IsAndroid())
            {
                // On Android, the running Lua state is closed and destroyed, and resume listeners
                // are dropped; any exception is only printed, so asset loading still goes ahead.
                try
                {
                    LuaManager luaMgr = LuaManager.Instance;

                    luaMgr.Close();
                    GlobalManager.Instance.onAppResume.RemoveAllListeners();
                    Destroy(luaMgr.gameObject);
                }
                catch (System.Exception e)
                {
                    print(e);
                }
            }

            // Cleared at once so a later completion cannot rerun this launch handler before
            // UpdateMainApp assigns its own.
            downloader.OnComplete = null;
            AssetBundleManager assetBundleManager = AssetBundleManager.Instance;
            assetBundleManager.LoadAsset("mainapp/mainapp_comm.unity3d", obj =>
            {
                if (obj != null)
                {

                    GameObject fxObj = obj.LoadAsset<GameObject>("LoadingParticle");
                    // Stored for InitLoad, which runs later in this same callback; it stays null
                    // if the bundle has no "zh" font.
                    _chineseFont = obj.LoadAsset<Font>("zh");
                    if (fxObj)
                    {
                        GameObject particle = Instantiate(fxObj);
                        particle.transform.SetParent(transform);
                        particle.transform.localScale = Vector3.one;
                        // Placed 150 units below the centre, and put first so it draws behind the
                        // other children.
                        particle.transform.localPosition = -Vector3.up * 150;
                        particle.transform.SetAsFirstSibling();
                    }

                    InitLoad();
                }
            });

            // Unity's integer Range excludes the maximum, so this picks 1 to 5, matching bundles
            // bgm1 to bgm5.
            int ran = UnityEngine.Random.Range(1, 6);
            string bgmPath = "mainapp/mainapp_bgm" + ran + ".unity3d";
            assetBundleManager.LoadAsset(bgmPath, obj =>
            {
                if (obj != null)
                {
                    AudioManager.Instance.PlayBgMusic(obj.LoadAsset<AudioClip>("bgm" + ran));
                }
            });
        };
        downloader.InitGame();
    }

    private void InitLoad()
    {
        string sysLang = SQLiteExtension.SQLite.Instance.GetValue("mainapp", "Lang");
        if (string.IsNullOrEmpty(sysLang))
        {
            sysLang = Application.systemLanguage.ToString();
        }

        if (sysLang == "ChineseSimplified" || sysLang == "ChineseTraditional" || sysLang == "Chinese")
        {
            _isChinese = true;
            PluginManager.Instance.SetLanguage("ChineseSimplified");
        }

        // The Lua global gIsChinese, not the language check above, decides whether the Chinese
        // layout below is applied.
        _isChinese = (bool) LuaManager.Instance.Lua["gIsChinese"];
        Debug.Log("isChinese:" + _isChinese + "  " + (_chineseFont == null ? "font null" : "font"));
        if (_isChinese && _chineseFont != null)
        {
            float width = ((RectTransform) transform).sizeDelta.x;
            txtTitle.font = _chineseFont;
            txtTitle.alignment = TextAnchor.MiddleRight;
            txtTitle.text = "爱情故事";
            // Right-aligns with a 70-unit margin; for example, a width of 720 and a title width of
            // 300 give x = 350.
            txtTitle.rectTransform.SetAnchoredPosX(width - txtTitle.rectTransform.sizeDelta.x - 70);

            txtInfo.font = _chineseFont;
            txtInfo.text = "故事";
            txtInfo.alignment = TextAnchor.MiddleRight;
            txtInfo.rectTransform.SetAnchoredPosX(width - txtInfo.rectTransform.sizeDelta.x - 70);

            txtName.font = _chineseFont;
            txtName.alignment = TextAnchor.MiddleRight;
            _names = new string[]
            {
                "浪漫的", "背叛的", "友谊的", "神秘的", "戏剧性的", "你和我的"
            };
            txtName.text = _names[0];
            // Sits to the left of the info text's preferred width and the title width.
            txtName.rectTransform.SetAnchoredPosX(width - txtInfo.preferredWidth - txtTitle.rectTransform.sizeDelta.x - 70);
        }

        transform.Find("Logo").gameObject.SetActive(false);
        // The group fades in over 0.3 s after 0.1 s; the first name then fades out after 1 s,
        // which starts the ChangeName loop.
        txtGroup.DOFade(1, 0.3f).SetDelay(0.1f).OnComplete(() =>
        {
            txtName.DOFade(0, 0.4f).SetDelay(1).OnComplete(() =>
            {
                ChangeName();
            });
        });

        AppConst.UpdateMode = true;
        AppConst.DebugMode = PluginManager.Instance.internalSDk.isTestMode();
        loadingBg.gameObject.SetActive(true);
        loadingBar.gameObject.SetActive(true);

        // Creeps to 20% over 10 s while waiting; UpdateMainApp kills this tween before setting its
        // own.
        loadingBar.DOFillAmount(0.2f, 10);
        if (Application.platform == RuntimePlatform.Android)
        {
            PluginManager.Instance.AddNetworkCheckCallBack(message =>
            {
                UpdateMainApp();
            });
        }
        else
        {
            PluginManager.Instance.AddUserDataCallBack(message =>
            {
                UpdateMainApp();
            });
            // Elsewhere, the user-data callback starts the update, and the network check is
            // registered with no handler.
            PluginManager.Instance.AddNetworkCheckCallBack(null);
        }
    }

    private void UpdateMainApp()
    {
        PluginManager.Instance.analyticsPlugin.SendEvent("connect_success", string.Empty);
        AppUpdateAndDownloader.Instance.OnProgress = pro =>
        {
            loadingBar.DOKill(false);
            // Maps download progress 0–1 onto 20%–80% of the bar; for example, pro 0.5 gives 0.5.
            loadingBar.DOFillAmount(0.2f + pro * 0.6f, 0.15f);
        };
        // A finished download starts another UpdateGame pass instead of ending. In this class,
        // luaCom is activated only by OnNoUpdate or an upgrade flag of true.
        AppUpdateAndDownloader.Instance.OnComplete = mainapp =>
        {
            AppUpdateAndDownloader.Instance.UpdateGame("mainapp");
        };
        AppUpdateAndDownloader.Instance.OnNoUpdate = () =>
        {
            loadingBar.DOKill(false);
            // Duration shrinks as the bar fills; from 0.2 it takes 0.4 s.
            loadingBar.DOFillAmount(0.8f, (1 - loadingBar.fillAmount) * 0.5f);
            AppUpdateAndDownloader.Instance.OnComplete = null;
            AppUpdateAndDownloader.Instance.OnProgress = null;
            AppUpdateAndDownloader.Instance.OnNoUpdate = null;
            Debug.Log("MainAppLauch 更新完成");
            luaCom.SetActive(true);
        };

        AppUpdateAndDownloader.Instance.OnFail = obj =>
        {
            //失败的步骤重来
            AppUpdateAndDownloader.Instance.CancelDownload();
            AppUpdateAndDownloader.Instance.UpdateGame("mainapp");
        };
        PluginManager.Instance.OnUpgradeAction = flag =>
        {
            print("OnUpgradeAction:" + (flag ? "true" : "false"));
            if (flag)
            {
                loadingBar.DOKill(false);
                AppUpdateAndDownloader.Instance.OnComplete = null;
                AppUpdateAndDownloader.Instance.OnProgress = null;
                AppUpdateAndDownloader.Instance.OnNoUpdate = null;
                luaCom.SetActive(true);
            }
            else
            {
                AppUpdateAndDownloader.Instance.UpdateGame("mainapp");
            }
        };

        print("checkVersion");
        PluginManager.Instance.internalSDk.checkVersion();
        // In the macOS editor, the version check is followed by an upgrade action of false, which
        // goes on to UpdateGame.
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            PluginManager.Instance.OnUpgradeAction(false);
        }
    }

    private void ChangeName()
    {
        // Unity's null test also catches a destroyed Text, which ends the self-scheduling loop.
        if (txtName == null)
        {
            return;
        }

        _namesChangeIndex++;
        // Wraps around; with six names, index 5 becomes 6 and then resets to 0.
        if (_namesChangeIndex >= _names.Length)
        {
            _namesChangeIndex = 0;
        }

        txtName.text = _names[_namesChangeIndex];
        // Alpha 0 makes the fade-in start from invisible.
        txtName.color = new Color32(255, 84, 189, 0);
        // Drops pending fades before queueing a 0.5 s fade-in and a fade-out after 1.5 s, whose
        // completion calls this method again.
        txtName.DOKill();
        txtName.DOFade(1, 0.5f);
        txtName.DOFade(0, 0.4f).SetDelay(1.5f).OnComplete(() =>
        {
            ChangeName();
        });
    }
}
