/*
 * Runs the game's NGUI screens. SetState hides a fixed set of inspector-assigned screen controls
 * and then shows the one that matches the new game state. Popup windows are held in windowsInfos,
 * where each entry's index is a WINDOW_TYPE value. Each popup is instantiated from a Resources
 * prefab under uiRoot the first time its uiControl is read. A few standalone controls use the same
 * lazy pattern through their own prefab-name fields. Most Show* helpers look up an entry, take the
 * window's specific component and pass data to it.
 */
using UnityEngine;
using PreviewLabs;

public class MDUIManager : MonoBehaviour
{
    /// <summary>
    /// An inspector-editable entry that pairs a window type with a prefab name under
    /// Resources/Prefabs. The control is created the first time uiControl is read and is cached in
    /// _uiControl after that.
    /// </summary>
    [System.Serializable]
    public class tagWindowInfo
    {
        /// <summary>
        /// GetWindowInfo finds entries by array position, not by this field. Here the field only
        /// matters for the ActorTrain setup in uiControl.
        /// </summary>
        public MDUIManager.WINDOW_TYPE windowType;
        public string prefabUIControl;

        private MDUIControl _uiControl;

        /// <summary>
        /// Checks the cache without loading anything, unlike reading uiControl. AutoHide and
        /// ClearWindow use it so that hiding windows never instantiates prefabs.
        /// </summary>
        public bool isLoaded()
        {
            return _uiControl != null;
        }

        public MDUIControl uiControl
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed object as null. A window
                // whose GameObject was destroyed is therefore recreated on its next access.
                if (_uiControl == null)
                {
                    GameObject prefab = (GameObject)Resources.Load("Prefabs/" + prefabUIControl, typeof(GameObject));
                    GameObject go = NGUITools.AddChild(MDHelper.GetUIManager().uiRoot, prefab);
                    _uiControl = go.GetComponent<MDUIControl>();

                    // The actor training window needs the preview parent, camera and background
                    // that the manager holds. They are assigned once here at creation, and
                    // ShowActorTrain assigns them again before each display.
                    if (windowType == MDUIManager.WINDOW_TYPE.ActorTrain)
                    {
                        MDUIControlActorTrain actorTrain = _uiControl.GetComponent<MDUIControlActorTrain>();
                        MDUIManager uiManager = MDHelper.GetUIManager();
                        actorTrain.PreviewObjectParent = uiManager.actorTrainPreviewParent;
                        actorTrain.PreviewCemera = uiManager.actorTrainPreviewCamera;
                        actorTrain.PreviewBackground = uiManager.actorTrainPreviewBackground;
                    }
                }


                return _uiControl;
            }
        }
    }

    /// <summary>
    /// Must be ordered so that element N is the entry for WINDOW_TYPE value N. Types past the end
    /// of the array get null from GetWindowInfo.
    /// </summary>
    public tagWindowInfo[] windowsInfos;

    // 所有Ui控件
    public MDUIControlBase uiControlBase;
    public MDUIControlMenuNew uiControlMenuNew;
    public MDUIControlLevelSelect uiControlLevel;
    public MDUIControlActorSelect uiControlActorSelect;
    public MDUIControlScene uiControlScene;
    public MDUIControlActorList uiControlActorList;
    public MDUIControlResultBoard uiControlResultBoard;
    public MDUIControlDefeatedBoard uiControlDefeatedBoard;
    public MDUIControlPause uiControlPause;

    public MDUIControlMessageBox uiControlMessageBox;
    public MDUIComfirmBox uiControlComfirmBox;

    /// <summary>
    /// Not serialized; it is filled on the first call to GetTutorial.
    /// </summary>
    MDUIControlTutorial uiControlTutorial;
    /// <summary>
    /// Created from prefabUIControlSceneBonus on first read and cached. SetState reads this
    /// property, so the first state change creates this UI if it does not exist yet.
    /// </summary>
    public MDUIControlSceneBonus uiControlSceneBonus
    {
        get
        {
            if (_uiControlSceneBonus == null)
            {
                GameObject prefab = (GameObject)Resources.Load("Prefabs/" + prefabUIControlSceneBonus, typeof(GameObject));
                GameObject go = NGUITools.AddChild(uiRoot, prefab);
                _uiControlSceneBonus = go.GetComponent<MDUIControlSceneBonus>();
            }
            return _uiControlSceneBonus;
        }
    }
    public MDUIControlUnlockTipWnd uiControlUnlockTipWnd;

    /// <summary>
    /// Goes through the NetworkLoading entry rather than a field, so reading it loads that window.
    /// It is null when the array has no entry for that type.
    /// </summary>
    public MDUIControlLoading uiControlLoading
    {
        get
        {
            MDUIControlLoading ui = null;

            tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.NetworkLoading);
            if (info != null && info.uiControl != null)
            {
                ui = info.uiControl.GetComponent<MDUIControlLoading>();
            }

            return ui;
        }
    }

    /// <summary>
    /// Same lookup as uiControlLoading, but through the Conversation entry.
    /// </summary>
    public MDUIControlConversation uiControlConversation
    {
        get
        {
            MDUIControlConversation ui = null;

            tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.Conversation);
            if (info != null && info.uiControl != null)
            {
                ui = info.uiControl.GetComponent<MDUIControlConversation>();
            }

            return ui;
        }
    }

    /// <summary>
    /// Loaded from prefabUIControlOption on first read and cached. SetState also reads it on every
    /// call, so the first state change creates it.
    /// </summary>
    public MDUIControlOption uiControlOption
    {
        get
        {
            if (_uiControlOption == null)
            {
                GameObject prefab = (GameObject)Resources.Load("Prefabs/" + prefabUIControlOption, typeof(GameObject));
                GameObject go = NGUITools.AddChild(uiRoot, prefab);
                _uiControlOption = go.GetComponent<MDUIControlOption>();
            }
            return _uiControlOption;
        }
    }
    /// <summary>
    /// Resolved through the SkillTrain entry of windowsInfos, not through the prefab-name field
    /// below.
    /// </summary>
    public MDUIControlSkillTrain uiControlSkillTrain
    {
        get
        {
            MDUIControlSkillTrain ui = null;

            tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.SkillTrain);
            if (info != null && info.uiControl != null)
            {
                ui = info.uiControl.GetComponent<MDUIControlSkillTrain>();
            }

            return ui;
        }
    }

    public string prefabUIControlSkillTrain;
    MDUIControlSkillTrain _uiControlSkillTrain;

    public string prefabUIControlOption;
    MDUIControlOption _uiControlOption;

    public string prefabUIControlShop;
    MDUIControlShop _uiControlShop;

    public string prefabUIControlSceneBonus;
    MDUIControlSceneBonus _uiControlSceneBonus;

    public string prefabUIControlBonusResult;
    MDUILevelBonusResult _uiControlLevelBonusResult;
    public string prefabUIControlVSResult;
    MDUIControlVSResult _uiControlVSResult;

    public string prefabUIControlRegion;
    MDUIControlRegion _uiControlRegion;

    public string prefabUIControlAvator;
    MDUIControlAvator _uiControlAvator;

    public string prefabUIControlTrain;
    public MDUIControlActorTrain _uiControlTrain;

    public string prefabUIControlHonor;
    MDUIControlHonor _uiControlHonor;

    public string prefabUIControlBossDanger;
    MDUIControlBossDanger _uiControlBossDanger;
    /// <summary>
    /// Loaded on first read and cached, like the other single controls.
    /// </summary>
    public MDUIControlBossDanger uiControlBossDanger
    {
        get
        {
            if (_uiControlBossDanger == null)
            {
                GameObject prefab = (GameObject)Resources.Load("Prefabs/" + prefabUIControlBossDanger, typeof(GameObject));
                GameObject go = NGUITools.AddChild(uiRoot, prefab);
                _uiControlBossDanger = go.GetComponent<MDUIControlBossDanger>();
            }
            return _uiControlBossDanger;
        }
    }

    public string prefabUIControlTeach;
    MDUIControlTeach _uiControlTeach;
    public MDUIControlTeach uiControlTeach
    {
        get
        {
            if (_uiControlTeach == null)
            {
                GameObject prefab = (GameObject)Resources.Load("Prefabs/" + prefabUIControlTeach, typeof(GameObject));
                GameObject go = NGUITools.AddChild(uiRoot, prefab);
                _uiControlTeach = go.GetComponent<MDUIControlTeach>();
            }
            return _uiControlTeach;
        }
    }

    public string prefabUIControlWait;
    MDUIControlWaiting _uiControlWait;
    public MDUIControlWaiting uiControlWait
    {
        get
        {
            if (_uiControlWait == null)
            {
                GameObject prefab = (GameObject)Resources.Load("Prefabs/" + prefabUIControlWait, typeof(GameObject));
                GameObject go = NGUITools.AddChild(uiRoot, prefab);
                _uiControlWait = go.GetComponent<MDUIControlWaiting>();
            }
            return _uiControlWait;
        }
    }

    public GameObject actorTrainPreviewParent;
    public Camera actorTrainPreviewCamera;
    public GameObject actorTrainPreviewBackground;
    public GameObject uiRoot;

    public string uiControlTutorialPrefab;
    /// <summary>
    /// Resolved through the Lotto entry. An array shorter than 24 elements makes this null.
    /// </summary>
    public MDUIControlLotto uiControlLotto
    {
        get
        {
            MDUIControlLotto ui = null;

            tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.Lotto);
            if (info != null && info.uiControl != null)
            {
                ui = info.uiControl.GetComponent<MDUIControlLotto>();
            }

            return ui;
        }
    }
    public UIAnchor anchorAll;
    public GameObject background;
    public GameObject tipContentObject;
    /// <summary>
    /// Captured once in Awake. Screen size changes after that are not seen by FixResolution.
    /// </summary>
    float _sreenWidth;
    float _sreenHeight;


    //---------------------------------------------------------------------------

    public enum WINDOW_TYPE
    {
        /// <summary>
        /// Each value is also an index into windowsInfos. Inserting or renumbering members changes
        /// which inspector entry every later type resolves to.
        /// </summary>
        Shop = 0,
        Honor = 1,
        Avator = 2,
        ActorTrain = 3,
        SkillTrain = 4,
        Option = 5,
        Bonue_Victory = 6,
        Region = 7,
        VSResult = 8,
        ActorUnlock = 9,
        NetworkLoading = 10,
        SmallShop = 11,
        Gift = 12,
        LifeShop = 13,
        Reborn = 14,
        SmallMoneyShop = 15,
        SmallBulletShop = 16,
        Gift2 = 17,
        StrategyShop = 18,
        Conversation = 19,
        GiftTank = 20,
        SmallDiamondShop = 21,
        Treasure = 22,
        Lotto = 23,
        Dial = 24,

    }

    void Awake()
    {
        _sreenWidth = Screen.width;
        _sreenHeight = Screen.height;
    }



    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Stretches anchorAll horizontally by the screen's aspect ratio divided by the 960:640
    /// reference ratio. The y and z scale are left as they were.
    /// </summary>
    void FixResolution()
    {
        float scale= 0.0f;

        // Example: 1136x640 gives 1136*640/(960*640) ≈ 1.183, and 960x640 gives exactly 1. A zero
        // height yields infinity or NaN.
        scale = (_sreenWidth * 640) / (960 * _sreenHeight);

        // The Vector3 scale is widened to a Vector4 (w = 0) and narrowed back on assignment, so
        // only x changes.
        Vector4 scaleVec =  anchorAll.transform.localScale;
        scaleVec.x = scale;

        anchorAll.transform.localScale = scaleVec;
      

    }

    // Update is called once per frame
    void Update()
    {
    }

    public MDUIControlScene GetSceneUI()
    {
        return uiControlScene;
    }

    /// <summary>
    /// Works in three steps: hide every screen, let uiControlBase react to the state, then show the
    /// matching screen. States with no branch below leave all these screens hidden.
    /// </summary>
    public void SetState(MDGameManager.GAME_STATE state)
    {
        // No null check here, so uiControlMenuNew must be assigned in the inspector.
        uiControlMenuNew.gameObject.SetActive(false);
        if (uiControlScene != null)
        {
            uiControlScene.gameObject.SetActive(false);
        }
        if (uiControlResultBoard != null)
        {
            uiControlResultBoard.Show(false);
        }
        if (uiControlLevel != null)
        {
            uiControlLevel.gameObject.SetActive(false);
        }
        if (uiControlActorSelect != null)
        {
            uiControlActorSelect.gameObject.SetActive(false);
        }
        if (uiControlActorList != null)
        {
            uiControlActorList.gameObject.SetActive(false);
        }
        // Reading these lazy properties creates their UI if it is missing, so these checks pass
        // once their prefabs have been created.
        if (uiControlOption != null)
        {
            uiControlOption.gameObject.SetActive(false);
        }
        if (uiControlSceneBonus != null)
        {
            uiControlSceneBonus.gameObject.SetActive(false);
        }

        uiControlBase.SetState(state);

        // Gameplay states remove the menu background and close any open popup windows.
        if (state == MDGameManager.GAME_STATE.game || state == MDGameManager.GAME_STATE.network_game || state == MDGameManager.GAME_STATE.game_Bonus)
        {
            background.SetActive(false);
            ClearWindow();
        }
        else
        {
            background.SetActive(true);
        }

        if (state == MDGameManager.GAME_STATE.menu)
        {
            uiControlMenuNew.Show(true);
        }
        else if (state == MDGameManager.GAME_STATE.game)
        {
            uiControlScene.Show(true);
            // Single-player always starts the scene as the RED faction. The network branch asks
            // the network manager for the local faction.
            uiControlScene.ReStart(false,FACTION.RED);
        }
        else if (state == MDGameManager.GAME_STATE.network_game)
        {
            uiControlScene.Show(true);
            uiControlScene.ReStart(true, MDHelper.GetNetworkManager().GetMyFaction());
        }
        else if (state == MDGameManager.GAME_STATE.level)
        {
            uiControlLevel.Show(true);
        }
        else if (state == MDGameManager.GAME_STATE.actor_Select || state == MDGameManager.GAME_STATE.network_Actor_Select)
        {
            uiControlActorSelect.Show(true);
        }
        else if (state == MDGameManager.GAME_STATE.Soldier_List)
        {
            uiControlActorList.Show(true);
            uiControlActorList.ShowActorList(MDUIControlActorList.LIST_TYPE.soldier);
        }
        else if (state == MDGameManager.GAME_STATE.Machine_List)
        {
            uiControlActorList.Show(true);
            uiControlActorList.ShowActorList(MDUIControlActorList.LIST_TYPE.machine);
        }
        else if (state == MDGameManager.GAME_STATE.Skill_List)
        {
            uiControlActorList.Show(true);
            uiControlActorList.ShowActorList(MDUIControlActorList.LIST_TYPE.skill);
        }
        else if (state == MDGameManager.GAME_STATE.option || state == MDGameManager.GAME_STATE.about || state == MDGameManager.GAME_STATE.help)
        {
            uiControlOption.Show(true);
            uiControlOption.SetState(state);
        }
        else if (state == MDGameManager.GAME_STATE.game_Bonus)
        {
            uiControlSceneBonus.Show(true);
        }

    }

    /// <summary>
    /// A time of -1 (the default) leaves the tip's MDAutoControl disabled. Any other value is given
    /// to MDAutoControl, which is reset and enabled.
    /// </summary>
    public void ShowTipContent(string strContent , float time = -1)
    {
        // Needs a child named UILabel under tipContentObject. Without it FindChild returns null
        // and this line throws.
        UILabel label = tipContentObject.transform.FindChild("UILabel").GetComponent<UILabel>();
        label.text = strContent;

        tipContentObject.SetActive(true);

        // Exact float comparison against the -1 sentinel; any other value, including 0, takes the
        // timed path.
        if (time != -1)
        {
            MDAutoControl autoControl =  tipContentObject.GetComponent<MDAutoControl>();
            autoControl.time = time;
            autoControl.Reset();
            autoControl.enabled = true;
        }
        else
        {
            MDAutoControl autoControl = tipContentObject.GetComponent<MDAutoControl>();
            autoControl.enabled = false;
        }
    }

    public void HideTipContent()
    {
        tipContentObject.SetActive(false);
    }

    public void ShowMessageBox(string title , string content)
    {
        uiControlMessageBox.ShowMessage(title, content);
    }

    public void ShowMessageBoxLocalize(string title , string content)
    {
        // Both arguments are keys passed through MDHelper.LoadString, not display text.
        string titlelocalize = MDHelper.LoadString(title);
        string contentlocalize = MDHelper.LoadString(content);
        uiControlMessageBox.ShowMessage(titlelocalize, contentlocalize);
    }

    //按确定 不一定取消
    public void ShowMessageBoxLocalize2(string title, string content,MDUIControlMessageBox.ComfirmDelegate d)
    {
        string titlelocalize = MDHelper.LoadString(title);
        string contentlocalize = MDHelper.LoadString(content);
        // Same key lookup as ShowMessageBoxLocalize, but the delegate goes to ShowMessage2.
        uiControlMessageBox.ShowMessage2(titlelocalize, contentlocalize,d);
    }

    public void ShowComfirmBox(string title, string content, MDUIComfirmBox.ComfirmDelegate d)
    {
        uiControlComfirmBox.ShowMessage(title, content,d);
    }

    /// <summary>
    /// Key lookup as above; the confirm box receives the delegate.
    /// </summary>
    public void ShowComfirmBoxLocalize(string title, string content, MDUIComfirmBox.ComfirmDelegate d)
    {
        string titlelocalize = MDHelper.LoadString(title);
        string contentlocalize = MDHelper.LoadString(content);
        uiControlComfirmBox.ShowMessage(titlelocalize, contentlocalize, d);
    }

    public void UpateActorPanel()
    {
        // Refreshes the actor list, actor selection and player info together. None of the three is
        // null-checked.
        uiControlActorList.UpdateUI();
        uiControlActorSelect.UpdateActor();

        uiControlBase.UpdatePlayerInfo();
    }

    public MDUIControlTutorial GetTutorial()
    {
        // Created on the first call and cached. AddChild places children at the local origin, and
        // only the tutorial is moved to z = -10.
        if (uiControlTutorial == null)
        {
            GameObject prefab = null;
            prefab = (GameObject)Resources.Load("Prefabs/" + uiControlTutorialPrefab, typeof(GameObject));

            GameObject go = NGUITools.AddChild(uiRoot, prefab);
            go.transform.localPosition = new Vector3(0, 0, -10);
            uiControlTutorial = go.GetComponent<MDUIControlTutorial>();
        }

        return uiControlTutorial;
    }

    public void DestoryTutorial()
    {
    }

    //-----------------------------------------窗口代码------------------------------------------------------


    public void ShowVSResult(bool victory, bool show)
    {
        // The VS result is shown by the NetworkLoading window's control, not the VSResult entry.
        // When show is false nothing happens here.
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.NetworkLoading);
        if (info != null && info.uiControl != null && show)
        {
            MDUIControlLoading ui = info.uiControl.GetComponent<MDUIControlLoading>();
            ui.ShowVSResult(victory);
            ui.Show(true);
        }
    }

    public void ShowBonusResult(int money)
    {
        // Uses the Bonue_Victory entry, which creates that window if needed.
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.Bonue_Victory);
        if (info != null && info.uiControl != null)
        {
            MDUILevelBonusResult ui = info.uiControl.GetComponent<MDUILevelBonusResult>();
            ui.ShowResult(money);
        }
    }

    /// <summary>
    /// Maps the enum value straight to an array index. Out-of-range values, such as Lotto (23) with
    /// a 20-element array, return null instead of throwing.
    /// </summary>
    tagWindowInfo GetWindowInfo(WINDOW_TYPE type)
    {
        tagWindowInfo ret = null;

        int index = (int)type;
        if (index >= 0 && index < windowsInfos.Length)
        {
            ret = windowsInfos[index];
        }

        return ret;
    }

    /// <summary>
    /// Hides every loaded window before acting, so through this path at most one array window stays
    /// visible. With b false, all of them end up hidden.
    /// </summary>
    public void ShowWindow(WINDOW_TYPE type, bool b)
    {
        AutoHide();

        tagWindowInfo info = GetWindowInfo(type);
        if (info != null && info.uiControl != null)
        {
            info.uiControl.Show(b);
        }


    }

    /// <summary>
    /// Visits only windows already created. Entries never opened stay unloaded.
    /// </summary>
    void AutoHide()
    {
        foreach (tagWindowInfo info in windowsInfos)
        {
            if (info.isLoaded())
            {
                info.uiControl.Show(false);
            }
        }
    }

    /// <summary>
    /// Returns true if at least one loaded, active window was hidden, so a caller can tell whether
    /// anything was closed. Inactive or unloaded windows do not count.
    /// </summary>
    public bool ClearWindow()
    {
        bool ret = false;

        foreach (tagWindowInfo info in windowsInfos)
        {
            if (info.isLoaded() && info.uiControl.gameObject.activeSelf)
            {
                info.uiControl.Show(false);
                ret = true;
            }
        }
        return ret;
    }

    public void Clear()
    {
        // No null check, so the actor select control must be assigned.
        uiControlActorSelect.Clear();

        tagWindowInfo actorTrainInfo = GetWindowInfo(WINDOW_TYPE.ActorTrain);
        // Reading uiControl here creates the actor training window if it was never opened, only to
        // clear it.
        if (actorTrainInfo != null && actorTrainInfo.uiControl != null)
        {
            MDUIControlActorTrain uiControlActorTrain = actorTrainInfo.uiControl.GetComponent<MDUIControlActorTrain>();
            uiControlActorTrain.Clear();
        }
    }

    /// <summary>
    /// Re-assigns the preview objects on every call before showing the actor.
    /// </summary>
    public void ShowActorTrain(ACTOR_TYPE type)
    {
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.ActorTrain);
        if (info != null && info.uiControl != null)
        {
            MDUIControlActorTrain ui = info.uiControl.GetComponent<MDUIControlActorTrain>();
            ui.PreviewObjectParent = actorTrainPreviewParent;
            ui.PreviewCemera = actorTrainPreviewCamera;
            ui.PreviewBackground = actorTrainPreviewBackground;
            ui.ShowActorInfo(type);
        }
    }

    public void ShowActorUnlock(ACTOR_TYPE type)
    {
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.ActorUnlock);
        if (info != null && info.uiControl != null)
        {
            MDUIControlActorUnlock ui = info.uiControl.GetComponent<MDUIControlActorUnlock>();
            ui.ShowActorInfo(type);
        }
    }

    public void ShowSmallShop(bool show, string strTip)
    {
        // These small-shop helpers skip the null checks used elsewhere. The entry for their type
        // must exist and its prefab must carry MDUIControlSmallShop, or these lines throw.
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.SmallShop);
        MDUIControlSmallShop ui = info.uiControl.GetComponent<MDUIControlSmallShop>();
        // The tip is set only when showing; hiding keeps the previous text.
        if (show)
        {
            ui.SetTip(strTip);
        }
        ui.Show(show);
    }

    public void ShowSmallMoneyShop(bool show, string strTip)
    {
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.SmallMoneyShop);
        MDUIControlSmallShop ui = info.uiControl.GetComponent<MDUIControlSmallShop>();
        if (show)
        {
            ui.SetTip(strTip);
        }
        ui.Show(show);
    }

    public void ShowSmallDiamondShop(bool show, string strTip , bool fromReborn)
    {
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.SmallDiamondShop);
        MDUIControlSmallShop ui = info.uiControl.GetComponent<MDUIControlSmallShop>();
        if (show)
        {
            ui.SetTip(strTip);
            // The shop type is chosen only when showing. When hiding, shopType keeps its last
            // value.
            if (fromReborn)
            {
                ui.shopType = MDUIControlSmallShop.SMALL_SHOP_TYPE.SmallRebornDiamondShop;
            }
            else
            {
                ui.shopType = MDUIControlSmallShop.SMALL_SHOP_TYPE.SmallDiamondShop;
            }
        }
        ui.Show(show);
    }

    public void ShowSmallBulletShop(bool show, string strTip)
    {
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.SmallBulletShop);
        MDUIControlSmallShop ui = info.uiControl.GetComponent<MDUIControlSmallShop>();
        if (show)
        {
            ui.SetTip(strTip);
        }
        ui.Show(show);
    }

    public void ShowActorList(MDUIControlActorList.LIST_TYPE type)
    {
        // Forwards straight to the actor list control without the ShowWindow hide-all step.
        uiControlActorList.Show(true);
        uiControlActorList.ShowActorList(type);
    }

    public void ShowRebornWindow(bool show)
    {
        // No null checks, so the Reborn entry must exist.
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.Reborn);
        MDUIControlReborn ui = info.uiControl.GetComponent<MDUIControlReborn>();
        ui.Show(show);
    }

    public void ShowGiftWindow(bool show , bool fromPlayButton , bool firstShow = false)
    {

        // Once the guide_buy_gift flag is stored, the method returns at once, so even hide
        // requests are ignored.
        if (PreviewLabs.PlayerPrefs.GetBool("guide_buy_gift"))
        {
            return;
        }

        // Uses the Gift2 entry, not Gift.
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.Gift2);
        MDUIControlGift ui = info.uiControl.GetComponent<MDUIControlGift>();
        if (show)
        {
            ui.SetFromPlayButton(fromPlayButton, firstShow);
        }
        ui.Show(show);
    }

    public void ShowStrategyShop(bool show,MDStrategy.Strategy_Type type)
    {
        tagWindowInfo info = GetWindowInfo(WINDOW_TYPE.StrategyShop);
        MDUIControlBuyStrategy ui = info.uiControl.GetComponent<MDUIControlBuyStrategy>();
        // Showing goes through ShowStrategy with the type. Only hiding calls Show directly here.
        if (show)
        {
            ui.ShowStrategy(type);
        }
        else
        {
            ui.Show(false);
        }
    }
}
