/*
 * Runs the end-of-level result board. ShowResult stores the result, waits on the unlock tip window
 * and saves the game; when the tip window reports it is finished, either the lotto window is shown
 * (its finished callback leads on) or ShowRealResult runs at once. ShowRealResult activates the
 * board and has ShowScoreInfo fill the labels and stagger the star, combo, money and score
 * animations. Going to the next level spends a life, and Update waits one real-time second before
 * RestartLevel loads that level. A pending extra life is granted at most once, guarded by
 * _addLifeFinish, by whichever path reaches it first.
 */
using UnityEngine;

public class MDUIControlResultBoard : MDUIControl 
{
	private float _startTime=-1;
	/// <summary>
	/// -1 means no restart is pending; OnNextLevel sets it to the current real time, and Update
	/// fires RestartLevel one second later.
	/// </summary>
	private float _restartTime=-1;
	
	public GameObject scorePanelObject;
	
	public UILabel	labelMoney;
	public UILabel	labelScore;
	public UILabel	labelBest;
	public UILabel	labelBestCombo;
	public UILabel	labelStarBonus;
	public UILabel	labelComboBonus;
	public UILabel	labelKillEnemyBonus;
	public UILabel	labelHouseBonus;
	public UILabel	labelBuildCostBonus;
	public UILabel	labelScoreBonus;
	
	public UILabel labelChallengeScore;
	public UILabel labelLevelName;
	
	public GameObject facebookShare1;
	public GameObject facebookShare2;
	
	public UILabel labelCoinBonusTitle;
	
	public UITweener[] starObjects;
	
	public MDUIMoneyAniamtion moneyAnimation;
	public MDUIMoneyAniamtion ScoreAnimation;
	
	public MDUIComboResultAniamtion comboAnimation;
	public MDUIMoneyAniamtion ChallengeScoreAnimation;
	
	public GameObject starObejct;
	
	public MDUIVictoryWing victoryWing;

	public UITweener	frameTweener;
	public UITweener	frameTweener2;

    public MDUILifeControl lifeControl;
	
	public MDUILifeAnimation lifeAnimation;
	
	public TweenScale lifeAddControl;
	/// <summary>
	/// Copy of the last result passed to ShowResult, read by every later step and callback.
	/// </summary>
	private tagResultInfo _ResultInfo;
	
	/// <summary>
	/// True once the pending extra life has been granted or when none is pending; it keeps
	/// AddLife(1) from running twice.
	/// </summary>
	private bool _addLifeFinish = false;
	
	/// <summary>
	/// Filled in by the caller and shown as is; the board does no score arithmetic of its own
	/// beyond the label formatting below.
	/// </summary>
	public struct tagResultInfo
	{
		public int 		starCount;
		public int 		bestScore;
		public int 		bestCombo;
		public int 		score;
		public int 		starBonus;
		public int 		comboBonus;
		public int 		killEnemyBonus;
		public int 		houseBonus;
		public int 		buildCost;
		public int 		scoreBonus;
		public int 		totalBonus;
		public int		challengeScore;
		public bool 	challengeLevel;
		public int 		combo;
		public bool  showLotto;
		public bool addLife;
	};
	
	void Awake()
	{
	}
	
	void Start()
	{
		MDPlayer player=MDHelper.GetPlayer();
        player.LifeChangedEvent += this.OnLifeChanged;		
		
        lifeControl.SetLife(player.Lifes,true);
	}
	
	void Update()
	{
		// realtimeSinceStartup ignores Time.timeScale, so the one-second delay still runs while
		// the game is paused or slowed.
		if(_restartTime != -1 && Time.realtimeSinceStartup >= _restartTime + 1.0f)
		{
			_restartTime=-1;
			// Clearing _restartTime first makes this fire only once per OnNextLevel.
			RestartLevel();
		}
	}
	
	public void ShowResult(tagResultInfo info)
	{
		_ResultInfo=info;

        // Subscribing before ShowUnlockItem makes sure the finished event cannot be missed;
        // OnUnlockCallback unsubscribes again.
        MDHelper.GetUIManager().uiControlUnlockTipWnd.UnlockEvent += this.OnUnlockCallback;
        MDHelper.GetUIManager().uiControlUnlockTipWnd.ShowUnlockItem();
		
		if(_ResultInfo.showLotto)
		{
			// The lotto window is only subscribed here; OnUnlockCallback shows it once the unlock
			// tip has finished.
			MDHelper.GetUIManager().uiControlLotto.LottoEvent+=this.OnLotteCallback;
		}
	
        MDHelper.GetGameManager().SaveAll();
		
	}

	public void ShowRealResult()
	{
		NGUITools.SetActive(this.gameObject, true);
		
		UpdateUI();
		ShowScoreInfo();
		
		TweenAlpha tween=GetComponent<TweenAlpha>();
		if(tween)
		{
			tween.Reset();
			tween.Play(true);
		}
	}

    void ShowScoreInfo()
    {
        float beginTime = 0.5f;
		
		
		// With a pending extra life, the add animation plays, and the life is granted later by
		// OnLifeAddFinish, OnReturnToLevel or OnNextLevel.
		if(_ResultInfo.addLife)
		{
			lifeAddControl.gameObject.SetActive(true);
		lifeAddControl.Reset();
       	 lifeAddControl.Play(true);
			
		TweenPosition pos=lifeAddControl.GetComponent<TweenPosition>();
		pos.Reset();
        pos.Play(true);
		
		_addLifeFinish=false;
		}
		else
		{
			_addLifeFinish=true;
			lifeAddControl.gameObject.SetActive(false);

		}

		victoryWing.PlayWingAniamtion();
		// Timeline example: combo starts at 0.5 + 1.2 = 1.7 s; with three stars, they start at
		// 1.7, 2.4 and 3.1 s, each 0.7 s apart.
		beginTime+=1.2f;

		comboAnimation.Money=_ResultInfo.combo;
		comboAnimation.StartAnimation(beginTime,string.Empty);

        _startTime = Time.realtimeSinceStartup;
		
		frameTweener.Reset();
		frameTweener.Play(true);
		frameTweener2.Reset();
		frameTweener2.Play(true);
		
		int starCount = _ResultInfo.starCount;
        for (int i = 0; i <starObjects.Length; ++i)
        {
            if (i < starCount)
            {
                starObjects[i].gameObject.SetActive(true);

                starObjects[i].Reset();
                starObjects[i].delay = beginTime;
                starObjects[i].Play(true);

                beginTime += 0.7f;

            }
            else
            {
                starObjects[i].gameObject.SetActive(false);
            }
        }


        // Reset to a fixed 2.2 s so the money and score counters do not wait for the stars.
        beginTime = 2.2f;

		//score Multiple
		MDStrategyItemManager.tagStrategyItemInfo itemInfo=MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.MoneyEarn);
		// The MoneyEarn item's first value; above 1 it is shown as a multiplier suffix on the
		// bonus labels.
		float scoreMultiple=itemInfo.GetValue1();
		
        labelComboBonus.text = _ResultInfo.comboBonus.ToString();
        labelKillEnemyBonus.text = _ResultInfo.killEnemyBonus.ToString();
        labelHouseBonus.text = _ResultInfo.houseBonus.ToString();
        // Build cost is a deduction, so 30 is shown as "-30".
        labelBuildCostBonus.text = (0-_ResultInfo.buildCost).ToString();

        string strFormat= MDHelper.LoadString("Best_Format");
        labelBest.text = string.Format(strFormat, _ResultInfo.bestScore);
		
		labelChallengeScore.text=_ResultInfo.challengeScore.ToString();
		
		strFormat= MDHelper.LoadString("BestCombo_Format");
		labelBestCombo.text=string.Format(strFormat,_ResultInfo.bestCombo);
		
		labelScoreBonus.text=_ResultInfo.scoreBonus.ToString();
		if(scoreMultiple>1.0f)
		{
			labelScoreBonus.text=_ResultInfo.scoreBonus.ToString();
			if(_ResultInfo.scoreBonus>0)
			{
			// NGUI colour markup: a bonus of 150 with multiple 2 reads "150 [FF9810]X2[-]", the
			// suffix drawn in orange. The suffix is added only for a positive score bonus.
			labelScoreBonus.text+=" [FF9810]X"+scoreMultiple.ToString()+"[-]";
			}
		}
		
		
        labelStarBonus.text = _ResultInfo.starBonus.ToString();
		if(scoreMultiple>1.0f)
		{
       		 // Unlike the score bonus, the star bonus gets the suffix even when it is zero.
       		 labelStarBonus.text = _ResultInfo.starBonus.ToString()+" [FF9810]X"+scoreMultiple.ToString()+"[-]";
		}

        // A negative total means the level cost more than it earned, so the title switches to
        // cost.
        if (_ResultInfo.totalBonus >= 0)
            labelCoinBonusTitle.text = MDHelper.LoadString("Total Bonus");
        else
            labelCoinBonusTitle.text = MDHelper.LoadString("Total Cost");

        moneyAnimation.Money = _ResultInfo.totalBonus;
        moneyAnimation.StartAnimation(beginTime, string.Empty);

		

        if (_ResultInfo.challengeLevel)
        {
            ChallengeScoreAnimation.Money = _ResultInfo.challengeScore;
            ChallengeScoreAnimation.StartAnimation(beginTime, "score");

            // move the position
            Vector3 v = labelKillEnemyBonus.transform.parent.localPosition;
            // Challenge levels hide three rows, so the remaining rows are moved to y = 35 instead
            // of 140 to close the gap.
            v.y = 35;
            labelKillEnemyBonus.transform.parent.localPosition = v;
        }
        else
        {
            ScoreAnimation.Money = _ResultInfo.score;
            ScoreAnimation.StartAnimation(beginTime, "score");

            // move the position
            Vector3 v = labelKillEnemyBonus.transform.parent.localPosition;
            v.y = 140;
            labelKillEnemyBonus.transform.parent.localPosition = v;
        }
       
		
		scorePanelObject.SetActive(true);

        facebookShare1.SetActive(true);
        // The bonus icon and label show only until the share-bonus flag is set.
        if (!PreviewLabs.PlayerPrefs.GetBool("guide_Facebook_Share_Bonus"))
        {
            facebookShare1.transform.Find("Icon").gameObject.SetActive(true);
            facebookShare1.transform.Find("label").gameObject.SetActive(true);
        }
        else
        {
            facebookShare1.transform.Find("Icon").gameObject.SetActive(false);
            facebookShare1.transform.Find("label").gameObject.SetActive(false);
        }

		GameObject GoHouseInfo=transform.Find("Window/PanelInfo/InfoObjects/HouseInfo").gameObject;
		GameObject GoBuildcostInfo=transform.Find("Window/PanelInfo/InfoObjects/BuildCostInfo").gameObject;
		GameObject GoScoreInfo=transform.Find("Window/PanelInfo/InfoObjects/scoreInfo").gameObject;
		GameObject GoChallengeInfo=transform.Find("Window/PanelInfo/InfoObjects/ChallengeInfo").gameObject;
		
		GoHouseInfo.SetActive(!_ResultInfo.challengeLevel);
		GoBuildcostInfo.SetActive(!_ResultInfo.challengeLevel);
		GoScoreInfo.SetActive(!_ResultInfo.challengeLevel);
		GoChallengeInfo.SetActive(_ResultInfo.challengeLevel);
		
		
		MDLevel curLevel=MDHelper.GetGameManager().GetCurrentLevel();
		
		if(curLevel!=null)
		{
			 string strFormat2= MDHelper.LoadString("Level");
			 labelLevelName.text=strFormat2+": "+MDHelper.LoadString(curLevel.levelName);
			 
			 MDUILocalize localize=labelLevelName.GetComponent<MDUILocalize>();
			 
			 if(localize!=null)
			 {
			 	localize.Localize();
			 }
		}
		else
		{
				labelLevelName.text=string.Empty;
		}
		
		// Passes false, unlike Start and OnNextLevel, which pass true.
		lifeControl.SetLife(MDHelper.GetPlayer().Lifes, false);
		
		MDHelper.GetUIManager().uiControlLevel.UpdateLevel();
		MDHelper.GetUIManager().UpateActorPanel();
    }

    public void OnReturnToLevel()
    {
		MDHelper.GetSoundManager().StopSound("Victory",false);

        this.gameObject.SetActive(false);
		
		// A network level leaves the room and goes back to the menu; every other level goes back
		// to the level screen.
		if(MDHelper.GetGameManager().GetCurrentLevel().levelName=="NetworkLevel")
		{
			MDHelper.GetGameManager().GameState=MDGameManager.GAME_STATE.menu;
			MDHelper.GetNetworkManager().LeaveRoom();
		}
		else
		{
       		MDHelper.GetGameManager().GameState =MDGameManager.GAME_STATE.level;
		}

        MDHelper.GetGameCenterManager().CheckRateMe();
		
		// If the player leaves before the add animation ends, the pending life is still granted
		// here.
		if(_ResultInfo.addLife && !_addLifeFinish)
		{
			_addLifeFinish=true;
			lifeAddControl.gameObject.SetActive(false);
			MDHelper.GetPlayer().AddLife(1);
		}
    }
	

    public void UpdateUI()
    {
        // share button
        facebookShare1.SetActive(true);
        if (!PreviewLabs.PlayerPrefs.GetBool("guide_Facebook_Share_Bonus"))
        {
            facebookShare1.transform.Find("Icon").gameObject.SetActive(true);
            UILabel label=facebookShare1.transform.Find("label").GetComponent<UILabel>();
			
			string strFormat=MDHelper.LoadString("reward_diamond");
			// Fills the reward text with the player's share diamond reward amount.
			label.text=string.Format(strFormat,MDHelper.GetPlayer().shareDiamondReward.ToString());
			
			label.gameObject.SetActive(true);
        }
        else
        {
            facebookShare1.transform.Find("Icon").gameObject.SetActive(false);
            facebookShare1.transform.Find("label").gameObject.SetActive(false);
        }
    }

    public void OnShare()
    {
		string levelName=string.Empty;
		MDLevel currentLevel=MDHelper.GetGameManager().GetCurrentLevel();
        if(currentLevel!=null)
		{
			levelName=currentLevel.levelName;
		}
		
		// An empty level name is sent when there is no current level.
		MDHelper.GetGameCenterManager().SendWeChatShare(levelName,_ResultInfo.score,_ResultInfo.bestScore,_ResultInfo.combo);
    }

	public void OnStarAnimationFinished(UITweener sender)
	{
        int layer = LayerMask.NameToLayer("UIBackground");

        // The spark is placed at the star child, moved 10 units towards the camera, then set to
        // local z -100 so it draws in front of the board.
        Vector3 v = sender.transform.FindChild("Star").position;		
        v.z -= 10; 		
        MDFX fx = MDHelper.GetFXManager().CreateFX(MDFX.FX_TYPE.FX_StarSpark, v, 1, string.Empty, layer, true);
        if (fx != null)
        {
            Vector3 pos = fx.transform.localPosition;
            pos.z = -100;
            fx.gameObject.transform.localPosition = pos;
        }
	}

    public void OnUnlockCallback(bool bFinished)
    {
        if (bFinished)
        {
            // Unsubscribing stops later unlock windows from calling back into this board.
            MDHelper.GetUIManager().uiControlUnlockTipWnd.UnlockEvent -= this.OnUnlockCallback;

            if(_ResultInfo.showLotto)
			{
				MDHelper.GetUIManager().uiControlLotto.Show(true);
			}
			else
			{
				ShowRealResult();
			}
        }
    }
	
	/// <summary>
	/// Unsubscribes once the lotto has finished, then shows the board.
	/// </summary>
	public void OnLotteCallback(bool bFinished)
	{
		if(bFinished)
        {
            MDHelper.GetUIManager().uiControlLotto.LottoEvent-=this.OnLotteCallback;
			
			ShowRealResult();
        }
	}
	
	public void OnNextLevel()
	{
		// The pending life is granted before UseLife so it can pay for the next level.
		if(_ResultInfo.addLife && !_addLifeFinish)
		{
			_addLifeFinish=true;
			lifeAddControl.gameObject.SetActive(false);
			MDHelper.GetPlayer().AddLife(1);
		}
		
		 // On success, the life display updates, the fly-away animation plays and the restart is
		 // scheduled through _restartTime; with no life left, a message box appears and its answer
		 // goes to OnAgainResult.
		 if(MDHelper.GetPlayer().UseLife())
        {
            lifeControl.SetLife(MDHelper.GetPlayer().Lifes,true);
            _restartTime=Time.realtimeSinceStartup;
            DoUseLifeAnimation();
        }
		else
		{
			MDHelper.GetUIManager().ShowMessageBoxLocalize2("Life_Tip_Title", "Life_Tip_Content", OnAgainResult);
		}
	}
	
	void OnLifeChanged(int l)
	{
	}
	
	/// <summary>
	/// With no current level or no next level, nothing happens and the board stays open.
	/// </summary>
	private void RestartLevel()
    {
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        if (level != null)
        {
            MDLevel nextLevel = MDHelper.GetLevelManager().GetNextLevel(level);
            if (nextLevel)
            {
                this.gameObject.SetActive(false);
				MDHelper.GetSoundManager().StopSound("Victory",false);
                // Order kept here: select the level, make it current, then switch to actor
                // selection.
                MDHelper.GetLevelManager().SelectLevel(nextLevel);
                MDHelper.GetGameManager().SetLevel(nextLevel);
                MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.actor_Select;

            }
        }
    }
	
	public void DoUseLifeAnimation()
	{
		// Converts the life sprite's world position into this board's local space, as the start
		// point of the flying-life animation.
		Vector3 start=base.transform.InverseTransformPoint(lifeControl.lifeSprite.transform.position);
		lifeAnimation.StartAnimation(start);
	}
	
	void OnAgainResult(bool b)
	{
		// Whatever the message box answer, the player is sent back; the gift window is offered
		// until the buy-gift guide flag is set.
		OnReturnToLevel();
		
        if (!PreviewLabs.PlayerPrefs.GetBool("guide_buy_gift"))
        {
            MDHelper.GetUIManager().ShowGiftWindow(true, true,false);
        }
	}
	
	/// <summary>
	/// Grants the pending life and refreshes the display only if no other path did so; the add
	/// control is hidden in either case.
	/// </summary>
	void OnLifeAddFinish()
	{
		if(!_addLifeFinish)
		{
			_addLifeFinish=true;
			MDHelper.GetPlayer().AddLife(1);
			
			lifeControl.SetLife(MDHelper.GetPlayer().Lifes, false);
		}
			lifeAddControl.gameObject.SetActive(false);
	}
}
