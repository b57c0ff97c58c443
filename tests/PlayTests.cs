using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The content a level needs, and the way in: level screen, level info OK, actor select, start.</summary>
public static class Play
{
    public static MDLevel level1, level2;
    public const int KniftCost = 20, EnemyCost = 20, EnemyReward = 10;   // a kill pays half the build cost

    /// <summary>Chapter1 holds level1 (index 0) and level2 (index 1, open unless told), each one wave of BroadSword enemies
    /// at the given times. The red Knift and the black BroadSword hit ("Point") every second; the hero's shot
    /// ("Bullet") takes an enemy's 30 health at once. The player has 100 coins, 5 lives and 10 diamonds.</summary>
    public static void Content(float[] spawnTimes, float enemyPower = 10f, float heroHealth = 100f, bool level2Open = true)
    {
        level1 = Scenes.Get<MDLevel>("level1");
        level2 = Scenes.AddLevel(Scenes.Get<MDLevelBig>("Chapter1"), "level2", 1);
        level2.Locked = !level2Open;
        foreach (MDLevel l in new[] { level1, level2 })
        {
            l.levelWaves = new[] { new MDLevel.tagWave { startTime = 0f, endTime = spawnTimes.Append(20f).Max(), levelAI =
                spawnTimes.Select(t => new MDLevel.tagLevelAI { time = t, actorType = ACTOR_TYPE.BroadSword }).ToArray() } };
            l.actorElements = new List<MDLevel.tagActorElement> {
                new MDLevel.tagActorElement { actorType = ACTOR_TYPE.BroadSword, showInPreview = false } };
            l.starConditions = new[] { 1, 2, 3 }.Select(s => new MDLevel.tagStarCondition { starCount = s, score = 10 * s, bonusCoin = 5 * s }).ToArray();
        }
        foreach (MDPlayer p in new[] { Scenes.Get<MDPlayer>("player"), Scenes.Get<MDPlayer>("debugPlayer") })
        {
            p.money = 100; p.lifes = 5; p.lifeMax = 5; p.lifesDuration = 3600f; p.diamonds = 10; p.maxItemCount = 4;
        }

        Scenes.AddMisslePrefab("Bullet");
        Scenes.AddHeroPrefab("Bullet", heroHealth);
        MDActor knift = Scenes.AddActorPrefab(ACTOR_TYPE.Knift, ITEM_TYPE.Soldier, typeof(MDActorAI), 30f, 10f, 4f, 2f, KniftCost);
        Scenes.AddSkill(knift, "Attack", 0.5f, MDDamage.DAMAGE_TYPE.point, (0.25f, "Point"));
        MDActor enemy = Scenes.AddActorPrefab(ACTOR_TYPE.BroadSword, ITEM_TYPE.Soldier, typeof(MDActorAI), 30f, enemyPower, 4f, 2f, EnemyCost);
        Scenes.AddSkill(enemy, "Attack", 0.5f, MDDamage.DAMAGE_TYPE.point, (0.25f, "Point"));
        Scenes.AddGodModeBuff(1f);

        Scenes.AddStrategyItem(MDStrategyItemManager.StrategyItemType.Town, 0f, heroHealth);
        Scenes.AddStrategyItem(MDStrategyItemManager.StrategyItemType.Rampage, 5f, 0f);
        Scenes.AddStrategyItem(MDStrategyItemManager.StrategyItemType.SoldierLimit, 5f, 0f);
        Scenes.AddStrategyItem(MDStrategyItemManager.StrategyItemType.CoolDown, 1f, 0f);
        Scenes.AddStrategyItem(MDStrategyItemManager.StrategyItemType.MoneyEarn, 1f, 0f);
        Scenes.AddStrategy(MDStrategy.Strategy_Type.Fire, 1, 5);
    }

    /// <summary>From the start to the level playing: the level screen, the level's info window OK (level 0
    /// costs no life), the actor select with Knift picked, and its start.</summary>
    public static MDGameManager ToGame(Func<MDLevel> level = null, params Action[] content)
    {
        MDGameManager gm = GameStart.ToLevelScreen(null, content);
        Scenes.PlayScene(2);
        Assert.False(gm.uiManager.uiControlLotto.gameObject.activeSelf);     // hidden until a win opens it
        MDLevel l = level != null ? level() : level1;
        MDHelper.GetLevelManager().SelectLevelBig(l.transform.parent.GetComponent<MDLevelBig>());   // its chapter's button
        Assert.True(Scenes.Click("UI Root/uiControlLevel/LevelSmall/Level " + l.levelIndex), Scenes.State());
        GameObject info = gm.uiManager.uiControlLevel.uiControlLevelInfo.gameObject;
        Assert.True(info.activeSelf, string.Join("\n", GameStart.Errors));
        info.SendMessage("OnOK");
        Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.actor_Select, 120);
        Assert.True(gm.GameState == MDGameManager.GAME_STATE.actor_Select, string.Join("\n", GameStart.Errors));
        // the loadout the actor select keeps, and its start (MDUIControlActorSelect.DoStart)
        MDHelper.GetPlayer().SelectActor(ITEM_TYPE.Soldier, ACTOR_TYPE.Knift, true);
        gm.GameState = MDGameManager.GAME_STATE.game;
        Engine.Step();
        return gm;
    }

    /// <summary>Shoots the nearest enemy as the player does: shoot button and touch held, then released.</summary>
    public static void Shoot(MDGameManager gm, int holdFrames = 40)
    {
        GameObject scene = gm.uiManager.uiControlScene.gameObject;
        scene.SendMessage("OnBtnShootPress");
        Engine.SetMouseButton(0, true, new Vector3(900, 300, 0));
        Engine.Run(holdFrames);
        scene.SendMessage("OnBtnShootRelease");
        Engine.SetMouseButton(0, false, new Vector3(900, 300, 0));
    }

    /// <summary>Both players' (the debug one too) coins and diamonds.</summary>
    public static void Wallet(int money, int diamonds)
    {
        foreach (MDPlayer p in new[] { Scenes.Get<MDPlayer>("player"), Scenes.Get<MDPlayer>("debugPlayer") }) { p.money = money; p.diamonds = diamonds; }
    }

    public static MDUIControlSmallShop Shop(MDUIControlSmallShop.SMALL_SHOP_TYPE type) =>
        Engine.AllGameObjects().Select(g => g.GetComponent<MDUIControlSmallShop>())
            .FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy && c.shopType == type);

    public static List<MDActor> Units(FACTION f) => MDHelper.GetMyActorSpawner(f).GetActorList().Where(a => !a.IsHero()).ToList();
}

public class PlayTests
{
    [Fact]
    public void PlayALevel()
    {
        // a snow mountain level: the hero's art takes the scene's house material
        MDGameManager gm = Play.ToGame(null, () => { Play.Content(new[] { 1f, 6f }); Play.level1.sceneType = MDSceneControl.SCENE_TYPE.SnowMountain; });
        MDUIControlScene scene = gm.uiManager.uiControlScene;
        Assert.Equal(100, Play.level1.GetCurrentMoney());

        // the wave's first enemy spawns at its time; the hero aims while the shoot button and the touch are
        // held, and shoots on release: the shot kills, the kill pays and scores, the hit counts as a combo
        Assert.True(Scenes.RunUntil(() => Play.level1.GetSpawnCount() == 1, 120));
        MDActor enemy = Play.Units(FACTION.BLACK)[0];
        Play.Shoot(gm);
        Assert.True(Scenes.RunUntil(() => enemy.IsDead(), 120), string.Join("\n", GameStart.Errors));
        Assert.True(Scenes.RunUntil(() => gm.hero.GetComboMax() == 1, 5));
        Assert.Equal(100 + Play.EnemyReward, Play.level1.GetCurrentMoney());
        Assert.Equal(string.Format(MDHelper.LoadString("Score_Format"), Play.EnemyCost), scene.labelScore.text);

        // a slot click builds a unit for the level's money; it walks out when the slot's cooldown is over,
        // meets the second enemy and they fight until one dies
        Assert.True(Scenes.Click("UI Root/uiControlScene/Slot 0"));
        Assert.Equal(100 + Play.EnemyReward - Play.KniftCost, Play.level1.GetCurrentMoney());
        Assert.True(Scenes.RunUntil(() => Play.Units(FACTION.RED).Count == 1, 120));
        MDActor knift = Play.Units(FACTION.RED)[0];
        Assert.True(Scenes.RunUntil(() => Play.level1.GetSpawnCount() == 2, 900));
        enemy = Play.Units(FACTION.BLACK)[0];
        Assert.True(Scenes.RunUntil(() => enemy.IsDead(), 900), string.Join("\n", GameStart.Errors));
        Assert.False(knift.IsDead());
        Assert.Equal(100 + 2 * Play.EnemyReward - Play.KniftCost, Play.level1.GetCurrentMoney());

        // Q shows the level's debug panel (hidden till then); its close button hides it
        GameObject debug = scene.panelLevelDebugInfo.gameObject;
        Assert.False(debug.activeSelf);
        Engine.SetKey(KeyCode.Q, true); Engine.Step();
        Engine.SetKey(KeyCode.Q, false);
        Assert.True(debug.activeSelf);
        Assert.True(Scenes.Click("UI Root/uiControlScene/panelLevelDebugInfo/Button - Close"));
        Assert.False(debug.activeSelf);
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void AUnitsLineAttackHitsEachEnemyOnTheLineOnce()
    {
        // Knift's attack is a line: both enemies, one behind the other, are on it and take one hit each;
        // each hit gives Knift energy, 8 for the first and half as much for each next
        Play.ToGame(null, () =>
        {
            Play.Content(new[] { 1f, 1.3f });
            MDActor knift = Scenes.Prefab(ACTOR_TYPE.Knift.ToString()).GetComponent<MDActor>();
            knift.skills[0].damageObject.damageType = MDDamage.DAMAGE_TYPE.line;
            knift.skills[0].damageObject.addEnergyValue = 8f;
            knift.boneAnimation.clips.First(c => c.name == "Attack").userTriggers[0].tag = "LineOne";
        });
        Assert.True(Scenes.RunUntil(() => Play.level1.GetSpawnCount() == 2, 120));
        Assert.True(Scenes.Click("UI Root/uiControlScene/Slot 0"));
        List<MDActor> enemies = Play.Units(FACTION.BLACK);
        Assert.True(Scenes.RunUntil(() => enemies.Any(e => e.actorState._healthLeft < 30f), 600), string.Join("\n", GameStart.Errors));
        Assert.Equal(new[] { 20f, 20f }, enemies.Select(e => e.actorState._healthLeft));
        Assert.Equal(8f + 4f, Play.Units(FACTION.RED)[0].actorState._energy);
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void AUnitWhoseSkillsHaveAnEmptySlotFightsWithTheOthers()
    {
        // Knift's first skill slot is empty: its attack is the second
        Play.ToGame(null, () =>
        {
            Play.Content(new[] { 1f });
            MDActor knift = Scenes.Prefab(ACTOR_TYPE.Knift.ToString()).GetComponent<MDActor>();
            knift.skills = new MDSkill[] { null }.Concat(knift.skills).ToArray();
        });
        Assert.True(Scenes.RunUntil(() => Play.level1.GetSpawnCount() == 1, 120));
        Assert.True(Scenes.Click("UI Root/uiControlScene/Slot 0"));
        MDActor enemy = Play.Units(FACTION.BLACK)[0];
        Assert.True(Scenes.RunUntil(() => enemy.actorState._healthLeft < 30f, 600), string.Join("\n", GameStart.Errors));
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void TheFrontAirAndLandUnitsAreTheFurthestOfTheirKindEvenBehindTheFrontUnit()
    {
        // black's front is its left: an air unit at 0, a land unit at -5, then an air unit at -2
        Play.ToGame(null, () => Play.Content(new float[0]));
        MDActorSpawner black = MDHelper.GetMyActorSpawner(FACTION.BLACK);
        MDActor[] units = new[] { (0f, true), (-5f, false), (-2f, true) }.Select(u =>
        {
            MDActor a = MDHelper.GetActorInfoManager().CreateActor(ACTOR_TYPE.BroadSword, Vector3.zero, new Vector3(-1f, 0f, 0f), FACTION.BLACK);
            a.onAir = u.Item2;
            a.transform.position = new Vector3(u.Item1, 0f, 0f);
            return a;
        }).ToArray();
        black.UpdateActor();
        Assert.Same(units[1], black.GetFrontActor());
        Assert.Same(units[1], black.GetFrontLandActor());
        Assert.Same(units[2], black.GetFrontAirActor());
        // red's front is its right: 0 is right of -2, and its air unit is the front air unit
        black.faction = FACTION.RED;
        Assert.Same(units[0], black.GetFrontActor());
        Assert.Same(units[0], black.GetFrontAirActor());
        Assert.Same(units[1], black.GetFrontLandActor());
    }

    [Fact]
    public void TheInfinityLevelSpawnsFromItsTablesSoonerAfterASmallBatchAtAGradeItRollsEveryTenSeconds()
    {
        // one group of one BroadSword a batch; the base interval is 10 s, and a batch of one makes the next come in 2 s
        MDLevelRandom infinity = null;
        Play.ToGame(() => infinity, () =>
        {
            Play.Content(new float[0], heroHealth: 100000f);
            infinity = (MDLevelRandom)Scenes.AddLevel(Scenes.AddChapter("Challenge"), "Infinity", 0, typeof(MDLevelRandom));
            infinity.levelWaves = new MDLevel.tagWave[0];
            infinity.starConditions = Play.level1.starConditions;
            infinity.randomSpawnInterval = 10f;
            infinity.gradeInfos = new MDLevelRandom.gradeInfo[0];
            infinity.intervalInfos = new MDLevelRandom.IntervalInfo[0];
            infinity.tuneInfos = new MDLevelRandom.TuneInfo[0];
            var always = new[] { new MDLevelRandom.weigthInfo { grade = 0f, weight = 1f } };
            infinity.spawnElements = new[] { new MDLevelRandom.tagRandomSpawnElement { name = "Swords", weight = always,
                elements = new[] { new MDLevelRandom.tagRandomElement { actorType = ACTOR_TYPE.BroadSword, weight = always } },
                spawnStrategys = new[] { new MDLevelRandom.tagRandomSpawnStrategy { spawnCount = 1f, weight = 1f } } } };
        });
        Assert.True(infinity.IsLevelRandom());
        Assert.True(Scenes.RunUntil(() => infinity.GetSpawnCount() == 1, 900));
        Engine.Run(60 * 9);
        Assert.InRange(infinity.GetSpawnCount(), 4, 6);
        Assert.All(Play.Units(FACTION.BLACK), e => Assert.InRange(e.actorProperty.grade, 0, 19));
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void WinALevel()
    {
        // level1 was cleared before with one star; this time the hero shoots its one enemy
        MDGameManager gm = Play.ToGame(null, () => { Play.Content(new[] { 1f }, level2Open: false); Play.level1.recordStars = 1; });
        Assert.True(Play.level2.Locked);
        MDPlayer player = MDHelper.GetPlayer();
        Assert.True(Scenes.RunUntil(() => Play.level1.GetSpawnCount() == 1, 120));
        Play.Shoot(gm);

        // the last wave cleared finishes the level; the result board shows after the unlock tips close
        MDUIControlResultBoard board = gm.uiManager.uiControlResultBoard;
        Assert.True(Scenes.RunUntil(() => Play.level1.GetLevelState() == MDLevel.LEVEL_STATE.Victory, 400), string.Join("\n", GameStart.Errors));
        GameObject tip = gm.uiManager.uiControlUnlockTipWnd.gameObject;
        for (int i = 0; i < 5 && tip.activeSelf; i++) tip.SendMessage("OnCloseUnlockItem");
        Assert.True(board.gameObject.activeSelf, Scenes.State() + string.Join("\n", GameStart.Errors));

        // score 20 earns two stars (10/20/30) and their 10 coins; with the kill's 10 the award is 20
        Assert.False(Play.level2.Locked);
        Assert.Equal(2, Play.level1.recordStars);
        Assert.Equal(20, Play.level1.recordScore);
        Assert.Equal(20, Play.level1.recordCoins);
        Assert.Equal(120, player.Money);
        Assert.True(string.Format(MDHelper.LoadString("Best_Format"), 20) == board.labelBest.text, string.Join("\n", GameStart.Errors));
        Assert.Equal(new[] { true, true, false }, board.starObjects.Select(t => t.gameObject.activeSelf));

        // next level spends a life and goes to the actor select of level2
        int lives = player.Lifes;
        board.gameObject.SendMessage("OnNextLevel");
        Assert.True(Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.actor_Select, 120), Scenes.State());
        Assert.Equal(lives - 1, player.Lifes);
        Assert.Same(Play.level2, gm.GetCurrentLevel());
        Assert.Empty(GameStart.Errors);

        // the progress was saved with the result: the next start loads it
        GameStart.ToMenu(Engine.persistentDataPath, () => Play.Content(new[] { 1f }, level2Open: false));
        Assert.Equal(2, MDHelper.GetLevelManager().GetLevel("level1").recordStars);
        Assert.False(MDHelper.GetLevelManager().GetLevel("level2").Locked);
        Assert.Equal(120, MDHelper.GetPlayer().Money);
    }

    [Fact]
    public void AFirstWinOfALaterLevelShowsItsStarsAndItsNextLevelButtonGivesTheBonusLife()
    {
        // level2 (index 1, never cleared; entering it spent one of 5 lives), then level3
        MDGameManager gm = Play.ToGame(() => Play.level2, () => { Play.Content(new[] { 1f }); Scenes.AddLevel(Scenes.Get<MDLevelBig>("Chapter1"), "level3", 2); });
        MDPlayer player = MDHelper.GetPlayer();
        Assert.True(Scenes.RunUntil(() => Play.level2.GetSpawnCount() == 1, 120));
        Play.Shoot(gm);
        Assert.True(Scenes.RunUntil(() => Play.level2.GetLevelState() == MDLevel.LEVEL_STATE.Victory, 400), string.Join("\n", GameStart.Errors));
        GameObject tip = gm.uiManager.uiControlUnlockTipWnd.gameObject;
        for (int i = 0; i < 5 && tip.activeSelf; i++) tip.SendMessage("OnCloseUnlockItem");
        gm.uiManager.uiControlLotto.gameObject.SendMessage("OnClose");     // a first clear's lotto, then the board

        MDUIControlResultBoard board = gm.uiManager.uiControlResultBoard;
        Assert.True(board.gameObject.activeSelf, Scenes.State());
        Assert.Equal(new[] { true, true, false }, board.starObjects.Select(t => t.gameObject.activeSelf));
        Assert.True(board.lifeAddControl.gameObject.activeSelf);
        board.gameObject.SendMessage("OnNextLevel");                        // the bonus life in, the next level's out
        Assert.Equal(4, player.Lifes);
        Assert.True(Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.actor_Select, 120), Scenes.State());
        Assert.Equal("level3", gm.GetCurrentLevel().levelName);
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void LoseALevel()
    {
        // level2 (best score 15 before) costs a life to enter; its strong first enemy beats the hero
        MDGameManager gm = Play.ToGame(() => Play.level2, () => { Play.Content(new[] { 1f, 60f }, enemyPower: 60f); Play.level2.recordScore = 15; });
        MDPlayer player = MDHelper.GetPlayer();
        Assert.Equal(4, player.Lifes);
        Assert.True(Scenes.RunUntil(() => Play.level2.GetLevelState() == MDLevel.LEVEL_STATE.Defeated, 900), string.Join("\n", GameStart.Errors));

        // the defeated board: best score and the share of the wave that came out (1 of 2)
        MDUIControlDefeatedBoard board = gm.uiManager.uiControlDefeatedBoard;
        Assert.True(board.gameObject.activeSelf);
        Assert.Equal(string.Format(MDHelper.LoadString("Best_Format"), 15), board.labelBestScore.text);
        Assert.Equal(string.Format(MDHelper.LoadString("Wave_Format"), 50), board.labelWave.text);

        // again spends a life and goes back to the actor select of the same level
        int lives = player.Lifes;
        board.gameObject.SendMessage("OnAgain");
        Assert.Equal(lives - 1, player.Lifes);
        Assert.True(Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.actor_Select, 120), Scenes.State());
        Assert.Same(Play.level2, gm.GetCurrentLevel());
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void SlotAndSkillButtonsSpendMoneyChargesThenDiamonds()
    {
        // 10 coins, too few for Knift (20): the slot pauses the game and opens the money shop
        MDGameManager gm = Play.ToGame(null, () => { Play.Content(new[] { 30f }); Play.Wallet(10, 5); });
        MDPlayer player = MDHelper.GetPlayer();
        Assert.True(Scenes.Click("UI Root/uiControlScene/Slot 0"));
        Assert.True(gm.IsPause());
        MDUIControlSmallShop shop = Play.Shop(MDUIControlSmallShop.SMALL_SHOP_TYPE.SmallMoneyShop);
        Assert.NotNull(shop);
        Assert.Equal(10, Play.level1.GetCurrentMoney());
        shop.gameObject.SendMessage("OnClose");
        Assert.False(gm.IsPause());

        // Fire uses its one charge and casts; after its cooldown it costs 5 diamonds; then, with neither,
        // the game pauses and the diamond shop opens
        MDStrategyManager.StrategyInfo fire = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire);
        Assert.True(Scenes.Click("UI Root/uiControlScene/Strategy - Fire"));
        Assert.Equal(0, fire.currentCount);
        Assert.Equal(5, player.Diamonds);
        Assert.Contains(Engine.AllGameObjects(), g => g.GetComponent<MDStrategy>() != null);
        Engine.Run(70);
        Assert.True(Scenes.Click("UI Root/uiControlScene/Strategy - Fire"));
        Assert.Equal(0, player.Diamonds);
        Engine.Run(70);
        Assert.True(Scenes.Click("UI Root/uiControlScene/Strategy - Fire"));
        Assert.True(gm.IsPause());
        Assert.NotNull(Play.Shop(MDUIControlSmallShop.SMALL_SHOP_TYPE.SmallDiamondShop));
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void AwardCapsTheMoneyTimesMoneyEarnAndAFirstStarClearOpensTheLotto()
    {
        // maxCoins 12: the award of 20 becomes 12 + 8/3 = 14, doubled by MoneyEarn 2 to 28
        MDGameManager gm = Play.ToGame(null, () => {
            Play.Content(new[] { 1f });
            Play.level1.maxCoins = 12;
            Scenes.Get<MDStrategyItemManager>().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.MoneyEarn).value1Base = 2f;
        });
        Assert.True(Scenes.RunUntil(() => Play.level1.GetSpawnCount() == 1, 120));
        Play.Shoot(gm);
        Assert.True(Scenes.RunUntil(() => Play.level1.GetLevelState() == MDLevel.LEVEL_STATE.Victory, 400), string.Join("\n", GameStart.Errors));
        Assert.Equal(100 + 28, MDHelper.GetPlayer().Money);
        Assert.Equal(28, Play.level1.recordCoins);

        // a first clear with stars fills the lotto points: after the unlock tips the lotto opens, then the board
        GameObject tip = gm.uiManager.uiControlUnlockTipWnd.gameObject;
        for (int i = 0; i < 5 && tip.activeSelf; i++) tip.SendMessage("OnCloseUnlockItem");
        Assert.True(gm.uiManager.uiControlLotto.gameObject.activeSelf, Scenes.State() + string.Join("\n", GameStart.Errors));
        Assert.False(gm.uiManager.uiControlResultBoard.gameObject.activeSelf);
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void LosingLevel0AgainIsFreeAndReturnGoesToTheLevelScreen()
    {
        MDGameManager gm = Play.ToGame(null, () => Play.Content(new[] { 1f }, enemyPower: 60f));
        MDPlayer player = MDHelper.GetPlayer();
        MDUIControlDefeatedBoard board = gm.uiManager.uiControlDefeatedBoard;
        Assert.True(Scenes.RunUntil(() => board.gameObject.activeSelf, 900), string.Join("\n", GameStart.Errors));
        Assert.Equal(string.Format(MDHelper.LoadString("Wave_Format"), 100), board.labelWave.text);
        board.gameObject.SendMessage("OnAgain");
        Assert.Equal(5, player.Lifes);
        Assert.Equal(MDGameManager.GAME_STATE.actor_Select, gm.GameState);

        gm.GameState = MDGameManager.GAME_STATE.game;
        Assert.True(Scenes.RunUntil(() => board.gameObject.activeSelf, 900), string.Join("\n", GameStart.Errors));
        board.gameObject.SendMessage("OnReturnToLevel");
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Assert.True(gm.uiManager.uiControlLevel.gameObject.activeSelf);
        Assert.Equal(5, player.Lifes);
    }
}
