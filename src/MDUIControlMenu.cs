/*
 * Drives the main menu screen. When Show opens the menu, it resets to the main panel and refreshes
 * the login labels and the VS lock. On phone platforms it also starts a coroutine that shows a
 * purchase notice half a second later, but only once. The click handlers do one of three things:
 * record an analytics event and switch the game manager's GameState, open native achievement or
 * leaderboard views, or start networking in a chosen mode. panelMain and panelPlayType take turns
 * on screen: Reset shows the main one, and OnClickVSPlay swaps to the play-type one when VS play
 * is enabled. Persistent flags here are read through the PlayerPrefs alias, not Unity's own class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MDUIControlMenu : MDUIControl
{
  //-------------------------------------------------------------------------
  public GameObject panelMain;
  /// <summary>
  /// Shown in place of panelMain after a successful OnClickVSPlay; Reset, and so OnBack, swaps the
  /// two back.
  /// </summary>
  public GameObject panelPlayType;
  public GameObject GameCenterObject;
  public GameObject FacebookObject;
  /// <summary>
  /// Lock overlay whose active state is the inverse of IsVSPlayEnable, refreshed at the end of
  /// UpdateUI.
  /// </summary>
  public GameObject vsPlayModeLock;
  public GameObject LeaderShipObject;
  public GameObject MoregameObject;
  //-------------------------------------------------------------------------
  // Use this for initialization
  void Start()
  {
    
  }

  // Update is called once per frame
  void Update()
  {
    
  }

  override public void Show(bool b)
  {
    this.gameObject.SetActive(b);
    
    if(b)
    {
      // Reset runs before UpdateUI so each opening starts on the main panel, whichever panel was
      // showing when the menu was last closed.
      Reset();
      UpdateUI();
      
      if (MDHelper.IsPhonePlatform())
      {
        // StartCoroutine needs an active object; SetActive(b) above has just made it active, since
        // this branch only runs when b is true.
        StartCoroutine(DoShowInAppPurchase());
      }
    }
  }
  
  IEnumerator DoShowInAppPurchase()
  {
    yield return new WaitForSeconds(0.5f);
    
    // The flag is stored before the box is shown, so the notice appears once per saved
    // preferences, however it is dismissed.
    if(!PlayerPrefs.GetBool("In_App_Tip"))
    {
      PlayerPrefs.SetBool("In_App_Tip",true);
      string title = MDHelper.LoadString("In_App_Purchases");
      string content = MDHelper.LoadString("In_App_Tip");
      
      IphoneNative.showMessageBox(title, content);
    }
  }
  
  void OnCammand(MDUIMenuControl.COMMAND id)
  {
  }
  
  public void Reset()
  {
    NGUITools.SetActive(this.panelPlayType.gameObject,false);
    NGUITools.SetActive(this.panelMain.gameObject,true);
  }
  
  public void OnClickOption()
  {
    MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_OPTION);
    MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.option;
  }

  public void OnClickPlay()
  {
    MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_PLAY);
    MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
  }
  
  public void OnClickGameCenter()
  {
    MDGameCenter cm = MDHelper.GetGameCenterManager();
    cm.ShowAchivements();
    
    MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_GAMECENTER);
  }
  
  public void OnClickLeaderboard()
  {
    MDGameCenter cm = MDHelper.GetGameCenterManager();
    cm.ShowLeaderboard();
    
    MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_LEADERBOARD);
  }
  
  public void OnBack()
  {
    // Back from the play-type panel reuses Reset to restore the main panel.
    Reset();
  }
  
  public void OnClickDataReset()
  {
  }
  
  public void OnClickVSPlay()
  {
    MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_PLAYVS);
    
    // The analytics event above is recorded whether or not VS play is enabled; when it is locked,
    // a localized message replaces the panel swap.
    if(MDHelper.GetPlayer().IsVSPlayEnable())
    {
      NGUITools.SetActive(this.panelPlayType.gameObject,true);
      NGUITools.SetActive(this.panelMain.gameObject,false);
    }
    else
    {
      MDUIManager ui = MDHelper.GetUIManager();
      ui.ShowMessageBoxLocalize("VS_Play_Mode","VS_Play_Mode_Tip");
    }
  }
  
  public void OnClickAutoMatch()
  {
    MDNetworkManager nm = MDHelper.GetNetworkManager();
    // Auto-match starts on any platform, unlike Invite below, which is limited to phone platforms.
    nm.StartNetwork(MDNetworkManager.NETWORK_MODE.AutoMatch);
  }
  
  public void OnClickInvite()
  {
    // Off phone platforms, Invite mode is not started; the player gets a localized explanation
    // instead.
    if(MDHelper.IsPhonePlatform())
    {
      MDNetworkManager nm = MDHelper.GetNetworkManager();
      nm.StartNetwork(MDNetworkManager.NETWORK_MODE.Invite);
    }
    else
    {
      MDUIManager ui = MDHelper.GetUIManager();
      ui.ShowMessageBoxLocalize("VS_Play_Mode","VS_Play_Invite_Tip");
    }
  }
  
  void OnClickPhoton()
  {
    MDNetworkManager nm = MDHelper.GetNetworkManager();
    nm.StartNetwork(MDNetworkManager.NETWORK_MODE.Test);
  }
  
  void OnHelp()
  {
    MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_HELP);
    
    MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.about;
  }
  
  void OnClickFaceBook()
  {
    string title = MDHelper.LoadString("Share_Title");
    string content = MDHelper.LoadString("Share_Conetent_Score");
    // Title and content are localized strings passed to the share view held by the game center
    // manager.
    MDHelper.GetGameCenterManager().shareSDK.ShowShareView(title,content);
  }
  
  public void UpdateUI()
  {
    if(MDHelper.IsPhonePlatform())
    {
      // GameCenterObject must have children named Text and Tip; if either is missing, these
      // lookups return null and the next calls throw.
      UILabel label = GameCenterObject.transform.FindChild("Text").GetComponent<UILabel>();
      GameObject loginTip = GameCenterObject.transform.FindChild("Tip").gameObject;
      
      // Three cases. Authenticated: the label shows the player name. Not authenticated but the
      // login-bonus guide flag is set: the label shows No_Login. Otherwise only the Tip child is
      // shown.
      if (IphoneNative.isAuthenticated())
      {
        label.text = IphoneNative.getPlayerName();
        label.gameObject.SetActive(true);
        loginTip.gameObject.SetActive(false);
      }
      else
      {
        if (PlayerPrefs.GetBool("guide_GameCenter_Login_Bonus"))
        {
          label.text = MDHelper.LoadString("No_Login");
          label.gameObject.SetActive(true);
          loginTip.gameObject.SetActive(false);
        }
        else
        {
          label.gameObject.SetActive(false);
          loginTip.gameObject.SetActive(true);
        }
      }
      GameCenterObject.SetActive(true);
      LeaderShipObject.SetActive(true);
    }
    else
    {
      // Off phone platforms both native-service buttons are hidden and the label logic above is
      // skipped.
      GameCenterObject.SetActive(false);
      LeaderShipObject.SetActive(false);
    }
    
    // ---- Facebook --- //
    {
      UILabel label = FacebookObject.transform.FindChild("Text").GetComponent<UILabel>();
      GameObject loginTip = FacebookObject.transform.FindChild("Tip").gameObject;
      {
        // This block has no authentication check; it only chooses between the No_Login label and
        // the Tip by the stored guide flag.
        if (PlayerPrefs.GetBool("guide_Facebook_Login_Bonus"))
        {
          label.text = MDHelper.LoadString("No_Login");
          label.gameObject.SetActive(true);
          loginTip.gameObject.SetActive(false);
        }
        else
        {
          label.gameObject.SetActive(false);
          loginTip.gameObject.SetActive(true);
        }
      }
    }
    
    bool vsEnable = MDHelper.GetPlayer().IsVSPlayEnable();
    // Locked means the overlay is shown; the same check in OnClickVSPlay decides whether the
    // play-type panel can open.
    vsPlayModeLock.SetActive(!vsEnable);
  }
  
  void OnRegionSetting()
  {
    // The region picker opens as a separate window through the UI manager rather than as a panel
    // of this menu.
    MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Region,true);
  }
  
  void OnVSLeaderBoard()
  {
    // Off phone platforms there is no VS leaderboard, so a localized message is shown instead.
    if(MDHelper.IsPhonePlatform())
    {
      MDHelper.GetGameCenterManager().ShowVSLeaderboard();
    }
    else
    {
      MDHelper.GetUIManager().ShowMessageBoxLocalize("VS_Play_Mode","VS_Play_NoLeaderboard");
    }
  }
  
  void OnMoreGame()
  {
    
  }
}
