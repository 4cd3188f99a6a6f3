// Stand-in for tolua's LuaState, handing on to NLua (a real Lua 5.4).
namespace LuaInterface;

public class LuaState
{
    private readonly NLua.Lua _lua = new();

    public object this[string name] => _lua[name];
    public void DoFile(string fileName) => _lua.DoFile(fileName);
    public void Dispose() => _lua.Dispose();
}
