/*
 * Backs the options screen, which also hosts the about and help panels. SetState shows at most one
 * of the three panels for a game state, then rebroadcasts OnMDLocalize so the text on the newly
 * shown panel is localized. UpdateUI copies the current values from the sound manager and from
 * stored flags into the sliders and checkboxes. It runs at Start, and again on each OnEnable once
 * the game is initialized. The control callbacks write changes back: volumes go to the sound
 * manager; vibrate, debugRobot and forbidAD go to the PlayerPrefs alias; debug mode goes to the
 * game manager.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MDUIControlOption : MDUIControl
{
	//-------------------------------------------------------------------------
    public UISlider sliderMusic;
    public UISlider sliderSound;
    /// <summary>
    /// Its value is multiplied by 5 in OnDebugRobotSliderChange; UpdateUI does not set it.
    /// </summary>
    public UISlider sliderDebugRobot;
    //-------------------------------------------------------------------------
    
    public UICheckbox   checkShake;
    public UICheckbox   checkDebug;
    public UICheckbox   checkDebugRobot;
    public UICheckbox   checkForbidAD;
    public UICheckbox   checkMusicOn;
    public GameObject optionPanel;
    public GameObject aboutPanel;
    public GameObject helpPanel;
    public UILabel filePathLabel;
    
	// Use this for initialization
	void Start () {
        // Start fills the controls once; OnEnable refreshes them on later openings.
        UpdateUI();
	}
	
	// Update is called once per frame
	void Update () {	
	
	}
	
	public void Show()
	{
	}
    
    void UpdateUI()
    {
        sliderMusic.sliderValue = MDHelper.GetSoundManager().volumeMusic;
        sliderSound.sliderValue = MDHelper.GetSoundManager().volumeSound;
        bool soundOn =MDHelper.GetSoundManager().enableSound;
        
        bool isVibrate = PlayerPrefs.GetBool("vibrate");
        bool isDebugMode = PlayerPrefs.GetBool("debugMode");
        bool isDebugRobot = PlayerPrefs.GetBool("debugRobot");
        bool forbidAD = PlayerPrefs.GetBool("forbidAD");
        
        checkShake.isChecked = isVibrate;
        checkDebug.isChecked = isDebugMode;
        checkDebugRobot.isChecked = isDebugRobot;
        checkForbidAD.isChecked = forbidAD;
        // checkMusicOn is optional and is the only control here with a null check.
        if (checkMusicOn != null) {
            checkMusicOn.isChecked = soundOn;
        }

        // Greys out or enables the forbid-ads checkbox, based on the enable_forbidAD flag.
        UpdateForbidADEnable();
        
        /* ---- Save path ---- */
        if(filePathLabel != null)
        {
            filePathLabel.text = "Save file path: " + Application.persistentDataPath;
        }
    }
	
	void OnEnable() {
        // UpdateUI reads several managers, so it runs here only after MDHelper reports the game
        // initialized.
        if(MDHelper.IsGameInited())
        {
            UpdateUI();
            NGUITools.SetActive(this.gameObject,true);
        }
	}

    void OnMusicSliderChange(float v)
    {
        // Slider changes are ignored until the game is initialized; the same guard covers the
        // sound and debug sliders.
        if(MDHelper.IsGameInited())
        {
            MDHelper.GetSoundManager().SetVolume(MDSoundManager.SoundType.Music,v);
        }
    }
    
    void OnSoundSliderChange(float v)
    {
        if(MDHelper.IsGameInited())
        {
            MDHelper.GetSoundManager().SetVolume(MDSoundManager.SoundType.Sound,v);
        }
    }
    
    void OnDebugRobotSliderChange(float v)
    {
        if(MDHelper.IsGameInited())
        {
            // The stored speed and the live debugger scale use the same v × 5; for example, a
            // slider at 0.4 gives 2.0 for both.
            PlayerPrefs.SetFloat("debugRobot_Speed",v * 5.0f);
            MDDebuger debuger = MDHelper.GetGameManager().GetComponent<MDDebuger>();
            debuger.runTimeScale = v * 5.0f;
        }
    }

    void OnCheckVibrate(bool isActive)
    {
       PlayerPrefs.SetBool("vibrate",isActive);
    }
    
    void OnCheckVibrateClick()
    {
        // Only flips the checkbox; the vibrate preference itself is written in OnCheckVibrate.
        this.checkShake.isChecked = !this.checkShake.isChecked;
    }
    
    
    void OnCheckDebugMode(bool isActive)
    {
        MDHelper.GetGameManager().SetDebugMode(isActive);
    }

    void OnCheckDebugRobot(bool isActive)
    {
        PlayerPrefs.SetBool("debugRobot",isActive);
        MDDebuger debuger =MDHelper.GetGameManager().GetComponent<MDDebuger>();
        // The MDDebuger component is switched together with the stored flag, so the change takes
        // effect at once and is also restored next time UpdateUI runs.
        debuger.enabled = isActive;
    }

    void OnClose()
    {
        // Closing always sets the level state, whichever of option, about or help was showing.
        MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
    }
    
    public void SetState(MDGameManager.GAME_STATE state)
    {
        // All three panels are hidden first; a state other than option, about or help leaves all
        // of them hidden.
        optionPanel.SetActive(false);
        aboutPanel.SetActive(false);
        helpPanel.SetActive(false);
        
        if(state == MDGameManager.GAME_STATE.option)
        {
            optionPanel.SetActive(true);
        }
        else if(state == MDGameManager.GAME_STATE.about)
        {
            aboutPanel.SetActive(true);
        }
        else if(state == MDGameManager.GAME_STATE.help)
        {
            helpPanel.SetActive(true);
        }
        
        // DontRequireReceiver stops children that lack an OnMDLocalize method from causing errors.
        this.gameObject.BroadcastMessage("OnMDLocalize",MDUILocalization.instance, SendMessageOptions.DontRequireReceiver);
    }
    
    void OnOption()
    {
        SetState(MDGameManager.GAME_STATE.option);
    }
    
    void OnAbout()
    {
        SetState(MDGameManager.GAME_STATE.about);
    }
    
    void OnHelp()
    {
        SetState(MDGameManager.GAME_STATE.help);
    }
    
    void OnCheckForbidAD(bool isActive)
    {
        bool enableForbidAD = PlayerPrefs.GetBool("enable_forbidAD");
        // When enable_forbidAD is not set, the change is dropped and forbidAD keeps its stored
        // value, even though the checkbox may already show the new state.
        if(enableForbidAD)
        {
            PlayerPrefs.SetBool("forbidAD",isActive);
        }
    }
    
    void OnCheckForbidADClick()
    {
        this.checkForbidAD.isChecked = !this.checkForbidAD.isChecked;
    }
    
    public void UpdateForbidADEnable()
    {
        Color color0 = Color.white;
        Color color1 = Color.white;
        
        // Enabled: a white checkmark sprite, a green sliced sprite, and the description and buy
        // button hidden. Disabled: both sprites grey (77/255 per channel), the component off, and
        // the description and buy button shown.
        bool isActive = PlayerPrefs.GetBool("enable_forbidAD");
        if(isActive)
        {
            checkForbidAD.enabled = true;
            color1 = new Color(173.0f/255.0f,213.0f/255.0f,155.0f/255.0f);
        }
        else
        {
            color0 = new Color(77.0f/255.0f,77.0f/255.0f,77.0f/255.0f);
            color1 = color0;
            checkForbidAD.enabled = false;
        }
        
        Transform t;
        
        // Each child is looked up by path and skipped if absent, so checkbox objects that lack
        // some of these parts still work.
        t = checkForbidAD.transform.FindChild("Animation/Checkmark/Sprite");
        if(t != null)
        {
            t.GetComponent<UISprite>().color = color0;
        }
        
        t = checkForbidAD.transform.FindChild("Animation/Checkmark/SlicedSprite");
        if(t != null)
        {
            t.GetComponent<UISlicedSprite>().color = color1;
        }
        
        t = checkForbidAD.transform.FindChild("LabelDesc");
        if(t != null)
        {
            t.gameObject.SetActive(!isActive);
        }
        
        t = checkForbidAD.transform.FindChild("Button - BuyAll");
        if(t != null)
        {
            t.gameObject.SetActive(!isActive);
        }
    }
    
    void OnShop()
    {
         
         MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Shop,true);
    }
    
    void OnShowBuild()
    {
    }
    
    void OnLanguageChange(string item)
    {
    }
    
    void OnCheckMusicOn(bool b)
    {
      // Read before EnableSound so that the earlier state can be compared below.
      bool soundOn = MDHelper.GetSoundManager().enableSound;
    
      MDHelper.GetSoundManager().EnableSound(b);
      
      // Only an off-to-on change clears playing sounds and restarts the game_menu track; turning
      // sound off, or setting it on when it is already on, does neither.
      if(soundOn == false && b == true)
      {
        MDHelper.GetSoundManager().ClearSound();
        MDHelper.GetSoundManager().PlaySound("game_menu",true,false,false);
      }
    }
}
