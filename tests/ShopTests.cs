using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.selnolia.metaldefense.garrario;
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
        string key = Norm(name);
        return CodeStrings.FirstOrDefault(s => s.Contains('.') && Norm(s.Substring(s.LastIndexOf('.') + 1)) == key);
    }
    static string Norm(string s) => s.Replace("_", "").ToLowerInvariant();
    static readonly List<string> CodeStrings = Scenes.GameAssembly.GetTypes()
        .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
        .SelectMany(m => { byte[] il = m.GetMethodBody()?.GetILAsByteArray() ?? new byte[0]; var found = new List<string>();
            for (int i = 0; i + 4 < il.Length; i++)     // ldstr <string token>
                if (il[i] == 0x72 && il[i + 4] == 0x70) try { found.Add(m.Module.ResolveString(BitConverter.ToInt32(il, i + 1))); } catch { }
            return found; }).Distinct().ToList();

    static MDShopManager Shop => Scenes.Get<MDShopManager>();
    static MDPlayer Player => MDHelper.GetPlayer();
    static readonly FieldInfo[] Items = typeof(MDShopManager).GetFields().Where(f => f.Name.StartsWith("item_")).ToArray();
    static string Item(string field) => (string)typeof(MDShopManager).GetField(field).GetValue(Shop);
    static string Soul(string field) => Shop.allProductInfos.First(p => p.identifier == Item(field)).soulProductId;

    /// <summary>The store's products: each item_* id (the code's own where it holds one), with a billing id.</summary>
    static void Products()
    {
        MDShopManager shop = Scenes.Get<MDShopManager>();
        foreach (FieldInfo f in Items) f.SetValue(shop, CodeId(f.Name.Substring(5)) ?? f.Name);
        shop.allProductInfos = Items.Select(f => new MDShopManager.tagProductInfo {
            identifier = (string)f.GetValue(shop), productName = f.Name, soulProductId = "billing." + f.Name, price = 1f }).ToArray();
        Scenes.Get<MDTuneManager>().lstTuneInfo = new[] { new MDTuneManager.tagTuneInfo {
            tuneType = TUNE_TYPE.Power1, tuneName = "Power1", maxCount = 2, diamondPrice = 50 } };
        Scenes.Get<MDStrategyManager>().stragegyList = Enum.GetValues(typeof(MDStrategy.Strategy_Type)).Cast<MDStrategy.Strategy_Type>()
            .Select(t => new MDStrategyManager.StrategyInfo { strategyType = t, strategyName = t.ToString() }).ToList();
    }

    /// <summary>The top-bar shop window: a diamond product and a rune product, each a product button.</summary>
    static void ShopWindow()
    {
        GameObject window = Scenes.Prefab("Window_" + W.Shop);
        window.AddComponent<TweenScale>().enabled = false;
        var shop = window.GetComponent<MDUIControlShop>();
        shop.shopGeneral = new GameObject("shopGeneral");
        shop.shopGeneral.transform.parent = window.transform;
        shop.products = new[] { ("Diamonds", "item_Diamond300", 0f), ("Rune", null, 50f) }.Select(p => {
            var go = new GameObject(p.Item1);
            go.transform.parent = shop.shopGeneral.transform;
            foreach (string label in new[] { "UILabelName", "UILabelPrice" })
                new GameObject(label).AddComponent<UILabel>().transform.parent = go.transform;
            var product = go.AddComponent<MDAppProduct>();
            product.productPrice = p.Item3;
            product.pruductInfos = new[] { new MDAppProduct.tagProductInfo {
                productIdentifier = p.Item2 != null ? Item(p.Item2) : CodeId("Rune_" + TUNE_TYPE.Power1), productName = p.Item1 } };
            return product; }).ToArray();
    }

    /// <summary>In-level content: the hero and its robot form (the level creates them), a soldier in the
    /// loadout with its build slot, and the fire-skill button.</summary>
    static void Level()
    {
        foreach (ACTOR_TYPE type in new[] { ACTOR_TYPE.Hero, ACTOR_TYPE.Hero_Robot })
        {
            Scenes.AddActor(type, ITEM_TYPE.None, type.ToString());
            GameObject hero = Scenes.AddPrefab(type.ToString(), typeof(MDActor), typeof(MDActorState), typeof(MDActorProperty), typeof(MDHero));
            if (type == ACTOR_TYPE.Hero_Robot) hero.AddComponent<MDHeroRobotAI>();
            MDActor actor = hero.GetComponent<MDActor>();
            actor.actorProperty = hero.GetComponent<MDActorProperty>();
            actor.actorProperty.actorType = type;
            actor.actorState = hero.GetComponent<MDActorState>();
            new GameObject("Actor").transform.parent = hero.transform;
            var bones = new GameObject("Bones");
            bones.transform.parent = hero.transform;
            new GameObject("HeroPrivot").transform.parent = bones.transform;
            MDHero h = hero.GetComponent<MDHero>();
            h.heroActor = actor;
            h.weapon = hero.AddComponent<MDWeapon>();
            h.weapon.energyTime = 1f;
            actor.boneAnimation = h.boneAnimation = bones.AddComponent<SmoothMoves.BoneAnimation>();
        }
        Scenes.Get<MDWeaponManager>().weaponInfos = new[] { new MDWeapon.tagWeaponInfo { weaponName = "" } };
        Scenes.AddActor(ACTOR_TYPE.Knift, ITEM_TYPE.Soldier, "Knift");
        Scenes.AddPrefab("Knift", typeof(MDActorProperty)).GetComponent<MDActorProperty>().buildCostList =
            new[] { new MDActorProperty.tagMoneyGradeInfo { grade = 0, money = 100 } };
        GameObject slot = Scenes.Add("UI Root/uiControlScene/Slot", typeof(MDActorUIItemSlot));
        foreach (string part in new[] { "Icon", "Caption", "Tune", "Tune/Icon2", "moneyIcon" })
            Scenes.Add("UI Root/uiControlScene/Slot/" + part, part == "Caption" ? typeof(UILabel) : typeof(UISprite));
        GameObject fire = Scenes.Add("UI Root/uiControlScene/Fire", typeof(MDUIStrategyBtn));
        fire.GetComponent<MDUIStrategyBtn>().strategyType = MDStrategy.Strategy_Type.Fire;
        Scenes.Add("UI Root/uiControlScene/Fire/Lock");
        Scenes.Add("UI Root/uiControlScene/Fire/Sprite", typeof(UISprite));
        MDUIControlScene scene = Scenes.Get<MDUIControlScene>();
        scene.SlotList = new[] { slot.GetComponent<MDActorUIItemSlot>() };
        scene.StrategyObjects = new[] { fire.GetComponent<MDUIStrategyBtn>() };
        foreach (string p in new[] { "player", "debugPlayer" }) Scenes.Get<MDPlayer>(p).maxItemCount = 4;
        scene.labelScore = Scenes.Add("UI Root/uiControlScene/Score/labelScore", typeof(UILabel)).GetComponent<UILabel>();
        Scenes.Get<MDStrategyItemManager>().strategyItemInfos = Enum.GetValues(typeof(MDStrategyItemManager.StrategyItemType))
            .Cast<MDStrategyItemManager.StrategyItemType>().Select(t => new MDStrategyItemManager.tagStrategyItemInfo {
                type = t, grade = 1, value1Base = 10, value2Base = 100, DiamondBase = 10 }).ToArray();
    }

    /// <summary>Plays the free level from the level screen: its OK button, then the start of actor select.</summary>
    static MDLevel Play()
    {
        MDGameManager gm = Scenes.GameManager;
        MDLevel level = MDHelper.GetLevelManager().arrLevelBig[0].levels[0];
        foreach (MDUIAlarm alarm in All<MDUIAlarm>()) alarm.gameObject.AddComponent<TweenPosition>().enabled = false;
        MDHelper.GetUIManager().uiControlScene.tipContent.gameObject.AddComponent<MDAutoControl>();
        foreach (MDHeroProp prop in All<MDHeroProp>()) prop.aimLine.AddComponent<MeshRenderer>().material = new Material();
        foreach (MDUIReadyControl ready in All<MDUIReadyControl>()) ready.tweenGo.gameObject.AddComponent<UISlicedSprite>();
        MDUIControlLevelInfo info = MDHelper.GetUIManager().uiControlLevel.uiControlLevelInfo;
        Player.SelectActor(ITEM_TYPE.Soldier, ACTOR_TYPE.Knift, true);
        info.SetLevel(level);
        Press(info, "OnOK");
        Assert.True(Scenes.RunUntil(() => gm.GameState == MDGameManager.GAME_STATE.actor_Select), Scenes.State());
        gm.GameState = MDGameManager.GAME_STATE.game;
        Engine.Step();
        return level;
    }

    /// <summary>The lotto window: seven prizes (the first draw takes the 6th or 7th, both 30 diamonds) on three cards.</summary>
    static void Lotto()
    {
        GameObject window = Scenes.Prefab("Window_" + W.Lotto);
        var lotto = window.GetComponent<MDUIControlLotto>();
        lotto.lottoItemInfos = Enumerable.Range(0, 7).Select(i => new MDUIControlLotto.LottoItemInfo {
            type = i < 5 ? MDUIControlLotto.LOTTO_ITEM_TYPE.Coin : MDUIControlLotto.LOTTO_ITEM_TYPE.Diamond,
            count = i < 5 ? 1000 * (i + 1) : 30, weight = 10 }).ToArray();
        MDUILottoItem Card(string path)
        {
            var go = new GameObject(path.Split('/').Last());
            Transform parent = window.transform;
            foreach (string part in path.Split('/').Reverse().Skip(1).Reverse())
                parent = parent.Find(part) ?? new GameObject(part) { transform = { parent = parent } }.transform;
            go.transform.parent = parent;
            var back = new GameObject("UISlicedSprite");
            back.transform.parent = go.transform;
            back.AddComponent<UISlicedSprite>();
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

    static IEnumerable<T> All<T>() where T : Component => Engine.AllGameObjects().Select(g => g.GetComponent<T>()).Where(c => c != null);

    static void Press(Component ui, string handler, GameObject sender = null)
    {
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
        Player.Diamonds = 25;
        int bullets = Player.robotBulletCount, money = Player.Money;
        Press(MDHelper.GetUIManager().uiControlScene, "OnShop");
        var shop = Window<MDUIControlSmallShop>(W.SmallShop);
        Assert.True(shop.gameObject.activeSelf);
        Assert.True(Scenes.GameManager.IsPause());

        Press(shop, "OnClickBuyBullet");
        Assert.Equal(bullets + 10, Player.robotBulletCount);
        Assert.Equal(15, Player.Diamonds);
        Press(shop, "OnClickBuyCoins");
        Press(shop, "OnClickBuyDiamonds");
        Assert.Equal(Soul("item_Diamond100"), GarrarioHelper.lastBoughtId);
        Assert.Equal(money, Player.Money);
        Assert.Equal(15, Player.Diamonds);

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

        Press(scene.SlotList[0], "OnClick");
        Assert.True(Window<MDUIControlSmallShop>(W.SmallMoneyShop).gameObject.activeSelf);
        Assert.True(Scenes.GameManager.IsPause());
        GarrarioHelper.AnswerPaid(Soul("item_Coin80000"));      // paid in play: the level's money too
        Assert.Equal(80000, level.GetCurrentMoney());
        Press(Window<MDUIControlSmallShop>(W.SmallMoneyShop), "OnClose");

        MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire).costDiamond = 5;
        Player.Diamonds = 0;
        Press(scene, "OnStrategyFire");
        Assert.True(Window<MDUIControlSmallShop>(W.SmallDiamondShop).gameObject.activeSelf);
        Assert.True(Scenes.GameManager.IsPause());
        Press(Window<MDUIControlSmallShop>(W.SmallDiamondShop), "OnClose");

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
        level.starConditions = Enumerable.Range(1, 3).Select(i => new MDLevel.tagStarCondition { starCount = i }).ToArray();
        Play();
        int diamonds = Player.Diamonds;
        MDUIControlLotto lotto = null;
        Assert.True(Scenes.RunUntil(() => (lotto = Window<MDUIControlLotto>(W.Lotto)) != null && lotto.gameObject.activeSelf, 1200), Scenes.State());
        Press(lotto, "OnLotto", lotto.lottoItemObjects[1].gameObject);
        Press(lotto, "OnClose");
        Assert.Equal(diamonds + 30, Player.Diamonds);
        Assert.False(lotto.gameObject.activeSelf);
        Assert.False(Player.CanShowLotto());
    }

    [Fact]
    public void ShopFromTheTopBarSwitchesTabsSellsARuneForDiamondsAndAStoreProductOnlyWhenPaid()
    {
        GameStart.ToLevelScreen(null, Products, ShopWindow);
        Player.Diamonds = 120;
        Press(MDHelper.GetUIManager().uiControlBase, "OnShop");
        var shop = Window<MDUIControlShop>(W.Shop);
        Assert.True(shop.gameObject.activeSelf);
        Press(shop, "OnTabRune");
        Assert.True(shop.shopRune.activeSelf);
        Assert.False(shop.shopGeneral.activeSelf);

        Press(shop, "OnClickBuyProduct", shop.products[1].gameObject);
        Assert.Equal(1, MDHelper.GetTuneManager().GetTuneInfo(TUNE_TYPE.Power1).gotCount);
        Assert.Equal(70, Player.Diamonds);

        Press(shop, "OnTabGeneral");
        Assert.True(shop.shopGeneral.activeSelf);
        Press(shop, "OnClickBuyProduct", shop.products[0].gameObject);
        Assert.Equal(Soul("item_Diamond300"), GarrarioHelper.lastBoughtId);
        Assert.Equal(70, Player.Diamonds);
        GarrarioHelper.AnswerPaid(Soul("item_Diamond300"));
        Assert.Equal(370, Player.Diamonds);
    }
}
