/*
 * Keeps the main menu's top bar in step with the player's money, stars, diamonds, honor and lives,
 * and routes its buttons to UI manager windows or game-state changes. Start sets the started flag,
 * hooks the player's change events and draws everything. After that, each event either redraws the
 * whole bar through UpdatePlayerInfo or updates one widget. UpdatePlayerInfo also reads
 * PlayerPrefs guide flags to decide which upgrade badges show and where the shared tip marker
 * sits. SetState hides the bar in play, selection and settings states and shows it with navigation
 * in any other state.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MDUIControlBase : MDUIControl
{
    public UILabel labelStars;
    public UILabel labelMoney;
    public UILabel labelDiamonds;
    public UILabel labelHonor;
    public UILabel labelTip;
    public GameObject soldierUpdateObject;
    public GameObject machineUpdateObject;
    public GameObject skillUpdateObject;
    public GameObject coinUpdateObject;
    public GameObject shopUpdateObject;
    public GameObject objNavigate;
    public GameObject objBonusLevel;
    public GameObject objBtnHero;
    public GameObject objHonor;
    public GameObject objGift;
    public GameObject objGift2;
    public GameObject objGiftTank;
    public GameObject objTreasure;
    public GameObject objLeaderboard;
    public GameObject objOption;

    public MDUILifeControl lifeControl;
    public MDUILifeAnimation lifeAnimation;

    public UICheckbox[] checkItems;

    /// <summary>
    /// Avatar currently on the hero button; UpdateHeroFace destroys and recreates it whenever the
    /// hero changes.
    /// </summary>
    MDUIAvatorControl _heroAvator;
    /// <summary>
    /// Stops UpdatePlayer from doing anything until Start has run, so calls that arrive earlier
    /// neither subscribe nor touch labels.
    /// </summary>
    private bool _started = false;

    // Use this for initialization
    void Start()
    {
        // Must be set before UpdatePlayer, or that call would return without subscribing or
        // drawing.
        _started = true;
        UpdatePlayer();
        UpdateHeroFace();

        if (MDHelper.IsPhonePlatform())
        {
            objLeaderboard.SetActive(true);
        }
        else
        {
            objLeaderboard.SetActive(false);
        }
    }

    public void UpdatePlayer()
    {
        if (_started)
        {
            MDPlayer p = MDHelper.GetPlayer();
            p.MoneyChangedEvent += OnMoneyChanged;
            p.StarChangedEvent += OnStarChanged;
            p.DiamondChangedEvent += OnDiamondChanged;
            p.heroChangeEvent += OnHeroChanged;
            p.HonorChangedEvent += OnHonorChanged;
            p.LifeChangedEvent += OnLifeChanged;
            p.LifePerncentChangeEvent += OnLifePercentChanged;

            UpdatePlayerInfo();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The money, star and diamond handlers ignore their argument and redraw the whole bar from the
    /// player.
    /// </summary>
    void OnMoneyChanged(int money)
    {
        UpdatePlayerInfo();
    }

    void OnStarChanged(int money)
    {
        UpdatePlayerInfo();
    }

    void OnDiamondChanged(int money)
    {
        UpdatePlayerInfo();
    }

    /// <summary>
    /// Honor changes touch only the honor label, not the rest of the bar.
    /// </summary>
    void OnHonorChanged(int honor)
    {
        labelHonor.text = honor.ToString();
    }

    void OnLifeChanged(int life)
    {
        // Skipped while the life widget is hidden; UpdatePlayerInfo pushes the current values
        // again on the next full refresh.
        if (lifeControl.gameObject.activeInHierarchy)
        {
            lifeControl.SetLife(life, true);
        }
    }

    void OnLifePercentChanged(float p, float totalTime)
    {
        if (lifeControl.gameObject.activeInHierarchy)
        {
            lifeControl.SetPercent(p, totalTime);
        }
    }

    public void SetState(MDGameManager.GAME_STATE state)
    {
        // Listed states hide the bar; any other state, such as level or the actor lists, shows it
        // and restores navigation.
        if (state == MDGameManager.GAME_STATE.menu ||
            state == MDGameManager.GAME_STATE.game ||
            state == MDGameManager.GAME_STATE.network_game ||
            state == MDGameManager.GAME_STATE.actor_Select ||
            state == MDGameManager.GAME_STATE.network_Actor_Select ||
            state == MDGameManager.GAME_STATE.option ||
            state == MDGameManager.GAME_STATE.about ||
            state == MDGameManager.GAME_STATE.help ||
            state == MDGameManager.GAME_STATE.game_Bonus)
        {
            Show(false);
        }
        else
        {
            Show(true);
            ShowNavigate(true);
        }
    }

    /// <summary>
    /// Closes the top open window first; only when none was closed does it step back by state:
    /// level defers to the level control, the three list states return to level, and other states
    /// do nothing.
    /// </summary>
    void OnBack()
    {
        ShowNavigate(true);

        MDUIManager uiManager = MDHelper.GetUIManager();
        if (uiManager.ClearWindow())
        {

        }
        else
        {
            MDGameManager.GAME_STATE state = MDHelper.GetGameManager().GameState;
            if (state == MDGameManager.GAME_STATE.level)
            {
				MDHelper.GetUIManager().uiControlLevel.OnBack();
            }
            else if (state == MDGameManager.GAME_STATE.Skill_List ||
                state == MDGameManager.GAME_STATE.Soldier_List ||
                state == MDGameManager.GAME_STATE.Machine_List)
            {
                MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
            }
        }
    }

    /// <summary>
    /// Full redraw: labels, upgrade badges, guide tip, honor button, life widget and treasure icon.
    /// </summary>
    public void UpdatePlayerInfo()
    {
        MDPlayer p = MDHelper.GetPlayer();
        labelStars.text = p.Stars.ToString();
        labelMoney.text = p.Money.ToString();
        labelDiamonds.text = p.Diamonds.ToString();
        labelHonor.text = p.Honors.ToString();

        // Badge visibility comes straight from stored flags, independent of the guide checks
        // below.
        bool soldierShow = PlayerPrefs.GetBool("soldier_update");
        bool machineShow = PlayerPrefs.GetBool("machine_update");
        bool skillShow = PlayerPrefs.GetBool("skill_update");
        bool shopShow = PlayerPrefs.GetBool("shop_update");
        bool canGetDaily = MDHelper.GetActivityManager().CanDoDailyAward();
        bool soldierTip = false;

        // One shared Tips marker serves both guides. The soldier hint puts it 20 units left of the
        // soldier button. The machine block runs afterwards, so when both upgrades are pending the
        // machine position wins.
        if (!PlayerPrefs.GetBool("guide_soldier_update"))
        {
            if (MDHelper.GetActorInfoManager().HasActorUnlockForUpgrade())
            {
                Transform tips = transform.Find("Anchor-LeftBottom/Navigate/Tips");
                Vector3 pos = tips.localPosition;

                pos.x = transform.Find("Anchor-LeftBottom/Navigate/RadioRoot/Button - Soldier").localPosition.x - 20;
                tips.localPosition = pos;
                soldierTip = true;

                tips.gameObject.SetActive(true);
            }
        }
        else
        {
            transform.Find("Anchor-LeftBottom/Navigate/Tips").gameObject.SetActive(false);
        }

        if (!PlayerPrefs.GetBool("guide_machine_update"))
        {
            if (MDHelper.GetActorInfoManager().HasMachineUnlockForUpgrade())
            {
                Transform tips = transform.Find("Anchor-LeftBottom/Navigate/Tips");
                Vector3 pos = tips.localPosition;

                pos.x = transform.Find("Anchor-LeftBottom/Navigate/RadioRoot/Button - Machine").localPosition.x - 20;
                tips.localPosition = pos;

                tips.gameObject.SetActive(true);
            }
        }
        else if (!soldierTip)
        {
            transform.Find("Anchor-LeftBottom/Navigate/Tips").gameObject.SetActive(false);
        }

        soldierUpdateObject.SetActive(soldierShow);
        machineUpdateObject.SetActive(machineShow);
        skillUpdateObject.SetActive(skillShow);
        shopUpdateObject.SetActive(shopShow);

        // The honor button shows only while the player has VS play enabled.
        objHonor.SetActive(MDHelper.GetPlayer().IsVSPlayEnable());

        // Written directly, so the life widget resyncs even though the event handlers skip it
        // while it is inactive.
        lifeControl.SetLife(p.Lifes, true);
        lifeControl.SetPercent(p.GetLifePercent(), p.lifesDuration);

        UpdateShowTreasure();
    }

    public void ShowNavigate(bool b)
    {
        // Navigation and the option button always show and hide together.
        objNavigate.SetActive(b);
        objOption.SetActive(b);
    }

    /// <summary>
    /// Marks the soldier guide seen before redrawing, so the tip hides at once, then opens the
    /// soldier list and shows the Shop window with false.
    /// </summary>
    public void OnSoldierList()
    {
        MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_SOLDIER);
        PlayerPrefs.SetBool("guide_soldier_update", true);
        UpdatePlayerInfo();
        MDHelper.GetUIManager().ShowActorList(MDUIControlActorList.LIST_TYPE.soldier);
        MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Shop, false);
    }

    public void OnMachineList()
    {
        // The machine guide counts as seen only if an upgrade was actually pending; otherwise the
        // hint can still appear later.
        if (MDHelper.GetActorInfoManager().HasMachineUnlockForUpgrade())
        {
            PlayerPrefs.SetBool("guide_machine_update", true);
        }
        UpdatePlayerInfo();
        MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_MACHINE);
        MDHelper.GetUIManager().ShowActorList(MDUIControlActorList.LIST_TYPE.machine);
        MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Shop, false);
    }

    public void OnSkillList()
    {
        MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_SKILL);
        MDHelper.GetUIManager().ShowActorList(MDUIControlActorList.LIST_TYPE.skill);
        MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Shop, false);
    }

    public void OnShop()
    {
        MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Shop, true);
    }

    /// <summary>
    /// Hands the level manager's bonus level to the game manager before switching state, so the
    /// bonus state starts with it set.
    /// </summary>
    public void OnLevelBonus()
    {
        MDHelper.GetGameManager().SetLevelBonus(MDHelper.GetLevelManager().levelBonus);
        MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.game_Bonus;
    }

    public void ShowTip(string str)
    {
        // The tip is suppressed while the gift, bonus or treasure icon shows; a null or empty
        // string hides the label.
        if (!objGift.activeSelf && !objBonusLevel.activeSelf && !objTreasure.activeSelf)
        {
            labelTip.text = str;
            labelTip.gameObject.SetActive(!string.IsNullOrEmpty(str));
        }
    }

    public void OnMoney()
    {
        // Grants the daily award if possible; when none is granted, the button opens the shop
        // instead.
        if (!MDHelper.GetActivityManager().DoDailyAward())
        {
            OnShop();
        }
    }

    public void OnDiamond()
    {
        OnShop();
    }

    public void UpdateShowBonusLevel()
    {
        bool b = MDHelper.GetPlayer().CanShowBonusLevel();
        objBonusLevel.SetActive(b);
        // The bonus icon and the tip label never show together; the bonus icon wins.
        if (b)
        {
            labelTip.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Bonus and treasure icons refresh on both show and hide; gift icons refresh only when shown.
    /// </summary>
    public virtual void Show(bool b)
    {
        gameObject.SetActive(b);
        UpdateShowBonusLevel();
        UpdateShowTreasure();
        if (b)
        {
            UpdateShowGift();
        }
    }

    void OnHero()
    {
        MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Avator, true);
    }

    void OnHeroChanged(string heroType, string avatorType)
    {
        UpdateHeroFace();
    }

    /// <summary>
    /// The old avatar is destroyed before a new one is made under the hero button; z = -1 puts it
    /// in front of the button.
    /// </summary>
    void UpdateHeroFace()
    {
        if (_heroAvator != null)
        {
            Destroy(_heroAvator.gameObject);
        }

        string heroType = MDHelper.GetPlayer().GetHeroType();
        _heroAvator = MDHelper.CreateUIHeroAvatorSmall(objBtnHero, heroType, MDHelper.GetPlayer().GetAvatorType(heroType));
        if (_heroAvator != null)
        {
            _heroAvator.gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
        }
    }

    void OnHonor()
    {
        MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Honor, true);
    }

    void OnClickGift()
    {
        // The flag is saved before UpdateShowGift runs, so the redraw already sees it.
        PlayerPrefs.SetBool("guide_show_gift", true);

        MDHelper.GetUIManager().ShowGiftWindow(true, false, false);
        UpdateShowGift();
    }

    void OnClickGiftTank()
    {
        PlayerPrefs.SetBool("guide_show_giftTank", true);

        MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.GiftTank, true);
        UpdateShowGift();
    }

    /// <summary>
    /// Zero stars hides all gift icons. With one or more stars and guide_buy_gift unset, only
    /// objGift2 is shown, and objGiftTank is left as it was. Once guide_buy_gift is set, the tank
    /// icon shows at 40 or more stars until guide_buy_giftTank is set. Example: 45 stars with gift
    /// bought and tank not bought shows the tank and hides objGift2. objGift is hidden in every
    /// case.
    /// </summary>
    public void UpdateShowGift()
    {
        if (MDHelper.GetPlayer().Stars >= 1)
        {
            if (!PlayerPrefs.GetBool("guide_buy_gift"))
            {
                objGift2.SetActive(true);
            }
            else
            {
                if (MDHelper.GetPlayer().Stars >= 40)
                {
                    if (!PlayerPrefs.GetBool("guide_buy_giftTank"))
                    {
                        objGiftTank.SetActive(true);
                    }
                    else
                    {
                        objGiftTank.SetActive(false);
                    }
                }
                else
                {
                    objGiftTank.SetActive(false);
                }

                objGift2.SetActive(false);
            }
            objGift.SetActive(false);
        }
        else
        {
            objGift.SetActive(false);
            objGift2.SetActive(false);
            objGiftTank.SetActive(false);
        }
    }

    public void OnClickOption()
    {
        MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_OPTION);
        MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.option;
    }

    public void OnClickLeaderboard()
    {
        MDHelper.GetGameCenterManager().ShowLeaderboard();
        MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_LEADERBOARD);
    }

    public void UpdateLife()
    {

    }

    public void DoUseLifeAnimation(GameObject toObject)
    {
        // Both world positions are converted into this panel's local space, so the animation runs
        // from the life slider to the target inside the panel.
        Vector3 from = transform.InverseTransformPoint(lifeControl.lifeSlider.transform.position);
        Vector3 to = transform.InverseTransformPoint(toObject.transform.position);

        lifeAnimation.StartAnimation(from, to);
    }

    /// <summary>
    /// Clears every item checkbox only while the actor list is not active; while it is open, the
    /// selection is left alone.
    /// </summary>
    public void UpdateItemSelect()
    {
        if (!MDHelper.GetUIManager().uiControlActorList.gameObject.activeSelf)
        {
            foreach (var i in checkItems)
            {
                i.isChecked = false;
            }
        }
    }

    public void OnClickTreasure()
    {
        MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Treasure, true);
    }

    public void UpdateShowTreasure()
    {
    }
}
