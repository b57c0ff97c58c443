/*
 * Queues newly unlocked rewards (actors, weapons, strategy cards, runes, life bonus) collected
 * from several managers and shows them one at a time in a popup that reuses one icon, name and
 * description layout for every kind. ShowUnlockItem refills the queue through CheckUnlockItem only
 * once it is empty, removes the front entry, fills the popup through the matching Unlock* method,
 * and then shows or hides the window. OnCloseUnlockItem calls ShowUnlockItem again, so closing the
 * popup moves to the next entry. When nothing is left to show, one-time confirm boxes guarded by
 * PlayerPrefs flags may open, and UnlockEvent is told that the sequence has finished. The diamond
 * popup does not use the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MDUIControlUnlockTipWnd : MonoBehaviour
{
	/// <summary>
	/// Holds the "Face" child sprite that every Unlock* method fills; each of them activates this
	/// object and starts its animation.
	/// </summary>
	public MDUIActorUnlock actorUnock;
	/// <summary>
	/// The argument is true when ShowUnlockItem showed nothing, meaning the queue has been drained.
	/// </summary>
	public delegate void UnlockDelegate(bool bFinished);
	public UILabel actorName;
	public UILabel actorDesc;
	public Animation unlockTitleAnimation;
	
	/// <summary>
	/// atlasActor serves actors, weapons and strategy cards; atlasTune serves runes and the life
	/// bonus; atlasGameScene serves honor and diamonds.
	/// </summary>
	public UIAtlas atlasActor;
	public UIAtlas atlasTune;
	public UIAtlas atlasGameScene;
	
	/// <summary>
	/// Pending entries, shown front first; filled by CheckUnlockItem and ShowUnlockActor.
	/// </summary>
	private List<tagItemInfo> _lstUnlockItemInfo = new List<tagItemInfo>(); 

	/// <summary>
	/// Raised at the end of every ShowUnlockItem call, whether or not an entry was shown.
	/// </summary>
	public UnlockDelegate UnlockEvent;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Collects newly unlocked entries into the queue in a fixed order: actors, weapons,
	/// strategies, runes, then life bonus.
	/// </summary>
	void CheckUnlockItem()
	{
		// While earlier entries are still waiting, the managers' CheckAndUnlock* calls are not run
		// at all, so a new batch is gathered only after the current one is drained.
		if(_lstUnlockItemInfo.Count>0)
			return;

		//角色解锁检查
		List<ACTOR_TYPE> lstActorType = MDHelper.GetPlayer().CheckAndUnlockActor();
		foreach(ACTOR_TYPE atype in lstActorType)
		{
			tagItemInfo actorItem = new tagItemInfo();
			actorItem.itemType = ITEM_TYPE.Soldier;
			actorItem.actorType = atype;
			_lstUnlockItemInfo.Add(actorItem);
		}
	
		//武器解锁检查
		List<MDWeapon.WEAPON_TYPE> lstWeapon = MDHelper.GetWeaponManager().CheckAndUnlockWeapon();
		foreach(MDWeapon.WEAPON_TYPE wtype in lstWeapon)
		{
			tagItemInfo weaponItem = new tagItemInfo();
			weaponItem.itemType = ITEM_TYPE.Waepon;
			weaponItem.weaponType = wtype;
			_lstUnlockItemInfo.Add(weaponItem);
		}
		
		//战术卡解锁检查
		List<MDStrategy.Strategy_Type> lstStrategy = MDHelper.GetStrategyManager().CheckAndUnlock();
		foreach(MDStrategy.Strategy_Type stype in lstStrategy)
		{
			tagItemInfo strategyItem = new tagItemInfo();
			strategyItem.itemType = ITEM_TYPE.Strategy;
			strategyItem.strategyType = stype;
			_lstUnlockItemInfo.Add(strategyItem);
		}
		
		//符文解锁检查
		List<TUNE_TYPE> lstTune = MDHelper.GetTuneManager().CheckAndUnlockTuneAward();
		foreach(TUNE_TYPE type in lstTune)
		{
			tagItemInfo tuneItem = new tagItemInfo();
			tuneItem.itemType = ITEM_TYPE.Tune;
			tuneItem.tuneType = type;
			_lstUnlockItemInfo.Add(tuneItem);
		}

		//生命加成
		int nLifeBonus = MDHelper.GetPlayer().CheckLifeBonus();
		// A bonus of 0 or less adds no entry.
		if(nLifeBonus>0)
		{
			tagItemInfo lifeItem = new tagItemInfo();
			lifeItem.itemType = ITEM_TYPE.Life;
			lifeItem.count = nLifeBonus;
			_lstUnlockItemInfo.Add(lifeItem);
		}

		//关卡解锁检查
		MDHelper.GetLevelManager().CheckAndUnlockLevel();
		
		//更新玩家UI信息
		MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
	}

	public void ShowUnlockDiamond(int count)
	{
		// Does nothing during unpaused gameplay; the popup appears in other states or while the
		// game is paused.
		if(MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.game && !MDHelper.GetGameManager().IsPause())
			return;

		// Fills the popup directly, bypassing the queue and UnlockEvent.
		UnlockDiamond(count);
		
		Show(true);
	}

	/// <summary>
	/// The actor goes to the back of the queue. A non-empty queue makes CheckUnlockItem skip, so
	/// this actor is shown now only if the queue was empty before.
	/// </summary>
	public void ShowUnlockActor(ACTOR_TYPE type)
	{
		tagItemInfo actorItem = new tagItemInfo();
		actorItem.itemType = ITEM_TYPE.Soldier;
		actorItem.actorType = type;
		_lstUnlockItemInfo.Add(actorItem);

		ShowUnlockItem();
	}
	
	/// <summary>
	/// Returns true when an entry was popped and displayed.
	/// </summary>
	public bool ShowUnlockItem()
	{
		bool showItem = false;
		CheckUnlockItem();

		if(_lstUnlockItemInfo.Count>0)
		{
			tagItemInfo itemInfo = _lstUnlockItemInfo[0];
			// The entry is removed before it is displayed, so the next call moves on to the
			// following entry.
			_lstUnlockItemInfo.RemoveAt(0);
			
			// An entry whose type matches no branch is dropped, and the window hides as if the
			// queue were empty.
			if(itemInfo.itemType == ITEM_TYPE.Soldier)
			{
				UnlockActor(itemInfo.actorType);
				showItem = true;
			}
			else if(itemInfo.itemType == ITEM_TYPE.Waepon)
			{
				UnlockWeapon(itemInfo.weaponType);
				showItem = true;
			}
			else if(itemInfo.itemType == ITEM_TYPE.Strategy)
			{
				UnlockStrategy(itemInfo.strategyType);
				showItem = true;
			}
			else if(itemInfo.itemType == ITEM_TYPE.Tune)
			{
				UnlockTune(itemInfo.tuneType);
				showItem = true;
			}
			else if(itemInfo.itemType == ITEM_TYPE.Honor)
			{
				UnlockHonor(itemInfo.count);
				showItem = true;
			}
			else if(itemInfo.itemType == ITEM_TYPE.Life)
			{
				UnlockLife(itemInfo.count);
				showItem = true;
			}	
		}
		
		// Hides the window when no entry was shown.
		Show(showItem);			

		if(!showItem)
		{
			// The flag is set before the box opens, so the rune prompt appears once, and only
			// after the player owns a rune.
			if(!PreviewLabs.PlayerPrefs.GetBool("Rune_Unlock_Show") && MDHelper.GetTuneManager().HasTune())
			{
				PreviewLabs.PlayerPrefs.SetBool("Rune_Unlock_Show", true);
				MDHelper.GetUIManager().ShowComfirmBoxLocalize("Rune_Unlocked_Title", "Rune_Unlocked_Tip", RuneUnlockComfirm);
			}
			
			// Opens a second one-time prompt when Tank_Plus is unlocked and still at level 1. It
			// can appear in the same call as the rune prompt.
			MDActorInfoManager.ActorInfo tankPlus = MDHelper.GetActorInfoManager().GetActorInfo(ACTOR_TYPE.Tank_Plus);

			if(!tankPlus.locked && tankPlus.level == 1 && !PreviewLabs.PlayerPrefs.GetBool("guide_show_tank_plus") )
			{
				PreviewLabs.PlayerPrefs.SetBool("guide_show_tank_plus", true);
				MDHelper.GetUIManager().ShowComfirmBoxLocalize("TankPlus_Unlocked_Title", "TankPlus_Unlocked_Tip", OnTankPlusComfirm);
			}

		}

		if(UnlockEvent != null)
			UnlockEvent(!(showItem));
		
		return (showItem);
	}

	/// <summary>
	/// At 15 or more stars, opens the gift window unless either gift flag is set. If a flag is set,
	/// the gift-tank window opens instead at 40 or more stars when neither of its flags is set. For
	/// example, 20 stars with "guide_show_gift" set opens nothing.
	/// </summary>
	public void UpdateShowGift()
	{
		if(MDHelper.GetPlayer().Stars >= 15)
		{
			if(!PreviewLabs.PlayerPrefs.GetBool("guide_show_gift") && !PreviewLabs.PlayerPrefs.GetBool("guide_buy_gift"))
			{
				MDHelper.GetUIManager().ShowGiftWindow(true, false, false);
			}
			else if(MDHelper.GetPlayer().Stars >= 40 && !PreviewLabs.PlayerPrefs.GetBool("guide_show_giftTank") && !PreviewLabs.PlayerPrefs.GetBool("guide_buy_giftTank") )
			{
				MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.GiftTank, true);
			}
		}
	}

	/// <summary>
	/// On a yes answer, switches to the soldier list and opens training for Knift.
	/// </summary>
	public void RuneUnlockComfirm(bool b)
	{
		if(b)
		{
			MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.Soldier_List;
			MDHelper.GetUIManager().ShowActorTrain(ACTOR_TYPE.Knift);
		}
	}
	
	public void UnlockActor(ACTOR_TYPE type)
	{
		MDActorInfoManager mgrActor = MDHelper.GetActorInfoManager();
		MDActorInfoManager.ActorInfo info = mgrActor.GetActorInfo(type);
		// The "Face" child is looked up on every call, not cached.
		UISprite actorFace = actorUnock.transform.Find("Face").GetComponent<UISprite>();
		actorFace.spriteName = info.spriteName;
		actorFace.atlas = atlasActor;
		actorUnock.gameObject.SetActive(true);
		actorUnock.StartAnimation(0.5f);
		
		actorName.text = MDHelper.LoadString(MDHelper.GetActorTypeName(type));
		string strFeature = MDHelper.LoadString("SoldierInfo_Feature");
		string strDesc = MDHelper.LoadString(info.actorDescription);
		// Builds "<feature label>: <actor description>\n<feature description>", with each part
		// passed through LoadString.
		strFeature = strFeature + ": " + strDesc + "\n" + MDHelper.LoadString(info.freatureDescription);
		actorDesc.text = strFeature; 	
	}

	public void UnlockWeapon(MDWeapon.WEAPON_TYPE type)
	{
		MDWeaponManager mgrWeapon = MDHelper.GetWeaponManager();
		MDWeapon.tagWeaponInfo info = mgrWeapon.GetWeaponInfo(type);
		UISprite actorFace = actorUnock.transform.Find("Face").GetComponent<UISprite>();
		actorFace.spriteName = info.icon;
		actorFace.atlas = atlasActor;
		actorUnock.gameObject.SetActive(true);
		actorUnock.StartAnimation(0.5f);
		
		actorName.text = MDHelper.LoadString(info.weaponName);
		actorDesc.text = MDHelper.LoadString(info.description); 	
	}
	
	public void UnlockStrategy(MDStrategy.Strategy_Type type)
	{
		MDStrategyManager mgrStrategy = MDHelper.GetStrategyManager();
		MDStrategyManager.StrategyInfo info = mgrStrategy.GetStrategyInfo(type);
		UISprite actorFace = actorUnock.transform.Find("Face").GetComponent<UISprite>();
		actorFace.spriteName = info.spriteName;
		actorFace.atlas = atlasActor;
		actorUnock.gameObject.SetActive(true);
		actorUnock.StartAnimation(0.5f);
		
		actorName.text = MDHelper.LoadString(info.strategyName);
		actorDesc.text = MDHelper.LoadString(info.description); 	
	}	

	public void UnlockTune(TUNE_TYPE type)
	{
		MDTuneManager mgrTune = MDHelper.GetTuneManager();
		MDTuneManager.tagTuneInfo info = mgrTune.GetTuneInfo(type);
		UISprite actorFace = actorUnock.transform.Find("Face").GetComponent<UISprite>();
		actorFace.spriteName = info.icon;
		actorFace.atlas = atlasTune;
		actorUnock.gameObject.SetActive(true);
		actorUnock.StartAnimation(0.5f);
		
		actorName.text = MDHelper.LoadString(info.tuneName);
		actorDesc.text = MDHelper.LoadString(info.description); 	
	}	

	public void UnlockHonor(int nCount)
	{
		UISprite actorFace = actorUnock.transform.Find("Face").GetComponent<UISprite>();
		// Honor and diamond use fixed sprite names from atlasGameScene, with the count put into a
		// localized format string.
		actorFace.spriteName = "Honor";
		actorFace.atlas = atlasGameScene;
		actorUnock.gameObject.SetActive(true);
		actorUnock.StartAnimation(0.5f);
		
		actorName.text = string.Format(MDHelper.LoadString("Honor_Format"), nCount);
		actorDesc.text = MDHelper.LoadString("Honor_Usage"); 	
	}	
	
	public void UnlockLife(int nCount)
	{
		UISprite actorFace = actorUnock.transform.Find("Face").GetComponent<UISprite>();
		actorFace.spriteName = "life3";
		actorFace.atlas = atlasTune;
		actorUnock.gameObject.SetActive(true);
		actorUnock.StartAnimation(0.5f);
		
		actorName.text = MDHelper.LoadString("Life_Bonus_Format");
		actorDesc.text = MDHelper.LoadString("Life_Usage"); 	
	}	

	public void UnlockDiamond(int nCount)
	{
		UISprite actorFace = actorUnock.transform.Find("Face").GetComponent<UISprite>();
		actorFace.spriteName = "Daimond";
		actorFace.atlas = atlasGameScene;
		actorUnock.gameObject.SetActive(true);
		actorUnock.StartAnimation(0.5f);
		
		actorName.text = string.Format(MDHelper.LoadString("Diamond_Format"), nCount);
		actorDesc.text = MDHelper.LoadString("Diamond_Usage"); 	
	}	
	
	/// <summary>
	/// Showing restarts the scale tween from its start and plays the title animation after a delay.
	/// Hiding only deactivates the object.
	/// </summary>
	public void Show(bool b)
	{
		if(b)
		{
			gameObject.SetActive(true);
			gameObject.GetComponent<TweenScale>().Reset();
			gameObject.GetComponent<TweenScale>().Play(true);
			StartCoroutine(DoTitleAnimation());
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	IEnumerator DoTitleAnimation()
	{
		// The title animation starts 0.2 seconds after the window is shown.
		yield return new WaitForSeconds(0.2f);
		ActiveAnimation.Play(unlockTitleAnimation, AnimationOrTween.Direction.Forward, 1.0f);
	}

	/// <summary>
	/// Closing moves on to the next queued entry, or hides the window and reports completion when
	/// none remain.
	/// </summary>
	void OnCloseUnlockItem()
	{
		ShowUnlockItem();
	}
	
	/// <summary>
	/// On a yes answer, hides the popup, switches to the machine list and opens training for Tank.
	/// </summary>
	void OnTankPlusComfirm(bool b)
	{
		if(b)
		{
			Show(false);
			MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.Machine_List;
			MDHelper.GetUIManager().ShowActorTrain(ACTOR_TYPE.Tank);
		}
	}
}
