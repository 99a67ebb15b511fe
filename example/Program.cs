// The start: does Unity's part. Builds MainScene as the scene file holds it, loads it, runs frames and reads typed
// lines from standard input; prints the screen at launch and what changed on it after each line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // The window or panel that each object of the scene sits in; the others sit on the main screen.
    static readonly Dictionary<string, string> parents = new Dictionary<string, string>
    {
        ["next"] = "nextParent", ["previous"] = "previousParent", ["storesContainer"] = "scrollTest",
        ["loadingText"] = "loadingScreen", ["loadingClose"] = "loadingScreen", ["useCoins"] = "watchVidScreen",
        ["startUpText"] = "startUpScreen", ["howManyInvestors"] = "investorWindow",
        ["currentBalance"] = "playerInfoWindow", ["totalMoneyEarned"] = "playerInfoWindow", ["businessOwned"] = "playerInfoWindow",
        ["managersHired"] = "playerInfoWindow", ["currentInvested"] = "playerInfoWindow", ["waitingInvestment"] = "playerInfoWindow",
    };
    /// <summary>
    /// Objects that start hidden: BuildScene deactivates each by name, so every name here, and
    /// every key and value in parents, must be a field it created, or the lookup throws.
    /// </summary>
    static readonly string[] closed =
    {
        "previousParent", "watchVidScreen", "loadingScreen", "newWatchGO", "investorWindow", "noInvestors", "noInvestorsFYI",
        "startUpScreen", "playerInfoWindow",
    };
    /// <summary>
    /// What the last Show printed, as name to line. It is empty before launch, so the first Show
    /// prints every line without a "+ " mark.
    /// </summary>
    static Dictionary<string, string> screen = new Dictionary<string, string>();

    public static void Main()
    {
        Launch();
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;) Run(line);
        // When input ends without a quit, this still broadcasts OnApplicationQuit, so the objects'
        // quit handlers run once.
        if (!Engine.quit) Application.Quit();
    }

    public static void Launch()
    {
        // The builder must be registered before LoadScene, because Load looks it up by name.
        Engine.RegisterScene("MainScene", BuildScene);
        screen.Clear();
        SceneManager.LoadScene("MainScene");
        // Load has already run Awake and Start. This first frame runs Update, so the screen
        // printed next shows the texts that Update sets.
        Engine.Frame();
        Show();
    }

    static void BuildScene()
    {
        var game = new GameObject("GameManager").AddComponent<GameManager>();
        game.ui = new GameObject("UIManager").AddComponent<UIManager>();
        game.upgradesList = new List<Upgrade>();
        game.rateGameUrl = "https://play.google.com/store/apps/details?id=com.example.idlegame";
        var objects = new Dictionary<string, GameObject>();
        foreach (object behaviour in new object[] { game, game.ui })
        {
            // Only public fields that are still null get an object, so ui, upgradesList and
            // rateGameUrl, set above, stay as they are; fields of other types stay null.
            foreach (var field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.GetValue(behaviour) == null))
            {
                var type = field.FieldType;
                if (type != typeof(GameObject) && !type.IsSubclassOf(typeof(Component))) continue;
                // Each object is named after its field. A name used on both behaviours keeps the
                // later one, UIManager's, in the map.
                var added = objects[field.Name] = new GameObject(field.Name);
                // A RectTransform field takes the object's own transform, which the new GameObject
                // already has; any other component type is added anew.
                field.SetValue(behaviour, type == typeof(GameObject) ? added : type == typeof(RectTransform) ? added.transform : added.AddComponent(type));
            }
        }
        foreach (var pair in parents) objects[pair.Key].transform.SetParent(objects[pair.Value].transform);
        foreach (var name in closed) objects[name].SetActive(false);
        game.next.text = "Bakery";
    }

    /// <summary>One typed line: a click, wait, focus, key or an answer to the ad on screen. A frame follows each.</summary>
    public static void Run(string line)
    {
        var words = line.Split(' ', 2);
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Runs frames of frameStep until the time is reached, and the last frame comes
                    // after the switch. For example, "wait 1" runs three frames here, at 0.25, 0.5
                    // and 0.75, and the fourth below.
                    for (float waited = Engine.frameStep; waited < float.Parse(words[1]); waited += Engine.frameStep) Engine.Frame();
                    break;
                case "focus": Engine.Focus(words[1] == "on"); break;
                case "key": Engine.keys.Add(Enum.Parse<KeyCode>(words[1])); break;
                case "ad": Advertisement.Answer(Enum.Parse<ShowResult>(words[1])); break;
                default:
                    // Any other line is read as "object: Method argument" and sent to the first
                    // object with that name. No such object, or no ": " in the line, throws, and
                    // the error is reported below.
                    var click = line.Split(": ", 2);
                    var call = click[1].Split(' ', 2);
                    Engine.objects.First(o => o.name == click[0]).SendMessage(call[0], call.Length > 1 ? call[1] : null);
                    break;
            }
            Engine.Frame();
        }
        catch (Exception e)
        {
            // An error thrown inside a method reached through SendMessage comes wrapped by
            // reflection, so the inner message is the one printed.
            Console.WriteLine("Not done: " + (e.InnerException ?? e).Message);
        }
        Show();
    }

    // Prints each shown object that is new or changed: its Text and whether its Button is enabled; and each one hidden.
    static void Show()
    {
        var now = new Dictionary<string, string>();
        foreach (var root in Engine.objects.Where(o => o.transform.parent == null)) Walk(root.transform, now);
        // A line is printed when its text differs from last time, and "+ " marks an object that
        // was not on screen before.
        foreach (var pair in now.Where(pair => screen.GetValueOrDefault(pair.Key) != pair.Value))
            Console.WriteLine((screen.Count == 0 || screen.ContainsKey(pair.Key) ? "" : "+ ") + pair.Value);
        // "- " marks an object hidden or gone since the last Show.
        foreach (var name in screen.Keys.Except(now.Keys)) Console.WriteLine("- " + name);
        screen = now;
    }

    static void Walk(Transform transform, Dictionary<string, string> lines)
    {
        var shown = transform.gameObject;
        // An inactive object ends the walk here, so its children count as hidden too, matching
        // activeInHierarchy.
        if (!shown.activeSelf) return;
        var text = shown.GetComponent<Text>();
        var button = shown.GetComponent<Button>();
        // Lines are keyed by name, so of two shown objects with one name, only the later one
        // walked is printed. Newlines are flattened to keep each object on one line.
        lines[shown.name] = shown.name + (text == null ? "" : ": " + text.text.Replace('\n', ' ')) + (button == null ? "" : button.interactable ? " [enabled]" : " [disabled]");
        foreach (var child in transform.children) Walk(child, lines);
    }
}
