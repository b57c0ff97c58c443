/*
 * Drives a level until a conversation window opens, then checks that the level is paused, that
 * each page fills the left or right line box, and that Next or Close resumes play. Conversations
 * installs the named conversations into the conversation manager and builds the window prefab's
 * two buttons, and Shown reads back the live window or null. Each test does its setup inside the
 * lambda it passes to Play.ToGame. The tests cover three triggers (a timed level event, the boss
 * start and the finish on a win) and a replay after a defeat.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using CON = MDConversationManager.CON_TYPE;

/// <summary>Conversations in a level: a level event, the boss's and the finish conversation pause the
/// level in MDUIControlConversation; Next pages on, Close or the last page resumes.</summary>
public class ConversationTests
{
    /// <summary>
    /// Scene path of the instantiated window. Unity names an instantiated prefab with a "(Clone)"
    /// suffix, so this path resolves only once something has instantiated the prefab.
    /// </summary>
    const string Window = "UI Root/Window_Conversation(Clone)";

    /// <summary>The conversations the scene lists (name, then speaker and line key per page) and the window's
    /// "Button - Next" (OnNext) and "Button - Close" (OnClose).</summary>
    static void Conversations(params (string name, (CON who, string line)[] pages)[] list)
    {
        // Each tuple becomes one tagConversationLevelInfo whose pages keep their listed order, so
        // the first page given is the first one shown. The whole array is replaced, so any
        // conversations the scene held before are dropped.
        Scenes.Get<MDConversationManager>().conversationLevelInfos = list.Select(c => new MDConversationManager.tagConversationLevelInfo {
            conversationName = c.name, conversationInfos = c.pages.Select(p => new MDConversationManager.tagConversationInfo {
                conType = p.who, message = p.line }).ToArray() }).ToArray();
        // The prefab name is "Window_" plus the enum name, which matches the Window path without
        // its clone suffix.
        GameObject window = Scenes.Prefab("Window_" + MDUIManager.WINDOW_TYPE.Conversation);
        foreach (string f in new[] { "Next", "Close" })
        {
            // The button is parented to the window so that the paths Window + "/Button - Next" and
            // Window + "/Button - Close" resolve when the tests click them.
            var b = new GameObject("Button - " + f);
            b.transform.parent = window.transform;
            // UIButtonMessage sends functionName to its target, so a click calls OnNext or OnClose
            // on the window's own components.
            b.AddComponent<UIButtonMessage>().functionName = "On" + f;
            b.GetComponent<UIButtonMessage>().target = window;
        }
    }

    /// <summary>
    /// Returns null both when the window was never instantiated and when it exists but is inactive,
    /// so the tests treat null as "closed".
    /// </summary>
    static MDUIControlConversation Shown() =>
        Scenes.Find(Window) is GameObject w && w.activeSelf ? w.GetComponent<MDUIControlConversation>() : null;

    [Fact]
    public void ALevelEventConversationPausesTheLevelPagesOnNextAndResumesAfterTheLastPage()
    {
        MDGameManager gm = Play.ToGame(null, () =>
        {
            Play.Content(new[] { 30f });
            Conversations(("Intro", new[] { (CON.hero, "Intro_Hero"), (CON.maden, "Intro_Madam") }));
            // The event fires at game time 1, and its param names the conversation to open.
            Play.level1.levelEvent = new[] { new MDLevel.tagLevelEvent { eventType = MDLevel.LEVEL_EVENT_TYPE.Conversation, time = 1f, param = "Intro" } };
        });
        Assert.True(Scenes.RunUntil(() => Shown() != null, 120), string.Join("\n", GameStart.Errors));
        MDUIControlConversation c = Shown();
        // The game time is recorded here; after 30 frames it must be unchanged and timeScale must
        // be 0, which shows the game clock stopped rather than the window merely covering the
        // level.
        float at = MDGameManager.timeGame;
        Engine.Run(30);
        Assert.True(gm.IsPause());
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(at, MDGameManager.timeGame);
        // The hero speaks the first page, so it fills the left box textDlg1 and the right side
        // objRight stays hidden.
        Assert.Equal("Intro_Hero", c.textDlg1.labelText.text);
        Assert.True(c.textDlg1.gameObject.activeSelf);
        Assert.False(c.objRight.activeSelf);

        // The second page's speaker is maden, so Next fills the right box and shows its portrait
        // sprite.
        Assert.True(Scenes.Click(Window + "/Button - Next"));
        Assert.Equal("Intro_Madam", c.textDlg2.labelText.text);
        Assert.Equal("Conversation_Madam", c.spriteCon2.spriteName);
        Assert.True(c.objRight.activeSelf);
        Assert.True(gm.IsPause());

        // Next on the last page closes the window and lifts the pause.
        Assert.True(Scenes.Click(Window + "/Button - Next"));
        Assert.Null(Shown());
        Assert.False(gm.IsPause());
        Assert.Equal(1f, Time.timeScale);
        Engine.Run(30);
        // At 60 frames a second, 30 frames are half a second, so a gain above 0.4 s shows the
        // clock is running again, with some slack.
        Assert.True(MDGameManager.timeGame > at + 0.4f);
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void TheBossConversationOpensAfterTheDangerSignClosingItSkipsAndTheBossComes()
    {
        MDGameManager gm = Play.ToGame(null, () =>
        {
            Play.Content(new float[0]);
            Conversations(("Boss", new[] { (CON.boss, "Boss_1"), (CON.hero, "Boss_2") }));
            // The chained assignment sets both bossLevel and spawnBoss to true.
            Play.level1.bossLevel = Play.level1.spawnBoss = true;
            Play.level1.bossStartTime = 1f;
            Play.level1.bossConversation = "Boss";
            Play.level1.bossAI = new MDLevel.tagLevelAI { actorType = ACTOR_TYPE.BroadSword };
        });
        // The danger sign shows first, and the conversation is still closed at that point.
        Assert.True(Scenes.RunUntil(() => Scenes.Find("UI Root/UIControlBossDanger(Clone)")?.activeSelf == true, 300));
        Assert.Null(Shown());
        Assert.True(Scenes.RunUntil(() => Shown() != null, 600), string.Join("\n", GameStart.Errors) + Scenes.State());
        MDUIControlConversation c = Shown();
        Engine.Step();                                          // a line box shows its text from its first frame
        Assert.True(gm.IsPause());
        Assert.Equal("Conversation_Boss", c.spriteCon2.spriteName);
        Assert.Equal("Boss_1", c.textDlg2.labelText.text);
        // No BLACK unit exists while the conversation is open, so the boss has not come yet.
        Assert.Empty(Play.Units(FACTION.BLACK));

        // Close on the first page skips the remaining page and resumes the level at once.
        Assert.True(Scenes.Click(Window + "/Button - Close"));
        Assert.Null(Shown());
        Assert.False(gm.IsPause());
        // Once the conversation is closed, the boss arrives as the only BLACK unit.
        Assert.True(Scenes.RunUntil(() => Play.Units(FACTION.BLACK).Count == 1, 120));
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void TheFinishConversationOpensOnAWinAndTheResultComesAfterItCloses()
    {
        MDGameManager gm = Play.ToGame(null, () =>
        {
            Play.Content(new[] { 1f });
            Conversations(("Win", new[] { (CON.maden, "Win_1") }));
            Play.level1.finishConversation = "Win";
        });
        // The test waits for the level's single spawn, and Play.Shoot is then expected to bring
        // the win that opens the finish conversation.
        Assert.True(Scenes.RunUntil(() => Play.level1.GetSpawnCount() == 1, 120));
        Play.Shoot(gm);
        Assert.True(Scenes.RunUntil(() => Shown() != null, 600), string.Join("\n", GameStart.Errors) + Scenes.State());
        Assert.True(gm.IsPause());
        // 300 frames (five seconds) pass with the window open and no Victory, so the result waits
        // for the conversation to close.
        Engine.Run(300);
        Assert.NotEqual(MDLevel.LEVEL_STATE.Victory, Play.level1.GetLevelState());
        // The conversation has a single page, so Next closes it.
        Assert.True(Scenes.Click(Window + "/Button - Next"));
        Assert.False(gm.IsPause());
        Assert.True(Scenes.RunUntil(() => Play.level1.GetLevelState() == MDLevel.LEVEL_STATE.Victory, 400), string.Join("\n", GameStart.Errors));
        Assert.Empty(GameStart.Errors);
    }

    [Fact]
    public void ConversationsOpenOnceARunAgainOnAReplayAndNotOnADefeat()
    {
        MDGameManager gm = Play.ToGame(null, () =>
        {
            Play.Content(new[] { 1f }, enemyPower: 60f);
            Conversations(("Intro", new[] { (CON.hero, "Intro_1"), (CON.hero, "Intro_2") }), ("Win", new[] { (CON.hero, "Win_1") }));
            Play.level1.levelEvent = new[] { new MDLevel.tagLevelEvent { eventType = MDLevel.LEVEL_EVENT_TYPE.Conversation, time = 0.5f, param = "Intro" } };
            Play.level1.finishConversation = "Win";
            // A female hero prefab and the HeroType preference make the speaker portrait at the
            // next check the female variant.
            Scenes.AddHeroPrefab("Bullet", type: ACTOR_TYPE.HeroFemale);
            PreviewLabs.PlayerPrefs.SetString("HeroType", "Female");
        });
        Assert.True(Scenes.RunUntil(() => Shown() != null, 120));
        Assert.Equal("Conversation_Hero_Female", Shown().spriteCon1.spriteName);
        Assert.True(Scenes.Click(Window + "/Button - Close"));                    // closed on its first page
        Assert.False(gm.IsPause());

        // the strong enemy beats the hero: neither the event nor the finish conversation opens
        Assert.True(Scenes.RunUntil(() => Shown() != null || Play.level1.GetLevelState() == MDLevel.LEVEL_STATE.Defeated, 900));
        Assert.Null(Shown());
        Assert.True(gm.uiManager.uiControlDefeatedBoard.gameObject.activeSelf);

        // again: the free level starts anew (the actor select's start, as Play.ToGame) and its event opens once more
        gm.uiManager.uiControlDefeatedBoard.gameObject.SendMessage("OnAgain");
        Assert.Equal(MDGameManager.GAME_STATE.actor_Select, gm.GameState);
        gm.GameState = MDGameManager.GAME_STATE.game;
        // The event conversation opens again, so its once-per-run rule is reset by the replay.
        Assert.True(Scenes.RunUntil(() => Shown() != null, 300), Scenes.State());
        Assert.True(gm.IsPause());
        Assert.Empty(GameStart.Errors);
    }
}
