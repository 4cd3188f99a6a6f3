/*
 * Brings a game folder under persistent data up to date with a server listing. UpdateGame fetches
 * server/game/wrapVersion/files.txt, keeps each "name|md5" line whose local copy is missing or
 * hashes differently, and downloads those files one at a time through DownloadAFile, stopping at
 * the first failure. Callers learn the outcome through OnProgress, OnComplete, OnNoUpdate and
 * OnFail. InitGame skips the check for "mainapp" and reports completion after one yield. The
 * server is the Server folder under the data path when the config's testLocalUrl is set, else the
 * fixed production URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using LuaFramework;
using UnityEngine;

/// <summary>
/// An update pass downloads the files of files.txt ("name|md5") that are missing or changed here.
/// </summary>
public class AppUpdateAndDownloader : MonoSingleton<AppUpdateAndDownloader>
{
    private const string ProductionUrl = "https://update.example.com/";

    public Action<string> OnComplete;
    public Action<float> OnProgress;
    public Action OnNoUpdate;
    public Action<string> OnFail;

    private static string ServerUrl
    {
        get { return AppConst.config.testLocalUrl ? "file://" + Application.dataPath + "/Server/" : ProductionUrl; }
    }

    public void InitGame()
    {
        Directory.CreateDirectory(LocalPath("mainapp", ""));
        StartCoroutine(Complete("mainapp"));
    }

    public void UpdateGame(string game)
    {
        // With update mode off, OnNoUpdate fires synchronously, before this method returns.
        if (!AppConst.UpdateMode)
        {
            OnNoUpdate?.Invoke();
            return;
        }

        StartCoroutine(UpdatePass(game));
    }

    public void CancelDownload()
    {
        // Stops every routine of this singleton, so neither a running pass nor InitGame's pending
        // completion calls back.
        StopAllCoroutines();
    }

    public void DownloadAFile(string game, string path, string file, string md5, Action onSuccess, Action onFail, bool overwrite)
    {
        StartCoroutine(Download(game, path, file, md5, onSuccess, onFail, overwrite));
    }

    private IEnumerator Complete(string game)
    {
        yield return null;
        OnComplete(game);
    }

    private IEnumerator UpdatePass(string game)
    {
        WWW www = new WWW(ServerUrl + game + "/" + AppConst.wrapVersion + "/files.txt");
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Fail(www.error);
            yield break;
        }

        List<string[]> files = new List<string[]>();
        // Lines are trimmed and blank ones dropped, so CRLF endings and a trailing newline add no
        // entries; hashes are compared against the lowercase hex that Md5 produces.
        foreach (string line in www.text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            string[] parts = line.Split('|');
            string local = LocalPath(game, parts[0]);
            if (!File.Exists(local) || Md5(File.ReadAllBytes(local)) != parts[1])
            {
                files.Add(parts);
            }
        }

        if (files.Count == 0)
        {
            OnNoUpdate?.Invoke();
            yield break;
        }

        for (int i = 0; i < files.Count; i++)
        {
            bool? ok = null;
            // The remote path carries the version folder and the local copy does not; overwrite is
            // set because the file is already known to be missing or stale.
            DownloadAFile(game, AppConst.wrapVersion + "/" + files[i][0], files[i][0], files[i][1], () => ok = true, () => ok = false, true);
            while (ok == null)
            {
                yield return null;
            }

            if (ok == false)
            {
                Fail("download failed: " + files[i][0]);
                yield break;
            }

            // Progress counts finished files; for example, 4 files give 0.25, 0.5, 0.75 and then
            // 1.
            OnProgress?.Invoke((i + 1) / (float) files.Count);
        }

        OnComplete?.Invoke(game);
    }

    private IEnumerator Download(string game, string path, string file, string md5, Action onSuccess, Action onFail, bool overwrite)
    {
        string local = LocalPath(game, file);
        // With overwrite off, an existing file counts as success without any hash check.
        if (!overwrite && File.Exists(local))
        {
            onSuccess?.Invoke();
            yield break;
        }

        WWW www = new WWW(ServerUrl + game + "/" + path);
        yield return www;
        // A null md5 skips the check; on a mismatch nothing is written, so the old local file
        // stays.
        if (!string.IsNullOrEmpty(www.error) || (md5 != null && Md5(www.bytes) != md5))
        {
            onFail?.Invoke();
            yield break;
        }

        File.WriteAllBytes(local, www.bytes);
        onSuccess?.Invoke();
    }

    private void Fail(string reason)
    {
        Debug.Log("update failed: " + reason);
        OnFail?.Invoke(reason);
    }

    private static string LocalPath(string game, string file)
    {
        return Application.persistentDataPath + "/" + game + "/" + file;
    }

    private static string Md5(byte[] data)
    {
        return Convert.ToHexStringLower(MD5.HashData(data));
    }
}
