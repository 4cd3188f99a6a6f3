/*
 * Plays the player's part for a manual run: it takes the data path, platform and SDK test mode
 * from up to three arguments, builds the launch page's object tree by hand, and steps frames until
 * the page turns luaCom on (at most 1000), plus 30 more, then prints the page's state. Next it
 * unloads the scene's roots that are not kept, adds the loading page, and steps up to 100 frames
 * until an active object named "Script" exists, then prints the loading block's alpha.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays Unity's part, running the launch scene, then the loading page.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Application.dataPath = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
        // Any second argument must name a RuntimePlatform member exactly, such as "Android", or
        // Enum.Parse throws.
        Application.platform = args.Length > 1 ? Enum.Parse<RuntimePlatform>(args[1]) : Application.platform;
        PluginManager.Instance.internalSDk.testMode = args.Length > 2 && args[2] == "test";

        MainAppLaunchPageManager page = LaunchScene();
        Engine.Run(() => page.luaCom.activeSelf, 1000);
        // These 30 extra frames, 1.5 seconds at the fixed 0.05 s step, let running fades and fills
        // settle before printing.
        Engine.Run(() => false, 30);
        Console.WriteLine($"launch: {page.txtTitle.text} {page.txtInfo.text} {page.txtName.text}, bar {page.loadingBar.fillAmount}, luaCom {page.luaCom.activeSelf}");

        Engine.LoadScene();
        new GameObject("MainAppLoadingPage").AddComponent<MainAppLoadingPage>();
        Engine.Run(() => GameObject.Find("Script"), 100);
        Console.WriteLine($"loading: {GameObject.Find("[MainAppLoading]")?.transform.Find("Block").GetComponent<Image>().color.a} alpha, Script {GameObject.Find("Script")?.activeSelf}");
    }

    public static MainAppLaunchPageManager LaunchScene()
    {
        GameObject root = new GameObject("MainAppLaunchPage");
        ((RectTransform) root.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        root.AddComponent<CanvasScaler>();
        // The fields below are wired after AddComponent, so the page's Start, which is called on
        // the first frame, sees them set.
        MainAppLaunchPageManager page = root.AddComponent<MainAppLaunchPageManager>();
        root.AddComponent<Report>();
        Child(root, "Logo");
        page.loadingBg = Child(root, "LoadingBg").AddComponent<Image>();
        page.loadingBar = Child(root, "LoadingBar").AddComponent<Image>();
        page.loadingBar.fillAmount = 0;
        GameObject texts = Child(root, "Texts");
        page.txtGroup = texts.AddComponent<CanvasGroup>();
        page.txtTitle = Label(texts, "Love Story");
        page.txtInfo = Label(texts, "Story");
        page.txtName = Label(texts, "");
        page.luaCom = Child(root, "luaCom");
        page.luaCom.SetActive(false);
        return page;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static Text Label(GameObject parent, string text)
    {
        Text label = Child(parent, text).AddComponent<Text>();
        label.text = text;
        label.rectTransform.sizeDelta = new Vector2(300, 60);
        return label;
    }
}
