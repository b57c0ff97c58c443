/*
 * Tests saving and loading by driving the game through a run, a quit and a restart. Progress is
 * the scene hook that seeds the content each save section covers. The first test changes state
 * across the managers, quits to write one .dat file in the persistent data folder, then starts
 * again from that folder and reads every value back. Achievements reads the game center's record
 * through its Serialize, both before the quit and after the restart. The other tests overwrite the
 * save with unreadable and empty text, and answer the Escape confirm box both ways.
 */
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;
using Task = MDTaskManager.Task;
using TASK_ID = MDTaskManager.TASK_ID;

/// <summary>Save and load: every section of the save across a restart, the unreadable save, and quit.</summary>
public class SaveTests
{
    /// <summary>Scene data the sections save: tasks, a rune and its award, a weapon, a skill, a skill item, an actor.</summary>
    static void Progress()
    {
        // Three tasks, so the restart check at the end can tell a finished task, a started one and
        // an untouched one apart.
        Scenes.Get<MDTaskManager>().tasks = new[] { TASK_ID.Shoot_Soldier, TASK_ID.Build_soldier, TASK_ID.Select_Shop }
            .Select(id => new Task { id = id, desctription = "", TipContent = "" }).ToArray();
        // The rune starts locked; the test unlocks it before asking for awards, and after the
        // restart expects it unlocked with one got.
        Scenes.Get<MDTuneManager>().lstTuneInfo = new[] { new MDTuneManager.tagTuneInfo { tuneType = TUNE_TYPE.Power1, maxCount = 3, locked = true } };
        // The award names Power1 and level1; the test later expects its awarded flag to come back
        // as true.
        Scenes.Get<MDTuneManager>().lstTuneAwardInfo = new[] { new MDTuneManager.tagTuneAwardInfo { awardId = "award1", tuneType = TUNE_TYPE.Power1, unlockByLevelName = "level1" } };
        Scenes.Get<MDWeaponManager>().weaponInfos = new[] { new MDWeapon.tagWeaponInfo { weaponType = MDWeapon.WEAPON_TYPE.Gun2, locked = true } };
        Scenes.Get<MDStrategyManager>().stragegyList = new System.Collections.Generic.List<MDStrategyManager.StrategyInfo> {
            new MDStrategyManager.StrategyInfo { strategyType = MDStrategy.Strategy_Type.Fire, locked = true } };
        Scenes.Get<MDStrategyItemManager>().strategyItemInfos = new[] { new MDStrategyItemManager.tagStrategyItemInfo { type = MDStrategyItemManager.StrategyItemType.Town } };
        // Knift is added as a soldier actor so the test can level it, attach a rune to it and
        // select it.
        Scenes.AddActor(ACTOR_TYPE.Knift, ITEM_TYPE.Soldier);
        Scenes.Get<MDPlayer>("player").maxItemCount = 4;
        // Adds level2 to Chapter2; after the restart the test expects level2 to be unlocked.
        Scenes.AddLevel(Scenes.Get<MDLevelBig>("Chapter2"), "level2", 1);
    }

    /// <summary>The game center's own record of its achievements, read through its Serialize.</summary>
    static XmlElement Achievements()
    {
        // The node is created by this document but never appended, so each call builds a fresh
        // record from the game center's current state.
        var xml = new XmlDocument();
        XmlElement node = xml.CreateElement("GameCenter_Info");
        // Serialize writes one child per achievement under the node; the tests read each child's
        // id, finished and submitted attributes.
        MDHelper.GetGameCenterManager().Serialize(xml, node);
        return node;
    }

    [Fact]
    public void EverySectionComesBackAfterARestart()
    {
        // The first start passes null; the restart passes the folder this run wrote to, so only
        // the second start reads a save.
        MDGameManager gm = GameStart.ToMenu(null, Progress);
        string data = Engine.persistentDataPath;

        // After the quit the pref is set to 1, so reading 7 after the restart shows the save
        // carries this pref.
        UnityEngine.PlayerPrefs.SetInt("grade", 7);
        // Index 1 is the second big level; the restart check reads the same index.
        MDLevelBig chapter2 = gm.levelManager.arrLevelBig[1];
        MDLevel level1 = gm.levelManager.GetLevel("level1");
        chapter2.Locked = false;
        level1.recordStars = 3; level1.recordScore = 1200; level1.recordCoins = 340; level1.recordCombos = 56;
        gm.levelManager.starCount = 3;
        // Shoot_Soldier is started and finished and Build_soldier only started, matching the
        // (true, true, false) checked at the end.
        gm.taskManager.SettaskStarted(TASK_ID.Shoot_Soldier, true);
        gm.taskManager.SetTaskFinished(TASK_ID.Shoot_Soldier, true);
        gm.taskManager.SettaskStarted(TASK_ID.Build_soldier, true);
        MDHelper.GetSoundManager().SetVolume(MDSoundManager.SoundType.Music, 0.25f);
        MDHelper.GetSoundManager().SetVolume(MDSoundManager.SoundType.Sound, 0.75f);
        MDHelper.GetSoundManager().EnableSound(true);
        // The rune is unlocked before CheckAndUnlockTuneAward runs, and that call must return
        // Power1; the restart then expects gotCount 1 and the award marked.
        gm.tuneManager.lstTuneInfo[0].locked = false;
        Assert.Contains(TUNE_TYPE.Power1, gm.tuneManager.CheckAndUnlockTuneAward());
        var knift = gm.actorInfoManager.GetActorInfo(ACTOR_TYPE.Knift);
        knift.level = 4; knift.won = true; knift.updateTipDone = true;
        // The attach must succeed; after the restart it shows as Knift's tuneType.
        Assert.True(gm.tuneManager.AttachTune(TUNE_TYPE.Power1, ACTOR_TYPE.Knift));
        gm.actorInfoManager.useTankPlus = true;
        // The debug actor manager keeps its own actor infos, separate from actorInfoManager, and
        // its Tank_Plus level of 9 is checked on its own.
        gm.debugActorInfoManager.GetActorInfo(ACTOR_TYPE.Tank_Plus).level = 9;
        MDPlayer player = gm.player;
        player.Diamonds = 345; player.Honors = 12; player.robotBulletCount = 30; player.RebornStoneCount = 2;
        player.SelectWeapon(MDWeapon.WEAPON_TYPE.Gun2);
        player.SelectActor(ITEM_TYPE.Soldier, ACTOR_TYPE.Knift, true);
        player.SelectStrategy(MDStrategy.Strategy_Type.Fire, true);
        PreviewLabs.PlayerPrefs.SetBool("speed_two", true);
        var gun2 = gm.weaponManager.GetWeaponInfo(MDWeapon.WEAPON_TYPE.Gun2);
        gun2.locked = false; gun2.grade = 3;
        var fire = gm.strategyManager.GetStrategyInfo(MDStrategy.Strategy_Type.Fire);
        fire.locked = false; fire.level = 2; fire.currentCount = 5;
        gm.strategyItemManager.strategyItemInfos[0].grade = 4;
        // The first achievement in the record is reported with the "#0" suffix; after the restart
        // the test expects its node to read finished and submitted.
        string achievement = Achievements().FirstChild.Attributes["id"].Value;
        gm.gameCenterManager.OnAchivementResult(achievement + "#0");
        // Takes the daily award and resets the gift time, so after the restart neither
        // CanDoDailyAward nor CanShowGift is true.
        gm.activityManager.DoDailyAward();
        gm.activityManager.ResetShowGiftTime();

        Assert.True(Scenes.Quit());
        // Assert.Single also fails if the quit wrote no .dat file or more than one.
        Assert.DoesNotContain("Hero_Profile", File.ReadAllText(Assert.Single(Directory.GetFiles(data, "*.dat"))));  // encrypted
        UnityEngine.PlayerPrefs.SetInt("grade", 1);    // only the save still says 7
        gm = GameStart.ToMenu(data, Progress);

        Assert.Equal(7, UnityEngine.PlayerPrefs.GetInt("grade"));
        level1 = gm.levelManager.GetLevel("level1");
        Assert.False(gm.levelManager.arrLevelBig[1].Locked);
        Assert.False(gm.levelManager.GetLevel("level2").Locked);
        // Tuples compare item by item, so one assert covers all four records.
        Assert.Equal((3, 1200, 340, 56), (level1.recordStars, level1.recordScore, level1.recordCoins, level1.recordCombos));
        Assert.Equal(3, gm.levelManager.starCount);
        Assert.Equal((true, true, false), (gm.taskManager.GetTask(TASK_ID.Shoot_Soldier).finished,
            gm.taskManager.GetTask(TASK_ID.Build_soldier).started, gm.taskManager.GetTask(TASK_ID.Select_Shop).started));
        MDSoundManager sound = MDHelper.GetSoundManager();
        Assert.Equal((0.25f, 0.75f, true), (sound.volumeMusic, sound.volumeSound, sound.enableSound));
        var power1 = gm.tuneManager.GetTuneInfo(TUNE_TYPE.Power1);
        Assert.Equal((false, 1), (power1.locked, power1.gotCount));
        Assert.True(gm.tuneManager.lstTuneAwardInfo[0].awarded);
        knift = gm.actorInfoManager.GetActorInfo(ACTOR_TYPE.Knift);
        Assert.Equal((4, false, true, true, TUNE_TYPE.Power1), (knift.level, knift.locked, knift.won, knift.updateTipDone, knift.tuneType));
        Assert.True(gm.actorInfoManager.useTankPlus);
        Assert.Equal(9, gm.debugActorInfoManager.GetActorInfo(ACTOR_TYPE.Tank_Plus).level);
        player = gm.player;
        Assert.Equal((345, 12, 30, 2), (player.Diamonds, player.Honors, player.robotBulletCount, player.RebornStoneCount));
        Assert.Equal(MDWeapon.WEAPON_TYPE.Gun2, player.GetWeaponType());
        // The soldier list must hold exactly Knift; a second soldier or none fails the sequence
        // compare.
        Assert.Equal(new[] { ACTOR_TYPE.Knift }, player.GetSelectedItemInfo().Where(i => i.itemType == ITEM_TYPE.Soldier).Select(i => i.actorType));
        Assert.Contains(player.GetSelectedItemInfo(), i => i.itemType == ITEM_TYPE.Strategy && i.strategyType == MDStrategy.Strategy_Type.Fire);
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("speed_two"));
        gun2 = gm.weaponManager.GetWeaponInfo(MDWeapon.WEAPON_TYPE.Gun2);
        Assert.Equal((false, 3), (gun2.locked, gun2.grade));
        fire = gm.strategyManager.GetStrategyInfo(MDStrategy.Strategy_Type.Fire);
        Assert.Equal((false, 2, 5), (fire.locked, fire.level, fire.currentCount));
        Assert.Equal(4, gm.strategyItemManager.strategyItemInfos[0].grade);
        // Single fails if the achievement is missing from the reloaded record or appears twice.
        XmlNode done = Achievements().ChildNodes.Cast<XmlNode>().Single(n => n.Attributes["id"].Value == achievement);
        // The attributes are text, so the flags are compared as "True" strings.
        Assert.Equal(("True", "True"), (done.Attributes["finished"].Value, done.Attributes["submitted"].Value));
        Assert.False(gm.activityManager.CanDoDailyAward());
        Assert.False(gm.activityManager.CanShowGift());
    }

    [Fact]
    public void AnUnreadableOrEmptySaveLeavesTheDefaults()
    {
        // A first run writes a real save, so the loop below has an existing file to overwrite.
        GameStart.ToMenu(null, Progress);
        string data = Engine.persistentDataPath;
        MDHelper.GetPlayer().Diamonds = 345;
        MDHelper.GetTaskManager().SettaskStarted(TASK_ID.Shoot_Soldier, true);
        Assert.True(Scenes.Quit());
        string save = Assert.Single(Directory.GetFiles(data, "*.dat"));

        // Each pass overwrites the same file, first with non-save text, then with an empty file,
        // and restarts from that folder.
        foreach (string text in new[] { "not a save", "" })
        {
            File.WriteAllText(save, text);
            MDGameManager gm = GameStart.ToMenu(data, Progress);
            // Defaults mean the values changed before the quit are gone: no diamonds, the task not
            // started and the second big level locked.
            Assert.Equal(0, gm.player.Diamonds);
            Assert.False(gm.taskManager.GetTask(TASK_ID.Shoot_Soldier).started);
            Assert.True(gm.levelManager.arrLevelBig[1].Locked);
        }
    }

    [Fact]
    public void EscapeAsksFirstNoGoesBackYesSavesAndQuits()
    {
        MDGameManager gm = GameStart.ToLevelScreen();
        string data = Engine.persistentDataPath;
        MDUIComfirmBox box = gm.uiManager.uiControlComfirmBox;

        // Escape is pressed and released with a frame after each; the first pass closes the box
        // with Close, and the second leaves it open for OK.
        for (int i = 0; i < 2; i++)
        {
            Engine.SetKey(KeyCode.Escape, true); Engine.Step();
            Engine.SetKey(KeyCode.Escape, false); Engine.Step();
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal(("Quit_Title", "Quit_Tip"), (box.labelTitle.text, box.labelContent.text));
            Assert.False(gm.IsPause());                 // the level screen is no running level
            if (i == 0) Assert.True(Scenes.Click("UI Root/uiControlComfirmBox/Button - Close"));
        }
        // After Close, no quit is requested, the state stays level and no save file exists yet.
        Assert.False(Engine.quitRequested);
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Assert.Empty(Directory.GetFiles(data, "*.dat"));

        Assert.True(Scenes.Click("UI Root/uiControlComfirmBox/Button - OK"));
        // Steps frames until the quit request appears; only then is the save written and the box
        // hidden.
        Assert.True(Scenes.RunUntil(() => Engine.quitRequested));
        Assert.False(box.gameObject.activeSelf);
        Assert.Single(Directory.GetFiles(data, "*.dat"));
    }
}
