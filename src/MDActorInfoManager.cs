/*
 * Keeps the per-type actor configuration (level, lock state, boss win, tune), saves and loads part
 * of it as XML, and manages live actors for a match. CreateActor reuses a dead actor from a
 * per-type pool when it can and otherwise instantiates the type's prefab, locally or through
 * Photon depending on _networkSpawn. AddActor and RebornActor put an actor under its spawner,
 * subscribe to its death events and track it in _acotrList with heroes kept at the front. On death
 * the manager forwards the event and pays kill rewards; when the death finishes, a non-hero leaves
 * the tracked list and is pooled, or in network mode deactivated and destroyed by its owner.
 * ClearActor and ClearDeadActor empty the pool.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

public class MDActorInfoManager : MonoBehaviour {
	/// <summary>
	/// Inspector-edited settings for one actor type. Only level, locked, tuneType, updateTipDone
	/// and won are written by Serialize.
	/// </summary>
	[System.Serializable]
	public class ActorInfo
	{
		public ACTOR_TYPE actorType;
		public string actorName;
		public string prefabName;
		public int level;
		public ITEM_TYPE itemType;
		public TUNE_TYPE tuneType;
		public string spriteName;
		public float cd;
		
		public bool locked;
		public bool needBuy;
		public int unlockRemandStar;
		public int unlockRemandDiamond;

		public int maxCount;

		public bool updateTipDone;

		public string actorDescription;
		public string freatureDescription;
		public string advantage;
		public string weakness;

		public ACTOR_FREATURE[] actorFeature;

		//boss
		public bool won;
		public int bonusPoints;


		private GameObject _prefab;

		/// <summary>
		/// Loads from Resources under "Prefabs/" on first use and caches the result; a failed load
		/// leaves the cache null, so a later call tries again.
		/// </summary>
		public GameObject GetPrefab()
		{
			if (_prefab == null)
			{
				_prefab = (GameObject)Resources.Load("Prefabs/" + prefabName, typeof(GameObject));
			}
			
			return _prefab;
		}

		/// <summary>
		/// True as soon as any feature is BOSS; an empty feature array gives false.
		/// </summary>
		public bool IsBoss()
		{
			bool isBoss = false;;
			foreach (ACTOR_FREATURE freature in actorFeature)
			{
				if (freature == ACTOR_FREATURE.BOSS)
				{
					isBoss = true;
					break;
				}
			}
			return isBoss;
		}
	}

	private List<ACTOR_TYPE> lstAcotrSelected = new List<ACTOR_TYPE>();
	/// <summary>
	/// Debug mode is on only when this equals "debugActorInfoManager".
	/// </summary>
	public string ActorInfoName;

	public GameObject heroMalePrefab;
	public GameObject heroFemalePrefab;

	public ActorInfo[] actorInfoList;

	public bool useTankPlus;

	public bool unlockAllSoldiers;
	public bool unlockAllMachines;

	/// <summary>
	/// Raised from OnActorDeadEvent for every tracked actor, after the actor raises its own
	/// DeadEvent.
	/// </summary>
	public delegate void DeadDelegate(MDActor actor, bool byWall);
	public event DeadDelegate DeadEvent;

	public delegate void DeadFinishDelegate(MDActor actor);
	public event DeadFinishDelegate DeadFinishEvent;

	/// <summary>
	/// Set while ClearActor runs; a nested ClearActor returns at once and RemoveActor does nothing
	/// while it is set.
	/// </summary>
	bool _clearing;

	/// <summary>
	/// Picks PhotonNetwork.Instantiate/Destroy over local Instantiate/Destroy for spawning and
	/// clean-up.
	/// </summary>
	bool _networkSpawn;

	/// <summary>
	/// Maps ACTOR_TYPE to a List&lt;MDActor&gt; of dead actors waiting to be reused; entries are
	/// created on demand by GetActorList.
	/// </summary>
	Hashtable _actorPool = new Hashtable();
	/// <summary>
	/// Actors currently tracked as in play; heroes are inserted at index 0.
	/// </summary>
	List<MDActor> _acotrList = new List<MDActor>();
	
	// Use this for initialization
	void Awake ()
	{
		// Debug mode unlocks every type at level 1; otherwise only Knift starts unlocked at level
		// 1 and all others are locked at level 0. A later Deserialize can overwrite these values.
		if (IsDebugMode())
		{
			foreach (ActorInfo info in actorInfoList)
			{
				info.level = 1;
				info.locked = false;
			}
		}
		else
		{
			foreach (ActorInfo info in actorInfoList)
			{
				if (info.actorType == ACTOR_TYPE.Knift)
				{
					info.level = 1;
					info.locked = false;
				}
				else
				{
					info.level = 0;
					info.locked = true;
				}
			}
		}
	}

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Linear search returning the first entry of that type, or null when none matches.
	/// </summary>
	public ActorInfo GetActorInfo(ACTOR_TYPE type)
	{
		ActorInfo info = null;
		foreach (ActorInfo actorInfo in actorInfoList)
		{
			if (actorInfo.actorType == type)
			{
				info = actorInfo;
				break;
			}
		}

		return info;
	}

	public int GetActorMoneyCost(ACTOR_TYPE type)
	{
		int cost = 0;
		ActorInfo info = GetActorInfo(type);
		if (info != null)
		{
			MDActorProperty property = info.GetPrefab().GetComponent<MDActorProperty>();
			// The build cost comes from the prefab's MDActorProperty at the type's current level;
			// an unknown type costs 0.
			cost = property.EvaluateBuildCost(info.level);
		}

		return cost;
	}

	/// <summary>
	/// Writes the three global flags as attributes on node, then one ActorInfo child per configured
	/// type. bool.ToString gives "True"/"False", which bool.Parse in Deserialize reads back.
	/// </summary>
	public void Serialize(XmlDocument xml, XmlNode node)
	{
		XmlAttribute attrUseTankPlus = xml.CreateAttribute("useTankPlus");
		attrUseTankPlus.Value = useTankPlus.ToString();
		node.Attributes.Append(attrUseTankPlus);

		XmlAttribute attrUnlockAllSoldiers = xml.CreateAttribute("unlockAllSoldiers");
		attrUnlockAllSoldiers.Value = unlockAllSoldiers.ToString();
		node.Attributes.Append(attrUnlockAllSoldiers);

		XmlAttribute attrUnlockAllMachines = xml.CreateAttribute("unlockAllMachines");
		attrUnlockAllMachines.Value = unlockAllMachines.ToString();
		node.Attributes.Append(attrUnlockAllMachines);

		XmlNode nodeActorInfoList = xml.CreateElement("ActorInfoList");
		node.AppendChild(nodeActorInfoList);
		
		foreach (ActorInfo info in actorInfoList)
		{
			XmlNode nodeActorInfo = xml.CreateElement("ActorInfo");
			nodeActorInfoList.AppendChild(nodeActorInfo);
			
			XmlAttribute attrType = xml.CreateAttribute("type");
			attrType.Value = info.actorType.ToString();
			nodeActorInfo.Attributes.Append(attrType);
			
			XmlAttribute attrLevel = xml.CreateAttribute("level");
			attrLevel.Value = info.level.ToString();
			nodeActorInfo.Attributes.Append(attrLevel);
			
			XmlAttribute attrTune = xml.CreateAttribute("tune");
			attrTune.Value = info.tuneType.ToString();
			nodeActorInfo.Attributes.Append(attrTune);
			
			XmlAttribute attrLocked = xml.CreateAttribute("locked");
			attrLocked.Value = info.locked.ToString();
			nodeActorInfo.Attributes.Append(attrLocked);

			XmlAttribute attrUpdateDone = xml.CreateAttribute("updateTipDone");
			attrUpdateDone.Value = info.updateTipDone.ToString();
			nodeActorInfo.Attributes.Append(attrUpdateDone);

			XmlAttribute attrWon = xml.CreateAttribute("won");
			attrWon.Value = info.won.ToString();
			nodeActorInfo.Attributes.Append(attrWon);
		}
	}

	/// <summary>
	/// Attributes that are missing or empty keep the values set in Awake. Entries with no type
	/// attribute, or whose type has no ActorInfo, are skipped.
	/// </summary>
	public void Deserialize(XmlDocument xml, XmlNode node)
	{
		string value;
		MDTuneManager tuneManager = MDHelper.GetTuneManager();
		bool isDebug = IsDebugMode();

		if (node.Attributes["useTankPlus"] != null)
		{
			value = node.Attributes["useTankPlus"].Value;
			if (!string.IsNullOrEmpty(value))
			{
				useTankPlus = bool.Parse(value);
			}
		}

		if (node.Attributes["unlockAllSoldiers"] != null)
		{
			value = node.Attributes["unlockAllSoldiers"].Value;
			if (!string.IsNullOrEmpty(value))
			{
				unlockAllSoldiers = bool.Parse(value);
			}
		}

		if (node.Attributes["unlockAllMachines"] != null)
		{
			value = node.Attributes["unlockAllMachines"].Value;
			if (!string.IsNullOrEmpty(value))
			{
				unlockAllMachines = bool.Parse(value);
			}
		}

		for (int i = 0; i < node.ChildNodes.Count; ++ i)
		{
			XmlNode nodeActorInfoList = node.ChildNodes[i];
			if (nodeActorInfoList.Name == "ActorInfoList")
			{
				for (int j = 0; j < nodeActorInfoList.ChildNodes.Count; ++ j)
				{
					XmlNode nodeActorInfo = nodeActorInfoList.ChildNodes[j];
					if (nodeActorInfo.Attributes["type"] == null)
					{
						continue;
					}
					value = nodeActorInfo.Attributes["type"].Value;
					ACTOR_TYPE type = (ACTOR_TYPE)System.Enum.Parse(typeof(ACTOR_TYPE), value);
					ActorInfo info = GetActorInfo(type);
					if (info == null)
					{
						continue;
					}
					
					if (nodeActorInfo.Attributes["level"] != null)
					{
						value = nodeActorInfo.Attributes["level"].Value;
						if (!string.IsNullOrEmpty(value))
						{
							int level = int.Parse(value);
							// In debug mode a saved level of 0 or below is raised to 1, matching
							// Awake.
							if (isDebug && level <= 0)
							{
								level = 1;
							}

							info.level = level;
						}
					}
					if (nodeActorInfo.Attributes["locked"] != null)
					{
						value = nodeActorInfo.Attributes["locked"].Value;
						if (!string.IsNullOrEmpty(value))
						{
							info.locked = bool.Parse(value);
							if (isDebug && info.locked)
							{
								info.locked = false;
							}
						}
					}
					if (nodeActorInfo.Attributes["updateTipDone"] != null)
					{
						value = nodeActorInfo.Attributes["updateTipDone"].Value;
						info.updateTipDone = bool.Parse(value);
					}
					if (nodeActorInfo.Attributes["tune"] != null)
					{
						value = nodeActorInfo.Attributes["tune"].Value;
						if (!string.IsNullOrEmpty(value))
						{
							TUNE_TYPE tune = (TUNE_TYPE)System.Enum.Parse(typeof(TUNE_TYPE), value);
							// A tune of None is not attached; any other tune is handed to the tune
							// manager for this actor type.
							if (tune != TUNE_TYPE.None)
							{
								tuneManager.AttachTune(tune, type);
							}
						}
					}
					if (nodeActorInfo.Attributes["won"] != null)
					{
						value = nodeActorInfo.Attributes["won"].Value;
						if (!string.IsNullOrEmpty(value))
						{
							info.won = bool.Parse(value);
						}
					}
				}
			}
		}
	}

	public bool IsDebugMode()
	{
		return ActorInfoName == "debugActorInfoManager";
	}

	/// <summary>
	/// An actor that is already tracked is ignored, so it is never subscribed twice. Box actors go
	/// under the box spawner and all others under their faction's spawner, the same choice
	/// GetActorSpawner makes.
	/// </summary>
	public void AddActor(MDActor actor)
	{
		//add one actor without erase
		if (_acotrList.Find(a => a == actor) != null)
		{
			return;
		}

		MDActorSpawner spanwer = null;
		if (actor.actorProperty.actorType == ACTOR_TYPE.Box)
		{
			spanwer = MDHelper.GetBoxSpawner();
		}
		else
		{
			spanwer = MDHelper.GetMyActorSpawner(actor.GetFaction());
		}

		actor.gameObject.SetActive(true);
		actor.transform.parent = spanwer.transform;
		spanwer.AddActor(actor, false);
		actor.DeadEvent += OnActorDeadEvent;
		actor.DeadFinishEvent += OnActorDeadFinishEvent;

		if (actor.IsHero())
		{
			_acotrList.Insert(0, actor);
		}
		else
		{
			_acotrList.Add(actor);
		}
	}

	/// <summary>
	/// Returns null when no dead actor of this type is pooled and the type either has no ActorInfo
	/// or its prefab's actor type differs from the one requested. InitActor runs for both reused
	/// and new actors.
	/// </summary>
	public MDActor CreateActor(ACTOR_TYPE type, Vector3 position, Vector3 direction, FACTION faction, bool godModeSpawn = false)
	{
		MDActor actor = null;
		List<MDActor> list = GetActorList(type);
		if (list.Count > 0)
		{
			//重生
			actor = list[list.Count - 1];
			actor.ResetActor();
			list.RemoveAt(list.Count - 1);
		}

		ActorInfo actorInfo = GetActorInfo(type);
		if (actor == null && actorInfo != null)
		{
			GameObject prefab = actorInfo.GetPrefab();

			MDActor refActor = prefab.GetComponent<MDActor>();
			if (refActor.actorProperty.actorType == type)
			{
				// Rotation that turns the -X axis toward direction; for direction (1,0,0) it is a
				// half turn. Only the network path sends it, as instantiation data with faction
				// and position.
				Vector3 upDir = new Vector3(-1, 0, 0);
				Quaternion dirQuaternion = Quaternion.FromToRotation(upDir, direction);
				GameObject newActor = null;
				if (_networkSpawn)
				{
					object[] args = new object[3];
					args[0] = dirQuaternion;
					args[1] = faction;
					args[2] = position;

					string path = "Prefabs/" + prefab.name;
					newActor = PhotonNetwork.Instantiate(path, position, Quaternion.identity, 0, args);
					actor = newActor.GetComponent<MDActor>();
				}
				else
				{
					newActor = (GameObject)Instantiate(prefab, position, Quaternion.identity);
					actor = newActor.GetComponent<MDActor>();
				}
			}
		}

		if (actor != null)
		{
			actor.InitActor(position, faction, godModeSpawn);
		}
		
		return actor;
	}

	/// <summary>
	/// Never returns null: the first call for a type stores and returns an empty list.
	/// </summary>
	List<MDActor> GetActorList(ACTOR_TYPE type)
	{
		List<MDActor> list = null;
		if (_actorPool.ContainsKey(type))
		{
			list = (List<MDActor>)_actorPool[type];
		}
		else
		{
			list = new List<MDActor>();
			_actorPool.Add(type, list);
		}

		return list;
	}

	/// <summary>
	/// Hero actors stay tracked and subscribed. A non-hero is unsubscribed, untracked and has its
	/// end-idle state cleared, then pooled and deactivated locally, or deactivated and, when this
	/// client owns it, destroyed over the network. Network actors are not pooled.
	/// </summary>
	void OnActorDeadFinishEvent(MDActor actor)
	{
		if (DeadFinishEvent != null)
		{
			DeadFinishEvent(actor);
		}

		// The actor slot UI is refreshed only when one of this player's own actors finishes dying.
		if (actor.GetFaction() == MDHelper.GetMyFaction())
		{
			MDHelper.GetUIManager().GetSceneUI().UpdateActorSlotEnable();
		}

		List<MDActor> list = GetActorList(actor.actorProperty.actorType);
		foreach (MDActor a in _acotrList)
		{
			if (a == actor)
			{
				if (actor.IsHero())
				{
					continue;
				}

				actor.DeadEvent -= OnActorDeadEvent;
				actor.DeadFinishEvent -= OnActorDeadFinishEvent;
				_acotrList.Remove(a);
				if (actor.actorAI != null)
				{
					actor.actorAI.SetEndIdle(false);
				}

				if (_networkSpawn)
				{
					if (!actor.IsHero())
					{
						actor.gameObject.SetActive(false);

						if (actor.photonView.isMine)
						{
							PhotonNetwork.Destroy(actor.gameObject);
						}
					}
				}
				else
				{
					list.Add(actor);

					if (!actor.IsHero())
					{
						actor.gameObject.SetActive(false);
					}
				}

				// Leaving the loop right after Remove matters, because continuing a foreach over a
				// list changed inside it throws InvalidOperationException.
				break;
			}
		}
	}

	void OnActorDeadEvent(MDActor actor, bool byWall)
	{
		if (DeadEvent != null)
		{
			DeadEvent(actor, byWall);
		}
		MDActorSpawner spanwer = GetActorSpawner(actor);
		spanwer.RemoveActor(actor);

		MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
		// Rewards and score are given only for enemy deaths not caused by the wall, never for Box
		// actors, and only while a level is loaded.
		if (actor.actorProperty.faction != MDHelper.GetMyFaction()
			&& !byWall
			&& actor.actorProperty.actorType != ACTOR_TYPE.Box
			&& level != null)
		{
			if (actor.actorProperty.moneyReward > 0)
			{
				int reward = actor.actorProperty.moneyReward;
				if (level.IsLevelRandom())
				{
					// Random levels pay half the reward, using integer division: a reward of 25
					// becomes 12.
					reward = actor.actorProperty.GetReward(actor.actorProperty.bigMode) / 2;
					level.AddAwardMoney(reward);
				}
				else
				{
					reward = actor.actorProperty.GetReward(actor.actorProperty.bigMode);
					level.AddAwardMoney(reward);
				}
				MDHelper.GetCoinBonusFXManager().CreateCoinBonus(reward, actor.targetScore.transform);
			}

			// Score is added even when moneyReward is 0, using the actor's build cost.
			level.AddScore(actor.actorProperty.moneyBuildCost);
		}
		if (level != null)
		{
			level.UpdateActorCount();
		}
	}

	/// <summary>
	/// Goes through both the pool and the tracked list from the end. Actors owned elsewhere in a
	/// networked game are detached and deactivated instead of destroyed; everything else is
	/// destroyed. Both collections end up empty.
	/// </summary>
	public void ClearActor()
	{
		if (_clearing)
		{
			return;
		}

		_clearing = true;
		IDictionaryEnumerator enumerator = _actorPool.GetEnumerator();
		while (enumerator.MoveNext())
		{
			List<MDActor> list = (List<MDActor>)(enumerator.Value);
			for (int i = list.Count - 1; i >= 0; -- i)
			{
				MDActor actor = list[i];
				if (_networkSpawn)
				{
					if (actor.photonView.isMine)
					{
						PhotonNetwork.Destroy(actor.gameObject);
					}
					else
					{
						actor.gameObject.transform.parent = null;
						actor.gameObject.SetActive(false);
					}
				}
				else
				{
					Destroy(actor.gameObject);
				}
			}
			list.Clear();
		}
		_actorPool.Clear();

		for (int i = _acotrList.Count - 1; i >= 0; -- i)
		{
			MDActor actor = _acotrList[i];
			if (_networkSpawn)
			{
				if (actor.photonView.isMine)
				{
					PhotonNetwork.Destroy(actor.gameObject);
				}
				else
				{
					actor.gameObject.transform.parent = null;
					actor.gameObject.SetActive(false);
				}
			}
			else
			{
				Destroy(actor.gameObject);
			}
		}
		_acotrList.Clear();
		_clearing = false;
	}

	/// <summary>
	/// Does nothing while ClearActor is running.
	/// </summary>
	public void RemoveActor(MDActor actor)
	{
		if (!_clearing)
		{
			MDActorSpawner spanwer = GetActorSpawner(actor);
			spanwer.RemoveActor(actor);
			_acotrList.Remove(actor);
		}
	}

	public void SetNetworkSpawn(bool b)
	{
		_networkSpawn = b;
	}

	/// <summary>
	/// True when some type is unlocked but still at level 0, that is, unlocked and not yet
	/// upgraded.
	/// </summary>
	public bool HasActorUnlockForUpgrade()
	{
		bool _has = false;
		foreach (ActorInfo info in actorInfoList)
		{
			if (!info.locked && info.level == 0)
			{
				_has = true;
				break;
			}
		}

		return _has;
	}

	public bool HasMachineUnlockForUpgrade()
	{
		bool _has = false;
		foreach (ActorInfo info in actorInfoList)
		{
			if (!info.locked && info.level == 0 && info.itemType == ITEM_TYPE.Machine)
			{
				_has = true;
				break;
			}
		}
		
		return _has;
	}

	public void SetAllActorDeadIdle(bool b)
	{
		foreach (MDActor actor in _acotrList)
		{
			if (!actor.IsHero())
			{
				if (actor.actorAI != null)
				{
					actor.actorAI.SetEndIdle(b);
				}
			}
		}
	}

	public ACTOR_TYPE GetTankType()
	{
		ACTOR_TYPE type = ACTOR_TYPE.Tank;
		if (useTankPlus)
		{
			type = ACTOR_TYPE.Tank_Plus;
		}

		return type;
	}

	/// <summary>
	/// Works only when Tank_Plus is still locked or below level 1; it also unlocks the plain Tank
	/// at level 1 if needed and switches useTankPlus on. Returns false when Tank_Plus is already
	/// owned. Both Tank and Tank_Plus entries must exist in actorInfoList.
	/// </summary>
	public bool BuyTankPlus()
	{
		bool bSuccess = false;

		ActorInfo infoPlus = GetActorInfo(ACTOR_TYPE.Tank_Plus);
		ActorInfo infoTank = GetActorInfo(ACTOR_TYPE.Tank);
		if (infoPlus.locked || infoPlus.level < 1)
		{
			if (infoTank.locked || infoTank.level < 1)
			{
				infoTank.locked = false;
				infoTank.level = 1;
				infoPlus.locked = false;
				infoPlus.level = 1;
			}
			else
			{
				infoPlus.locked = false;
				infoPlus.level = 1;
			}

			useTankPlus = true;

			bSuccess = true;
		}

		return bSuccess;
	}

	public void SetUseTankPlus(bool b)
	{
		useTankPlus = b;
	}

	public bool IsTankPlusUnlocked()
	{
		bool bUnlocked = false;
		ActorInfo infoPlus = GetActorInfo(ACTOR_TYPE.Tank_Plus);
		bUnlocked = !infoPlus.locked;
		return bUnlocked;
	}

	MDActorSpawner GetActorSpawner(MDActor actor)
	{
		MDActorSpawner spawner = null;
		if (actor.actorProperty.actorType == ACTOR_TYPE.Box)
		{
			spawner = MDHelper.GetBoxSpawner();
		}
		else
		{
			spawner = MDHelper.GetMyActorSpawner(actor.GetFaction());
		}
		
		return spawner;
	}

	/// <summary>
	/// Star requirement by level band: level 85 needs 185, levels 100 and above need 220, and
	/// anything below 30 needs 0.
	/// </summary>
	public int GetLevelRequirStar(int level)
	{
		int star = 0;
		if (level >= 110)
		{
			star = 220;
		}
		else if (level >= 100)
		{
			star = 220;
		}
		else if (level >= 90)
		{
			star = 200;
		}
		else if (level >= 81)
		{
			star = 185;
		}
		else if (level >= 70)
		{
			star = 130;
		}
		else if (level >= 60)
		{
			star = 110;
		}
		else if (level >= 50)
		{
			star = 90;
		}
		else if (level >= 40)
		{
			star = 70;
		}
		else if (level >= 30)
		{
			star = 50;
		}

		return star;
	}

	/// <summary>
	/// Only the lock state changes; levels stay as they are, and both actor UI lists are refreshed.
	/// </summary>
	public void UnlockAllSoldiers()
	{
		unlockAllSoldiers = true;
		foreach (ActorInfo info in actorInfoList)
		{
			if (info.itemType == ITEM_TYPE.Soldier)
			{
				info.locked = false;
			}
		}

		MDHelper.GetUIManager().uiControlActorList.UpdateUI();
		MDHelper.GetUIManager().uiControlActorSelect.UpdateUI();
	}

	public void UnlockAllMachines()
	{
		unlockAllMachines = true;
		foreach (ActorInfo info in actorInfoList)
		{
			// Tank_Plus is left out; it is unlocked through BuyTankPlus.
			if (info.itemType == ITEM_TYPE.Machine && info.actorType != ACTOR_TYPE.Tank_Plus)
			{
				info.locked = false;
			}
		}
		
		MDHelper.GetUIManager().uiControlActorList.UpdateUI();
		MDHelper.GetUIManager().uiControlActorSelect.UpdateUI();
	}

	/// <summary>
	/// Handles pooled actors that died at least interval seconds before MDGameManager.timeGame:
	/// with timeGame 100 and interval 30, those dead at 70 or earlier. Local or owned ones are
	/// destroyed and removed from the pool; ones owned elsewhere are only detached and deactivated
	/// and stay pooled.
	/// </summary>
	public void ClearDeadActor(float interval)
	{
		float time = MDGameManager.timeGame - interval;
		IDictionaryEnumerator enumerator = _actorPool.GetEnumerator();
		while (enumerator.MoveNext())
		{
			List<MDActor> list = (List<MDActor>)(enumerator.Value);
			for (int i = list.Count - 1; i >= 0; -- i)
			{
				MDActor actor = list[i];
				if (actor.GetDeadTime() <= time)
				{
					if (actor.photonView == null || actor.photonView.isMine)
					{
						if (_networkSpawn)
						{
							PhotonNetwork.Destroy(actor.gameObject);
						}
						else
						{
							Destroy(actor.gameObject);
						}

						list.RemoveAt(i);
					}
					else
					{
						actor.gameObject.transform.parent = null;
						actor.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the first win of a type grants its bonus points and triggers the achievement check;
	/// later wins change nothing.
	/// </summary>
	public void winActor(ACTOR_TYPE type)
	{
		ActorInfo info = GetActorInfo(type);
		if (info != null)
		{
			if (!info.won)
			{
				info.won = true;
				MDHelper.GetPlayer().AddBonusLevelPoints(info.bonusPoints);
				MDHelper.GetGameCenterManager().CheckBossArchivement(type);
			}
		}
	}

	public bool HasMachineActor()
	{
		bool _has = false;
		foreach (ActorInfo info in actorInfoList)
		{
			if (info.itemType == ITEM_TYPE.Machine && !info.locked && info.level > 0)
			{
				_has = true;
				break;
			}
		}

		return _has;
	}

	/// <summary>
	/// Takes the actor out of its type's pool and the tracked list, attaches it again under its
	/// spawner and tracks it again, heroes at the front.
	/// </summary>
	public void RebornActor(MDActor actor)
	{
		List<MDActor> list = GetActorList(actor.actorProperty.actorType);
		MDActor tmp = list.Find(a => a == actor);
		if (list.Count > 0 && tmp != null)
		{
			list.Remove(actor);
		}

		//如果有先移除
		if (_acotrList.Find(a => a == actor) != null)
		{
			_acotrList.Remove(actor);
		}
		
		MDActorSpawner spanwer = null;
		if (actor.actorProperty.actorType == ACTOR_TYPE.Box)
		{
			spanwer = MDHelper.GetBoxSpawner();
		}
		else
		{
			spanwer = MDHelper.GetMyActorSpawner(actor.GetFaction());
		}
		
		actor.gameObject.SetActive(true);
		actor.transform.parent = spanwer.transform;
		
		spanwer.RebornActor(actor);
		
		// Removing the handlers before adding them keeps exactly one subscription, whether or not
		// the actor was still subscribed.
		actor.DeadEvent -= OnActorDeadEvent;
		actor.DeadFinishEvent -= OnActorDeadFinishEvent;
		actor.DeadEvent += OnActorDeadEvent;
		actor.DeadFinishEvent += OnActorDeadFinishEvent;
		
		if (actor.IsHero())
		{
			_acotrList.Insert(0, actor);
		}
		else
		{
			_acotrList.Add(actor);
		}
	}
}
