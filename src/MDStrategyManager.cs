/*
 * Keeps the table of strategy types with their per-level costs and powers, spawns strategy objects
 * from prefabs, and tracks the spawned MDStrategy components until they are destroyed.
 * CreateStrategy instantiates locally or through PhotonNetwork, sets faction and attack power from
 * the given grade or the stored level, and records the component. MDStrategy.Update later calls
 * DestoryStrategy to remove and destroy it. The class also keeps a list of selected types, saves
 * and loads per-type progress as XML, and unlocks types once the player's star count reaches their
 * threshold.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class MDStrategyManager : MonoBehaviour 
{
	[System.Serializable]
	public class StrategyInfo
	{
		public	MDStrategy.Strategy_Type	strategyType;
		public	string						strategyName;
		public	GameObject					prefab;
		public	bool						locked;
		public	int							unlockStar;
		public	int							level;
		public	int							levelMax;
		public	string						spriteName;
		public	float						cd;
		public	float						buildCostBase;
		public	float						buildCostAdd;
		public	float						moneyBase;
		public	float						moneyAdd;
		public	float						daimondBase;
		public	float						daimondAdd;
		public	float						powerBase;
		public	float						powerAdd;
		public	float						buffTimeBase;
		public	float						buffTimeAdd;
		public	string						description;
		public	int							currentCount;
		public	int							costDiamond;
		public	bool						updateTipDone;

		/// <summary>
		/// All the Evaluate methods are linear, with level 1 giving the base: powerBase 50 and
		/// powerAdd 10 give 50 + 10 × (4 − 1) = 80 at level 4.
		/// </summary>
		public	float	EvaluateMoney(int g)
		{
			return moneyBase + moneyAdd * (g - 1);
		}

		public	float	EvaluateDaimond(int g)
		{
			return daimondBase + daimondAdd * (g - 1);
		}

		public	float	EvaluatePower(int g)
		{
			return powerBase + powerAdd * (g - 1);
		}

		public	float	EvaluateBuffTime(int g)
		{
			return buffTimeBase + buffTimeAdd * (g - 1);
		}

		public	float	EvaluateBuildCost(int g)
		{
			return buildCostBase + buildCostAdd * (g - 1);
		}
		
	}
	public	List<StrategyInfo> stragegyList;

	//战略列表
	List<MDStrategy.Strategy_Type> _selectedStrategy = new List<MDStrategy.Strategy_Type>();
	//战略产生的游戏物体
	List<MDStrategy> _stragegyObjList = new List<MDStrategy>();

	/// <summary>
	/// Never set to true in this class, so CreateStrategy takes the local Instantiate branch.
	/// </summary>
	private	bool	_networkSpawn = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public StrategyInfo GetStrategyInfo(MDStrategy.Strategy_Type type)
	{
		StrategyInfo info = null;
		foreach (StrategyInfo strategyInfo in stragegyList)
		{
			if (strategyInfo.strategyType == type)
			{
				info = strategyInfo;
				break;
			}
		}
		return info;
	}

	/// <summary>
	/// Uses the first table entry of the type; with no entry it returns null and spawns nothing. A
	/// grade of -1 means the entry's stored level is used for power and buff time.
	/// </summary>
	public	MDStrategy	CreateStrategy(MDStrategy.Strategy_Type strategyType, 
		FACTION faction, Vector3 pos, Vector3 direction, int grade)
	{
		MDStrategy strategy = null;
		foreach (StrategyInfo info in stragegyList)
		{
			if (info.strategyType == strategyType)
			{
				MDStrategy mdStrategy = info.prefab.GetComponent<MDStrategy>();
				
				// The rotation turns the prefab's -X facing onto direction. It is passed only as
				// network instantiation data, and both branches spawn with identity rotation.
				Vector3 dirSource = new Vector3(-1f, 0f, 0f);
				Quaternion rotate = Quaternion.FromToRotation(dirSource, direction);
				GameObject obj = null;
				if (_networkSpawn)
				{
					object[] data = new object[2];
					data[0] = rotate;
					data[1] = faction;
					string name = "Prefabs/" + info.prefab.name;
					obj = PhotonNetwork.Instantiate(name, pos, Quaternion.identity, 0, data);
				}
				else
				{
					obj = (GameObject)Instantiate(info.prefab, pos, Quaternion.identity);
				}
				obj.SetActive(true);
				obj.transform.parent = this.transform;
				MDActor actor = obj.GetComponent<MDActor>();
				actor.SetFaction(faction);
				//computer attack power
				if (grade == -1)
				{
					actor.actorProperty.attackPower = info.EvaluatePower(info.level);
				}
				else
				{
					actor.actorProperty.attackPower = info.EvaluatePower(grade);
				}
				
				// The prefab may carry several MDStrategy components, and the one whose
				// strategyType matches is returned; a matching one must exist, because the buff
				// step reads strategy.skill.
				MDStrategy[] allStrat = obj.GetComponents<MDStrategy>();
				foreach (MDStrategy strat in allStrat)
				{
					if (strat.strategyType == strategyType)
					{
						strategy = strat;
						break;
					}
				}
                //附加状态的时间
                if (info.buffTimeBase != 0)
                {
                    if (grade == -1)
                    {
                        strategy.skill.damageObject.attachBuff.buffInfo.duration = info.EvaluateBuffTime(info.level);
                    }
                    else
                    {
                        strategy.skill.damageObject.attachBuff.buffInfo.duration = info.EvaluateBuffTime(grade);
                    }
                }
				_stragegyObjList.Add(strategy);
				break;
			}
		}
		return strategy;
	}

	/// <summary>
	/// Keeps each type at most once, so selecting a type already present or deselecting an absent
	/// one changes nothing.
	/// </summary>
	public void SelectStrategy(MDStrategy.Strategy_Type type, bool selected)
	{
		bool contain = false;
		foreach (MDStrategy.Strategy_Type strategy in _selectedStrategy)
		{
			if (strategy == type)
			{
				contain = true;
				break;
			}
		}
		
		if (!selected && contain)
		{
			_selectedStrategy.Remove(type);
		}
		if (selected && !contain)
		{
			_selectedStrategy.Add(type);
		}
	}
	/// <summary>
	/// Returns the live list, so changes made by the caller alter the selection.
	/// </summary>
	public	List<MDStrategy.Strategy_Type> GetSelectedStrategyList()
	{
		return _selectedStrategy;
	}
	
	/// <summary>
	/// Saves only progress fields: lock state, level, tip flag and count. Costs and prefabs come
	/// from the inspector table.
	/// </summary>
	public void Serialize(XmlDocument xml, XmlNode node)
	{
		foreach (StrategyInfo info in stragegyList)
		{
			XmlNode child = xml.CreateElement("StrategyInfo");
			node.AppendChild(child);
			
			XmlAttribute attrStrategyType = xml.CreateAttribute("strategyType");
			attrStrategyType.Value = info.strategyType.ToString();
			child.Attributes.Append(attrStrategyType);
			
			XmlAttribute attrLocked = xml.CreateAttribute("locked");
			attrLocked.Value = info.locked.ToString();
			child.Attributes.Append(attrLocked);
			
			XmlAttribute attrLevel = xml.CreateAttribute("level");
			attrLevel.Value = info.level.ToString();
			child.Attributes.Append(attrLevel);
			
			XmlAttribute attrUpdated = xml.CreateAttribute("updateTipDone");
			attrUpdated.Value = info.updateTipDone.ToString();
			child.Attributes.Append(attrUpdated);

			XmlAttribute attrCount = xml.CreateAttribute("currentCount");
			attrCount.Value = info.currentCount.ToString();
			child.Attributes.Append(attrCount);

		}
	}
	/// <summary>
	/// strategyType is required, but each other attribute is optional and only overwrites its field
	/// when present, so a save lacking one keeps the table value.
	/// </summary>
	public void Deserialize(XmlDocument xml, XmlNode node)
	{
		for (int i = 0; i < node.ChildNodes.Count; i++)
		{
			XmlNode child = node.ChildNodes[i];
			if (child.Name == "StrategyInfo")
			{
				string str = child.Attributes["strategyType"].Value;
				MDStrategy.Strategy_Type type = (MDStrategy.Strategy_Type)System.Enum.Parse(typeof(MDStrategy.Strategy_Type), str);
				StrategyInfo info = GetStrategyInfo(type);
				if (info != null)
				{
					if (child.Attributes.GetNamedItem("level") != null)
					{
						str = child.Attributes["level"].Value;
						info.level = int.Parse(str);
					}
					if (child.Attributes.GetNamedItem("locked") != null)
					{
						str = child.Attributes["locked"].Value;
						info.locked = bool.Parse(str);
					}
					if (child.Attributes.GetNamedItem("updateTipDone") != null)
					{
						str = child.Attributes["updateTipDone"].Value;
						info.updateTipDone = bool.Parse(str);
					}
					if (child.Attributes.GetNamedItem("currentCount") != null)
					{
						str = child.Attributes["currentCount"].Value;
						info.currentCount = int.Parse(str);
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes only the first matching entry, then destroys the whole GameObject whether or not the
	/// component was tracked.
	/// </summary>
	public	void	DestoryStrategy(MDStrategy strategy)
	{
		for (int i = _stragegyObjList.Count - 1; i >= 0; i--)
		{
			if (_stragegyObjList[i] == strategy)
			{
				_stragegyObjList.RemoveAt(i);
				break;
			}
		}
		Destroy(strategy.gameObject);
	}

	/// <summary>
	/// Unlocks each locked type whose unlockStar is at most the player's stars, starts it at level
	/// 1 with count 2, and returns the newly unlocked types; types already unlocked are not reset.
	/// With 12 stars, a type needing 10 unlocks and a type needing 15 stays locked.
	/// </summary>
	public	List<MDStrategy.Strategy_Type>	CheckAndUnlock()
	{
		List<MDStrategy.Strategy_Type> lstNew = new List<MDStrategy.Strategy_Type>();
		int star = MDHelper.GetPlayer().Stars;
		foreach (StrategyInfo info in stragegyList)
		{
			if (info.locked && info.unlockStar <= star)
			{
				info.locked = false;
				info.level = 1;
				info.currentCount = 2;
				lstNew.Add(info.strategyType);
                // Sets the player's strategy unlock flag for each newly unlocked type; when
                // nothing unlocks, the flag is left untouched.
                MDHelper.GetPlayer().SetUnlockUpdateFlag(ITEM_TYPE.Strategy, true);
			}
		}

		return lstNew;
	}

	public	void	Clear()
	{
		for (int i = _stragegyObjList.Count - 1; i >= 0; i--)
		{
			// Destroys the GameObjects that carry the MDStrategy components.
			Destroy(_stragegyObjList[i].gameObject);
		}
		// The list is cleared after the loop, because Destroy takes effect later in the frame and
		// the entries would otherwise refer to destroyed objects.
		_stragegyObjList.Clear();
	}
}
