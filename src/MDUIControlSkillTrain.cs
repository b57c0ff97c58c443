/*
 * Shows a detail and upgrade window for a weapon, a strategy, a strategy item or robot ammunition.
 * Each Show method opens the window, clears the selections and stores its own, then calls
 * UpdateUI, which draws the first selection that is set. For weapons, strategies and items, OnBuy1
 * passes false and OnBuy2 passes true to the player's upgrade call. A successful upgrade redraws
 * this window and the actor panel and plays a level-up sound. Ammunition is bought only through
 * OnBuy2.
 */
using UnityEngine;
public class MDUIControlSkillTrain : MDUIControl
{
	public UILabel labelName;
	public UILabel labelTip;
	public UILabel labelMoney;
	public UILabel labelDaimond;
	public UILabel labelButton1;
	public UILabel labelButton2;
	
	public UILabel labelSkillInfo;
	public UILabel labelPower;
	public UILabel labelCD;
	public UILabel labelBuildCost;
	
	public UISprite spriteActorFace;
	public UISprite spriteLock;
	public UIAtlas atlasActor;
	public UIAtlas atlasItem;
	
	public GameObject buyObject1;
	public GameObject buyObject2;
	
	
	/// <summary>
	/// Clear resets the first three selections to None, and UpdateUI checks them in the order
	/// weapon, strategy, strategy item, then _itemType. _itemType is never reset by Clear, so once
	/// it is Robot_Bullet it is drawn whenever the other three are None.
	/// </summary>
	MDWeapon.WEAPON_TYPE _weaponType;
	MDStrategy.Strategy_Type _strategyType;

	MDStrategyItemManager.StrategyItemType _strategyItemType;
	ITEM_TYPE _itemType;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override void Show(bool b)
	{
		base.Show(b);
		// The scale tween is reset and replayed on every open, so the open animation restarts each
		// time.
		if(b){		
			gameObject.GetComponent<TweenScale>().Reset();
			gameObject.GetComponent<TweenScale>().Play(true);
		}else{
		}
	}
	void OnClose()
	{
		gameObject.SetActive(false);
	}

	public void ShowWeaponInfo(MDWeapon.WEAPON_TYPE type)
	{
		Show(true);
		Clear();
		_weaponType = type;
		UpdateUI();
		// The first time a weapon is viewed, its updateTipDone flag is set and the actor list is
		// redrawn; later views skip this.
		MDWeapon.tagWeaponInfo info = MDHelper.GetWeaponManager().GetWeaponInfo(_weaponType);
		if(info!=null && !info.updateTipDone){
			info.updateTipDone = true;
			MDHelper.GetUIManager().uiControlActorList.UpdateUI();
		}
	}
	public void ShowStrategyInfo(MDStrategy.Strategy_Type type)
	{
		Show(true);
		Clear();
		_strategyType = type;
		UpdateUI();
	}

	public void ShowRobotBulletInfo(){
		// The item type is set before Show and survives Clear, which touches only the other three
		// selections.
		_itemType = ITEM_TYPE.Robot_Bullet;
		Show(true);
		Clear();
		UpdateUI();
	}
	void Clear(){
		_strategyType = MDStrategy.Strategy_Type.None;
		_weaponType = MDWeapon.WEAPON_TYPE.None;
		_strategyItemType = MDStrategyItemManager.StrategyItemType.None;
	}
	public void ShowStrategyItemInfo(MDStrategyItemManager.StrategyItemType type)
	{
		Show(true);
		Clear();
		_strategyItemType = type;
		UpdateUI();
	}
	
	void UpdateUI()
	{
		if(_weaponType!=MDWeapon.WEAPON_TYPE.None){
			UpateWeaponUI();
		}else if(_strategyType!=MDStrategy.Strategy_Type.None){
			UpdateStrategyUI();
		}else if(_strategyItemType!=MDStrategyItemManager.StrategyItemType.None){
			UpdateStrategyItemUI();
		}else if(_itemType == ITEM_TYPE.Robot_Bullet)
		{
			UpdateRobotBullet();
		}
	}
	
	void UpateWeaponUI()
	{
		// A missing weapon info leaves the window showing whatever it last drew.
		MDWeapon.tagWeaponInfo info = MDHelper.GetWeaponManager().GetWeaponInfo(_weaponType);
		if(info!=null){
			
			bool bFullGrade = false;
			// Full grade is reached when grade reaches the number of upgrade entries. With three
			// entries, grade 3 is full and grade 2 still shows the next level.
			if(info.grade >= info.upgradeInfo.Length){
				bFullGrade = true;	
			}
			labelBuildCost.gameObject.SetActive(false);
			
			spriteActorFace.atlas = atlasActor;
			spriteActorFace.spriteName = info.icon;
			// The name uses NGUI colour tags: [ff0000] starts red text and [-] ends it. A
			// max-grade or full-grade suffix is appended below.
			labelName.text = MDHelper.LoadString(info.weaponName) + " [ff0000]Lv."+info.grade+"[-]";
			labelSkillInfo.text = MDHelper.LoadString(info.description);
			spriteLock.gameObject.SetActive(info.locked);
			if(bFullGrade){
				labelName.text += MDHelper.LoadString("FullGrade_Format");
			}else{
				labelName.text += string.Format(MDHelper.LoadString("MaxGrade_Format"), info.upgradeInfo.Length);		
			}
			
			
			// The costs shown are for the next grade, grade+1.
			labelMoney.text = info.EvaluateMoney(info.grade+1).ToString();
			// Unlocked weapons show the star requirement for the next grade. Locked weapons
			// instead show the unlock star condition, hide the first buy button and price the
			// unlock in diamonds.
			if(!info.locked){
				
				string strUpgrade = MDHelper.LoadString("UPGRADE");
				labelTip.gameObject.SetActive(false);
				labelButton1.text = strUpgrade;
				labelButton2.text = strUpgrade;
				buyObject1.gameObject.SetActive(true);
				labelDaimond.text = info.EvaluateDaimond(info.grade+1).ToString();
				
				if(!bFullGrade){
					int iStars = MDHelper.GetWeaponManager().GetGradeRequirStar(info.weaponType, info.grade+1);
					
					labelTip.gameObject.SetActive(true);
					string strFormat = MDHelper.LoadString("Weapon_Upgarde_StarTip");
					labelTip.text = string.Format(strFormat, iStars, info.grade+1);
				}else{
					labelTip.gameObject.SetActive(false);	
				}
			}else{
				labelTip.gameObject.SetActive(true);
				string strFormat = MDHelper.LoadString("Weapon_Unlock_Condition_Format");
				labelTip.text = string.Format(strFormat, info.unlockStars);

				strFormat = MDHelper.LoadString("Unlock now");
				labelButton1.text = strFormat;
				labelButton2.text = strFormat;
				buyObject1.gameObject.SetActive(false);
				labelDaimond.text = info.unlockDaimond.ToString();
			}
			
			// Grade 0 or below previews the grade-1 power and darkens the portrait. Power is
			// powerBase times EvaluatePowerPercent1, and only this branch skips the int
			// truncation.
			if(info.grade <= 0){
				labelPower.text = MDHelper.LoadString("SoldierInfo_Power") + ": " + (MDHelper.GetWeaponManager().powerBase*info.EvaluatePowerPercent1(1)).ToString();
				buyObject2.SetActive(true);
				labelCD.text = MDHelper.LoadString("SoldierInfo_CD") + ": " + info.cd.ToString();
				spriteActorFace.color = Color.black;
			}else{
				if(bFullGrade){
					// The int cast drops the fraction, so 100 times 1.257 shows 125. Full grade
					// hides both buy buttons.
					string strPower = ((int)(MDHelper.GetWeaponManager().powerBase * info.EvaluatePowerPercent1(info.grade))).ToString();
					labelPower.text = MDHelper.LoadString("SoldierInfo_Power") + ": " + strPower;
					
					buyObject1.SetActive(false);
					buyObject2.SetActive(false);
				}else{
					string strPower = ((int)(MDHelper.GetWeaponManager().powerBase * info.EvaluatePowerPercent1(info.grade))).ToString();
					string strPowerNext = ((int)(MDHelper.GetWeaponManager().powerBase * info.EvaluatePowerPercent1(info.grade+1))).ToString();
					
					// [D8A565] colours the arrow and the next-grade value.
					labelPower.text = MDHelper.LoadString("SoldierInfo_Power") + ": " + strPower + "[D8A565] > "+strPowerNext+"[-]";
					
					buyObject1.SetActive(true);
					buyObject2.SetActive(true);
				}
				
				labelCD.text = MDHelper.LoadString("SoldierInfo_CD") + ": " + info.cd.ToString();
				spriteActorFace.color = Color.white;
			}
		}
	}
	void UpdateStrategyUI()
	{
		MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(_strategyType);
		if(info!=null){
			
			bool bFullGrade = false;
			if(info.level >= info.levelMax){
				bFullGrade = true;	
			}
			
			spriteActorFace.atlas = atlasActor;
			spriteActorFace.spriteName = info.spriteName;
			labelName.text = MDHelper.LoadString(info.strategyName) + " [ff0000]Lv."+info.level+"[-]";
			labelMoney.text = info.EvaluateMoney(info.level+1).ToString();
			labelDaimond.text = info.EvaluateDaimond(info.level+1).ToString();
			labelSkillInfo.text = MDHelper.LoadString(info.description);
			spriteLock.gameObject.SetActive(info.locked);
			
			// The button states set here are later overridden by the full-grade block at the end
			// of the method, which sets both buy buttons from bFullGrade alone.
			if(info.locked){
				labelTip.gameObject.SetActive(true);
				labelTip.text = string.Format(MDHelper.LoadString("Item_Unlock_Condition_Format"), info.unlockStar);
				string strFormat = MDHelper.LoadString("Unlock now");
				labelButton1.text = strFormat;
				labelButton2.text = strFormat;
				buyObject1.gameObject.SetActive(false);
			}else{
				labelTip.gameObject.SetActive(false);
				buyObject1.gameObject.SetActive(true);
				string strFormat = MDHelper.LoadString("UPGRADE");
				labelButton1.text = strFormat;
				labelButton2.text = strFormat;
			}
			
			
			
			if(info.level <= 0){
				// When powerBase is 0, the value shown is the buff time under the "Control time"
				// label instead of power.
				if(info.powerBase == 0)
					labelPower.text = MDHelper.LoadString("Control time") + ": " + info.EvaluateBuffTime(1).ToString();
				else
					labelPower.text = MDHelper.LoadString("Power") + ": " + info.EvaluatePower(1).ToString();
				
				// Level 0 shows the level-1 build cost and values with a darkened portrait; higher
				// levels use the current level.
				labelBuildCost.text = MDHelper.LoadString("Build Cost") + " " + info.EvaluateBuildCost(1).ToString();
				labelCD.text = MDHelper.LoadString("SoldierInfo_CD") + ": " + info.cd.ToString();
				spriteActorFace.color = Color.black;
			}else{
				labelBuildCost.text = MDHelper.LoadString("Build Cost") + " " + info.EvaluateBuildCost(info.level).ToString();				
				if(bFullGrade){
					if(info.powerBase == 0)
						labelPower.text = MDHelper.LoadString("Control time") + ": " + info.EvaluateBuffTime(info.level).ToString();
					else
						labelPower.text = MDHelper.LoadString("Power") + ": " + info.EvaluatePower(info.level).ToString();
					
				}else{
					if(info.powerBase == 0){
						string strPower = info.EvaluateBuffTime(info.level).ToString();
						string strPowerNext = info.EvaluateBuffTime(info.level+1).ToString();
						labelPower.text = MDHelper.LoadString("Control time") + ": " + strPower + "[D8A565] > "+strPowerNext+"[-]";
					}else{
						string strPower = info.EvaluatePower(info.level).ToString();
						string strPowerNext = info.EvaluatePower(info.level+1).ToString();
						labelPower.text = MDHelper.LoadString("Power") + ": " + strPower + "[D8A565] > "+strPowerNext+"[-]";
					}
								
				}
				
				labelCD.text = MDHelper.LoadString("SoldierInfo_CD") + ": " + info.cd.ToString();
				spriteActorFace.color = Color.white;
			}
			
			if(bFullGrade){
				labelName.text += MDHelper.LoadString("FullGrade_Format");
				buyObject1.SetActive(false);
				buyObject2.SetActive(false);
			}else{
				labelName.text += string.Format(MDHelper.LoadString("MaxGrade_Format"), info.levelMax);
				buyObject1.SetActive(true);
				buyObject2.SetActive(true);
			}
			
			// Unlike the weapon and item views, the strategy view always shows the build cost
			// label.
			labelBuildCost.gameObject.SetActive(true);
		}
		
	}
	
	void UpdateStrategyItemUI()
	{
		MDStrategyItemManager manager = MDHelper.GetStrategyItemManager();
		MDStrategyItemManager.tagStrategyItemInfo info = manager.GetStrategyItemInfo(_strategyItemType);
		if(info!=null){
			bool bFullGrade = false;
			if(info.grade >= info.gradeMax){
				bFullGrade = true;	
			}
			
			labelBuildCost.gameObject.SetActive(false);
			
			labelTip.gameObject.SetActive(false);
			labelName.text = MDHelper.LoadString(info.itemName) + " [ff0000]Lv."+info.grade+"[-]";
			labelMoney.text = info.EvaluateMoney(info.grade+1).ToString();
			labelDaimond.text = info.EvaluateDiamond(info.grade+1).ToString();
			// labelCD is cleared first because it is refilled only when the item has a second
			// value name.
			labelCD.text = string.Empty;
			
			spriteActorFace.atlas = atlasItem;
			spriteActorFace.spriteName = info.spriteName;
			spriteActorFace.color = Color.white;
			labelSkillInfo.text = MDHelper.LoadString(info.desc);
			spriteLock.gameObject.SetActive(false);
			
			buyObject1.gameObject.SetActive(true);
			
			
			string strFormat = MDHelper.LoadString("UPGRADE");
			labelButton1.text = strFormat;
			labelButton2.text = strFormat;

			// Grade 0 shows the grade-0 values rather than previewing grade 1 as the weapon and
			// strategy views do.
			if(info.grade == 0){
				string strPower = info.EvaluateValue1(info.grade).ToString();
				labelPower.text = MDHelper.LoadString(info.value1Name) + ": " + strPower;
				if(!string.IsNullOrEmpty(info.value2Name)){
					strPower = info.EvaluateValue2(info.grade).ToString();
					labelCD.text = MDHelper.LoadString(info.value2Name) + ": " + strPower;
				}
			}else if(bFullGrade){
				string strPower = info.EvaluateValue1(info.grade).ToString();
				labelPower.text = MDHelper.LoadString(info.value1Name) + ": " + strPower;
				if(!string.IsNullOrEmpty(info.value2Name)){
					strPower = info.EvaluateValue2(info.grade).ToString();
					labelCD.text = MDHelper.LoadString(info.value2Name) + ": " + strPower;
				}
			}else{
				string strPower = info.EvaluateValue1(info.grade).ToString();
				string strPowerNext = info.EvaluateValue1(info.grade+1).ToString();
				labelPower.text = MDHelper.LoadString(info.value1Name) + ": " + strPower + "[D8A565] > "+strPowerNext+"[-]";
				if(!string.IsNullOrEmpty(info.value2Name)){
					strPower = info.EvaluateValue2(info.grade).ToString();
					strPowerNext = info.EvaluateValue2(info.grade+1).ToString();
					labelCD.text = MDHelper.LoadString(info.value2Name) + ": " + strPower + "[D8A565] > "+strPowerNext+"[-]";
				}
			}
			
			if(bFullGrade){
				labelName.text += MDHelper.LoadString("FullGrade_Format");
				buyObject1.SetActive(false);
				buyObject2.SetActive(false);
			}else{
				// When gradeByDaimond is non-zero and the next grade reaches it, the first buy
				// button is hidden. With gradeByDaimond 5, at grade 4 the next grade is 5, so only
				// the second button remains.
				if(info.gradeByDaimond != 0 && (info.grade + 1) >= info.gradeByDaimond){
					buyObject1.SetActive(false);
				}else{
					buyObject1.SetActive(true);
				}
				labelName.text += string.Format(MDHelper.LoadString("MaxGrade_Format"), info.gradeMax);
				buyObject2.SetActive(true);
			}
		}
	}
	void UpdateRobotBullet(){
		int count = MDHelper.GetPlayer().robotBulletCount;

		MDStrategyItemManager.tagStrategyItemInfo info = MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.Robot_Bullet);
		{
			spriteActorFace.atlas = atlasActor;
			spriteActorFace.spriteName = "Hero_Robot";
			
			// The pack size and diamond price both come from the Robot_Bullet strategy item at
			// grade 1. The money cost shows 0, and only the second button is offered.
			labelName.text = string.Format(MDHelper.LoadString("Ammunition_Format"), info.EvaluateValue1(1));
			labelMoney.text = "0";
			labelDaimond.text = info.EvaluateDiamond(1).ToString();
			labelSkillInfo.text = string.Format(MDHelper.LoadString("Ammunition_Increate_Format"), info.EvaluateValue1(1));
			
			labelBuildCost.gameObject.SetActive(false);
			labelTip.gameObject.SetActive(false);
			spriteLock.gameObject.SetActive(false);
			
			
			buyObject1.gameObject.SetActive(false);
			buyObject2.gameObject.SetActive(true);
			
			string strFormat = MDHelper.LoadString("Buy");
			labelButton1.text = strFormat;
			labelButton2.text = strFormat;


			// Reads the player's current count again rather than using the local copy.
			labelPower.text = string.Format(MDHelper.LoadString("Current_ammunition_Format"), MDHelper.GetPlayer().robotBulletCount);
			labelCD.text = string.Empty;
			spriteActorFace.color = Color.white;
		}
	}
	void OnBuy1()
	{
		if(_weaponType!=MDWeapon.WEAPON_TYPE.None){
			if(MDHelper.GetPlayer().UpgradeWeapon(_weaponType, false)){
				UpdateUI();
				// Redrawing the actor panel keeps it in step with the new grade.
				MDHelper.GetUIManager().UpateActorPanel();
				MDHelper.GetSoundManager().PlaySound("LevelUp", false,false, false);
			}
		}else if(_strategyType!=MDStrategy.Strategy_Type.None){
			if(MDHelper.GetPlayer().UpgradeStrategy(_strategyType, false)){
				UpdateUI();
				MDHelper.GetUIManager().UpateActorPanel();
				MDHelper.GetSoundManager().PlaySound("LevelUp",false, false, false);
			}
		}else if(_strategyItemType!=MDStrategyItemManager.StrategyItemType.None){
			if(MDHelper.GetPlayer().UpgradeStrategyItem(_strategyItemType, false)){
				UpdateUI();
				MDHelper.GetUIManager().UpateActorPanel();
				MDHelper.GetSoundManager().PlaySound("LevelUp",false, false, false);
			}
		}else 
			if(_itemType == ITEM_TYPE.Robot_Bullet){
			// This branch only redraws and plays the sound; the first button is hidden in the
			// ammunition view.
			UpdateUI();
			MDHelper.GetSoundManager().PlaySound("LevelUp",false, false, false);
		}
	}
	void OnBuy2()
	{
		if(_weaponType!=MDWeapon.WEAPON_TYPE.None){
			if(MDHelper.GetPlayer().UpgradeWeapon(_weaponType, true)){
				UpdateUI();
				MDHelper.GetUIManager().UpateActorPanel();
				MDHelper.GetSoundManager().PlaySound("LevelUp", false,false, false);
			}
		}else if(_strategyType!=MDStrategy.Strategy_Type.None){
			if(MDHelper.GetPlayer().UpgradeStrategy(_strategyType, true)){
				UpdateUI();
				MDHelper.GetUIManager().UpateActorPanel();
				MDHelper.GetSoundManager().PlaySound("LevelUp",false, false, false);
			}
		}else if(_strategyItemType!=MDStrategyItemManager.StrategyItemType.None){
			if(MDHelper.GetPlayer().UpgradeStrategyItem(_strategyItemType, true)){
				UpdateUI();
				MDHelper.GetUIManager().UpateActorPanel();
				MDHelper.GetSoundManager().PlaySound("LevelUp", false,false, false);
			}
		}else if(_itemType == ITEM_TYPE.Robot_Bullet){
			// BuyRobotBullet reports success; on failure the window is left as is and a localized
			// message about needing diamonds is shown.
			if(MDHelper.GetPlayer().BuyRobotBullet()){
				UpdateUI();
			MDHelper.GetSoundManager().PlaySound("LevelUp", false,false, false);
			}else{
				MDHelper.GetUIManager().ShowMessageBoxLocalize("Buy Ammunition", "Level_Need_Diamond_Tip");
			}
		}
	}
}
