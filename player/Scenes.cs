/*
 * Registers the builders for scene 0 and scene 1 and puts the prefabs into Resources under their
 * load paths. This happens once, however often Register is called. The title scene holds only the
 * title script. The main scene holds a Canvas carrying the global scripts and three panel objects,
 * each given the same set of inactive UI children with their scripts, plus the two audio sources.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// What the Unity editor holds for this game, built in code: the two scenes and the prefabs that
/// carry the game's scripts. The rest of their content is not written here; the engine stand-in
/// creates it where the scripts look for it.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The metal ids whose map entries are looked up: 1 through 17, then 1000 through 1004, 22 in
    /// all.
    /// </summary>
    private static readonly int[] MapMetals = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 1000, 1001, 1002, 1003, 1004 };
    private static bool registered = false;

    public static void Register()
    {
        // A second call returns at once, so the prefabs are built only once.
        if (registered)
        {
            return;
        }
        registered = true;
        // EngineHost runs a builder each time its scene loads, so every load creates fresh
        // objects.
        EngineHost.RegisterScene(0, BuildTitle);
        EngineHost.RegisterScene(1, BuildMain);

        PopupPrefab("PopupTextPrefab");
        PopupPrefab("PopupTextPrefabParchment");
        PopupPrefab("PopupTextPrefabFantasy");
        Prefab("Random/ChuteObject", typeof(Animator), typeof(ChuteScript));
        Prefab("RatingPrompt", typeof(RatingPromptScript));
        Prefab("FloatingText", typeof(Text), typeof(DestroyMe));
        // Copies made by Instantiate carry this 3 s along, since ShowAchievementMessage never sets
        // seconds; FloatingText copies instead get their seconds on each call.
        Prefab("AchievementMessage", typeof(Text), typeof(DestroyMe)).GetComponent<DestroyMe>().seconds = 3f;
    }

    private static GameObject Prefab(string path, params Type[] components)
    {
        // The object is named after the last path segment, so "Random/ChuteObject" makes
        // "ChuteObject".
        GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Register(path, prefab);
        foreach (Type component in components)
        {
            prefab.AddComponent(component);
        }
        return prefab;
    }

    private static void PopupPrefab(string path)
    {
        GameObject prefab = Prefab(path, typeof(Animator), typeof(PopupTextScript));
        // The looked-up component is discarded; the call matters only for what the lookup itself
        // does.
        prefab.transform.Find("Text").GetComponent<TextMeshProUGUI>();
    }

    private static void BuildTitle()
    {
        new GameObject("Title").AddComponent<TitleScript>();
    }

    private static void BuildMain()
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<AdScript>();
        // GlobalFunctions.Awake finds the panels by name although they are made below. That works
        // because components added while a scene is built are only woken after the builder
        // returns.
        canvas.AddComponent<GlobalFunctions>();

        GameObject mining = Panel("MiningCanvas", typeof(MiningScript));
        GameObject miningMap = Inactive(mining, "UI/Map", typeof(MiningMapScript));
        foreach (int metal in MapMetals)
        {
            miningMap.transform.Find("CarouselPanel/ScrollPanel/Scroll View/Viewport/Metal" + metal);
        }

        GameObject smithing = Panel("SmithingCanvas", typeof(SmithingScript));
        GameObject smithingMap = Inactive(smithing, "UI/Map", typeof(SmithingMapScript));
        // Item entries 1 through 37 are looked up.
        for (int item = 1; item <= 37; item++)
        {
            smithingMap.transform.Find("CarouselPanel/ScrollPanel/Scroll View/Viewport/Item" + item);
        }

        GameObject combat = Panel("CombatCanvas", typeof(CombatScript));
        Inactive(combat, "EquipmentPopup");

        new GameObject("Music Audio Source").AddComponent<AudioSource>();
        GameObject soundEffects = new GameObject("Sound Effect Audio Source");
        soundEffects.AddComponent<AudioSource>();
        soundEffects.AddComponent<SoundScript>();
    }

    private static GameObject Panel(string name, Type panelScript)
    {
        GameObject panel = new GameObject(name);
        panel.AddComponent<AscendScript>();
        panel.AddComponent(panelScript);
        // Each panel carries one AscendScript on itself and another on its inactive
        // AscensionPrefab child.
        Inactive(panel, "UI/AscensionPrefab", typeof(AscendScript));
        Inactive(panel, "UI/BlackScreen");
        Inactive(panel, "UI/Store", typeof(StoreScript));
        Inactive(panel, "UI/Settings", typeof(SettingsScript));
        Inactive(panel, "UI/AchievementsPrefab");
        return panel;
    }

    private static GameObject Inactive(GameObject panel, string path, params Type[] components)
    {
        GameObject child = panel.transform.Find(path).gameObject;
        foreach (Type component in components)
        {
            child.AddComponent(component);
        }
        // Scripts added here get no Awake during the build, and the Awake pass after it skips
        // inactive objects. So they wake only once the object is active when a frame runs.
        child.SetActive(false);
        return child;
    }
}
