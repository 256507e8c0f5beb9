// The start: does the Unity player's part. It creates the game's assets and prefabs in code (blank placeholder art),
// registers the four scenes by build index, each built as objects wired as the scene would be, loads scene 0 and
// runs the player loop on standard input.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Program
{
    public static void Main()
    {
        Setup();
        Engine.Run(System.Console.In);
    }

    public static void Setup()
    {
        CreateAssets();
        SceneManager.AddToBuild("MainMenu", MainMenuScene);
        SceneManager.AddToBuild("GameScene", GameScene);
        SceneManager.AddToBuild("Lobby", LobbyScene);
        SceneManager.AddToBuild("Settings", SettingsScene);
        SceneManager.LoadScene(0);
    }

    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent).AddComponent<T>();

    static TextMeshProUGUI Label(string name, Transform parent, string text = "")
    {
        var label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick = null, string text = "")
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        Label("Label", button.transform, text);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    static TextMeshProUGUI LabelOf(Button button) => button.GetComponentInChildren<TextMeshProUGUI>();

    static GameObject Model(string name, Transform parent, int materials = 1)
    {
        var go = Obj(name, parent);
        go.AddComponent<MeshFilter>().sharedMesh = blankMesh;
        go.AddComponent<MeshRenderer>().sharedMaterials = new Material[materials];
        for (int i = 0; i < materials; i++)
            go.GetComponent<MeshRenderer>().sharedMaterials[i] = blankMaterial;
        return go;
    }

    // Sets a serialized field that the inspector would set, private ones included.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static T Asset<T>(string name) where T : ScriptableObject, new()
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }
}
