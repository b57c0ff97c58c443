using System;
using System.Linq;
using UnityEngine;
using Xunit;
using NM = MDNetworkManager;

/// <summary>Network VS mode through the Photon stand-in: the server on this machine has no other player,
/// so the test plays the server's part for one (PhotonServerSettings.OtherPlayerJoins / Deliver / OtherPlayerInstantiates).</summary>
public static class Vs
{
    /// <summary>Play's content (hero, Knift, strategy items), a Cheer unit (its skill has no target), the honors, the VS level
    /// handed to the network manager, the actors' network control, the actor select screen with Knift and Cheer, and the old
    /// menu (MDUIControlMenu) that holds the VS buttons.</summary>
    public static void Content(int honors)
    {
        Play.Content(new float[0]);
        foreach (MDPlayer p in new[] { Scenes.Get<MDPlayer>("player"), Scenes.Get<MDPlayer>("debugPlayer") }) p.honors = honors;
        GameObject go = Scenes.Add("GameScene/Levels/VS", typeof(MDNetworkLevel));
        go.SetActive(false);
        MDNetworkLevel level = go.GetComponent<MDNetworkLevel>();
        level.levelName = "VS";
        level.levelWaves = new MDLevel.tagWave[0];
        level.moneyAddInfo = new MDNetworkLevel.tagMoneyAddInfo[0];
        level.moneyAddInterval = level.bulletAddInterval = 5f;
        Scenes.Get<NM>().networkLevel = level;
        MDActor cheer = Scenes.AddActorPrefab(ACTOR_TYPE.Cheer, ITEM_TYPE.Soldier, typeof(MDActorCheerAI), 30f, 0f, 4f, 100f, 20);
        Scenes.AddSkill(cheer, "Cheer", 10f, MDDamage.DAMAGE_TYPE.point);
        foreach (string actor in new[] { "Hero", "Knift", "Cheer" }) Scenes.Prefab(actor).AddComponent<MDActorNetworkControl>();
        Scenes.ActorSelectScreen();
        Scenes.SelectButton(ITEM_TYPE.Soldier, ACTOR_TYPE.Knift);
        Scenes.SelectButton(ITEM_TYPE.Soldier, ACTOR_TYPE.Cheer);
        Scenes.Get<MDUIControlActorSelect>().vsSelectTimeOut = 30f;
        Scenes.Add("UI Root/uiControlMenu", typeof(MDUIControlMenu));
    }

    public static NM Net => MDHelper.GetNetworkManager();

    /// <summary>From the start to a room of our own, waiting: the old menu's auto-match button.</summary>
    public static MDGameManager ToRoom(int honors = 10)
    {
        MDGameManager gm = GameStart.ToMenu(null, () => Content(honors));
        Scenes.PlayScene(2);
        Engine.Step();
        MDHelper.GetPlayer().SelectActor(ITEM_TYPE.Soldier, ACTOR_TYPE.Knift, true);
        Scenes.Find("UI Root/uiControlMenu").SendMessage("OnClickAutoMatch");
        Scenes.RunUntil(() => Net.NetworkState == NM.NETWORK_STATE.WaitPlayer, 30);
        return gm;
    }

    /// <summary>On from ToRoom: the other player joins, both get ready, the match starts; the other player's hero arrives.</summary>
    public static (MDGameManager, PhotonPlayer, MDActor black) ToMatch()
    {
        MDGameManager gm = ToRoom();
        MDHelper.GetPlayer().SelectActor(ITEM_TYPE.Soldier, ACTOR_TYPE.Cheer, true);
        var (other, black) = Match(gm);
        return (gm, other, black);
    }

    /// <summary>From a room of our own, waiting: the other player joins, both get ready, the match starts; the other
    /// player's hero arrives.</summary>
    public static (PhotonPlayer, MDActor black) Match(MDGameManager gm)
    {
        PhotonPlayer other = PhotonServerSettings.OtherPlayerJoins("G2");
        Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.network_Actor_Select, 400);
        Scenes.Click("UI Root/uiControlActorSelect/Button - Start");
        PhotonServerSettings.Deliver(other, Net.photonView.viewID, "Network_GetReady", other, 2);
        Engine.Step();
        Vector3 at = MDHelper.GetHeroSpawnPosition(false);
        GameObject black = PhotonServerSettings.OtherPlayerInstantiates(other, "Prefabs/Hero", at, Quaternion.identity,
            new object[] { Quaternion.identity, FACTION.BLACK, at });
        return (other, black.GetComponent<MDActor>());
    }

    /// <summary>The RPCs this client sent to the server by that name.</summary>
    public static PhotonServerSettings.SentRPC[] Sent(string method) => PhotonServerSettings.received.Where(r => r.method == method).ToArray();
}

public class NetworkTests : IDisposable
{
    public NetworkTests() => GameStart.Errors.Clear();
    public void Dispose() => Assert.Empty(GameStart.Errors);

    [Fact]
    public void AutoMatchToTheResultChangesHonors()
    {
        MDGameManager gm = Vs.ToRoom();
        Assert.Equal(NM.NETWORK_STATE.WaitPlayer, Vs.Net.NetworkState);
        Assert.Equal(PhotonServerSettings.Host, PhotonServerSettings.connectedHost);
        Assert.True(PhotonNetwork.isMasterClient);

        // the other player enters the room: after the honor bet, the actor select with its clock
        PhotonPlayer other = PhotonServerSettings.OtherPlayerJoins("G2");
        Assert.True(Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.network_Actor_Select, 400), Scenes.State() + string.Join("\n", GameStart.Errors));
        Assert.True(gm.uiManager.uiControlActorSelect.gameObject.activeSelf);

        // ready on both sides starts the match
        Assert.True(Scenes.Click("UI Root/uiControlActorSelect/Button - Start"));
        Assert.Single(Vs.Sent("Network_GetReady"));
        PhotonServerSettings.Deliver(other, Vs.Net.photonView.viewID, "Network_GetReady", other, 2);
        Engine.Step();
        Assert.Equal(MDGameManager.GAME_STATE.network_game, gm.GameState);
        MDHero red = gm.hero;
        Assert.Equal(FACTION.RED, red.heroActor.GetFaction());

        // the other player's hero arrives; it falls, and the master calls the result: RED wins, +8
        Vector3 at = MDHelper.GetHeroSpawnPosition(false);
        GameObject black = PhotonServerSettings.OtherPlayerInstantiates(other, "Prefabs/Hero", at, Quaternion.identity,
            new object[] { Quaternion.identity, FACTION.BLACK, at });
        black.GetComponent<MDActor>().Hit(1, 1000f, true, false, null, red.heroActor);
        Assert.True(Scenes.RunUntil(() => MDHelper.GetPlayer().Honors == 18, 30), string.Join("\n", GameStart.Errors));
        Assert.Equal((int)FACTION.RED, Vs.Sent("OnNetworkShowResult").Single().args.Single());
        Assert.True(Scenes.RunUntil(() => gm.uiManager.uiControlLoading != null && gm.uiManager.uiControlLoading.gameObject.activeSelf, 300));
        Assert.True(gm.uiManager.uiControlLoading.vsResultObj.activeSelf);
        Assert.Equal(1, MDHelper.GetPlayer().vsWinCount);
    }

    [Fact]
    public void VsNeedsTenHonorsAndTheWaitCanBeCancelled()
    {
        MDGameManager gm = Vs.ToRoom(honors: 9);
        Assert.Equal(MDHelper.LoadString("VS_Play_Honor_Tip"), gm.uiManager.uiControlMessageBox.labelContent.text);
        Assert.Null(PhotonServerSettings.connectedHost);
        Assert.Equal(NM.NETWORK_STATE.None, Vs.Net.NetworkState);

        gm = Vs.ToRoom(honors: 10);
        Assert.NotNull(PhotonNetwork.room);
        gm.uiManager.uiControlLoading.gameObject.SendMessage("OnClose");
        Assert.Equal(MDGameManager.GAME_STATE.menu, gm.GameState);
        Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
        Assert.Null(PhotonNetwork.room);
    }

    [Fact]
    public void ActorSelectTimesOutToTheMenu()
    {
        MDGameManager gm = Vs.ToRoom();
        PhotonServerSettings.OtherPlayerJoins("G2");
        Assert.True(Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.network_Actor_Select, 400));
        Engine.Run(60 * 29);
        Assert.Equal(MDGameManager.GAME_STATE.network_Actor_Select, gm.GameState);
        Assert.True(Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.menu, 60 * 3));
        Assert.Equal(MDHelper.LoadString("Select_TimeOut"), gm.uiManager.uiControlMessageBox.labelContent.text);
        Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
    }

    [Fact]
    public void TheMatchRpcsReachTheirReceivers()
    {
        // as the server forwards them to the other player's copy of each view: a unit built from a slot (init, tune,
        // grade), a cheer unit's skill with no target, the hero's, and the master's result
        var (gm, _, black) = Vs.ToMatch();
        Assert.True(Scenes.Click("UI Root/uiControlScene/Slot 0"));
        Assert.True(Scenes.Click("UI Root/uiControlScene/Slot 1"));
        Assert.True(Scenes.RunUntil(() => Vs.Sent("OnNetworkSkill").Length > 0, 300), string.Join("\n", GameStart.Errors));
        gm.hero.heroActor.Hit(1, 1000f, true, false, null, black);
        Assert.True(Scenes.RunUntil(() => Vs.Sent("OnNetworkShowResult").Length > 0, 30));
        Assert.Equal(0, MDHelper.GetPlayer().Honors);
        foreach (var rpc in PhotonServerSettings.received.ToArray())
            PhotonServerSettings.Deliver(PhotonNetwork.player, rpc.viewID, rpc.method, rpc.args);
        Assert.Empty(GameStart.Errors);
        Assert.Subset(PhotonServerSettings.received.Select(r => r.method).ToHashSet(),
            new[] { "OnNetworkInitActor", "OnNetworkSetTune", "OnNetworkSetGrade", "OnNetworkSkill", "OnNetworkShowResult" }.ToHashSet());
    }

    [Fact]
    public void AgainFromTheResultLooksForAnotherMatchWhichRunsUntilAHeroFalls()
    {
        var (gm, _, black) = Vs.ToMatch();
        black.Hit(1, 1000f, true, false, null, gm.hero.heroActor);
        MDUIControlLoading window = null;
        Assert.True(Scenes.RunUntil(() => (window = gm.uiManager.uiControlLoading).vsResultObj.activeSelf, 300));
        Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);   // an auto match ends with the level

        window.gameObject.SendMessage("OnAgain");
        Assert.True(window.loadingObj.activeSelf);
        Assert.True(Scenes.RunUntil(() => Vs.Net.NetworkState == NM.NETWORK_STATE.WaitPlayer, 30));
        Assert.NotNull(PhotonNetwork.room);
        Assert.Equal(1, MDHelper.GetPlayer().vsPlayCount);

        // two more matches: leaving the room took the last one's heroes, so each runs until its new hero falls;
        // each match's first build money grant (every 5 s) is the base one, its raise comes 8 s into the match
        MDNetworkLevel level = Vs.Net.networkLevel;
        level.moneyAddOnce = 1;
        level.moneyAddInfo = new[] { new MDNetworkLevel.tagMoneyAddInfo { time = 8f, moneyAdd = 50 } };
        for (int match = 2; match <= 3; match++)
        {
            Assert.True(Scenes.RunUntil(() => Vs.Net.NetworkState == NM.NETWORK_STATE.WaitPlayer, 30));
            int honors = MDHelper.GetPlayer().Honors;
            (_, black) = Vs.Match(gm);
            Engine.Run(60);
            Assert.Equal(MDGameManager.GAME_STATE.network_game, gm.GameState);
            Assert.Equal((match - 1, honors), (Vs.Sent("OnNetworkShowResult").Length, MDHelper.GetPlayer().Honors));
            Engine.Run(300);
            Assert.Equal(5000 + 1, level.GetCurrentMoney());
            black.Hit(1, 1000f, true, false, null, gm.hero.heroActor);
            Assert.True(Scenes.RunUntil(() => MDHelper.GetPlayer().Honors == honors + 8, 30));
            Assert.True(Scenes.RunUntil(() => window.vsResultObj.activeSelf, 300));
            window.gameObject.SendMessage("OnAgain");
        }
    }
}
