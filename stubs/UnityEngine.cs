// Stand-in for the Unity engine (not rebuilt): the members the project calls, and a frame loop
// (Engine) that the example and the tests drive in place of the player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine;

public enum LogType { Log, Exception }
public enum RuntimePlatform { LinuxPlayer, Android, OSXEditor }
public enum SystemLanguage { English, ChineseSimplified }
public enum TextAnchor { UpperLeft, MiddleRight }

public static class Engine
{
    private class Routine
    {
        public object owner;
        public IEnumerator body;
        public bool stopped;
    }

    internal static readonly List<GameObject> Objects = new();
    private static readonly List<Routine> _routines = new();

    /// <summary>
    /// Routines begin only at the next Frame, whereas Unity's StartCoroutine runs the body up to
    /// its first yield at once.
    /// </summary>
    internal static void StartRoutine(object owner, IEnumerator body) => _routines.Add(new Routine { owner = owner, body = body });

    internal static void StopRoutines(object owner)
    {
        foreach (Routine r in _routines.Where(r => r.owner == owner)) r.stopped = true;
    }

    internal static object Call(MonoBehaviour mb, string name)
    {
        try
        {
            return mb.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    public static void Frame()
    {
        foreach (GameObject go in Objects.ToArray().Where(g => g && g.activeInHierarchy))
        {
            foreach (MonoBehaviour mb in go.Components.OfType<MonoBehaviour>().ToArray())
            {
                if (!mb._started)
                {
                    mb._started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartRoutine(mb, e);
                }

                Call(mb, "Update");
            }
        }

        foreach (Routine r in _routines.ToArray())
        {
            try
            {
                // Each routine advances one step per frame whatever it yields, while Unity would
                // wait on a yielded WWW or nested routine.
                r.stopped = r.stopped || (r.owner is Object o && !o) || !r.body.MoveNext();
            }
            catch (Exception e)
            {
                r.stopped = true;
                Debug.LogException(e);
            }
        }

        _routines.RemoveAll(r => r.stopped);
        Objects.RemoveAll(g => !g);
    }

    public static bool Run(Func<bool> done, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !done(); i++) Frame();
        return done();
    }

    public static void LoadScene(bool all = false)
    {
        foreach (GameObject go in Objects.ToArray().Where(g => g.transform.parent == null && (all || !g._keep))) Object.Destroy(go);
        if (!all) return;
        _routines.Clear();
        Application.logMessageReceived = null;
    }
}

public class Object
{
    internal bool _destroyed;
    public string name;

    public static bool operator ==(Object a, Object b) => a is null || a._destroyed ? b is null || b._destroyed : (object) a == b;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o != null;

    /// <summary>
    /// The copy's components are shallow clones that get no Awake call, unlike with Unity's
    /// Instantiate.
    /// </summary>
    public static GameObject Instantiate(GameObject original) => original.Copy();

    public static void Destroy(Object o)
    {
        // Destruction takes effect at once, while Unity destroys objects only after the current
        // frame's updates.
        o._destroyed = true;
        if (o is not GameObject go) return;
        go.Components.ForEach(c => c._destroyed = true);
        go.transform.Children.ForEach(c => Destroy(c.gameObject));
    }

    /// <summary>
    /// Only GameObjects are accepted here; Unity also takes a component and keeps its object.
    /// </summary>
    public static void DontDestroyOnLoad(Object o) => ((GameObject) o)._keep = true;
}

public class GameObject : Object
{
    internal bool _keep;
    internal readonly List<Component> Components = new();
    public readonly Transform transform;
    public bool activeSelf = true;

    public GameObject()
    {
        transform = new RectTransform { gameObject = this };
        Engine.Objects.Add(this);
    }

    public GameObject(string name) : this() => this.name = name;

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);

    public void SetActive(bool value)
    {
        activeSelf = value;
        Wake();
    }

    private void Wake()
    {
        if (!activeInHierarchy) return;
        foreach (MonoBehaviour mb in Components.OfType<MonoBehaviour>().Where(m => !m._awake).ToArray())
        {
            mb._awake = true;
            Engine.Call(mb, "Awake");
        }

        transform.Children.ForEach(c => c.gameObject.Wake());
    }

    public Component AddComponent(Type type)
    {
        Component c = (Component) Activator.CreateInstance(type);
        c.gameObject = this;
        Components.Add(c);
        Wake();
        return c;
    }

    public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));
    public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

    internal GameObject Copy()
    {
        GameObject go = new GameObject(name) { activeSelf = activeSelf };
        go.Components.AddRange(Components.Select(c => c.CopyTo(go)));
        transform.Children.ForEach(c => c.gameObject.Copy().transform.SetParent(go.transform));
        return go;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component CopyTo(GameObject go)
    {
        Component c = (Component) MemberwiseClone();
        c.gameObject = go;
        return c;
    }
}

public class Transform : Component
{
    internal readonly List<Transform> Children = new();
    public Transform parent;
    public Vector3 localScale = Vector3.one, localPosition;

    public void SetParent(Transform p)
    {
        parent?.Children.Remove(this);
        parent = p;
        p?.Children.Add(this);
    }

    public void SetAsFirstSibling()
    {
        parent.Children.Remove(this);
        parent.Children.Insert(0, this);
    }

    public Transform Find(string n) => Children.FirstOrDefault(c => c.gameObject && c.gameObject.name == n);
    public Transform GetChild(int index) => Children[index];
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta, anchoredPosition;
}

public class MonoBehaviour : Component
{
    internal bool _awake, _started;

    public static void print(object message) => Debug.Log(message);
    public void StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
    public void StopAllCoroutines() => Engine.StopRoutines(this);
}

public class CanvasGroup : Component
{
    public float alpha = 1;
}

public class AudioSource : Component
{
    public AudioClip clip;
    public bool loop, isPlaying;

    public void Play() => isPlaying = clip != null;
    public void Stop() => isPlaying = false;
}

public class Font : Object
{
}

public class AudioClip : Object
{
}

public class AssetBundle : Object
{
    private string[] _lines;

    /// <summary>
    /// Reads the file as text lines naming assets and their children, not as a built Unity bundle.
    /// </summary>
    public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = path, _lines = File.ReadAllLines(path) } : null;

    public T LoadAsset<T>(string assetName) where T : Object, new()
    {
        if (!_lines.Contains(assetName)) return null;
        T asset = new T { name = assetName };
        foreach (string[] child in _lines.Where(l => l.StartsWith(assetName + "/")).Select(l => l.Substring(assetName.Length + 1).Split(' ')))
        {
            GameObject go = new GameObject(child[0]) { activeSelf = false };
            go.transform.SetParent((asset as GameObject).transform);
            foreach (string type in child.Skip(1)) go.AddComponent(typeof(Object).Assembly.GetTypes().First(t => t.Name == type));
        }

        return asset;
    }

    /// <summary>
    /// The argument is ignored and only the bundle is marked destroyed, while Unity's Unload(true)
    /// also destroys assets loaded from it.
    /// </summary>
    public void Unload(bool unloadAllLoadedObjects) => Destroy(this);
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
}

public struct Vector3
{
    public static readonly Vector3 one = new(1, 1, 1), up = new(0, 1, 0);
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 operator -(Vector3 v) => v * -1;
    public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
}

public struct Color32
{
    private Color _color;

    public Color32(byte r, byte g, byte b, byte a) => _color = new(r / 255f, g / 255f, b / 255f, a / 255f);

    public static implicit operator Color(Color32 c) => c._color;
}

public static class Screen
{
    public static int width = 720, height = 1280;
}

public static class Time
{
    /// <summary>
    /// Every frame lasts exactly 0.05 seconds here, unlike Unity's measured frame time.
    /// </summary>
    public const float deltaTime = 0.05f;
}

public static class Random
{
    public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
}

public static class Application
{
    public static string dataPath = Directory.GetCurrentDirectory();
    public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    public static SystemLanguage systemLanguage = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
    public static Action<string, string, LogType> logMessageReceived;

    public static string streamingAssetsPath => dataPath + "/StreamingAssets";
    public static string persistentDataPath => dataPath + "/PersistentData";
}

public static class Debug
{
    public static void Log(object message)
    {
        Console.WriteLine(message);
        Application.logMessageReceived?.Invoke(message + "", "", LogType.Log);
    }

    public static void LogException(Exception e)
    {
        Console.WriteLine(e);
        Application.logMessageReceived?.Invoke(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
    }
}

public static class JsonUtility
{
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
}

public static class Resources
{
    public static void UnloadUnusedAssets() => GC.Collect();
}

public class WWW : IDisposable
{
    public byte[] bytes;
    public string error;

    public WWW(string url)
    {
        try
        {
            // Only local files are read, and at once in the constructor; Unity's WWW fetches over
            // the network, including http and https.
            bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
        }
        catch (Exception e)
        {
            error = e.Message;
        }
    }

    public string text => Encoding.UTF8.GetString(bytes);
    public void Dispose() { }
}
