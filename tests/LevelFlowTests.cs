/*
 * Walks the menus from the level screen into a running level and back out. It covers the chapter
 * and level cards, the level info window, the life that later levels cost, the actor select
 * loadout and its saving, and the in-level pause, restart, escape, app-pause and double-speed
 * controls. ToLevelScreen, ToActorSelect and ToGame build on one another, each going one screen
 * further by clicks, and all of them start from Content. Content builds one chapter with a free
 * first level and a second level, and stores the select buttons' paths in static fields that the
 * tests then click.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Choosing a chapter and level, choosing the loadout, pausing and leaving a level.</summary>
public class LevelFlowTests : System.IDisposable
{
    // Each job runs through without the game code throwing (the engine logs and swallows what it throws).
    public void Dispose() => Assert.True(GameStart.Errors.Count == 0, string.Join("\n", GameStart.Errors));

    /// <summary>
    /// Scene paths of the screens. Inside this class, Play is the play screen's path string.
    /// </summary>
    const string Level = "UI Root/uiControlLevel", Info = Level + "/LevelInfo", Select = "UI Root/uiControlActorSelect",
        Play = "UI Root/uiControlScene", Pause = "UI Root/uiControlPause", Confirm = "UI Root/uiControlComfirmBox";
    /// <summary>
    /// Set by Content each time it runs; being static, they hold the paths from the latest setup.
    /// </summary>
    static string knift, ice, gun2;

    // ---------------------------------------------------------------- choose a chapter and a level

    [Fact]
    public void ChoosingTheFirstLevelOfAChapterReachesActorSelectWithoutALife()
    {
        // The first level costs no life, so both of the two lives remain afterwards.
        MDGameManager gm = ToLevelScreen(lives: 2);

        Assert.True(Scenes.Click(Level + "/LevelBig/Card0"));
        Assert.True(Scenes.Find(Level + "/LevelSmall").activeSelf);
        Assert.False(Scenes.Find(Level + "/LevelBig").activeSelf);
        Assert.True(Scenes.Click(Level + "/LevelSmall/Level0"));
        Assert.True(Scenes.Find(Info).activeSelf);
        Assert.True(Scenes.Click(Info + "/Button - OK"));

        Assert.Equal(MDGameManager.GAME_STATE.actor_Select, gm.GameState);
        Assert.True(gm.uiManager.uiControlActorSelect.gameObject.activeSelf);
        Assert.Equal("level1", MDHelper.GetLevelManager().GetLevel().levelName);
        Assert.Equal(2, MDHelper.GetPlayer().Lifes);
    }

    [Fact]
    public void LockedChapterShowsItsUnlockTipAndInfoWindowAndChapterClose()
    {
        MDGameManager gm = ToLevelScreen();
        MDUIControlMessageBox box = gm.uiManager.uiControlMessageBox;

        // Card1 is locked. The registered format "Needs {0} stars{1}" yields the tip "Needs 20
        // stars", and the chapter is not entered.
        Assert.True(Scenes.Click(Level + "/LevelBig/Card1"));
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("Needs 20 stars", box.labelContent.text);
        Assert.Null(MDHelper.GetLevelManager().GetLevelBig());
        Assert.True(Scenes.Find(Level + "/LevelBig").activeSelf);
        Assert.True(Scenes.Click("UI Root/uiControlMessageBox/Button - OK"));
        Assert.False(box.gameObject.activeSelf);

        Scenes.Click(Level + "/LevelBig/Card0");
        Scenes.Click(Level + "/LevelSmall/Level0");
        Assert.True(Scenes.Click(Info + "/Button - Close"));
        // The info window is given two frames to hide after Close.
        Engine.Run(2);
        Assert.False(Scenes.Find(Info).activeSelf);
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);

        // Back returns to the chapter cards and hides itself.
        Assert.True(Scenes.Click(Level + "/Button - Back"));
        Assert.True(Scenes.Find(Level + "/LevelBig").activeSelf);
        Assert.False(Scenes.Find(Level + "/LevelSmall").activeSelf);
        Assert.False(Scenes.Find(Level + "/Button - Back").activeSelf);
    }

    [Fact]
    public void ALaterLevelSpendsALifeAndWithoutOneOffersTheGiftThenTheLifeShop()
    {
        // Level1 (index 1) costs the only life, taking the lives to 0.
        MDGameManager gm = ToLevelScreen(lives: 1);
        Scenes.Click(Level + "/LevelBig/Card0");
        Scenes.Click(Level + "/LevelSmall/Level1");
        Scenes.Click(Info + "/Button - OK");
        Assert.Equal(0, MDHelper.GetPlayer().Lifes);
        // 80 frames are about 1.33 s, still inside the animation; another 15 frames pass its end
        // and reach actor select.
        Engine.Run(80);                                         // the life animation: 1.5 s
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Engine.Run(15);
        Assert.Equal(MDGameManager.GAME_STATE.actor_Select, gm.GameState);
        Assert.Equal("level2", MDHelper.GetLevelManager().GetLevel().levelName);

        // With no life left, a second try stays on the level screen and offers the Gift2 window.
        Scenes.Click(Select + "/Button - Back");
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Scenes.Click(Level + "/LevelSmall/Level1");
        Scenes.Click(Info + "/Button - OK");
        Engine.Run(100);
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Assert.True(Window(MDUIManager.WINDOW_TYPE.Gift2).activeSelf);

        // With guide_buy_gift set, the same OK opens the life shop instead of the gift.
        PreviewLabs.PlayerPrefs.SetBool("guide_buy_gift", true);
        Scenes.Click(Info + "/Button - OK");
        Assert.True(Window(MDUIManager.WINDOW_TYPE.LifeShop).activeSelf);
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
    }

    // ---------------------------------------------------------------- choose actors, weapon and skills

    [Fact]
    public void TheChosenLoadoutStartsTheLevelAndIsSaved()
    {
        MDGameManager gm = ToActorSelect();
        string data = Engine.persistentDataPath;

        // Picks the Knift soldier, switches to the Skill tab, then picks Gun2 and Ice before
        // starting.
        Assert.True(Scenes.Click(knift));
        Assert.True(Scenes.Click(Select + "/Tabs/Tab - Skill"));
        Assert.True(Scenes.Click(gun2));
        Assert.True(Scenes.Click(ice));
        Assert.True(Scenes.Click(Select + "/Button - Start"));

        Assert.Equal(MDGameManager.GAME_STATE.game, gm.GameState);
        Assert.Equal(MDLevel.LEVEL_STATE.Running, gm.GetCurrentLevel().GetLevelState());
        Assert.True(gm.uiManager.uiControlScene.gameObject.activeSelf);
        MDPlayer player = MDHelper.GetPlayer();
        Assert.Equal(MDWeapon.WEAPON_TYPE.Gun2, player.GetWeaponType());
        // Each loadout entry reads itemType, actorType, strategyType. Gun2 is the player's weapon
        // type, not one of the entries.
        Assert.Equal(new[] { "Soldier Knift None", "Strategy None Ice" }, Loadout(player));

        // A restart from the same data reloads the weapon and the loadout.
        Assert.True(Scenes.Quit());
        GameStart.ToMenu(data, Content(0));
        Assert.Equal(MDWeapon.WEAPON_TYPE.Gun2, MDHelper.GetPlayer().GetWeaponType());
        Assert.Equal(new[] { "Soldier Knift None", "Strategy None Ice" }, Loadout(MDHelper.GetPlayer()));
    }

    [Fact]
    public void StartNeedsOneItemAndButtonsTabsAndLocksRuleTheChoice()
    {
        MDGameManager gm = ToActorSelect();
        MDUIControlMessageBox box = gm.uiManager.uiControlMessageBox;

        // Start with nothing chosen shows the message and stays on actor select.
        Scenes.Click(Select + "/Button - Start");
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("Select_One_Soldier", box.labelContent.text);
        Assert.Equal(MDGameManager.GAME_STATE.actor_Select, gm.GameState);

        Scenes.Click(knift);                                    // a second click takes it out again
        // A picked soldier moves into Slots, and clicking it there takes it out while its list
        // button remains.
        Assert.Equal(Scenes.Find(Select + "/Slots").transform, Scenes.Find(Select + "/Slots/SoldierKnift").transform.parent);
        Scenes.Click(Select + "/Slots/SoldierKnift");
        Assert.Empty(MDHelper.GetPlayer().GetSelectedItemInfo());
        Assert.NotNull(Scenes.Find(knift));

        Scenes.Click(Select + "/SoldierList/SoldierBroadSword");       // locked actor: the click is ignored
        Assert.Empty(MDHelper.GetPlayer().GetSelectedItemInfo());

        Scenes.Click(Select + "/Tabs/Tab - Machine");
        Assert.True(Scenes.Find(Select + "/MachineList").activeSelf);
        Assert.False(Scenes.Find(Select + "/SoldierList").activeSelf);
        Scenes.Click(Select + "/Tabs/Tab - Skill");
        Assert.True(Scenes.Find(Select + "/SkillList").activeSelf);
        // The tab checkboxes follow the last tab clicked: index 2 is checked after Skill, and
        // index 1 is not.
        Assert.True(gm.uiManager.uiControlActorSelect.ItemTypeButtonList[2].isChecked);
        Assert.False(gm.uiManager.uiControlActorSelect.ItemTypeButtonList[1].isChecked);
    }

    // ---------------------------------------------------------------- pause, resume, restart and return

    [Fact]
    public void PauseStopsTheClockResumeGoesOnAndReturnLeavesForTheLevelScreen()
    {
        MDGameManager gm = ToGame();
        // Ten frames let the clock run before the pause.
        Engine.Run(10);
        Assert.True(Scenes.Click(Play + "/Button - Pause"));
        // The time read right after the pause must still hold 30 frames later.
        float paused = MDGameManager.timeGame;
        Engine.Run(30);
        Assert.True(gm.IsPause());
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(paused, MDGameManager.timeGame);
        Assert.True(Scenes.Find(Pause).activeSelf);

        // Resume restores timeScale 1, and 30 frames (half a second) advance the clock by more
        // than 0.4 s.
        Assert.True(Scenes.Click(Pause + "/Button - Resume"));
        Engine.Run(30);
        Assert.False(gm.IsPause());
        Assert.Equal(1f, Time.timeScale);
        Assert.True(MDGameManager.timeGame > paused + 0.4f);
        Assert.False(Scenes.Find(Pause).activeSelf);

        Scenes.Click(Play + "/Button - Pause");
        // Return asks for confirmation. OK ends the level, drops the current level, closes the
        // pause screen and resets timeScale.
        Assert.True(Scenes.Click(Pause + "/Button - Return"));
        Assert.True(Scenes.Find(Confirm).activeSelf);
        Assert.True(Scenes.Click(Confirm + "/Button - OK"));
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Assert.Null(gm.GetCurrentLevel());
        Assert.False(Scenes.Find(Pause).activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(gm.uiManager.uiControlLevel.gameObject.activeSelf);
    }

    [Fact]
    public void RestartSpendsALifeAndGoesBackToActorSelectOrTellsThereIsNoneButLevel0IsFree()
    {
        MDGameManager gm = ToGame(lives: 2, level: "Level1");   // level2 (index 1): starting it spent a life
        Scenes.Click(Play + "/Button - Pause");
        Scenes.Click(Pause + "/Button - Restart");
        Scenes.Click(Confirm + "/Button - Close");              // cancelled: still paused, nothing spent
        Assert.True(Scenes.Find(Pause).activeSelf);
        Assert.Equal(1, MDHelper.GetPlayer().Lifes);

        // The confirmed restart spends the last life but stays in the game state until the
        // animation ends.
        Scenes.Click(Pause + "/Button - Restart");
        Scenes.Click(Confirm + "/Button - OK");
        Assert.Equal(0, MDHelper.GetPlayer().Lifes);
        Assert.Equal(MDGameManager.GAME_STATE.game, gm.GameState);
        Engine.Run(95);                                         // 1.5 s of real time while paused
        Assert.Equal(MDGameManager.GAME_STATE.actor_Select, gm.GameState);
        Assert.Equal("level2", MDHelper.GetLevelManager().GetLevel().levelName);
        Assert.False(gm.IsPause());
        Assert.Equal(1f, Time.timeScale);

        // A second restart with 0 lives stays in the game, shows Life_Tip_Content and keeps the
        // pause screen.
        Scenes.Click(Select + "/Button - Start");
        Assert.Equal(MDGameManager.GAME_STATE.game, gm.GameState);
        Scenes.Click(Play + "/Button - Pause");
        Scenes.Click(Pause + "/Button - Restart");
        Scenes.Click(Confirm + "/Button - OK");
        Engine.Run(95);
        Assert.Equal(MDGameManager.GAME_STATE.game, gm.GameState);
        Assert.Equal("Life_Tip_Content", gm.uiManager.uiControlMessageBox.labelContent.text);
        Assert.True(Scenes.Find(Pause).activeSelf);

        // A new run with no lives; the free level still restarts into actor select.
        gm = ToGame(lives: 0);                                  // level1 (index 0) restarts with no life
        Scenes.Click(Play + "/Button - Pause");
        Scenes.Click(Pause + "/Button - Restart");
        Scenes.Click(Confirm + "/Button - OK");
        Engine.Run(95);
        Assert.Equal(MDGameManager.GAME_STATE.actor_Select, gm.GameState);
        Assert.Equal("level1", MDHelper.GetLevelManager().GetLevel().levelName);
    }

    [Fact]
    public void EscapeMidLevelPausesBehindTheQuitBoxAndNoResumesUnlessThePlayerHadPaused()
    {
        MDGameManager gm = ToGame();
        // The key is pressed in one frame and released in the next, giving a full press.
        Engine.SetKey(KeyCode.Escape, true); Engine.Step();
        Engine.SetKey(KeyCode.Escape, false); Engine.Step();
        Assert.True(Scenes.Find(Confirm).activeSelf);
        Assert.True(gm.IsPause());
        // "No" lifts a pause that only the quit box had set.
        Assert.True(Scenes.Click(Confirm + "/Button - Close"));
        Assert.False(gm.IsPause());
        Assert.Equal(1f, Time.timeScale);

        Scenes.Click(Play + "/Button - Pause");                 // a pause the player chose stays after "no"
        Engine.SetKey(KeyCode.Escape, true); Engine.Step();
        Engine.SetKey(KeyCode.Escape, false); Engine.Step();
        Scenes.Click(Confirm + "/Button - Close");
        Assert.True(gm.IsPause());
        Assert.True(Scenes.Find(Pause).activeSelf);
        // Answering "no" never asks the application to quit.
        Assert.False(Engine.quitRequested);
    }

    [Fact]
    public void TheAppPausedMidLevelSavesAndOpensThePauseScreen()
    {
        MDGameManager gm = ToGame();
        string data = Engine.persistentDataPath;
        // No save file exists before the app is paused, so the .dat files found afterwards come
        // from the pause.
        Assert.Empty(Directory.GetFiles(data, "*.dat"));

        Engine.ApplicationPause(true);
        Assert.NotEmpty(Directory.GetFiles(data, "*.dat"));
        Assert.True(Scenes.Find(Pause).activeSelf);
        Assert.True(gm.IsPause());
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void TheDoubleSpeedCheckBoxStoresItsFlagAndTheNextStartShowsIt()
    {
        MDGameManager gm = ToGame();
        string data = Engine.persistentDataPath;
        Assert.False(gm.uiManager.uiControlScene.check2Speed.isChecked);

        Assert.True(Scenes.Click(Play + "/check2Speed"));
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("speed_two"));
        Assert.Equal(2f, Time.timeScale);
        float before = MDGameManager.timeGame;
        Engine.Run(60);
        Assert.Equal(2f, MDGameManager.timeGame - before, 2);   // 60 frames: 2 s of game time
        Scenes.Click(Play + "/Button - Pause");
        // Pausing and resuming keeps the doubled timeScale.
        Scenes.Click(Pause + "/Button - Resume");
        Assert.Equal(2f, Time.timeScale);

        gm.uiManager.uiControlScene.gameObject.SendMessage("OnSpeed");     // the other handler flips the flag
        Assert.False(PreviewLabs.PlayerPrefs.GetBool("speed_two"));
        gm.uiManager.uiControlScene.gameObject.SendMessage("OnSpeed");
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("speed_two"));

        Assert.True(Scenes.Quit());
        // A restart from the same data shows the stored flag checked, and clicking it clears the
        // flag.
        gm = ToGame(data: data);
        Assert.True(gm.uiManager.uiControlScene.check2Speed.isChecked);
        Scenes.Click(Play + "/check2Speed");
        Assert.False(PreviewLabs.PlayerPrefs.GetBool("speed_two"));
    }

    // ---------------------------------------------------------------- the start and the content

    static MDGameManager ToLevelScreen(int lives = 0, string data = null) => GameStart.ToLevelScreen(data, Content(lives));

    static MDGameManager ToActorSelect(int lives = 0, string data = null, string level = "Level0")
    {
        MDGameManager gm = ToLevelScreen(lives, data);
        Scenes.Click(Level + "/LevelBig/Card0");
        Scenes.Click(Level + "/LevelSmall/" + level);
        Scenes.Click(Info + "/Button - OK");
        // The RunUntil result is not asserted here; ToGame's state assert catches a run that did
        // not get there.
        Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.actor_Select, 120);   // a spent life's animation
        return gm;
    }

    static MDGameManager ToGame(int lives = 0, string data = null, string level = "Level0")
    {
        MDGameManager gm = ToActorSelect(lives, data, level);
        // A loadout loaded from saved data already has items, and clicking Knift again would take
        // it out, so Knift is clicked only when the loadout is empty.
        if (MDHelper.GetPlayer().GetSelectedItemInfo().Count == 0) Scenes.Click(knift);
        Scenes.Click(Select + "/Button - Start");
        Assert.Equal(MDGameManager.GAME_STATE.game, gm.GameState);
        return gm;
    }

    /// <summary>
    /// Formats each loadout entry as "itemType actorType strategyType" for whole-array comparisons.
    /// </summary>
    static string[] Loadout(MDPlayer player) =>
        player.GetSelectedItemInfo().Select(i => i.itemType + " " + i.actorType + " " + i.strategyType).ToArray();

    /// <summary>
    /// Path of an instantiated window built from the enum name, as in the prefab naming above.
    /// </summary>
    static GameObject Window(MDUIManager.WINDOW_TYPE type) =>
        Scenes.Find("UI Root/Window_" + type + "(Clone)");

    /// <summary>Level screen, actor select and play screens; chapter 1 with a free level and a second one, each
    /// with one late enemy;
    /// the soldier Knift (unlocked at level 1), the locked soldier BroadSword, two guns and the skill Ice; the hero;
    /// the player's lives and four slots; the unlock tip's text.</summary>
    static System.Action Content(int lives) => () =>
    {
        MDLevelBig chapter1 = Scenes.Get<MDLevelBig>("Chapter1");
        // Adds level2 at index 1 of the chapter and unlocks it, so it can be chosen and costs a
        // life.
        Scenes.AddLevel(chapter1, "level2", 1).Locked = false;
        foreach (MDLevel level in chapter1.levels)             // one enemy, late: the level keeps running
        {
            // The wave ends at 600 s and its enemy comes at 600 s, so no enemy appears during
            // these tests.
            level.levelWaves = new[] { new MDLevel.tagWave { endTime = 600f, levelAI = new[] {
                new MDLevel.tagLevelAI { time = 600f, actorType = ACTOR_TYPE.Knift } } } };
            level.actorElements.Add(new MDLevel.tagActorElement { actorType = ACTOR_TYPE.Knift, showInPreview = false });
        }
        Scenes.LevelScreen(2);
        Scenes.ActorSelectScreen();
        Scenes.PlayScreen();
        // The unlock tip's format, whose {0} the locked-chapter test sees filled with 20.
        Engine.RegisterResource("Chinese", new TextAsset("unlock_level_tip = Needs {0} stars{1}"));

        // Both player objects get the same lives, life cap and slot count.
        foreach (MDPlayer p in new[] { Scenes.Get<MDPlayer>("player"), Scenes.Get<MDPlayer>("debugPlayer") })
        {
            p.lifes = lives;
            p.lifeMax = 5;
            p.maxItemCount = 4;
        }
        foreach (ACTOR_TYPE soldier in new[] { ACTOR_TYPE.Knift, ACTOR_TYPE.BroadSword })
        {
            // Each soldier gets an actor entry and a prefab with MDActorProperty.
            Scenes.AddActor(soldier, ITEM_TYPE.Soldier, soldier.ToString());
            Scenes.AddPrefab(soldier.ToString(), typeof(MDActorProperty));
        }
        // Only the clicked buttons' paths are kept; BroadSword and Gun are created only to be
        // listed.
        knift = Scenes.SelectButton(ITEM_TYPE.Soldier, ACTOR_TYPE.Knift);
        Scenes.SelectButton(ITEM_TYPE.Soldier, ACTOR_TYPE.BroadSword);
        Scenes.SelectButton(ITEM_TYPE.Waepon, weapon: MDWeapon.WEAPON_TYPE.Gun);
        gun2 = Scenes.SelectButton(ITEM_TYPE.Waepon, weapon: MDWeapon.WEAPON_TYPE.Gun2);
        ice = Scenes.SelectButton(ITEM_TYPE.Strategy, strategy: MDStrategy.Strategy_Type.Ice);
        Hero();
        MDWeaponManager weapons = Scenes.Get<MDWeaponManager>();     // the hero's Gun is listed; Gun2 joins it
        weapons.weaponInfos = Scenes.Append(weapons.weaponInfos, new MDWeapon.tagWeaponInfo { weaponType = MDWeapon.WEAPON_TYPE.Gun2,
            weaponName = "Gun2", grade = 1, icon = "", description = "", upgradeInfo = new MDWeapon.tagWeaponUpgradeInfo[0] });
        // Of the six skills only Ice is unlocked, at level 1; the others need 999 stars.
        Scenes.Get<MDStrategyManager>().stragegyList = new[] { MDStrategy.Strategy_Type.Fire, MDStrategy.Strategy_Type.Ice,
            MDStrategy.Strategy_Type.Thunder, MDStrategy.Strategy_Type.Protecter, MDStrategy.Strategy_Type.Wind,
            MDStrategy.Strategy_Type.ThunderDark }.Select(t => new MDStrategyManager.StrategyInfo {
                strategyType = t, strategyName = t.ToString(), locked = t != MDStrategy.Strategy_Type.Ice,
                level = t == MDStrategy.Strategy_Type.Ice ? 1 : 0, unlockStar = 999, spriteName = "", description = "" }).ToList();
    };

    /// <summary>The hero actor: the builder's hero prefab (actor, hero, one gun with its info, the aim line) and its
    /// missile, and the town and rampage items that its Awake reads.</summary>
    static void Hero()
    {
        // The missile prefab named "Bullet", which the hero prefab is given by the same name.
        Scenes.AddMisslePrefab("Bullet");
        Scenes.AddHeroPrefab("Bullet");
        // Town and Rampage are the items the hero's Awake reads; SoldierLimit is added alongside
        // them.
        foreach (MDStrategyItemManager.StrategyItemType t in new[] { MDStrategyItemManager.StrategyItemType.Town,
            MDStrategyItemManager.StrategyItemType.Rampage, MDStrategyItemManager.StrategyItemType.SoldierLimit })
            Scenes.AddStrategyItem(t, 10, 100);
    }
}
