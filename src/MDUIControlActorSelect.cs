/*
 * Runs the pre-battle selection screen: the player picks soldiers, machines and strategies into a
 * fixed row of slots, chooses one weapon, and sees either a local preview of the level's enemies
 * or a two-player network lobby. Show(true) works out network mode and which side this peer is,
 * then rebuilds the hero avatar, restores the player's saved picks into the slots, refreshes the
 * panels and redraws the UI. OnSelectActor sends each click to the weapon, strategy or actor
 * handler by item type; these update the buttons, the slot row and the player model together.
 * _lstActorSelect and _currentIndex are shared slot state that every handler must keep in step.
 * DoStart either switches to the game state or, in network play, marks this side ready while a
 * coroutine counts down the selection timeout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MDUIControlActorSelect : MDUIControl
{
    private List<ACTOR_TYPE> _lstSelectedActorType;
	/// <summary>
	/// Display button for the chosen weapon; DoSelectWaepon and UpdatePlayerSelection copy the
	/// chosen weapon's icon and grade onto its Icon and Caption children.
	/// </summary>
	public MDUIButtonActorSelect		waeponSelected;
	
	public GameObject						WaeponSlot;
	/// <summary>
	/// Slot targets for picked items; its length caps how many soldiers, machines and strategies
	/// can be picked together, and entry n of _lstActorSelect is placed at SlotList[n].
	/// </summary>
	public GameObject[]						SlotList;
	public MDUIButtonActorSelect[]			ActorItemList;
	public MDUIButtonActorSelect[]			MachineItemList;
	public MDUIButtonActorSelect[]			StrategyItemList;
	public MDUIButtonActorSelect[]			WaeponItemList;
	
	/// <summary>
	/// ShowPanel checks index 0 for soldiers, 1 for machines and 2 for weapons and strategies, so
	/// this array needs at least three entries.
	/// </summary>
	public UICheckbox[] 				ItemTypeButtonList;

	public GameObject		PreviewObjectParent;
	public Camera			PreviewCemera;
	public SmoothMoves.Sprite	PreviewLevelBackground;
	public GameObject		ItemSlotParent;
	public GameObject		SoldierListParent;
	public GameObject		MachineListParent;
	public GameObject		WaeponListParent;
	public GameObject		PreviewObject;
	public GameObject		NetworkObject;
	public GameObject		Player2Object;

	/// <summary>
	/// Avatar parents: the local hero goes under HeroTransform1 and the other player's under
	/// HeroTransform2, swapped when this peer is network player 2.
	/// </summary>
	public GameObject 		HeroTransform1;
	public GameObject 		HeroTransform2;
	public MDAvatorSelectInfo HeroMaleAvator;
	public MDAvatorSelectInfo HeroFemaleAvator;
	public MDAvatorSelectInfo OtherHeroMaleAvator;
	public MDAvatorSelectInfo OtherHeroFemaleAvator;
	public UISlicedSprite spriteButtonStart1;
	public UISlicedSprite spriteButtonStart2;
	public UILabel labelPlayer1;
	public UILabel labelPlayer2;
	public UICheckbox checkSpeed;
	public UILabel labelTime;
	
	public GameObject UIGuideActorSelectObject;
	public GameObject UIGuideStartObject;

	public UISprite 	spriteVSBackground;
	public UITexture 	textureVSBackground;
	
	/// <summary>
	/// Seconds allowed for network selection; UpdateTime measures it in game time divided by
	/// gameTimeScale.
	/// </summary>
	public float vsSelectTimeOut;
	
	private MDAvatorSelectInfo _currentHeroAvatorPreview;
	private MDAvatorSelectInfo _otherHeroAvatorPreview;
	private MDUIAvatorControl _heroAvator1;
	private MDUIAvatorControl _heroAvator2;
	
	/// <summary>
	/// Number of filled slots, which is also the index of the next free slot; the add and remove
	/// paths change it together with _lstActorSelect.
	/// </summary>
	int _currentIndex = 0;
	List<MDUIButtonActorSelect> _lstActorSelect = new List<MDUIButtonActorSelect>();
	/// <summary>
	/// Set in Start; OnDisable and UpdateUI only touch the preview camera once it is true.
	/// </summary>
	bool _started = false;
	/// <summary>
	/// ShowPanel returns early when asked for this type, so the panels are only rebuilt when the
	/// tab actually changes.
	/// </summary>
	ITEM_TYPE currentItemType;
	bool _isNetwork = false;
	GameObject selectedHeroObject;
	/// <summary>
	/// Stays true until both guide tasks are finished; after that Update stops querying the task
	/// manager.
	/// </summary>
	bool _showTechTip = true;
	
	/// <summary>
	/// UpdateUI runs before UpdateHero because it sets _isNetwork, which UpdateHero reads;
	/// UpdatePlayerSelection runs last so saved picks land in slots after the panels exist.
	/// </summary>
	void Start () 
	{
		_started = true;

		_currentIndex = 0;
        ShowPanel(ITEM_TYPE.Soldier);

		UpdateUI();
		UpdateHero();

        UpdateActorPanel(MachineListParent);

        UpdatePlayerSelection();
	}

	/// <summary>
	/// True only for the network peer that is not the master client; Show sets it before anything
	/// reads it.
	/// </summary>
	bool _isPlayer2;
	void SetPlayer2(bool b)
	{
		_isPlayer2 = b;
	}
	
	/// <summary>
	/// Destroys the previous local avatar before creating a new one, so repeated Show calls leave
	/// one avatar; in network play the hero, avatar and weapon are also sent to the network
	/// manager.
	/// </summary>
	void UpdateHero()
	{
		string heroType = MDHelper.GetPlayer().GetHeroType();
		string avator = MDHelper.GetPlayer().GetAvatorType(heroType);
		
		MDWeapon.WEAPON_TYPE	waepon = MDHelper.GetPlayer().GetWeaponType();
		
		
		GameObject trans = this.HeroTransform1;
		if (_isNetwork && _isPlayer2)
		{
			trans = HeroTransform2;
		}
		if (_heroAvator1 != null)
		{
			GameObject.Destroy(_heroAvator1.gameObject);
		}
		_heroAvator1 = MDHelper.CreateUIHeroAvator(trans, heroType, avator);

		if (_isNetwork)
		{
			MDHelper.GetNetworkManager().SetHeroAvator(heroType, avator, waepon);
		}
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		// Shows the soldier-selection tip until that task is done, then the start tip, then turns
		// itself off.
		if (_showTechTip)
		{
			if (!MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Select_Soldier))
			{
				MDHelper.GetTaskManager().ShowTaskTip(MDTaskManager.TASK_ID.Select_Soldier, null);
			}
			else if (!MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Start_Game))
			{
				MDHelper.GetTaskManager().ShowTaskTip(MDTaskManager.TASK_ID.Start_Game, null);
			}
			else
			{
				_showTechTip = false;
			}
		}
	}
	
	public void OnDestroy()
	{
		// Dropping the camera reference first means a later OnDisable skips its camera branch;
		// Clear then destroys the preview enemies.
		this.PreviewCemera = null;
		this.Clear();
	}

	public void OnEnable()
	{

	}
	
	public void OnDisable()
	{
		// Hides the preview camera and removes the preview enemies, but only after Start has run.
		if (_started && this.PreviewCemera != null)
		{
			this.PreviewCemera.gameObject.SetActive(false);
			this.Clear();
		}
	}
	
	/// <summary>
	/// Destroys every preview actor CreateActor made and empties the list; PreviewLevelActors calls
	/// this first so repeated previews do not pile up.
	/// </summary>
	public void Clear()
	{
		foreach (MDActor actor in _lstEnemyActors)
		{
			GameObject.DestroyObject(actor.gameObject);
		}
		_lstEnemyActors.Clear();
	}

	void OnCommand(MDUIMenuControl.COMMAND id)
	{

	}

	/// <summary>
	/// Weapons and strategies have their own handlers; every other item type, soldiers and machines
	/// included, goes to DoSelectActor, and any click also sets the actor-select guide flag.
	/// </summary>
	void OnSelectActor(MDUIButtonActorSelect btnActorSelect)
	{
		if (btnActorSelect.itemType == ITEM_TYPE.Waepon)
		{
			DoSelectWaepon(btnActorSelect);
		}
		else if (btnActorSelect.itemType == ITEM_TYPE.Strategy)
		{
			DoSelectStrategy(btnActorSelect);
		}
		else
		{
			DoSelectActor(btnActorSelect);
		}

		btnActorSelect.UpdateUI();

		PreviewLabs.PlayerPrefs.SetBool("guide_selectActor", true);
		UpdateGuideUI();
	}

	/// <summary>
	/// Dos the select waepon.
	/// </summary>
	/// <param name="btnActorSelect">Button actor select.</param>
	void DoSelectWaepon(MDUIButtonActorSelect btnActorSelect)
	{
		// The button is marked selected before the weapon info lookup, so it stays selected even
		// when no info is found.
		btnActorSelect.selected = true;

		MDWeapon.tagWeaponInfo 	wi			= MDHelper.GetWeaponManager().GetWeaponInfo(btnActorSelect.waeponType);

		if (wi != null)
		{
			MDHelper.GetPlayer().SelectWeapon(btnActorSelect.waeponType);
			waeponSelected.waeponType = btnActorSelect.waeponType;

			//icon
			waeponSelected.transform.Find("Icon").GetComponent<UISprite>().spriteName 
				= btnActorSelect.transform.Find("Icon").GetComponent<UISprite>().spriteName;
			//grade
			waeponSelected.transform.Find("Caption").GetComponent<UILabel>().text 
				= "[E0E000]Lv. [-]" + wi.grade;
			
			//disable the panel
			foreach (MDUIButtonActorSelect skill in WaeponItemList)
			{
				if (skill != btnActorSelect)
				{
					skill.selected = false;
				}
				skill.UpdateUI();
			}
			// The network peer hears about the weapon only when weapon info exists.
			if (_isNetwork)
			{
				MDHelper.GetNetworkManager().SetHeroWeapon(btnActorSelect.waeponType);
			}
		}//if
	}

	/// <summary>
	/// Dos the select actor.
	/// </summary>
	/// <param name="btnActorSelect">Button actor select.</param>
	void DoSelectActor(MDUIButtonActorSelect btnActorSelect)
	{
		// Toggles a soldier or machine: a selected button is taken out of its slot, an unselected
		// one is put into the next free slot if there is one.
		TweenTransform tt = btnActorSelect.gameObject.GetComponent<TweenTransform>();
		if (btnActorSelect.selected)
		{
			//remove the actor from the selected list.
			btnActorSelect.SetPlayForward(false);
			btnActorSelect.SetCanPlay(true);
			
			int index = -1;
			for (int i = 0; i < _lstActorSelect.Count; i++)
			{
				if (_lstActorSelect[i] == btnActorSelect)
				{
					index = i;
					_lstActorSelect.RemoveAt(i);
					break;
				}
			}
			// Closing the gap: with slots 0, 1 and 2 filled and slot 1 removed, the old entry 2
			// moves to index 1, snaps to SlotList[1], and _currentIndex drops from 3 to 2.
			if (index >= 0)
			{
				btnActorSelect.selected = false;
				
				_currentIndex --;
				//tween back
				for (int i = index; i < _lstActorSelect.Count; i++)
				{
					_lstActorSelect[i].gameObject.transform.position = SlotList[i].transform.position;
					_lstActorSelect[i].gameObject.GetComponent<TweenTransform>().to = SlotList[i].transform;
				}
			}
			
			// The player model is told of the deselection even when the button was not found in
			// the slot list.
			MDHelper.GetPlayer().SelectActor(btnActorSelect.itemType, btnActorSelect.actorType, false);
			// Switches to the button's own tab before reparenting it back under its list panel.
			ShowPanel(btnActorSelect.itemType);
			if (btnActorSelect.itemType == ITEM_TYPE.Soldier)
			{
				btnActorSelect.transform.parent = SoldierListParent.transform;
			}
			else if (btnActorSelect.itemType == ITEM_TYPE.Machine)
			{
				btnActorSelect.transform.parent = MachineListParent.transform;
			}
		}
		else
		{
			//check if actorType already added.
			bool find = false;
			foreach (MDUIButtonActorSelect a in _lstActorSelect)
			{
				if (a == btnActorSelect)
				{
					find = true;
					break;
				}
			}
			// When all slots are full, tt.to is set back to tt.from and the tween is marked as
			// failed, so the button stays in its list and is not added.
			if (_currentIndex < SlotList.Length)
			{
				btnActorSelect.selected = true;
				_lstActorSelect.Add(btnActorSelect);
				// Targets the next free slot, then moves the index on for the next pick.
				tt.to = SlotList[_currentIndex].transform;
				_currentIndex++;
				
				btnActorSelect.SetPlayForward(true);
				btnActorSelect.SetCanPlay(true);
				
				
				MDHelper.GetPlayer().SelectActor(btnActorSelect.itemType, btnActorSelect.actorType, true);
				
				// Reparented under the slot row so it no longer shows inside the list panel.
				btnActorSelect.transform.parent = ItemSlotParent.transform;

				//set the taks for selecting solder.
				MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Select_Soldier, true);
			}
			else
			{
				tt.to = tt.from;
				btnActorSelect.SetTweenSucc(false);
				btnActorSelect.SetCanPlay(false);
			}
		}
	}

	/// <summary>
	/// Dos the select strategy.
	/// </summary>
	/// <param name="btnActorSelect">Button actor select.</param>
	void DoSelectStrategy(MDUIButtonActorSelect btnActorSelect)
	{
		// Same slot bookkeeping as DoSelectActor, but the choice is recorded in both the strategy
		// manager and the player model.
		TweenTransform tt = btnActorSelect.gameObject.GetComponent<TweenTransform>();
		if (btnActorSelect.selected)
		{
			//remove the actor from the selected list.
			btnActorSelect.SetPlayForward(false);
			btnActorSelect.SetCanPlay(true);
			
			int index = -1;
			for (int i = 0; i < _lstActorSelect.Count; i++)
			{
				if (_lstActorSelect[i] == btnActorSelect)
				{
					index = i;
					_lstActorSelect.RemoveAt(i);
					break;
				}
			}
			if (index >= 0)
			{
				btnActorSelect.selected = false;
				
				_currentIndex --;
				//tween back
				for (int i = index; i < _lstActorSelect.Count; i++)
				{
					_lstActorSelect[i].gameObject.transform.position = SlotList[i].transform.position;
					_lstActorSelect[i].gameObject.GetComponent<TweenTransform>().to = SlotList[i].transform;
				}
			}
			
			MDHelper.GetStrategyManager().SelectStrategy(btnActorSelect.strategyType, false);
			MDHelper.GetPlayer().SelectStrategy(btnActorSelect.strategyType, false);
			
			
			
			ShowPanel(btnActorSelect.itemType);
			if (btnActorSelect.itemType == ITEM_TYPE.Soldier)
			{
				btnActorSelect.transform.parent = SoldierListParent.transform;
			}
			else if (btnActorSelect.itemType == ITEM_TYPE.Machine)
			{
				btnActorSelect.transform.parent = MachineListParent.transform;
			}
			else if (btnActorSelect.itemType == ITEM_TYPE.Strategy)
			{
				// Strategy buttons go back under WaeponListParent because ShowPanel shows weapons
				// and strategies on that one panel.
				btnActorSelect.transform.parent = WaeponListParent.transform;
			}
		}
		else
		{
			//check if actorType already added.
			bool find = false;
			foreach (MDUIButtonActorSelect a in _lstActorSelect)
			{
				if (a == btnActorSelect)
				{
					find = true;
					break;
				}
			}
			if (_currentIndex < SlotList.Length)
			{
				btnActorSelect.selected = true;
				_lstActorSelect.Add(btnActorSelect);
				tt.to = SlotList[_currentIndex].transform;
				
				_currentIndex++;
				
				btnActorSelect.SetPlayForward(true);
				btnActorSelect.SetCanPlay(true);
				
				MDHelper.GetStrategyManager().SelectStrategy(btnActorSelect.strategyType, true);
				MDHelper.GetPlayer().SelectStrategy(btnActorSelect.strategyType, true);
				
				btnActorSelect.transform.parent = ItemSlotParent.transform;
			}
			else
			{
				tt.to = tt.from;
				btnActorSelect.SetTweenSucc(false);
				btnActorSelect.SetCanPlay(false);
			}
		}
	}
	

	void RemoveActor(int nIndex)
	{

	}
	
	void AddActor(ACTOR_TYPE type)
	{

	}
	
	/// <summary>
	/// Instantiates a display-only copy of the actor's prefab under PreviewObjectParent, with its
	/// AI, wall and network controls disabled and its preview control enabled.
	/// </summary>
	protected void CreateActor(ACTOR_TYPE type, Vector3 position)
	{
		MDActorInfoManager aim = MDHelper.GetActorInfoManager();
		MDActorInfoManager.ActorInfo ai = aim.GetActorInfo(type);
        GameObject actorObj = ai.GetPrefab();
		MDActor actor = actorObj.GetComponent<MDActor>();
		// The copy is made only when the prefab's own actor type matches the requested type.
		if (actor.actorProperty.actorType == type)
		{
			Vector3 v0 = new Vector3(-1,0,0);
			Vector3 v1 = new Vector3(-1,0,0);
			
			Quaternion rot = Quaternion.FromToRotation(v1, v0);
			
			GameObject obj = (GameObject)GameObject.Instantiate(actorObj, Vector3.zero, Quaternion.identity);
			MDActor actor1 = obj.GetComponent<MDActor>();
			obj.SetActive(true);
			obj.transform.parent = PreviewObjectParent.transform;
			
			obj.transform.FindChild("Actor").rotation = rot;
			obj.GetComponent<MDActorAI>().enabled = false;
			obj.GetComponent<MDActorWallControl>().enabled = false;
			obj.GetComponent<MDActorPreviewControl>().enabled = true;
			obj.GetComponent<MDActorNetworkControl>().enabled = false;
			
			actor1.SetGrade(1);
			actor1.actorHudType = MDActor.ACTOR_HUD_TYPE.None;
			// Flying actors are raised 2.5 units, and boss types are pinned at x 11.5 whatever
			// position was passed.
			if (actor1.onAir)
			{
				position.y += 2.5f;
			}
			if (MDHelper.IsBossActorType(type))
			{
				position.x = 11.5f;
			}
			obj.transform.localPosition = position;

			// Tracked so Clear can destroy it later.
			_lstEnemyActors.Add(actor1);

			// Moves the whole hierarchy, children included, onto the ToTextureObject layer.
			int layerToTexture = LayerMask.NameToLayer("ToTextureObject");
			MDHelper.ChangeLayersRecursively(obj.transform, layerToTexture);
		}
	}


	/// <summary>
	/// Lays out the level's previewable actors from right to left starting at x 10 with 2.5
	/// spacing, so three shown actors sit at 10, 7.5 and 5; skipped elements take no space.
	/// </summary>
	public void PreviewLevelActors()
	{
		Clear();
		
		MDLevel level = MDHelper.GetLevelManager().GetLevel();
		
		if (level != null)
		{
			Vector3 position = new Vector3(10.0f, 0, 0);
			foreach (MDLevel.tagActorElement elem in level.actorElements)
			{
				if (elem.actorType != ACTOR_TYPE.None && elem.showInPreview)
				{
					CreateActor(elem.actorType, position);
				
					position.x -= 2.5f;
				}
			}
		}
	}


	List<MDActor> _lstEnemyActors = new List<MDActor>();
	/// <summary>
	/// Shows the panel.
	/// </summary>
	/// <param name="type">Type.</param>
	public void ShowPanel(ITEM_TYPE type)
	{
		if (currentItemType != type)
		{
			currentItemType = type;

			//hide the panel first.
			SoldierListParent.SetActive(false);
			MachineListParent.SetActive(false);
			WaeponListParent.SetActive(false);

			if (type == ITEM_TYPE.Soldier)
			{
				UpdateActorPanel(SoldierListParent);
				SoldierListParent.SetActive(true);
				ItemTypeButtonList[0].isChecked = true;
			}
			else if (type == ITEM_TYPE.Machine)
			{
				UpdateActorPanel(MachineListParent);
				MachineListParent.SetActive(true);
				ItemTypeButtonList[1].isChecked = true;
			}
			else if (type == ITEM_TYPE.Waepon || type == ITEM_TYPE.Strategy)
			{
				WaeponListParent.SetActive(true);
				ItemTypeButtonList[2].isChecked = true;
				
				// Weapons and strategies share one panel, so both of their button lists are
				// refreshed.
				UpdateSkillPanel();
			}
		}
	}
	public void OnSelectHero()
	{
		ShowPanel(ITEM_TYPE.Hero);
	}

	public void OnSelectWaepon()
	{
		MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_SELECT_SKILL);
		ShowPanel(ITEM_TYPE.Waepon);
	}

	public void OnSelectSoldier()
	{
		MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_SELECT_SOLDIER);
		ShowPanel(ITEM_TYPE.Soldier);
	}

	public void OnSelectMachine()
	{
		MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_SELECT_MACHINE);
		ShowPanel(ITEM_TYPE.Machine);

		// The machine guide flag is set the first time the machine tab opens while a machine actor
		// is available, which hides the tip hand in UpdateGuideUI.
		if (!PreviewLabs.PlayerPrefs.GetBool("guide_use_machine"))
		{
			if (MDHelper.GetActorInfoManager().HasMachineActor())
			{
				PreviewLabs.PlayerPrefs.SetBool("guide_use_machine", true);
				UpdateGuideUI();
			}
		}
	}

	/// <summary>
	/// Selects the first weapon button whose type matches, and does nothing if none matches.
	/// </summary>
	void SelectWaepon(MDWeapon.WEAPON_TYPE type)
	{
		foreach (MDUIButtonActorSelect waepon in WaeponItemList)
		{
			if (waepon.waeponType == type)
			{
				DoSelectWaepon(waepon);
				break;
			}
		}
	}

	/// <summary>
	/// Player 1 gets every item icon turned 180 degrees about Y and player 2 gets zero rotation;
	/// the start button on the local side then gets the start texture.
	/// </summary>
	void UpdatePlayer2UI()
	{
		Vector3 v = new Vector3(0, 0, 0);
		if (!_isPlayer2)
		{
			v = new Vector3(0, 180.0f, 0);
		}
		
		foreach (MDUIButtonActorSelect ba in ActorItemList)
		{
			ba.transform.Find("Icon").localEulerAngles = v;
		}
		foreach (MDUIButtonActorSelect ba in MachineItemList)
		{
			ba.transform.Find("Icon").localEulerAngles = v;
		}
		foreach (MDUIButtonActorSelect ba in StrategyItemList)
		{
			ba.transform.Find("Icon").localEulerAngles = v;
		}
		foreach (MDUIButtonActorSelect ba in WaeponItemList)
		{
			ba.transform.Find("Icon").localEulerAngles = v;
		}

		UISlicedSprite spriteStart = null;
		if (!_isPlayer2)
		{
			spriteStart = spriteButtonStart1;
		}
		else
		{
			spriteStart = spriteButtonStart2;
		}
		
		spriteStart.spriteName = MDHelper.LoadString("Start_Texture");
	}

	public void UpdateUI()
	{
		// Recomputed from the game state on each call, so it follows the current mode.
		_isNetwork = (MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_Actor_Select);
		UpdatePlayer2UI();
		if (_isNetwork)
		{
			PreviewObject.SetActive(false);
			NetworkObject.SetActive(true);
			Player2Object.SetActive(true);

			// my is false here, so this marks the other player's start button as waiting.
			SetReady(false, false);
		
			string myName = MDHelper.LoadString("Me") + ": " + MDHelper.GetPlayer().GetPlayerName();
			string hisName = MDHelper.LoadString("Other_Player") + ": " + MDHelper.GetNetworkManager().GetPlayerName(false);
			
			// The master client is always listed on the left label with background 1, and the
			// other peer is on the right with background 2, as seen from both sides.
			if (MDHelper.GetNetworkManager().IsMasterClient())
			{
				labelPlayer1.text = myName;
				labelPlayer2.text = hisName;

				textureVSBackground.material = (Material)Resources.Load("Prefabs/Menu_VS_Background1", typeof(Material));
			}
			else
			{
				labelPlayer1.text = hisName;
				labelPlayer2.text = myName;

				textureVSBackground.material = (Material)Resources.Load("Prefabs/Menu_VS_Background2", typeof(Material));
			}			
			
		}
		else
		{
			PreviewObject.SetActive(true);
			NetworkObject.SetActive(false);
			Player2Object.SetActive(false);
			
			labelPlayer1.text = MDHelper.LoadString("Other_Player") + ": " + MDHelper.GetPlayer().GetPlayerName();
			//preview the actors.
			if (_started && this.PreviewCemera != null)
			{
				this.PreviewCemera.gameObject.SetActive(true);

				MDLevel level = MDHelper.GetLevelManager().GetLevel();

				if (level != null)
				{
					// The background sprite is chosen from the level's scene type, which Show may
					// have just randomized.
					PreviewLevelBackground.SetTextureGUID(PreviewLevelBackground.atlas.GetTextureGUIDFromName(MDHelper.GetSceneControl().GetPreviewSceneSpriteName(level.GetSceneType())));
				}

				PreviewLevelActors();
			}
		}
		
		UpdateGuideUI();

	}

	void UpdateNeworkState()
	{
	}

	/// <summary>
	/// Only the player 1 button can start for the master side; OnClickStart2 is its counterpart for
	/// player 2.
	/// </summary>
	void OnClickStart()
	{
		if (!this._isPlayer2)
		{
			DoStart();
		}
	}

	void DoStart()
	{
		// At least one slot entry is required; strategies in slots count as well.
		if (_lstActorSelect.Count <= 0)
		{
			MDHelper.GetUIManager().ShowMessageBoxLocalize("Prompt", "Select_One_Soldier");
            return;
		}

		if (_isNetwork)
		{
			// In network play this only marks the local side ready and sets the network state to
			// Ready; nothing here starts the game.
			SetReady(true, true);
			MDHelper.GetNetworkManager().NetworkState = MDNetworkManager.NETWORK_STATE.Ready;
			//wait for other player to be ready.
		}
		else
		{
			// Preview enemies are destroyed before switching to the game state.
			this.Clear();
			MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.game;
			if (!MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Start_Game))
			{
				MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Start_Game, true);
			}
		}
		
		PreviewLabs.PlayerPrefs.SetBool("guide_start", true);
	}

	void OnClickStart2()
	{
		if (this._isPlayer2)
		{
			DoStart();
		}
	}

	/// <summary>
	/// my picks the local side or the other side: the local side is button 1 for the master and
	/// button 2 for player 2, so my true with player 1, or my false with player 2, gives button 1.
	/// </summary>
	public void SetReady(bool my, bool ready)
	{
		UISlicedSprite spriteStart = null;
		if ((my && !this._isPlayer2) || (!my && this._isPlayer2))
		{
			spriteStart = spriteButtonStart1;
		}
		else
		{
			spriteStart = spriteButtonStart2;
		}
		if (ready)
		{
			spriteStart.spriteName = MDHelper.LoadString("Got_ready_Texture");
		}
		else
		{
			spriteStart.spriteName = MDHelper.LoadString("Waiting_Texture");
		}
	}

	/// <summary>
	/// Mirrors UpdateHero for the other player's avatar, using the opposite transform and
	/// destroying any earlier avatar first.
	/// </summary>
	public void SetOtherPlayer(string heroType, string avatorName)
	{
		GameObject trans = this.HeroTransform2;
		if (_isNetwork && _isPlayer2)
		{
			trans = HeroTransform1;
		}
		if (_heroAvator2 != null)
		{
			GameObject.Destroy(_heroAvator2.gameObject);
		}
		_heroAvator2 = MDHelper.CreateUIHeroAvator(trans, heroType, avatorName);
		if (_isNetwork)
		{
		}
	}

	/// <summary>
	/// Refreshes each selection button under the parent, skipping children named with Mask or named
	/// Tip_Hand.
	/// </summary>
	public void UpdateActorPanel(GameObject parent)
	{
		MDActorInfoManager		actorInfoManager = MDHelper.GetActorInfoManager();
		for (int i = 0 ; i < parent.transform.childCount; i++)
		{
			Transform trans = parent.transform.GetChild(i);
			
			if (trans.gameObject.name.Contains("Mask") || trans.gameObject.name == "Tip_Hand")
			{
				continue;
			}
			
			MDUIButtonActorSelect 	btnActorSelect = trans.gameObject.GetComponent<MDUIButtonActorSelect>();
			if (btnActorSelect != null)
			{
				// Any tank button is retyped to the tank variant the actor info manager reports
				// before it redraws.
				if (btnActorSelect.actorType == ACTOR_TYPE.Tank || btnActorSelect.actorType == ACTOR_TYPE.Tank_Plus)
				{
					btnActorSelect.actorType = MDHelper.GetActorInfoManager().GetTankType();
				}
				
				btnActorSelect.UpdateUI();
			}
		}
	}

	public void UpdateSkillPanel()
	{

		foreach (MDUIButtonActorSelect btnSkill in WaeponItemList)
		{
			btnSkill.UpdateUI();
		}
		
		foreach (MDUIButtonActorSelect btnSkill in StrategyItemList)
		{
			btnSkill.UpdateUI();
		}

		
	}
	
	public List<MDUIButtonActorSelect> GetActorSelectList()
	{
		return _lstActorSelect;
	}

	public MDUIButtonActorSelect GetWeaponSelect()
	{
		return this.waeponSelected;
	}
	
	/// <summary>
	/// Rebuilds the slot row from the player's saved picks; the list and index are reset first so a
	/// repeated Show does not add entries twice.
	/// </summary>
	public void UpdatePlayerSelection()
	{
		_lstActorSelect.Clear();
		_currentIndex = 0;
		
		MDPlayer player = MDHelper.GetPlayer();
		MDUIButtonActorSelect selectedWeaponItem = null;
		
		MDWeapon.WEAPON_TYPE waeponType = player.GetWeaponType();
		// With no weapon saved, Gun is chosen and written back to the player.
		if (waeponType == MDWeapon.WEAPON_TYPE.None)
		{
			waeponType = MDWeapon.WEAPON_TYPE.Gun;
			player.SelectWeapon(waeponType);
		}
		// The loop stops at the matching button, so only buttons before it are reset to unselected
		// and given the dimmed tint.
		foreach (MDUIButtonActorSelect waeponItem in WaeponItemList)
		{
			UISprite spriteBackground = waeponItem.transform.Find("Background").GetComponent<UISprite>();
			
			if (waeponItem.waeponType == waeponType)
			{
				selectedWeaponItem = waeponItem;
				selectedWeaponItem.selected = true;
				spriteBackground.color = Color.white;
				break;
			}
			else
			{
				waeponItem.selected = false;
				spriteBackground.color = new Color(0xce / 255.0f, 0xc6 / 255.0f, 0xaa / 255.0f);
			}
		}
		if (selectedWeaponItem != null)
		{
			MDWeapon.tagWeaponInfo 	wi			= MDHelper.GetWeaponManager().GetWeaponInfo(waeponType);
			if (wi != null)
			{
				//icon
				waeponSelected.transform.Find("Icon").GetComponent<UISprite>().spriteName 
					= selectedWeaponItem.transform.Find("Icon").GetComponent<UISprite>().spriteName;
				//grade
				waeponSelected.transform.Find("Caption").GetComponent<UILabel>().text 
					= "[E0E000]Lv. [-]" + wi.grade;
			}
		}
		
		
		// Each saved item is matched to a button in its type's list; a saved Tank or Tank_Plus
		// matches any tank button and sets that button to the saved variant.
		List<MDPlayer.tagItemInfo> lstItemInfo = player.GetSelectedItemInfo();
		for (int i = 0 ; i < lstItemInfo.Count; i++)
		{
			selectedWeaponItem = null;
			MDPlayer.tagItemInfo itemInfo = lstItemInfo[i];
			MDUIButtonActorSelect[] btnActorList = null;
			
			if (itemInfo.itemType == ITEM_TYPE.Soldier)
			{
				btnActorList = ActorItemList;
				foreach (MDUIButtonActorSelect btn in btnActorList)
				{
					if (btn.actorType == itemInfo.actorType)
					{
						selectedWeaponItem = btn;
						break;
					}
				}
			}
			else if (itemInfo.itemType == ITEM_TYPE.Machine)
			{
				btnActorList = MachineItemList;
				foreach (MDUIButtonActorSelect btn in btnActorList)
				{
					if (itemInfo.actorType == ACTOR_TYPE.Tank || itemInfo.actorType == ACTOR_TYPE.Tank_Plus)
					{
						if (btn.actorType == ACTOR_TYPE.Tank || btn.actorType == ACTOR_TYPE.Tank_Plus)
						{
							btn.actorType = itemInfo.actorType;
							selectedWeaponItem = btn;
							break;
						}
					}
					else 
					{
						if (btn.actorType == itemInfo.actorType)
						{
							selectedWeaponItem = btn;
							break;
						}
					}
				}
			}
			else if (itemInfo.itemType == ITEM_TYPE.Strategy)
			{
				btnActorList = StrategyItemList;
				foreach (MDUIButtonActorSelect btn in btnActorList)
				{
					if (btn.strategyType == itemInfo.strategyType)
					{
						selectedWeaponItem = btn;
						break;
					}
				}
			}
			
			
			if (selectedWeaponItem != null)
			{
				TweenTransform tt = selectedWeaponItem.gameObject.GetComponent<TweenTransform>();
				selectedWeaponItem.selected = true;
				_lstActorSelect.Add(selectedWeaponItem);
				// The slot index is i, the item's position in the saved list, not _currentIndex.
				tt.to = SlotList[i].transform;
				_currentIndex ++;
				
				// Placed straight at the slot and reparented, with no tween, because this restores
				// an earlier selection.
				selectedWeaponItem.SetPlayForward(false);
				//do not use tween:
				selectedWeaponItem.transform.position = tt.to.position;
				selectedWeaponItem.transform.parent = ItemSlotParent.transform;
				selectedWeaponItem.UpdateUI();
			}
		}
	}

	/// <summary>
	/// SetPlayer2 must run before UpdateHero so the avatar lands on the right side, and the random
	/// scene must be set before UpdateUI reads it for the preview background; hiding stops the
	/// music and every coroutine, the timeout timer included.
	/// </summary>
	public override void Show(bool b)
	{
		base.Show(b);

		if (b)
		{

			_isNetwork = (MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_Actor_Select);
			if (_isNetwork && !(MDHelper.GetNetworkManager().IsMasterClient()))
			{
				SetPlayer2(true);
			}
			else
			{
				SetPlayer2(false);
			}

			MDLevel level = MDHelper.GetLevelManager().GetLevel();
			if (level != null && level.IsLevelRandom())
			{
				// The integer overload of Random.Range excludes its upper bound, so this picks
				// scene type 1, 2 or 3.
				int sceneType = UnityEngine.Random.Range(1, 4);
				
				level.SetSceneType((MDSceneControl.SCENE_TYPE)sceneType);
			}

			UpdateHero();
			UpdatePlayerSelection();
			UpdateActor();
			UpdateUI();

			MDHelper.GetSoundManager().ClearSound();
			MDHelper.GetSoundManager().PlaySound("ActorSelect", true, false, false);
			
			// Start point for the network selection timeout checked in UpdateTime.
			_startTime = MDGameManager.timeGame;
			
			if (_isNetwork)
			{
				StartCoroutine(DoUpdateTime());
			}
		}
		else
		{
			MDHelper.GetSoundManager().StopSound("ActorSelect", false);
			
			StopAllCoroutines();
		}


	}

	IEnumerator DoUpdateUI()
	{
		yield return null;
		
		UpdateActor();
	}

	
	/// <summary>
	/// Refreshes the soldier and machine panels and both skill lists whether or not they are
	/// visible.
	/// </summary>
	public void UpdateActor()
	{
		UpdateActorPanel(SoldierListParent);
		UpdateActorPanel(MachineListParent);
		UpdateSkillPanel();
	}

	/// <summary>
	/// Ticks UpdateTime once a second until Show(false) stops all coroutines.
	/// </summary>
	IEnumerator DoUpdateTime()
	{
		while (true)
		{
			WaitForSeconds w = new WaitForSeconds(1.0f);
			yield return w;
			
			UpdateTime();
		}
	}

	float _startTime;
	public void UpdateTime()
	{
		if (_isNetwork)
		{
			// With a 30-second timeout and 12.6 elapsed at scale 1, t is 17; at scale 2 the
			// elapsed time counts as 6.3 and t is 23; the int cast truncates toward zero, so the
			// timeout only fires once the remainder reaches minus one.
			int t = (int)(vsSelectTimeOut - (MDGameManager.timeGame - _startTime) / MDHelper.GetGameManager().gameTimeScale);
			if (t < 0)
			{
				t = 0;
				MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
				MDHelper.GetUIManager().ShowMessageBoxLocalize("Time Out", "Select_TimeOut");
			}
			labelTime.text = t.ToString();
		}
	}
	
	/// <summary>
	/// Three-step guide: the select-actor hint until something has been clicked, then the tip hand
	/// while machines are unused but available, and the start hint until start has been pressed.
	/// </summary>
	public void UpdateGuideUI()
	{
		if (!PreviewLabs.PlayerPrefs.GetBool("guide_selectActor"))
		{
			UIGuideActorSelectObject.SetActive(true);
			UIGuideStartObject.SetActive(false);
		}
		else
		{
			bool bShowTipHand = false;
			if (!PreviewLabs.PlayerPrefs.GetBool("guide_use_machine"))
			{
				if (MDHelper.GetActorInfoManager().HasMachineActor())
				{
					bShowTipHand = true;
				}
			}
			
			transform.Find("Anchor-Left/Button_Select/Tip_Hand").gameObject.SetActive(bShowTipHand);
			
			UIGuideActorSelectObject.SetActive(false);
			
			if (!PreviewLabs.PlayerPrefs.GetBool("guide_start"))
			{
				UIGuideStartObject.SetActive(true);
			}
			else
			{
				UIGuideStartObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Network play resets the network state and goes back to the menu; local play goes back to the
	/// level state.
	/// </summary>
	void OnBack()
	{
		if (_isNetwork)
		{
			MDHelper.GetNetworkManager().ResetState();
			MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
		}
		else
		{
			MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
			
		}
	}
}
