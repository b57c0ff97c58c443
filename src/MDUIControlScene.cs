/*
 * Drives the in-battle HUD: it fills the unit and strategy slots from the player's selected items,
 * keeps money, diamonds, score, enemy, unit and ammo counters current, and shows timed tips, hand
 * pointers and arrows. ReStart begins a level by loading the wallet, the saved double-speed choice
 * and UpdateUI. UpdateUI fills each slot before StartLevel and UpdateActorSlotEnable read the
 * slot's item type. Strategy buttons go through StartStrategy, which checks cooldown, lock state,
 * any pending strategy and price, then buys with money or diamonds or opens the diamond shop.
 * Store purchases come back through OnBuyProduct, which maps the four skill product identifiers to
 * strategies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MDUIControlScene : MDUIControl
{
    /// <summary>
    /// Indexed in step with SlotList: entry i is a placeholder, shown when slot i has no selected
    /// item and hidden when it has one. Extra entries beyond SlotList are never touched.
    /// </summary>
    public GameObject[] SlotListBackground;
    /// <summary>
    /// Item slots, filled in order from the player's selected item list. Slots past the end of that
    /// list are hidden.
    /// </summary>
    public MDActorUIItemSlot[] SlotList;
    public MDWeaponUIItemSlot WeaponSlot;
    public GameObject HeroTransformObject;
    public MDUIControlPause panelPause;
    public MDLevelDebugInfo panelLevelDebugInfo;
    public GameObject tipObject;
    public UILabel labelMoney;
    public UILabel labelDiamond;
    public UICheckbox check2Speed;
    public MDUITipContent tipContent;
    public MDUITipContentComfirm tipContentComfirm;
    public GameObject tipHandObject;
    public GameObject tipRampageHandObject;
    public GameObject tipArrowObject;
    public GameObject tipRobotHandObject;
    public GameObject tipSpeed2Object;
    public GameObject BulletCountObject;
    public GameObject hudHero1;
    public GameObject hudHero2;
    public GameObject hudEnemyInfo;
    public GameObject shopObject;
    public MDComboControl comboControl;
    public UILabel labelBulletCount;
    public UILabel labelBulletCount2;
    public UILabel labelEnemyCount;
    public UILabel labelMyActorCount;
    public UILabel labelMyActorCount2;
    public UILabel labelPlayerName;
    public UILabel labelPlayerName2;
    public UILabel labelBuildCost;
    public UILabel labelLevel;
    public UILabel labelScore;
    public MDUIReadyControl readyControl;
    public MDUIAlarm bossAlarm;
    public MDUISpriteProgress enemyProgress;
    public UISlider rampageProgress;
    public UISlider freezeProgress;
    public GameObject rampageTip;
    public MDUITimeControl timeController;
    public GameObject btnShoot;
    public MDUIAimTargetControl aimTargetControl;
    public GameObject btnHeroTransform;
    public GameObject rampageProgressObject;

    /// <summary>
    /// Strategy buttons, each matched to its strategy by its strategyType. ShowFirstStrategyTip
    /// positions its arrow from entry 0, so that call needs at least one entry.
    /// </summary>
    public MDUIStrategyBtn[] StrategyObjects;

    /// <summary>
    /// Chooses which way icons face in UpdateUI. It stays RED until ReStart sets it.
    /// </summary>
    private FACTION networkFaction = FACTION.RED;
    /// <summary>
    /// Seconds of MDGameManager.timeGame that a tip from ShowTip stays on screen before Update
    /// hides it.
    /// </summary>
    private float _tipDuration = 5f;
    /// <summary>
    /// Blended by SetFreeze with freezeClr2, weighted by how far the freeze has progressed.
    /// </summary>
    private Color freezeClr1 = new Color(0xfb / 255f, 0xa0 / 255f, 0x16 / 255f, 1);
    private Color freezeClr2 = new Color(0xfc / 255f, 0xff / 255f, 0xc9 / 255f, 1);
    private bool networkMode;
    /// <summary>
    /// Game time at which ShowTip last showed a tip. Zero means no timed tip is pending, so a tip
    /// shown when timeGame is exactly 0 is not hidden by Update.
    /// </summary>
    private float _tipTime;
    /// <summary>
    /// Last amount passed to SetMoney. It is used only to build the money label.
    /// </summary>
    private int money;
    /// <summary>
    /// Cached visibility of HeroTransformObject. It starts false, so a first
    /// ShowHeroTransform(false) does not touch the object.
    /// </summary>
    private bool _showHeroTransform;

    /// <summary>
    /// Subscribes to shop purchase results and diamond changes so the HUD reacts without polling.
    /// </summary>
    private void Start()
    {
        MDHelper.GetShopManager().onBuyEvent += OnBuyProduct;
        MDHelper.GetPlayer().DiamondChangedEvent += OnDiamondChanged;
    }

    private void Update()
    {
        // The Q key opens the level debug panel.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            panelLevelDebugInfo.Show(true);
        }
        // Hides the tip once _tipDuration seconds of game time have passed since ShowTip. For
        // example, a tip shown at time 12 hides on the first frame after time 17. _tipTime is then
        // reset to 0 so the check stops.
        if (_tipTime != 0 && MDGameManager.timeGame > _tipTime + _tipDuration)
        {
            tipObject.SetActive(false);
            _tipTime = 0;
        }
    }

    public void ClearActorSelect()
    {

    }

    public void SelectActor(ACTOR_TYPE type)
    {
    }

    /// <summary>
    /// Hides the base method of the same name. It rebuilds every slot and label each time the HUD
    /// is shown, not when it is hidden.
    /// </summary>
    public void Show(bool b)
    {
        base.Show(b);
        if (b)
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// Resets the HUD for a new run in the given mode and faction. The faction is stored before
    /// UpdateUI so icon mirroring uses the new value. The saved double-speed choice is pushed
    /// through OnCheckSpeed, which also reapplies Time.timeScale. The ready panel is shown and the
    /// timer started last.
    /// </summary>
    public void ReStart(bool b, FACTION faction)
    {
        networkMode = b;
        networkFaction = faction;

        SetMoney(MDHelper.GetPlayer().Money);
        SetDiamond(MDHelper.GetPlayer().Diamonds);

        SetScore(0);

        UpdateUI();

        bool is2Speed = PreviewLabs.PlayerPrefs.GetBool("speed_two");
        check2Speed.isChecked = is2Speed;
        this.OnCheckSpeed(is2Speed);

        readyControl.Show(true);
        
        timeController.StartTime();
    }

    public void OnBtnShootPress()
    {
        // Pressing and releasing the on-screen button set the hero's shoot state to true and then
        // false. Holding the button keeps it true.
        MDHelper.GetHero().PressShoot(true);
    }

    public void OnBtnShootRelease()
    {
        MDHelper.GetHero().PressShoot(false);
    }

    /// <summary>
    /// Button handler: logs the pause-button analytics event, then runs the same path as Pause.
    /// </summary>
    public void OnPause()
    {
        MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_PAUSE);

        Pause();
    }

    /// <summary>
    /// Pauses the game manager first. Restart is hidden from the pause panel in network games and
    /// shown otherwise. The panel itself opens only while a level exists and is Running, so the
    /// game can end up paused with no panel shown.
    /// </summary>
    public void Pause()
    {
        MDHelper.GetGameManager().Pause();

        if (MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_game )
        {
            MDHelper.GetUIManager().uiControlPause.SetRestartVisible(false);
        }
        else
        {
            MDHelper.GetUIManager().uiControlPause.SetRestartVisible(true);
        }
        
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        if (level != null && level.GetLevelState() == MDLevel.LEVEL_STATE.Running)
        {
            panelPause.Show(true);
        }
    }

    public void UpdateUI2()
    {
    }

    /// <summary>
    /// Rebuilds the whole HUD from player, level and network state. The order matters: slots get
    /// their itemType and actorType here before StartLevel starts strategy cooldowns and
    /// UpdateActorSlotEnable applies unit caps, because both read those fields. It ends by placing
    /// the hero transform button over the hero.
    /// </summary>
    public void UpdateUI()
    {
        MDActorInfoManager actorInfoMgr = MDHelper.GetActorInfoManager();
        MDTuneManager tuneMgr = MDHelper.GetTuneManager();

        MDUIControlActorSelect pControlActorSelect = MDHelper.GetUIManager().uiControlActorSelect;

        MDHero hero = MDHelper.GetHero();

        // The weapon slot copies its icon sprite name from the weapon currently picked in the
        // actor-select screen.
        GameObject iconGameObject = WeaponSlot.transform.FindChild("Icon").gameObject;

        string weaponIconName = pControlActorSelect.GetWeaponSelect().transform.FindChild("Icon").GetComponent<UISprite>().spriteName;
        iconGameObject.SetActive(true);
        iconGameObject.GetComponent<UISprite>().spriteName = weaponIconName;
        // A Y rotation of 180 degrees mirrors a flat UI sprite. The weapon icon faces normally for
        // RED and mirrored for any other faction.
        if (networkFaction == FACTION.RED)
        {
            iconGameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
        else
        {
            iconGameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }
        
        UpdateStrategyUI();
    
        // Holds the cooldown multiplier: every slot cd below is multiplied by its GetValue1().
        MDStrategyItemManager.tagStrategyItemInfo strategyInfoCD = MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.CoolDown);

        MDStrategyManager strategyInfoManager = MDHelper.GetStrategyManager();

        List<MDPlayer.tagItemInfo> selectedItemInfoList = MDHelper.GetPlayer().GetSelectedItemInfo();
        // Slots with an index inside the selected list are filled by item type. The rest are
        // blanked and hidden, with their background placeholder shown.
        for (int i = 0; i < SlotList.Length; i++)
        {
            MDActorUIItemSlot slot = SlotList[i];
            if (i < selectedItemInfoList.Count)
            {
                slot.gameObject.SetActive(true);

                slot.Clear();
                MDPlayer.tagItemInfo tagActorInfo = selectedItemInfoList[i];
                // Soldier and Machine items both take this branch, and both are stored with
                // itemType Soldier. Their cooldown is the actor's cd times the multiplier, so a cd
                // of 10 with a multiplier of 0.8 gives 8. Build cost comes from the prefab's
                // MDActorProperty at the actor's level.
                if (tagActorInfo.itemType == ITEM_TYPE.Soldier || tagActorInfo.itemType == ITEM_TYPE.Machine)
                {
                    MDActorInfoManager.ActorInfo actorInfo = actorInfoMgr.GetActorInfo(tagActorInfo.actorType);
                    slot.actorType = actorInfo.actorType;
                    slot.cdTime = actorInfo.cd * strategyInfoCD.GetValue1();
                    slot.itemType = ITEM_TYPE.Soldier;
                    slot.grade = actorInfo.level;
                    slot.buildCostMoney = actorInfo.GetPrefab().GetComponent<MDActorProperty>().EvaluateBuildCost(actorInfo.level);

                    GameObject moneyObject1 = slot.transform.FindChild("moneyIcon").gameObject;
                    iconGameObject = slot.transform.FindChild("Icon").gameObject;

                    iconGameObject.SetActive(true);
                    moneyObject1.SetActive(true);
                    iconGameObject.GetComponent<UISprite>().spriteName = actorInfo.spriteName;
                    GameObject tuneGameObject = slot.transform.FindChild("Tune").gameObject;
                    // The tune badge appears only when the actor has a tune type, using that
                    // tune's icon. Otherwise the badge is hidden.
                    if (actorInfo.tuneType != TUNE_TYPE.None)
                    {
                        MDTuneManager.tagTuneInfo tuneInfo = tuneMgr.GetTuneInfo(actorInfo.tuneType);

                        tuneGameObject.SetActive(true);
                        tuneGameObject.transform.FindChild("Icon2").GetComponent<UISprite>().spriteName = tuneInfo.icon;
                    }
                    else
                    {
                        tuneGameObject.SetActive(false);
                    }

                    // Unit and strategy icons use the opposite rule from the weapon icon:
                    // unmirrored for BLACK, mirrored for any other faction.
                    if (networkFaction == FACTION.BLACK)
                    {
                        iconGameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    }
                    else
                    {
                        iconGameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                    }

                    GameObject moneyObject = slot.transform.FindChild("Caption").gameObject;
                    // The caption shows the computed build cost as a plain number.
                    moneyObject.GetComponent<UILabel>().text = slot.buildCostMoney.ToString();
                    moneyObject.SetActive(true);
                }
                else if (tagActorInfo.itemType == ITEM_TYPE.Strategy)
                {
                    // Strategy items follow the same pattern as units, using the strategy's cd,
                    // level and build cost. The build cost is truncated to int. Strategy slots
                    // never show a tune badge.
                    MDStrategyManager.StrategyInfo tagStrategyInfo = strategyInfoManager.GetStrategyInfo(tagActorInfo.strategyType);
                    
                    slot.strategyType = tagStrategyInfo.strategyType;
                    slot.cdTime = tagStrategyInfo.cd * strategyInfoCD.GetValue1();
                    slot.itemType = ITEM_TYPE.Strategy;
                    slot.grade = tagStrategyInfo.level;
                    slot.buildCostMoney = (int)tagStrategyInfo.EvaluateBuildCost(tagStrategyInfo.level);

                    GameObject moneyObject1 = slot.transform.FindChild("moneyIcon").gameObject;
                    iconGameObject = slot.transform.FindChild("Icon").gameObject;

                    iconGameObject.SetActive(true);
                    moneyObject1.SetActive(true);
                    iconGameObject.GetComponent<UISprite>().spriteName = tagStrategyInfo.spriteName;

                    if (networkFaction == FACTION.BLACK)
                    {
                        iconGameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    }
                    else
                    {
                        iconGameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                    }

                    GameObject tuneGameObject = slot.transform.FindChild("Tune").gameObject;
                    tuneGameObject.SetActive(false);

                    GameObject moneyObject = slot.transform.FindChild("Caption").gameObject;
                    moneyObject.GetComponent<UILabel>().text = slot.buildCostMoney.ToString();
                    moneyObject.SetActive(true);
                }
                else
                {
                    // Unknown item types leave the slot active but blank: no icon, caption or
                    // money icon, and a zero cooldown. itemType is not changed here.
                    slot.actorType = ACTOR_TYPE.None;
                    slot.cdTime = 0;
                    slot.transform.FindChild("Icon").gameObject.SetActive(false);
                    slot.transform.FindChild("Caption").gameObject.SetActive(false);
                    slot.transform.FindChild("moneyIcon").gameObject.SetActive(false);
                }

                // A filled slot hides its placeholder background when one exists at the same
                // index.
                if (i < SlotListBackground.Length)
                {
                    SlotListBackground[i].SetActive(false);
                }
            }
            else
            {
                // Empty slots are reset and hidden entirely, including the tune badge, and their
                // placeholder background is shown instead.
                slot.actorType = ACTOR_TYPE.None;
                slot.cdTime = 0;
                slot.transform.FindChild("Icon").gameObject.SetActive(false);
                slot.transform.FindChild("Caption").gameObject.SetActive(false);
                slot.transform.FindChild("Tune").gameObject.SetActive(false);
                slot.transform.FindChild("moneyIcon").gameObject.SetActive(false);
                slot.gameObject.SetActive(false);

                if (i < SlotListBackground.Length)
                {
                    SlotListBackground[i].SetActive(true);
                }
            }
        }

        // show level info
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        if (level != null)
        {
            // Sets the level label to the localized word for "Level", a colon and the localized
            // level name. If the label has an MDUILocalize component, its Localize is called after
            // the text is set.
            string str = MDHelper.LoadString("Level");
            labelLevel.text = str + ": " + MDHelper.LoadString(level.levelName);
            
            MDUILocalize localize = labelLevel.GetComponent<MDUILocalize>();
            if (localize != null)
            {
                localize.Localize();
            }
        }
        // The score panel is shown only for random levels.
        if (!level.IsLevelRandom())
        {
            labelScore.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            labelScore.transform.parent.gameObject.SetActive(true);
        }

        StartLevel();

        UpdateActorSlotEnable();

        // In a network level the second hero HUD and both player-name rows appear and the enemy
        // info panel is hidden. In a single-player level it is the other way round.
        bool bNetworkLevel = MDHelper.IsCurrentNetworkLevel();

        hudHero2.gameObject.SetActive(bNetworkLevel);
        hudEnemyInfo.gameObject.SetActive(!bNetworkLevel);
        UILabel nameLabel = hudHero1.transform.Find("PlayerName/label_PlayerName").GetComponent<UILabel>();
        hudHero1.transform.Find("PlayerName").gameObject.SetActive(bNetworkLevel);
        if (bNetworkLevel)
        {
            UILabel nameLabel2 = hudHero2.transform.Find("PlayerName/label_PlayerName").GetComponent<UILabel>();
            // Player 1 sees their own name on the first HUD. Otherwise their name goes on the
            // second HUD. The other HUD gets the localized "Other_Player" prefix, a colon, and the
            // remote name.
            if (MDHelper.GetNetworkManager().IsPlayer1())
            {
                nameLabel.text = MDHelper.GetPlayer().GetPlayerName();
                nameLabel2.text = MDHelper.LoadString("Other_Player") + ":" + MDHelper.GetNetworkManager().GetPlayerName(false);
            }
            else
            {
                nameLabel2.text = MDHelper.GetPlayer().GetPlayerName();
                nameLabel.text = MDHelper.LoadString("Other_Player") + ":" + MDHelper.GetNetworkManager().GetPlayerName(false);
            }
        }
        // Converts the hero bone's "HeroPrivot" world position into UI space so the transform
        // button sits over the hero.
        Vector3 boneUI = MDHelper.Position_Scene2UI(hero.heroActor.boneAnimation.transform.Find("HeroPrivot").position) ;
        btnHeroTransform.transform.position = boneUI;
    }

    /// <summary>
    /// Shows the first UILabel under tipObject with the given text and starts the Update timeout.
    /// It does not touch tipContent or tipContentComfirm.
    /// </summary>
    public void ShowTip(string content)
    {
        tipObject.SetActive(true);
        UILabel l = tipObject.GetComponentInChildren<UILabel>();
        l.text = content;

        _tipTime = MDGameManager.timeGame;
    }

    /// <summary>
    /// Flips the saved "speed_two" flag. The flag is written before Time.timeScale is reapplied
    /// from MDHelper.GetGameSpeedScale.
    /// </summary>
    public void OnSpeed()
    {
        bool isSpeed = PreviewLabs.PlayerPrefs.GetBool("speed_two");
        if (isSpeed)
        {
            PreviewLabs.PlayerPrefs.SetBool("speed_two", false);

        }
        else 
        {
            PreviewLabs.PlayerPrefs.SetBool("speed_two", true);
        }
        Time.timeScale = MDHelper.GetGameSpeedScale();
    }

    /// <summary>
    /// Handles the double-speed checkbox and the call in ReStart. It logs the choice to analytics,
    /// saves it to "speed_two", reapplies Time.timeScale, and sets "Speed2_Tip" to true whichever
    /// way the box was set.
    /// </summary>
    private void OnCheckSpeed(bool isActive)
    {
        MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_BUTTON_CLICK_2X, MDMTAHelper.PARAM_BOOL, isActive.ToString());

        if (isActive)
        {
            PreviewLabs.PlayerPrefs.SetBool("speed_two", true);

        }
        else
        {
            PreviewLabs.PlayerPrefs.SetBool("speed_two", false);
        }
        Time.timeScale = MDHelper.GetGameSpeedScale();

        PreviewLabs.PlayerPrefs.SetBool("Speed2_Tip", true);
    }

    /// <summary>
    /// Reapplies the configured game speed when this HUD is disabled.
    /// </summary>
    void OnDisable()
    {
        Time.timeScale = MDHelper.GetGameSpeedScale();
    }

    /// <summary>
    /// A total of 0 shows only the amount. Any other total shows "amount/total", so SetMoney(120,
    /// 500) shows "120/500". Slot enabling is re-evaluated after every change.
    /// </summary>
    public void SetMoney(int d, int total = 0)
    {
        money = d;
        if (total == 0)
        {
            labelMoney.text = money.ToString();
        }
        else
        {
            labelMoney.text = money.ToString() + "/" + total.ToString();
        }

        UpdateActorSlotEnable();
    }

    public void SetDiamond(int d)
    {
        labelDiamond.text = d.ToString();
    }

    /// <summary>
    /// Enables or disables slots. Units are blocked when the spawner already holds its maxCount of
    /// actors. They are also blocked when the actor info gives a non-zero maxCount and that many of
    /// the type are alive. For example, with a per-type cap of 2 and two alive, the slot is
    /// disabled. Strategy slots are always enabled, and slots of any other type are left as they
    /// are.
    /// </summary>
    public void UpdateActorSlotEnable()
    {
        MDActorInfoManager actorInfoMgr = MDHelper.GetActorInfoManager();
        List<MDPlayer.tagItemInfo> selectedItemInfoList = MDHelper.GetPlayer().GetSelectedItemInfo();
        MDActorSpawner spawner = MDHelper.GetMyActorSpawner();
        int nExistCount = spawner.GetExistActorCount();
        bool bGlobalEnable = nExistCount < spawner.maxCount;
        
        for (int i = 0; i < SlotList.Length; i++)
        {
            MDActorUIItemSlot slot = SlotList[i];
            if (slot.itemType == ITEM_TYPE.Soldier || slot.itemType == ITEM_TYPE.Machine || slot.itemType == ITEM_TYPE.Strategy)
            {
                bool bEnable = true;
                if (slot.itemType == ITEM_TYPE.Soldier || slot.itemType == ITEM_TYPE.Machine)
                {
                    if (bGlobalEnable)
                    {
                        MDActorInfoManager.ActorInfo actorInfo = actorInfoMgr.GetActorInfo(slot.actorType);
                        // A per-type maxCount of 0 means no per-type cap, and missing actor info
                        // also skips the count.
                        if (actorInfo != null && actorInfo.maxCount != 0)
                        {
                            int nCurrentCount = 0;
                            List<MDActor> pList = MDHelper.GetMyActorSpawner().GetActorList();
                            foreach (MDActor pActor in pList)
                            {
                                if (pActor.actorProperty.actorType == slot.actorType)
                                {
                                    nCurrentCount++;
                                }
                            }
                            if (nCurrentCount >= actorInfo.maxCount)
                            {
                                bEnable = false;
                            }
                        }
                    }
                    else
                    {
                        bEnable = false;
                    }
                }
                
                slot.Enable = bEnable;
            }
        }
    }

    /// <summary>
    /// Clears every slot and hides the freeze bar, all tip panels, the hand pointer, the ready
    /// panel and the boss alarm. The fetched selection list is not used by the loop.
    /// </summary>
    public void Clear()
    {
        List<MDPlayer.tagItemInfo> selectedItemInfoList = MDHelper.GetPlayer().GetSelectedItemInfo();
        for (int i = 0; i < SlotList.Length; i++)
        {
            MDActorUIItemSlot slot = SlotList[i];
            slot.Clear();
        }

        SetFreeze(0);

        tipObject.SetActive(false);

        tipContent.gameObject.SetActive(false);

        tipContentComfirm.gameObject.SetActive(false);

        tipHandObject.gameObject.SetActive(false);

        readyControl.Show(false);

        bossAlarm.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows a text tip and hides the confirm tip. A duration of 0 stores the text as restore
    /// content and passes -1 to tipContent. Any other value, including the default -1, is passed as
    /// given. An empty or null string clears the restore content and hides the tip.
    /// </summary>
    public void ShowTipContent(string str, float duration = -1)
    {
        tipContentComfirm.gameObject.SetActive(false);
        tipObject.SetActive(false);

        if (!string.IsNullOrEmpty(str))
        {
            tipContent.SetTip(str);

            if (duration == 0)
            {
                tipContent.SetRestoreContent(str);
                tipContent.SetDuration(-1);
            }
            else
            {
                tipContent.SetDuration(duration);
            }
                
            tipContent.gameObject.SetActive(true);
            tipObject.SetActive(true);
            
        }
        else
        {
            tipContent.SetRestoreContent(string.Empty);
            tipContent.gameObject.SetActive(false);
            tipObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Shows a confirm tip with a callback and hides the plain tip. If the confirm panel has an
    /// MDAutoControl, its time is set to the duration and restarted. An empty string hides
    /// everything instead.
    /// </summary>
    public void ShowTipContentComfirm(string str, float duration, MDUITipContentComfirm.ComfirmDelegate d, bool clear = false)
    {
        tipContent.gameObject.SetActive(false);
        tipObject.SetActive(false);

        if (!string.IsNullOrEmpty(str))
        {
            tipContentComfirm.SetTip(str, d, clear);

            MDAutoControl autoControl = tipContentComfirm.GetComponent<MDAutoControl>();
            if (autoControl != null)
            {
                autoControl.time = duration;
                autoControl.Reset();
            }
            tipContentComfirm.gameObject.SetActive(true);
            tipObject.SetActive(true);

        }
        else
        {
            tipContentComfirm.gameObject.SetActive(false);
            tipObject.SetActive(false);
        }
    }

    /// <summary>
    /// Points the hand at a fixed spot: following is turned off, the hand goes to the target's
    /// position plus the offset, and local z is reset to 0. The MDAutoControl timer is then
    /// restarted with the duration.
    /// </summary>
    public void ShowTipHand(Transform t, float duration, Vector3 offset)
    {
        UIFollowTarget uft = tipHandObject.GetComponent<UIFollowTarget>();
        uft.target = null;
        uft.enabled = false;

        tipHandObject.transform.position = t.position + offset;
		tipHandObject.transform.localPosition = new Vector3(tipHandObject.transform.localPosition.x,tipHandObject.transform.localPosition.y,0);
		tipHandObject.SetActive(true);

        MDAutoControl ctrol = tipHandObject.GetComponent<MDAutoControl>();
        ctrol.time = duration;
        ctrol.Reset();

        tipObject.SetActive(true);
    }

    /// <summary>
    /// Places the arrow at the target's position plus the offset and restarts its MDAutoControl
    /// timer. The arrow's local z is not reset.
    /// </summary>
    public void ShowTipArrow(Transform t, float duration, Vector3 offset)
    {
        tipArrowObject.transform.position = t.position + offset;
        tipArrowObject.SetActive(true);

        MDAutoControl ctrol = tipArrowObject.GetComponent<MDAutoControl>();
        ctrol.time = duration;
        ctrol.Reset();

        tipObject.SetActive(true);
    }

    /// <summary>
    /// Unlike the Transform overload, the hand follows the actor through UIFollowTarget instead of
    /// staying at a fixed position.
    /// </summary>
    public void ShowTipHand(MDActor actor, float duration)
    {
        UIFollowTarget uft = tipHandObject.GetComponent<UIFollowTarget>();
        uft.target = actor.transform;
        uft.enabled = true;

        tipHandObject.SetActive(true);

        MDAutoControl ctrol = tipHandObject.GetComponent<MDAutoControl>();
        ctrol.time = duration;
        ctrol.Reset();

        tipObject.SetActive(true);
    }

    public void SetCombo(int n, int coinBonus)
    {
        comboControl.SetCombo(n);
        comboControl.SetCoinBonus(coinBonus);
    }

    /// <summary>
    /// Acts only when the requested visibility differs from the cached flag, so repeated calls are
    /// cheap.
    /// </summary>
    public void ShowHeroTransform(bool b)
    {
        if (_showHeroTransform != b)
        {
            _showHeroTransform = b;
            HeroTransformObject.SetActive(b);
        }
    }
    /// <summary>
    /// Switches the hero between robot and normal form through the current level. The button hides
    /// afterwards even when there is no level.
    /// </summary>
    private void OnBtnHeroTransform()
    {
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        if (level != null)
        {
            bool bRobot = MDHelper.GetHero().heroActor.actorProperty.actorType == ACTOR_TYPE.Hero_Robot;
            level.TransformHeroRobot(!bRobot);
        }
        ShowHeroTransform(false);
    }


    /// <summary>
    /// BLACK uses the second set of labels and any other faction uses the first. The same rule
    /// holds in SetActorCount, PlayBulletAnimation, ShowBulletCount and SetBulletCount.
    /// </summary>
    public void ShowActorCount(bool b, FACTION faction)
    {
        UILabel label;
        if (faction == FACTION.BLACK)
        {
            label = labelMyActorCount2;
        }
        else
        {
            label = labelMyActorCount;
        }

        label.transform.parent.gameObject.SetActive(b);
    }

    public void SetActorCount(int n, int max, FACTION faction)
    {
        UILabel label;
        if (faction == FACTION.BLACK)
        {
            label = labelMyActorCount2;
        }
        else
        {
            label = labelMyActorCount;
        }
        // Formats count and maximum with the localized "Actor_Count_Format". Red is used only when
        // n equals max exactly. Any other value, including one above max, stays white.
        string str = MDHelper.LoadString("Actor_Count_Format");
        label.text = string.Format(str, n, max);
        if (n == max)
        {
            label.color = Color.red;
        }
        else
        {
            label.color = Color.white;
        }
    }

    /// <summary>
    /// The label always shows "n/total". The progress bar moves only when total is positive, which
    /// avoids dividing by zero, so 3 of 10 gives 0.3.
    /// </summary>
    public void SetEnemyCount(int n, int total, bool doAnimation = false)
    {
        labelEnemyCount.text = n.ToString() + "/" + total.ToString();

        if (total > 0)
        {
            enemyProgress.SetValue((float)n / (float)total, doAnimation);
        }
    }

    public void SetBuildCost(int n)
    {
        labelBuildCost.text = "Build cost: " + n.ToString();
    }

    public void ShowBossAlarm()
    {
        bossAlarm.Show(true);
    }

    public void SetWeaponRampage(float f)
    {
        rampageProgress.sliderValue = f;
    }

    /// <summary>
    /// Any f of 0 or below hides the bar. Otherwise the slider shows 1 - f and the colour moves
    /// linearly from freezeClr1 toward freezeClr2. For example, f = 0.25 gives a slider of 0.75 and
    /// 75% of the first colour plus 25% of the second. Alpha stays 1 because the weights add up to
    /// 1.
    /// </summary>
    public void SetFreeze(float f)
    {
        if (f > 0)
        {
            freezeProgress.gameObject.SetActive(true);
            freezeProgress.sliderValue = 1.0f - f;
            freezeProgress.foreground.GetComponent<UISprite>().color = freezeClr1 * (1.0f - f) + freezeClr2 * f;
        }
        else
        {
            freezeProgress.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With b false the tip is only hidden. With b true it plays the tip animation and slides from
    /// this HUD's origin to the RampagePostion anchor, converted into this object's local space. It
    /// also restarts the back sprite's timer and the fore sprite's scale tween, and plays the
    /// "Rampage" sound.
    /// </summary>
    public void ShowSuper(bool b)
    {
        rampageTip.SetActive(b);
        if (b)
        {
            rampageTip.gameObject.animation.Play();
            TweenPosition tp = rampageTip.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.from = Vector3.zero;
				tp.to = transform.InverseTransformPoint(transform.FindChild("Anchor-Left/HeroHud/RampagePostion").position);
                tp.Reset();
                tp.Play(true);
            }

            Transform tRampageBack = rampageTip.transform.FindChild("Sprite_Rampage_Back");
            tRampageBack.gameObject.SetActive(true);
            tRampageBack.GetComponent<MDAutoControl>().Reset();

            Transform tRampageFore = rampageTip.transform.FindChild("Sprite_Rampage_Fore");
            tRampageFore.GetComponent<TweenScale>().Play(true);
            tRampageFore.GetComponent<TweenScale>().Reset();

            MDHelper.GetSoundManager().PlaySound("Rampage", false, false, false);
        }
    }
    
    /// <summary>
    /// Performs the same robot toggle as OnBtnHeroTransform, under a different handler.
    /// </summary>
    private void OnBtnHeroSlot()
    {
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        if (level != null)
        {
            bool bRobot = MDHelper.GetHero().heroActor.actorProperty.actorType == ACTOR_TYPE.Hero_Robot;
            level.TransformHeroRobot(!bRobot);
        }
        ShowHeroTransform(false);
        
    }

    /// <summary>
    /// true restarts the label's colour tween from the beginning. false only disables the tween, so
    /// the label keeps whatever colour it reached.
    /// </summary>
    public void PlayBulletAnimation(bool b, FACTION faction)
    {
        UILabel label;
        if (faction == FACTION.BLACK)
        {
            label = labelBulletCount2;
        }
        else
        {
            label = labelBulletCount;
        }

        TweenColor tweenColor = label.GetComponent<TweenColor>();
        if (tweenColor != null)
        {
            if (b)
            {
                tweenColor.Reset();
                tweenColor.Play(true);
            }
            else
            {
                tweenColor.enabled = false;
            }
        }
    }

    /// <summary>
    /// Shows or hides the ammo panel for one faction, then refreshes the count from the player.
    /// </summary>
    public void ShowBulletCount(bool b, FACTION faction)
    {
        UILabel label;
        if (faction == FACTION.BLACK)
        {
            label = labelBulletCount2;
        }
        else
        {
            label = labelBulletCount;
        }

        label.transform.parent.gameObject.SetActive(b);
        UpdateBulletCount();
    }
    /// <summary>
    /// Reads the player's robotBulletCount and picks the label from the hero's faction, falling
    /// back to RED when there is no hero.
    /// </summary>
    public void UpdateBulletCount()
    {
        FACTION faction = FACTION.RED;
        MDHero hero = MDHelper.GetHero();
        if (hero != null)
        {
            faction = hero.heroActor.GetFaction();
        }
        this.SetBulletCount(MDHelper.GetPlayer().robotBulletCount, faction);
    }
    public void SetBulletCount(int n, FACTION faction)
    {
        UILabel label;
        if (faction == FACTION.BLACK)
        {
            label = labelBulletCount2;
        }
        else
        {
            label = labelBulletCount;
        }

        // The count turns red at zero or below.
        if (n > 0)
        {
            label.color = Color.white;
        }
        else
        {
            label.color = Color.red;
        }

        string str = MDHelper.LoadString("Ammunition_Format");
        label.text = string.Format(str, n);
    }

    /// <summary>
    /// Returns the HUD to its idle state between runs: it hides the boss alarm, both ammo panels,
    /// the transform button and the rampage tip, stops the timer, and clears the tip restore
    /// content.
    /// </summary>
    public void Reset()
    {
        bossAlarm.Show(false);
        ShowBulletCount(false, FACTION.RED);
        ShowBulletCount(false, FACTION.BLACK);
        ShowHeroTransform(false);
        ShowSuper(false);

        timeController.StopTime();

        tipContent.SetRestoreContent(string.Empty);
        tipContent.gameObject.SetActive(false);
        tipContentComfirm.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarts cooldowns only on slots whose itemType is Strategy, so UpdateUI must set the types
    /// first. Every strategy button is then reset.
    /// </summary>
    public void StartLevel()
    {
        // update hero strategy cds
        for (int i = 0; i < SlotList.Length; i++)
        {
            MDActorUIItemSlot slot = SlotList[i];
            if (slot.itemType == ITEM_TYPE.Strategy)
            {
                slot.StartCD();
            }
        }

        foreach (MDUIStrategyBtn btn in StrategyObjects)
        {
            btn.Reset();
        }
    }

    /// <summary>
    /// Showing the robot hint also shows a 20-second localized tip. Hiding it only hides the hand,
    /// not the tip.
    /// </summary>
    public void ShowRobotTip(bool bShow)
    {
        tipRobotHandObject.gameObject.SetActive(bShow);
        if (bShow)
        {
            tipRobotHandObject.GetComponent<MDAutoControl>().Reset();
            ShowTipContent(MDHelper.LoadString("transform_robot_tip"), 20);
        }
    }

    /// <summary>
    /// Showing the speed hint adds a fixed English tip for 10 seconds. Hiding it leaves any tip in
    /// place.
    /// </summary>
    public void ShowSpeed2Tip(bool bShow)
    {
        tipSpeed2Object.gameObject.SetActive(bShow);
        if (bShow)
        {
            tipSpeed2Object.GetComponent<MDAutoControl>().Reset();
            ShowTipContent("Click speed checkbox to change the game speed", 10);
        }
    }

    public void SetScore(int score)
    {
        string s = MDHelper.LoadString("Score_Format");
        labelScore.text = string.Format(s, score);
    }
    private void OnCheckSpeedClick()
    {
        check2Speed.isChecked = !check2Speed.isChecked;
    }

    /// <summary>
    /// Acts like clicking slot index. Out-of-range indexes are ignored.
    /// </summary>
    public void BuildActor(int index)
    {
        if (index >= 0 && index < SlotList.Length)
        {
            SlotList[index].OnClick();
        }
    }

    public void ShowAimTarget(bool b, Vector3 pos)
    {
        aimTargetControl.gameObject.SetActive(b);
        if (b)
        {
            aimTargetControl.transform.position = pos;
        }
    }

    /// <summary>
    /// true makes the marker visible before the animation starts. false passes false to
    /// PlayAimAnimation and does not hide the object.
    /// </summary>
    public void PlayAimTarget(bool b)
    {
        if (b)
        {
            aimTargetControl.gameObject.SetActive(true);
        }

        aimTargetControl.PlayAimAnimation(b);
    }

    /// <summary>
    /// Pauses before opening the small shop. The shop panel is left to resume the game.
    /// </summary>
    public void OnShop()
    {
        MDHelper.GetGameManager().Pause();

        MDHelper.GetUIManager().ShowSmallShop(true , string.Empty);
    }

    /// <summary>
    /// Tries the checks in order and stops at the first that applies: an active cooldown shows an
    /// 8-second tip, a locked strategy shows its unlock star count for 10 seconds, and a strategy
    /// already waiting shows its name. Otherwise the strategy is bought with money, then with
    /// diamonds. If both fail, the game pauses and the diamond shop opens with a localized message.
    /// </summary>
    private void StartStrategy(MDStrategy.Strategy_Type type)
    {
        if (GetStrategyBtn(type).IsCD())
        {
            string str = MDHelper.LoadString("Strategy_CD_Tip");
            string tmp = MDHelper.GetStrategyManager().GetStrategyInfo(type).strategyName;
            tmp = MDHelper.LoadString(tmp);
            str = string.Format(str, tmp);

            ShowTipContent(str, 8);
        }
        else
        {
            MDStrategyManager.StrategyInfo strategyInfo = MDHelper.GetStrategyManager().GetStrategyInfo(type);
            if (strategyInfo == null || strategyInfo.locked)
            {
                string str = MDHelper.LoadString("Strategy_Lock_Format");
                str = string.Format(str, strategyInfo.unlockStar, MDHelper.LoadString(strategyInfo.strategyName));
                ShowTipContent(str, 10);
            }
            else
            {
                MDHero hero = MDHelper.GetHero();
                MDStrategy curStrategy = hero.GetCurrentStrategy();
                if (curStrategy != null)
                {
                    string str = MDHelper.LoadString("Strategy_Waiting_Start");
                    string tmp = MDHelper.GetStrategyManager().GetStrategyInfo(curStrategy.strategyType).strategyName;
                    tmp = MDHelper.LoadString(tmp);
                    str = string.Format(str, tmp);

                    ShowTipContent(str, 8);
                }
                else
                {
                    // Either successful purchase starts the strategy on the hero, starts the
                    // button cooldown and logs the KEY_BUILD_ACTOR event with the strategy type.
                    if (MDHelper.GetGameManager().GetCurrentLevel().BuyStrategy(type))
                    {
                        hero = MDHelper.GetHero();
                        hero.StartStrategy(type);
                        GetStrategyBtn(type).StartCD();
                        Debug.Log("StartStrategy");
                        MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_BUILD_ACTOR, MDMTAHelper.PARAM_TYPE, type.ToString());
                    }
                    else if (MDHelper.GetGameManager().GetCurrentLevel().BuyStrategyWithDiamond(type))
                    {
                        hero = MDHelper.GetHero();
                        hero.StartStrategy(type);
                        GetStrategyBtn(type).StartCD();
                        Debug.Log("StartStrategy");
                        MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_BUILD_ACTOR, MDMTAHelper.PARAM_TYPE, type.ToString());
                    }
                    else
                    {
                        string str = MDHelper.LoadString("Strategy_Need_Diamond");
                        string tmp = strategyInfo.strategyName;
                        tmp = MDHelper.LoadString(tmp);
                        str = string.Format(str, tmp);  

                        MDHelper.GetGameManager().Pause();
                        MDHelper.GetUIManager().ShowSmallDiamondShop(true  , str , false);
                    }
                }
            }
        }
    }

    private void OnStrategyFire()
    {
        StartStrategy(MDStrategy.Strategy_Type.Fire);
    }

    private void OnStrategyIce()
    {
        StartStrategy(MDStrategy.Strategy_Type.Ice);
    }
    
    private void OnStrategyShield()
    {
        StartStrategy(MDStrategy.Strategy_Type.Protecter);
    }

    private void OnStrategyThunder()
    {
        StartStrategy(MDStrategy.Strategy_Type.Thunder);
    }

    /// <summary>
    /// Refreshes only the buttons whose strategy has info in the strategy manager.
    /// </summary>
    public void UpdateStrategyUI()
    {
        foreach (MDUIStrategyBtn btn in StrategyObjects)
        {
            MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(btn.strategyType);
            if (info != null)
            {
                btn.UpdateUI();
            }
        }
    }

    /// <summary>
    /// A non-empty identifier with success true is handled by DoBuyFinish. For the four skill
    /// identifiers, the wait panel is hidden and the game resumed whether or not the purchase
    /// succeeded. That happens only if a level is Running and this HUD is active.
    /// </summary>
    private void OnBuyProduct(string strIdentifier, bool b)
    {
        if (!string.IsNullOrEmpty(strIdentifier) && b)
        {
            DoBuyFinish(strIdentifier);
        }

        if (strIdentifier == "com.selnolia.metaldefense.SkillFire" || 
            strIdentifier == "com.selnolia.metaldefense.SkillIce" || 
            strIdentifier == "com.selnolia.metaldefense.SkillThunder" || 
            strIdentifier == "com.selnolia.metaldefense.SkillShield")
        {
            MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
            if (level != null && level.GetLevelState() == MDLevel.LEVEL_STATE.Running && this.gameObject.activeSelf)
            {
                MDHelper.GetUIManager().uiControlWait.Show(false);
                MDHelper.GetGameManager().Resume();
            }
        }
    }

    /// <summary>
    /// Maps a skill product identifier to its strategy and then tries only the money purchase,
    /// without the diamond fallback. The buttons are refreshed whenever the strategy has info. The
    /// wait panel is hidden in every case, including for unknown identifiers.
    /// </summary>
    private void DoBuyFinish(string strIdentifier)
    {
        MDStrategy.Strategy_Type tmp = MDStrategy.Strategy_Type.None;
        if (strIdentifier == "com.selnolia.metaldefense.SkillFire")
        {
            tmp = MDStrategy.Strategy_Type.Fire;
        }
        else if (strIdentifier == "com.selnolia.metaldefense.SkillIce")
        {
            tmp = MDStrategy.Strategy_Type.Ice;
        }
        else if (strIdentifier == "com.selnolia.metaldefense.SkillThunder")
        {
            tmp = MDStrategy.Strategy_Type.Thunder;
        }
        else if (strIdentifier == "com.selnolia.metaldefense.SkillShield")
        {
            tmp = MDStrategy.Strategy_Type.Protecter;
        }

        if (tmp != MDStrategy.Strategy_Type.None)
        {
            MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(tmp);
            if (info != null)
            {
                if (MDHelper.GetGameManager().GetCurrentLevel().BuyStrategy(tmp))
                {
                    MDHero hero = MDHelper.GetHero();
                    hero.StartStrategy(tmp);
                    GetStrategyBtn(tmp).StartCD();
                    Debug.Log("StartStrategy");
                    MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_BUILD_ACTOR, MDMTAHelper.PARAM_TYPE, tmp.ToString());
                }
                this.UpdateStrategyUI();
            }
        }
        MDHelper.GetUIManager().uiControlWait.Show(false);
    }

    /// <summary>
    /// Places the arrow at the first strategy button, converted into this object's local space and
    /// moved 30 units up and 30 units left. It then shows a 10-second localized tip. false does
    /// nothing.
    /// </summary>
    public void ShowFirstStrategyTip(bool bShow)
    {
        if (bShow)
        {
            tipArrowObject.SetActive(true);
            Vector3 tmp = gameObject.transform.InverseTransformPoint(StrategyObjects[0].transform.position);
            tmp.y += 30;
            tmp.x -= 30;
            tipArrowObject.transform.localPosition = tmp;
            tipArrowObject.GetComponent<MDAutoControl>().Reset();
            ShowTipContent(MDHelper.LoadString("First_Strategy_Tip"), 10);
        }
    }

    private void OnDiamondChanged(int n)
    {
        SetDiamond(n);
    }

    /// <summary>
    /// Returns the first button whose strategyType matches, or null if none does.
    /// </summary>
    private MDUIStrategyBtn GetStrategyBtn(MDStrategy.Strategy_Type type)
    {
        MDUIStrategyBtn result = null;
        foreach (MDUIStrategyBtn btn in StrategyObjects)
        {
            if (btn.strategyType == type)
            {
                result = btn;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Does nothing when there is no hero or the hero has no current strategy.
    /// </summary>
    public void UpdateShowTipContent()
    {
        MDHero hero = MDHelper.GetHero();
        if (hero != null)
        {
            MDStrategy strategy = hero.GetCurrentStrategy();
            if (strategy != null)
            {
                string str = string.Empty;

                tipContentComfirm.gameObject.SetActive(false);
                tipObject.SetActive(false);

                if (!string.IsNullOrEmpty(str))
                {
                    tipContent.SetTip(str);
                    MDAutoControl ctrol = tipContent.GetComponent<MDAutoControl>();


                    ctrol.time = -1;

                    ctrol.Reset();
                    tipContent.gameObject.SetActive(true);
                    tipObject.SetActive(true);

                }
                else
                {
                    tipContent.gameObject.SetActive(false);
                    tipObject.SetActive(false);
                }
            }
        }
    }
}
