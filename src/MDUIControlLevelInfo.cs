/*
 * Level preview popup. SetLevel must come before Show(true), which picks a slide-in animation from
 * the level index, shifts the window on screens wider than the base resolution, and fills in
 * stars, records, conditions, time and enemy icons. OnOK either plays the level's conversation or
 * spends a life. DoPlay sets restartTime, and Update starts the level 1.5 seconds later.
 * StartLevel hands the level to the level and game managers and hides the popup, which clears all
 * per-level state.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDUIControlLevelInfo : MonoBehaviour
{
	#region Game Object Refs
	public GameObject actorFacePrefab;
	
	public GameObject enemyInfoParentObject;
	
	public UILabel labelLevelCaption;
	public UILabel labelBestScore;
	public UILabel labelBestCoin;
	public UILabel labelConditionOne;
	public UILabel labelConditionTwo;
	public UILabel labelConditionThree;
	public UILabel labelEnemyCount;
	public UILabel labelTime;
	
	public UILabel labelLevelGrade;

	public UISlicedSprite starSprite;
	#endregion


	public Animation windowAnimation;
	public string AnimationClip1;
	public string AnimationClip2;
	public GameObject objPlay;
	
	MDLevel _currentLevel;
	bool _show;
	string _currentAnimationClip;
	
	List<MDActorFaceIcon> lstActorFaceIcon = new List<MDActorFaceIcon>();
	/// <summary>
	/// Real time at which the life animation started; -1 means no level start is pending.
	/// </summary>
	private float restartTime = -1f;
	
	
	
	#region MonoBehaviour Functions.
	void Start ()
	{

		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// realtimeSinceStartup ignores the time scale, so the 1.5 second delay holds even if game
		// time is scaled or paused.
		if (restartTime != -1f && Time.realtimeSinceStartup >= restartTime + 1.5f) {
			restartTime = -1f;
			StartLevel();
		}
	}
	#endregion
	
	public void SetLevel(MDLevel level) {
		_currentLevel = level;
	}
	
	/// <summary>
	/// The animation is replayed only when the window wasn't shown yet, or when levelIndex % 7 is 3
	/// and a clip was played before.
	/// </summary>
	public void Show(bool b)
	{
		restartTime = -1f;
		if(b) {
			bool conversation = !_show && b;
			string animationName = string.Empty;
			// Examples: levelIndex 9 gives 2 and plays Clip2, levelIndex 12 gives 5 and plays
			// Clip1, and levelIndex 10 gives 3 and switches to whichever clip wasn't played last.
			int mod = _currentLevel.levelIndex % 7;
			
			if(mod < 3) {
				animationName = AnimationClip2;
			}else if(mod == 3) {
				if(!string.IsNullOrEmpty(_currentAnimationClip)) {
					if(_currentAnimationClip == AnimationClip2) {
						animationName = AnimationClip1;
					}else {
						animationName = AnimationClip2;
					}
					conversation = true;
				} else {
					animationName = AnimationClip2;
				}
			} else {
				animationName = AnimationClip1;
			}
			if(conversation) {
				ClearAniamtion();
				
				gameObject.SetActive(b);
				ActiveAnimation.Play(windowAnimation, animationName, AnimationOrTween.Direction.Forward, 1f);
				_currentAnimationClip = animationName;
				
				float aspectRadio = (float)Screen.width/(float)Screen.height;
				float screenRatio = ResolutionFix.m_fBaseWidth/ResolutionFix.m_fBaseHeight;
				if(screenRatio < aspectRadio) {
					// With f = screen aspect divided by base aspect minus 1, this equals f × (base
					// width − 416) / 2. For example, a base of 1.5 on a 16:9 screen gives f ≈
					// 0.185. Clip1 moves the window left by that amount and Clip2 moves it right.
					float offsetX = ((float)(aspectRadio/screenRatio- 1) * ResolutionFix.m_fBaseWidth / 2) - (aspectRadio/screenRatio- 1) * 416 / 2;
					if( animationName == AnimationClip1) {
						Vector3 pos = transform.localPosition;
						pos.x = -offsetX;
						transform.localPosition = pos;
					} else if(animationName == AnimationClip2) {
						Vector3 pos = transform.localPosition;
						pos.x = offsetX;
						transform.localPosition = pos;
					}
				}
			}
			_show = b;
			if(b) {
				UpdateUI();
				
				// Auto control stays off while the popup is shown; Hide(true) resets it and turns
				// it back on.
				MDAutoControl autoControl = GetComponent<MDAutoControl>();
				autoControl.enabled = false;
			}
		}else {
			Hide(false);
		}
	}
	
	void ClearAniamtion() {
		ActiveAnimation[] animations = GetComponents<ActiveAnimation>();
		foreach(ActiveAnimation anim in animations) {
			Destroy(anim);
		}
	}
	
	/// <summary>
	/// Hide(true) only plays the reverse animation and restores auto control, leaving the
	/// GameObject active, while Hide(false) deactivates it at once. Both clear the level and any
	/// pending start, so UpdateUI returns early after either one.
	/// </summary>
	void Hide(bool doAnimation) {
		if(doAnimation) {
			if(!string.IsNullOrEmpty(_currentAnimationClip)) {
				ActiveAnimation.Play(windowAnimation, _currentAnimationClip, AnimationOrTween.Direction.Reverse, 1f);
			}
			MDAutoControl autoControl = GetComponent<MDAutoControl>();
			autoControl.Reset();
			autoControl.enabled = true;
		}else {
			gameObject.SetActive(false);
		}
		_show = false;
		_currentLevel = null;
		restartTime = -1f;
	}
	
	/// <summary>
	/// Starts the life-use animation on the play button; Update picks up restartTime and calls
	/// StartLevel.
	/// </summary>
	void DoPlay() 
	{
		MDHelper.GetUIManager().uiControlBase.DoUseLifeAnimation(objPlay);
		restartTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Locked levels do nothing. If a conversation is shown, OnConversationResult continues
	/// afterwards. Otherwise level 0 starts without using a life, and other levels use a life or,
	/// when none is left, open the gift window until guide_buy_gift is set and the life shop after
	/// that.
	/// </summary>
	void OnOK() 
	{
		if(!_currentLevel.Locked) {
			bool ret = false;
			
			ret = MDHelper.GetConversationManager().ShowLevelConversation(_currentLevel.levelIndex, new MDConversationManager.ConversationResult(OnConversationResult));
			
			if(!ret) {
				 if(_currentLevel.levelIndex == 0) {
					StartLevel();
				} else if(MDHelper.GetPlayer().UseLife()) {
					DoPlay();
				}
				else if(!PreviewLabs.PlayerPrefs.GetBool("guide_buy_gift")) {
					MDHelper.GetUIManager().ShowGiftWindow(true, true, false);
				}else {
					MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.LifeShop, true);
				}
			}
			
			if(!PreviewLabs.PlayerPrefs.GetBool("guide_level_play")) {
				PreviewLabs.PlayerPrefs.SetBool("guide_level_play", true);}
		}
	}
	
	/// <summary>
	/// Hide must run last, because it sets _currentLevel to null, and the calls above still need
	/// it.
	/// </summary>
	void StartLevel() {
		MDHelper.GetLevelManager().SelectLevel(_currentLevel);
		MDHelper.GetGameManager().SetLevel(_currentLevel);
		_currentLevel.ResetEnterCount();
		MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.actor_Select;
		Hide(false);
	}
	
	/// <summary>
	/// Same as the flow in OnOK, except that running out of lives asks for confirmation before
	/// opening the life shop.
	/// </summary>
	void OnConversationResult(bool skip) {
		if(_currentLevel.levelIndex == 0) {
			StartLevel();
		} else if(MDHelper.GetPlayer().UseLife()) {
			DoPlay();
		} else {
			MDHelper.GetUIManager().ShowComfirmBoxLocalize("Life_Tip_Title", "Life_Tip_Content", new MDUIComfirmBox.ComfirmDelegate(OnLifeTipComfirm));
		}
	}
	
	void OnClose() {
		Hide(true);
	}
	
	void Clear() 
	{
		for(int i = lstActorFaceIcon.Count-1; i >= 0;i --) {
			Destroy(lstActorFaceIcon[i].gameObject);
		}
		lstActorFaceIcon.Clear();
	}

	public void UpdateUI () 
	{
		// Icons from the previous level are destroyed first, so calling this again doesn't pile
		// them up.
		Clear();
		if(_currentLevel == null) {
			return;
		}
		
		string starSpriteName;
		// Any recorded star count other than 1, 2 or 3 shows Star0.
		if(_currentLevel.recordStars == 3) {
				starSpriteName = "Star3";
			} else if(_currentLevel.recordStars == 2) {
				starSpriteName = "Star2";
			} else if(_currentLevel.recordStars == 1) {
				starSpriteName = "Star1";
			} else {
				starSpriteName = "Star0";
			}

		starSprite.spriteName = starSpriteName;
		
		string text = string.Empty;
		text = MDHelper.LoadString("Level");
		labelLevelCaption.text = text + ": " + MDHelper.LoadString(_currentLevel.levelName);
		labelLevelGrade.text = "[ffff00]Lv.[-] [ff0000]" + _currentLevel.GetLevelGrade().ToString() + "[-]";
		
		text = MDHelper.LoadString("Level_Info_Best_Score");
		labelBestScore.text = string.Format(text, _currentLevel.recordScore);
		
		text = MDHelper.LoadString("Level_Info_Best_Coin");
		labelBestCoin.text = string.Format(text, _currentLevel.recordCoins);
		
		// Random levels format all three conditions with Level_C2 and star conditions 1 to 3, and
		// show Unlimited for both enemy count and time.
		if(_currentLevel.IsLevelRandom()) {
			text = MDHelper.LoadString("Level_C2");
			labelConditionOne.text = string.Format(text, _currentLevel.GetStarCondition(1));
			text = MDHelper.LoadString("Level_C2");
			labelConditionTwo.text = string.Format(text, _currentLevel.GetStarCondition(2));
			labelConditionThree.text = string.Format(text, _currentLevel.GetStarCondition(3));
			
			string unlimited = MDHelper.LoadString("Unlimited");
			text = MDHelper.LoadString("Enemy_Count_Title");
			labelEnemyCount.text = string.Format(text, unlimited);
			
			int time = (int)(_currentLevel.GetTime() / MDHelper.GetGameManager().gameTimeScale); 
			text = MDHelper.LoadString("Time_Title");
			labelTime.text = text + unlimited;
		}
		else
		{
			text = MDHelper.LoadString("Level_C1");
			labelConditionOne.text = text;
			text = MDHelper.LoadString("Level_C2");
			labelConditionTwo.text = string.Format(text, _currentLevel.GetStarCondition(2));
			labelConditionThree.text = string.Format(text, _currentLevel.GetStarCondition(3));
			
			text = MDHelper.LoadString("Enemy_Count_Title");
			labelEnemyCount.text = string.Format(text, _currentLevel.GetEnemyCount());
			
			// Time is divided by the game time scale and shown as mm:ss, so 125 becomes 02:05.
			int time = (int)(_currentLevel.GetTime() / MDHelper.GetGameManager().gameTimeScale); 
			text = MDHelper.LoadString("Time_Title");
			labelTime.text = text + (time/60).ToString().PadLeft(2, '0') + ":" + (time%60).ToString().PadLeft(2, '0');
		}
		int count = 0;
		
		Vector3 pos = new Vector3(0, 0, 0);
		Vector3 scale = new Vector3(0.4f, 0.4f, 1);
		MDActorInfoManager manager = MDHelper.GetActorInfoManager();
		foreach(MDLevel.tagActorElement ele in _currentLevel.actorElements) {

			MDActorInfoManager.ActorInfo actorInfo = manager.GetActorInfo(ele.actorType);
			if(actorInfo != null) {
				if(ele.showInPreview) {
					GameObject obj = NGUITools.AddChild(enemyInfoParentObject, actorFacePrefab);
					MDActorFaceIcon icon = obj.GetComponent<MDActorFaceIcon>();
					icon.actorType = ele.actorType;
					icon.tuneType = ele.tuneType;
					icon.transform.localScale = scale;
					// Icons are laid out in rows of ten, 35 units apart, with each new row 40
					// units lower. The thirteenth icon, at count 12, lands at x 70 and y −40.
					pos.x = ( ( count % 10) * 35);
					icon.transform.localPosition = pos;
					lstActorFaceIcon.Add(icon);
					icon.gameObject.SetActive(true);
					icon.UpdateUI();
	
					++count;
					if(count%10 == 0) {
						pos.y -= 40;
					}
				}
			}
		}
		
		// The pointing hand stays visible until OnOK has set guide_level_play.
		Transform handTransform = transform.FindChild("Window/Tip_Hand");
		if(handTransform!=null) {
			if(!PreviewLabs.PlayerPrefs.GetBool("guide_level_play")) {
				handTransform.gameObject.SetActive(true);
			}else {
				handTransform.gameObject.SetActive(false);
			}
		}
	}
	
	void OnLifeTipComfirm(bool b) {
		if(b) {
			MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.LifeShop, true);
		}
	}
	
}
