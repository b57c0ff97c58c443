/*
 * Plays the tutorial level through the real menus to check its timed tips. The teach window pauses
 * the game and dims all but a focus rect; confirm tips and chained tips follow one another; taps
 * build or shoot for the player. The tests also check the reset when the tutorial is replayed and
 * the menus' first-time hand tips kept across a save. Content builds a chapter whose only level is
 * an MDLevelTech with the given tips, and ToGame clicks from the level screen through actor select
 * into the game. The static teach and knift fields are set by Content and read by the tests, so
 * Content must run before they are used.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Tip = MDLevelTech.tagTechTip;
using E = MDUIControlTeach.TEACH_EVENT;

/// <summary>The tutorial: the level of index 0, its tips and teach window, and the menus' first-time hand tips.</summary>
public class TutorialTests : System.IDisposable
{
    /// <summary>
    /// Fails the test if any handler logged an error, and lists the errors in the message.
    /// </summary>
    public void Dispose() => Assert.True(GameStart.Errors.Count == 0, string.Join("\n", GameStart.Errors));

    const string Level = "UI Root/uiControlLevel", Info = Level + "/LevelInfo", Select = "UI Root/uiControlActorSelect";
    /// <summary>
    /// Set by each Content call: the tutorial level built in the scene, and the path of Knift's
    /// select button.
    /// </summary>
    static MDLevelTech teach;
    static string knift;

    [Fact]
    public void TheTutorialLevelStartsFreeItsTipShowsTheFocusAndPausesAndTheClickGoesOn()
    {
        // The tip is due at 2 s with a fractional offset. The focus position asserts 100, not
        // 100.7, so the offset's fraction is dropped.
        MDGameManager gm = ToGame(0, new Tip { time = 2f, teachEvent = E.Shoot_Dir, offset = new Vector3(100.7f, 50f, 0f), size = new Vector2(200f, 100f) });
        // Zero lives, yet the tutorial starts, and it leaves the count at zero.
        Assert.Equal(0, MDHelper.GetPlayer().Lifes);
        Engine.Run(60);
        Assert.False(gm.IsPause());
        Assert.Null(TeachWindow());

        Engine.Run(70);                                          // past 2 s of game time
        GameObject window = TeachWindow();
        MDUIControlTeach t = window.GetComponent<MDUIControlTeach>();
        Assert.True(window.activeSelf);
        Assert.True(gm.IsPause());
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new Vector3(100f, 50f, 0f), t.spriteMid.transform.localPosition);
        Assert.Equal(new Vector3(200f, 100f, 1f), t.spriteMid.transform.localScale);
        // While paused, both the game clock and pauseTime hold the value read when the tip showed.
        float paused = MDGameManager.timeGame;
        Engine.Run(30);
        Assert.Equal(paused, MDGameManager.timeGame);
        Assert.Equal(paused, MDGameManager.pauseTime);

        Assert.True(Scenes.Click("UI Root/" + window.name));     // the player's tap on the overlay
        Assert.Equal(0f, MDGameManager.pauseTime);               // Shoot_Dir: the pause is forgotten
        Assert.False(window.activeSelf);
        Assert.False(gm.IsPause());
        Assert.Equal(1f, Time.timeScale);
        Engine.Run(30);
        // After the tap the clock runs again: 30 frames must add more than 0.4 s.
        Assert.True(MDGameManager.timeGame > paused + 0.4f);
        Assert.False(window.activeSelf);                         // each tip fires once
    }

    // ---------------------------------------------------------------- the tips and the teach window

    [Fact]
    public void AConfirmTipChainsDistancePowerToMPToScoreWhateverTheirTimeAndTheLastTapResumes()
    {
        // The first tip is a confirm tip due at 1 s. The MP and Score tips are due at 50 s, yet
        // the checks show they follow at once as the chain goes on.
        MDGameManager gm = ToGame(0,
            new Tip { time = 1f, tipContent = "tip_distance", comfirmMessage = true, duration = 5f, teachEvent = E.Distance_Power },
            new Tip { time = 50f, tipContent = "tip_mp", duration = 5f, teachEvent = E.MP },
            new Tip { time = 50f, teachEvent = E.Score });
        MDUIControlScene scene = gm.uiManager.uiControlScene;
        Engine.Run(70);
        MDUIControlTeach t = TeachWindow().GetComponent<MDUIControlTeach>();
        Assert.True(gm.IsPause());
        Assert.True(scene.tipContentComfirm.gameObject.activeSelf);
        Assert.Equal("tip_distance", scene.tipContentComfirm.labelContent.text);
        Assert.False(t.spriteMid.activeSelf);                   // no attach object: the whole screen is dimmed
        Assert.True(t.spriteRight.activeSelf);
        // With no focus, the dimming sprite spans the current screen resolution.
        Assert.Equal(new Vector3(ResolutionFix.currentWidth, ResolutionFix.currentHeight, 1f), t.spriteRight.transform.localScale);

        scene.tipContentComfirm.gameObject.SendMessage("OnOK"); // its OK button
        Engine.Step();
        Assert.True(scene.tipContent.gameObject.activeSelf);     // the MP tip, long before its time
        Assert.False(scene.tipContentComfirm.gameObject.activeSelf);
        Assert.True(t.gameObject.activeSelf);
        Assert.True(gm.IsPause());

        Assert.True(Scenes.Click("UI Root/" + t.name));          // MP: the tap hands on to the Score tip
        Assert.True(t.gameObject.activeSelf);
        Assert.True(gm.IsPause());
        Assert.True(Scenes.Click("UI Root/" + t.name));          // Score: the tap closes and resumes
        Assert.False(t.gameObject.activeSelf);
        Assert.False(gm.IsPause());
        Assert.True(teach.TechTips.All(tip => tip.finished));
        Engine.Run(10, 6f);                                      // past 50 s: the chained tips do not come again
        Assert.False(t.gameObject.activeSelf);
        Assert.False(gm.IsPause());
    }

    [Fact]
    public void TheFocusFollowsTheHandOrArrowObjectAndATapBuildsOrShootsForThePlayer()
    {
        // The attach objects are made in the extra setup so they exist under UI Root when the tips
        // refer to them. The enemy is moved to 0.5 s so one exists for the shoot tip.
        Transform hand = null, arrow = null;
        MDGameManager gm = ToGame(0, () =>
        {
            hand = Scenes.Add("UI Root/HandTarget").transform;
            hand.localPosition = new Vector3(300f, -120f, 0f);
            arrow = Scenes.Add("UI Root/ArrowTarget").transform;
            arrow.localPosition = new Vector3(-200f, 80f, 0f);
            teach.TechTips = new[] {
                new Tip { time = 1f, tipHandAttachObject = hand, offset = new Vector3(10f, 0f, 0f), size = new Vector2(80f, 60f), teachEvent = E.Build_Actor },
                new Tip { time = 2f, tipArrowAttachObject = arrow, offset = new Vector3(0f, 20f, 0f), size = new Vector2(40f, 40f), teachEvent = E.Shoot_Actor } };
            teach.levelWaves[0].levelAI[0].time = 0.5f;
        });
        Engine.Run(70);
        MDUIControlTeach t = TeachWindow().GetComponent<MDUIControlTeach>();
        Assert.True(gm.IsPause());
        // The hand tip places the focus at the hand's position plus its offset, (300+10, -120);
        // the arrow tip later gives (-200, 80+20).
        Assert.Equal(new Vector3(310f, -120f, 0f), t.spriteMid.transform.localPosition);
        Assert.Equal(new Vector3(80f, 60f, 1f), t.spriteMid.transform.localScale);
        Assert.Empty(Units(FACTION.RED));
        int money = gm.GetCurrentLevel().GetCurrentMoney();
        Scenes.Click("UI Root/" + t.name);                        // Build_Actor: the tap builds the first slot's unit
        Assert.False(gm.IsPause());
        // The build shows as a drop in the level's money.
        Assert.True(gm.GetCurrentLevel().GetCurrentMoney() < money);

        // Waits for the second tip's pause, due at 2 s.
        Scenes.RunUntil(() => gm.IsPause(), 120);
        Assert.Equal(new Vector3(-200f, 100f, 0f), t.spriteMid.transform.localPosition);
        MDActor enemy = Units(FACTION.BLACK).Last();
        Scenes.Click("UI Root/" + t.name);                        // Shoot_Actor: the hero shoots the last enemy
        Assert.False(gm.IsPause());
        Assert.True(Scenes.RunUntil(() => enemy.actorState._healthLeft <= 0, 90));   // the hero's shot takes its 30 health
    }

    [Fact]
    public void LeavingAndPlayingTheTutorialAgainCostsNoLifeAndResetsItsTipsAndTasks()
    {
        // The first four tasks belong to the tutorial and are reset by replaying it; Select_Level
        // is not.
        var ids = new[] { MDTaskManager.TASK_ID.Shoot_Soldier, MDTaskManager.TASK_ID.Hard_Shoot_Soldier,
            MDTaskManager.TASK_ID.Build_soldier, MDTaskManager.TASK_ID.Shoot_Back_soldier, MDTaskManager.TASK_ID.Select_Level };
        MDGameManager gm = ToGame(0, () => Scenes.Get<MDTaskManager>().tasks = ids.Select(id => new MDTaskManager.Task { id = id }).ToArray(),
            new Tip { time = 1f, teachEvent = E.Shoot_Dir });
        MDTaskManager tasks = MDHelper.GetTaskManager();
        Engine.Run(70);
        Scenes.Click("UI Root/" + TeachWindow().name);
        Assert.True(teach.TechTips[0].finished);
        // All five are marked started and finished by hand, so the reset shows afterwards.
        foreach (var id in ids) { tasks.SettaskStarted(id, true); tasks.SetTaskFinished(id, true); }

        // Pause, Return and the confirm leave the level for the level screen.
        Scenes.Click("UI Root/uiControlScene/Button - Pause");
        Scenes.Click("UI Root/uiControlPause/Button - Return");
        Scenes.Click("UI Root/uiControlComfirmBox/Button - OK");
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Assert.False(teach.TechTips[0].finished);                 // the level's Clear
        Assert.True(Scenes.Click(Level + "/LevelSmall/Level0"));
        Assert.True(Scenes.Click(Info + "/Button - OK"));
        Assert.True(Scenes.Click(Select + "/Button - Start"));
        Assert.Equal(MDGameManager.GAME_STATE.game, gm.GameState);
        Assert.Equal(0, MDHelper.GetPlayer().Lifes);
        Assert.False(ids.Take(4).Any(tasks.GetTaskFinished));     // the tutorial's four tasks start over
        Assert.True(tasks.GetTaskFinished(MDTaskManager.TASK_ID.Select_Level));
        Engine.Run(70);
        Assert.True(TeachWindow().activeSelf);                    // and its tip comes again
        Assert.True(gm.IsPause());
    }

    // ---------------------------------------------------------------- the menus' first-time hand tips

    [Fact]
    public void TheMenusHandTipsShowTheFirstTimeAndAreRememberedAcrossASave()
    {
        // Adds hand objects under the chapter card and the level button for the level screen's
        // first-time guides.
        System.Action hands = () => { Scenes.Add(Level + "/LevelBig/Tip_Hand"); Scenes.Add(Level + "/LevelSmall/Level0/Tip_Hand"); };
        MDGameManager gm = GameStart.ToLevelScreen(null, Content(0, new Tip[0]), hands);
        string data = Engine.persistentDataPath;
        MDUIControlActorSelect select = gm.uiManager.uiControlActorSelect;
        // On a new save each hand shows until its step is taken, and each step sets its guide
        // flag.
        Assert.True(Hand(Level + "/LevelBig").activeSelf);
        Scenes.Click(Level + "/LevelBig/Card0");
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("guide_levelbig"));
        Assert.True(Hand(Level + "/LevelSmall/Level0").activeSelf);
        Scenes.Click(Level + "/LevelSmall/Level0");
        Assert.False(Hand(Level + "/LevelSmall/Level0").activeSelf);
        Assert.True(Hand(Info + "/Window").activeSelf);
        Scenes.Click(Info + "/Button - OK");
        Assert.True(select.UIGuideActorSelectObject.activeSelf);
        Assert.False(select.UIGuideStartObject.activeSelf);
        Scenes.Click(knift);
        Assert.False(select.UIGuideActorSelectObject.activeSelf);
        Assert.True(select.UIGuideStartObject.activeSelf);
        Scenes.Click(Select + "/Button - Start");
        Assert.True(new[] { "guide_level", "guide_level_play", "guide_selectActor", "guide_start" }.All(PreviewLabs.PlayerPrefs.GetBool));
        Assert.True(Scenes.Quit());                               // Application.Quit: SaveAll

        // Reloads from the same data path with the same content; every hand stays hidden because
        // the flags came back with the save.
        gm = GameStart.ToLevelScreen(data, Content(0, new Tip[0]), hands);   // LoadAll
        select = gm.uiManager.uiControlActorSelect;
        Assert.False(Hand(Level + "/LevelBig").activeSelf);
        Scenes.Click(Level + "/LevelBig/Card0");
        Assert.False(Hand(Level + "/LevelSmall/Level0").activeSelf);
        Scenes.Click(Level + "/LevelSmall/Level0");
        Assert.False(Hand(Info + "/Window").activeSelf);
        Scenes.Click(Info + "/Button - OK");
        Assert.False(select.UIGuideActorSelectObject.activeSelf);
        Assert.False(select.UIGuideStartObject.activeSelf);
    }

    // ---------------------------------------------------------------- the start and the content

    static System.Collections.Generic.List<MDActor> Units(FACTION f) =>
        MDHelper.GetMyActorSpawner(f).GetActorList().Where(a => !a.IsHero()).ToList();

    /// <summary>
    /// Every guide hand is a child named Tip_Hand of the object it points at.
    /// </summary>
    static GameObject Hand(string path) => Scenes.Find(path + "/Tip_Hand");

    /// <summary>
    /// The teach window is made under UI Root from the prefab named by prefabUIControlTeach, so its
    /// name carries the (Clone) suffix; before the first tip it is not found.
    /// </summary>
    static GameObject TeachWindow() => Scenes.Find("UI Root/" + Scenes.GameManager.uiManager.prefabUIControlTeach + "(Clone)");

    /// <summary>
    /// Enters the tutorial with no extra setup.
    /// </summary>
    static MDGameManager ToGame(int lives, params Tip[] tips) => ToGame(lives, () => { }, tips);

    static MDGameManager ToGame(int lives, System.Action more, params Tip[] tips)
    {
        // more runs after Content, so it can replace the teach level's tips or waves.
        MDGameManager gm = GameStart.ToLevelScreen(null, Content(lives, tips), more);
        Scenes.PlayScene(1);
        // The route Card0, Level0, OK, Knift, Start is the player's; each check along it fails at
        // the first screen that does not answer.
        Assert.True(Scenes.Click(Level + "/LevelBig/Card0"));
        Assert.True(Scenes.Click(Level + "/LevelSmall/Level0"));
        Assert.True(Scenes.Click(Info + "/Button - OK"));
        Assert.Equal(MDGameManager.GAME_STATE.actor_Select, gm.GameState);
        Assert.True(Scenes.Click(knift));
        Assert.True(Scenes.Click(Select + "/Button - Start"));
        Assert.Equal(MDGameManager.GAME_STATE.game, gm.GameState);
        // The started level must be the tutorial built by Content.
        Assert.Same(teach, gm.GetCurrentLevel());
        return gm;
    }

    /// <summary>Chapter1 holds the tutorial level "Teach" (MDLevelTech, index 0) with the tips and one late enemy
    /// instead of level1; the screens; the soldier Knift; the hero; the teach window's prefab answers a tap with
    /// OnUserClick.</summary>
    static System.Action Content(int lives, Tip[] tips) => () =>
    {
        // The chapter's first level is destroyed and the list emptied, so the Teach level added at
        // index 0 is the only one.
        MDLevelBig chapter1 = Scenes.Get<MDLevelBig>("Chapter1");
        Object.Destroy(chapter1.levels[0].gameObject);
        chapter1.levels = new MDLevel[0];
        teach = (MDLevelTech)Scenes.AddLevel(chapter1, "Teach", 0, typeof(MDLevelTech));
        teach.TechTips = tips;
        // One wave whose single Knift arrives at 600 s, so tests without their own timing face no
        // enemy during the tips.
        teach.levelWaves = new[] { new MDLevel.tagWave { endTime = 600f, levelAI = new[] {
            new MDLevel.tagLevelAI { time = 600f, actorType = ACTOR_TYPE.Knift } } } };
        teach.actorElements.Add(new MDLevel.tagActorElement { actorType = ACTOR_TYPE.Knift, showInPreview = false });
        Scenes.LevelScreen(1);
        Scenes.ActorSelectScreen();
        Scenes.PlayScreen();
        // The live and the debug player get the same lives, item limit and 100 coins, so either
        // one starts the same.
        foreach (MDPlayer p in new[] { Scenes.Get<MDPlayer>("player"), Scenes.Get<MDPlayer>("debugPlayer") })
        {
            p.lifes = lives; p.lifeMax = 5; p.maxItemCount = 4; p.money = 100;
        }
        Scenes.AddActorPrefab(ACTOR_TYPE.Knift, ITEM_TYPE.Soldier, typeof(MDActorAI), 30f, 10f, 4f, 2f, 20);
        Scenes.AddGodModeBuff(1f);
        // Keeps the select button's path, which ToGame clicks.
        knift = Scenes.SelectButton(ITEM_TYPE.Soldier, ACTOR_TYPE.Knift);
        Scenes.AddMisslePrefab("Bullet");
        Scenes.AddHeroPrefab("Bullet");
        foreach (var t in new[] { MDStrategyItemManager.StrategyItemType.Town, MDStrategyItemManager.StrategyItemType.Rampage,
            MDStrategyItemManager.StrategyItemType.SoldierLimit,
            MDStrategyItemManager.StrategyItemType.CoolDown, MDStrategyItemManager.StrategyItemType.MoneyEarn })
            Scenes.AddStrategyItem(t, 10, 100);
        Scenes.AddStrategy(MDStrategy.Strategy_Type.Fire, 1, 5).locked = true;
        // The teach prefab answers a click with OnUserClick, which is how a click on the window
        // reaches the tutorial.
        GameObject prefab = Scenes.Prefab(Scenes.Get<MDUIManager>().prefabUIControlTeach);
        prefab.AddComponent<UIButtonMessage>().functionName = "OnUserClick";
    };
}
