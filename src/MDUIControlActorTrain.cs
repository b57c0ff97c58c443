/*
 * Shows a training panel for one actor type: its stats at the current and next level, upgrade or
 * unlock costs, attached rune and a live preview in which the actor faces a Wood target actor
 * under its own camera. ShowActorInfo and the button handlers all go through UpdateActorInfo,
 * which rebuilds the labels, creates or reuses the two preview actors, frames the camera and
 * records the shown type in _previewActorType. UpdateUI, UpdateActorTuneInfo and OnTuneClick read
 * that stored type or the preview actor, so they only make sense after UpdateActorInfo has run.
 * Clear destroys both preview actors and resets the type; it runs on close, on disable and on
 * destroy.
 */
using UnityEngine;


public class MDUIControlActorTrain : MDUIControl {
	public UILabel labelName;
	public UILabel labelArmor;
	public UILabel labelHealth;
	public UILabel labelPower;
	public UILabel labelHitCount;
	public UILabel labelSpeed;
	public UILabel labelBuildNeed;
	public UILabel labelTrain;
	public UILabel labelLeadership;
	public UILabel labelRange;
	public UILabel labelRate;
	public UILabel labelLevel;
	public UILabel labelUpgradeNeed;
	public UILabel labelUpgradeDiamondCost;
	public UILabel labelUnlockDiamondCost;
    public UILabel labelFeature;
    public UILabel labelDescription;
    public UILabel labelUnlockTip;

	public UISprite spriteActorFace;
	public UISprite spriteLocked;

	public GameObject PreviewObjectParent;


	public Camera PreviewCemera;

	public GameObject moneyUpgradeObj;
	public GameObject diamondUpgradeObj;
	public GameObject unlockObj;
	public GameObject PreviewBackground;

	public GameObject[] tuneObjects;
	public GameObject tuneInfoObject;
	public GameObject tuneListObject;
	public GameObject btnTank;

	public UILabel labelTrain1;
	public UILabel labelTrain2;
	public GameObject tipObject;
	public GameObject tipTankPlusObject;

	
	/// <summary>
	/// Preview actors are owned by this panel: created by CreateActor, destroyed by Clear or by the
	/// next CreateActor call.
	/// </summary>
	private MDActor _PreviewActor;
	private MDActor _woodActor;
	
	/// <summary>
	/// Type currently shown; None after Clear, which makes GetActorInfo lookups in UpdateUI and
	/// UpdateActorTuneInfo use None.
	/// </summary>
	private ACTOR_TYPE _previewActorType = ACTOR_TYPE.None;
	// Use this for initialization
	void Start () {
	}
    
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Shows the upgrade Tips hint only while the "guide_soldier_update_train" flag is unset, the
	/// shown actor is unlocked and HasActorUnlockForUpgrade reports true; every other case hides
	/// it.
	/// </summary>
	private void UpdateUI()
	{
		MDActorInfoManager actorDataMgr = MDHelper.GetActorInfoManager();
		MDActorInfoManager.ActorInfo info = actorDataMgr.GetActorInfo(_previewActorType);
		if (info != null)
		{
			if (!PreviewLabs.PlayerPrefs.GetBool("guide_soldier_update_train") && !info.locked)
			{
				if (MDHelper.GetActorInfoManager().HasActorUnlockForUpgrade())
					transform.Find("Window/Anchor-Right/Tips").gameObject.SetActive(true);
				else
					transform.Find("Window/Anchor-Right/Tips").gameObject.SetActive(false);
			}
			else
					transform.Find("Window/Anchor-Right/Tips").gameObject.SetActive(false);
		}

	}
    
	/// <summary>
	/// On a successful UpdateActor call (second argument false) the guide flag is set so the
	/// upgrade hint stops, then this panel, the actor panel and sound are refreshed.
	/// </summary>
	private void OnTrain1()
	{
		if (MDHelper.GetPlayer().UpdateActor(_previewActorType, false))
		{
			PreviewLabs.PlayerPrefs.SetBool("guide_soldier_update_train", true);
			UpdateActorInfo(_previewActorType);

			MDHelper.GetUIManager().UpateActorPanel();
			MDHelper.GetSoundManager().PlaySound("LevelUp");
		}
	}
	/// <summary>
	/// Same flow as OnTrain1 but passes true to UpdateActor; OnUnlock reuses this path.
	/// </summary>
	private void OnTrain2()
	{
		if (MDHelper.GetPlayer().UpdateActor(_previewActorType, true))
		{
			PreviewLabs.PlayerPrefs.SetBool("guide_soldier_update_train", true);
			UpdateActorInfo(_previewActorType);

			MDHelper.GetUIManager().UpateActorPanel();
			MDHelper.GetSoundManager().PlaySound("LevelUp");
		}
	}
	private void OnClose()
	{
		Clear();
		Show(false);
	}    
	/// <summary>
	/// Opening replays the scale tween from its start and re-evaluates the tips hint; closing
	/// restores the base navigation that ShowActorInfo hides.
	/// </summary>
	public override void Show(bool b)
	{
		base.Show(b);
		if (b)
		{
			base.gameObject.GetComponent<TweenScale>().Reset();
			base.gameObject.GetComponent<TweenScale>().Play(true);

			UpdateUI();
		}
		else
		{
			MDHelper.GetUIManager().uiControlBase.ShowNavigate(true);
		}
	}

    public void OnDestroy()
    {
        PreviewCemera = null;
        Clear();
    }

	/// <summary>
	/// The preview camera is switched on and off with the panel; disabling also destroys the
	/// preview actors, so UpdateActorInfo must rebuild them on the next show.
	/// </summary>
	public void OnEnable()
	{
		if (PreviewCemera != null)
		{
            PreviewCemera.gameObject.SetActive(true);
		}
	}

	public void OnDisable()
	{
		if (PreviewCemera != null)
		{
            PreviewCemera.gameObject.SetActive(false);

			Clear();
		}
	}

    /// <summary>
    /// Rebuilds every label and the preview for one type; the order matters because the final steps
    /// read _previewActorType and the preview actors set earlier here.
    /// </summary>
    private void UpdateActorInfo(ACTOR_TYPE type)
	{
        MDActorInfoManager actorDataMgr = MDHelper.GetActorInfoManager();
        MDActorInfoManager.ActorInfo info = actorDataMgr.GetActorInfo(type);

		GameObject prefab = info.GetPrefab();
		MDActorProperty prop = prefab.GetComponent<MDActorProperty>();
        string name = MDHelper.GetActorTypeName(type);
		string strColor;
		string str;


		strColor = "{0} [ffffff]Lv.[-] [ff0000]{1}[-]";
		labelName.text = string.Format(strColor, name, info.level);

        spriteActorFace.spriteName = info.spriteName;

		int hitCount = prop.shootCountOnce;

		float maxHealth = prop.EvaluateHealthy(info.level);

        string num;
        
		// Unlocked-level actors show "current > next" pairs using level and level + 1; at level 0
		// only the level-1 values are shown, with no arrow.
		if (info.level > 0)
		{
			num = ((int)prop.EvaluateAttackPower(info.level)).ToString();
			string num_next = ((int)prop.EvaluateAttackPower(info.level + 1)).ToString();
        	str = MDHelper.LoadString("SoldierInfo_Power") + ": {0}[D8A565] > {1}[-]";
        	labelPower.text = string.Format(str, num, num_next);

			if (hitCount > 1)
			{
				labelPower.text += "  ( X" + hitCount.ToString() + " )";
			}

        	num = ((int)prop.EvaluateArmor(info.level)).ToString();
			num_next = ((int)prop.EvaluateArmor(info.level + 1)).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Armor") + ": {0}[D8A565] > {1}[-]";
	        labelArmor.text = string.Format(str, num, num_next);

        	num = ((int)prop.EvaluateHealthy(info.level)).ToString();
			num_next = ((int)prop.EvaluateHealthy(info.level + 1)).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Health") + ": {0}[D8A565] > {1}[-]";
	        labelHealth.text = string.Format(str, num, num_next);
            
			// Speed is scaled by 10 and truncated, e.g. a speed of 1.25 becomes 12.
			num = ((int)(prop.EvaluateMoveSpeed(info.level) * 10)).ToString();
			num_next = ((int)(prop.EvaluateMoveSpeed(info.level + 1) * 10)).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Speed") + ": {0}[D8A565] > {1}[-]";
	        labelSpeed.text = string.Format(str, num, num_next);

			num = ((int)(prop.EvaluateAttackRate(info.level))).ToString();
			num_next = ((int)(prop.EvaluateAttackRate(info.level + 1))).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Rate") + ": {0}[D8A565] > {1}[-]";
	        labelRate.text = string.Format(str, num, num_next);

			// Build cost is shown on both sides of the arrow with the same value.
			num = prop.EvaluateBuildCost(info.level).ToString();
			num_next = num;
	        str = MDHelper.LoadString("SoldierInfo_BuildCost") + ": {0}[D8A565] > {1}[-]";
	        labelBuildNeed.text = string.Format(str, num, num_next);

			// Range is attackDistance times 10 without truncation, e.g. 1.5 shows "15"; it does
			// not change with level.
			num = (prop.attackDistance * 10f).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Range") + ": {0}[D8A565] > {1}[-]";
            labelRange.text = string.Format(str, num, num);
		}
		else
		{
			num = ((int)prop.EvaluateAttackPower(1)).ToString();
        	str = MDHelper.LoadString("SoldierInfo_Power") + ": {0}";
        	labelPower.text = string.Format(str, num);

			if (hitCount > 1)
			{
				labelPower.text += "  ( X" + hitCount.ToString() + " )";
			}

        	num = ((int)prop.EvaluateArmor(1)).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Armor") + ": {0}";
	        labelArmor.text = string.Format(str, num);

        	num = ((int)prop.EvaluateHealthy(1)).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Health") + ": {0}";
	        labelHealth.text = string.Format(str, num);

			num = ((int)(prop.EvaluateMoveSpeed(1) * 10)).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Speed") + ": {0}";
	        labelSpeed.text = string.Format(str, num);

			num = ((int)(prop.EvaluateAttackRate(1))).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Rate") + ": {0}";
	        labelRate.text = string.Format(str, num);

			num = prop.EvaluateBuildCost(1).ToString();
	        str = MDHelper.LoadString("SoldierInfo_BuildCost") + ": {0}";
	        labelBuildNeed.text = string.Format(str, num);

			num = (prop.attackDistance * 10f).ToString();
	        str = MDHelper.LoadString("SoldierInfo_Range") + ": {0}";
            labelRange.text = string.Format(str, num);
            
		}


		spriteLocked.gameObject.SetActive(info.locked);
		if (info.locked)
		{
			str = MDHelper.LoadString("Unlock");
			labelTrain1.text = str;
			labelTrain2.text = str;

			
			moneyUpgradeObj.SetActive(false);
		}
		else
		{
			str = MDHelper.LoadString("UPGRADE");

			spriteActorFace.color = Color.white;
			
			labelTrain1.text = str;
			labelTrain2.text = str;

			num = prop.EvaluateUpgradeCost((int)info.level).ToString();
			
			labelTrain.text = num;
			labelUpgradeNeed.text = num;

			// The money upgrade group is hidden when the evaluated cost prints as "0".
			moneyUpgradeObj.SetActive((num != "0"));
		}

		str = MDHelper.LoadString("SoldierInfo_HitCount") + ": {0}";
		labelHitCount.text = string.Format(str, prop.shootCountOnce);

		// Locked actors show the diamond unlock cost and a tip chosen by needBuy and won; unlocked
		// actors show the diamond upgrade cost instead.
		if (info.locked)
		{
			num = info.unlockRemandDiamond.ToString();
			labelUnlockDiamondCost.text = num;
			if (info.needBuy)
			{
				str = MDHelper.LoadString("UnlockActor_Tip3");
				labelUnlockTip.text = string.Format(str, info.unlockRemandDiamond.ToString());
                ((Component)labelUnlockTip).gameObject.SetActive(true);
			}
			else
			{
				if (info.won)
				{
					str = MDHelper.LoadString("UnlockActor_Tip");
				}
				else
				{
					str = MDHelper.LoadString("UnlockActor_Tip1-2");
				}
				labelUnlockTip.text = string.Format(str, info.unlockRemandStar.ToString());
				((Component)labelUnlockTip).gameObject.SetActive(true);
			}

			moneyUpgradeObj.SetActive(false);
			diamondUpgradeObj.SetActive(false);
			unlockObj.SetActive(true);
		}
		else
		{
			num = prop.EvaluateUpgradeDiamondCost(info.level).ToString();
			
			labelUpgradeDiamondCost.text = num;

			diamondUpgradeObj.SetActive(true);
			unlockObj.SetActive(false);
		}
		str = MDHelper.LoadString("SoldierInfo_Feature");
		string feature = MDHelper.LoadString(info.actorDescription);
		labelFeature.text = str + ": " + feature;

		feature = MDHelper.LoadString(info.freatureDescription);
        labelDescription.text = feature;

		// The Wood target must be created before the preview actor, because CreateActor destroys
		// any existing _PreviewActor; creating Wood second would remove the actor just built.
		if(_woodActor == null)
		{
			_woodActor = CreateActor(ACTOR_TYPE.Wood, FACTION.BLACK);
		}

		// A preview actor of the same type is reused; a different type is replaced.
		if(_PreviewActor == null || _PreviewActor.actorProperty.actorType != type)
		{
			_PreviewActor = CreateActor(type , FACTION.RED);
		}

		_PreviewActor.GetComponent<MDActorPreviewControl>().SetTargetActor(_woodActor);

		// Set before UpdateScale, UpdateTune, UpdateActorTuneInfo and UpdateUI, which depend on
		// it.
		_previewActorType = type;
        
		// Level 0 or below draws the face sprite and preview mesh in black, overriding the locked
		// colour chosen in CreateActor.
		if(info.level <= 0)
		{
			spriteActorFace.color = Color.black;
			_PreviewActor.boneAnimation.SetMeshColor(Color.black);
		}
		else
		{
			spriteActorFace.color = Color.white;
			_PreviewActor.boneAnimation.SetMeshColor(Color.white);
		}

		UpdateScale();
		UpdateTune();
		UpdateActorTuneInfo();

		UpdateUI();


		// The per-actor update tip is marked as seen once, and the actor list is refreshed so it
		// can drop its marker.
		if (!info.updateTipDone)
		{
			info.updateTipDone = true;
			MDHelper.GetUIManager().uiControlActorList.UpdateUI();
		}

		// The Tank switch button appears only when Tank Plus is unlocked and the shown type is
		// Tank or Tank_Plus; its label offers the other variant.
		btnTank.SetActive(false);
		tipTankPlusObject.SetActive(false);
		if (MDHelper.GetActorInfoManager().IsTankPlusUnlocked())
		{
			if (type == ACTOR_TYPE.Tank || type == ACTOR_TYPE.Tank_Plus)
			{
				if (!PreviewLabs.PlayerPrefs.GetBool("guide_use_tankPlus_button"))
				{
					tipTankPlusObject.SetActive(true);
				}

				if (info.actorType == ACTOR_TYPE.Tank)
				{
					btnTank.transform.Find("Animation/Label").GetComponent<UILabel>().text = MDHelper.LoadString("Use Tank Plus");
					btnTank.SetActive(true);
				}
				else if (info.actorType == ACTOR_TYPE.Tank_Plus)
				{
					btnTank.transform.Find("Animation/Label").GetComponent<UILabel>().text = MDHelper.LoadString("Use Tank");
					btnTank.SetActive(true);
				}
			}
		}

		// Hides the unlock tip whenever the actor is unlocked or needs no more stars, overriding
		// the activation done above, including the needBuy branch.
		if (!info.locked || info.unlockRemandStar <= 0)
		{
			((Component)labelUnlockTip).gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Navigation is hidden after Show(true), since the panel covers it until Show(false) restores
    /// it.
    /// </summary>
    public void ShowActorInfo(ACTOR_TYPE type)
    {
        UpdateActorInfo(type);
        Show(true);
        MDHelper.GetUIManager().uiControlBase.ShowNavigate(false);
    }

	public void Clear()
	{
		if(_PreviewActor != null)
		{
			GameObject.DestroyObject(_PreviewActor.gameObject);
			_PreviewActor = null;
		}

		if(_woodActor != null)
		{
			GameObject.DestroyObject(_woodActor.gameObject);
			_woodActor = null;
		}

		_previewActorType = ACTOR_TYPE.None;
	}

	/// <summary>
	/// Instantiates a preview copy of the type's prefab under PreviewObjectParent with gameplay
	/// components switched off; returns null when the prefab's MDActor reports a different actor
	/// type.
	/// </summary>
	protected MDActor CreateActor(ACTOR_TYPE type, FACTION faction)
	{
		MDActor actor = null;

		if(_PreviewActor != null)
		{
			GameObject.DestroyObject(_PreviewActor.gameObject);
			_PreviewActor = null;
		}
		
        MDActorInfoManager actorDataMgr = MDHelper.GetActorInfoManager();
        MDActorInfoManager.ActorInfo info = actorDataMgr.GetActorInfo(type);

		GameObject prefab = info.GetPrefab();

		MDActor prop = prefab.GetComponent<MDActor>();

		if (prop.actorProperty.actorType == type)
		{
			Vector3 posActor = Vector3.zero;

			Vector3 v3_1 = new Vector3(-1, 0, 0);
			Vector3 v3_2 = new Vector3(-1, 0, 0);
			// FromToRotation between two equal vectors gives the identity rotation, which is
			// applied to the inner Actor child.
			Quaternion q = Quaternion.FromToRotation(v3_2, v3_1);



			GameObject actorObj = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
			actorObj.SetActive(true);
			actorObj.transform.parent = PreviewObjectParent.transform;
			
			actorObj.transform.localPosition = Vector3.zero;
			actorObj.transform.FindChild("Actor").rotation = q;
			
			((MDActorAI)actorObj.GetComponent<MDActorAI>()).enabled = false;

			MDActorWallControl wallControl = actorObj.GetComponent<MDActorWallControl>();
			if(wallControl != null)
			{
				wallControl.enabled = false;
			}
			
			MDActorPreviewControl previewControl = actorObj.GetComponent<MDActorPreviewControl>();
			if(previewControl != null)
			{
				previewControl.enabled = true;

				previewControl.playSkill = true;
			}

			MDActorNetworkControl networkControl = actorObj.GetComponent<MDActorNetworkControl>();
			if(networkControl != null)
			{
				networkControl.enabled = false;
			}

			actor = (MDActor)actorObj.GetComponent<MDActor>();

			// The actor is placed attackDistance to the left of the parent origin, e.g. a range of
			// 4 puts it at x = -4.
			posActor.x -= actorObj.GetComponent<MDActorProperty>().attackDistance;

			actorObj.transform.localPosition = posActor;


			{
				Transform root = ((Component)actor).gameObject.transform.FindChild("Actor");
				
				// Iterates from the last child down because moving a CollisionObject under the
				// Actor child removes it from this transform's children and shifts later indices.
				for (int c = actorObj.transform.childCount - 1; c >= 0; --c)
				{
					Transform sub = actorObj.transform.GetChild(c);
					if (((Object)((Component)sub).gameObject).name == "CollisionObject")
					{
						sub.parent = root;
					}
				}
			}
			
			actor.SetFaction(faction);
			actor.SetGrade(info.level);
			actor.ShowHud(false);

			//调整空中单位位置
			if (actor.onAir && actor.actorProperty.actorType != ACTOR_TYPE.Boss_Paw)
			{
				actor.transform.position = actor.transform.position + new Vector3(0, 2, 0);
			}


			if (info.locked)
			{
				actor.boneAnimation.SetMeshColor(Color.black);
			}
			else
			{
				actor.boneAnimation.SetMeshColor(Color.white);
			}

		}
		return actor;
	}

	/// <summary>
	/// Pulls the preview actor back when it stands more than 6 units from the Wood target, then
	/// centres the camera between them; e.g. a gap of 8 puts the actor at local x = -6, keeping its
	/// y.
	/// </summary>
	private void UpdateScale()
	{
		float shortDistance = 0.038f;
		float longDistance2 = 3;

		float longDistance = _woodActor.transform.position.x - _PreviewActor.transform.position.x;
		Vector3 v3 = PreviewCemera.transform.position;
		
		if (longDistance > longDistance2 * 2)
		{
			_PreviewActor.transform.localPosition = new Vector3(-longDistance2 * 2, _PreviewActor.transform.localPosition.y, 0);
		}

		v3.x = ( _PreviewActor.transform.position.x + _woodActor.transform.position.x ) / 2;

		PreviewCemera.transform.position = v3;

	}

	private void UpdateTune()
	{
		// Fills the tune slots in list order with unlocked tunes until the slots run out; slots
		// beyond the filled ones are left as they were.
		int index = 0;

		bool haveTune = false;

		MDTuneManager tuneManager = MDHelper.GetTuneManager();
		foreach (MDTuneManager.tagTuneInfo info in tuneManager.lstTuneInfo)
		{
			if (!info.locked && index < tuneObjects.Length)
			{
                GameObject obj = tuneObjects[index];

				obj.GetComponent<MDTuneItemInfo>().type = info.tuneType;

				
				UISprite spTune = obj.transform.FindChild("Icon").GetComponent<UISprite>();
				UILabel labTune = obj.transform.FindChild("Caption").GetComponent<UILabel>();

				spTune.spriteName = info.icon;
				// Caption shows free over owned, e.g. 3 owned with 1 attached gives "2/3".
				labTune.text = (info.gotCount - info.attachTypeList.Count).ToString() + "/" + info.gotCount.ToString();
				index ++;

				if (info.gotCount > 0)
				{
					haveTune = true;
				}
			}
		}


		// The tune list is shown only if at least one displayed tune has a count above zero.
		if (!haveTune)
		{
			tuneListObject.SetActive(false);
		}
		else
		{
			tuneListObject.SetActive(true);
		}
	}

	private void OnTuneClick(GameObject sender)
	{
		MDTuneItemInfo info = (MDTuneItemInfo)sender.GetComponent<MDTuneItemInfo>();
		
		if (info != null)
		{
			MDTuneManager tuneManager = MDHelper.GetTuneManager();

			// A slot of type None detaches the rune from the shown actor; otherwise attaching
			// needs a free copy (attached count below owned count), else a not-enough message is
			// shown.
			if (info.type == TUNE_TYPE.None)
			{
				tuneManager.DetachTune(_PreviewActor.actorProperty.actorType);
				UpdateActorTuneInfo();
				UpdateTune();
				MDHelper.GetUIManager().uiControlActorList.UpdateUI();
			}
			else
			{
				MDTuneManager.tagTuneInfo tuneInfo = tuneManager.GetTuneInfo(info.type);
				if (tuneInfo.attachTypeList.Count < tuneInfo.gotCount)
				{
					if (tuneManager.AttachTune(tuneInfo.tuneType, _PreviewActor.actorProperty.actorType))
					{
						UpdateActorTuneInfo();
						UpdateTune();
						MDHelper.GetUIManager().uiControlActorList.UpdateUI();
						MDHelper.GetSoundManager().PlaySound("LevelUp");
					}
				}
				else
				{
					MDHelper.GetUIManager().ShowMessageBoxLocalize("Game Hint", "Attach_Rune_NotEnough");
				}
			}
		}
	}

	/// <summary>
	/// Shows the shown actor's attached rune icon and effect text, or hides the info object when
	/// there is no rune or no actor info.
	/// </summary>
	private void UpdateActorTuneInfo()
	{
		MDTuneManager tuneManager = MDHelper.GetTuneManager();
		MDActorInfoManager.ActorInfo info = MDHelper.GetActorInfoManager().GetActorInfo(_previewActorType);

		if (info != null && info.tuneType != TUNE_TYPE.None)
		{
			MDTuneManager.tagTuneInfo tuneInfo = tuneManager.GetTuneInfo(info.tuneType);

			UISprite spTune = tuneInfoObject.transform.FindChild("Icon").GetComponent<UISprite>();

			spTune.spriteName = tuneInfo.icon;

			UILabel labTune = tuneInfoObject.transform.FindChild("Caption").GetComponent<UILabel>();
			string strFmt = MDHelper.LoadString("SoldierInfo_Rune");
			string strName = MDHelper.GetTuneEffectName(tuneInfo.tuneEffectType);

			labTune.text = string.Format(strFmt, MDHelper.LoadString(strName), tuneInfo.effectValue.ToString());

			tuneInfoObject.SetActive(true);
		}
		else
		{
			tuneInfoObject.SetActive(false);
		}
	}

	/// <summary>
	/// Toggles between Tank and Tank Plus, refreshes the player and both actor lists, then redraws
	/// this panel for whichever tank type is now active and marks the Tank Plus hint as seen.
	/// </summary>
	private void OnTank()
	{
		bool useTankPlus = MDHelper.GetActorInfoManager().useTankPlus;
		MDHelper.GetActorInfoManager().SetUseTankPlus(!useTankPlus);
		MDHelper.GetPlayer().UpdateTankSelect();
		MDHelper.GetUIManager().uiControlActorList.UpdateUI();
		MDHelper.GetUIManager().uiControlActorSelect.UpdateUI();
		UpdateActorInfo(MDHelper.GetActorInfoManager().GetTankType());

		PreviewLabs.PlayerPrefs.SetBool("guide_use_tankPlus_button", true);
	}

	private void OnUnlock()
	{
		OnTrain2();
	}
}
