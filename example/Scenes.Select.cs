// Scene parts of the screens that choose and start a level: the level screen's chapter cards, level buttons and
// level info window; the actor select screen's tabs, slots, buttons and item buttons; the play screen's pause and
// double-speed controls and the parts the level start reads. Calls go in a Content callback.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    const string LevelUI = "UI Root/uiControlLevel", SelectUI = "UI Root/uiControlActorSelect";

    /// <summary>The level screen: a card per chapter listed so far (LevelBig/Card{i}, MDLevelBigSelect with
    /// Caption, Locked, Texture), levelSlots level buttons (LevelSmall/Level{i}, MDLevelSelect sending
    /// OnClickLevel), "Button - Back" (OnBack; shown in a chapter) and the level info window (LevelInfo) with
    /// "Button - OK" and "Button - Close".</summary>
    public static void LevelScreen(int levelSlots = 1)
    {
        var screen = Get<MDUIControlLevelSelect>();
        screen.LevelBig = Add(LevelUI + "/LevelBig");
        screen.LevelSmall = Add(LevelUI + "/LevelSmall");
        screen.objBackButton = Button(LevelUI + "/Button - Back", "OnBack", screen.gameObject);
        int chapters = Get<MDLevelManager>("levelManager").arrLevelBig.Length;
        screen.levelBigSelectObjects = Enumerable.Range(0, chapters).Select(i =>
        {
            string card = LevelUI + "/LevelBig/Card" + i;
            var select = Add(card, typeof(MDLevelBigSelect)).GetComponent<MDLevelBigSelect>();
            select.levelBigIndex = i;
            Add(card + "/Caption", typeof(UILabel));
            Add(card + "/Locked", typeof(UISlicedSprite));
            Add(card + "/Texture", typeof(UITexture));
            return select;
        }).ToArray();
        screen.levelSelectObjects = Enumerable.Range(0, levelSlots).Select(i =>
        {
            string slot = LevelUI + "/LevelSmall/Level" + i;
            var select = Add(slot, typeof(MDLevelSelect)).GetComponent<MDLevelSelect>();
            Button(slot, "OnClickLevel", screen.gameObject);
            Add(slot + "/Caption", typeof(UILabel));
            Add(slot + "/RecordScore", typeof(UILabel));
            Add(slot + "/Locked", typeof(UISlicedSprite));
            Add(slot + "/Background", typeof(UISlicedSprite));
            return select;
        }).ToArray();
        GameObject info = Add(LevelUI + "/LevelInfo", typeof(MDUIControlLevelInfo), typeof(MDAutoControl));
        screen.uiControlLevelInfo = info.GetComponent<MDUIControlLevelInfo>();
        Button(LevelUI + "/LevelInfo/Button - OK", "OnOK", null);
        Button(LevelUI + "/LevelInfo/Button - Close", "OnClose", null);
        info.SetActive(false);
    }

    /// <summary>The actor select screen: tabs "Tab - Soldier|Machine|Skill" (the radio checkboxes of
    /// ItemTypeButtonList, sending OnSelectSoldier|OnSelectMachine|OnSelectWaepon), "Tab - Hero" (OnSelectHero),
    /// slots Slots/Slot{i}, "Button - Start" (OnClickStart), "Button - Back" (OnBack) and the lists that
    /// SelectButton fills.</summary>
    public static void ActorSelectScreen(int slots = 4)
    {
        var screen = Get<MDUIControlActorSelect>();
        screen.SoldierListParent = Add(SelectUI + "/SoldierList");
        screen.MachineListParent = Add(SelectUI + "/MachineList");
        screen.WaeponListParent = Add(SelectUI + "/SkillList");
        screen.ItemSlotParent = Add(SelectUI + "/Slots");
        screen.SlotList = Enumerable.Range(0, slots).Select(i => Add(SelectUI + "/Slots/Slot" + i)).ToArray();
        Transform tabs = Add(SelectUI + "/Tabs").transform;
        screen.ItemTypeButtonList = new[] { "Soldier", "Machine", "Waepon" }.Select(tab =>
        {
            GameObject go = Button(SelectUI + "/Tabs/Tab - " + (tab == "Waepon" ? "Skill" : tab), "OnSelect" + tab, screen.gameObject);
            var check = (UICheckbox)Comp(go, typeof(UICheckbox));
            check.radioButtonRoot = tabs;
            return check;
        }).ToArray();
        Button(SelectUI + "/Tabs/Tab - Hero", "OnSelectHero", screen.gameObject);
        Button(SelectUI + "/Button - Start", "OnClickStart", null);
        Button(SelectUI + "/Button - Back", "OnBack", null);
        screen.PreviewLevelBackground = Add(SelectUI + "/PreviewLevelBackground", typeof(SmoothMoves.Sprite)).GetComponent<SmoothMoves.Sprite>();
        screen.PreviewLevelBackground.atlas = new SmoothMoves.TextureAtlas();
    }

    /// <summary>An item button of the actor select screen (MDUIButtonActorSelect sending OnSelectActor, with Icon,
    /// Caption, Background, Tune/Icon2, Lock), in the list of its item type: soldiers and machines by actor,
    /// the weapon by weapon type, skills by strategy type. Returns its path.</summary>
    public static string SelectButton(ITEM_TYPE item, ACTOR_TYPE actor = ACTOR_TYPE.None,
        MDWeapon.WEAPON_TYPE weapon = MDWeapon.WEAPON_TYPE.None, MDStrategy.Strategy_Type strategy = MDStrategy.Strategy_Type.None)
    {
        var screen = Get<MDUIControlActorSelect>();
        string list = item == ITEM_TYPE.Soldier ? "SoldierList" : item == ITEM_TYPE.Machine ? "MachineList" : "SkillList";
        string path = SelectUI + "/" + list + "/" + item + (item == ITEM_TYPE.Waepon ? weapon.ToString()
            : item == ITEM_TYPE.Strategy ? strategy.ToString() : actor.ToString());
        var button = Add(path, typeof(MDUIButtonActorSelect), typeof(TweenTransform)).GetComponent<MDUIButtonActorSelect>();
        button.receiveObject = screen.gameObject;
        button.itemType = item;
        button.actorType = actor;
        button.waeponType = weapon;
        button.strategyType = strategy;
        Add(path + "/Icon", typeof(UISprite));
        Add(path + "/Caption", typeof(UILabel));
        Add(path + "/Background", typeof(UISlicedSprite));
        Add(path + "/Tune/Icon2", typeof(UISprite));
        Add(path + "/Lock");
        if (item == ITEM_TYPE.Soldier) screen.ActorItemList = Append(screen.ActorItemList, button);
        else if (item == ITEM_TYPE.Machine) screen.MachineItemList = Append(screen.MachineItemList, button);
        else if (item == ITEM_TYPE.Waepon) screen.WaeponItemList = Append(screen.WaeponItemList, button);
        else screen.StrategyItemList = Append(screen.StrategyItemList, button);
        return path;
    }

    /// <summary>The play screen's parts that the level start and the pause use: "Button - Pause" (OnPause), the
    /// double-speed check box (check2Speed, sending OnCheckSpeed), the boss alarm's tween, the rampage bar's light,
    /// the ready sign's sprite and the score box (which UpdateUI hides); the pause panel's "Button - Resume|Restart|Return".</summary>
    public static void PlayScreen()
    {
        const string ui = "UI Root/uiControlScene", pause = "UI Root/uiControlPause";
        var screen = Get<MDUIControlScene>();
        Button(ui + "/Button - Pause", "OnPause", null);
        screen.check2Speed = (UICheckbox)Comp(Add(ui + "/check2Speed"), typeof(UICheckbox));
        screen.check2Speed.eventReceiver = screen.gameObject;
        screen.check2Speed.functionName = "OnCheckSpeed";
        screen.bossAlarm = Add(ui + "/bossAlarm", typeof(MDUIAlarm), typeof(TweenPosition)).GetComponent<MDUIAlarm>();
        screen.rampageProgress = Add(ui + "/rampageProgress", typeof(UISlider)).GetComponent<UISlider>();
        Add(ui + "/rampageProgress/UISlicedSprite - Light", typeof(UISlicedSprite));
        screen.labelScore = Add(ui + "/Score/labelScore", typeof(UILabel)).GetComponent<UILabel>();
        screen.readyControl = Add(ui + "/readyControl", typeof(MDUIReadyControl)).GetComponent<MDUIReadyControl>();
        screen.readyControl.tweenGo = Add(ui + "/readyControl/tweenGo", typeof(TweenColor), typeof(UISlicedSprite)).GetComponent<TweenColor>();
        foreach (string b in new[] { "Resume", "Restart", "Return" }) Button(pause + "/Button - " + b, "On" + b, null);
    }
}
