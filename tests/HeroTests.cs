/*
 * Checks the avatar window and the honor exchange reached from the level screen: choosing a hero
 * tab, buying a locked outfit with diamonds, wearing it, and exchanging diamonds for honors.
 * Heroes and the honor test's setup build the content before the level screen opens. The data path
 * is read before Scenes.Quit so that a second start from it can show what was saved. The
 * constructor and Dispose frame every test, so any error the game code logs makes that test fail.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using W = MDUIManager.WINDOW_TYPE;

/// <summary>Hero and outfit in the avatar window and the honor exchange.</summary>
public class HeroTests : IDisposable
{
    const string HeroButton = "UI Root/uiControlBase/Button - Hero";

    /// <summary>
    /// xUnit creates a new instance for each test, so clearing the errors here keeps one test's
    /// errors from failing the next.
    /// </summary>
    public HeroTests() => GameStart.Errors.Clear();
    public void Dispose() => Assert.Empty(GameStart.Errors);

    /// <summary>The two heroes' outfits (Default free, one locked for 20 diamonds each), the outfit item's
    /// buttons, the avatar window's hero tabs and the top bar's hero button.</summary>
    static void Heroes()
    {
        // 30 diamonds: one 20-diamond purchase leaves 10, which the first test checks.
        Train.Wallet(0, 30);
        MDActorInfoManager actors = Scenes.Get<MDActorInfoManager>("actorInfoManager");
        // Each hero's locked outfit gets its own name, so Item can find it by name on either tab.
        actors.heroMalePrefab = Outfits("HeroMale", "Red");
        actors.heroFemalePrefab = Outfits("HeroFemale", "Blue");

        GameObject item = Scenes.Prefab("UIAvatorSelectItem");
        item.GetComponent<UIButtonMessage>().functionName = "OnClickAvator";
        item.GetComponent<MDAvatorSelectInfo>().btnBuy = Train.Child(item, "Buy", "OnBuyAvator", null);

        GameObject window = Train.WindowButtons(W.Avator);
        MDUIControlAvator avator = window.GetComponent<MDUIControlAvator>();
        avator.checkBoxMale = Train.Child(window, "Tab - Male", "OnTabHero", window).AddComponent<UICheckbox>();
        avator.checkBoxFemale = Train.Child(window, "Tab - Female", "OnTabHero", window).AddComponent<UICheckbox>();
        Scenes.Get<MDUIControlBase>().objBtnHero = Scenes.Button(HeroButton, "OnHero", Scenes.Get<MDUIControlBase>().gameObject);
    }

    /// <summary>
    /// Builds a hero prefab with two outfits: Default, which is free and first, and the named one,
    /// which is locked and costs 20 diamonds. Both have empty bone info arrays.
    /// </summary>
    static GameObject Outfits(string hero, string locked)
    {
        GameObject prefab = Scenes.AddPrefab(hero, typeof(MDActorAvator));
        prefab.GetComponent<MDActorAvator>().avatorInfos = new[] {
            new MDActorAvator.tagAvatorInfo { avatorName = "Default", avatorBoneInfo = new MDActorAvator.tagAvatorBoneInfo[0] },
            new MDActorAvator.tagAvatorInfo { avatorName = locked, avatorBoneInfo = new MDActorAvator.tagAvatorBoneInfo[0], locked = true, costDiamand = 20 } };
        return prefab;
    }

    /// <summary>
    /// Walks the item list's children. Single throws when the outfit is missing or listed twice, so
    /// each lookup also checks that the item appears exactly once.
    /// </summary>
    static MDAvatorSelectInfo Item(MDUIControlAvator window, string outfit) =>
        Enumerable.Range(0, window.avatorListParent.transform.childCount)
            .Select(i => window.avatorListParent.transform.GetChild(i).GetComponent<MDAvatorSelectInfo>()).Single(i => i.avatorName == outfit);

    /// <summary>
    /// Sends OnClick as a button would, then steps one frame before the test reads the result.
    /// </summary>
    static void Click(Component c)
    {
        c.gameObject.SendMessage("OnClick");
        Engine.Step();
    }

    [Fact]
    public void HeroAndOutfitChosenAndBoughtInTheAvatarWindowAreKept()
    {
        GameStart.ToLevelScreen(null, Heroes);
        // The data path is kept so that the second ToLevelScreen reloads this run's save.
        string data = Engine.persistentDataPath;
        Assert.True(Scenes.Click(HeroButton));
        MDUIControlAvator window = Train.Window<MDUIControlAvator>();
        Assert.True(window.gameObject.activeSelf);
        Assert.True(window.checkBoxMale.isChecked);
        Assert.NotNull(Item(window, "Red"));

        Click(window.checkBoxFemale);
        Assert.Equal("Female", MDHelper.GetPlayer().GetHeroType());
        MDAvatorSelectInfo blue = Item(window, "Blue");
        Assert.True(blue.btnBuy.activeSelf);
        // Buying costs 20 of the 30 diamonds, which leaves 10, and the bought outfit hides its buy
        // button.
        Click(blue.btnBuy.transform);
        Assert.Equal(10, MDHelper.GetPlayer().Diamonds);
        Assert.False(blue.btnBuy.activeSelf);
        // Clicking the bought item wears it, and the top bar's hero button shows the same outfit.
        Click(blue);
        Assert.Equal("Blue", MDHelper.GetPlayer().GetAvatorType("Female"));
        Assert.Equal("Blue", Scenes.Get<MDUIControlBase>().objBtnHero.GetComponentInChildren<MDUIAvatorControl>().avatorName);

        Assert.True(Scenes.Quit());
        // After the restart, the hero type, the outfit, the diamonds and the checked Female tab
        // all come back from the save.
        GameStart.ToLevelScreen(data, Heroes);
        Assert.Equal("Female", MDHelper.GetPlayer().GetHeroType());
        Assert.Equal("Blue", MDHelper.GetPlayer().GetCurrentAvatorType());
        Assert.Equal(10, MDHelper.GetPlayer().Diamonds);
        Assert.True(Scenes.Click(HeroButton));
        Assert.True(Train.Window<MDUIControlAvator>().checkBoxFemale.isChecked);
    }

    [Fact]
    public void LockedOutfitIsOnlyPreviewedAndWithoutDiamondsTheBuyOffersTheShop()
    {
        // The third argument replaces the wallet with 10 diamonds, which is fewer than the
        // outfit's 20.
        GameStart.ToLevelScreen(null, Heroes, () => Train.Wallet(0, 10));
        Assert.True(Scenes.Click(HeroButton));
        MDUIControlAvator window = Train.Window<MDUIControlAvator>();
        MDAvatorSelectInfo red = Item(window, "Red");

        // Clicking a locked outfit only shows it in the preview; the saved outfit stays Default.
        Click(red);
        Assert.Equal("Default", MDHelper.GetPlayer().GetAvatorType("Male"));
        Assert.Equal("Red", window.heroPreviewParent.GetComponentInChildren<MDUIAvatorControl>().avatorName);

        // Buying without enough diamonds changes nothing and opens the confirm box with the unlock
        // tip; its OK leads to the shop.
        Click(red.btnBuy.transform);
        Assert.True(red.btnBuy.activeSelf);
        Assert.Equal(10, MDHelper.GetPlayer().Diamonds);
        MDUIComfirmBox confirm = MDHelper.GetUIManager().uiControlComfirmBox;
        Assert.Equal(MDHelper.LoadString("Unlock_Avator_Diamond_Tip"), confirm.labelContent.text);
        Assert.True(Scenes.Click("UI Root/uiControlComfirmBox/Button - OK"));
        Assert.True(Train.Window<MDUIControlShop>().gameObject.activeSelf);
    }

    [Fact]
    public void HonorWindowExchangesDiamondsForHonorsWhileTheyLast()
    {
        Action content = () =>
        {
            Train.Wallet(0, 30);
            GameObject window = Train.WindowButtons(W.Honor);
            MDUIHonorInfo offer = Train.Child(window, "Exchange", "OnExchange", window).AddComponent<MDUIHonorInfo>();
            // The offer trades 20 diamonds for 10 honors.
            offer.honorCount = 10;
            offer.costDiamond = 20;
        };
        GameStart.ToLevelScreen(null, content);
        string data = Engine.persistentDataPath;
        MDUIControlBase bar = MDHelper.GetUIManager().uiControlBase;
        Assert.False(bar.objHonor.activeSelf);               // hidden while IsVSPlayEnable() is false
        bar.gameObject.SendMessage("OnHonor");                          // what the bar's honor button sends
        MDUIControlHonor honor = Train.Window<MDUIControlHonor>();
        Assert.True(honor.gameObject.activeSelf);
        MDUIControlMessageBox message = MDHelper.GetUIManager().uiControlMessageBox;

        // The first press spends 20 of the 30 diamonds. The second finds only 10 left, fails, and
        // leaves both counts as they were.
        Train.Press(honor, "Exchange");
        Assert.Equal(10, MDHelper.GetPlayer().Honors);
        Assert.Equal(10, MDHelper.GetPlayer().Diamonds);
        Assert.Equal(MDHelper.LoadString("Exchange succeed"), message.labelContent.text);
        Train.Press(honor, "Exchange");
        Assert.Equal(10, MDHelper.GetPlayer().Honors);
        Assert.Equal(10, MDHelper.GetPlayer().Diamonds);
        Assert.Equal(MDHelper.LoadString("Exchange failed"), message.labelContent.text);

        Assert.True(Scenes.Quit());
        // Reloading to the menu from the same data still shows the 10 honors.
        GameStart.ToMenu(data, content);
        Assert.Equal(10, MDHelper.GetPlayer().Honors);
    }
}
