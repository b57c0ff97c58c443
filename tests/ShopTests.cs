/*
 * Tests the shop flows: the top-bar shop and the small shops opened in a level, gifts, lives,
 * skill charges, the lotto, the daily dial and the treasure. Scene hooks (Products, ShopWindow,
 * Level, Lotto, Treasure) build the content before the game starts. Products gives each item_*
 * field the product id the game's code holds, and a billing id that Soul looks up. Press sends a
 * handler message and steps one frame. Window finds a window's live copy, and Message reads the
 * message box. GarrarioHelper stands between the game and billing: lastBoughtId shows what was
 * requested, and AnswerPaid delivers a paid answer, so each test checks that nothing is granted
 * before payment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AndroidBilling;
using UnityEngine;
using Xunit;
using W = MDUIManager.WINDOW_TYPE;

/// <summary>Shop, small shops, gifts, lives, skill charges, lotto, daily dial and treasure.</summary>
public class ShopTests
{
    // ---------------------------------------------------------------- content

    /// <summary>A product id of the code's own: the string constant in src/ whose last part is the name
    /// (MDShopManager's item_* field, minus "item_"); null when the code holds none.</summary>
    static string CodeId(string name)
    {
        // Both sides are normalized, so a constant such as a.b.Diamond_300 matches the name
        // Diamond300, since both become diamond300.
        string key = Norm(name);
        // Only strings that contain a dot count, and only the part after the last dot is compared.
        return CodeStrings.FirstOrDefault(s => s.Contains('.') && Norm(s.Substring(s.LastIndexOf('.') + 1)) == key);
    }
    /// <summary>
    /// Drops underscores and lowercases, so naming style differences don't block a match.
    /// </summary>
    static string Norm(string s) => s.Replace("_", "").ToLowerInvariant();
    /// <summary>
    /// Built once for the type: every distinct string literal in every method the game assembly
    /// declares.
    /// </summary>
    static readonly List<string> CodeStrings = Scenes.GameAssembly.GetTypes()
        .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
        .SelectMany(m => { byte[] il = m.GetMethodBody()?.GetILAsByteArray() ?? new byte[0]; var found = new List<string>();
            // Scans each method body's bytes for the string-load opcode and reads the four bytes
            // after it as a token; the loop stops five bytes from the end so the token fits.
            for (int i = 0; i + 4 < il.Length; i++)     // ldstr <string token>
                if (il[i] == 0x72 && il[i + 4] == 0x70) try { found.Add(m.Module.ResolveString(BitConverter.ToInt32(il, i + 1))); } catch { }
            return found; }).Distinct().ToList();

    static MDShopManager Shop => Scenes.Get<MDShopManager>();
    static MDPlayer Player => MDHelper.GetPlayer();
    /// <summary>
    /// Every public field whose name starts with item_; Products and Item read and write these
    /// fields.
    /// </summary>
    static readonly FieldInfo[] Items = typeof(MDShopManager).GetFields().Where(f => f.Name.StartsWith("item_")).ToArray();
    static string Item(string field) => (string)typeof(MDShopManager).GetField(field).GetValue(Shop);
    /// <summary>
    /// Goes from an item field to its product id, then to that product's billing id; First throws
    /// if Products did not register the product.
    /// </summary>
    static string Soul(string field) => Shop.allProductInfos.First(p => p.identifier == Item(field)).soulProductId;

    /// <summary>The store's products: each item_* id (the code's own where it holds one), with a billing id.</summary>
    static void Products()
    {
        MDShopManager shop = Scenes.Get<MDShopManager>();
        // Substring(5) drops "item_", so item_Gift2 looks up Gift2; when the code holds no match,
        // the field keeps its own name as the id.
        foreach (FieldInfo f in Items) f.SetValue(shop, CodeId(f.Name.Substring(5)) ?? f.Name);
        // The billing id is "billing." plus the field name, so Soul("item_Gift2") returns
        // billing.item_Gift2.
        shop.allProductInfos = Items.Select(f => new MDShopManager.tagProductInfo {
            identifier = (string)f.GetValue(shop), productName = f.Name, soulProductId = "billing." + f.Name, price = 1f }).ToArray();
        // One rune, price 50 diamonds and at most 2: 120 diamonds buy one and leave 70, and 40
        // diamonds are refused.
        Scenes.Get<MDTuneManager>().lstTuneInfo = new[] { new MDTuneManager.tagTuneInfo {
            tuneType = TUNE_TYPE.Power1, tuneName = "Power1", maxCount = 2, diamondPrice = 50 } };
        // One strategy info for each Strategy_Type value, named by its enum text, so any skill the
        // tests open has an entry.
        Scenes.Get<MDStrategyManager>().stragegyList = Enum.GetValues(typeof(MDStrategy.Strategy_Type)).Cast<MDStrategy.Strategy_Type>()
            .Select(t => new MDStrategyManager.StrategyInfo { strategyType = t, strategyName = t.ToString(), description = "", spriteName = "" }).ToList();
    }

    /// <summary>The top-bar shop window: a diamond product and a rune product, each a product button.</summary>
    static void ShopWindow()
    {
        GameObject window = Scenes.Prefab("Window_" + W.Shop);
        var shop = window.GetComponent<MDUIControlShop>();
        shop.shopGeneral = new GameObject("shopGeneral");
        shop.shopGeneral.transform.parent = window.transform;
        // Two product buttons: index 0 is the store's Diamond300 product, and index 1 is the rune
        // at 50 diamonds, whose id comes from the code's Rune_Power1 constant.
        shop.products = new[] { ("Diamonds", "item_Diamond300", 0f), ("Rune", null, 50f) }.Select(p => {
            var go = new GameObject(p.Item1);
            go.transform.parent = shop.shopGeneral.transform;
            // Each button gets name and price labels as children.
            foreach (string label in new[] { "UILabelName", "UILabelPrice" })
                new GameObject(label).AddComponent<UILabel>().transform.parent = go.transform;
            var product = go.AddComponent<MDAppProduct>();
            product.productPrice = p.Item3;
            product.pruductInfos = new[] { new MDAppProduct.tagProductInfo {
                productIdentifier = p.Item2 != null ? Item(p.Item2) : CodeId("Rune_" + TUNE_TYPE.Power1), productName = p.Item1 } };
            return product; }).ToArray();
    }

    /// <summary>In-level content: the hero and its robot form (the level creates them), a soldier in the
    /// loadout with its build slot, the fire-skill button, and the play screen's parts the level start reads.</summary>
    static void Level()
    {
        Scenes.AddMisslePrefab("Bullet");
        Scenes.AddHeroPrefab("Bullet", energyTime: 1f);
        // The robot form is a second hero prefab with its own AI; the bullet test transforms the
        // hero into it.
        Scenes.AddHeroPrefab("Bullet", energyTime: 1f, type: ACTOR_TYPE.Hero_Robot).gameObject.AddComponent<MDHeroRobotAI>();
        Scenes.AddActor(ACTOR_TYPE.Knift, ITEM_TYPE.Soldier, "Knift");
        // Knift's build cost is 100 at grade 0; a click on its slot in the money test opens the
        // small money shop.
        Scenes.AddPrefab("Knift", typeof(MDActorProperty)).GetComponent<MDActorProperty>().buildCostList =
            new[] { new MDActorProperty.tagMoneyGradeInfo { grade = 0, money = 100 } };
        GameObject slot = Scenes.Add("UI Root/uiControlScene/Slot", typeof(MDActorUIItemSlot));
        // The slot's parts: a Caption label, and sprites for the other four.
        foreach (string part in new[] { "Icon", "Caption", "Tune", "Tune/Icon2", "moneyIcon" })
            Scenes.Add("UI Root/uiControlScene/Slot/" + part, part == "Caption" ? typeof(UILabel) : typeof(UISprite));
        GameObject fire = Scenes.Add("UI Root/uiControlScene/Fire", typeof(MDUIStrategyBtn));
        fire.GetComponent<MDUIStrategyBtn>().strategyType = MDStrategy.Strategy_Type.Fire;
        Scenes.Add("UI Root/uiControlScene/Fire/Lock");
        Scenes.Add("UI Root/uiControlScene/Fire/Sprite", typeof(UISprite));
        MDUIControlScene scene = Scenes.Get<MDUIControlScene>();
        scene.SlotList = new[] { slot.GetComponent<MDActorUIItemSlot>() };
        scene.StrategyObjects = new[] { fire.GetComponent<MDUIStrategyBtn>() };
        // Both the player and the debug player get four loadout slots.
        foreach (string p in new[] { "player", "debugPlayer" }) Scenes.Get<MDPlayer>(p).maxItemCount = 4;
        Scenes.PlayScreen();
        Scenes.Add("UI Root/uiControlScene/tipContent", typeof(MDUITipContent), typeof(MDAutoControl));
        // Adds a strategy item for every StrategyItemType value.
        foreach (MDStrategyItemManager.StrategyItemType t in Enum.GetValues(typeof(MDStrategyItemManager.StrategyItemType)))
            Scenes.AddStrategyItem(t, 10, 100, 10);
    }

    /// <summary>Plays the free level from the level screen: its OK button, then the start of actor select.</summary>
    static MDLevel Play()
    {
        MDGameManager gm = Scenes.GameManager;
        MDLevel level = MDHelper.GetLevelManager().arrLevelBig[0].levels[0];
        MDUIControlLevelInfo info = MDHelper.GetUIManager().uiControlLevel.uiControlLevelInfo;
        // Knift must be in the loadout before OK, so the level has a soldier to build.
        Player.SelectActor(ITEM_TYPE.Soldier, ACTOR_TYPE.Knift, true);
        info.SetLevel(level);
        Press(info, "OnOK");
        // Scenes.State() is the failure message if actor select is never reached.
        Assert.True(Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.actor_Select), Scenes.State());
        // Actor select is skipped by setting the game state, and one frame runs so the level sees
        // it.
        gm.GameState = MDGameManager.GAME_STATE.game;
        Engine.Step();
        return level;
    }

    /// <summary>The lotto window: seven prizes (the first draw takes the 6th or 7th, both 30 diamonds) on three cards.</summary>
    static void Lotto()
    {
        GameObject window = Scenes.Prefab("Window_" + W.Lotto);
        var lotto = window.GetComponent<MDUIControlLotto>();
        // Prizes 0 to 4 are coins of 1000 to 5000, and prizes 5 and 6 are 30 diamonds each, all at
        // weight 10; all seven together are 15000 coins and 60 diamonds.
        lotto.lottoItemInfos = Enumerable.Range(0, 7).Select(i => new MDUIControlLotto.LottoItemInfo {
            type = i < 5 ? MDUIControlLotto.LOTTO_ITEM_TYPE.Coin : MDUIControlLotto.LOTTO_ITEM_TYPE.Diamond,
            count = i < 5 ? 1000 * (i + 1) : 30, weight = 10 }).ToArray();
        MDUILottoItem Card(string path)
        {
            var go = new GameObject(path.Split('/').Last());
            Transform parent = window.transform;
            // Each folder in the path is found under the window or created once, so
            // Light/LightItem and Light/Glow share one Light object.
            foreach (string part in path.Split('/').Reverse().Skip(1).Reverse())
                parent = parent.Find(part) ?? new GameObject(part) { transform = { parent = parent } }.transform;
            go.transform.parent = parent;
            var back = new GameObject("UISlicedSprite");
            back.transform.parent = go.transform;
            back.AddComponent<UISlicedSprite>();
            // The card's back and the card itself get tweens that start disabled.
            back.AddComponent<TweenRotation>().enabled = false;
            go.AddComponent<TweenPosition>().enabled = false;
            var card = go.AddComponent<MDUILottoItem>();
            Scenes.Placeholders(card);
            return card;
        }
        lotto.lottoItemObjects = new[] { Card("Card1"), Card("Card2"), Card("Card3") };
        lotto.lottoLightItem = Card("Light/LightItem");
        lotto.lottoLight = Card("Light/Glow").gameObject.AddComponent<TweenAlpha>();
        lotto.lottoLight.enabled = false;
    }

    /// <summary>The treasure window: one prize, 30 diamonds, and the chest parts its opening animates.</summary>
    static void Treasure()
    {
        var t = Scenes.Prefab("Window_" + W.Treasure).GetComponent<MDUIControlTreasure>();
        t.treasureInfos = new[] { new MDUIControlTreasure.TreasureInfo { type = MDUIControlTreasure.TREASURE_TYPE.Diamonds, wight = 1f,
            name = "", descFormat = "{0}", curve = new AnimationCurve(new Keyframe(0f, 3f), new Keyframe(1f, 3f)) } };
        GameObject Part(string name)
        {
            var go = new GameObject(name);
            go.transform.parent = t.transform;
            // The chained assignment disables all four tweens on the part.
            go.AddComponent<TweenAlpha>().enabled = go.AddComponent<TweenPosition>().enabled =
                go.AddComponent<TweenScale>().enabled = go.AddComponent<TweenRotation>().enabled = false;
            return go;
        }
        t.treasureClose = Part("treasureClose");
        t.treasureLight = Part("treasureLight");
        t.treasureSprite = Part("treasureSprite").AddComponent<UISprite>();
    }

    static void Press(Component ui, string handler, GameObject sender = null)
    {
        // RequireReceiver makes a missing handler a reported error rather than a silent no-op; the
        // frame step lets the handler's effects show.
        ui.gameObject.SendMessage(handler, sender, SendMessageOptions.RequireReceiver);
        Engine.Step();
    }
    static T Window<T>(W type) where T : Component =>
        Engine.AllGameObjects().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null && c.gameObject.name == "Window_" + type + "(Clone)");
    static string Message => MDHelper.GetUIManager().uiControlMessageBox.gameObject.activeSelf
        ? MDHelper.GetUIManager().uiControlMessageBox.labelContent.text : null;

    // ---------------------------------------------------------------- jobs

    [Fact]
    public void SmallShopFromTheLevelSellsBulletsForDiamondsSendsTheRestToBillingAndClosingResumes()
    {
        GameStart.ToLevelScreen(null, Products, Level);
        Play();
        // With 25 diamonds, the bullet purchase adds 10 bullets and leaves 15 diamonds, so it
        // costs 10.
        Player.Diamonds = 25;
        int bullets = Player.robotBulletCount, money = Player.Money;
        Press(MDHelper.GetUIManager().uiControlScene, "OnShop");
        var shop = Window<MDUIControlSmallShop>(W.SmallShop);
        Assert.True(shop.gameObject.activeSelf);
        Assert.True(Scenes.GameManager.IsPause());

        Press(shop, "OnClickBuyBullet");
        Assert.Equal(bullets + 10, Player.robotBulletCount);
        Assert.Equal(15, Player.Diamonds);
        // The coin and diamond buttons both go to billing, so lastBoughtId holds the later one,
        // Diamond100, and neither money nor diamonds change without a paid answer.
        Press(shop, "OnClickBuyCoins");
        Press(shop, "OnClickBuyDiamonds");
        Assert.Equal(Soul("item_Diamond100"), GarrarioHelper.lastBoughtId);
        Assert.Equal(money, Player.Money);
        Assert.Equal(15, Player.Diamonds);

        // Closing ends the pause and puts the time scale back to 1.
        Press(shop, "OnClose");
        Assert.False(shop.gameObject.activeSelf);
        Assert.False(Scenes.GameManager.IsPause());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RunningShortOfCoinsDiamondsOrBulletsInALevelPausesAndOpensItsSmallShop()
    {
        GameStart.ToLevelScreen(null, Products, Level);
        MDLevel level = Play();
        MDUIControlScene scene = MDHelper.GetUIManager().uiControlScene;

        // The fire skill costs 5 diamonds, so with none the skill press opens the small diamond
        // shop and pauses.
        MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire).costDiamond = 5;
        Player.Diamonds = 0;
        Press(scene, "OnStrategyFire");
        Assert.True(Window<MDUIControlSmallShop>(W.SmallDiamondShop).gameObject.activeSelf);
        Assert.True(Scenes.GameManager.IsPause());
        Press(Window<MDUIControlSmallShop>(W.SmallDiamondShop), "OnClose");

        // Clicking the soldier slot opens the small money shop and pauses.
        Press(scene.SlotList[0], "OnClick");
        Assert.True(Window<MDUIControlSmallShop>(W.SmallMoneyShop).gameObject.activeSelf);
        Assert.True(Scenes.GameManager.IsPause());
        GarrarioHelper.AnswerPaid(Soul("item_Coin80000"));      // paid in play: the level's money too, once
        Assert.Equal(80000, level.GetCurrentMoney());
        Press(Window<MDUIControlSmallShop>(W.SmallMoneyShop), "OnClose");

        // With no bullets, the robot form opens the small bullet shop within 60 frames.
        Player.robotBulletCount = 0;
        Press(scene, "OnBtnHeroTransform");
        Assert.Equal(ACTOR_TYPE.Hero_Robot, MDHelper.GetHero().heroActor.actorProperty.actorType);
        Assert.True(Scenes.RunUntil(() => Window<MDUIControlSmallShop>(W.SmallBulletShop)?.gameObject.activeSelf == true, 60));
        Assert.True(Scenes.GameManager.IsPause());
    }

    [Fact]
    public void ALevelWonWithLottoPointsAtTheirMaximumOpensTheLottoWhoseCardGivesItsPrize()
    {
        GameStart.ToLevelScreen(null, Products, Level, Lotto);
        MDLevel level = MDHelper.GetLevelManager().arrLevelBig[0].levels[0];
        // Three star conditions, needing 1, 2 and 3 stars.
        level.starConditions = Enumerable.Range(1, 3).Select(i => new MDLevel.tagStarCondition { starCount = i }).ToArray();
        Play();
        int diamonds = Player.Diamonds;
        MDUIControlLotto lotto = null;
        // Waits up to 1200 frames for the lotto window to exist and show; the assignment keeps it
        // for the presses below.
        Assert.True(Scenes.RunUntil(() => (lotto = Window<MDUIControlLotto>(W.Lotto)) != null && lotto.gameObject.activeSelf, 1200), Scenes.State());
        // The clicked card is passed as sender; by Lotto's setup the first draw gives 30 diamonds.
        Press(lotto, "OnLotto", lotto.lottoItemObjects[1].gameObject);
        Press(lotto, "OnClose");
        Assert.Equal(diamonds + 30, Player.Diamonds);
        Assert.False(lotto.gameObject.activeSelf);
        // After the draw, the player can no longer be shown the lotto.
        Assert.False(Player.CanShowLotto());
    }

    [Fact]
    public void GiftFromTheTopBarIsBoughtThroughTheBillingAndGivesItsPackOnlyWhenPaid()
    {
        GameStart.ToLevelScreen(null, Products);
        int diamonds = Player.Diamonds, money = Player.Money;
        // The top bar's gift button opens the Gift2 window.
        Press(MDHelper.GetUIManager().uiControlBase, "OnClickGift");
        var gift = Window<MDUIControlGift>(W.Gift2);
        Assert.True(gift.gameObject.activeSelf);
        // The buy goes to billing only: diamonds don't change and the guide flag stays unset.
        Press(gift, "OnBuy");
        Assert.Equal(Soul("item_Gift2"), GarrarioHelper.lastBoughtId);
        Assert.Equal(diamonds, Player.Diamonds);
        Assert.False(PreviewLabs.PlayerPrefs.GetBool("guide_buy_gift"));

        // The paid answer grants the whole pack: 600 diamonds, 150000 money and lives raised to a
        // max of 10. It also sets the guide flag, closes the window and shows the gift message.
        GarrarioHelper.AnswerPaid(Soul("item_Gift2"));
        Assert.Equal(diamonds + 600, Player.Diamonds);
        Assert.Equal(money + 150000, Player.Money);
        Assert.Equal(10, Player.lifeMax);
        Assert.Equal(10, Player.Lifes);
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("guide_buy_gift"));
        Assert.False(gift.gameObject.activeSelf);
        Assert.Equal(MDHelper.LoadString("Gift_Buy_Content"), Message);
    }

    [Fact]
    public void LifeShopFromTheLifeBarSellsLivesForDiamondsAndRecoversThroughTheBilling()
    {
        GameStart.ToLevelScreen(null, Products);
        // Two of five lives and 410 diamonds, so any change to the lives comes from the recover
        // purchase.
        Player.lifeMax = 5;
        Player.Lifes = 2;
        Player.Diamonds = 410;
        Press(MDHelper.GetUIManager().uiControlBase.lifeControl, "OnClickAdd");
        var shop = Window<MDUIControlLifeShop>(W.LifeShop);
        Assert.True(shop.gameObject.activeSelf);
        Assert.True(shop.buyObject.activeSelf);                 // Android: the store's recover button

        // The recover goes to billing; lives stay at 2 until the paid answer fills them to
        // lifeMax, 5.
        Press(shop, "OnExchangeRecover");
        Assert.Equal(Soul("item_Life_Restore"), GarrarioHelper.lastBoughtId);
        Assert.Equal(2, Player.Lifes);
        GarrarioHelper.AnswerPaid(Soul("item_Life_Restore"));
        Assert.Equal(5, Player.Lifes);
        Assert.False(shop.gameObject.activeSelf);
        Assert.Empty(GameStart.Errors);                          // the top bar's gauge played its rise

        Assert.Equal(MDHelper.LoadString("Recover_Life_Succ"), Message);
    }

    [Fact]
    public void LivesRefillOnTheirTimerUpToLifeMaxAndTheDiamondExchangeKeepsItsLimits()
    {
        GameStart.ToLevelScreen(null, Products);
        Player.lifeMax = 3;
        // One-second refill period: after using both lives, three real seconds refill the 0 lives
        // to the max of 3.
        Player.lifesDuration = 1f;
        Player.Lifes = 2;
        Assert.True(Player.UseLife());
        Assert.True(Player.UseLife());
        Assert.Equal(0, Player.Lifes);
        System.Threading.Thread.Sleep(3100);                    // the timer counts real seconds
        // The condition is never true, so this just runs 120 frames for the timer to apply the
        // refill.
        Scenes.RunUntil(() => false, 120);
        Assert.Equal(3, Player.Lifes);
        Assert.Equal(1f, Player.GetLifePercent());              // full: the timer stops, its gauge and "+" stay
        Assert.True(MDHelper.GetUIManager().uiControlBase.lifeControl.gameObject.activeInHierarchy);

        Engine.platform = RuntimePlatform.WindowsPlayer;        // the exchange buttons show off Android
        Press(MDHelper.GetUIManager().uiControlBase.lifeControl, "OnClickAdd");
        var shop = Window<MDUIControlLifeShop>(W.LifeShop);
        Assert.True(shop.exchangeObject.activeSelf);
        Press(shop, "OnExchange1");                             // full
        Assert.Equal(MDHelper.LoadString("Exchange_Life_Failed_Full"), Message);
        Press(shop, "OnExchangeRecover");
        Assert.Equal(MDHelper.LoadString("Recover_Life_Succ2"), Message);
        // One life and 4 diamonds: the one-life exchange opens the confirm box and leaves lives at
        // 1.
        Player.Lifes = 1;
        Player.Diamonds = 4;
        Press(shop, "OnExchange1");                             // short of diamonds: offers the shop
        Assert.Equal(1, Player.Lifes);
        Assert.True(MDHelper.GetUIManager().uiControlComfirmBox.gameObject.activeSelf);
        // 405 diamonds buy one life and leave 400, so one life costs 5.
        Player.Diamonds = 405;
        Press(shop, "OnExchange1");
        Assert.Equal(2, Player.Lifes);
        Assert.Equal(400, Player.Diamonds);
        // The infinity exchange takes the remaining 400 diamonds and sets lives to -1, which
        // UseLife leaves at -1 and after which BuyLife(1) returns false.
        Press(shop, "OnExchangeInfinity");
        Assert.Equal(-1, Player.Lifes);
        Assert.Equal(0, Player.Diamonds);
        Assert.Equal(MDHelper.LoadString("Exchange_Life_Succ"), Message);
        Assert.True(Player.UseLife());
        Assert.Equal(-1, Player.Lifes);
        Assert.False(Player.BuyLife(1));
    }

    [Fact]
    public void SkillShopSellsThreeChargesThroughTheBillingAndClosingResumes()
    {
        GameStart.ToLevelScreen(null, Products);
        // Paused first, so the check after the buy shows that closing the skill shop resumes the
        // game.
        Scenes.GameManager.Pause();
        MDHelper.GetUIManager().ShowStrategyShop(true, MDStrategy.Strategy_Type.Ice);
        var skills = Window<MDUIControlBuyStrategy>(W.StrategyShop);
        Assert.True(skills.gameObject.activeSelf);
        Press(skills, "OnBuy");
        Assert.Equal(Soul("item_Skill_Ice"), GarrarioHelper.lastBoughtId);
        Assert.False(skills.gameObject.activeSelf);
        Assert.False(Scenes.GameManager.IsPause());
        MDStrategyManager.StrategyInfo ice = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Ice);
        // The Ice charges stay at 0 until the paid answer, which adds 3.
        Assert.Equal(0, ice.currentCount);
        GarrarioHelper.AnswerPaid(Soul("item_Skill_Ice"));
        Assert.Equal(3, ice.currentCount);
    }

    [Fact]
    public void DailyDialOpensOnceADayFromTheLevelScreenGrantsItsPrizeAndTheDayIsSaved()
    {
        GameStart.ToLevelScreen();
        string data = Engine.persistentDataPath;
        var dial = Window<MDUIControlDial>(W.Dial);
        // The dial shows on its own when the level screen opens.
        Assert.True(dial.gameObject.activeSelf);
        int diamonds = Player.Diamonds;
        Press(dial, "OnStart");
        // Waits up to 3000 frames for the spin to end and the dial to close.
        Assert.True(Scenes.RunUntil(() => !dial.gameObject.activeSelf, 3000));
        Assert.Equal(diamonds + dial.treasureInfos[3].count, Player.Diamonds);    // the first roll: entry 3
        Assert.False(MDHelper.GetActivityManager().CanDoDailyAward());
        Assert.True(Scenes.Quit());

        // Restarts from the saved folder: the dial stays closed and the diamonds keep the prize.
        GameStart.ToLevelScreen(data);
        Assert.Equal(MDGameManager.GAME_STATE.level, Scenes.GameManager.GameState);
        Assert.True(Window<MDUIControlDial>(W.Dial) == null || !Window<MDUIControlDial>(W.Dial).gameObject.activeSelf);
        Assert.Equal(diamonds + 40, Player.Diamonds);
    }

    [Fact]
    public void TreasureFromTheTopBarOpensItsChestAndGivesThePrizeOnClose()
    {
        GameStart.ToLevelScreen(null, Treasure);
        int diamonds = Player.Diamonds;
        Press(MDHelper.GetUIManager().uiControlBase, "OnClickTreasure");
        var treasure = Window<MDUIControlTreasure>(W.Treasure);
        Assert.True(treasure.gameObject.activeSelf);
        // Opening the treasure uses up the daily award.
        Assert.False(MDHelper.GetActivityManager().CanDoDailyAward());
        // The prize is granted on close, after the chest animation shows the return button.
        Assert.True(Scenes.RunUntil(() => treasure.returnButton.activeSelf, 300));
        Press(treasure, "OnClose");
        Assert.Equal(diamonds + 30, Player.Diamonds);
        Assert.False(treasure.gameObject.activeSelf);
    }

    // ---------------------------------------------------------------- rules

    [Fact]
    public void RuneIsRefusedPastItsMaxCountOrWithoutTheDiamondsWithTheCodesMessage()
    {
        GameStart.ToLevelScreen(null, Products, ShopWindow);
        Press(MDHelper.GetUIManager().uiControlBase, "OnDiamond");
        var shop = Window<MDUIControlShop>(W.Shop);
        MDTuneManager.tagTuneInfo rune = MDHelper.GetTuneManager().GetTuneInfo(TUNE_TYPE.Power1);
        // 40 diamonds are below the rune's price of 50, so the buy is refused with the
        // need-diamond message.
        Player.Diamonds = 40;
        Press(shop, "OnClickBuyProduct", shop.products[1].gameObject);
        Assert.Equal(0, rune.gotCount);
        Assert.Equal(MDHelper.LoadString("Upgrade_Need_Diamond_Tip"), Message);

        // At maxCount with 500 diamonds, the buy is refused again, diamonds stay 500 and the
        // message starts with the rune's name.
        rune.gotCount = rune.maxCount;
        Player.Diamonds = 500;
        Press(shop, "OnClickBuyProduct", shop.products[1].gameObject);
        Assert.Equal(rune.maxCount, rune.gotCount);
        Assert.Equal(500, Player.Diamonds);
        Assert.Equal(MDHelper.LoadString(rune.tuneName) + MDHelper.LoadString("Buy_Rune_Overlap"), Message);
        Assert.Null(GarrarioHelper.lastBoughtId);               // a rune never goes to the billing
    }

    [Fact]
    public void LottoDrawsByWeightAfterTheFirstAndCollectAllGrantsEveryPrizeOnlyWhenPaid()
    {
        GameStart.ToLevelScreen(null, Products, Lotto);
        // Marks the first draw as done, so this draw goes by weight.
        PreviewLabs.PlayerPrefs.SetBool("Lotto_First_Rand", true);
        MDUIControlLotto lotto = MDHelper.GetUIManager().uiControlLotto;
        // Only the 3000-coin prize keeps any weight, so the draw must give it whatever card is
        // clicked.
        foreach (var prize in lotto.lottoItemInfos) prize.weight = prize.count == 3000 ? 10 : 0;
        int closed = 0;
        // Counts the lotto's close events: one after the draw, one after the paid collect.
        lotto.LottoEvent += b => closed++;
        lotto.Show(true);
        Engine.Step();
        int money = Player.Money, diamonds = Player.Diamonds;
        Press(lotto, "OnLotto", lotto.lottoItemObjects[0].gameObject);
        Press(lotto, "OnClose");
        Assert.Equal(money + 3000, Player.Money);
        Assert.Equal(1, closed);

        lotto.Show(true);
        // Collect goes to billing and leaves the window open with money unchanged until paid.
        Press(lotto, "OnCollect");
        Assert.Equal(Soul("item_Lotto"), GarrarioHelper.lastBoughtId);
        Assert.Equal(money + 3000, Player.Money);
        Assert.True(lotto.gameObject.activeSelf);
        GarrarioHelper.AnswerPaid(Soul("item_Lotto"));
        // Paid, it grants every prize: 1000+2000+3000+4000+5000 = 15000 coins and 30+30 = 60
        // diamonds, then closes.
        Assert.Equal(money + 3000 + 15000, Player.Money);
        Assert.Equal(diamonds + 60, Player.Diamonds);
        Assert.False(lotto.gameObject.activeSelf);
        Assert.Equal(2, closed);
    }

    [Fact]
    public void DialGivesSkillChargesUpToNineAndFallsBackToItsFirstPrizeForASkillAtTheCap()
    {
        GameStart.ToLevelScreen(null, Products, () => PreviewLabs.PlayerPrefs.SetBool("Dial_First_RollTreasure", true),
            () => Scenes.Prefab("Window_" + W.Dial).GetComponent<MDUIControlDial>().treasureInfos = new[] {
            new MDUIControlDial.TreasureInfo { type = MDUIControlDial.TREASURE_TYPE.Coins, name = "", descFormat = "{0}", curve = new AnimationCurve() },
            new MDUIControlDial.TreasureInfo { type = MDUIControlDial.TREASURE_TYPE.StrategyFire, count = 5, wight = 1f, euler = 90f,
                name = "", descFormat = "{0}", curve = new AnimationCurve() } });
        MDStrategyManager.StrategyInfo fire = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire);
        // The skill holds 6 charges, so the 5 from the dial are capped: 6 + 5 gives 9.
        fire.currentCount = 6;
        var dial = Window<MDUIControlDial>(W.Dial);
        // The fire prize is the only one with weight, so the roll picks it.
        Assert.Equal(MDUIControlDial.TREASURE_TYPE.StrategyFire, dial.RollTreasure().type);
        Press(dial, "OnStart");
        Assert.True(Scenes.RunUntil(() => !dial.gameObject.activeSelf, 3000));
        Assert.Equal(9, fire.currentCount);

        int money = Player.Money;
        // With fire at the cap, the second spin gives the first prize instead: 5000 money, fire
        // still at 9.
        MDHelper.GetUIManager().ShowWindow(W.Dial, true);
        Press(dial, "OnStart");
        Assert.True(Scenes.RunUntil(() => !dial.gameObject.activeSelf, 3000));
        Assert.Equal(9, fire.currentCount);
        Assert.Equal(money + 5000, Player.Money);
    }

    [Fact]
    public void ShopFromTheTopBarSwitchesTabsSellsARuneForDiamondsAndAStoreProductOnlyWhenPaid()
    {
        GameStart.ToLevelScreen(null, Products, ShopWindow);
        Player.Diamonds = 120;
        Press(MDHelper.GetUIManager().uiControlBase, "OnShop");
        var shop = Window<MDUIControlShop>(W.Shop);
        Assert.True(shop.gameObject.activeSelf);
        // The rune tab shows the rune list and hides the general list.
        Press(shop, "OnTabRune");
        Assert.True(shop.shopRune.activeSelf);
        Assert.False(shop.shopGeneral.activeSelf);

        // The rune costs 50 of the 120 diamonds: one got, 70 left.
        Press(shop, "OnClickBuyProduct", shop.products[1].gameObject);
        Assert.Equal(1, MDHelper.GetTuneManager().GetTuneInfo(TUNE_TYPE.Power1).gotCount);
        Assert.Equal(70, Player.Diamonds);

        Press(shop, "OnTabGeneral");
        Assert.True(shop.shopGeneral.activeSelf);
        var told = new List<(string, bool)>();
        // onBuyEvent reports the product id and whether it is paid; the request alone reports
        // unpaid.
        Shop.onBuyEvent += (id, paid) => told.Add((id, paid));
        Press(shop, "OnClickBuyProduct", shop.products[0].gameObject);
        Assert.Equal((Item("item_Diamond300"), false), told.Single());
        Assert.Equal(Soul("item_Diamond300"), GarrarioHelper.lastBoughtId);
        Assert.Equal(70, Player.Diamonds);
        // The paid answer for Diamond300 adds 300 diamonds: 70 becomes 370.
        GarrarioHelper.AnswerPaid(Soul("item_Diamond300"));
        Assert.Equal(370, Player.Diamonds);
    }
}
