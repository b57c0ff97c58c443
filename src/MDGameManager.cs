/*
 * Runs the game's top level: it keeps a static instance, a scaled game clock, links to the
 * subsystem managers, and the current GAME_STATE. Every state change goes through SetGameState.
 * That method stops the level being left, swaps to the menu music, shows or hides the game scene,
 * restarts the level being entered and passes the state to the UI manager, then updates screen
 * sleep and the ad banner. Pause and Resume set Unity's time scale and update the same two
 * settings. Start calls LoadAll before the first state change; SaveAll writes the same encrypted
 * XML layout when the application pauses or quits.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml;
using System.IO;
using PreviewLabs;

public class MDGameManager : MonoBehaviour 
{
	/// <summary>
	/// Only menu, game, network_game and game_Bonus have entry actions in SetGameState; the other
	/// values are only passed on to the UI manager and used in the music and teardown checks.
	/// </summary>
	public enum GAME_STATE : int
	{
		none,
		menu,
		game,
		level,
		
		actor_Select,
		Soldier_List,
		Machine_List,
		Skill_List,

		option,
		help,
		about,

		network_Actor_Select,
		network_game,
		game_Bonus,
	};

	/// <summary>
	/// Assigned in Awake so other scripts can reach the manager without a reference.
	/// </summary>
	public static MDGameManager gameManager = null;
	/// <summary>
	/// Advanced in Update by Time.deltaTime times gameTimeScale, so it also stops while Pause holds
	/// Time.timeScale at 0.
	/// </summary>
	public static float timeGame;
	public static float deltaTimeGame;
	/// <summary>
	/// The value of timeGame when Pause was last called.
	/// </summary>
	public static float pauseTime;
	
	public MDSoundManager soundManager;
	public MDMissleManager	missleManager;
	public MDFXManager		fxManager;
	public MDCoinBonusFXManager coinBonusFXManager;
	public MDDeadObjectManager deadObjectManager;
	public MDActorInfoManager actorInfoManager;

	public MDHero		hero;
	public MDHeroBonus heroBonus;
	private MDLevel		_currentLevel;
	private MDLevelBonus _levelBonus;
	public MDActorSpawner redActorSpawner;
	public MDActorSpawner BlackActorSpawner;
	public MDActorSpawner BoxSpawner;
	public MDUIManager	uiManager;
	public MDLevelManager levelManager;
	public MDTaskManager taskManager;
	public MDBuffManager buffManager;
	public MDNetworkManager networkManager;
	public MDStrategyManager strategyManager;
	public MDTalkManager talkManager;
	public MDTuneManager tuneManager;
	public MDScoreHudManager scoreHudManager;
	public MDSceneControl sceneControl;
	public MDPlayer player;
	public MDWeaponManager weaponManager;
	public MDStrategyItemManager strategyItemManager;

	public MDGameCenter gameCenterManager;
	public MDActorInfoManager debugActorInfoManager;
	public MDLevelManager debugLevelManager;
	public MDPlayer debugPlayer;
	public MDDropBoxManager dropBoxManager;
	public MDActivityManager activityManager;
	public MDConversationManager conversationManager;
	public MDShopManager shopManager;
    public bool debugActorMode;
    public bool debugLevelMode;

	public Camera sceneCamera;
	public Camera uiCamera;

	/// <summary>
	/// Multiplies the game clock's step; for example, 0.5 with a 1/60 s frame gives about 0.0083 s
	/// per frame.
	/// </summary>
	public float gameTimeScale;

	/// <summary>
	/// Set in Start, so the quit and pause handlers save only after LoadAll has filled the
	/// managers.
	/// </summary>
	bool _bStarted;

	public Camera mainCamera;
		
	public GameObject gameSceneObject;

	/// <summary>
	/// Freezes only timeGame; _pause is a separate flag, tied to Time.timeScale.
	/// </summary>
	[NonSerialized]
	public bool gamePause = false;

	/// <summary>
	/// blackSpawnPosition is replaced by InitSpawner with a value adjusted to the screen's aspect
	/// ratio.
	/// </summary>
	public static float redSpawnPosition = -13f;
	public static float blackSpawnPosition =  12f;
	/// <summary>
	/// When set, saving and loading use a separate test save file, which is first created from this
	/// asset's text.
	/// </summary>
	public TextAsset gameTestSaveDataAsset;
	public GAME_STATE GameState
	{
		get{ return _gameState;}
		set{ SetGameState(value);}
	}
	private GAME_STATE _gameState;

	/// <summary>
	/// Set by Pause and Resume; read by the screen sleep and banner logic.
	/// </summary>
	bool _pause = false;
	/// <summary>
	/// Stops a second quit dialog from opening while one is showing; OnQuitComfirm clears it.
	/// </summary>
	bool _exiting = false;

	void Awake()
	{
		gameManager = this;
		Application.targetFrameRate = 60;
		timeGame = Time.time;
	}

	void Start()
	{
		_bStarted = true;
		LoadAll();
		// Saved data is loaded before the first state change, so the player and option values are
		// in place when the menu opens.
		SetGameState(GAME_STATE.menu);
		MDHelper.GetSoundManager().PlaySound("game_menu",true);

		InitSpawner();

		MDMTAHelper.StartMTA();

		if( MDHelper.IsPhonePlatform()){
			string systemVer = iPhoneSettings.systemVersion;
			string machineVer = iPhoneSettings.generation.ToString();
			
			// These flags are stored, so the two "first" events go out once per install, while the
			// two events below go out on every launch.
			if(!PreviewLabs.PlayerPrefs.GetBool("MTA_VERSION_MACHINE_VER_FIRST"))
			{
				MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_VERSION_MACHINE_VER_FIRST,MDMTAHelper.PARAM_NAME,machineVer);
				PreviewLabs.PlayerPrefs.SetBool("MTA_VERSION_MACHINE_VER_FIRST",true);
			}
			
			if(!PreviewLabs.PlayerPrefs.GetBool("MTA_VERSION_IOS_VER_FIRST"))
			{
				MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_VERSION_IOS_VER_FIRST,MDMTAHelper.PARAM_NAME,systemVer);
				PreviewLabs.PlayerPrefs.SetBool("MTA_VERSION_IOS_VER_FIRST",true);
			}
			
			MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_VERSION_MACHINE_VER,MDMTAHelper.PARAM_NAME,machineVer);
			MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_VERSION_IOS_VER,MDMTAHelper.PARAM_NAME,systemVer);
		}
	}
	
	void Update()
	{
		if(!gamePause)
		{
			// While gamePause is set, deltaTimeGame keeps its last value unless SetGamePause(true)
			// set it to zero.
			deltaTimeGame = Time.deltaTime * gameTimeScale;
			timeGame += deltaTimeGame;
		}
		GameUpdate();

		// On Android, Unity reports the back key as Escape. The game is paused behind the dialog
		// only in the two gameplay states.
		if (Input.GetKeyUp (KeyCode.Escape)&&!_exiting)
			{
			_exiting = true;
			MDHelper.GetUIManager().ShowComfirmBoxLocalize( "Quit_Title", "Quit_Tip", OnQuitComfirm );
			
			if (_gameState == GAME_STATE.game || _gameState == GAME_STATE.game_Bonus)
				Pause();

		}
	}

	void OnGarrarioExitComfirm(string result)
	{
		// A result of "0" counts as confirming; any other string cancels.
		bool comfirm = (result == "0");

		OnQuitComfirm (comfirm);
	}

	/// <summary>
	/// Resume runs only when the pause panel is hidden, so a game the player paused stays paused
	/// after the dialog closes.
	/// </summary>
	void OnQuitComfirm(bool b)
	{
		_exiting = false;

		if ( !IsGamePause())
			Resume();

		if(b)
		{
			Application.Quit();
		}
	}

	void GameUpdate()
	{
		if(!_pause)
		{

		}
	}

	/// <summary>
	/// Setting the current state again returns at once, so it does not restart the level.
	/// </summary>
	void SetGameState(GAME_STATE state)
	{
		if(state == _gameState)
			return;


		// Captured before StopLevel sets _currentLevel to null, so actor selection can prepare the
		// level that was just left again.
		MDLevel preLevel = _currentLevel;

		// The menu music restarts only when moving from the gameplay or actor-select group to a
		// state outside it. For example, game to actor_Select keeps the current sound, while game
		// to menu clears it and plays the menu music.
		if (state != GAME_STATE.game && state != GAME_STATE.network_game &&  state != GAME_STATE.actor_Select && state != GAME_STATE.network_Actor_Select  ) {
			if( _gameState == GAME_STATE.game || _gameState == GAME_STATE.network_game || _gameState == GAME_STATE.actor_Select || _gameState == GAME_STATE.game_Bonus  || _gameState == GAME_STATE.network_Actor_Select)
			{
				MDHelper.GetSoundManager().ClearSound();
				MDHelper.GetSoundManager().PlaySound("game_menu",true);
			}

		}

		// Tears down the level that belongs to the state being left.
		if(_gameState == GAME_STATE.game_Bonus) {
			this.StopLevelBonus();
		}
		else if (_gameState == GAME_STATE.game || _gameState == GAME_STATE.network_game) {
			this.StopLevel();
		}

		if(state == GAME_STATE.actor_Select || state == GAME_STATE.network_Actor_Select) {
			this.SetLevel(preLevel);
		}

		_gameState = state;

		// Hides the game scene and sets the time scale back to 1; the entry branches below turn
		// the scene back on for the states that need it.
		if(_gameState != GAME_STATE.game || _gameState != GAME_STATE.network_game || _gameState == GAME_STATE.game_Bonus)
		{
			if(gameSceneObject.activeSelf)
				gameSceneObject.SetActive(false);

			Time.timeScale = 1;
		}


		if(_gameState == GAME_STATE.menu)
		{
			// BroadcastMessage reaches this object and all its children, so each component there
			// can reset itself for the menu.
			this.BroadcastMessage("OnResetState");
			networkManager.ResetState();
		} else if (_gameState == GAME_STATE.game) {
			// _currentLevel must already be set; StartLevel checks this before entering the state.
			gameSceneObject.SetActive (true);
			_currentLevel.ReStart ();
			_currentLevel.gameObject.SetActive (true);
			Resume ();
		} else if(_gameState == GAME_STATE.network_game)
		{
			gameSceneObject.SetActive(true);
			_currentLevel.ReStart();
			_currentLevel.gameObject.SetActive(true);
			Resume();
		} else if(_gameState == GAME_STATE.game_Bonus)
		{
			// Unlike the two level states, this branch does not call Resume, so Time.timeScale
			// stays at the 1 set above instead of the game speed scale.
			gameSceneObject.SetActive(true);
			_levelBonus.ReStart();
			_levelBonus.gameObject.SetActive(true);
		}

		// The UI is told about the state after the level is set up; screen sleep and banner then
		// read the new _gameState and _pause.
		uiManager.SetState(state);

		UpdateScreenSleep();

		UpdateShowBanner();
	}

	/// <summary>
	/// Hides the previous level and prepares the new one without changing state; level must not be
	/// null, because PrepareLevel is called on it.
	/// </summary>
	public void SetLevel(MDLevel level)
	{
		if(_currentLevel != null)
		{
			_currentLevel.gameObject.SetActive(false);
		}
		
		_currentLevel = level;

		_currentLevel.PrepareLevel();
	}

	/// <summary>
	/// Only stores the bonus level; StartLevelBonus later restarts it through SetGameState.
	/// </summary>
	public void SetLevelBonus(MDLevelBonus level) {

		if (_levelBonus != null) {
			_levelBonus.gameObject.SetActive (false);
		}

		_levelBonus = level;

	}
	
	/// <summary>
	/// Does nothing when no level is set, or when the state is already game, because SetGameState
	/// returns early.
	/// </summary>
	public void StartLevel()
	{
		if(_currentLevel != null)
		{
			SetGameState(GAME_STATE.game);
		}
	}

	public void StartLevelBonus() {

		if (_levelBonus != null) {
			SetGameState(GAME_STATE.game_Bonus);
		}

	}
	
	/// <summary>
	/// Unlike SetLevel, this does not call PrepareLevel; ReStart in SetGameState sets the level up
	/// instead.
	/// </summary>
	public void StartLevel(MDLevel level)
	{
		if(_currentLevel != null)
		{
			_currentLevel.gameObject.SetActive(false);
		}
		
		_currentLevel = level;

		SetGameState(GAME_STATE.game);
	}
	
	/// <summary>
	/// Clears the level, hides it and drops the reference, so GetCurrentLevel returns null
	/// afterwards.
	/// </summary>
	public void StopLevel()
	{
		if(_currentLevel != null)
		{
			_currentLevel.Clear();
			_currentLevel.gameObject.SetActive(false);
			_currentLevel = null;
		}
	}

	public void StopLevelBonus()
	{
		if(_levelBonus != null)
		{
			_levelBonus.Clear();
			_levelBonus.gameObject.SetActive(false);
			_levelBonus = null;
		}
	}
	
	public MDLevel GetCurrentLevel()
	{
		return _currentLevel;
	}

	public MDLevelBonus GetCurrentLevelBonus() {
		return _levelBonus;
	}
	
	public void Pause()
	{
		_pause = true;

		// A time scale of 0 also makes Time.deltaTime 0, which stops timeGame.
		Time.timeScale = 0;

		MDGameManager.pauseTime = MDGameManager.timeGame;

		UpdateScreenSleep();

		UpdateShowBanner();

		MDHero hero = MDHelper.GetHero ();

		if(hero != null)
		{
			// Releases the fire button so shooting does not carry on after resuming.
			hero.SetShootBrnPress(false);
		}
	}
	
	public void Resume()
	{
		_pause = false;

	
		// Restores the game speed scale instead of 1.
		Time.timeScale = MDHelper.GetGameSpeedScale();
		
		UpdateScreenSleep();

		UpdateShowBanner();
	}

	public bool IsPause()
	{
		return _pause;
	}

	void OnApplicationQuit()
	{
		if(_bStarted)
		{
			SaveAll();

			MDHelper.GetUIManager().Clear();
		}
	}

	/// <summary>
	/// Saves on every call; in the game state, if not already paused, it opens the scene UI's
	/// pause.
	/// </summary>
	void OnApplicationPause()
	{
		if(_bStarted)
		{
			SaveAll();

			if(GameState == GAME_STATE.game)
			{
				if(!IsPause())
				{
					MDHelper.GetUIManager().GetSceneUI().Pause();
				}
			}
		}
	}

	/// <summary>
	/// grade and money come from Unity's PlayerPrefs; gun_level is always written as "1", and
	/// Deserialize does not read it back.
	/// </summary>
	public void Serialize(XmlDocument xml,XmlNode node)
	{
		XmlAttribute attrNodeNum = xml.CreateAttribute("grade");
		attrNodeNum.Value = UnityEngine.PlayerPrefs.GetInt("grade").ToString();
		node.Attributes.Append(attrNodeNum);

		attrNodeNum = xml.CreateAttribute("money");
		attrNodeNum.Value = UnityEngine.PlayerPrefs.GetInt("money").ToString();
		node.Attributes.Append(attrNodeNum);

		attrNodeNum = xml.CreateAttribute("gun_level");
		attrNodeNum.Value = "1";
		node.Attributes.Append(attrNodeNum);
	}

	/// <summary>
	/// Both attributes must be present and hold integers, or the lookup or int.Parse throws.
	/// </summary>
	public void Deserialize(XmlDocument xml,XmlNode node)
	{
		string sValue = node.Attributes["grade"].Value;
		UnityEngine.PlayerPrefs.SetInt("grade",int.Parse(sValue));

		sValue = node.Attributes["money"].Value;
		UnityEngine.PlayerPrefs.SetInt("money",int.Parse(sValue));
	}


	/// <summary>
	/// Builds one root element with one child per subsystem, encrypts the XML text with CryptHelper
	/// and overwrites the save file.
	/// </summary>
	public void SaveAll()
	{
		string filePath = Application.persistentDataPath + "/MetalDefenceData.dat";

		if(gameTestSaveDataAsset != null)
		{
			filePath = Application.persistentDataPath + "/MetalDefenceDataTest.dat";
		}

		XmlDocument xmlDoc = new XmlDocument();

		XmlNode root = xmlDoc.CreateElement("MetaDefense");

		xmlDoc.AppendChild(root);

		// A device id is stored so LoadAll on a phone can reject a save made on another device; on
		// other platforms it is empty.
		XmlAttribute attrNodeNum = xmlDoc.CreateAttribute("Iphone_id");
		if(MDHelper.IsPhonePlatform())
		{
			attrNodeNum.Value = IphoneNative.getIphoneUDID();
		} else if(Application.platform == RuntimePlatform.Android )
		{
			attrNodeNum.Value = AndroidNative.GetPhoneID();
		}
		else attrNodeNum.Value = string.Empty;
		
		root.Attributes.Append(attrNodeNum);


		XmlNode heroProfile = xmlDoc.CreateElement("Hero_Profile");
		root.AppendChild(heroProfile);
		Serialize(xmlDoc,heroProfile);

		XmlNode levelNode = xmlDoc.CreateElement("Level_Info");
		root.AppendChild(levelNode);
		levelManager.Serialize(xmlDoc,levelNode);

		XmlNode debugLevelNode = xmlDoc.CreateElement("Level_Info_Debug");
		root.AppendChild(debugLevelNode);
		debugLevelManager.Serialize(xmlDoc,debugLevelNode);

        XmlNode taskNode = xmlDoc.CreateElement("Tasks");
        root.AppendChild(taskNode);
        taskManager.Serialize(xmlDoc, taskNode);

		XmlNode optionNode = xmlDoc.CreateElement("Option");
		root.AppendChild(optionNode);
		SerializeOption(xmlDoc,optionNode);

		XmlNode tuneNode = xmlDoc.CreateElement("Tune_Info");
		root.AppendChild(tuneNode);
		tuneManager.Serialize(xmlDoc,tuneNode);
		

		XmlNode actorNode = xmlDoc.CreateElement("Actor_Info");
		root.AppendChild(actorNode);
		this.actorInfoManager.Serialize(xmlDoc,actorNode);

		XmlNode debugActorNode = xmlDoc.CreateElement("Actor_Info_Debug");
		root.AppendChild(debugActorNode);
		this.debugActorInfoManager.Serialize(xmlDoc,debugActorNode);


		XmlNode playerNode = xmlDoc.CreateElement("Player");
		root.AppendChild(playerNode);
		this.player.Serialize(xmlDoc,playerNode);

		XmlNode weaponNode = xmlDoc.CreateElement("Weapon_Info");
		root.AppendChild(weaponNode);
		this.weaponManager.Serialize(xmlDoc,weaponNode);

		XmlNode strategyNode = xmlDoc.CreateElement("Strategy_Info");
		root.AppendChild(strategyNode);
		this.strategyManager.Serialize(xmlDoc,strategyNode);
		
		XmlNode strategyItemNode = xmlDoc.CreateElement("StrategyItem_Info");
		root.AppendChild(strategyItemNode);
		this.strategyItemManager.Serialize(xmlDoc,strategyItemNode);

		XmlNode gamecenterNode = xmlDoc.CreateElement("GameCenter_Info");
		root.AppendChild(gamecenterNode);
		this.gameCenterManager.Serialize(xmlDoc,gamecenterNode);

		XmlNode activityNode = xmlDoc.CreateElement("Activity_Info");
		root.AppendChild(activityNode);
		this.activityManager.Serialize(xmlDoc,activityNode);

		XmlNode networkNode = xmlDoc.CreateElement("Network_Info");
		root.AppendChild(networkNode);
		this.networkManager.Serialize(xmlDoc,networkNode);
		

		StringWriter stringWriter = new StringWriter();

		XmlTextWriter writer = new XmlTextWriter(stringWriter);
		xmlDoc.Save(writer);
		string xmlText = stringWriter.ToString();
		string cryptText = CryptHelper.EncryptText (xmlText, CryptHelper.cryptKey,CryptHelper.cryptIV);
		
		StreamWriter saveFile = null;
		if(System.IO.File.Exists(filePath))
		{
			// Opening with Truncate empties the file, so a shorter save leaves no old bytes at the
			// end.
			FileStream fileStream = System.IO.File.Open(filePath,FileMode.Truncate);
			saveFile = new StreamWriter(fileStream);
		}
		else
		{
			saveFile = System.IO.File.CreateText(filePath); 
		}

		if (saveFile == null) {
			Debug.LogWarning ("PlayerPrefs::Flush() opening file for writing failed: " + filePath);
		}
		saveFile.Write(cryptText);
		
		saveFile.Close();
	}

	/// <summary>
	/// In test mode, the asset's text is copied to the test file unchanged and later passed to
	/// DecryptText, so the asset must already hold data in the encrypted form that SaveAll writes.
	/// </summary>
	void LoadAll()
	{
		string text = string.Empty;
		
		if(this.gameTestSaveDataAsset != null)
		{
			string tempFilePath = Application.persistentDataPath + "/MetalDefenceDataTest.dat";
			if(!System.IO.File.Exists(tempFilePath))
			{
				text = this.gameTestSaveDataAsset.text;
				StreamWriter saveFile = System.IO.File.CreateText(tempFilePath); 
				
				saveFile.Write(text);
				
				saveFile.Close();
			}
		}

		string SavePath = Application.persistentDataPath + "/MetalDefenceDataTest.dat";
		
		StreamReader saveData = null;
		// The test file is read only when the test asset is set. Otherwise the normal save file is
		// used, and if neither exists only UpdateTankSelect runs.
		if(this.gameTestSaveDataAsset != null && System.IO.File.Exists(SavePath))
		{
			saveData = new StreamReader(SavePath);
		}
		else
		{
			SavePath = Application.persistentDataPath + "/MetalDefenceData.dat";
			
			if(System.IO.File.Exists(SavePath))
			{
				saveData = new StreamReader(SavePath);
			}
		}
		
		if(saveData != null)
		{
			string cryptDataAll = saveData.ReadToEnd();


			string saveDataAll = CryptHelper.DecryptText(cryptDataAll,CryptHelper.cryptKey,CryptHelper.cryptIV);
			if(!string.IsNullOrEmpty(saveDataAll))
			{
				StringReader stringReader =new StringReader(saveDataAll);
				XmlTextReader reader = new XmlTextReader(stringReader);
				// A null resolver stops external DTDs and entities from being fetched while
				// parsing.
				reader.XmlResolver = null;

				XmlDocument xmlDoc = new XmlDocument(); 
			
				xmlDoc.Load(reader);
				XmlNodeList nodeListDesignAll = xmlDoc.GetElementsByTagName("MetaDefense");
				// Returning here or at the device check keeps the defaults and also skips the
				// tank-select update at the end.
				if(nodeListDesignAll == null || nodeListDesignAll.Count == 0)
				{
					return;
				}
				XmlNode rootNodeDesignAll = nodeListDesignAll[0];
				
				string sIphoneIdCheck = string.Empty;
				if(rootNodeDesignAll.Attributes["Iphone_id"] != null)
				{
					sIphoneIdCheck = rootNodeDesignAll.Attributes["Iphone_id"].Value;
				}
				// Only phone builds check the device id; a save without the attribute compares as
				// an empty string.
				if(MDHelper.IsPhonePlatform()){
					if(sIphoneIdCheck != IphoneNative.getIphoneUDID())
					{
						return;
					}
				}
				
				// Children are matched by element name, so their order does not matter and unknown
				// names are ignored; each element that SaveAll writes has a branch here.
				for(int i = 0; i < rootNodeDesignAll.ChildNodes.Count;++i)
				{
					XmlNode serializeNode = rootNodeDesignAll.ChildNodes[i];
					
					if(serializeNode.Name == "Hero_Profile")
					{
						Deserialize(xmlDoc,serializeNode);
					}
					else if (serializeNode.Name == "Level_Info")
					{
						levelManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Tasks")
					{
						taskManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Option")
					{
						DeserializeOption(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Player")
					{
						player.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Actor_Info")
					{
						actorInfoManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Actor_Info_Debug")
					{
						debugActorInfoManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Tune_Info")
					{
						tuneManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Level_Info_Debug")
					{
						debugLevelManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Weapon_Info")
					{
						weaponManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Strategy_Info")
					{
						strategyManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "StrategyItem_Info")
					{
						strategyItemManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "GameCenter_Info")
					{
						this.gameCenterManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Activity_Info")
					{
						activityManager.Deserialize(xmlDoc,serializeNode);
					}
					else if(serializeNode.Name == "Network_Info")
					{
						this.networkManager.Deserialize(xmlDoc,serializeNode);
					}
				}
			}
			saveData.Close();
		}

		//玩家购买的坦克设为选中坦克

		player.UpdateTankSelect();
	}

	/// <summary>
	/// The musicOn attribute holds enableSound, written with bool.ToString so that bool.Parse can
	/// read it back.
	/// </summary>
	void SerializeOption(XmlDocument xml,XmlNode node)
	{
		XmlAttribute attribute = xml.CreateAttribute("musicVolume");
		attribute.Value = MDHelper.GetSoundManager().volumeMusic.ToString();
		node.Attributes.Append(attribute);
		
		attribute = xml.CreateAttribute("soundVolume");
		attribute.Value = MDHelper.GetSoundManager().volumeSound.ToString();
		node.Attributes.Append(attribute);

		attribute = xml.CreateAttribute("musicOn");
		attribute.Value = MDHelper.GetSoundManager().enableSound.ToString();
		node.Attributes.Append(attribute);
	}

	/// <summary>
	/// A missing or empty attribute keeps the current setting; a value that is not a number or a
	/// bool throws.
	/// </summary>
	public void DeserializeOption(XmlDocument xml,XmlNode node)
	{
		string value;
		if(node.Attributes["musicVolume"] != null)
		{
			value = node.Attributes["musicVolume"].Value;
			if(!string.IsNullOrEmpty(value))
			{
				MDHelper.GetSoundManager().SetVolume(MDSoundManager.SoundType.Music,float.Parse(value));
			}
		}
		if(node.Attributes["soundVolume"] != null)
		{
			value = node.Attributes["soundVolume"].Value;
			if(!string.IsNullOrEmpty(value))
			{
				MDHelper.GetSoundManager().SetVolume(MDSoundManager.SoundType.Sound,float.Parse(value));
			}
		}

		if(node.Attributes["musicOn"] != null)
		{
			value = node.Attributes["musicOn"].Value;
			if(!string.IsNullOrEmpty(value))
			{
				MDHelper.GetSoundManager().EnableSound(bool.Parse(value));
			}
		}
	}

	/// <summary>
	/// Sets only the Unity PlayerPrefs values; the save file picks them up on the next SaveAll.
	/// </summary>
	public void ResetData()
	{
		UnityEngine.PlayerPrefs.SetInt("grade",1);
		UnityEngine.PlayerPrefs.SetInt("money",0);
	}

	/// <summary>
	/// The stored flag and both mode fields switch the getters below to the debug managers.
	/// </summary>
	public void SetDebugMode(bool b)
	{
		PreviewLabs.PlayerPrefs.SetBool("debugMode", b);
		
		debugActorMode = b;
		debugLevelMode = b;

		MDHelper.GetUIManager().uiControlBase.UpdatePlayer();
	}

    /// <summary>
    /// These getters pick the debug or normal instance by the mode flags, so callers should use
    /// them instead of the fields.
    /// </summary>
    public MDLevelManager GetLevelManager()
    {
        MDLevelManager manager = null;
        if (debugLevelMode)
        {
            manager = debugLevelManager;
        }
        else
        {
            manager = levelManager;
        }

        return manager;
    }

    public MDActorInfoManager GetActorInfoManager()
    {
        MDActorInfoManager manager = null;
        if (debugActorMode)
        {
            manager = debugActorInfoManager;
        }
        else
        {
			manager = actorInfoManager;
        }

        return manager;
    }

    public MDPlayer GetPlayer()
    {
        MDPlayer manager = null;

        if (debugActorMode)
        {
            manager = debugPlayer;
        }
        else
        {
            manager = player;
        }
        return manager;
    }

	/// <summary>
	/// Update stops changing deltaTimeGame while paused, so it is set to zero here so that readers
	/// see no time passing.
	/// </summary>
	public void SetGamePause(bool b)
	{
		gamePause = b;

		if(b)
		{
			deltaTimeGame = 0f;
		}

	}

	/// <summary>
	/// true leaves sleep to the system setting; false keeps the screen on.
	/// </summary>
	void SetScreenSleep(bool b)
	{
		if(b)
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
		else
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
	}

	/// <summary>
	/// The screen stays awake only during unpaused game or network_game play.
	/// </summary>
	void UpdateScreenSleep()
	{
		bool isSleep = true;

		if(this._gameState == GAME_STATE.game || this._gameState == GAME_STATE.network_game)
		{
			if(! this._pause)
			{
				isSleep =false;
			}
		}

		SetScreenSleep(isSleep);
	}

	/// <summary>
	/// The banner shows in the menu and in a paused game, except on level index 0. A stored
	/// forbidAD flag hides it in every state.
	/// </summary>
	void UpdateShowBanner()
	{
		bool bShow = false;
		if(this.GameState == GAME_STATE.menu)
		{
			bShow = true;
		}
		else if( this.GameState == GAME_STATE.game)
		{
			if(this._pause)
			{
				bShow = true;

				if(this._currentLevel != null)
				{
					if(this._currentLevel.levelIndex == 0)
						bShow = false;
				}
			}
		}

		bool forbidAD = PreviewLabs.PlayerPrefs.GetBool("forbidAD");
		if(forbidAD)
		{
			bShow = false;
		}

		this.gameCenterManager.ShowBanner(bShow);
	}

	public void SetHero(MDHero h)
	{
		hero = h;
	}

	/// <summary>
	/// Moves the black spawner right on wider screens. The target width is clamped between
	/// m_fBaseWidth and width_max, and the offset grows from 0 to 3 units across that range. For
	/// example, a screen with the base aspect ratio gives an offset of 0; one at or above
	/// width_max/m_fBaseHeight gives 3.
	/// </summary>
	public void InitSpawner()
	{

		float max = 3f;

		float width = Screen.width;
		float height = Screen.height;
		
		float ratio = width / height;



		float diff_max = ResolutionFix.width_max / ResolutionFix.m_fBaseHeight;
		float base_max = ResolutionFix.m_fBaseWidth / ResolutionFix.m_fBaseHeight;

		
		Vector3 v3 = this.BlackActorSpawner.spawnPosition;

		width = Mathf.Min(ResolutionFix.width_max, ratio/base_max*ResolutionFix.m_fBaseWidth);
		width = Mathf.Max( width,  ResolutionFix.m_fBaseWidth);
		v3.x = v3.x + (width - ResolutionFix.m_fBaseWidth)/(ResolutionFix.width_max - ResolutionFix.m_fBaseWidth) * max;

		this.BlackActorSpawner.spawnPosition = v3;
		MDGameManager.blackSpawnPosition = v3.x;
	}

	/// <summary>
	/// Checks whether the pause panel is visible, which differs from _pause: a dialog can pause
	/// time without showing this panel.
	/// </summary>
	bool IsGamePause()
	{
		bool bRet = false;
		if(MDHelper.GetUIManager().uiControlPause.gameObject.activeSelf)
		{
			bRet = true;
		}
		return bRet;
	}

	public string GetGameVersion()
	{
		return "V1.0.0";
	}
}
