/*
 * Checks the train and upgrade windows for soldiers, machines, weapons, skills and runes, and the
 * level screen's unlock pop-ups. Tests press window buttons and read the player's wallet, the info
 * entries and the message boxes. Each test passes setup actions to GameStart.ToLevelScreen, which
 * build content through the Train helper: actor entries and prefabs, list buttons, and window
 * buttons wired with UIButtonMessage. Train.Press sends OnClick straight to a child and steps one
 * frame, so each assertion after it sees the handler's effect. Tests that quit and reload keep
 * their content action so the reloaded scene is built the same way before the save is applied.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using W = MDUIManager.WINDOW_TYPE;

/// <summary>Train and upgrade and the unlock pop-ups.</summary>
public class TrainTests : IDisposable
{
    /// <summary>
    /// GameStart.Errors is static and shared by all tests, so it is emptied before each test and
    /// must still be empty when the test ends.
    /// </summary>
    public TrainTests() => GameStart.Errors.Clear();
    public void Dispose() => Assert.Empty(GameStart.Errors);     // no handler on the way threw

    /// <summary>
    /// Navigation buttons of the base screen; each test that uses one wires it to send its
    /// On...List message to MDUIControlBase.
    /// </summary>
    const string SoldierButton = "UI Root/uiControlBase/Anchor-LeftBottom/Navigate/RadioRoot/Button - Soldier";
    const string MachineButton = "UI Root/uiControlBase/Anchor-LeftBottom/Navigate/RadioRoot/Button - Machine";
    const string SkillButton = "UI Root/uiControlBase/Anchor-LeftBottom/Navigate/RadioRoot/Button - Skill";

    /// <summary>
    /// Read through MDHelper on each use, so these follow the current scene after a reload. The
    /// message box carries plain notices; in these tests the confirm box carries offers whose OK
    /// opens the shop.
    /// </summary>
    static MDUIControlMessageBox Message => MDHelper.GetUIManager().uiControlMessageBox;
    static MDUIComfirmBox Confirm => MDHelper.GetUIManager().uiControlComfirmBox;
    static MDActorInfoManager.ActorInfo Info(ACTOR_TYPE type) => MDHelper.GetActorInfoManager().GetActorInfo(type);

    /// <summary>Knift (playable from the start) and the wood target the train window previews it against,
    /// the top bar's soldier button and the list's Knift button, the train window's buttons.</summary>
    static void Soldiers()
    {
        // Wood is added with no item type, only as the preview target. ListButton leaves the
        // selection to its caller, so actorType is set on the returned button.
        Train.Actor(ACTOR_TYPE.Knift, ITEM_TYPE.Soldier);
        Train.Actor(ACTOR_TYPE.Wood, ITEM_TYPE.None);
        Train.ListButton("SoldierList", ACTOR_TYPE.Knift.ToString(), ITEM_TYPE.Soldier).actorType = ACTOR_TYPE.Knift;
        Scenes.Button(SoldierButton, "OnSoldierList", Scenes.Get<MDUIControlBase>().gameObject);
        // The window reads btnTank for the Tank/Tank_Plus switch, so the field is pointed at the
        // child WindowButtons made for OnTank.
        GameObject window = Train.WindowButtons(W.ActorTrain, "OnTrain1", "OnTrain2", "OnUnlock", "OnTank");
        window.GetComponent<MDUIControlActorTrain>().btnTank = window.transform.Find("btnTank").gameObject;
    }

    [Fact]
    public void SoldierListOpensTrainWindowWhereCoinsOrDiamondsBuyOneLevelAtTheShownPrice()
    {
        // Wallet runs after Soldiers, so 1000 coins and 50 diamonds are the starting balance.
        GameStart.ToLevelScreen(null, Soldiers, () => Train.Wallet(1000, 50));
        Assert.True(Scenes.Click(SoldierButton));
        Assert.True(Scenes.Click("UI Root/uiControlActorList/SoldierList/Knift"));
        MDUIControlActorTrain window = Train.Window<MDUIControlActorTrain>();
        Assert.True(window.gameObject.activeSelf);

        // The price is read from the window's label rather than computed, so the test checks that
        // the shown price is what gets charged. By Train.Actor's price lists, from level 1 that is
        // 100 coins, then 20 diamonds from level 2.
        int price = int.Parse(window.labelTrain.text);
        Train.Press(window, "btnTrain1");
        Assert.Equal(2, Info(ACTOR_TYPE.Knift).level);
        Assert.Equal(1000 - price, MDHelper.GetPlayer().Money);

        int diamondPrice = int.Parse(window.labelUpgradeDiamondCost.text);
        Train.Press(window, "btnTrain2");
        Assert.Equal(3, Info(ACTOR_TYPE.Knift).level);
        Assert.Equal(50 - diamondPrice, MDHelper.GetPlayer().Diamonds);
        // The diamond purchase is also reported to the analytics stub as a GA.Buy call whose third
        // argument equals the price.
        Assert.Contains(Umeng.GA.calls, c => c.name == "GA.Buy" && (double)c.args[2] == diamondPrice);
    }

    [Fact]
    public void UpgradeIsRefusedBelowTheStarsAtTheCapAndWithoutCoinsOrDiamonds()
    {
        // Starts with an empty wallet; the test then sets levels and money directly on the live
        // info entry and player between presses.
        GameStart.ToLevelScreen(null, Soldiers, () => Train.Wallet(0, 0));
        MDHelper.GetUIManager().ShowActorTrain(ACTOR_TYPE.Knift);
        MDUIControlActorTrain window = Train.Window<MDUIControlActorTrain>();
        MDActorInfoManager.ActorInfo knift = Info(ACTOR_TYPE.Knift);

        knift.level = 29;     // level 30 needs 50 stars
        MDHelper.GetPlayer().Money = 100000;
        Train.Press(window, "btnTrain1");
        Assert.Equal(29, knift.level);
        Assert.True(Message.gameObject.activeSelf);
        // The star notice formats the required stars and the target level into
        // Upgrade_Actor_Star_Tip, here 50 and 30.
        Assert.Equal(string.Format(MDHelper.LoadString("Upgrade_Actor_Star_Tip"), 50, 30), Message.labelContent.text);

        // At the cap the level stays and the notice switches to the full tip.
        knift.level = MDPlayer.Actor_Grade_Max;
        Train.Press(window, "btnTrain1");
        Assert.Equal(MDPlayer.Actor_Grade_Max, knift.level);
        Assert.Equal(MDHelper.LoadString("Upgrade_Full_Tip"), Message.labelContent.text);

        // Back at level 1 with no coins and no diamonds, both buttons fail into the confirm box
        // instead of the message box, and the level stays 1.
        knift.level = 1;
        MDHelper.GetPlayer().Money = 0;
        Train.Press(window, "btnTrain1");
        Assert.Equal(MDHelper.LoadString("Upgrade_Need_Coin_Tip"), Confirm.labelContent.text);
        Train.Press(window, "btnTrain2");
        Assert.Equal(MDHelper.LoadString("Upgrade_Need_Diamond_Tip"), Confirm.labelContent.text);
        Assert.Equal(1, knift.level);
        Assert.True(Scenes.Click("UI Root/uiControlComfirmBox/Button - OK"));     // the offer opens the shop
        Assert.True(Train.Window<MDUIControlShop>().gameObject.activeSelf);
    }

    [Fact]
    public void LockedActorUnlocksWithDiamondsOnly()
    {
        // Train.Entry sets Fat's 60-diamond unlock price in both actor managers, against a wallet
        // of 40 diamonds, and the locked Fat shows its unlock panel.
        GameStart.ToLevelScreen(null, Soldiers, () => Train.Wallet(1000, 40), () =>
        {
            Train.Actor(ACTOR_TYPE.Fat, ITEM_TYPE.Soldier);
            Train.Entry(ACTOR_TYPE.Fat, i => i.unlockRemandDiamond = 60);
        });
        MDHelper.GetUIManager().ShowActorTrain(ACTOR_TYPE.Fat);
        MDUIControlActorTrain window = Train.Window<MDUIControlActorTrain>();
        Assert.True(window.unlockObj.activeSelf);
        Assert.Equal("60", window.labelUnlockDiamondCost.text);

        // The 1000 coins do not count: the unlock is refused with the diamond offer and the coins
        // stay untouched.
        Train.Press(window, "btnUnlock");
        Assert.True(Info(ACTOR_TYPE.Fat).locked);
        Assert.Equal(MDHelper.LoadString("Upgrade_Need_Diamond_Tip"), Confirm.labelContent.text);
        Assert.Equal(1000, MDHelper.GetPlayer().Money);

        // With 70 diamonds the unlock takes exactly 60, leaving 10. It sets level 1 and hides the
        // unlock panel.
        MDHelper.GetPlayer().Diamonds = 70;
        Train.Press(window, "btnUnlock");
        Assert.False(Info(ACTOR_TYPE.Fat).locked);
        Assert.Equal(1, Info(ACTOR_TYPE.Fat).level);
        Assert.Equal(10, MDHelper.GetPlayer().Diamonds);
        Assert.False(window.unlockObj.activeSelf);
    }

    [Fact]
    public void WeaponsAndSkillsUpgradeFromTheSkillListUpToTheirCap()
    {
        // Weapons and skills share the SkillList and the SkillTrain window; btnBuy1 spends coins
        // and btnBuy2 spends diamonds.
        GameStart.ToLevelScreen(null, () => Train.Wallet(1000, 40), () =>
        {
            Scenes.Get<MDWeaponManager>().weaponInfos = new[] { Train.Weapon(MDWeapon.WEAPON_TYPE.Gun2) };
            Scenes.Get<MDStrategyManager>().stragegyList.Add(Train.Skill(MDStrategy.Strategy_Type.Fire));
            Train.ListButton("SkillList", "Gun2", ITEM_TYPE.Waepon).waeponType = MDWeapon.WEAPON_TYPE.Gun2;
            Train.ListButton("SkillList", "Fire", ITEM_TYPE.Strategy).strategyType = MDStrategy.Strategy_Type.Fire;
            Scenes.Button(SkillButton, "OnSkillList", Scenes.Get<MDUIControlBase>().gameObject);
            Train.WindowButtons(W.SkillTrain, "OnBuy1", "OnBuy2");
        });
        Assert.True(Scenes.Click(SkillButton));
        Assert.True(Scenes.Click("UI Root/uiControlActorList/SkillList/Gun2"));
        MDUIControlSkillTrain window = Train.Window<MDUIControlSkillTrain>();
        MDWeapon.tagWeaponInfo gun = MDHelper.GetWeaponManager().GetWeaponInfo(MDWeapon.WEAPON_TYPE.Gun2);
        MDPlayer player = MDHelper.GetPlayer();

        Train.Press(window, "btnBuy2");                      // locked: diamonds unlock it at grade 1
        Assert.False(gun.locked);
        Assert.Equal(1, gun.grade);
        Assert.Equal(10, player.Diamonds);
        // Trace with Train.Weapon's table: the unlock took its 30 diamonds (40 down to 10), and
        // the coin price shown for grade 2 is then checked against the coins spent.
        int price = int.Parse(window.labelMoney.text);
        Train.Press(window, "btnBuy1");
        Assert.Equal(2, gun.grade);
        Assert.Equal(1000 - price, player.Money);
        Train.Press(window, "btnBuy1");                      // grade 3 needs 10 stars
        Assert.Equal(2, gun.grade);
        Assert.Equal(MDHelper.LoadString("Upgrade_Weapon_Star_Tip"), Message.labelContent.text);
        // Ten stars meet grade 3's requireStars. A further press, past the table's three grades,
        // gives the full notice.
        player.Stars = 10;
        Train.Press(window, "btnBuy1");
        Assert.Equal(3, gun.grade);
        Train.Press(window, "btnBuy1");
        Assert.Equal(3, gun.grade);
        Assert.Equal(MDHelper.LoadString("Upgrade_Full_Tip"), Message.labelContent.text);

        // Clicking Fire reuses the same window for the skill, and its price is read again from the
        // label.
        Assert.True(Scenes.Click("UI Root/uiControlActorList/SkillList/Fire"));
        MDStrategyManager.StrategyInfo fire = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire);
        int money = player.Money;
        price = int.Parse(window.labelMoney.text);
        Train.Press(window, "btnBuy1");                      // a bought level also unlocks a skill, with 2 charges
        Assert.False(fire.locked);
        Assert.Equal(1, fire.level);
        Assert.Equal(2, fire.currentCount);
        Assert.Equal(money - price, player.Money);
        // With no coins the next skill level is refused into the confirm box's coin offer, and the
        // level stays 1.
        player.Money = 0;
        Train.Press(window, "btnBuy1");
        Assert.Equal(1, fire.level);
        Assert.Equal(MDHelper.LoadString("Upgrade_Need_Coin_Tip"), Confirm.labelContent.text);
    }

    [Fact]
    public void RuneAttachesToOneActorAtItsLevelDetachesAndIsKeptInTheSave()
    {
        // The content is kept in a variable so the reload after Quit rebuilds the same scene
        // before the save is applied.
        Action content = () =>
        {
            Soldiers();
            Train.Wallet(1000, 0);
            Train.Actor(ACTOR_TYPE.Fat, ITEM_TYPE.Soldier);
            // One copy of Power1 (gotCount 1, maxCount 3) that needs actor level 2. The window
            // gets one rune slot for it and a Detach slot whose type is None.
            Scenes.Get<MDTuneManager>().lstTuneInfo = new[] { Train.Rune(TUNE_TYPE.Power1, 1) };
            Scenes.Get<MDTuneManager>().lstTuneInfo[0].requirActorLevel = 2;
            GameObject window = Scenes.Prefab("Window_" + W.ActorTrain);
            window.GetComponent<MDUIControlActorTrain>().tuneObjects = new[] { Train.RuneSlot(window, "Rune0", TUNE_TYPE.Power1) };
            Train.RuneSlot(window, "Detach", TUNE_TYPE.None);
        };
        GameStart.ToLevelScreen(null, content);
        string data = Engine.persistentDataPath;
        MDUIManager ui = MDHelper.GetUIManager();
        MDTuneManager.tagTuneInfo rune = MDHelper.GetTuneManager().GetTuneInfo(TUNE_TYPE.Power1);
        ui.ShowActorTrain(ACTOR_TYPE.Knift);
        MDUIControlActorTrain window = Train.Window<MDUIControlActorTrain>();
        Assert.True(window.tuneListObject.activeSelf);

        Train.Press(window, "Rune0");                        // Knift is level 1, the rune needs 2
        Assert.Equal(TUNE_TYPE.None, Info(ACTOR_TYPE.Knift).tuneType);
        Assert.Equal(MDHelper.LoadString("Attach_Rune_Grade_Tip"), Message.labelContent.text);
        // One coin upgrade takes Knift to level 2, after which the attach succeeds. The rune's
        // attachTypeList then names Knift, and the slot caption reads 0/1.
        Train.Press(window, "btnTrain1");
        Train.Press(window, "Rune0");
        Assert.Equal(TUNE_TYPE.Power1, Info(ACTOR_TYPE.Knift).tuneType);
        Assert.Equal(new[] { ACTOR_TYPE.Knift }, rune.attachTypeList);
        Assert.Equal("0/1", window.tuneObjects[0].transform.Find("Caption").GetComponent<UILabel>().text);
        Assert.True(window.tuneInfoObject.activeSelf);

        // Fat is unlocked at level 5, above the rune's requirement, so the refusal that follows
        // comes from the copy count and not from the level.
        Info(ACTOR_TYPE.Fat).locked = false;
        Info(ACTOR_TYPE.Fat).level = 5;
        ui.ShowActorTrain(ACTOR_TYPE.Fat);                  // the one copy is taken
        Train.Press(window, "Rune0");
        Assert.Equal(TUNE_TYPE.None, Info(ACTOR_TYPE.Fat).tuneType);
        Assert.Equal(MDHelper.LoadString("Attach_Rune_NotEnough"), Message.labelContent.text);

        // Quit saves and the reload restores the attachment. The rune info is fetched again from
        // the reloaded manager, not through the old reference.
        Assert.True(Scenes.Quit());
        GameStart.ToLevelScreen(data, content);
        Assert.Equal(TUNE_TYPE.Power1, Info(ACTOR_TYPE.Knift).tuneType);
        rune = MDHelper.GetTuneManager().GetTuneInfo(TUNE_TYPE.Power1);
        Assert.Equal(new[] { ACTOR_TYPE.Knift }, rune.attachTypeList);
        MDHelper.GetUIManager().ShowActorTrain(ACTOR_TYPE.Knift);
        window = Train.Window<MDUIControlActorTrain>();
        // Pressing Detach, whose type is None, clears Knift's rune, empties the attach list and
        // hides the rune info panel.
        Train.Press(window, "Detach");
        Assert.Equal(TUNE_TYPE.None, Info(ACTOR_TYPE.Knift).tuneType);
        Assert.Empty(rune.attachTypeList);
        Assert.False(window.tuneInfoObject.activeSelf);
    }

    [Fact]
    public void MachineListTankOpensTheTankInUseWhoseButtonSwitchesTankAndTankPlusAndTheChoiceIsSaved()
    {
        Action content = () =>
        {
            Soldiers();
            Train.Actor(ACTOR_TYPE.Tank, ITEM_TYPE.Machine);
            Train.Actor(ACTOR_TYPE.Tank_Plus, ITEM_TYPE.Machine);
            Train.ListButton("MachineList", "Tank", ITEM_TYPE.Machine).actorType = ACTOR_TYPE.Tank;
            Scenes.Button(MachineButton, "OnMachineList", Scenes.Get<MDUIControlBase>().gameObject);
        };
        GameStart.ToLevelScreen(null, content);
        string data = Engine.persistentDataPath;
        MDActorInfoManager actors = MDHelper.GetActorInfoManager();
        Assert.True(Scenes.Click(MachineButton));
        Assert.True(Scenes.Click("UI Root/uiControlActorList/MachineList/Tank"));
        MDUIControlActorTrain window = Train.Window<MDUIControlActorTrain>();
        Assert.False(window.btnTank.activeSelf);             // Tank_Plus still locked

        Assert.True(actors.BuyTankPlus());                   // what the shop's TankPlus product does
        // The list and the window are opened again so the window refreshes with Tank_Plus now
        // owned; the button's label offers the other tank.
        Assert.True(Scenes.Click(MachineButton));
        Assert.True(Scenes.Click("UI Root/uiControlActorList/MachineList/Tank"));
        UILabel label = window.btnTank.transform.Find("Animation/Label").GetComponent<UILabel>();
        Assert.True(window.btnTank.activeSelf);
        Assert.Equal(MDHelper.LoadString("Use Tank"), label.text);     // Tank_Plus shown

        // Each press toggles useTankPlus and the label, and GetTankType follows the flag. The
        // second press leaves Tank_Plus chosen, which the reload must restore.
        Train.Press(window, "btnTank");
        Assert.False(actors.useTankPlus);
        Assert.Equal(ACTOR_TYPE.Tank, actors.GetTankType());
        Assert.Equal(MDHelper.LoadString("Use Tank Plus"), label.text);
        Train.Press(window, "btnTank");
        Assert.True(actors.useTankPlus);

        Assert.True(Scenes.Quit());
        GameStart.ToMenu(data, content);
        Assert.Equal(ACTOR_TYPE.Tank_Plus, MDHelper.GetActorInfoManager().GetTankType());
    }

    [Fact]
    public void LevelScreenShowsEachUnlockByStarsOnceAndTheUnlocksAreSaved()
    {
        Action content = () =>
        {
            Train.Wallet(0, 0);
            // Ten stars meet Fat's unlockRemandStar and Gun2's unlockStars but not Fire's 12, so
            // the first level-screen visit unlocks three items. The third, Power1, comes from an
            // award entry tied to level1.
            Scenes.Get<MDPlayer>("player").stars = 10;
            Train.Actor(ACTOR_TYPE.Fat, ITEM_TYPE.Soldier);
            Train.Entry(ACTOR_TYPE.Fat, i => { i.unlockRemandStar = 10; i.won = true; });
            Scenes.Get<MDWeaponManager>().weaponInfos = new[] { Train.Weapon(MDWeapon.WEAPON_TYPE.Gun2) };
            MDStrategyManager.StrategyInfo fire = Train.Skill(MDStrategy.Strategy_Type.Fire);
            fire.unlockStar = 12;
            Scenes.Get<MDStrategyManager>().stragegyList.Add(fire);
            MDTuneManager runes = Scenes.Get<MDTuneManager>();
            runes.lstTuneInfo = new[] { Train.Rune(TUNE_TYPE.Power1, 0) };
            runes.lstTuneAwardInfo = new[] { new MDTuneManager.tagTuneAwardInfo { awardId = "level1 rune", tuneType = TUNE_TYPE.Power1, unlockByLevelName = "level1" } };
            Scenes.Button("UI Root/uiControlUnlockTipWnd/Button - Close", "OnCloseUnlockItem", null);
        };
        GameStart.ToLevelScreen(null, content);
        string data = Engine.persistentDataPath;
        MDUIControlUnlockTipWnd tip = MDHelper.GetUIManager().uiControlUnlockTipWnd;
        var shown = new System.Collections.Generic.List<string>();
        // Each Close brings up the next queued unlock. The loop records every name and ends when a
        // Close leaves the pop-up hidden.
        while (tip.gameObject.activeSelf)
        {
            shown.Add(tip.actorName.text);
            Assert.True(Scenes.Click("UI Root/uiControlUnlockTipWnd/Button - Close"));
        }
        Assert.Equal(new[] { MDHelper.LoadString(MDHelper.GetActorTypeName(ACTOR_TYPE.Fat)), "Gun2", "Power1" }, shown);
        Assert.Equal(MDHelper.LoadString("Rune_Unlocked_Tip"), Confirm.labelContent.text);     // once, after the last

        // Unlocked items start at level or grade 1, and the rune's gotCount rises from 0 to 1.
        Assert.False(Info(ACTOR_TYPE.Fat).locked);
        Assert.Equal(1, Info(ACTOR_TYPE.Fat).level);
        Assert.Equal(1, MDHelper.GetWeaponManager().GetWeaponInfo(MDWeapon.WEAPON_TYPE.Gun2).grade);
        Assert.Equal(1, MDHelper.GetTuneManager().GetTuneInfo(TUNE_TYPE.Power1).gotCount);

        // Clearing skill_update and raising the stars to 12 makes Fire unlockable on the next
        // showing of the level screen.
        PreviewLabs.PlayerPrefs.SetBool("skill_update", false);        // the skill list was seen
        MDHelper.GetPlayer().stars = 12;
        MDHelper.GetUIManager().uiControlLevel.Show(true);  // the level screen again: the skill alone, with its badge
        Assert.Equal("Fire", tip.actorName.text);
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("skill_update"));
        Assert.False(MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire).locked);
        Assert.True(Scenes.Click("UI Root/uiControlUnlockTipWnd/Button - Close"));
        MDHelper.GetUIManager().uiControlLevel.Show(true);  // nothing new to show
        Assert.False(tip.gameObject.activeSelf);

        // After the reload no pop-up shows, because the unlocks come back from the save.
        Assert.True(Scenes.Quit());
        GameStart.ToLevelScreen(data, content);
        Assert.False(MDHelper.GetUIManager().uiControlUnlockTipWnd.gameObject.activeSelf);
        Assert.False(Info(ACTOR_TYPE.Fat).locked);
        Assert.False(MDHelper.GetWeaponManager().GetWeaponInfo(MDWeapon.WEAPON_TYPE.Gun2).locked);
        Assert.False(MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire).locked);
        Assert.Equal(1, MDHelper.GetTuneManager().GetTuneInfo(TUNE_TYPE.Power1).gotCount);
    }
}

/// <summary>Content the train, hero and honor tests make through the builder, and presses on window buttons.</summary>
static class Train
{
    /// <summary>
    /// Returns both the live and the debug actor info managers, so every entry edit is made in
    /// each. The array is built anew on each access.
    /// </summary>
    static MDActorInfoManager[] Managers =>
        new[] { Scenes.Get<MDActorInfoManager>("actorInfoManager"), Scenes.Get<MDActorInfoManager>("debugActorInfoManager") };

    /// <summary>An actor's info entry and its prefab: what the train window previews and the upgrade reads.
    /// The upgrade price from level L is 100*L coins or 10*L diamonds.</summary>
    public static MDActorProperty Actor(ACTOR_TYPE type, ITEM_TYPE item)
    {
        // Adds the info entry only when the live manager lacks one for this type.
        if (!Managers[0].actorInfoList.Any(i => i.actorType == type)) Scenes.AddActor(type, item);
        Entry(type, i => i.prefabName = type.ToString());
        GameObject p = Scenes.AddPrefab(type.ToString(), typeof(MDActor), typeof(MDActorProperty), typeof(MDActorState),
            typeof(MDActorAI), typeof(MDActorPreviewControl));
        // The child named Actor carries the BoneAnimation. The actor's component fields are
        // assigned by hand because the prefab is built from bare components.
        var bone = new GameObject("Actor");
        bone.transform.parent = p.transform;
        MDActor actor = p.GetComponent<MDActor>();
        actor.boneAnimation = bone.AddComponent<SmoothMoves.BoneAnimation>();
        actor.actorProperty = p.GetComponent<MDActorProperty>();
        actor.actorState = p.GetComponent<MDActorState>();
        actor.actorAI = p.GetComponent<MDActorAI>();
        MDActorProperty prop = actor.actorProperty;
        prop.actorType = type;
        prop.itemType = item;
        prop.moneyUpgradeList = Prices(100);
        prop.diamondUpgradeList = Prices(10);
        return prop;
    }

    /// <summary>
    /// One entry per grade from 0 to Actor_Grade_Max inclusive, priced perLevel times the grade:
    /// with 100, grade 0 costs 0 and grade 3 costs 300.
    /// </summary>
    static MDActorProperty.tagMoneyGradeInfo[] Prices(int perLevel) => Enumerable.Range(0, MDPlayer.Actor_Grade_Max + 1)
        .Select(l => new MDActorProperty.tagMoneyGradeInfo { grade = l, money = perLevel * l }).ToArray();

    /// <summary>Sets the actor's info entry in both actor managers.</summary>
    public static void Entry(ACTOR_TYPE type, Action<MDActorInfoManager.ActorInfo> set)
    {
        // Applies set to every matching entry in both managers; a manager without an entry for the
        // type is passed over.
        foreach (MDActorInfoManager m in Managers)
            foreach (MDActorInfoManager.ActorInfo i in m.actorInfoList.Where(i => i.actorType == type)) set(i);
    }

    /// <summary>A locked weapon: 10 stars or 30 diamonds unlock it; three grades at 100*g coins or 10*g
    /// diamonds, the third needing 10 stars.</summary>
    public static MDWeapon.tagWeaponInfo Weapon(MDWeapon.WEAPON_TYPE type) => new MDWeapon.tagWeaponInfo
    {
        weaponType = type, weaponName = type.ToString(), icon = "", description = "", locked = true, unlockStars = 10,
        unlockDaimond = 30, upgradeInfo = new[] { 1, 2, 3 }.Select(g => new MDWeapon.tagWeaponUpgradeInfo
            { grade = g, money = 100 * g, daimond = 10 * g, requireStars = g == 3 ? 10 : 0 }).ToArray()
    };

    /// <summary>A locked skill of three levels that 10 stars unlock, 50*l coins or 5*l diamonds a level.</summary>
    public static MDStrategyManager.StrategyInfo Skill(MDStrategy.Strategy_Type type) => new MDStrategyManager.StrategyInfo
    {
        strategyType = type, strategyName = type.ToString(), spriteName = "", description = "", locked = true,
        unlockStar = 10, levelMax = 3, moneyBase = 50, moneyAdd = 50, daimondBase = 5, daimondAdd = 5
    };

    /// <summary>
    /// A rune info entry owning got copies, with room for three, named after its type.
    /// </summary>
    public static MDTuneManager.tagTuneInfo Rune(TUNE_TYPE type, int got) => new MDTuneManager.tagTuneInfo
        { tuneType = type, tuneName = type.ToString(), icon = "", tip = "", description = "", gotCount = got, maxCount = 3 };

    /// <summary>A rune slot of the train window: a button that sends OnTuneClick with itself.</summary>
    public static GameObject RuneSlot(GameObject window, string name, TUNE_TYPE type)
    {
        // The slot sends OnTuneClick to the window and carries an MDTuneItemInfo with its type.
        // The Icon and Caption children give it a sprite and a label.
        GameObject slot = Child(window, name, "OnTuneClick", window);
        slot.AddComponent<MDTuneItemInfo>().type = type;
        Child(slot, "Icon", null, null).AddComponent<UISprite>();
        Child(slot, "Caption", null, null).AddComponent<UILabel>();
        return slot;
    }

    /// <summary>A button of the actor list (SoldierList, MachineList or SkillList); the caller sets what it selects.</summary>
    public static MDUIButtonActorSelect ListButton(string list, string name, ITEM_TYPE item)
    {
        // The list name must match a field of MDUIControlActorList exactly; otherwise GetField
        // returns null and the SetValue call throws.
        MDUIControlActorList actorList = Scenes.Get<MDUIControlActorList>();
        string path = "UI Root/uiControlActorList/" + list;
        typeof(MDUIControlActorList).GetField(list).SetValue(actorList, Scenes.Add(path));
        path += "/" + name;
        var b = Scenes.Add(path, typeof(MDUIButtonActorSelect)).GetComponent<MDUIButtonActorSelect>();
        Scenes.Add(path + "/Icon", typeof(UISprite));
        Scenes.Add(path + "/Caption", typeof(UILabel));
        Scenes.Add(path + "/Background", typeof(UISlicedSprite));
        Scenes.Add(path + "/Tune/Icon2", typeof(UISprite));
        // The button's clicks go to the actor list object.
        b.receiveObject = actorList.gameObject;
        b.clickIgnoreLocked = true;     // locked items open their window, which offers the unlock
        b.itemType = item;
        // The button is appended to the array matching its list; any name other than SoldierList
        // or MachineList goes to the skill array.
        if (list == "SoldierList") actorList.soldierActors = Scenes.Append(actorList.soldierActors, b);
        else if (list == "MachineList") actorList.machineActors = Scenes.Append(actorList.machineActors, b);
        else actorList.skillActors = Scenes.Append(actorList.skillActors, b);
        return b;
    }

    /// <summary>The player's coins and diamonds as the scene starts them.</summary>
    public static void Wallet(int money, int diamonds)
    {
        MDPlayer player = Scenes.Get<MDPlayer>("player");
        player.money = money;
        player.diamonds = diamonds;
    }

    /// <summary>The window prefab's buttons ("btn" + the function without "On") that each send their function
    /// to the window (the scene gives it its opening tween).</summary>
    public static GameObject WindowButtons(W type, params string[] functions)
    {
        // Each function name loses its first two characters, so OnTrain1 makes a button btnTrain1
        // that sends OnTrain1 to the window; names must therefore start with On.
        GameObject window = Scenes.Prefab("Window_" + type);
        foreach (string f in functions) Child(window, "btn" + f.Substring(2), f, window);
        return window;
    }

    /// <summary>A child object; with a function, a button that sends it to target.</summary>
    public static GameObject Child(GameObject parent, string name, string function, GameObject target)
    {
        // Without a function the child is a plain object; with one it gets a UIButtonMessage
        // sending that function to target.
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        if (function == null) return go;
        var b = go.AddComponent<UIButtonMessage>();
        b.functionName = function;
        b.target = target;
        return go;
    }

    /// <summary>
    /// Returns the first component of type T on any object in the engine. First throws if none
    /// exists.
    /// </summary>
    public static T Window<T>() where T : Component =>
        Engine.AllGameObjects().Select(g => g.GetComponent<T>()).First(c => c != null);

    /// <summary>Clicks the window's child (as NGUI's camera sends OnClick), then runs a frame.</summary>
    public static void Press(Component window, string child)
    {
        // SendMessage calls OnClick on the child's components, here its UIButtonMessage, so the
        // press needs no camera hit test; the Step lets the next frame's updates run before the
        // test asserts.
        window.transform.Find(child).gameObject.SendMessage("OnClick");
        Engine.Step();
    }
}
