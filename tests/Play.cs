using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The engine's world is static, as Unity's is, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts scenes as a new run of the example would, and reads the screen.</summary>
static class Play
{
    public static void Fresh(string scene, params (string key, string value)[] prefs)
    {
        Scenes.Register();
        PlayerPrefs.DeleteAll();
        foreach ((string key, string value) in prefs) PlayerPrefs.SetString(key, value);
        Map.winterUnlocked = Map.desertUnlocked = Map.spaceUnlocked = false;
        MainMenuController.continuingGame = false;
        Time.timeScale = 1;
        Do("scene " + scene);
    }

    /// <summary>A map, past its first-run tutorial and its fade-in.</summary>
    public static Map OnMap(string scene = "Grassland")
    {
        Fresh(scene, ("FirstTime", "false"));
        Do("wait 1");
        return Find<Map>();
    }

    public static string Do(string commands) { return string.Concat(commands.Split('\n').Select(Host.Run)); }

    /// <summary>Runs frames until the condition holds, for at most a minute of game time.</summary>
    public static void Until(System.Func<bool> condition)
    {
        for (int frame = 0; frame < 3600 && !condition(); frame++) Host.Run("wait 0.0166667");
        Assert.True(condition());
    }

    public static T Find<T>(string name = null)
    {
        return Engine.Objects.Where(o => name == null || o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public static T[] All<T>() { return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray(); }

    public static string Text(string label) { return Find<TextMeshProUGUI>(label).text; }

    /// <summary>The titles of the cards laid out in the buy view's list.</summary>
    public static string[] Listed()
    {
        Transform list = Find<Transform>("TowerList");
        return Engine.Objects.Where(o => o.transform.parent == list).Select(o => o.GetComponentInChildren<TextMeshProUGUI>().text).ToArray();
    }

    public static bool Open(string name) { return Engine.Objects.Any(o => o.name == name && o.activeInHierarchy); }
}
