/*
 * Holds the table of upgrade items and saves or loads each item's grade as XML. Values per grade
 * grow linearly from a base, and lookup by type returns the first entry of that type.
 */
using UnityEngine;
using System.Xml;

public class MDStrategyItemManager : MonoBehaviour {

	public	enum	StrategyItemType
	{
		None,
		Town,	//增加城墙血量
		Rampage,	//狂暴之源，提高士兵血量和攻击力
		CoolDown,	//冷却时间
		Robot,		//机器人数量
		SoldierLimit,	//士兵数量限制
		MoneyEarn,	//金币
		Robot_Bullet,	//增加士兵子弹
	}

	[System.Serializable]
	public class tagStrategyItemInfo
	{
		public	string	itemName;
		public	StrategyItemType	type;
		public	int	grade;
		public	int	gradeMax;
		public	int	gradeByDaimond;
		public	float	value1Base;
		public	float	value1Add;
		public	float	value2Base;
		public	float	value2Add;
		public	float	MoneyBase;
		public	float	MoneyAdd;
		public	float	DiamondBase;
		public	float	DiamondAdd;
		public	string	value1Name;
		public	string	value2Name;
		public	string	spriteName;
		public	string	desc;
		/// <summary>
		/// Linear in grade, with grade 1 giving the base: value1Base 100 and value1Add 20 give 100
		/// + 20 × (3 − 1) = 140 at grade 3. Grade 0 gives the base minus one step.
		/// </summary>
		public float EvaluateValue1(int g)
		{
			return value1Base + value1Add * (g - 1);
		}
		public float EvaluateValue2(int g)
		{
			return value2Base + value2Add * (g - 1);
		}
		public float EvaluateMoney(int g)
		{
			return MoneyBase + MoneyAdd * (g - 1);
		}
		public float EvaluateDiamond(int g)
		{
			return DiamondBase + DiamondAdd * (g - 1);
		}
		public float GetValue1()
		{
			return EvaluateValue1(grade);
		}
		
		public float GetValue2()
		{
			return EvaluateValue2(grade);
		}

	}
	public tagStrategyItemInfo[] strategyItemInfos;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	//获得物品数据
	public tagStrategyItemInfo GetStrategyItemInfo(StrategyItemType type)
	{
		// Returns null when no entry has the type; Deserialize relies on this to skip unknown
		// items.
		tagStrategyItemInfo info = null;
		foreach (tagStrategyItemInfo strategyInfo in strategyItemInfos)
		{
			if (strategyInfo.type == type)
			{
				info = strategyInfo;
				break;
			}
		}
		return info;
	}
	
	/// <summary>
	/// Writes one StrategyItemInfo element per item with only its type name and grade; every other
	/// field comes from the inspector table.
	/// </summary>
	public void Serialize(XmlDocument xml, XmlNode node)
	{
		foreach (tagStrategyItemInfo info in strategyItemInfos)
		{
			XmlNode child = xml.CreateElement("StrategyItemInfo");
            node.AppendChild(child);

			XmlAttribute attrStrategyType = xml.CreateAttribute("itemType");
			attrStrategyType.Value = info.type.ToString();
			child.Attributes.Append(attrStrategyType);
			
			XmlAttribute attrLevel = xml.CreateAttribute("grade");
			attrLevel.Value = info.grade.ToString();
			child.Attributes.Append(attrLevel);
		}
	}
	/// <summary>
	/// Elements with other names are skipped, and known type names with no table entry are ignored.
	/// Enum.Parse and int.Parse throw on text that is not a member name or an integer, and a
	/// missing attribute makes the indexer return null, which throws on .Value.
	/// </summary>
	public void Deserialize(XmlDocument xml, XmlNode node)
	{
		for (int i = 0; i < node.ChildNodes.Count; i++)
		{
			XmlNode child = node.ChildNodes[i];
			if (child.Name == "StrategyItemInfo")
			{
				string str = child.Attributes["itemType"].Value;
				StrategyItemType type = (StrategyItemType)System.Enum.Parse(typeof(StrategyItemType), str);
				MDStrategyItemManager.tagStrategyItemInfo info = GetStrategyItemInfo(type);
				if (info != null)
				{
					str = child.Attributes["grade"].Value;
					info.grade = int.Parse(str);
				}
			}
		}
	}
}
