using System.Collections.Generic;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// The hub's resource manager.
    /// </summary>
    public class ResManager : MonoSingleton<ResManager>
    {
        private readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

        public static string streamingAssetPath
        {
            get { return "file://" + Application.streamingAssetsPath + "/"; }
        }

        public static bool IsInited()
        {
            return _instance != null;
        }

        public void DisposeAll()
        {
            foreach (AssetBundle bundle in _bundles.Values)
            {
                bundle.Unload(true);
            }

            // The list is cleared after unloading, so the same bundles are never unloaded twice.
            _bundles.Clear();
        }
    }
}
