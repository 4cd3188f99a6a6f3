/*
 * Holds app-wide settings: fixed asset and Lua path constants, mode flags, and a runtime Config
 * parsed from JSON. SetConfig replaces the shared Config instance, and wrapVersion, resVersion and
 * isPrelaunch read from whichever instance is current; before any call they return a fresh
 * Config's zero or false values.
 */
using UnityEngine;
using LuaInterface;
using System.IO.Compression;

namespace LuaFramework {
    [System.Serializable]
    public class Config {
        public int wrapVersion;
        public int resVersion;
        public bool prelaunch;
        public bool testLocalUrl;
        public Config() {
        }

        public void Print() {
            Debug.Log("wrapVersion:" + wrapVersion + "     resVersion:" + resVersion + "   isPrelaunch:" + prelaunch + "   testLocalUrl:" + testLocalUrl);
        }
    }

    public class AppConst {
        public static bool UpdateMode = false;                  //更新模式-默认关闭 
        public static bool DebugMode = true;                    //调试模式-用于内部测试

        public const string appKey = "com.example.mainapp";
        static Config _config = new Config();
        public static Config config { get { return _config; } }
        public static int wrapVersion { get { return _config.wrapVersion; } }
        public static int resVersion { get { return _config.resVersion; } }

        /// <summary>
        /// JSON fields that are absent keep their defaults. When prelaunch is true and the SDK
        /// reports test mode, wrapVersion is forced to 0 before the result is logged.
        /// </summary>
        public static void SetConfig(string text) {
            _config = JsonUtility.FromJson<Config>(text);
            if (_config.prelaunch && PluginManager.Instance.internalSDk.isTestMode()) {
                _config.wrapVersion = 0;
            }
            _config.Print();
        }

        public static bool isPrelaunch { get { return _config.prelaunch; } }
        public const string LuaTempDir = "tempDir";                       //临时目录
        public const string ExtName = ".unity3d";                         //素材扩展名
        public const string AssetDir = "StreamingAssets";                 //素材目录 
        public const bool LuaByteMode = false;                             //Lua字节码模式-默认关闭 
        /// <summary>
        /// Always returns true.
        /// </summary>
        public static bool LuaBundleMode {
            get {
                return true;
            }
        }                    //Lua代码AssetBundle模式
    }
}
