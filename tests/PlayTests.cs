using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>The content a level needs, and the way in: level screen, level info OK, actor select, start.</summary>
public static class Play
{
    public static MDLevel level1, level2;
    public static MDHero hero;
    public static MDActor knift, enemy;
    public static readonly List<string> errors = new List<string>();

    /// <summary>Chapter1 holds level1 (index 0: one wave of enemy units at the given times) and level2.
    /// The red unit Knift and the black unit BroadSword fight with "Point" hits; the hero shoots "Bullet".</summary>
    public static void Content(float[] spawnTimes, float enemyPower = 10f, float heroHealth = 100f)
    {
        level1 = Scenes.Get<MDLevel>("level1");
        MDLevelBig chapter = Scenes.Get<MDLevelBig>("Chapter1");
        level2 = Scenes.AddLevel(chapter, "level2", 1);
        foreach (MDLevel l in new[] { level1, level2 })
        {
            l.levelWaves = new[] { new MDLevel.tagWave { startTime = 0f, endTime = 20f, levelAI =
                spawnTimes.Select(t => new MDLevel.tagLevelAI { time = t, actorType = ACTOR_TYPE.BroadSword }).ToArray() } };
            l.actorElements = new List<MDLevel.tagActorElement> { new MDLevel.tagActorElement { actorType = ACTOR_TYPE.BroadSword, grade = 0, showInPreview = false } };
            l.starConditions = new[] { 1, 2, 3 }.Select(s => new MDLevel.tagStarCondition { starCount = s, score = 10 * s, bonusCoin = 5 * s }).ToArray();
        }

        Scenes.AddMisslePrefab("Bullet");
        hero = Scenes.AddHeroPrefab("Bullet", heroHealth);
        knift = Scenes.AddActorPrefab(ACTOR_TYPE.Knift, ITEM_TYPE.Soldier, typeof(MDActorAI), 30f, 10f, 4f, 2f, 20, 0);
        Scenes.AddSkill(knift, "Attack", 0.5f, MDDamage.DAMAGE_TYPE.point, (0.25f, "Point"));
        enemy = Scenes.AddActorPrefab(ACTOR_TYPE.BroadSword, ITEM_TYPE.Soldier, typeof(MDActorAI), 30f, enemyPower, 4f, 2f, 25, 15);
        Scenes.AddSkill(enemy, "Attack", 0.5f, MDDamage.DAMAGE_TYPE.point, (0.25f, "Point"));

        var items = Scenes.Get<MDStrategyItemManager>();
        items.strategyItemInfos = new[] {
            Item(MDStrategyItemManager.StrategyItemType.Town, 0f, heroHealth), Item(MDStrategyItemManager.StrategyItemType.Rampage, 5f, 0f),
            Item(MDStrategyItemManager.StrategyItemType.SoldierLimit, 5f, 0f), Item(MDStrategyItemManager.StrategyItemType.CoolDown, 1f, 0f),
            Item(MDStrategyItemManager.StrategyItemType.MoneyEarn, 1f, 0f) };
        Scenes.Get<MDStrategyManager>().stragegyList = new List<MDStrategyManager.StrategyInfo> {
            new MDStrategyManager.StrategyInfo { strategyType = MDStrategy.Strategy_Type.Fire, locked = true, strategyName = "", spriteName = "", description = "" } };
    }

    static string Dbg() { var t = Scenes.GameManager.uiManager.uiControlScene.readyControl.transform; string r = ""; for (; t != null; t = t.parent) r += t.name + ":" + t.gameObject.activeSelf + " "; return r; }
    static MDStrategyItemManager.tagStrategyItemInfo Item(MDStrategyItemManager.StrategyItemType type, float v1, float v2) =>
        new MDStrategyItemManager.tagStrategyItemInfo { type = type, grade = 1, value1Base = v1, value2Base = v2, itemName = type.ToString() };

    /// <summary>From the start to the level playing: the level screen, the level's info window OK (level 0
    /// costs no life), the actor select with Knift picked, and its start button.</summary>
    public static MDGameManager ToGame(params Action[] content)
    {
        errors.Clear();
        Engine.log = s => { if (s.StartsWith("Error")) errors.Add(s + (s.Contains("readyControl") ? Dbg() : "")); };
        MDGameManager gm = GameStart.ToLevelScreen(null, content);
        Scenes.PlayScene(2);
        MDUIControlLevelInfo info = gm.uiManager.uiControlLevel.uiControlLevelInfo;
        info.SetLevel(level1);
        info.gameObject.SendMessage("OnOK");
        Engine.Step();
        Assert.True(gm.GameState == MDGameManager.GAME_STATE.actor_Select, string.Join("\n", errors));
        // the loadout the actor select keeps, and its start (MDUIControlActorSelect.DoStart)
        MDHelper.GetPlayer().SelectActor(ITEM_TYPE.Soldier, ACTOR_TYPE.Knift, true);
        errors.Clear();
        gm.GameState = MDGameManager.GAME_STATE.game;
        Engine.Step();
        Assert.True(gm.GameState == MDGameManager.GAME_STATE.game, string.Join("\n", errors));
        return gm;
    }
}

public class PlayTests
{
    readonly ITestOutputHelper output;
    public PlayTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void PlayALevel()
    {
        MDGameManager gm = Play.ToGame(() => Play.Content(new[] { 1f }));
        Scenes.RunUntil(() => false, 600);
        foreach (string e in Play.errors.Distinct().Take(10)) output.WriteLine(e);
        Assert.Empty(Play.errors);
    }
}
