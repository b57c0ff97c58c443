/*
 * Small in-game shop panel that shows the player's coins, diamonds and ammunition and starts
 * purchases. Buy buttons pass product identifiers to the shop manager, whose onBuyEvent
 * (subscribed in Start) calls back into OnBuyProduct. A successful purchase goes through
 * DoBuyFinish, which applies in-game effects, refreshes the labels and closes the panel if the
 * pressing button set _autoClose. Ammunition bought with diamonds skips the shop manager and is
 * handled at once by the player. Closing resumes the game except for the reborn diamond shop type.
 */
using UnityEngine;


public class MDUIControlSmallShop : MDUIControl {
	public enum SMALL_SHOP_TYPE
	{
		None = 0,
		SmallShop,
		SmallMoneyShop,
		SmallBulletShop,
		SmallDiamondShop,
		SmallRebornDiamondShop,
	}
	
	public SMALL_SHOP_TYPE shopType;
	public UILabel labelCoins;
	public UILabel labelDiamonds;
	public UILabel labelBullet;
	public UILabel labelTip;
	public UILabel labelBuyBtn;
	
	/// <summary>
	/// Set by the button that started a purchase; when true, DoBuyFinish closes the panel after a
	/// successful purchase.
	/// </summary>
	private bool _autoClose = false;
	
	// Use this for initialization
	void Start () {
		MDHelper.GetShopManager().onBuyEvent += OnBuyProduct;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void DoBuy(string productIdentifier)
	{
		MDHelper.GetShopManager().Buy(productIdentifier, 0f);
	}
	
	void OnClose()
	{
		Show(false);
		// The reborn diamond shop type does not resume the game here.
		if (shopType != SMALL_SHOP_TYPE.SmallRebornDiamondShop)
			MDHelper.GetGameManager().Resume();
	}

	public override void Show(bool b)
	{
		// Labels are refreshed before the base class shows or hides the panel, so they are current
		// when it opens.
		UpdateUI();
		base.Show(b);
	}
	
	void OnClickBuyCoins()
	{
		_autoClose = false;
		
		if(!MDHelper.GetShopManager().Buy("com.selnolia.metaldefense.Coin80000", 0f))
		{
		}
	}
	
	void OnClickBuyCoins2()
	{
		_autoClose = true;
		
		if(!MDHelper.GetShopManager().Buy("com.selnolia.metaldefense.Coin80000", 0f))
		{
		}
	}
	
	void OnClickBuyDiamonds()
	{
		if(!MDHelper.GetShopManager().Buy("com.selnolia.metaldefense.Diamond100", 0f))
		{
		}
	}
	
	void OnClickBuyDiamonds2()
	{
		_autoClose = true;
		
		if(!MDHelper.GetShopManager().Buy("com.selnolia.metaldefense.Diamond100", 0f))
		{
		}
	}
	
	void OnClickBuyBullet()
	{
		MDPlayer player = MDHelper.GetPlayer();
		// Paid with diamonds: on success the scene's diamond display is refreshed from the player;
		// on failure a localized message box is shown instead.
		if(player.BuyRobotBullet())
		{
			UpdateUI();
			MDHelper.GetUIManager().GetSceneUI().SetDiamond(MDHelper.GetPlayer().Diamonds);
			MDHelper.GetSoundManager().PlaySound("LevelUp");
		}
		else
		{
			MDHelper.GetUIManager().ShowMessageBoxLocalize("Buy Ammunition", "Level_Need_Diamond_Tip");
		}
	}
	
	void OnClickBuyBullet2()
	{
		_autoClose = true;
		
		if(!MDHelper.GetShopManager().Buy("com.selnolia.metaldefense.Bullet1000", 0f))
		{
		}
	}

	/// <summary>
	/// Only successful purchases with a non-empty identifier are processed, and only by the open
	/// window; failures leave the panel open.
	/// </summary>
	void OnBuyProduct(string strIdentifier, bool b)
	{
		if (!string.IsNullOrEmpty(strIdentifier) && b && gameObject.activeSelf)
			DoBuyFinish (strIdentifier);
	}
	
	void DoBuyFinish(string strIdentifier)
	{
		// In-game extras run only while the game state is game; the label refresh and the
		// auto-close below run in any state.
		if (MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.game) {
			switch (strIdentifier) {
                case "com.selnolia.metaldefense.Diamond100":
				MDHelper.GetSoundManager (). PlaySound ("LevelUp");
				MDHelper.GetUIManager ().GetSceneUI ().SetDiamond (MDHelper.GetPlayer ().Diamonds);
				break;
			case "com.selnolia.metaldefense.Coin80000":
				// The coin product adds 80000 to the current level's base money and refreshes its
				// display; with no current level only the sound plays.
				MDLevel level = MDHelper.GetGameManager ().GetCurrentLevel ();
				if (level != null) {
					level.AddBaseMoney (80000);
					level.UpdateMoney ();
				}
				MDHelper.GetSoundManager (). PlaySound ("LevelUp");
				break;
			case "com.selnolia.metaldefense.Bullet1000":
				MDHelper.GetSoundManager (). PlaySound ("LevelUp");
				UpdateUI ();
				break;
			}
		}
		
		UpdateUI();
		
		if (_autoClose && gameObject.activeSelf)
		   OnClose();
	}
	
	void UpdateUI()
	{
		MDPlayer player = MDHelper.GetPlayer();
		// Inside a level the coin label shows the level's current money instead of the player's
		// stored money.
		MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
		int nCoins = player.Money;
		if(level != null)
		{
			nCoins = level.GetCurrentMoney();
		}
		
		if(labelCoins != null)
		{
			labelCoins.text = string.Format(MDHelper.LoadString("Current_coins_Format"), nCoins);
		}
		
		if (labelDiamonds != null) {
			labelDiamonds.text = string.Format(MDHelper.LoadString("Current_diamonds_Format"), player.Diamonds);
		}
		
		if(labelBullet != null)
		{
			labelBullet.text = string.Format(MDHelper.LoadString("Current_ammunition_Format"), player.robotBulletCount);
		}
		
		if(labelBuyBtn != null)
		{
			string strBuyBtn = MDHelper.LoadString("Buy");
			labelBuyBtn.text = strBuyBtn;
		
		}
	}
	
	public void SetTip(string str)
	{
		// A null or empty tip hides the tip label.
		if(string.IsNullOrEmpty(str))
		{
			labelTip.gameObject.SetActive(false);
		}
		else
		{
			labelTip.text = str;
			labelTip.gameObject.SetActive(true);
		}
	}
}
