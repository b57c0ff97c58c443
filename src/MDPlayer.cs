/*
 * Holds one player's saved progress for a Unity game: currencies, stars, honor, lives that refill
 * over time, robot bullets, and the chosen weapon and item loadout. The actor, weapon, strategy
 * and strategy-item purchase methods share one flow. Each checks lock state, star requirement and
 * price, pays through the clamping currency properties, and on a shortfall opens a confirm box
 * that can lead to the shop window. The currency and life setters clamp first and then raise their
 * change events. Serialize and Deserialize carry this state through XML attributes and the
 * PlayerPrefs store, and a once-per-second coroutine advances life regeneration.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

public class MDPlayer : MonoBehaviour {
	/// <summary>
	/// Shared cap for both the bonus-level points and the lotto points; the CanShow checks compare
	/// against it.
	/// </summary>
	public static int BONUS_LEVEL_POINTS_MAX = 100;
	public static int ROBOT_BULLET_MAX = 100000;
	public static int Actor_Grade_Max = 110;

	/// <summary>
	/// One loadout entry. Actor entries use actorType, and strategy entries use strategyType with
	/// itemType set to Strategy.
	/// </summary>
	public class tagItemInfo {
		public ITEM_TYPE itemType;
		public MDStrategy.Strategy_Type strategyType;
		public ACTOR_TYPE actorType = ACTOR_TYPE.None;
	};

	[System.Serializable]
	public class tagArmyCount {
		public int count;
		public int moneyRemind;
		public int diamondRemind;
	};
	
	public delegate void StarChangedDelegate(int stars);
	public event StarChangedDelegate StarChangedEvent;
	
	public tagArmyCount[] armyCountInfo;
		
	int _vsWinCount = 0;
	int _vsPlayCount = 0;
	
	public delegate void MoneyChangedDelegate (int money);	
	public event MoneyChangedDelegate MoneyChangedEvent;
	
	/// <summary>
	/// Raw backing fields. Deserialize writes some of them directly, which skips the property
	/// clamps and events.
	/// </summary>
	public int stars = 0;
	public int money = 0;
	public int diamonds = 0;
	public int honors = 0;
	public int lifes = 0;
	/// <summary>
	/// Seconds needed to refill one life. DoUpdateLife and GetLifePercent divide elapsed time by
	/// it, and a value of zero or less stops refilling.
	/// </summary>
	public float lifesDuration = 0;
	
	/// <summary>
	/// Upper bound for lifes. Deserialize only ever sets it to 5 or 10.
	/// </summary>
	public int lifeMax;
	int _lifeBonus = 0;
	
	public int maxItemCount;
	public int maxArmyCount;
	
	/// <summary>
	/// The selected loadout. Its size is limited to maxItemCount only when the Select methods add
	/// entries.
	/// </summary>
	List<tagItemInfo> _selectedItemInfo = new List<tagItemInfo>();
	MDWeapon.WEAPON_TYPE _weaponType;
	
	public int robotBulletCount = 0;
	public int rebornStoneCount = 0;
	
	public bool vsPlayEnable = false;
	
	public int shareDiamondReward;
	
	void Awake() {
		_weaponType = MDWeapon.WEAPON_TYPE.Gun;
	}
	
	public int vsWinCount {
		get { return _vsWinCount; }
	}
	
	public int vsPlayCount {
		get { return _vsPlayCount; }
	}
	
	public int Money {
		get { return money; }
		// Clamps to 0..99999999 before notifying listeners. For example, Money -= 500 with 300
		// stored leaves 0, and MoneyChangedEvent receives 0.
		set {
			money = value;
			if(money < 0)
				money = 0;
			else if(money > 99999999)
				money = 99999999;
			
			if(MoneyChangedEvent != null)
				MoneyChangedEvent(money);
		}
	}
	
	public int Stars {
		get { return stars; }
		// Stars is not clamped; every assignment fires StarChangedEvent, even when the value does
		// not change.
		set {
			stars = value;
			if(StarChangedEvent != null)
				StarChangedEvent(stars);
		}
	}
	
	public delegate void DiamondChangedDelegate (int diamonds);	
	public event DiamondChangedDelegate DiamondChangedEvent;
	public event DiamondChangedDelegate HonorChangedEvent;
	public event DiamondChangedDelegate LifeChangedEvent;
	
	public event PercentChangedDelegate LifePerncentChangeEvent;	
	public delegate void PercentChangedDelegate(float percent,float totalTime);
	
	public int Diamonds {
		get { return diamonds; }
		// Same pattern as Money, but the upper bound is 9999999.
		set {
			diamonds = value;
			if(diamonds < 0)
				diamonds = 0;
			else if(diamonds > 9999999)
				diamonds = 9999999;			
			
			if(DiamondChangedEvent != null)
				DiamondChangedEvent(diamonds);
		}
	}
	
	public int Honors {
		get { return honors; }
		set {
			honors = value;
			
			if(honors < 0)
				honors = 0;
			else if(honors > 99999999)
				honors = 99999999;
			
			if(HonorChangedEvent != null)
				HonorChangedEvent(honors);
		}
	}
	
	public int Lifes {
		get { return lifes; }
		// A negative value means unlimited lives: it is stored as -1, UseLife then succeeds
		// without spending, and regeneration stops. A value above lifeMax is capped and also ends
		// regeneration. The UpdateLife call starts nothing here, because _usingLife has just been
		// cleared.
		set {
			lifes = value;
			if(lifes < 0) {
				lifes = -1;
				if(_usingLife)
				{
					_usingLife = false;
					UpdateLife();
				}
			}
			else if(lifes > lifeMax) 
			{
				lifes = lifeMax;
				_usingLife = false;
				UpdateLife();
			}
			
			if(LifeChangedEvent != null)
				LifeChangedEvent(lifes);
		}
	}
	
	public int RebornStoneCount {
		get { return rebornStoneCount; }
		set { rebornStoneCount = value; }
	}
	
	/// <summary>
	/// Start of the partial life now refilling. DoUpdateLife moves it forward by lifesDuration for
	/// each life it grants, which keeps leftover seconds for the next life.
	/// </summary>
	DateTime _lifeStartDateTime = DateTime.Now;
	DateTime _lifeUpdateDateTime = DateTime.Now;
	/// <summary>
	/// True while lives are refilling; the UpdateLifePercent coroutine loops only while this holds.
	/// </summary>
	bool _usingLife = false;
		
	void Start () {
		if(MDHelper.IsActorDebugMode())
        {
		}
	}
	
	void Update () {
	}
	
	public bool CheckAndUnlockTankPlus()
	{
		bool b = false;
		return false;
	}
	
	/// <summary>
	/// Unlocks, at level 1, every locked actor that is not a purchase item, is flagged won, and has
	/// a nonzero star requirement within the star count of MDHelper.GetPlayer(). Returns the
	/// unlocked types so callers can announce them.
	/// </summary>
	public List<ACTOR_TYPE> CheckAndUnlockActor()
	{
		List<ACTOR_TYPE> list = new List<ACTOR_TYPE>();
		MDActorInfoManager actorInfoManager = MDHelper.GetActorInfoManager();
		int playerStar = MDHelper.GetPlayer().Stars;
		
		foreach(MDActorInfoManager.ActorInfo actorInfo in 
			actorInfoManager.actorInfoList) {
			
			if(actorInfo.locked 
				&& actorInfo.unlockRemandStar <= playerStar 
				&& actorInfo.unlockRemandStar != 0 
				&& !actorInfo.needBuy
				&& actorInfo.locked
				&& actorInfo.won)
			{
				actorInfo.locked = false;
				actorInfo.level = 1;
				
				list.Add(actorInfo.actorType);
				
				// Raises the shop "updated" flag for the actor's item category so the matching UI
				// tab can flag new content.
				ITEM_TYPE itemType = actorInfo.GetPrefab().GetComponent<MDActorProperty>().itemType;
				
				SetUnlockUpdateFlag(itemType, true);
				// The tank also raises shop_update and refreshes the player info panel right away.
				if(actorInfo.actorType == ACTOR_TYPE.Tank)
				{
					PreviewLabs.PlayerPrefs.SetBool("shop_update", true);
					MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
				}
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// Weapon and Strategy items share the single skill_update flag; other item types set no flag.
	/// </summary>
	public void SetUnlockUpdateFlag(ITEM_TYPE itemType, bool b)
	{
		if(itemType == ITEM_TYPE.Soldier)
			PreviewLabs.PlayerPrefs.SetBool("soldier_update", b);
		else if(itemType == ITEM_TYPE.Machine)
			PreviewLabs.PlayerPrefs.SetBool("machine_update", b);
		else if(itemType == ITEM_TYPE.Waepon || itemType == ITEM_TYPE.Strategy)
			PreviewLabs.PlayerPrefs.SetBool("skill_update", b);
	}
	
	public void SetUnlockLevelFlag(string levelBigName)
	{
		PreviewLabs.PlayerPrefs.SetString("levelbig_unlock_index", levelBigName);
	}
	
	/// <summary>
	/// Returns true only when diamonds or money were actually spent. Every failing branch shows a
	/// message or a confirm box and returns false.
	/// </summary>
	public bool UpdateActor(ACTOR_TYPE type, bool useDaimond)
	{
		bool b = false;
		MDActorInfoManager actorInfoManager = MDHelper.GetActorInfoManager();
		MDActorInfoManager.ActorInfo info = actorInfoManager.GetActorInfo(type);
		MDActorProperty actorProperty = info.GetPrefab().GetComponent<MDActorProperty>();
		
		// A locked actor is always unlocked with diamonds, whatever useDaimond says, and starts at
		// level 1.
		if(info.locked)
		{			
			if(info.unlockRemandDiamond <= Diamonds)
			{
				info.level = 1;
				info.locked = false;
				
				Diamonds -= info.unlockRemandDiamond;
				
				MDMTAHelper.MTAExchangePay(info.unlockRemandDiamond, "Unlock_Actor");				
				b = true;
				
				ITEM_TYPE itemType = info.GetPrefab().GetComponent<MDActorProperty>().itemType;
			}
			else
			{
				MDHelper.GetUIManager().ShowComfirmBoxLocalize(
					"Unlock Actor", "Upgrade_Need_Diamond_Tip",
					OnUpgrateShopComfirm);
			}
		}
		else if(info.level >= 0 && info.level < Actor_Grade_Max)
		{
			int requireStar = actorInfoManager.GetLevelRequirStar(info.level + 1);
			if(requireStar > Stars)
			{
				string str = MDHelper.LoadString("Upgrade_Actor_Star_Tip");
				MDHelper.GetUIManager().ShowMessageBox(MDHelper.LoadString("Upgrade Actor"),
					string.Format(str, requireStar, (info.level + 1)));
			}
			else if(useDaimond)
			{
				int daimondCost = actorProperty.EvaluateUpgradeDiamondCost(info.level);
				if(daimondCost <= Diamonds)
				{
					Diamonds -= daimondCost;
					info.level ++;
					
					MDMTAHelper.MTAExchangePay(daimondCost, "Upgrade_Actor");					
					
					b = true;
				}
				else
				{
					MDHelper.GetUIManager().ShowComfirmBoxLocalize(
						"Upgrade Actor", "Upgrade_Need_Diamond_Tip",
						OnUpgrateShopComfirm);
				}
			}
			else
			{
				int cost = actorProperty.EvaluateUpgradeCost(info.level);
				if(cost <= money)
				{					
					Money -= cost;
					info.level ++;
					
					b = true;
				}
				else
				{
					MDHelper.GetUIManager().ShowComfirmBoxLocalize(
						"Upgrade Actor", "Upgrade_Need_Coin_Tip",
						OnUpgrateShopComfirm);
				}
			}
		}
		else if(info.level >= Actor_Grade_Max)
		{
			MDHelper.GetUIManager().ShowMessageBoxLocalize(
				"Upgrade Actor", "Upgrade_Full_Tip");
		}
		
		return b;
	}
	
	/// <summary>
	/// Same unlock, star and price flow as UpdateActor, but both unlocking and upgrading can use
	/// either currency. The grade cap is the length of upgradeInfo, and prices are evaluated at
	/// grade + 1.
	/// </summary>
	public bool UpgradeWeapon(MDWeapon.WEAPON_TYPE type, bool useDaimond)
	{
		bool b = false;	
		
		MDWeapon.tagWeaponInfo weaponInfo = MDHelper.GetWeaponManager().GetWeaponInfo(type);		
		// An unknown weapon type falls through and returns false with no message.
		if(weaponInfo != null)
		{			
			if(weaponInfo.locked)
			{
				if(useDaimond)
				{
					if(weaponInfo.unlockDaimond <= Diamonds)
					{
						weaponInfo.locked = false;
						weaponInfo.grade = 1;
						
						Diamonds -= (int)weaponInfo.unlockDaimond;	
						MDMTAHelper.MTAExchangePay((int)weaponInfo.unlockDaimond, "Unlock_Weapon");
						b = true;
					}
					else
					{
						MDHelper.GetUIManager().ShowComfirmBoxLocalize(
							"Unlock Weapon", "Upgrade_Need_Diamond_Tip",
						OnUpgrateShopComfirm);
					}
				}
				else 
				{
					if(weaponInfo.unlockMoney <= Money)
					{
						weaponInfo.locked = false;
						weaponInfo.grade = 1;			
				        
						Money -= (int)weaponInfo.unlockMoney;
						b = true;
					}
					else
					{
						MDHelper.GetUIManager().ShowComfirmBoxLocalize(
							"Unlock Weapon", "Upgrade_Need_Coin_Tip",
						OnUpgrateShopComfirm);
					}
				}
			}
			else if(weaponInfo.grade < weaponInfo.upgradeInfo.Length)
			{
				int sr = MDHelper.GetWeaponManager().GetGradeRequirStar(
					weaponInfo.weaponType, weaponInfo.grade + 1);
				if(sr > Stars)
				{
					string str = MDHelper.LoadString("Upgrade_Weapon_Star_Tip");
					MDHelper.GetUIManager().ShowMessageBox(MDHelper.LoadString("Upgrade Weapon"),
						string.Format(str, sr, (weaponInfo.grade + 1)));
				}
				else if(useDaimond)
				{			
					// Float prices are compared as floats but paid after an int cast that drops
					// the fraction. For example, 12.7 needs at least 13 diamonds, since Diamonds
					// is an int, and takes 12.
					float daimond = weaponInfo.EvaluateDaimond(weaponInfo.grade + 1);
					if(daimond <= Diamonds)
					{
						weaponInfo.grade ++;
						
						Diamonds -= (int)daimond;
						
						MDMTAHelper.MTAExchangePay((int)daimond, "Upgrade_Weapon");
						
						b = true;
					}
					else
					{
						MDHelper.GetUIManager().ShowComfirmBoxLocalize(
							"Upgrade Weapon", "Upgrade_Need_Diamond_Tip",
						OnUpgrateShopComfirm);
					}
				}
				else 
				{
					float cost = weaponInfo.EvaluateMoney(weaponInfo.grade + 1);
					if(cost <= Money)
					{
						weaponInfo.grade ++;						
						Money -= (int)cost;
						
						b = true;
					}
					else
					{
						MDHelper.GetUIManager().ShowComfirmBoxLocalize(
							"Upgrade Weapon", "Upgrade_Need_Coin_Tip",
						OnUpgrateShopComfirm);
					}
				}
			}
			else if(weaponInfo.grade >= weaponInfo.upgradeInfo.Length)
			{
				MDHelper.GetUIManager().ShowMessageBoxLocalize(
					"Upgrade Weapon", "Upgrade_Full_Tip");
			}
		}
		
		return b;
	}
	
	/// <summary>
	/// Strategies have no separate unlock step or star requirement: the first bought level also
	/// unlocks them.
	/// </summary>
	public bool UpgradeStrategy(MDStrategy.Strategy_Type type, bool useDaimond)
	{
		bool b = false;
		
		MDStrategyManager.StrategyInfo strategyInfo = MDHelper.GetStrategyManager().GetStrategyInfo(type);
		if(strategyInfo != null) {			
			if(strategyInfo.level < strategyInfo.levelMax) {
				if(useDaimond) {
					float daimond = strategyInfo.EvaluateDaimond(strategyInfo.level + 1);
					if(daimond <= Diamonds) {						
						strategyInfo.level ++;						
						Diamonds -= (int)daimond;
						
						MDMTAHelper.MTAExchangePay((int)daimond, "Upgrade_Strategy");
						
						// A strategy unlocked this way starts with a current count of 2.
						if(strategyInfo.locked)
						{
							strategyInfo.locked = false;
							strategyInfo.currentCount = 2;
						}
						b = true;
					} else {
						MDHelper.GetUIManager().ShowComfirmBoxLocalize(
							"Upgrade Skill", "Upgrade_Need_Diamond_Tip",
							OnUpgrateShopComfirm);
					}
				} else {
					float cost = strategyInfo.EvaluateMoney(strategyInfo.level + 1);
					if(cost <= Money) {
						strategyInfo.level ++;			
						Money -= (int)cost;
						
						if(strategyInfo.locked)
						{
							strategyInfo.locked = false;
							strategyInfo.currentCount = 2;
						}
						
						b = true;
					} else {
						MDHelper.GetUIManager().ShowComfirmBoxLocalize(
							"Upgrade Skill", "Upgrade_Need_Coin_Tip",
							OnUpgrateShopComfirm);
					}
				}
			} else if(strategyInfo.level >= strategyInfo.levelMax) {
				MDHelper.GetUIManager().ShowMessageBoxLocalize(
					"Upgrade Skill", "Upgrade_Full_Tip");
			}
		}
		
		return b;
	}
	
	/// <summary>
	/// Strategy items have only a grade up to gradeMax; there is no lock or star check, and prices
	/// are evaluated at grade + 1.
	/// </summary>
	public bool UpgradeStrategyItem(MDStrategyItemManager.StrategyItemType type, bool useDaimond)
	{
		bool b = false;
		MDStrategyItemManager.tagStrategyItemInfo  strategyItemInfo = 
			MDHelper.GetStrategyItemManager().GetStrategyItemInfo(type);
		
		if(strategyItemInfo != null) {			
			if(strategyItemInfo.grade < strategyItemInfo.gradeMax) {
				if(useDaimond) {
					float daimond = strategyItemInfo.EvaluateDiamond(strategyItemInfo.grade + 1);
					if(daimond <= Diamonds) {						
						strategyItemInfo.grade ++;						
						Diamonds -= (int)daimond;
						
						MDMTAHelper.MTAExchangePay((int)daimond, "Upgrade_StrategyItem");
						
						b = true;
					} else {
						MDHelper.GetUIManager().ShowComfirmBoxLocalize(
							"Upgrade Strategy", "Upgrade_Need_Diamond_Tip",
							OnUpgrateShopComfirm);
					}
				} else {
					float cost = strategyItemInfo.EvaluateMoney(strategyItemInfo.grade + 1);
					if(cost <= Money) {
						strategyItemInfo.grade ++;			
						Money -= (int)cost;
						
						b = true;
					} else {
						MDHelper.GetUIManager().ShowComfirmBoxLocalize(
							"Upgrade Strategy", "Upgrade_Need_Coin_Tip",
							OnUpgrateShopComfirm);
					}
				}
			} else if(strategyItemInfo.grade >= strategyItemInfo.gradeMax) {
				MDHelper.GetUIManager().ShowMessageBoxLocalize(
					"Upgrade Strategy", "Upgrade_Full_Tip");
			}
		}
		
		return b;
	}
	
	/// <summary>
	/// Buys one batch of robot bullets at the grade-1 diamond price and adds the grade-1
	/// EvaluateValue1 amount, capped at ROBOT_BULLET_MAX. A shortfall returns false without any UI.
	/// </summary>
	public bool BuyRobotBullet()
	{
		bool b = false;
		
		MDStrategyItemManager.tagStrategyItemInfo strategyItemInfo = 
			MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.Robot_Bullet);
		
		int daimond = (int)strategyItemInfo.EvaluateDiamond(1);
		if(daimond <= Diamonds) {						
			robotBulletCount += (int)strategyItemInfo.EvaluateValue1(1);			
			Diamonds -= daimond;

			if(robotBulletCount > ROBOT_BULLET_MAX) {
				robotBulletCount = ROBOT_BULLET_MAX;
			}
			
			b = true;
		}
		
		return b;
	}
	
	public bool BuyAvator(string heroType, string avator)
	{
		bool b = false;
		MDActorAvator.tagAvatorInfo info = MDHelper.GetHeroAvatorInfo(heroType, avator);
		// Buys only when the avatar exists, is still locked, and its price fits the diamond
		// balance; the purchase is tracked under the avatar's name.
		if(info != null && info.locked && info.costDiamand <= diamonds)
		{
			Diamonds -= info.costDiamand;
			info.locked = false;
			MDMTAHelper.MTAExchangePay(info.costDiamand, info.avatorName);
			b = true;
		}
		else
		{
		}
		return b;
	}
	
	public void SelectWeapon(MDWeapon.WEAPON_TYPE type)
	{
		_weaponType = type;
	}
	
	public MDWeapon.WEAPON_TYPE GetWeaponType()
	{
		return _weaponType;
	}
	
	public List<tagItemInfo> GetSelectedItemInfo() {
		return _selectedItemInfo;
	}
	
	/// <summary>
	/// Adds an actor only when selected is true and the loadout has room, ignoring one already
	/// present. Any other call, including a select on a full loadout, removes the first entry with
	/// that actor type.
	/// </summary>
	public void SelectActor(ITEM_TYPE itemType, ACTOR_TYPE actorType, bool selected) {	
		if(selected && _selectedItemInfo.Count < maxItemCount) {
			bool exist = false;
			foreach(tagItemInfo ii in _selectedItemInfo) {
				if(ii.actorType == actorType) {
					exist = true;
					break;
				}
			}
			
			if(!exist) {
				tagItemInfo info = new tagItemInfo();
				info.itemType = itemType;
				info.actorType = actorType;			
				_selectedItemInfo.Add(info);
			}
		} else {
			foreach(tagItemInfo ii in _selectedItemInfo) {
				if(ii.actorType == actorType) {
					// Removing inside foreach is valid only because the loop breaks at once.
					_selectedItemInfo.Remove(ii);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Same add and remove rules as SelectActor, but entries match on strategy type together with
	/// the Strategy item type.
	/// </summary>
	public void SelectStrategy(MDStrategy.Strategy_Type type, bool selected) {
		if(selected & _selectedItemInfo.Count < maxItemCount) {
			bool exist = false;
			foreach(tagItemInfo ii in _selectedItemInfo) {
				if((ii.strategyType == type)
					&& ii.itemType == ITEM_TYPE.Strategy) {
					exist = true;
					break;
				}
			}
			
			if(!exist) {
				tagItemInfo info = new tagItemInfo();
				info.itemType = ITEM_TYPE.Strategy;
				info.strategyType = type;			
				_selectedItemInfo.Add(info);
			}		
		} else {
			foreach(tagItemInfo ii in _selectedItemInfo) {
				if((ii.strategyType == type)
					&& ii.itemType == ITEM_TYPE.Strategy) {
					_selectedItemInfo.Remove(ii);
					break;
				}
			}
		}
	}
	
	public void RemoveItem(int index) {
		if(index >= 0 && index < _selectedItemInfo.Count) {
			_selectedItemInfo.RemoveAt(index);
		}
	}
	
	/// <summary>
	/// Writes the scalar state as attributes on node, then an ItemInfos child listing the loadout,
	/// then a PlayerPrefs child holding the prefs store.
	/// </summary>
	public void Serialize(XmlDocument xml, XmlNode node) {		
		XmlAttribute at = xml.CreateAttribute("weapon_type");
		at.Value = _weaponType.ToString();
		node.Attributes.Append(at);

		at = xml.CreateAttribute("max_item_count");
		at.Value = maxItemCount.ToString();
		node.Attributes.Append(at);
		
		at = xml.CreateAttribute("money");
		at.Value = money.ToString();
		node.Attributes.Append(at);
		
		at = xml.CreateAttribute("diamond");
		at.Value = diamonds.ToString();
		node.Attributes.Append(at);		

		at = xml.CreateAttribute("honor");
		at.Value = honors.ToString();
		node.Attributes.Append(at);		
		
		at = xml.CreateAttribute("stars");
		at.Value = stars.ToString();
		node.Attributes.Append(at);
		
		at = xml.CreateAttribute("robotBulletCount");
		at.Value = robotBulletCount.ToString();
		node.Attributes.Append(at);
		
		at = xml.CreateAttribute("vsPlayEnable");
		at.Value = vsPlayEnable.ToString();
		node.Attributes.Append(at);
		
		at = xml.CreateAttribute("vsWinCount");
		at.Value = _vsWinCount.ToString();
		node.Attributes.Append(at);
		
		at = xml.CreateAttribute("vsPlayCount");
		at.Value = _vsPlayCount.ToString();
		node.Attributes.Append(at);
		
		at = xml.CreateAttribute("rebornStoneCount");
		at.Value = rebornStoneCount.ToString();
		node.Attributes.Append(at);
		
		at = xml.CreateAttribute("lifeMax");
		at.Value = lifeMax.ToString();
		node.Attributes.Append(at);
		
		at = xml.CreateAttribute("lifes");
		at.Value = lifes.ToString();
		node.Attributes.Append(at);

		// The refill timestamp is written only while lives are refilling or below max. Deserialize
		// reads it only in that same case.
		if(_usingLife || (lifes >= 0 && lifes < lifeMax))
		{
			at = xml.CreateAttribute("lifeUpdateDateTime");
			at.Value = _lifeUpdateDateTime.ToString();
			node.Attributes.Append(at);
		}
						
		XmlNode n = xml.CreateElement("ItemInfos");
		node.AppendChild(n);
		foreach(tagItemInfo ii in _selectedItemInfo) {
			XmlNode n2 = xml.CreateElement("ItemInfo");
			n.AppendChild(n2);
			
			at = xml.CreateAttribute("item_type");
			at.Value = ii.itemType.ToString();
			n2.Attributes.Append(at);
			
			at = xml.CreateAttribute("actor_type");
			at.Value = ii.actorType.ToString();
			n2.Attributes.Append(at);
			
			at = xml.CreateAttribute("strategy_type");
			at.Value = ii.strategyType.ToString();
			n2.Attributes.Append(at);
		}		

		XmlNode nPlayerPrefs = xml.CreateElement("PlayerPrefs");
		node.AppendChild(nPlayerPrefs);

		PreviewLabs.PlayerPrefs.Serialize(xml, nPlayerPrefs);
	}
	
	/// <summary>
	/// Reads what Serialize writes. A missing or empty attribute leaves the current value in place.
	/// Money, diamonds and stars go straight into fields without clamping or events. Lifes is set
	/// through its property, so LifeChangedEvent fires.
	/// </summary>
	public void Deserialize(XmlDocument xml, XmlNode node) {
		string s;		
		XmlAttribute at = node.Attributes["weapon_type"];
		if(at != null) {
			s = at.Value;
			_weaponType = (MDWeapon.WEAPON_TYPE)Enum.Parse(typeof(MDWeapon.WEAPON_TYPE), s);
		}		
		
		at = node.Attributes["max_item_count"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				maxItemCount = int.Parse(s);				
			}
		}
		
		at = node.Attributes["money"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				money = int.Parse(s);
			}
		}
		
		at = node.Attributes["diamond"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				diamonds = int.Parse(s);				
			}
		}
		
		at = node.Attributes["honor"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				honors = int.Parse(s);
				if(honors < 0)
				honors = 0;
			}
		}
		
		at = node.Attributes["stars"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				stars = int.Parse(s);				
			}
		}		
		
		at = node.Attributes["robotBulletCount"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				robotBulletCount = int.Parse(s);		
				robotBulletCount = Mathf.Min(robotBulletCount, ROBOT_BULLET_MAX);
				robotBulletCount = Mathf.Max(robotBulletCount, 0);
			}
		}
		
		at = node.Attributes["vsPlayEnable"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				vsPlayEnable = bool.Parse(s);		
			}
		}
		
		at = node.Attributes["vsWinCount"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				_vsWinCount = int.Parse(s);		
				_vsWinCount = Mathf.Max(_vsWinCount, 0);
			}
		}
		
		at = node.Attributes["vsPlayCount"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				_vsPlayCount = int.Parse(s);		
				_vsPlayCount = Mathf.Max(_vsPlayCount, 0);
			}
		}
		
		at = node.Attributes["rebornStoneCount"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				rebornStoneCount = int.Parse(s);		
				rebornStoneCount = Mathf.Max(rebornStoneCount, 0);
			}
		}
		
		// Must be read before lifes, which is capped to lifeMax. A stored 5 gives 5, and any other
		// non-negative value gives 10.
		at = node.Attributes["lifeMax"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				int max = int.Parse(s);
				if(max < 0)
					max = -1;
				else if(max == 5)
					lifeMax = 5;
				else
					lifeMax = 10;				
			}
		}
		
		at = node.Attributes["lifes"];
		if(at != null) {
			s = at.Value;
			if(!string.IsNullOrEmpty(s)) {
				int n = int.Parse(s);				
				// Any negative saved value is normalized to -1, the unlimited state.
				if(n < 0)
					n = -1;
				Lifes = Mathf.Min(n, lifeMax);
			}
		}
		
		// A partly filled life bar restarts regeneration. A saved timestamp counts the time spent
		// offline, and without one the count restarts from now.
		if(lifes >= 0 && lifes < lifeMax)
		{
			_usingLife = true;
			_lifeUpdateDateTime = DateTime.Now;
			
			at = node.Attributes["lifeUpdateDateTime"];
			if(at != null) {
				s = at.Value;
				if(!string.IsNullOrEmpty(s)) {
					try
					{
						// DateTime.Parse uses the current culture, like the DateTime.ToString in
						// Serialize. A failed parse is swallowed and keeps DateTime.Now.
						_lifeUpdateDateTime = DateTime.Parse(s);
					}
					catch(System.Exception)
					{
						
					}
				}
			}
			UpdateLife();
		}
		
		// The loadout is rebuilt from scratch. Each ItemInfo must carry all three attributes, and
		// Enum.Parse throws on a name the enums no longer define.
		_selectedItemInfo.Clear();
		for(int i = 0; i < node.ChildNodes.Count; ++ i) {
			XmlNode n1 = node.ChildNodes[i];
			if(n1.Name == "ItemInfos") {				
				for(int i1 = 0; i1 < n1.ChildNodes.Count; ++ i1) {
					XmlNode n2 = n1.ChildNodes[i1];
					if(n2.Name == "ItemInfo") {						
						tagItemInfo info = new tagItemInfo();
						
						s = n2.Attributes["item_type"].Value;
						info.itemType = (ITEM_TYPE)Enum.Parse(typeof(ITEM_TYPE), s);
						
						s = n2.Attributes["actor_type"].Value;
						info.actorType = (ACTOR_TYPE)Enum.Parse(typeof(ACTOR_TYPE), s);
						
						s = n2.Attributes["strategy_type"].Value;
						info.strategyType = (MDStrategy.Strategy_Type)Enum.Parse(typeof(MDStrategy.Strategy_Type), s);
						
						_selectedItemInfo.Add(info);
					}
				}
			}
			else if(n1.Name == "PlayerPrefs") {
				PreviewLabs.PlayerPrefs.Deserialize(xml, n1);
			}
		}
	}
	
	/// <summary>
	/// Replaces Stars with the level manager's total, which also fires StarChangedEvent.
	/// </summary>
	public void CheckAndUpateStar()
	{
		int stars = Stars;
		Stars = MDHelper.GetLevelManager().GetStarCount();
	}
	
	/// <summary>
	/// Sends one tracking event per selected actor or strategy, then one for the weapon and one for
	/// the double-speed setting.
	/// </summary>
	public void DoMTA()
	{
		foreach(tagItemInfo ii in _selectedItemInfo) {
			if(ii.itemType == ITEM_TYPE.Soldier || ii.itemType == ITEM_TYPE.Machine) {
				MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_SELECT_ACTOR, MDMTAHelper.PARAM_TYPE, ii.actorType.ToString());
			} else if(ii.itemType == ITEM_TYPE.Strategy) {
				MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_SELECT_ACTOR, MDMTAHelper.PARAM_TYPE, ii.strategyType.ToString());
			}
		}
		MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_SELECT_WEAPON, MDMTAHelper.PARAM_TYPE, _weaponType.ToString());
		bool speedtwo = PreviewLabs.PlayerPrefs.GetBool("speed_two");
		MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_START_2X, MDMTAHelper.PARAM_BOOL, speedtwo.ToString());
	}

	/// <summary>
	/// After the actor manager reports a successful purchase, swaps loadout tanks to the new
	/// variant and refreshes the actor list and selection UI.
	/// </summary>
	public void BuyTankPlus()
	{
		if(MDHelper.GetActorInfoManager().BuyTankPlus())
		{
			UpdateTankSelect();
			MDHelper.GetUIManager().uiControlActorList.UpdateUI();
			MDHelper.GetUIManager().uiControlActorSelect.UpdateUI();
			MDHelper.GetUIManager().uiControlActorSelect.UpdatePlayerSelection();
		}
	}
	
	/// <summary>
	/// Walks the loadout backwards so RemoveAt does not shift entries not yet visited. The tank
	/// entry nearest the end is kept and turned into Tank_Plus or Tank to match useTankPlus, and
	/// every other tank entry is removed.
	/// </summary>
	public void UpdateTankSelect()
	{
		bool bHas = false;		
		bool bUseTankPlus = MDHelper.GetActorInfoManager().useTankPlus;
		for(int i = _selectedItemInfo.Count - 1; i >= 0; -- i)
		{
			tagItemInfo ii = _selectedItemInfo[i];
			if(ii.itemType == ITEM_TYPE.Machine || ii.itemType == ITEM_TYPE.Machine)
			{
				if(ii.actorType == ACTOR_TYPE.Tank || ii.actorType == ACTOR_TYPE.Tank_Plus)
				{
					if(!bHas)
					{
						if(ii.actorType == ACTOR_TYPE.Tank && bUseTankPlus)
						ii.actorType = ACTOR_TYPE.Tank_Plus;
						else if(ii.actorType == ACTOR_TYPE.Tank_Plus && !bUseTankPlus)
						ii.actorType = ACTOR_TYPE.Tank;
						
						bHas = true;
					}
					else
					{
						_selectedItemInfo.RemoveAt(i);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Subtracts count, never going below zero, and returns what remains. For example, 30 bullets
	/// with count 50 leaves 0.
	/// </summary>
	public int UseRobotBullet(int count)
	{
		if(robotBulletCount > count)
		{
			robotBulletCount -= count;
		}
		else
		{
			robotBulletCount = 0;
		}
		
		return robotBulletCount;
	}
	
	public void ShowUnlockItem()
	{
			MDHelper.GetUIManager().uiControlUnlockTipWnd.ShowUnlockItem();
	}
        
	int bonusLevelPoints = 0;
	int honorBonus = 0;
	
	/// <summary>
	/// Caps the points at BONUS_LEVEL_POINTS_MAX, then rolls an honor bonus with points as the
	/// chance. The result overwrites any bonus not yet collected through CheckHonorBonus.
	/// </summary>
	public void AddBonusLevelPoints(int points)
	{    
		bonusLevelPoints += points;
		if(bonusLevelPoints > BONUS_LEVEL_POINTS_MAX)
		{
			bonusLevelPoints = BONUS_LEVEL_POINTS_MAX;
		}

		honorBonus = AddHonorBonus(points);
	}        
	
	public void ClearbonusLevelPoints()
	{
		bonusLevelPoints = 0;
	}
	
	public bool CanShowBonusLevel()
	{
		bool b = (bonusLevelPoints >= BONUS_LEVEL_POINTS_MAX);
		return b;
	}	
	
	/// <summary>
	/// Falls back to "Male" when no hero type has been stored.
	/// </summary>
	public string GetHeroType()
	{
		string heroType = "Male";
		if(PreviewLabs.PlayerPrefs.HasKey("HeroType"))
		{
			heroType = PreviewLabs.PlayerPrefs.GetString("HeroType");
		}
		return heroType;
	}
	
	/// <summary>
	/// Notifies listeners with the new hero and the avatar stored for that hero.
	/// </summary>
	public void SetHeroType(string heroType)
	{
		PreviewLabs.PlayerPrefs.SetString("HeroType", heroType);
		if(heroChangeEvent != null) {
			heroChangeEvent(heroType, GetAvatorType(heroType));
		}
	}	
	
	public string GetCurrentAvatorType()
	{
		return GetAvatorType(GetHeroType());
	}
	
	/// <summary>
	/// Each hero type has its own avatar key. Any type other than "Female" uses the male key, and
	/// an empty value becomes "Default".
	/// </summary>
	public string GetAvatorType(string heroType)
	{
		string s = string.Empty;
		if(heroType == "Female")
		{
			s = PreviewLabs.PlayerPrefs.GetString("FemaleAvatorType");
		}
		else
		{
			s = PreviewLabs.PlayerPrefs.GetString("MaleAvatorType");
		}			
		
		if(string.IsNullOrEmpty(s) || s == null)
		{
			s = "Default";
		}
		return s;
	}
	
	/// <summary>
	/// Stores the avatar under the current hero's key, so switching heroes later restores that
	/// hero's own choice.
	/// </summary>
	public void SetAvatorType(string avatorType)
	{
		if(GetHeroType() == "Female")
		{
			PreviewLabs.PlayerPrefs.SetString("FemaleAvatorType", avatorType);
		}
		else
		{
			PreviewLabs.PlayerPrefs.SetString("MaleAvatorType", avatorType);
		}
		
		if(heroChangeEvent != null) {
			heroChangeEvent(GetHeroType(), avatorType);
		}
	}	
	
	public delegate void HeroChangedDelegate(string heroType, string avatorType);
	public event HeroChangedDelegate heroChangeEvent;
	
	/// <summary>
	/// Checks the raw diamond balance; on success, both changes go through the clamping properties.
	/// </summary>
	public bool BuyHonor(int buyHonor, int costDiamond)
	{
		bool b = false;
		if(diamonds >= costDiamond)
		{
			Diamonds -= costDiamond;
			Honors += buyHonor;
			b = true;
		}
		return b;
	}
	
	public bool IsVSPlayEnable()
	{
		bool b = false;
		
		return b;
	}
	
	/// <summary>
	/// Hands out the pending honor bonus once, resetting it so the next call returns 0 until
	/// another roll succeeds.
	/// </summary>
	public int CheckHonorBonus()
	{
		int hb = honorBonus;
		if(honorBonus > 0) 
		honorBonus = 0;
		return hb;
	}
	
	/// <summary>
	/// The first call at 30 or more stars enables versus play and grants 100 honor. After that,
	/// only more than 30 stars give a time-in-1000 chance of 5..19 honor, since the integer
	/// Random.Range excludes its maximum. For example, time 50 gives a 5% chance.
	/// </summary>
	public int AddHonorBonus(int time)
	{
		int hb = 0;
		if(!vsPlayEnable){            
			if(Stars >= 30) {
				vsPlayEnable = true;
				hb = 100;
			}
		}
		else if(Stars > 30) {
			int rd = UnityEngine.Random.Range(0, 1000);
			if(rd < time) {
				hb = UnityEngine.Random.Range(5, 20);
			}
		}
			
		Honors += hb;
		return hb;
	}
	
	public bool CanRunGame()
	{
        bool b = true;
		return b;
	}
	
	public string GetPlayerName()
	{
		MDGameCenter gc = MDHelper.GetGameCenterManager();
		return gc.GetPlayerName();
	}
	
	/// <summary>
	/// Every result counts as a play. A win also submits the new win total as the versus score.
	/// </summary>
	public void SetVsResult(bool win)
	{
		++ _vsPlayCount;
		if(win)
		{
			++ _vsWinCount;
			MDHelper.GetGameCenterManager().SubmitVSScore(_vsWinCount);
		}
	}
	
	/// <summary>
	/// Shared confirm-box callback: a positive answer opens the shop window.
	/// </summary>
	private void OnUpgrateShopComfirm(bool v)
	{
		if(v)
		{
			MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Shop, true);
		}
	}
	
	/// <summary>
	/// Unlimited lives succeed without spending. A positive count spends one and, if refilling was
	/// idle, starts it with the timer at now. Zero lives fails.
	/// </summary>
	public bool UseLife()
	{
		bool succ = false;
		if(lifes < 0)
		{			
			succ = true;
		}
		else if(lifes > 0)
		{
			Lifes = lifes - 1;
			succ = true;
			
			if(!_usingLife)
			{
				_usingLife = true;
				_lifeStartDateTime = DateTime.Now;
				_lifeUpdateDateTime = _lifeStartDateTime;
				UpdateLife();
			}
		}
		else
		{
			succ = false;
		}
		return succ;
	}
	
	/// <summary>
	/// Each call while _usingLife is true starts another UpdateLifePercent coroutine.
	/// </summary>
	private void UpdateLife()
	{
		if(_usingLife)
		{
			StartCoroutine(UpdateLifePercent());
		}
	}	
	
	protected IEnumerator UpdateLifePercent()
    {
		while(_usingLife)
		{			
            yield return new WaitForSeconds(1f);
			
			DoUpdateLife();
		}
    }
	
	/// <summary>
	/// Grants one life for each full lifesDuration elapsed since _lifeUpdateDateTime, with at most
	/// lifeMax lives per tick. For example, with a 60 s duration and 150 s elapsed, it adds 2 lives
	/// and moves the anchor by 120 s, leaving 30 s of progress. A clock set back resets the anchor
	/// to now.
	/// </summary>
	private void DoUpdateLife()
	{
		if(_usingLife)
		{			
			if(lifes != -1) {
				float d = MDHelper.DateDiff(_lifeUpdateDateTime, DateTime.Now, "s");			
				if(d > 0 && lifesDuration > 0) {
					if(d >= lifesDuration * lifeMax)
					{
						d = lifesDuration * lifeMax;
					}
					
					while(d >= lifesDuration)
					{
						Lifes ++;
						d -= lifesDuration;
						_lifeUpdateDateTime = _lifeUpdateDateTime.AddSeconds(lifesDuration);
					}
				} else if(d < 0) {
					_lifeUpdateDateTime = DateTime.Now;
				}
			}
			
			// Refilling stops once lives reach the cap or become unlimited; the coroutine loop
			// then ends.
			if(Lifes >= lifeMax || Lifes == -1)
			{
				_usingLife = false;
			}
			
			if(LifePerncentChangeEvent != null)
			{
				LifePerncentChangeEvent(GetLifePercent(), lifesDuration);
			}
		}
	}
	
	/// <summary>
	/// Progress of the current refill as 0..1. It is 1 when not refilling and 0 when the clock is
	/// behind the anchor. For example, 30 s into a 60 s duration gives 0.5.
	/// </summary>
	public float GetLifePercent()
	{
		float p = 1;
		if(_usingLife)
		{
			float d = MDHelper.DateDiff(_lifeUpdateDateTime, DateTime.Now, "s");
			if(d > 0)
			{
				p = d / lifesDuration;
				if(p > 1)
				{
					p = 1;
				}
			}
			else
			{
				p = 0;
			}
		}
		return p;
	}
	
	/// <summary>
	/// The shop purchase is attempted only with a finite count below max, and its result is
	/// returned. Full lives only show a message, and unlimited lives do nothing.
	/// </summary>
	public bool RecoverLife()
	{
		bool b = false;
		if(Lifes >= 0 && Lifes < lifeMax)
		{
			b = MDHelper.GetShopManager().Buy("com.selnolia.metaldefense.LifeRestore", 0f);
		}
		else if(Lifes >= lifeMax)
		{
			MDHelper.GetUIManager().ShowMessageBoxLocalize(
				"Recover_Life", "Recover_Life_Succ2");
		}
		return b;
	}
	
	/// <summary>
	/// A negative count buys unlimited lives for 400 diamonds. Otherwise each life costs 5 diamonds
	/// (3 lives cost 15), and the Lifes setter caps the total at lifeMax. If lives are already
	/// unlimited, the call returns false at once.
	/// </summary>
	public bool BuyLife(int count)
	{
		bool succ = false;
		
		if(Lifes < 0)
		{
			return false;
		}
		
		if(count < 0)
		{
			int diamond = 400;
			if(Diamonds >= diamond) 
			{							
				Diamonds -= diamond;
				Lifes = -1;							
				MDMTAHelper.MTAExchangePay(diamond, "LifeInfinity");
				succ = true;
			}
			else
			{
				MDHelper.GetUIManager().ShowComfirmBoxLocalize(
					"Exchange_Life", "Exchange_Life_Failed_Diamond",
					OnExchangeLifeDiamondComfirm);
			}
		}
		else if(Lifes >= lifeMax){
			MDHelper.GetUIManager().ShowMessageBoxLocalize("Exchange_Life", "Exchange_Life_Failed_Full");
		}
		else
		{			
			int exchangeDiamonds = 5 * count;
			if(Diamonds >= exchangeDiamonds) 
			{							
				Diamonds -= exchangeDiamonds;
				Lifes += count;
				MDMTAHelper.MTAExchangePay(exchangeDiamonds, "Life1");
				succ = true;
			}
			else
			{
				MDHelper.GetUIManager().ShowComfirmBoxLocalize(
					"Exchange_Life", "Exchange_Life_Failed_Diamond",
					OnExchangeLifeDiamondComfirm);
			}
		}
		return succ;
	}
						
	private void OnExchangeLifeDiamondComfirm(bool b)
	{
		if(b)
		{
			MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Shop, true);
		}
	}
	 
	int _lottoPoints = 0;	
	
	/// <summary>
	/// Hands out the pending life bonus once and resets it, like CheckHonorBonus.
	/// </summary>
	public int CheckLifeBonus()
	{
		int n = _lifeBonus;
		if(_lifeBonus > 0)
		_lifeBonus = 0;
		return n;
	}
	
	/// <summary>
	/// Accumulates lotto points up to the same shared cap used for bonus-level points.
	/// </summary>
	public void AddLottoPoints(int points)
	{    
		_lottoPoints += points;
		if(_lottoPoints > BONUS_LEVEL_POINTS_MAX)
		{
			_lottoPoints = BONUS_LEVEL_POINTS_MAX;
		}
	}
	        
	public void ClearLottoPoints()
	{
		_lottoPoints = 0;
	}
	
	public bool CanShowLotto()
	{
		bool b = (_lottoPoints >= BONUS_LEVEL_POINTS_MAX);
		return b;
	}
        
    /// <summary>
    /// Skips the unlimited state, so -1 is never turned into a finite count. Other values still
    /// pass through the clamping setter.
    /// </summary>
    public void AddLife(int n) {
        if(lifes != -1) {
            Lifes += n;
        }
    }
}
