// The start: does Unity's part and no more (ENGINE.md). Settings, the native plug-in stand-ins, the prefab table,
// the scene's root components in the order their Awakes need, the few scene values a blank can't give, then the
// player loop driven by typed commands that stand in for the touch screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Com.Drasara.Match3.Controller.Map;
using Com.Drasara.Match3.Druids.Controller.LevelItem;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class GameStart
{
    public const string PanelPrefabPath = "Prefabs/GUIContainer";

    public static Natives.UnitySQBAPlugin Sqba { get; private set; }
    public static Natives.VkSocialUnityConnector Vk { get; private set; }
    public static Natives.SocialManager SocialCore { get; private set; }

    /// <summary>The game's data folder: src/ of this checkout (it holds Resources/ and StreamingAssets/).</summary>
    public static string FindDataPath()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
                return Path.Combine(dir.FullName, "src");
        }
        throw new DirectoryNotFoundException("Game.csproj not found above " + AppContext.BaseDirectory);
    }

    /// <summary>Starts the game as Unity would and runs its first frames.</summary>
    public static void Launch(string savePath, SystemLanguage language = SystemLanguage.English, string serverUrl = null)
    {
        RestartProcessStatics();
        SeedRandom();
        quit = false;
        Host.Reset();
        Host.DataPath = FindDataPath();
        Host.PersistentDataPath = savePath;
        Host.Language = language;
        Directory.CreateDirectory(savePath);
        if (serverUrl != null)
            ServerConnector.SERVER_URL = serverUrl;
        StatCollector.STATS_URL = ServerConnector.SERVER_URL + "stats";

        Sqba = new Natives.UnitySQBAPlugin(Path.Combine(Host.DataPath, "StreamingAssets"));
        Vk = new Natives.VkSocialUnityConnector();
        Host.RegisterNative(Natives.UnitySQBAPlugin.JavaClass, Sqba);
        Host.RegisterNative(Natives.VkSocialUnityConnector.JavaClass, Vk);
        SocialCore = new Natives.SocialManager();
        Host.RegisterNative(Natives.SocialManager.JavaClass, SocialCore);

        // Unity keeps the panels of the container inactive until the GUI opens them.
        Host.RegisterPrefab(PanelPrefabPath, typeof(GUIContainer), container =>
        {
            HidePanels(container.transform);
            SetPrefabFields(container.transform);
            SetUpLevelPanels(container.GetComponent<GUIContainer>());
            SetUpShopPanels(container.GetComponent<GUIContainer>());
            SetUpMiniGamePanels(container.GetComponent<GUIContainer>());
            SetUpSocialPanels(container.GetComponent<GUIContainer>());
            SetUpMiscPanels(container.GetComponent<GUIContainer>());
            // The top panel shows one sprite a life, in its lives box.
            TopPanelUIController top = container.GetComponent<GUIContainer>().topPanelController;
            top.activeSpriteName = "life";
            top.inactiveSpriteName = "no life";
            top.liveSprites = LifeSprites(top.energyObject.transform);
        });
        foreach (string[] field in PrefabFields)
            Host.RegisterPrefab("Prefabs/" + field[2], Type.GetType(field[2] + ", Game"));
        Host.RegisterPrefab("Prefabs/Map", typeof(MapViewController), map => SetUpMapArt(map));
        foreach (KeyValuePair<int, Type> cell in CellViews)
            Host.RegisterPrefab("Prefabs/Cells/Cell_" + cell.Key, cell.Value, CellPrefab);

        Host.BeginScene();
        Host.CreateBlank("SaveManager", typeof(SaveManager));
        Manager manager = Host.CreateBlank("Manager", typeof(Manager)).GetComponent<Manager>();
        // The scene leaves the map manager empty: Manager adds it when the map opens.
        UnityEngine.Object.DestroyImmediate(manager.mapManager.gameObject);
        manager.mapManager = null;
        GameObject ui = Host.CreateBlank("UIRoot", typeof(UIRoot), typeof(GUIManager));
        GUIManager gui = ui.GetComponent<GUIManager>();
        SetField(gui, "m_PathToHDPanel", PanelPrefabPath);
        SetField(gui, "m_PathToSDPanel", PanelPrefabPath);
        // The scene leaves the container empty: GUIManager loads it from the panel prefab.
        UnityEngine.Object.DestroyImmediate(gui.Container.gameObject);
        Host.CreateBlank("EventManager", typeof(EventManager));
        Host.CreateBlank("MusicManager", typeof(MusicManager));
        Host.CreateBlank("SoundManager", typeof(SoundManager));
        Host.CreateBlank("ServerManager", typeof(ServerManager));
        Host.CreateBlank("SocialManager", typeof(SocialNetwork.SocialManager));
        Host.CreateBlank("LanguageManager", typeof(LanguageManager));
        Host.CreateBlank("GemControllerFactory", typeof(GemControllerFactory));
        Host.CreateBlank("NotificationManager", typeof(com.drasara.notification.NotificationManager));
        Host.CreateBlank("PersonageBackgroundSelector", typeof(PersonageBackgroundSelector));
        Host.CreateBlank("GemFxPull", typeof(GemFxPull));
        Host.CreateBlank("FirebaseConnector", typeof(Com.Drasara.Match3.Firebase.FirebaseConnector));
        SetUpStarsLeaderboard(manager, Host.CreateBlank("StarsLeaderboardManager", typeof(Com.Drasara.Match3.Druids.Leaderboard.StarsLeaderboardManager)));
        Host.EndScene();

        Host.Advance(1f);
    }

    // One sprite a life (8 at most), in the lives box of a panel.
    static UISprite[] LifeSprites(Transform box)
    {
        UISprite[] lives = new UISprite[8];
        for (int i = 0; i < lives.Length; i++)
        {
            lives[i] = new GameObject("life" + (i + 1)).AddComponent<UISprite>();
            lives[i].transform.parent = box;
        }
        return lives;
    }

    // Scene values of each part of the game that a blank can't give, set on the panel prefab (one file a part).
    static partial void SetUpLevelPanels(GUIContainer container);
    static partial void SetUpShopPanels(GUIContainer container);
    static partial void SetUpMiniGamePanels(GUIContainer container);
    static partial void SetUpSocialPanels(GUIContainer container);
    static partial void SetUpMiscPanels(GUIContainer container);
    // The island art pieces of the map prefab.
    static partial void SetUpMapArt(GameObject map);

    static readonly Dictionary<int, Type> CellViews = new Dictionary<int, Type>
    {
        { 255, typeof(EmptyCellViewController) }, { 0, typeof(HoleViewController) }, { 1, typeof(BrickViewController) },
        { 2, typeof(CageViewController) }, { 3, typeof(JellyViewController) }, { 4, typeof(WallViewController) },
        { 9, typeof(LavaViewController) }, { 10, typeof(JumperViewController) }, { 11, typeof(EmptyCellViewController) },
        { 12, typeof(EmptyCellViewController) }, { 13, typeof(TeleportViewController) },
    };

    // GameObject fields that hold a prefab of a given component: owner type, field, the prefab's root component.
    static readonly string[][] PrefabFields =
    {
        new[] { "SpellListUIController", "prefab", "SpellUIController" },
        new[] { "RouletteViewController", "m_ItemPrefab", "RoulleteItemView" },
    };

    static void SetPrefabFields(Transform parent)
    {
        foreach (string[] field in PrefabFields)
        {
            Component owner = parent.GetComponent(Type.GetType(field[0] + ", Game"));
            if (owner != null)
                SetField(owner, field[1], Resources.Load("Prefabs/" + field[2]));
        }
        foreach (Transform child in parent)
            SetPrefabFields(child);
    }

    static void HidePanels(Transform parent)
    {
        foreach (Transform child in parent)
        {
            if (child.GetComponent<ParentUIController>() != null)
                child.gameObject.SetActive(false);
            else
                HidePanels(child);
        }
    }

    static Dictionary<FieldInfo, object> firstStatics;
    static HashSet<FieldInfo> firstEmpty;

    /// <summary>
    /// A second launch in one process (tests) starts as a new process would: the game's static fields get back
    /// the values they had before the first launch (collections that were empty then are emptied).
    /// </summary>
    static void RestartProcessStatics()
    {
        List<FieldInfo> fields = GameStatics().Where(f => !f.IsLiteral).ToList();
        if (firstStatics == null)
        {
            foreach (Type type in fields.Select(f => f.DeclaringType).Distinct())
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            firstStatics = fields.ToDictionary(f => f, f => f.GetValue(null));
            firstEmpty = new HashSet<FieldInfo>(fields.Where(f => firstStatics[f] is System.Collections.ICollection c && c.Count == 0
                && !(c is Array) && c.GetType().GetMethod("Clear") != null));
            return;
        }
        foreach (FieldInfo field in fields)
        {
            object now = field.GetValue(null);
            if (firstEmpty.Contains(field) && now != null)
                now.GetType().GetMethod("Clear").Invoke(now, null);
            else if (!field.IsInitOnly)
                field.SetValue(null, firstStatics[field]);
        }
    }

    /// <summary>Every static field the game's own types declare.</summary>
    static IEnumerable<FieldInfo> GameStatics()
    {
        return typeof(Manager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
    }

    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static object FieldOf(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    /// <summary>
    /// Runs one typed command and returns what it printed. Commands:
    /// wait S | press Type[:object|:N] Method [arg] | island N | level N | swap X1 Y1 X2 Y2 | touch X Y | back | show | pause
    /// | resume | quit | records [word]
    /// </summary>
    public static string Command(string line)
    {
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
            return "";
        switch (w[0])
        {
            case "wait":
                Host.Advance(float.Parse(w[1], CultureInfo.InvariantCulture));
                return "";
            case "press":
                // Type:name picks the object of that name when a panel holds two of a type (its VK and FB buttons),
                // Type:N the Nth of them (the items of a list: the spells).
                string[] target = w[1].Split(':');
                int nth;
                Component panel = target.Length > 1 && int.TryParse(target[1], out nth) ? Active(target[0]).ElementAtOrDefault(nth - 1)
                    : Active(target[0]).FirstOrDefault(c => target.Length == 1 || c.gameObject.name == target[1]);
                if (panel == null)
                    return "no active " + w[1] + "\n";
                if (w.Length > 3)
                    panel.gameObject.SendMessage(w[2], ParseArg(w[3]));
                else
                    panel.gameObject.SendMessage(w[2]);
                break;
            case "island":
                IslandViewController island = Host.FindActive<IslandViewController>().FirstOrDefault(i => i.IslandKey == int.Parse(w[1]));
                if (island == null)
                    return "no island " + w[1] + "\n";
                island.gameObject.SendMessage("OnClick");
                break;
            case "level":
                LevelItemViewController item = Host.FindActive<LevelItemViewController>().FirstOrDefault(i => i.Level != null && i.Level.Id == int.Parse(w[1]));
                if (item == null)
                    return "no level item " + w[1] + "\n";
                item.gameObject.SendMessage("OnClick");
                break;
            case "swap":
            case "touch":
                GemViewController from = GemAt(int.Parse(w[1]), int.Parse(w[2]));
                if (from == null)
                    return "no gem at " + w[1] + " " + w[2] + "\n";
                from.gameObject.SendMessage("OnMouseDown");
                if (w[0] == "swap")
                {
                    GemViewController to = GemAt(int.Parse(w[3]), int.Parse(w[4]));
                    if (to != null)
                        to.gameObject.SendMessage("OnMouseEnter");
                }
                from.gameObject.SendMessage("OnMouseUp");
                break;
            case "back":
                Host.PressKey(KeyCode.Escape);
                break;
            case "pause":
            case "resume":
                foreach (GameObject go in BehaviourObjects())
                    go.SendMessage("OnApplicationPause", w[0] == "pause", SendMessageOptions.DontRequireReceiver);
                break;
            case "quit":
                Quit();
                return "";
            case "show":
                return Show();
            case "records":
                return Records(w.Length > 1 ? w[1] : "");
            default:
                return "unknown command: " + line + "\n";
        }
        Host.Advance(0.5f);
        return "";
    }

    static object ParseArg(string arg)
    {
        int number;
        bool flag;
        return int.TryParse(arg, out number) ? (object)number : bool.TryParse(arg, out flag) ? (object)flag : arg;
    }

    // The active components of that type on the GUI (below the UI root): a button is never a native side's receiver.
    static IEnumerable<Component> Active(string typeName)
    {
        return Host.FindActive<Component>().Where(c => c.GetType().Name == typeName && OnGui(c.transform));
    }

    static bool OnGui(Transform t)
    {
        return t != null && (t.GetComponent<UIRoot>() != null || OnGui(t.parent));
    }

    /// <summary>Closes the game as Unity does on quit: OnApplicationQuit to every behaviour (once).</summary>
    public static void Quit()
    {
        if (quit)
            return;
        quit = true;
        foreach (GameObject go in BehaviourObjects())
            go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
    }

    // Each object with behaviours once: SendMessage on it reaches all of them, as Unity's application messages do.
    static IEnumerable<GameObject> BehaviourObjects()
    {
        return Host.AllObjects<MonoBehaviour>().Select(b => b.gameObject).Distinct();
    }

    static bool quit;

    static GemViewController GemAt(int x, int y)
    {
        return Host.FindActive<GemViewController>().FirstOrDefault(g => g.model != null && g.model.Point != null && g.model.Point.x == x && g.model.Point.y == y);
    }

    /// <summary>What the stand-ins were given (the lines holding the word): engine records, SQBA requests and
    /// notifications, social core posts and avatars, AppMetrica and Firebase events.</summary>
    public static string Records(string word)
    {
        IEnumerable<string> lines = Host.Records.Concat(Sqba.Requests.Select(r => "sqba " + r))
            .Concat(SocialCore.Requests.Select(r => "social " + r))
            .Concat(Sqba.Notifications.Select(n => "sqba notification " + n.Key + " " + n.Value))
            .Concat(AppMetrica.ReportedEvents.Select(e => "appmetrica " + e.Key + " "
                + string.Join(",", e.Value.Keys.Cast<object>().Select(k => k + "=" + e.Value[k]))))
            .Concat(Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Select(e => "firebase " + e));
        return string.Concat(lines.Where(l => l.Contains(word)).Select(l => l + "\n"));
    }

    /// <summary>What the screen says: every active text, and the field as a grid of gem colours while a level is open.</summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (Component text in Host.FindActive<Component>())
        {
            string value = text is UILabel ? ((UILabel)text).text : text is TextMesh ? ((TextMesh)text).text
                : text is UnityEngine.UI.Text ? ((UnityEngine.UI.Text)text).text : text is UISprite ? ((UISprite)text).spriteName : null;
            if (!string.IsNullOrEmpty(value))
                screen.AppendLine(text.gameObject.name + ": " + value.Replace("\n", " "));
        }
        List<GemViewController> gems = Host.FindActive<GemViewController>().Where(g => g.model != null && g.model.Point != null).ToList();
        if (gems.Count > 0)
        {
            int width = gems.Max(g => g.model.Point.x) + 1, height = gems.Max(g => g.model.Point.y) + 1;
            char[][] grid = Enumerable.Range(0, height).Select(r => new string('.', width).ToCharArray()).ToArray();
            foreach (GemViewController gem in gems)
                grid[gem.model.Point.y][gem.model.Point.x] = gem.model.gemType == Gem.GemType.Default ? (char)('0' + gem.model.ColorIndex) : gem.model.gemType.ToString()[0];
            screen.AppendLine("field:");
            foreach (char[] row in grid)
                screen.AppendLine(new string(row));
        }
        return screen.ToString();
    }
}
