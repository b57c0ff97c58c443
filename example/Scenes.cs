// The start's scenes: what Unity would load from the game's scene files, built through the engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using W = MDUIManager.WINDOW_TYPE;

/// <summary>
/// Builds the loader scene and the game scene. Game content (chapters, levels, waves, actor prefabs, animations,
/// sounds, products, tasks) is not written: the scene holds empty lists. A test adds what it needs in a Content
/// callback, which runs inside the game scene's build, after the scene's objects exist and before references are
/// filled and anything wakes.
/// </summary>
public static partial class Scenes
{
    public const string Loader = "Loader", Game = "Game";
    public static readonly Assembly GameAssembly = typeof(MDGameManager).Assembly;
    public static readonly List<Action> Content = new List<Action>();

    static readonly float BlackX = MDGameManager.blackSpawnPosition;  // the game's value before any run moved it
    static readonly List<Component> held = new List<Component>();     // what the scene holds by design
    static readonly List<Component> pending = new List<Component>();  // game components still to fill
    static readonly HashSet<GameObject> prefabs = new HashSet<GameObject>();
    static bool building;

    // ---------------------------------------------------------------- start

    /// <summary>Settings and the two scenes. Returns persistentDataPath (a new folder unless one is given).</summary>
    public static string Register(string dataPath = null, int width = 1280, int height = 720)
    {
        if (string.IsNullOrEmpty(dataPath)) dataPath = Directory.CreateTempSubdirectory("defence-").FullName;
        Directory.CreateDirectory(dataPath);
        Engine.persistentDataPath = dataPath;
        Engine.platform = RuntimePlatform.Android;
        Engine.screenWidth = width;
        Engine.screenHeight = height;
        Engine.RegisterScene(Loader, () => Build(BuildLoader));
        Engine.RegisterScene(Game, () => Build(BuildGame));
        return dataPath;
    }

    /// <summary>Resets the engine, registers, and loads the loader scene; frames then load the game scene.</summary>
    public static string Start(string dataPath = null, params Action[] content)
    {
        Engine.Reset();                                // a new run of the program: no library keeps state
        MDGameManager.blackSpawnPosition = BlackX;     // nor the game: InitSpawner moves it on from what it finds
        PreviewLabs.PlayerPrefs.DeleteAll();
        PhotonServerSettings.Reset();
        AndroidBilling.GarrarioHelper.Reset();
        Umeng.Analytics.calls.Clear();
        Content.Clear();
        Content.AddRange(content);
        dataPath = Register(dataPath);
        Engine.LoadScene(Loader);
        return dataPath;
    }

    static void BuildLoader()
    {
        Add("Loading", typeof(MDUIControlLoadingScene)).GetComponent<MDUIControlLoadingScene>().sceneName = Game;
    }

    static void BuildGame()
    {
        // "GameManager": the game manager, its debugger, and one child per manager it names (the three roots
        // below carry the names that native callbacks are sent to).
        var rootOf = new Dictionary<string, string> {
            ["networkManager"] = "NetworkManager", ["shopManager"] = "ShopManager", ["gameCenterManager"] = "GameCenterObject" };
        GameObject manager = Add("GameManager", typeof(MDGameManager));
        MDGameManager gm = manager.GetComponent<MDGameManager>();
        gm.gameTimeScale = 1f;
        MDDebuger debuger = (MDDebuger)Comp(manager, typeof(MDDebuger));
        debuger.runTimeScale = 1f;
        debuger.enabled = false;                       // switched on by the option "debug robot"
        foreach (FieldInfo f in Serialized(typeof(MDGameManager)))
            if (IsGame(f.FieldType) && !IsContent(f.FieldType))
                Add(rootOf.TryGetValue(f.Name, out string r) ? r : "GameManager/" + f.Name, f.FieldType);
        foreach (MDActorInfoManager m in held.OfType<MDActorInfoManager>()) m.ActorInfoName = m.gameObject.name;
        Spawner("redActorSpawner", FACTION.RED, MDGameManager.redSpawnPosition, 1f);
        Spawner("BlackActorSpawner", FACTION.BLACK, BlackX, -1f);
        Spawner("BoxSpawner", FACTION.None, 0f, 0f);

        gm.gameSceneObject = Add("GameScene");
        Add("GameScene/HeroProp", typeof(MDHeroProp));
        Add("GameScene/Levels");
        Add("Main Camera", typeof(Camera));
        Add("ActorPrefabProp", typeof(MDActorPrefabProp));
        Add("Localization", typeof(MDUILocalization));

        // The UI root: each UI control that MDUIManager names, hidden until the game shows it.
        MDUIManager ui = Get<MDUIManager>();
        ui.uiRoot = Add("UI Root", typeof(UIRoot), typeof(ResolutionFix));
        Add("UI Root/UI Camera", typeof(Camera));
        Add("UI Root/HUD", typeof(HUDRoot));
        foreach (FieldInfo f in Serialized(typeof(MDUIManager)))
            if (IsGame(f.FieldType))
                Add("UI Root/" + f.Name, f.FieldType).SetActive(false);
        ui.background = Add("UI Root/background");
        ui.tipContentObject = Add("UI Root/tipContentObject", typeof(MDAutoControl));
        Add("UI Root/tipContentObject/UILabel", typeof(UILabel));
        ui.tipContentObject.SetActive(false);
        foreach (string window in new[] { "uiControlComfirmBox", "uiControlMessageBox", "uiControlUnlockTipWnd" })
            Comp(Add("UI Root/" + window), typeof(TweenScale));         // the scale-in that Show plays
        foreach (var (box, ok) in new[] { ("uiControlComfirmBox", "OnOK"), ("uiControlMessageBox", "OnClose") })
        {
            Button("UI Root/" + box + "/Button - OK", ok, null);
            Button("UI Root/" + box + "/Button - Close", "OnClose", null);
        }
        // the play screen's level debug panel, hidden until Q shows it, and its close button
        MDUIControlScene scene = Get<MDUIControlScene>();
        scene.panelLevelDebugInfo = Add("UI Root/uiControlScene/panelLevelDebugInfo", typeof(MDLevelDebugInfo)).GetComponent<MDLevelDebugInfo>();
        Button("UI Root/uiControlScene/panelLevelDebugInfo/Button - Close", "OnClose", null);
        scene.panelLevelDebugInfo.gameObject.SetActive(false);

        // Windows, in WINDOW_TYPE order, each with the scale-in its Show plays, and the prefabs named by
        // MDUIManager's prefab fields.
        ui.windowsInfos = Enum.GetValues(typeof(W)).Cast<W>().OrderBy(w => (int)w).Select(w =>
            new MDUIManager.tagWindowInfo { windowType = w, prefabUIControl = "Window_" + w }).ToArray();
        foreach (MDUIManager.tagWindowInfo info in ui.windowsInfos)
            AddPrefab(info.prefabUIControl, WindowClass[info.windowType], typeof(TweenScale));
        foreach (var p in PrefabField)
        {
            string name = p.Key.Replace("Prefab", "").Replace("prefab", "");
            name = char.ToUpper(name[0]) + name.Substring(1);
            typeof(MDUIManager).GetField(p.Key).SetValue(ui, name);
            AddPrefab(name, p.Value);
        }
        foreach (var w in new[] { W.Gift2, W.GiftTank })
            Prefab("Window_" + w).GetComponent<MDUIControlGift>().giftType =
                w == W.GiftTank ? MDUIControlGift.GIFT_TYPE.Tank_Gift : MDUIControlGift.GIFT_TYPE.play_Gift;
        foreach (var w in new[] { W.SmallShop, W.SmallMoneyShop, W.SmallBulletShop, W.SmallDiamondShop })
            Prefab("Window_" + w).GetComponent<MDUIControlSmallShop>().shopType =
                (MDUIControlSmallShop.SMALL_SHOP_TYPE)Enum.Parse(typeof(MDUIControlSmallShop.SMALL_SHOP_TYPE), w.ToString());
        foreach (string face in new[] { "UI_HeroMaleFace", "UI_HeroFemaleFace", "UI_HeroMaleFace_Small", "UI_HeroFemaleFace_Small" })
            AddPrefab(face, typeof(MDUIAvatorControl));
        AddPrefab("UIAvatorSelectItem", typeof(MDAvatorSelectInfo), typeof(UIButtonMessage), typeof(UICheckbox));
        // the talk bubble MDTalkManager puts over an actor: it hides after its time; its "UILabel" and "Background"
        GameObject bubble = AddPrefab("TalkBubble", typeof(MDAutoControl));
        bubble.GetComponent<MDAutoControl>().time = 1f;
        Comp(Child(bubble.transform, "UILabel"), typeof(UILabel));
        Child(bubble.transform, "Background");
        Get<MDTalkManager>().tipPrefab = bubble;

        foreach (Action content in Content) content();
    }

    static readonly Dictionary<W, Type> WindowClass = new Dictionary<W, Type> {
        [W.Shop] = typeof(MDUIControlShop), [W.Honor] = typeof(MDUIControlHonor), [W.Avator] = typeof(MDUIControlAvator),
        [W.ActorTrain] = typeof(MDUIControlActorTrain), [W.SkillTrain] = typeof(MDUIControlSkillTrain),
        [W.Option] = typeof(MDUIControlOption), [W.Bonue_Victory] = typeof(MDUILevelBonusResult),
        [W.Region] = typeof(MDUIControlRegion), [W.VSResult] = typeof(MDUIControlVSResult),
        [W.ActorUnlock] = typeof(MDUIControlActorUnlock), [W.NetworkLoading] = typeof(MDUIControlLoading),
        [W.SmallShop] = typeof(MDUIControlSmallShop), [W.Gift] = typeof(MDUIControlGift), [W.LifeShop] = typeof(MDUIControlLifeShop),
        [W.Reborn] = typeof(MDUIControlReborn), [W.SmallMoneyShop] = typeof(MDUIControlSmallShop),
        [W.SmallBulletShop] = typeof(MDUIControlSmallShop), [W.Gift2] = typeof(MDUIControlGift),
        [W.StrategyShop] = typeof(MDUIControlBuyStrategy), [W.Conversation] = typeof(MDUIControlConversation),
        [W.GiftTank] = typeof(MDUIControlGift), [W.SmallDiamondShop] = typeof(MDUIControlSmallShop),
        [W.Treasure] = typeof(MDUIControlTreasure), [W.Lotto] = typeof(MDUIControlLotto), [W.Dial] = typeof(MDUIControlDial) };

    static readonly Dictionary<string, Type> PrefabField = new Dictionary<string, Type> {
        ["prefabUIControlSkillTrain"] = typeof(MDUIControlSkillTrain), ["prefabUIControlOption"] = typeof(MDUIControlOption),
        ["prefabUIControlShop"] = typeof(MDUIControlShop), ["prefabUIControlSceneBonus"] = typeof(MDUIControlSceneBonus),
        ["prefabUIControlBonusResult"] = typeof(MDUILevelBonusResult), ["prefabUIControlVSResult"] = typeof(MDUIControlVSResult),
        ["prefabUIControlRegion"] = typeof(MDUIControlRegion), ["prefabUIControlAvator"] = typeof(MDUIControlAvator),
        ["prefabUIControlTrain"] = typeof(MDUIControlActorTrain), ["prefabUIControlHonor"] = typeof(MDUIControlHonor),
        ["prefabUIControlBossDanger"] = typeof(MDUIControlBossDanger), ["prefabUIControlTeach"] = typeof(MDUIControlTeach),
        ["prefabUIControlWait"] = typeof(MDUIControlWaiting), ["uiControlTutorialPrefab"] = typeof(MDUIControlTutorial) };

    /// <summary>Child paths that the controls' code looks up by name (transform.Find), with what it reads there.</summary>
    static readonly (Type owner, string path, Type[] comps)[] Paths = {
        (typeof(MDUIControlBase), "Anchor-LeftBottom/Navigate/Tips", new Type[0]),
        (typeof(MDUIControlBase), "Anchor-LeftBottom/Navigate/RadioRoot/Button - Soldier", new Type[0]),
        (typeof(MDUIControlBase), "Anchor-LeftBottom/Navigate/RadioRoot/Button - Machine", new Type[0]),
        (typeof(MDUIControlActorSelect), "Anchor-Left/Button_Select/Tip_Hand", new Type[0]),
        (typeof(MDUIControlActorSelect), "waeponSelected/Icon", new[] { typeof(UISprite) }),
        (typeof(MDUIControlActorSelect), "waeponSelected/Caption", new[] { typeof(UILabel) }),
        (typeof(MDUIControlScene), "Anchor-Left/HeroHud/RampagePostion", new Type[0]),
        (typeof(MDUIControlScene), "WeaponSlot/Icon", new[] { typeof(UISprite) }),
        (typeof(MDUIControlScene), "hudHero1/PlayerName/label_PlayerName", new[] { typeof(UILabel) }),
        (typeof(MDUIControlScene), "hudHero2/PlayerName/label_PlayerName", new[] { typeof(UILabel) }),
        (typeof(MDUIControlScene), "rampageTip/Sprite_Rampage_Back", new Type[0]),
        (typeof(MDUIControlScene), "rampageTip/Sprite_Rampage_Fore", new Type[0]),
        (typeof(MDUIControlResultBoard), "Window/PanelInfo/InfoObjects/HouseInfo", new Type[0]),
        (typeof(MDUIControlResultBoard), "Window/PanelInfo/InfoObjects/BuildCostInfo", new Type[0]),
        (typeof(MDUIControlResultBoard), "Window/PanelInfo/InfoObjects/scoreInfo", new Type[0]),
        (typeof(MDUIControlResultBoard), "Window/PanelInfo/InfoObjects/ChallengeInfo", new Type[0]),
        (typeof(MDUIControlResultBoard), "facebookShare1/Icon", new Type[0]),
        (typeof(MDUIControlResultBoard), "facebookShare1/label", new[] { typeof(UILabel) }),
        (typeof(MDUIControlLevelInfo), "Window/Tip_Hand", new Type[0]),
        (typeof(MDUIControlShop), "Window/Anchor - Left/Tab", new Type[0]),
        (typeof(MDUIControlActorTrain), "Window/Anchor-Right/Tips", new Type[0]),
        (typeof(MDUIControlActorTrain), "btnTank/Animation/Label", new[] { typeof(UILabel) }),
        (typeof(MDUIControlActorTrain), "tuneInfoObject/Icon", new[] { typeof(UISprite) }),
        (typeof(MDUIControlActorTrain), "tuneInfoObject/Caption", new[] { typeof(UILabel) }),
        (typeof(MDUIControlOption), "checkForbidAD/Animation/Checkmark/Sprite", new[] { typeof(UISprite) }),
        (typeof(MDUIControlOption), "checkForbidAD/Animation/Checkmark/SlicedSprite", new[] { typeof(UISlicedSprite) }),
        (typeof(MDUIControlOption), "checkForbidAD/LabelDesc", new Type[0]),
        (typeof(MDUIControlOption), "checkForbidAD/Button - BuyAll", new Type[0]),
        (typeof(MDUIControlUnlockTipWnd), "actorUnock/Face", new[] { typeof(UISprite) }),
        (typeof(MDUIControlTreasure), "treasureObject/ActorUnlock1", new[] { typeof(TweenScale), typeof(TweenPosition) }),
        (typeof(MDActorPrefabProp), "prefabHudText", new[] { typeof(HUDText) }),
        (typeof(MDUILottoItem), "UISlicedSprite", new[] { typeof(UISlicedSprite) }),
        (typeof(MDUILifeControl), "lifeSprite", new[] { typeof(TweenScale) }),
    };

    static void Spawner(string name, FACTION faction, float x, float direction)
    {
        MDActorSpawner s = Get<MDActorSpawner>(name);
        s.faction = faction;
        s.spawnPosition = new Vector3(x, 0f, 0f);
        s.spawnDirection = new Vector3(direction, 0f, 0f);
    }

    // ---------------------------------------------------------------- the builder (tests use it too)

    /// <summary>The object at path ("A/B/C"), created as needed, holding the given components; the scene then
    /// holds those components (other objects' fields of their type point at them).</summary>
    public static GameObject Add(string path, params Type[] components)
    {
        using (Engine.Defer())      // Awake waits for the fill
        {
            Transform t = null;
            foreach (string part in path.Split('/'))
            {
                Transform next = t == null ? FindRoot(part)?.transform : t.Find(part);
                if (next == null) { next = new GameObject(part).transform; if (t != null) next.parent = t; }
                t = next;
            }
            foreach (Type type in components) held.Add(Comp(t.gameObject, type));
            if (!building) FillPending();
            return t.gameObject;
        }
    }

    /// <summary>A prefab holding the components, registered as the resource "Prefabs/name" (an asset: out of
    /// the scene, never woken; Instantiate copies it).</summary>
    public static GameObject AddPrefab(string name, params Type[] components)
    {
        using (Engine.Defer())
        {
            var go = new GameObject(name);
            prefabs.Add(go);
            foreach (Type type in components) Comp(go, type);
            return AddPrefab(name, go);
        }
    }

    /// <summary>Registers an object as the resource "Prefabs/name"; its game components are filled.</summary>
    public static GameObject AddPrefab(string name, GameObject prefab)
    {
        prefabs.Add(prefab);
        Engine.RegisterResource("Prefabs/" + name, prefab);
        if (!building) FillPending();
        return prefab;
    }

    public static GameObject Prefab(string name) => (GameObject)Resources.Load("Prefabs/" + name, typeof(GameObject));

    /// <summary>A button that, clicked, sends function to target (its parent when null), as NGUI's UIButtonMessage.</summary>
    public static GameObject Button(string path, string function, GameObject target)
    {
        GameObject go = Add(path);
        var b = (UIButtonMessage)Comp(go, typeof(UIButtonMessage));
        b.functionName = function;
        b.target = target != null ? target : go.transform.parent.gameObject;
        return go;
    }

    /// <summary>A chapter under GameScene/Levels, listed by both level managers (the save reads both).</summary>
    public static MDLevelBig AddChapter(string name, bool locked = false, int unlockStars = 0)
    {
        var big = Add("GameScene/Levels/" + name, typeof(MDLevelBig)).GetComponent<MDLevelBig>();
        big.levelName = name;
        big.Locked = locked;
        big.unlockStars = unlockStars;
        big.levels = new MDLevel[0];
        foreach (MDLevelManager m in held.OfType<MDLevelManager>()) m.arrLevelBig = Append(m.arrLevelBig, big);
        return big;
    }

    /// <summary>A level (an inactive object, woken when played) of the chapter, of the given MDLevel class.</summary>
    public static MDLevel AddLevel(MDLevelBig chapter, string name, int index, Type levelClass = null)
    {
        GameObject go = Add("GameScene/Levels/" + chapter.name + "/" + name, levelClass ?? typeof(MDLevel));
        go.SetActive(false);
        MDLevel level = go.GetComponent<MDLevel>();
        level.levelName = name;
        level.levelIndex = index;
        level.Locked = index > 0;
        chapter.levels = Append(chapter.levels, level);
        return level;
    }

    /// <summary>An actor type listed by both actor info managers (each keeps its own entry).</summary>
    public static void AddActor(ACTOR_TYPE type, ITEM_TYPE item, string prefabName = "")
    {
        foreach (MDActorInfoManager m in held.OfType<MDActorInfoManager>())
            m.actorInfoList = Append(m.actorInfoList, new MDActorInfoManager.ActorInfo {
                actorType = type, itemType = item, actorName = type.ToString(), prefabName = prefabName, spriteName = "",
                actorDescription = "", freatureDescription = "", advantage = "", weakness = "", actorFeature = new ACTOR_FREATURE[0] });
    }

    /// <summary>The least content that the start, the level screen and a loaded save dereference: four chapters
    /// (MDLevelManager.CheckLoadUnlock reads [2] and [3]), the first open with one level, and the Tank_Plus actor
    /// (MDUIControlUnlockTipWnd.ShowUnlockItem reads it), and four prizes on the daily dial that the level screen
    /// opens (MDUIControlDial.RollTreasure takes entry 3 first).</summary>
    public static void MinimalContent()
    {
        AddLevel(AddChapter("Chapter1"), "level1", 0);
        for (int i = 2; i <= 4; i++) AddChapter("Chapter" + i, true, 10 * i);
        AddActor(ACTOR_TYPE.Tank_Plus, ITEM_TYPE.Machine);
        Prefab("Window_" + W.Dial).GetComponent<MDUIControlDial>().treasureInfos = new[] { 0, 1, 2, 3 }.Select(i =>
            new MDUIControlDial.TreasureInfo { type = (MDUIControlDial.TREASURE_TYPE)i, count = 10 * (i + 1), wight = 1f,
                euler = 90f * i, name = "", descFormat = "{0}", curve = new AnimationCurve() }).ToArray();
    }

    public static T[] Append<T>(T[] array, params T[] items) => (array ?? new T[0]).Concat(items).ToArray();

    /// <summary>The scene's component of type T (by object name when several).</summary>
    public static T Get<T>(string name = null) where T : Component =>
        held.OfType<T>().Where(c => (Object)c != null).FirstOrDefault(c => name == null || c.gameObject.name == name);

    /// <summary>The live object at path; the first name is a root (inactive objects too).</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        GameObject root = FindRoot(parts[0]);
        if (root == null || parts.Length == 1) return root;
        Transform t = root.transform.Find(parts[1]);
        return t != null ? t.gameObject : null;
    }

    static GameObject FindRoot(string name) =>
        Engine.AllGameObjects().Where(g => g.transform.parent == null && g.name == name)
            .OrderBy(g => g.activeSelf ? 0 : 1).FirstOrDefault();

    static Component Comp(GameObject go, Type type)
    {
        Component c = (Component)typeof(GameObject).GetMethods().First(m => m.Name == "GetComponent" && m.IsGenericMethod)
            .MakeGenericMethod(type).Invoke(go, null);
        if (c != null) return c;
        c = (Component)typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethod)
            .MakeGenericMethod(type).Invoke(go, null);
        if (c is UITweener tween) tween.enabled = false;      // tweens wait for Play
        if (typeof(Photon.MonoBehaviour).IsAssignableFrom(type) && type != typeof(PhotonView)) Comp(go, typeof(PhotonView));
        if (IsGame(type)) pending.Add(c);
        return c;
    }

    // Engine.LoadScene defers Awake until the build returns, so every reference is set before anything wakes.
    static void Build(Action scene)
    {
        held.Clear(); pending.Clear(); prefabs.Clear();
        building = true;
        try { scene(); FillPending(); }
        finally { building = false; }
    }

    static readonly List<Component> done = new List<Component>();   // filled by the running FillPending, for Paths

    static void FillPending()
    {
        done.Clear();
        while (pending.Count > 0)
        {
            Component c = pending[0];
            pending.RemoveAt(0);
            Fill(c, 0);
            done.Add(c);
        }
        foreach (var (owner, path, comps) in Paths)
            foreach (Component c in done.Where(owner.IsInstanceOfType))
            {
                Transform t = c.transform;
                foreach (string part in path.Split('/'))
                {
                    Transform next = t.Find(part);
                    if (next == null) { next = new GameObject(part).transform; next.parent = t; }
                    t = next;
                }
                foreach (Type type in comps) Comp(t.gameObject, type);
            }
        foreach (MDUILifeControl life in done.OfType<MDUILifeControl>())
            Boxed(life.lifeTimeLabel);      // SetLife shows and hides the timer label's box
    }

    // ---------------------------------------------------------------- the generic fill

    /// <summary>Fills c's unset serialized fields as a scene would: the game's own components point at the scene's
    /// instance of that class; engine and NGUI components, GameObjects and Transforms get blank placeholder children
    /// named after the field, holding that component, and materials a blank material (strings, arrays and lists the
    /// engine already made empty).
    /// Game content classes stay unset. Public: a test fills the content it adds the same way.</summary>
    public static void Placeholders(Component c) => Fill(c, 0);

    static void Fill(Component c, int depth)
    {
        Transform root = c.transform;
        while (root.parent != null) root = root.parent;
        bool inPrefab = prefabs.Contains(root.gameObject);
        foreach (FieldInfo f in Serialized(c.GetType()))
        {
            object v = f.GetValue(c);
            if (f.FieldType == typeof(AnimationCurve) && v == null) f.SetValue(c, new AnimationCurve());
            else if (typeof(Object).IsAssignableFrom(f.FieldType) && (Object)v == null)
            {
                Object r = Reference(c, f.Name, f.FieldType, inPrefab, depth);
                if (r != null) f.SetValue(c, r);
            }
        }
    }

    static Object Reference(Component owner, string field, Type type, bool inPrefab, int depth)
    {
        if (type == typeof(GameObject)) return Child(owner, field);
        if (type == typeof(Transform)) return Child(owner, field).transform;
        if (type == typeof(Material)) return new Material { name = field };
        if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || IsContent(type)) return null;
        if (!inPrefab && (IsGame(type) || type == typeof(Camera) || type == typeof(UIRoot)))
        {
            Component mine = Nearest(held.Where(h => (Object)h != null && type.IsInstanceOfType(h)).ToList(), field);
            if (mine != null) return mine;
        }
        if (depth > 4) return null;
        Component c = Comp(Child(owner, field), type);
        if (pending.Remove(c)) { Fill(c, depth + 1); done.Add(c); }
        return c;
    }

    // Of several candidates, the one whose object name holds most words of the field name ("uiCamera" -> "UI Camera").
    static Component Nearest(List<Component> list, string field)
    {
        if (list.Count <= 1) return list.FirstOrDefault();
        string[] words = System.Text.RegularExpressions.Regex.Matches(field, "[A-Z]?[a-z]+|[A-Z]+(?![a-z])")
            .Select(m => m.Value.ToLowerInvariant()).Where(w => w.Length > 1).ToArray();
        return list.FirstOrDefault(c => c.gameObject.name == field)
            ?? list.OrderByDescending(c => words.Count(w => c.gameObject.name.ToLowerInvariant().Contains(w))).First();
    }

    static GameObject Child(Component owner, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = owner.transform;
        return go;
    }

    // public fields a scene can set; a leading underscore marks the code's own state (MDUIManager._uiControlTrain)
    static IEnumerable<FieldInfo> Serialized(Type t) =>
        t.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsInitOnly && !f.IsNotSerialized
            && !f.Name.StartsWith("_") && !typeof(Delegate).IsAssignableFrom(f.FieldType));

    static bool IsGame(Type t) => t.Assembly == GameAssembly && typeof(Component).IsAssignableFrom(t);

    // Game content and what is made at run time: a test supplies it.
    static readonly Type[] ContentTypes = {
        typeof(MDActor), typeof(MDActorAI), typeof(MDActorState), typeof(MDActorProperty), typeof(MDActorHud),
        typeof(MDLevel), typeof(MDLevelBig), typeof(MDLevelBonus), typeof(MDSkill), typeof(MDWeapon), typeof(MDDamage),
        typeof(MDMissle), typeof(MDHero), typeof(MDHeroBonus), typeof(MDBuffComponent), typeof(MDStrategy), typeof(MDFX) };
    static bool IsContent(Type t) => ContentTypes.Any(c => c.IsAssignableFrom(t));

    // ---------------------------------------------------------------- driving (the example program and tests)

    public static MDGameManager GameManager =>
        (Object)MDGameManager.gameManager != null ? MDGameManager.gameManager : null;

    /// <summary>Runs frames until done() or maxFrames; returns done().</summary>
    public static bool RunUntil(Func<bool> done, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames && !done(); i++) Engine.Step();
        return done();
    }

    /// <summary>Sends "OnClick" to the active object at path, as NGUI's camera does, then runs a frame.</summary>
    public static bool Click(string path)
    {
        GameObject go = Find(path);
        if (go == null || !go.activeInHierarchy) return false;
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        Engine.Step();
        return true;
    }

    /// <summary>Quits through the game: Escape opens its quit box, OK confirms, Application.Quit saves.</summary>
    public static bool Quit(int maxFrames = 60)
    {
        if (GameManager != null)
        {
            Engine.SetKey(KeyCode.Escape, true); Engine.Step();
            Engine.SetKey(KeyCode.Escape, false); Engine.Step();
            Click("UI Root/uiControlComfirmBox/Button - OK");
        }
        return RunUntil(() => Engine.quitRequested, maxFrames);
    }

    /// <summary>The game state and the UI shown: "state=menu shown=uiControlMenuNew".</summary>
    public static string State()
    {
        MDGameManager gm = GameManager;
        if (gm == null) return "state=(loading) scene objects=" + Engine.AllGameObjects().Count();
        GameObject root = gm.uiManager.uiRoot;
        var shown = new List<string>();
        for (int i = 0; i < root.transform.childCount; i++)
        {
            GameObject go = root.transform.GetChild(i).gameObject;
            if (go.activeSelf && go.GetComponents<MonoBehaviour>().Any(m => m.GetType().Assembly == GameAssembly
                && m.GetType() != typeof(ResolutionFix) && m.GetType() != typeof(MDAutoControl)))
                shown.Add(go.name);
        }
        return "state=" + gm.GameState + " shown=" + (shown.Count > 0 ? string.Join(",", shown) : "-");
    }
}
