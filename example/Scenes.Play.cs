// The start's scenes: what the game scene's play screen holds beyond the generic fill, built through the engine stand-in.
using UnityEngine;

/// <summary>
/// The play screen (MDUIControlScene) and its windows as the game's scene lays them out: the components its
/// code takes from its own objects (tweens, auto-hide controls, follow targets), the unit slots with their
/// "Icon", "Caption", "moneyIcon", "Tune/Icon2" and "Mask" children, one skill button per strategy type with its
/// "Lock" and "Sprite" children, the coin text a kill shows, the level screen's level buttons, and what the unlock
/// tip, the lotto and the result board (its frame, stars and bonus life) need. Runs on the live scene, after the
/// start, before a level is played.
/// </summary>
public static partial class Scenes
{
    public static void PlayScene(int slots = 4)
    {
        MDUIControlScene s = GameManager.uiManager.uiControlScene;
        string root = "UI Root/" + s.name + "/";
        for (int i = 0; i < slots; i++)
        {
            string slot = root + "Slot " + i;
            s.SlotList = Append(s.SlotList, Add(slot, typeof(MDActorUIItemSlot)).GetComponent<MDActorUIItemSlot>());
            s.SlotListBackground = Append(s.SlotListBackground, Add(root + "Slot Background " + i));
            Add(slot + "/Icon", typeof(UISprite)); Add(slot + "/Caption", typeof(UILabel)); Add(slot + "/moneyIcon");
            Add(slot + "/Tune/Icon2", typeof(UISprite)); Add(slot + "/Mask");
        }
        foreach (var (type, function) in new[] { (MDStrategy.Strategy_Type.Fire, "OnStrategyFire"), (MDStrategy.Strategy_Type.Ice, "OnStrategyIce"),
            (MDStrategy.Strategy_Type.Protecter, "OnStrategyShield"), (MDStrategy.Strategy_Type.Thunder, "OnStrategyThunder") })
        {
            string button = root + "Strategy - " + type;
            Button(button, function, s.gameObject);
            MDUIStrategyBtn b = Add(button, typeof(MDUIStrategyBtn)).GetComponent<MDUIStrategyBtn>();
            b.strategyType = type;
            Add(button + "/Lock"); Add(button + "/Sprite", typeof(UISprite));
            s.StrategyObjects = Append(s.StrategyObjects, b);
        }
        Comp(s.bossAlarm.gameObject, typeof(TweenPosition));
        Comp(s.readyControl.tweenGo.gameObject, typeof(UISlicedSprite));
        foreach (GameObject go in new[] { s.tipContent.gameObject, s.tipContentComfirm.gameObject, s.tipArrowObject,
            s.tipRobotHandObject, s.tipSpeed2Object, s.comboControl.CoinBonusAnimation.gameObject })
            Comp(go, typeof(MDAutoControl));
        Comp(s.tipHandObject, typeof(MDAutoControl));
        Comp(s.tipHandObject, typeof(UIFollowTarget));
        Comp(s.rampageTip, typeof(Animation));
        Comp(s.rampageTip.transform.Find("Sprite_Rampage_Back").gameObject, typeof(MDAutoControl));
        Comp(s.rampageTip.transform.Find("Sprite_Rampage_Fore").gameObject, typeof(TweenScale));
        Child(s.rampageProgress, "UISlicedSprite - Light");
        s.freezeProgress.foreground = Child(s.freezeProgress, "Foreground").transform;
        Comp(s.freezeProgress.foreground.gameObject, typeof(UISprite));
        foreach (UILabel label in new[] { s.labelScore, s.labelBulletCount, s.labelBulletCount2, s.labelMyActorCount, s.labelMyActorCount2 })
            Boxed(label);             // the code shows and hides a label's box: label.transform.parent

        MDCoinBonusFXManager coins = GameManager.coinBonusFXManager;   // the "+N" a kill shows
        Comp(coins.coinBonusPrefab, typeof(MDUICoinBonus));
        Comp(coins.coinBonusPrefab, typeof(MDAutoControl));

        // the level screen's level buttons (a level's stars, record and lock)
        MDUIControlLevelSelect levels = GameManager.uiManager.uiControlLevel;
        string small = "UI Root/" + levels.name + "/" + levels.LevelSmall.name + "/Level ";
        for (int i = 0; i < 4; i++)
        {
            Button(small + i, "OnClickLevel", levels.gameObject);
            levels.levelSelectObjects = Append(levels.levelSelectObjects, Add(small + i, typeof(MDLevelSelect)).GetComponent<MDLevelSelect>());
            Add(small + i + "/Caption", typeof(UILabel)); Add(small + i + "/RecordScore", typeof(UILabel));
            Add(small + i + "/Locked", typeof(UISlicedSprite)); Add(small + i + "/Background", typeof(UISlicedSprite));
            Add(small + i + "/Stars", typeof(UISlicedSprite));
        }

        Comp(levels.uiControlLevelInfo.gameObject, typeof(MDAutoControl));

        // windows on the way out of a level: the unlock tip (its actor's colour tween)
        MDUIControlUnlockTipWnd unlock = GameManager.uiManager.uiControlUnlockTipWnd;
        Comp(unlock.actorUnock.actorSprite.gameObject, typeof(TweenColor));
        // the lotto (its light sits in a box that the code hides), made here and hidden until the game shows it
        MDUIControlLotto lotto = GameManager.uiManager.uiControlLotto;
        Boxed(lotto.lottoLight);
        lotto.gameObject.SetActive(false);

        // the result board: its frame tweens and three stars (UITweener is abstract: the fill leaves them unset)
        MDUIControlResultBoard board = GameManager.uiManager.uiControlResultBoard;
        board.frameTweener = (UITweener)Comp(Child(board, "frameTweener"), typeof(TweenScale));
        board.frameTweener2 = (UITweener)Comp(Child(board, "frameTweener2"), typeof(TweenScale));
        for (int i = 0; i < 3; i++)
            board.starObjects = Append(board.starObjects, (UITweener)Comp(Child(board, "Star " + i), typeof(TweenScale)));
        Comp(board.lifeAddControl.gameObject, typeof(TweenPosition));     // the bonus life's slide beside its scale
        FillPending();
    }

    static void Boxed(Component c)
    {
        GameObject box = Child(c.transform.parent, c.name + " Box");
        c.transform.parent = box.transform;
    }
}
