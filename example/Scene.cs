// The launcher's scene as the engine would load it: MainInstaller with the settings and both views,
// and the logo. Each object is named after the field that holds it; the fields are filled before
// the objects wake, as when a scene is loaded.
using System;
using System.Linq;
using System.Reflection;
using DI.Installers;
using SyneLix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Views;

public static class Scene
{
    public static MainInstaller Load(ServerConfig config)
    {
        PlayerLoop.Reset();
        var installer = Build<MainInstaller>("MainInstaller");
        Set(installer, "_serverConfig", config);

        var updateView = Field<UpdateView>(installer, "_updateView");
        Field<GameObject>(updateView, "_success").SetActive(false);
        Field<GameObject>(updateView, "_fail").SetActive(false);
        Field<TextMeshProUGUI>(updateView, "_appSize").enabled = false;
        Field<RectTransform>(updateView, "_panel").sizeDelta = new Vector2(600, 500);
        Field<RectTransform>(updateView, "_progress").sizeDelta = new Vector2(0, 20);
        var description = Field<TextMeshProUGUI>(updateView, "_description");
        description.enabled = false;
        description.gameObject.AddComponent<ContentSizeFitter>().enabled = false;
        Nest("progressBar", "progress", "progressPercent");
        Nest("greenButton", "greenButtonText");
        Nest("grayButton", "grayButtonText");
        Nest("button", "buttonText");

        var logo = Build<Logo>("Logo");
        Set(logo, "_animate", true);

        foreach (var root in GameObject.Roots.ToList()) root.SetActive(true);
        return installer;
    }

    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

    private static void Set(object owner, string name, object value) =>
        owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);

    private static T Build<T>(string name) where T : Component
    {
        var item = new GameObject(name);
        item.SetActive(false);
        return (T)Fill(item.AddComponent(typeof(T)));
    }

    /// <summary>
    /// Gives each serialized object or component field an object of its own under the owner.
    /// </summary>
    private static Component Fill(Component owner)
    {
        foreach (var field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                     .Where(f => f.IsDefined(typeof(SerializeField))))
        {
            var type = field.FieldType;
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) continue;
            var item = new GameObject(field.Name.TrimStart('_'));
            item.transform.SetParent(owner.transform);
            field.SetValue(owner, type == typeof(GameObject) ? item
                : typeof(Transform).IsAssignableFrom(type) ? item.transform : Fill(item.AddComponent(type)));
        }

        return owner;
    }

    /// <summary>
    /// Puts the labels and bars inside the object they belong to, so they show and hide with it.
    /// </summary>
    private static void Nest(string parent, params string[] children)
    {
        foreach (var child in children) GameObject.Find(child).transform.SetParent(GameObject.Find(parent).transform);
    }
}
