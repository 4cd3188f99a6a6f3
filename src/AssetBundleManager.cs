/*
 * Caches bundles by relative path. LoadAsset prefers a copy under persistent data, where the
 * updater writes files such as "mainapp/mainapp_comm.unity3d", over streaming assets. It stores
 * only non-null loads and hands the result to the callback synchronously, null included.
 * DisposeAll unloads and forgets just the named paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads bundles, downloaded ones first, and keeps them until DisposeAll.
/// </summary>
public class AssetBundleManager : MonoSingleton<AssetBundleManager>
{
    private readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

    public static bool IsInited()
    {
        return _instance != null;
    }

    public void LoadAsset(string path, Action<AssetBundle> callBack)
    {
        if (!_bundles.TryGetValue(path, out AssetBundle bundle))
        {
            string downloaded = Application.persistentDataPath + "/" + path;
            bundle = AssetBundle.LoadFromFile(File.Exists(downloaded) ? downloaded : Application.streamingAssetsPath + "/" + path);
            if (bundle != null)
            {
                _bundles[path] = bundle;
            }
        }

        callBack(bundle);
    }

    public void DisposeAll(string[] names)
    {
        foreach (string name in names)
        {
            if (_bundles.Remove(name, out AssetBundle bundle))
            {
                bundle.Unload(true);
            }
        }
    }
}
