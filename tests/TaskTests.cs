/*
 * Drives the game through its real scenes to check that tasks start when a won level names them.
 * It also checks that their hand hint and tip show on the level screen, that they finish on a
 * click, a timer or a shot, and that a save and reload keeps them. Actor talk bubbles and the boss
 * tip are checked as well. Each test builds its content in a setup action passed to Play.ToGame or
 * GameStart, then steps the engine frame by frame and asserts on scene objects found by path.
 * Tests that use the shared Tasks helper depend on Select_Level_Big handing over to Select_Level
 * through its triggerTask.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Task = MDTaskManager.Task;
using TASK_ID = MDTaskManager.TASK_ID;

/// <summary>Tasks and tips: MDTaskManager's tasks are triggered by the game and kept in the save;
/// the actors' talk bubbles (MDTalkManager) and the scene's tip texts show and hide.</summary>
public class TaskTests
{
    /// <summary>
    /// Scene path of the hint object that Tasks creates and gives to Select_Level_Big as its
    /// UIObject; the tests look it up again by this path to read whether it is showing.
    /// </summary>
    const string Hand = "UI Root/uiControlLevel/TaskHand";

    /// <summary>A won level1 starts Select_Level_Big, whose hint is a hand on the level screen and the scene tip;
    /// finishing it starts Select_Level. The level screen has its chapter card.</summary>
    static void Tasks() => Tasks(false, 0f);

    /// <summary>
    /// Content setup run before the game starts. started and duration seed the first task, so the
    /// timed test can begin with it already running for 2 seconds. The hand starts inactive, so any
    /// later activeSelf of true comes from the task manager showing it.
    /// </summary>
    static void Tasks(bool started, float duration)
    {
        Play.Content(new[] { 1f });
        Play.level1.awardInfo.triggerTask = TASK_ID.Select_Level_Big;
        Scenes.LevelScreen(0);
        GameObject hand = Scenes.Add(Hand);
        hand.SetActive(false);
        // Replaces the manager's task list wholesale. Select_Level_Big's triggerTask makes its
        // finish start Select_Level.
        Scenes.Get<MDTaskManager>().tasks = new[] {
            new Task { id = TASK_ID.Select_Level_Big, UIObject = hand, TipContent = "Tip_Chapter", triggerTask = TASK_ID.Select_Level,
                started = started, duration = duration },
            new Task { id = TASK_ID.Select_Level, TipContent = "Tip_Level" } };     // text, no hint object: never shown
    }

    [Fact]
    public void AWonLevelStartsItsTaskTheChapterCardFinishesItAndTheSaveKeepsThem()
    {
        MDGameManager gm = Play.ToGame(null, Tasks);
        MDTaskManager tasks = gm.taskManager;
        // A fresh save (null data path) enters level1 with the Tasks content; the task is still
        // unstarted because no victory has happened yet.
        Assert.False(tasks.GetTask(TASK_ID.Select_Level_Big).started);
        Assert.False(Scenes.Find(Hand).activeSelf);                 // the level screen showed no hint for it
        // Waits up to 120 frames for the single spawn so the shot has a target, then shoots it to
        // win; the victory wait prints any logged errors if it fails.
        Assert.True(Scenes.RunUntil(() => Play.level1.GetSpawnCount() == 1, 120));
        Play.Shoot(gm);
        Assert.True(Scenes.RunUntil(() => Play.level1.GetLevelState() == MDLevel.LEVEL_STATE.Victory, 400), string.Join("\n", GameStart.Errors));
        Assert.True(tasks.GetTask(TASK_ID.Select_Level_Big).started);
        Assert.False(tasks.GetTask(TASK_ID.Select_Level).started);

        // Returning to the level screen after the win is when the started task's tip and hand
        // appear; one frame lets the screen's show logic run.
        gm.uiManager.uiControlResultBoard.OnReturnToLevel();
        Engine.Step();
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        GameObject tip = gm.uiManager.tipContentObject;
        Assert.True(tip.activeSelf);                               // the level screen shows the started task's hint
        Assert.Equal(MDHelper.LoadString("Tip_Chapter"), tip.GetComponentInChildren<UILabel>().text);
        Assert.True(Scenes.Find(Hand).activeSelf);
        // Back leaves the level list for the chapter cards, and clicking Card0 finishes
        // Select_Level_Big. At once that hides its hand and starts Select_Level, while the tip
        // hides only after the next frame.
        Assert.True(Scenes.Click("UI Root/uiControlLevel/Button - Back"), Scenes.State());
        Assert.True(Scenes.Click("UI Root/uiControlLevel/LevelBig/Card0"), Scenes.State());
        Assert.True(tasks.GetTaskFinished(TASK_ID.Select_Level_Big));
        Assert.False(Scenes.Find(Hand).activeSelf);
        Assert.True(tasks.GetTask(TASK_ID.Select_Level).started);
        Engine.Step();
        Assert.False(tip.activeSelf);

        // Quitting saves, and ToMenu reloads from the same persistent data path with the same
        // content. Tasks sets both tasks unstarted, so the assertions that follow read state
        // restored from the save.
        Assert.True(Scenes.Quit());
        gm = GameStart.ToMenu(Engine.persistentDataPath, Tasks);
        Assert.True(gm.taskManager.GetTaskFinished(TASK_ID.Select_Level_Big));
        Assert.True(gm.taskManager.GetTask(TASK_ID.Select_Level).started);
        Assert.False(gm.taskManager.GetTaskFinished(TASK_ID.Select_Level));
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void ATimedTaskTipFinishesItsTaskWhenItsTimeIsUp()
    {
        // Opens the level screen with Select_Level_Big already started and a 2 second duration, so
        // no victory is needed to show its hint.
        MDGameManager gm = GameStart.ToLevelScreen(null, () => Tasks(true, 2f));
        MDTaskManager tasks = gm.taskManager;
        Engine.Step();
        Assert.True(Scenes.Find(Hand).activeSelf);
        Assert.True(gm.uiManager.tipContentObject.activeSelf);
        // The first 60 frames must not reach the duration, and the RunUntil then allows 90 more,
        // so the finish has to land inside that window.
        Engine.Run(60);
        Assert.False(tasks.GetTaskFinished(TASK_ID.Select_Level_Big));
        Assert.True(Scenes.RunUntil(() => tasks.GetTaskFinished(TASK_ID.Select_Level_Big), 90));
        // One more frame lets the hand and the tip hide after the finish. The finish has also
        // started Select_Level through its triggerTask.
        Engine.Step();
        Assert.False(Scenes.Find(Hand).activeSelf);
        Assert.False(gm.uiManager.tipContentObject.activeSelf);
        Assert.True(tasks.GetTask(TASK_ID.Select_Level).started);
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void TheFreeLevelResetsItsTutorialTaskAShotFinishesItAndATaskNotStartedIgnoresItsFinish()
    {
        MDGameManager gm = Play.ToGame(null, () =>
        {
            Play.Content(new[] { 30f });
            Scenes.Get<MDTaskManager>().tasks = new[] {        // as a loaded save leaves them
                new Task { id = TASK_ID.Shoot_Soldier, started = true, finished = true }, new Task { id = TASK_ID.Build_soldier } };
        });
        MDTaskManager tasks = gm.taskManager;
        Assert.True(tasks.GetTask(TASK_ID.Shoot_Soldier).started);
        Assert.False(tasks.GetTaskFinished(TASK_ID.Shoot_Soldier));   // level index 0's start
        // Shooting finishes Shoot_Soldier. Entering the level had cleared its finished flag from
        // the save but left it started.
        Play.Shoot(gm, 10);
        Assert.True(tasks.GetTaskFinished(TASK_ID.Shoot_Soldier));

        // Build_soldier was never started, so building a unit from slot 0 (seen as KniftCost taken
        // from 100 coins) must leave it unfinished.
        Assert.True(Scenes.Click("UI Root/uiControlScene/Slot 0"));
        Assert.Equal(100 - Play.KniftCost, Play.level1.GetCurrentMoney());     // built
        Assert.False(tasks.GetTaskFinished(TASK_ID.Build_soldier));
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void AnEnemyTalksInABubbleThatHidesWhenTheTalkStopsAndGoesWithTheEnemy()
    {
        MDGameManager gm = Play.ToGame(null, () =>
        {
            Play.Content(new[] { 1f });
            MDActorAI ai = Scenes.Prefab(ACTOR_TYPE.BroadSword.ToString()).GetComponent<MDActorAI>();
            // The setup edits the BroadSword prefab itself, so every spawned copy carries a talk
            // rate of 1, a 0.5 s interval and one line triggered by the WAlK state.
            ai.talkRate = 1f;
            ai.talkIntervel = 0.5f;
            ai.talkInfomations = new System.Collections.Generic.List<MDActorAI.tagTalkInfo> { new MDActorAI.tagTalkInfo {
                content = "Enemy_Talk", showRateMin = 0f, showRateMax = 10f, triggerState = ACTOR_STATE.WAlK } };
        });
        // Bubbles are children of the talk manager's tipParent; waiting for exactly one child
        // proves one bubble was made.
        Transform parent = gm.talkManager.tipParent.transform;
        Assert.True(Scenes.RunUntil(() => parent.childCount == 1, 300), string.Join("\n", GameStart.Errors));
        MDActor enemy = Play.Units(FACTION.BLACK)[0];
        GameObject shown = parent.GetChild(0).gameObject;
        Assert.True(shown.activeSelf);
        Assert.Equal("Enemy_Talk", shown.transform.Find("UILabel").GetComponent<UILabel>().text);
        // The bubble follows the enemy's targetScore transform. The talk time is kept per actor
        // type and faction, so RED BroadSwords stay at zero.
        Assert.Same(enemy.targetScore, shown.GetComponent<UIFollowTarget>().target);
        Assert.True(gm.talkManager.GetTalkTime(ACTOR_TYPE.BroadSword, FACTION.BLACK) > 0f);
        Assert.Equal(0f, gm.talkManager.GetTalkTime(ACTOR_TYPE.BroadSword, FACTION.RED));

        // Killing the enemy must hide the bubble, yet the bubble object stays under tipParent
        // until the level is left.
        Play.Shoot(gm);
        Assert.True(Scenes.RunUntil(() => enemy.IsDead(), 120));
        Assert.True(Scenes.RunUntil(() => !shown.activeSelf, 120));
        Assert.True(Scenes.RunUntil(() => Play.level1.GetLevelState() == MDLevel.LEVEL_STATE.Victory, 600), Scenes.State());
        Assert.Equal(1, parent.childCount);                      // the dead enemy waits in the pool
        gm.uiManager.uiControlResultBoard.OnReturnToLevel();    // leaving the level destroys its actors
        Engine.Step();
        Assert.Equal(0, parent.childCount);
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void TheBossTipShowsOnTheSceneForItsTimeThenHides()
    {
        MDGameManager gm = Play.ToGame(null, () =>
        {
            Play.Content(new float[0], heroHealth: 10000f);
            // A boss level with empty content spawns the boss after 1 second; the hero's 10000
            // health keeps the level running while the tip timer is checked.
            Play.level1.bossLevel = Play.level1.spawnBoss = true;
            Play.level1.bossStartTime = 1f;
            Play.level1.bossAI = new MDLevel.tagLevelAI { actorType = ACTOR_TYPE.BroadSword };
        });
        MDUITipContent tip = gm.uiManager.uiControlScene.tipContent;
        // The tip must show the boss key text and set the Guide_Boss_Red_Point flag; on failure
        // the message dumps the label, the active state, the enemy count and the flag.
        Assert.True(Scenes.RunUntil(() => tip.gameObject.activeSelf && tip.labelContent.text == "Boss_Red_Point_Tip", 900), tip.labelContent.text + tip.gameObject.activeSelf + Play.Units(FACTION.BLACK).Count+PreviewLabs.PlayerPrefs.GetBool("Guide_Boss_Red_Point"));
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("Guide_Boss_Red_Point"));
        // The tip is still up after 60*19 frames and hidden after 70 more, which brackets its
        // display time.
        Engine.Run(60 * 19);
        Assert.True(tip.gameObject.activeSelf);
        Engine.Run(70);
        Assert.False(tip.gameObject.activeSelf);
        Assert.Empty(GameStart.Errors);
    }
}
