using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using AndroidBilling;
using UnityEngine;
using Xunit;
using W = MDUIManager.WINDOW_TYPE;

/// <summary>Achievements and records, the result board's share, and analytics (Umeng).</summary>
public class GameCenterTests : IDisposable
{
    // Each job runs through without the game code throwing; on Android an iPhone native called would throw.
    public void Dispose() => Assert.True(GameStart.Errors.Count == 0, string.Join("\n", GameStart.Errors));

    const int ShareReward = 15;
    const string Board = "UI Root/uiControlResultBoard";

    // ---------------------------------------------------------------- content and steps

    /// <summary>Play's level content with the boss Tank among both levels' actors (each cleared before), the
    /// share reward, texture and localized text, and a store product (the shop window's one button)
    /// with its billing id.</summary>
    static void Content()
    {
        Play.Content(new[] { 1f });
        Scenes.AddActor(ACTOR_TYPE.Tank, ITEM_TYPE.Machine);
        foreach (MDActorInfoManager m in new[] { Scenes.Get<MDActorInfoManager>("actorInfoManager"), Scenes.Get<MDActorInfoManager>("debugActorInfoManager") })
            m.GetActorInfo(ACTOR_TYPE.Tank).bonusPoints = MDPlayer.BONUS_LEVEL_POINTS_MAX;
        foreach (MDLevel l in new[] { Play.level1, Play.level2 })
        {
            l.recordStars = 1;                                  // cleared before: no lotto on the way to the board
            l.actorElements.Add(new MDLevel.tagActorElement { actorType = ACTOR_TYPE.Tank, showInPreview = false });
        }
        foreach (MDPlayer p in new[] { Scenes.Get<MDPlayer>("player"), Scenes.Get<MDPlayer>("debugPlayer") }) p.shareDiamondReward = ShareReward;
        Scenes.Add("GameCenterObject/shareSDK", typeof(MDUmengShare)).GetComponent<MDUmengShare>().shareTexture = new Texture2D(8, 8);
        Engine.RegisterResource("Chinese", new TextAsset("Share_Title = Title\nShare_Conetent_Score = {0}|{1}|{2}|{3}\nreward_diamond = +{0}"));

        MDShopManager shop = Scenes.Get<MDShopManager>();
        shop.item_Diamond300 = "Diamond300";
        shop.allProductInfos = new[] { new MDShopManager.tagProductInfo {
            identifier = shop.item_Diamond300, productName = "Diamonds", soulProductId = "billing.Diamond300", price = 6f } };
        GameObject window = Scenes.Prefab("Window_" + W.Shop), general = new GameObject("shopGeneral"), button = new GameObject("Diamonds");
        general.transform.parent = window.transform;
        button.transform.parent = general.transform;
        foreach (string label in new[] { "UILabelName", "UILabelPrice" }) new GameObject(label).AddComponent<UILabel>().transform.parent = button.transform;
        MDAppProduct product = button.AddComponent<MDAppProduct>();
        product.pruductInfos = new[] { new MDAppProduct.tagProductInfo { productIdentifier = shop.item_Diamond300, productName = "Diamonds" } };
        window.GetComponent<MDUIControlShop>().shopGeneral = general;
        window.GetComponent<MDUIControlShop>().products = new[] { product };
    }

    /// <summary>From the start (or, with the board shown, its next level), a level played: the hero shoots its one
    /// enemy; after the unlock tips, the board.</summary>
    static MDUIControlResultBoard Win(bool next = false)
    {
        MDGameManager gm = next ? Scenes.GameManager : Play.ToGame(null, Content);
        if (next)
        {
            gm.uiManager.uiControlResultBoard.gameObject.SendMessage("OnNextLevel");
            Assert.True(Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.actor_Select, 120));
            gm.GameState = MDGameManager.GAME_STATE.game;
        }
        MDLevel level = gm.GetCurrentLevel();
        Assert.True(Scenes.RunUntil(() => level.GetSpawnCount() == 1, 120));
        Play.Shoot(gm);
        Assert.True(Scenes.RunUntil(() => level.GetLevelState() == MDLevel.LEVEL_STATE.Victory, 400), string.Join("\n", GameStart.Errors));
        GameObject tip = gm.uiManager.uiControlUnlockTipWnd.gameObject;
        for (int i = 0; i < 5 && tip.activeSelf; i++) tip.SendMessage("OnCloseUnlockItem");
        Assert.True(gm.uiManager.uiControlResultBoard.gameObject.activeSelf, Scenes.State());
        Scenes.Button(Board + "/facebookShare1", "OnShare", null);
        return gm.uiManager.uiControlResultBoard;
    }

    static MDGameCenter Center => MDHelper.GetGameCenterManager();

    /// <summary>The achievement table as the game writes it into its save: id -> (finished, submitted).</summary>
    static (string id, bool finished, bool submitted)[] Table()
    {
        var xml = new XmlDocument();
        XmlNode root = xml.AppendChild(xml.CreateElement("GameCenter_Info"));
        Center.Serialize(xml, root);
        return root.ChildNodes.Cast<XmlElement>().Select(e => (e.GetAttribute("id"),
            bool.Parse(e.GetAttribute("finished")), bool.Parse(e.GetAttribute("submitted")))).ToArray();
    }

    /// <summary>An id of the code's own table, in the form the phone's service answers with.</summary>
    static string ServiceId(string id) =>
        (string)typeof(MDGameCenter).GetMethod("TransformNormalIDtoDistributeID", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Center, new object[] { id });

    static Umeng.Call[] Calls(string name) => Umeng.GA.calls.Where(c => c.name == name).ToArray();

    // ---------------------------------------------------------------- achievements and records

    [Fact]
    public void AWinWithAComboStarsAndABossGoesThroughTheGameCenterWithoutTheIphoneNatives()
    {
        MDUIControlResultBoard board = Win();
        MDGameManager gm = Scenes.GameManager;
        Assert.Equal(1, gm.hero.GetComboMax());
        Assert.Equal(2 + 1, MDHelper.GetPlayer().Stars);        // level1's two now, level2's one before
        Assert.True(MDHelper.GetActorInfoManager().GetActorInfo(ACTOR_TYPE.Tank).won);

        // on Android the player is never signed in: the table is written whole, nothing finished, and no
        // score record is kept
        var table = Table();
        Assert.NotEmpty(table);
        Assert.All(table, a => Assert.False(a.finished || a.submitted));
        Assert.False(PreviewLabs.PlayerPrefs.HasKey("RecordScore"));

        // the leaderboard buttons on the level screen: the top bar hides its own on Android; both handlers run
        // and show nothing
        board.gameObject.SendMessage("OnReturnToLevel");
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Assert.False(gm.uiManager.uiControlBase.objLeaderboard.activeSelf);
        gm.uiManager.uiControlBase.gameObject.SendMessage("OnClickLeaderboard");
        gm.uiManager.uiControlLevel.gameObject.SendMessage("OnClickChallengeLeaderboard");
        Assert.False(gm.uiManager.uiControlMessageBox.gameObject.activeSelf);
    }

    [Fact]
    public void OnlyASuccessfulServiceAnswerMarksAnAchievementOrKeepsARecordAndTheSaveKeepsBoth()
    {
        GameStart.ToMenu(null, Content);
        string data = Engine.persistentDataPath;
        GameObject service = GameObject.Find("GameCenterObject");      // native answers are sent to it by name
        string[] ids = Table().Select(a => a.id).ToArray();
        service.SendMessage("OnAchivementResult", ServiceId(ids[1]) + "#1");
        service.SendMessage("OnAchivementResult", ServiceId(ids[2]));
        service.SendMessage("OnLeaderboardResult", "1");
        Assert.All(Table(), a => Assert.False(a.finished || a.submitted));
        Assert.False(PreviewLabs.PlayerPrefs.HasKey("RecordScore"));

        service.SendMessage("OnAchivementResult", ServiceId(ids[3]) + "#0");
        service.SendMessage("OnLeaderboardChallengeResult", "0");
        Assert.Equal(new[] { ids[3] }, Table().Where(a => a.finished && a.submitted).Select(a => a.id));
        Assert.Equal(0, PreviewLabs.PlayerPrefs.GetInt("RecordChallengeScore", -1));   // the session's: none sent on Android

        Assert.True(Scenes.Quit());
        GameStart.ToMenu(data, Content);
        Assert.Equal(new[] { ids[3] }, Table().Where(a => a.finished && a.submitted).Select(a => a.id));
        Assert.Equal(0, PreviewLabs.PlayerPrefs.GetInt("RecordChallengeScore", -1));
    }

    [Fact]
    public void ABeatenBossCountsOnItsFirstWinOnly()
    {
        // winActor grants the boss's bonus points and runs its achievement check together, the first time only
        Win();
        MDPlayer player = MDHelper.GetPlayer();
        Assert.True(MDHelper.GetActorInfoManager().GetActorInfo(ACTOR_TYPE.Tank).won);
        Assert.True(player.CanShowBonusLevel());
        player.ClearbonusLevelPoints();
        Win(next: true);
        Assert.Same(Play.level2, Scenes.GameManager.GetCurrentLevel());
        Assert.False(player.CanShowBonusLevel());
    }

    // ---------------------------------------------------------------- share

    [Fact]
    public void ShareFromTheResultBoardWritesTheImageHandsTheTextOnAndASuccessPaysTheReward()
    {
        MDUIControlResultBoard board = Win();
        MDPlayer player = MDHelper.GetPlayer();
        int diamonds = player.Diamonds;
        Assert.True(Scenes.Click(Board + "/facebookShare1"));

        Umeng.Call share = Calls("Social.DirectShare").Single();
        Assert.Equal(Platform.WEIXIN_CIRCLE, share.args[0]);
        Assert.Equal("Title", share.args[1]);
        string image = (string)share.args[2];
        Assert.Equal(Engine.persistentDataPath, Path.GetDirectoryName(image));
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(image).Take(4));
        Assert.Equal(new object[] { "Title", "level1|20|20|1" }, Calls("Social.SetShareContent").Single().args);
        Assert.Equal(diamonds, player.Diamonds);

        Social.AnswerShared();
        Assert.Equal(diamonds + ShareReward, player.Diamonds);
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("guide_Facebook_Share_Bonus"));
        Assert.False(board.facebookShare1.transform.Find("label").gameObject.activeSelf);
    }

    [Fact]
    public void AFailedShareOrASecondOnePaysNothing()
    {
        MDUIControlResultBoard board = Win();
        MDPlayer player = MDHelper.GetPlayer();
        int diamonds = player.Diamonds;
        Scenes.Click(Board + "/facebookShare1");
        Social.AnswerFailed("cancelled");
        Assert.Equal(diamonds, player.Diamonds);
        Assert.False(PreviewLabs.PlayerPrefs.GetBool("guide_Facebook_Share_Bonus"));
        Assert.True(board.facebookShare1.transform.Find("label").gameObject.activeSelf);

        Scenes.Click(Board + "/facebookShare1");
        Social.AnswerShared();
        Scenes.Click(Board + "/facebookShare1");
        Social.AnswerShared();
        Assert.Equal(3, Calls("Social.DirectShare").Length);
        Assert.Equal(diamonds + ShareReward, player.Diamonds);
    }

    // ---------------------------------------------------------------- analytics (Umeng)

    [Fact]
    public void AnalyticsHearTheStartALevelStartedAndWonAndAPaidPurchase()
    {
        MDUIControlResultBoard board = Win();
        Umeng.Call start = Calls("Analytics.StartWithAppKeyAndChannelId").Single();
        Assert.NotEmpty((string)start.args[0]);                 // the Android key
        Assert.Equal("", start.args[1]);                        // the billing's channel meta data: none here
        Assert.Equal(new object[] { true }, Calls("Analytics.SetLogEnabled").Single().args);
        string name = MDHelper.GetLevelMTAName(Play.level1);
        Assert.Contains(Play.level1.levelName, name);
        Assert.Equal(new object[] { name }, Calls("GA.StartLevel").Single().args);
        Assert.Equal(new object[] { name }, Calls("GA.FinishLevel").Single().args);
        Assert.Empty(Calls("GA.FailLevel"));

        // the shop from the level screen's top bar: the store answers unpaid, nothing is reported; paid, the
        // product's price and name are
        board.gameObject.SendMessage("OnReturnToLevel");
        MDUIManager ui = MDHelper.GetUIManager();
        ui.uiControlBase.gameObject.SendMessage("OnShop");
        MDUIControlShop shop = Engine.AllGameObjects().Select(g => g.GetComponent<MDUIControlShop>()).First(c => c != null && c.gameObject.activeInHierarchy);
        shop.gameObject.SendMessage("OnClickBuyProduct", shop.products[0].gameObject);
        Assert.Empty(Calls("GA.Pay"));
        MDShopManager.tagProductInfo product = MDHelper.GetShopManager().allProductInfos[0];
        GarrarioHelper.AnswerPaid(GarrarioHelper.lastBoughtId);
        Assert.Equal(new object[] { (double)product.price, Umeng.GA.PaySource.MM, product.productName, 1, (double)product.price },
            Calls("GA.Pay").Single().args);
    }

    [Fact]
    public void ALostLevelAndOneLeftFromThePauseScreenReportAFail()
    {
        MDGameManager gm = Play.ToGame(null, () => Play.Content(new[] { 1f }, enemyPower: 60f));
        string name = MDHelper.GetLevelMTAName(Play.level1);
        MDUIControlDefeatedBoard board = gm.uiManager.uiControlDefeatedBoard;
        Assert.True(Scenes.RunUntil(() => board.gameObject.activeSelf, 900));
        Assert.Equal(new object[] { name }, Calls("GA.FailLevel").Single().args);

        board.gameObject.SendMessage("OnAgain");
        gm.GameState = MDGameManager.GAME_STATE.game;
        Assert.Equal(2, Calls("GA.StartLevel").Length);
        gm.uiManager.uiControlScene.gameObject.SendMessage("OnPause");
        gm.uiManager.uiControlPause.gameObject.SendMessage("OnReturn");
        Assert.True(Scenes.Click("UI Root/uiControlComfirmBox/Button - OK"));
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Assert.Equal(2, Calls("GA.FailLevel").Length);
        Assert.Empty(Calls("GA.FinishLevel"));
    }
}
