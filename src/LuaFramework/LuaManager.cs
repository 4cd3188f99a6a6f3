using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Opens the Lua state and runs Main.lua from the streaming assets.
    /// </summary>
    public class LuaManager : MonoSingleton<LuaManager>
    {
        public LuaState Lua;

        public static bool IsInited
        {
            get { return _instance != null; }
        }

        private void Awake()
        {
            Lua = new LuaState();
            Lua.DoFile(Application.streamingAssetsPath + "/lua/Main.lua");
        }

        // Leaves the instance for the caller to destroy.
        public void Close()
        {
            Lua.Dispose();
            Lua = null;
        }
    }
}
