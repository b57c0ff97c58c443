/*
 * Handles in-game purchases for the shop. Buy first tries to settle runes out of the player's
 * diamonds, and on iPhone also products that have a diamond cost. Anything else goes to a native
 * store: IphoneNative on phone platforms, or MDMMGarraRio.Instance elsewhere. The store layers
 * report back through OnBuyProduct, OnGarraRioCallBack and OnRestoreFinished; the phone calls pass
 * the object name "ShopManager" and the callback method name. Every successful path ends in
 * DoBuyFinish, which grants the reward, logs the payment and raises onBuyEvent with true. Failed
 * store results raise onBuyEvent with false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MDShopManager : MonoBehaviour {
	
	/// <summary>
	/// DoBuyFinish compares incoming identifiers with these fields by exact string equality, in
	/// declaration order. If two fields hold the same value, only the first one's reward is
	/// granted.
	/// </summary>
	public string item_Diamond100;
	public string item_Diamond300;
	public string item_Diamond500;
	public string item_Diamond700;
	public string item_Diamond1000;
	public string item_Diamond1800;
	public string item_Diamond5000;
	public string item_Diamond10000;
	public string item_Coin50000;
	public string item_Coin80000;
	public string item_Coin500000;
	public string item_UnlockSoldiers;
	public string item_UnlockMachine;
	public string item_TankPlus;
	public string item_Gift1;
	public string item_Gift2;
	public string item_Gift3;
	public string item_GiftTank;
	public string item_Bullet2000;
	public string item_Life_Restore;
	public string item_Skill_Fire;
	public string item_Skill_Ice;
	public string item_Skill_Thunder;
	public string item_Skill_Shield;
	public string item_Skill_Wind;
	public string item_Lotto;
	
	//info
	public tagProductInfo[] allProductInfos;
	public string[] chinaMobileProduct;
	public tagMobileProductInfo[] ProductInfos;
	
	private string strValue = "Off";
	
	[Serializable]
	public class tagProductInfo
	{
		public string identifier;
		public string productName;
		/// <summary>
		/// This is the id used with MDMMGarraRio, in both directions of the mapping.
		/// </summary>
		public string soulProductId;

		/// <summary>
		/// Passed to MDMTAHelper.MTAPay when a purchase of this product finishes.
		/// </summary>
		public float price;
		
		/// <summary>
		/// When this is positive and the game is running on iPhone, Buy charges this many diamonds
		/// instead of calling the store.
		/// </summary>
		public int IphoneDiamondCount;
	}
	[Serializable]
	public class tagMobileProductInfo
	{
		public string identifier;
		public string chinaMobileID;
		public string garraRioID;
	}
	
	/// <summary>
	/// Receives the identifier and whether the purchase succeeded.
	/// </summary>
	public delegate void BuyDelegate(string strIdentifier, bool bSucc);
	/// <summary>
	/// Invoked with true at the end of DoBuyFinish and with false on failed store callbacks. Every
	/// call site checks for null first, so this delegate may stay unassigned.
	/// </summary>
	public BuyDelegate onBuyEvent;
	
	// Use this for initialization
	void Start ()
	{
		InitShop();
	}

	void InitShop()
	{
	}


	// Update is called once per frame
	void Update ()
	{

	}

	static Dictionary<string, int> ca;
	/// <summary>
	/// Returns true only when the identifier maps to a rune type, whether or not that rune purchase
	/// went through. Every other path returns false, including those that start a store purchase,
	/// so completion is reported only through onBuyEvent.
	/// </summary>
	public bool Buy(string strIdentifier, float price)
	{
		bool bBuyTune = false;
		// A null or empty identifier skips both local-payment branches and the store call, and the
		// method returns false.
		if(!string.IsNullOrEmpty(strIdentifier))
		{
			TUNE_TYPE type = TUNE_TYPE.None;
			// The same rune strings are repeated in DoBuyFinish, so adding a rune means updating
			// both lists.
			switch(strIdentifier)
			{
			case "com.selnolia.metaldefense.Rune_Power1": type = TUNE_TYPE.Power1; break;
			case "com.selnolia.metaldefense.Rune_Armor1": type = TUNE_TYPE.Armor1; break;
			case "com.selnolia.metaldefense.Rune_Speed1": type = TUNE_TYPE.Speed1; break;
			case "com.selnolia.metaldefense.Rune_AttackRate1": type = TUNE_TYPE.AttackRate1; break;
			case "com.selnolia.metaldefense.Rune_Power2": type = TUNE_TYPE.Power2; break;
			case "com.selnolia.metaldefense.Rune_Armor2": type = TUNE_TYPE.Armor2; break;
			case "com.selnolia.metaldefense.Rune_Speed2": type = TUNE_TYPE.Speed2; break;
			case "com.selnolia.metaldefense.Rune_AttackRate2": type = TUNE_TYPE.AttackRate2; break;
			case "com.selnolia.metaldefense.Rune_Power3": type = TUNE_TYPE.Power3; break;
			case "com.selnolia.metaldefense.Rune_Armor3": type = TUNE_TYPE.Armor3; break;
			case "com.selnolia.metaldefense.Rune_Speed3": type = TUNE_TYPE.Speed3; break;
			case "com.selnolia.metaldefense.Rune_AttackRate3": type = TUNE_TYPE.AttackRate3; break;
			default:
				break;
			}
			
			if(type != TUNE_TYPE.None)
			{
				bBuyTune = true;
				MDTuneManager.tagTuneInfo info = MDHelper.GetTuneManager().GetTuneInfo(type);
				string str1;
				string str2;
				// A rune already owned up to maxCount is refused with a message, and no diamonds
				// are spent. If info is null, this check is skipped and the diamond check still
				// runs.
				if(info != null && info.gotCount >= info.maxCount)
				{
					str1 = MDHelper.LoadString("Game Hint");
					string strBuy = MDHelper.LoadString("Buy_Rune_Overlap");
					str2 = MDHelper.LoadString(info.tuneName)+strBuy;
					MDHelper.GetUIManager().ShowMessageBox(str1, str2);
					return bBuyTune;
				}
				
				// The check uses the float price, but the deduction truncates it. For example, a
				// player with 13 diamonds and a price of 12.7 passes the check and loses 12.
				if(MDHelper.GetPlayer().Diamonds < price)
				{
					str1 = MDHelper.LoadString("Game Hint");
					str2 = MDHelper.LoadString("Upgrade_Need_Diamond_Tip");
					MDHelper.GetUIManager().ShowMessageBox(str1, str2);
					return bBuyTune;
				}
				
				MDHelper.GetPlayer().Diamonds -= (int)price;
				// Rune purchases finish locally without the store; DoBuyFinish then adds the tune.
				DoBuyFinish(strIdentifier);
				return bBuyTune;
			}

			tagProductInfo info1 = GetProductInfo(strIdentifier);
			// Only on iPhone and only when IphoneDiamondCount is positive. Products with a zero
			// count, and all other platforms, fall through to the store call below.
			if(info1 != null && info1.IphoneDiamondCount > 0 && Application.platform == RuntimePlatform.IPhonePlayer)
			{
				MDPlayer player = MDHelper.GetPlayer();
				
				if(player.Diamonds < info1.IphoneDiamondCount)
				{
					string str1 = MDHelper.LoadString("Game Hint");
					string str2 = MDHelper.LoadString("Upgrade_Need_Diamond_Tip");
					MDHelper.GetUIManager().ShowMessageBox(str1, str2);
					return bBuyTune;
				}
				
				player.Diamonds -= info1.IphoneDiamondCount;
				DoBuyFinish(strIdentifier);
				return bBuyTune;
			}
		}
	
		// Reached only by non-rune identifiers that the diamond branch above did not settle.
		if(!string.IsNullOrEmpty(strIdentifier)) 
		{
			if ( MDHelper.IsPhonePlatform() )
			{
				// Store ids differ from in-game ids by one fixed substring. OnBuyProduct reverses
				// this conversion before finishing.
				string distributeID = TransformNormalIDtoDistributeID(strIdentifier);			
				IphoneNative.BuyProductIdentifier(distributeID, "ShopManager", "OnBuyProduct");
			}
			else
			{
				// The id sent is the mapped soulProductId; an identifier with no entry in
				// allProductInfos is sent as an empty string.
				MDMMGarraRio.Instance.Buy( Normal2GarraRio(strIdentifier) );
			}
		}
		
		return bBuyTune;
	}

	/// <summary>
	/// A null or empty value, or exactly "-1", counts as failure. In that case onBuyEvent receives
	/// the raw value rather than a converted identifier.
	/// </summary>
	void OnBuyProduct(string strIdentifier)
	{
		if(!string.IsNullOrEmpty(strIdentifier) && strIdentifier != "-1")
		{
			string normalID = TransformDistributeIDtoNormalID(strIdentifier);
			DoBuyFinish(normalID);
		}
		else
		{
			if(onBuyEvent != null)
			{
				onBuyEvent(strIdentifier, false);
			}
		}
	}
	
	void OnBuyChinaMobileProduct(string result)
	{
	
	}

	/// <summary>
	/// Applies the reward for a completed purchase. It logs via MTAPay when product info exists,
	/// then walks the item chain, where only the first match applies. It then handles runes with
	/// AddTune and an exchange log, fires onBuyEvent, shows the tank-plus prompt and plays the
	/// unlock sound. An unknown identifier grants nothing but still gets the event and the sound.
	/// </summary>
	private void DoBuyFinish(string strIdentifier)
	{
		tagProductInfo metalProductInfo = GetProductInfo(strIdentifier);
		if(null != metalProductInfo)
		{
			MDMTAHelper.MTAPay(metalProductInfo.price, metalProductInfo.productName);
		}

		if(strIdentifier == item_Diamond100)
		{
			MDHelper.GetPlayer().Diamonds += 100;
			SetShopFlag();
		}
		else if(strIdentifier == item_Diamond300)
		{
			MDHelper.GetPlayer().Diamonds += 300;
			SetShopFlag();
		}
		else if(strIdentifier == item_Diamond500)
		{
			MDHelper.GetPlayer().Diamonds += 500;
			SetShopFlag();
		}
		else if(strIdentifier == item_Diamond700)
		{
			MDHelper.GetPlayer().Diamonds += 700;
			SetShopFlag();
		}
		else if(strIdentifier == item_Diamond1000)
		{
			MDHelper.GetPlayer().Diamonds += 1000;
			SetShopFlag();
		}
		else if(strIdentifier == item_Diamond1800)
		{
			MDHelper.GetPlayer().Diamonds += 1800;
			SetShopFlag();
		}
		else if(strIdentifier == item_Diamond5000)
		{
			MDHelper.GetPlayer().Diamonds += 5000;
			SetShopFlag();
		}
		else if(strIdentifier == item_Diamond10000)
		{
			MDHelper.GetPlayer().Diamonds += 10000;
			SetShopFlag();
		}
		else if(strIdentifier == "com.selnolia.metaldefense.Coin20000")
		{
			MDHelper.GetPlayer().Money += 20000;
			SetShopFlag();
		}
		else if(strIdentifier == "com.selnolia.metaldefense.Coin200000")
		{
			MDHelper.GetPlayer().Money += 200000;
			SetShopFlag();
		}
		else if(strIdentifier == item_Coin50000)
		{
			MDHelper.GetPlayer().Money += 50000;
			SetShopFlag();
		}
		else if(strIdentifier == item_Coin80000)
		{
			MDHelper.GetPlayer().Money += 80000;
			SetShopFlag();
		}
		else if(strIdentifier == item_Coin500000)
		{
			MDHelper.GetPlayer().Money += 500000;
			SetShopFlag();
		}
		else if(strIdentifier == item_UnlockSoldiers)
		{
			MDHelper.GetActorInfoManager().UnlockAllSoldiers();
			SetShopFlag();
		}
		else if(strIdentifier == item_UnlockMachine)
		{
			MDHelper.GetActorInfoManager().UnlockAllMachines();
			SetShopFlag();
		}
		else if(strIdentifier == item_TankPlus)
		{
			MDHelper.GetActorInfoManager().BuyTankPlus();
			SetShopFlag();
		}
		else if(strIdentifier == item_Gift1)
		{
			MDPlayer player = MDHelper.GetPlayer();
			player.Diamonds += 1000;
			player.Money += 500000;
			// Sets lives to -1, which the other branches preserve: gifts 2 and 3 skip refilling
			// lives, and life restore does nothing while lives stays negative.
			player.Lifes = -1;
			MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
			
			// Records the gift purchase in player prefs, and SaveAll then writes player state
			// straight away.
			PreviewLabs.PlayerPrefs.SetBool("guide_buy_gift", true);
			MDHelper.GetGameManager().SaveAll();
		}
		else if(strIdentifier == item_Gift2)
		{
			MDPlayer player = MDHelper.GetPlayer();
			player.Diamonds += 600;
			player.Money += 150000;
			// Raises the cap to 10 and refills to it, unless lives is -1 as set by gift 1.
			player.lifeMax = 10;
			if(player.Lifes != -1)
			{
				player.Lifes = 10;
			}
			MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
			
			PreviewLabs.PlayerPrefs.SetBool("guide_buy_gift", true);
			MDHelper.GetGameManager().SaveAll();
		}
		else if(strIdentifier == item_Gift3)
		{
			MDPlayer player = MDHelper.GetPlayer();
			player.Diamonds += 200;
			player.Money += 100000;
			player.lifeMax = 10;
			if(player.Lifes != -1)
			{
				player.Lifes = 10;
			}
			MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
			
			PreviewLabs.PlayerPrefs.SetBool("guide_buy_gift", true);
		}
		else if(strIdentifier == item_GiftTank)
		{
			MDPlayer player = MDHelper.GetPlayer();
			player.Diamonds += 700;
			player.Money += 100000;
			// Grants the same tank unlock as item_TankPlus, but the confirmation prompt further
			// down is shown only for item_TankPlus.
			MDHelper.GetActorInfoManager().BuyTankPlus();
			SetShopFlag();
			MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
			
			PreviewLabs.PlayerPrefs.SetBool("guide_buy_giftTank", true);
			MDHelper.GetGameManager().SaveAll();
		}
		else if(strIdentifier == item_Bullet2000)
		{
			MDHelper.GetPlayer().robotBulletCount += 1000;
		}
		else if(strIdentifier == item_Life_Restore)
		{
			// Negative lives, such as the -1 set by gift 1, are left unchanged.
			if(MDHelper.GetPlayer().Lifes >= 0)
			{
				MDHelper.GetPlayer().Lifes = MDHelper.GetPlayer().lifeMax;				
			}
		}
		else if(strIdentifier == item_Skill_Fire)
		{
			// Each skill package adds three uses to the matching strategy's currentCount.
			MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire).currentCount += 3;
		}
		else if(strIdentifier == item_Skill_Ice)
		{
			MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Ice).currentCount += 3;
		}
		else if(strIdentifier == item_Skill_Thunder)
		{
			MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Thunder).currentCount += 3;
		}
		else if(strIdentifier == item_Skill_Shield)
		{
			MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Protecter).currentCount += 3;
		}
		else if(strIdentifier == item_Skill_Wind)
		{

		}
		
		TUNE_TYPE type = TUNE_TYPE.None;
		// Each rune branch records the type and adds the tune, so the lookup below can log the
		// exchange at the tune's diamondPrice.
		if(strIdentifier == "com.selnolia.metaldefense.Rune_Power1") {type = TUNE_TYPE.Power1; 		MDHelper.GetTuneManager().AddTune(TUNE_TYPE.Power1);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_Armor1") {type = TUNE_TYPE.Armor1; 	MDHelper.GetTuneManager().AddTune(TUNE_TYPE.Armor1);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_Speed1") {type = TUNE_TYPE.Speed1; 	MDHelper.GetTuneManager().AddTune(TUNE_TYPE.Speed1);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_AttackRate1") {type = TUNE_TYPE.AttackRate1; 	MDHelper.GetTuneManager().AddTune(TUNE_TYPE.AttackRate1);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_Power2") {type = TUNE_TYPE.Power2; 		MDHelper.GetTuneManager().AddTune(TUNE_TYPE.Power2);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_Armor2") {type = TUNE_TYPE.Armor2; 	MDHelper.GetTuneManager().AddTune(TUNE_TYPE.Armor2);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_Speed2") {type = TUNE_TYPE.Speed2; 	MDHelper.GetTuneManager().AddTune(TUNE_TYPE.Speed2);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_AttackRate2") {type = TUNE_TYPE.AttackRate2; 	MDHelper.GetTuneManager().AddTune(TUNE_TYPE.AttackRate2);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_Power3") {type = TUNE_TYPE.Power3; 		MDHelper.GetTuneManager().AddTune(TUNE_TYPE.Power3);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_Armor3") {type = TUNE_TYPE.Armor3; 	MDHelper.GetTuneManager().AddTune(TUNE_TYPE.Armor3);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_Speed3") {type = TUNE_TYPE.Speed3; 	MDHelper.GetTuneManager().AddTune(TUNE_TYPE.Speed3);} 
		else if(strIdentifier == "com.selnolia.metaldefense.Rune_AttackRate3") {type = TUNE_TYPE.AttackRate3; 	MDHelper.GetTuneManager().AddTune(TUNE_TYPE.AttackRate3);} 
		
		if(type != TUNE_TYPE.None) {
			MDTuneManager.tagTuneInfo info = MDHelper.GetTuneManager().GetTuneInfo(type);
			if(info != null)
			{
				MDMTAHelper.MTAExchangePay(info.diamondPrice, info.tuneName);
			}
		}
		
		// Fires after all rewards have been applied, so listeners see the updated totals.
		if(onBuyEvent != null)
		{
			onBuyEvent(strIdentifier, true);
		}

		if(strIdentifier == item_TankPlus)
		{
			// OnTankPlusComfirm opens training for Tank_Plus only when the player accepts.
			MDHelper.GetUIManager().ShowComfirmBoxLocalize("TankPlus_Unlocked_Title", "TankPlus_Unlocked_Tip", OnTankPlusComfirm);
		}
		else
		{
		}
		
		MDHelper.GetSoundManager().PlaySound("Unlock", false, false, false);
	}
	
	/// <summary>
	/// Stores enable_forbidAD and refreshes the option panel. Diamond, coin, unlock and tank
	/// purchases call this, while gifts 1 to 3, bullets, life restore and skills do not.
	/// </summary>
	void SetShopFlag()
	{
		PreviewLabs.PlayerPrefs.SetBool("enable_forbidAD", true);
		MDHelper.GetUIManager().uiControlOption.UpdateForbidADEnable();
	}
	
	void OnTankPlusComfirm(bool b)
	{
		if(b)
		{
			MDHelper.GetUIManager().ShowActorTrain(ACTOR_TYPE.Tank_Plus);
		}
	}

	/// <summary>
	/// Does nothing off phone platforms. The result arrives later in OnRestoreFinished.
	/// </summary>
	public void Restore()
	{
		   
		if( MDHelper.IsPhonePlatform() )
			IphoneNative.restoreProduct("ShopManager", "OnRestoreFinished");
	}
	
	/// <summary>
	/// Only the exact string "0" shows the first tip; any other value, including an empty one,
	/// shows the second.
	/// </summary>
	void OnRestoreFinished(string count)
	{
		if(count == "0")
		{
			IphoneNative.showMessageBox(MDHelper.LoadString("Restore"), MDHelper.LoadString("Restore_Tip1"));
		}
		else
		{
			IphoneNative.showMessageBox(MDHelper.LoadString("Restore"), MDHelper.LoadString("Restore_Tip2"));
		}
	}

	string TransformNormalIDtoDistributeID (string strIdentifier)
	{
		string distributeID = strIdentifier;
		// Replace changes every occurrence. An id without the substring passes through unchanged.
		distributeID = distributeID.Replace("selnolia","alnodex");
		return distributeID;
	}

	string TransformDistributeIDtoNormalID (string strIdentifier)
	{
		string normalID = strIdentifier;
		normalID = normalID.Replace("alnodex","selnolia");
		return normalID;
	}

	/// <summary>
	/// Returns string.Empty when no product has this identifier; GarraRio2Normal below does the
	/// reverse lookup by soulProductId.
	/// </summary>
	string Normal2GarraRio(string identifier) {
		string garrarioID = string.Empty;
		for(int i = 0; i < allProductInfos.Length; ++i) {
			if(allProductInfos[i].identifier == identifier) {
				garrarioID = allProductInfos[i].soulProductId;
				break;
			}
		}
		return garrarioID;
	}
	
	string GarraRio2Normal(string identifier) {
		string normalID = string.Empty;
		for(int i = 0; i < allProductInfos.Length; ++i) {
			if(allProductInfos[i].soulProductId == identifier) {
				normalID = allProductInfos[i].identifier;
				break;
			}
		}
		return normalID;
	}	
	
	/// <summary>
	/// Expects a "status|id" string. Input with fewer than two parts is ignored without firing
	/// onBuyEvent. Only "succ" counts as success. An id that is not found becomes an empty string
	/// and is passed on as is.
	/// </summary>
	void OnGarraRioCallBack(string result) {
		string[] resInfo = result.Split('|');
		if( resInfo.Length >= 2 ) {
			string orderID = GarraRio2Normal(resInfo[1]);
			if(resInfo[0] == "succ") {
				DoBuyFinish(orderID);
			}
			else {
				if(onBuyEvent != null) {
					onBuyEvent( orderID, false );
				}
			}
		}
	}
	
	/// <summary>
	/// Returns null when no entry matches, and callers check for that.
	/// </summary>
	public tagProductInfo GetProductInfo(string id)
	{
		tagProductInfo strInfo = null;
		foreach(tagProductInfo info in allProductInfos)
		{
			if(info.identifier == id)
			{
				strInfo = info;
				break;
			}
		}
		
		return strInfo;
	}
	
	/// <summary>
	/// Releases the MDMMGarraRio instance when the application exits.
	/// </summary>
	void OnApplicationQuit() {
		MDMMGarraRio.Instance.DestoryGarraRio();
	}
	
}
