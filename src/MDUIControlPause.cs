/*
 * Pause overlay. Resume hides it and resumes the game manager. Restart and return each open a
 * confirmation box, and the callback does the work. Return exits the level at once. A confirmed
 * restart either leaves the network room, or records restartTime; Update then exits to actor
 * selection 1.5 s later. The life display follows the player's LifeChangedEvent, subscribed in
 * Start.
 */
using UnityEngine;

public class MDUIControlPause : MDUIControl
{
	public GameObject restartObject;
	public MDUILifeControl lifeControl;
	
	public MDUILifeAnimation lifeAnimation;
	
    /// <summary>
    /// -1 means no restart is pending; otherwise it holds the realtimeSinceStartup at which the
    /// restart was confirmed.
    /// </summary>
    float restartTime = -1f;

    // Use this for initialization
    void Start ()
    {
        MDPlayer player = MDHelper.GetPlayer();
        player.LifeChangedEvent += new MDPlayer.DiamondChangedDelegate(OnLifeChanged);
		
		lifeControl.SetLife(MDHelper.GetPlayer().Lifes,true);
    }

  // Update is called once per frame
  void Update()
  {
    // realtimeSinceStartup ignores Time.timeScale, so the delay runs even while paused; for
    // example, confirmed at 10.0 s, the restart happens on the first frame at or after 11.5 s.
    if (restartTime != -1.0f && Time.realtimeSinceStartup >= (restartTime + 1.5f))
    {
        // Cleared first so the delayed restart runs only once.
        restartTime = -1.0f;
        MDHelper.GetGameManager().GetCurrentLevel().ExitLevel();
        MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.actor_Select;
        MDHelper.GetGameManager().Resume();
        NGUITools.SetActive(this.gameObject, false);
    }
  }
	
	public void SetRestartVisible(bool b)
	{
		restartObject.SetActive(b);
	}
	
	void OnResume()
	{
		MDHelper.GetGameManager().Resume();
		NGUITools.SetActive(this.gameObject,false);
	}
	
	void OnRestart()
	{
	  MDUIManager uiManager = MDHelper.GetUIManager();
	  uiManager.ShowComfirmBoxLocalize("Prompt", "restart_level_tip", new MDUIComfirmBox.ComfirmDelegate(this.OnRestartComfirm));
	}
	
	void OnReturn()
	{
	  MDUIManager uiManager = MDHelper.GetUIManager();
	  uiManager.ShowComfirmBoxLocalize("Prompt", "leave_level_tip", new MDUIComfirmBox.ComfirmDelegate(this.OnReturnComfirm));
	}

    void OnRestartComfirm(bool b)
    {
        if (b == true)
        {
            // Network levels skip life spending and the delay: the game resumes, the state returns
            // to level and the room is left.
            if (MDHelper.GetGameManager().GetCurrentLevel().levelName == "NetworkLevel")
            {
                MDHelper.GetGameManager().Resume();
                NGUITools.SetActive(this.gameObject, false);
                MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
                MDHelper.GetNetworkManager().LeaveRoom();
                return;
            }
            MDPlayer player = MDHelper.GetPlayer();
            // Level 0 restarts free. When a life is spent, the restart waits for Update's delay; with
            // no life left, a message is shown and nothing restarts.
            bool free = MDHelper.GetGameManager().GetCurrentLevel().levelIndex == 0;
            if (free || player.UseLife())
            {
                restartTime = Time.realtimeSinceStartup;
                // The animation plays only when a life was actually spent, not for the free level
                // 0.
                if (!free) this.DoUseLifeAnimation();
                return;
            }
            MDUIManager uiManager = MDHelper.GetUIManager();
            uiManager.ShowMessageBoxLocalize("Life_Tip_Title", "Life_Tip_Content");   
            return;
        }
	}
	
	void OnReturnComfirm(bool b)
	{
		if(b == true)
		{
			MDHelper.GetGameManager().GetCurrentLevel().ExitLevel();
			MDHelper.GetGameManager().Resume();
			NGUITools.SetActive(this.gameObject,false);
			MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
		}
	}
	
	public void DoUseLifeAnimation()
	{
		// Converts the life sprite's world position into this overlay's local space, for the point
		// passed to StartAnimation.
		Vector3 v = this.transform.InverseTransformPoint(lifeControl.lifeSprite.transform.position);
		lifeAnimation.StartAnimation(v);
	}
	
	void OnLifeChanged(int l)
	{
		// The life display follows every LifeChangedEvent, including the one fired by UseLife
		// during a restart.
		lifeControl.SetLife(l,true);
	}
}
