using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the scenes: each builder makes what the scene file would hold, and the views
/// build the rest. Registered under the names that the code loads.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.scenes["Start"] = BuildStart;
        Engine.scenes["Loading"] = () => Root<View_Loading>();
        Engine.scenes["Main"] = () => Root<View_Main>();
        Engine.scenes["DownLoad"] = () => Root<View_DownLoad>();
        Engine.scenes["Eye"] = () => Root<View_EyeProtect>();
        Engine.scenes["Animation"] = () => Root<View_Animation>();
        Engine.scenes["Book"] = () => Root<View_Book>();
        Engine.scenes["Challenge"] = () => Root<View_Chalenge>();
        Engine.scenes["AR"] = BuildAR;
        Engine.resources["Prefab/Input"] = Engine.BuildAsset(BuildInput);
    }

    static GameObject Root<T>() where T : Component
    {
        var root = new GameObject("Root 2D");
        root.AddComponent<Canvas>();
        root.AddComponent<CanvasScaler>();
        root.AddComponent<T>();
        return root;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>The first scene: the logo, the update bar, and the banner whose four pages start hidden.</summary>
    static void BuildStart()
    {
        var root = new GameObject("Root 2D");
        root.AddComponent<Canvas>();
        root.AddComponent<CanvasScaler>();
        Child(Child(root, "Image"), "Logo").AddComponent<Image>().color = new Color(1, 1, 1, 0);
        var slider = Child(root, "Slider");
        slider.AddComponent<Image>().color = new Color(1, 1, 1, 0);
        Child(slider, "Target").AddComponent<Image>().fillAmount = 0;
        Child(slider, "Text").AddComponent<Text>();
        var rect = Child(root, "Rect");
        var banner = rect.AddComponent<UIScroolDrag>();
        var strip = Child(rect, "Banner");
        strip.transform.localPosition = new Vector3(-512, 0, 0);
        for (int i = 1; i <= 4; i++)
            Child(strip, "Page" + i).transform.localPosition = new Vector3(1024 * i - 512, 0, 0);
        strip.SetActive(false);
        banner.content = (RectTransform)strip.transform;
        banner.vertical = false;
        root.AddComponent<VersionUpdate>();
    }

    /// <summary>The AR scene: the AR camera facing the cards, and Camera2 standing back from ModelRoot.</summary>
    static void BuildAR()
    {
        var arCamera = new GameObject("ARCamera") { tag = "MainCamera" };
        arCamera.AddComponent<Camera>();
        new GameObject("ImageRoot").transform.localPosition = new Vector3(0, 0, 100);
        var modelRoot = new GameObject("ModelRoot");
        modelRoot.transform.localPosition = new Vector3(0, -1000, 0);
        var camera2 = new GameObject("Camera2");
        camera2.transform.localPosition = new Vector3(0, -1000, -10);
        camera2.AddComponent<Camera>();
        var follow = camera2.AddComponent<CameraFollow>();
        follow.mTarget = modelRoot;
        follow.PPcamera = new Vector4(5, 20, 1, 0);
        Root<View_AR>();
    }

    /// <summary>The prefab that View_Regist instantiates for each input field.</summary>
    static GameObject BuildInput()
    {
        var input = new GameObject("Input");
        var field = input.AddComponent<UIInput>();
        Child(input, "Placeholder").AddComponent<Text>();
        field.textComponent = Child(input, "Text").AddComponent<Text>();
        return input;
    }
}
