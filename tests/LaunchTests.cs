/*
 * Runs the launch and loading pages against the engine in stubs, each test in a fresh temporary
 * data folder. The constructor resets the scene, plugin bridge and update mode, points Application
 * at the folder, records every logged message and the last exception trace, and copies
 * StreamingAssets there. Tests then edit the config, Lua, the SQLite store or the Server folder
 * and step frames until a page condition holds. They assert on texts, versions, downloads, logs
 * and what the loading page releases. Parallel runs are disabled because all of this is static
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LuaFramework;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
    private readonly List<string> _logs = new();
    private readonly string _data = Directory.CreateTempSubdirectory().FullName;
    private string _trace;

    public LaunchTests()
    {
        // Destroying kept objects too makes each old singleton compare equal to null, so the next
        // Instance call builds a fresh one; routines and the log handler are cleared as well.
        Engine.LoadScene(true);
        PluginManager.Instance = new PluginManager();
        AppConst.UpdateMode = false;
        Application.dataPath = _data;
        Application.systemLanguage = SystemLanguage.English;
        // The handler is added after LoadScene(true) has reset logMessageReceived, so only this
        // test's logs are collected.
        Application.logMessageReceived += (message, trace, type) =>
        {
            _logs.Add(message);
            _trace = type == LogType.Exception ? trace : _trace;
        };
        Copy("StreamingAssets");
    }

    private void Copy(string folder)
    {
        // Climbs four folders from the test binaries' folder to reach the project root that holds
        // StreamingAssets and Server.
        string root = Path.GetFullPath(AppContext.BaseDirectory + "../../../../");
        foreach (string file in Directory.GetFiles(root + folder, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_data + "/" + file.Substring(root.Length)));
            File.Copy(file, _data + "/" + file.Substring(root.Length));
        }
    }

    private static MainAppLaunchPageManager Launch(Func<MainAppLaunchPageManager, bool> until)
    {
        MainAppLaunchPageManager page = Program.LaunchScene();
        // At 0.05 s per frame, 100 frames give the condition 5 seconds of engine time; a miss
        // fails with TrueException.
        Assert.True(Engine.Run(() => until(page), 100));
        return page;
    }

    private static bool LogoHidden(MainAppLaunchPageManager page)
    {
        return !page.transform.Find("Logo").gameObject.activeSelf;
    }

    [Fact]
    public void LaunchReadsConfigLoadsBundlesAndMusicAndCyclesTheName()
    {
        File.WriteAllText(_data + "/StreamingAssets/config.json", "{\"wrapVersion\":7,\"resVersion\":3}");
        MainAppLaunchPageManager page = Launch(p => p.txtName.text == "Betrayal" && LogoHidden(p));
        // The values come from the config.json written just above, not from the copied one.
        Assert.Equal((7, 3), (AppConst.wrapVersion, AppConst.resVersion));
        Assert.Equal("LoadingParticle", page.transform.GetChild(0).gameObject.name);
        Assert.True(AudioManager.Instance.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, page.txtGroup.alpha);
    }

    [Fact]
    public void StoredChineseAndLuaSwitchTheTextsToChinese()
    {
        // This read creates the mainapp table, so the INSERT below has a table to write to.
        SQLiteExtension.SQLite.Instance.GetValue("mainapp", "Lang");
        using SqliteConnection db = new SqliteConnection("Data Source=" + _data + "/PersistentData/data.db;Pooling=False");
        db.Open();
        new SqliteCommand("INSERT INTO mainapp VALUES ('Lang', 'ChineseSimplified')", db).ExecuteNonQuery();

        File.WriteAllText(_data + "/StreamingAssets/lua/Main.lua", "gIsChinese = true");
        MainAppLaunchPageManager page = Launch(p => p.txtTitle.text == "爱情故事");
        // 720 - 300 - 70 gives an expected anchored x of 350.
        Assert.Equal(720 - 300 - 70, page.txtTitle.rectTransform.anchoredPosition.x);
        Assert.Equal("浪漫的", page.txtName.text);
        Assert.Contains("SetLanguage ChineseSimplified", _logs);
    }

    [Fact]
    public void WithoutConfigAndStoredLanguageTheLaunchGoesOnInEnglish()
    {
        // With config.json deleted, the launch is expected to keep this earlier wrapVersion of 5.
        AppConst.SetConfig("{\"wrapVersion\":5}");
        File.Delete(_data + "/StreamingAssets/config.json");
        Assert.Equal("Love Story", Launch(LogoHidden).txtTitle.text);
        Assert.Equal(5, AppConst.wrapVersion);
        Assert.DoesNotContain(_logs, l => l.StartsWith("SetLanguage"));
    }

    [Fact]
    public void UpdateDownloadsChangedFilesThenFindsNone()
    {
        Copy("Server");
        string served = _data + "/Server/mainapp/1/mainapp_comm.unity3d";
        // Both conditions must hold: the download finished with luaCom on and the bar at 0.8.
        Launch(p => p.luaCom.activeSelf && p.loadingBar.fillAmount == 0.8f);
        Assert.Equal(File.ReadAllText(served), File.ReadAllText(_data + "/PersistentData/mainapp/mainapp_comm.unity3d"));
        // The local copy now matches files.txt's md5, so the second pass requests nothing and does
        // not need the deleted source.
        File.Delete(served);
        Engine.LoadScene(true);
        Launch(p => p.luaCom.activeSelf);
    }

    [Fact]
    public void FailedPassesRetryAndLuaStaysOff()
    {
        // Without the Server folder, files.txt cannot be read, so luaCom never turns on and
        // Launch's assertion throws.
        Assert.Throws<Xunit.Sdk.TrueException>(() => Launch(p => p.luaCom.activeSelf));
        // More than one failure logged shows that the page retries the pass.
        Assert.True(_logs.FindAll(l => l.StartsWith("update failed")).Count > 1);
    }

    [Fact]
    public void VersionCheckAnsweringTrueSkipsTheUpdate()
    {
        Copy("Server");
        // checkVersion answers with this flag because the platform is not OSXEditor; the expected
        // result is an empty download folder.
        PluginManager.Instance.internalSDk.upgrade = true;
        Launch(p => p.luaCom.activeSelf);
        Assert.Empty(Directory.GetFiles(_data + "/PersistentData/mainapp"));
    }

    [Fact]
    public void LoadingPageFreesTheLaunchAndShowsItsCanvas()
    {
        Launch(LogoHidden);
        AssetBundle comm = null;
        AssetBundleManager.Instance.LoadAsset("mainapp/mainapp_comm.unity3d", b => comm = b);
        AudioSource music = AudioManager.Instance.GetComponent<AudioSource>();
        // Without all, the kept singletons survive, so the checks below see what the loading page
        // itself released.
        Engine.LoadScene();
        new GameObject().AddComponent<MainAppLoadingPage>();
        Assert.True(Engine.Run(() => GameObject.Find("Script"), 100));
        // A destroyed bundle converts to false through Object's bool operator, and a closed
        // LuaManager reports not inited.
        Assert.False(comm || LuaManager.IsInited || music.isPlaying);
        Image block = GameObject.Find("[MainAppLoading]").transform.Find("Block").GetComponent<Image>();
        Assert.False(block.raycastTarget);
        Assert.Equal(0, block.color.a);
    }

    private class Thrower : MonoBehaviour
    {
        /// <summary>
        /// Start is invoked by Engine.Call, which catches the throw and logs it as an exception
        /// with its stack trace.
        /// </summary>
        private void Start()
        {
            throw new InvalidOperationException("boom");
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ExceptionIsToastedInTestModeElseSentAndRecorded(bool testMode)
    {
        PluginManager.Instance.internalSDk.testMode = testMode;
        Program.LaunchScene();
        // One frame first lets the launch page's Start run before the thrower is added.
        Engine.Frame();
        new GameObject().AddComponent<Thrower>();
        Engine.Frame();
        Assert.Equal(testMode, _logs.Contains("makeToast InvalidOperationException: boom\n" + _trace));
        // Only the first 99 characters of the trace are expected in the event.
        Assert.Equal(!testMode, _logs.Contains("SendEvent exception [stackTrace, " + _trace.Substring(0, 99) + "]"));
        Assert.Equal(!testMode, _logs.Contains("RecordCustomException InvalidOperationException | boom"));
        // A message without a "name: " prefix is expected to be recorded under the name
        // "Exception".
        Application.logMessageReceived("no colon", "", LogType.Exception);
        Assert.Equal(!testMode, _logs.Contains("RecordCustomException Exception | no colon"));
    }

    [Theory]
    [InlineData(true, true, 0)]
    [InlineData(true, false, 4)]
    [InlineData(false, true, 4)]
    public void SetConfigReplacesTheConfigAndResetsWrapVersionForPrelaunchInTestMode(bool prelaunch, bool testMode, int wrapVersion)
    {
        PluginManager.Instance.internalSDk.testMode = testMode;
        AppConst.SetConfig("{\"testLocalUrl\":true}");
        AppConst.SetConfig("{\"wrapVersion\":4,\"resVersion\":2,\"prelaunch\":" + (prelaunch ? "true}" : "false}"));
        // Only prelaunch in test mode is expected to reset wrapVersion to 0; the other rows keep
        // 4.
        Assert.Equal(wrapVersion, AppConst.wrapVersion);
        Assert.Equal(2, AppConst.resVersion);
        // testLocalUrl set by the first call is gone, so SetConfig replaces the config rather than
        // merging.
        Assert.False(AppConst.config.testLocalUrl);
    }
}
