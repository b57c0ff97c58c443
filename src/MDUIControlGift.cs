/*
 * Shows a gift bundle that can be bought and starts its in-app purchase. Start fills the reward
 * and price labels according to giftType, rmb15Gift and whether the game runs on iPhone, and
 * subscribes to the shop's buy event. OnBuy asks the shop for a product id chosen by the same
 * rules. A successful purchase comes back through OnBuyProduct, which refreshes the base gift
 * display and closes the window. SetFromPlayButton decides whether closing leads on to the life
 * shop.
 */
using UnityEngine;

public class MDUIControlGift : MDUIControl
{	

	public enum GIFT_TYPE
	{
		None,
		play_Gift,
		Tank_Gift
	}	
	
	#region Game Object Refs
	public GIFT_TYPE giftType;
	
	public UILabel labelDiamonds;
	public UILabel labelCoins;
	public UILabel labelBuy;
	public UILabel labelLift;
	
	public bool rmb15Gift;
	
	public UILabel labelBuyBtn;
	
	bool _firstShow;
	bool _fromPlayButton;
	
	#endregion
	
	#region MonoBehaviour Functions.
	void Start () 
	{
		// Because rmb15Gift is forced off here before InitGift runs, iPhone never shows the 15 RMB
		// variant.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {		
			rmb15Gift = false;
		}
		
		InitGift();
		
		MDHelper.GetShopManager().onBuyEvent += new MDShopManager.BuyDelegate(OnBuyProduct);
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	#endregion
	
	/// <summary>
	/// rmb15Gift takes precedence over giftType, and labelLift is only written for the default
	/// gift. Amounts use NGUI colour tags, so [ffff00]200[-] shows 200 in yellow.
	/// </summary>
	void InitGift() {
		if(rmb15Gift) {
			labelDiamonds.text = "x [ffff00]200[-]";
			labelCoins.text = "x [ffff00]100000[-]";			
			labelBuy.text =  MDHelper.LoadString("15 RMB Buy");
		} else if(giftType == GIFT_TYPE.Tank_Gift) {
			labelDiamonds.text = "x [ffff00]700[-]";
			labelCoins.text = "x [ffff00]100000[-]";			
			labelBuy.text =  MDHelper.LoadString("Buy_TankGift");
		} else {
			if (Application.platform == RuntimePlatform.IPhonePlayer) {	
				labelDiamonds.text = "x [ffff00]1000[-]";
				labelCoins.text = "x [ffff00]500000[-]";			
				labelBuy.text =  MDHelper.LoadString("68 RMB Buy");
				
				labelLift.text = MDHelper.LoadString("Get_Infinity_Life");
			}else {
				labelDiamonds.text = "x [ffff00]600[-]";
				labelCoins.text = "x [ffff00]150000[-]";			
				labelBuy.text = MDHelper.LoadString("Buy_SuperGift");
				
				labelLift.text = MDHelper.LoadString("Increase_LifeMax");
			}
		}
		labelBuy.gameObject.SetActive(true);
		
		if(labelBuyBtn != null) {
			string text = MDHelper.LoadString("Font_OK");
			labelBuyBtn.text = text;
		}
	}
	
	/// <summary>
	/// play_Gift sets guide_show_gift only when the window isn't marked as a first show, while
	/// Tank_Gift always sets guide_show_giftTank.
	/// </summary>
	public override void Show(bool b) {
		base.Show(b);
		if(b) {
			if(giftType == GIFT_TYPE.play_Gift) {
				if(!_firstShow) {
					PreviewLabs.PlayerPrefs.SetBool("guide_show_gift", true);
				}
			} else if(giftType == GIFT_TYPE.Tank_Gift) {
				PreviewLabs.PlayerPrefs.SetBool("guide_show_giftTank", true);
			}
		}
	}
	
	/// <summary>
	/// Show and OnClose read these flags, so this has to be called before they run.
	/// </summary>
	public void SetFromPlayButton(bool b, bool firstShow) {
		_fromPlayButton = b;
		_firstShow = firstShow;
	}
	
	void OnClose() 
	{
		Show(false);
		if(_fromPlayButton) {
			MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.LifeShop, true);
		}
	}
	
	void OnBuyProduct(string productIdentifier, bool b) {
		
		if(b) {
			DoBuyFinish(productIdentifier);
		}
	}
	
	/// <summary>
	/// A C# event reaches every subscriber for any product, so this window only reacts while its
	/// own GameObject is active. Gift ids refresh the base gift display and show a message, while
	/// giftTank also unlocks the Tank_Plus actor display.
	/// </summary>
	void DoBuyFinish(string productIdentifier) {
		
		if( productIdentifier == "com.selnolia.metaldefense.gift3" 
			|| productIdentifier == "com.selnolia.metaldefense.gift2"
			|| productIdentifier == "com.selnolia.metaldefense.gift4") {
			if(base.gameObject.activeSelf) {
				MDHelper.GetUIManager().uiControlBase.UpdateShowGift();
				MDHelper.GetUIManager().ShowMessageBoxLocalize("Gift", "Gift_Buy_Content");
				Show(false);
			}
		}else if(productIdentifier == "com.selnolia.metaldefense.giftTank") {
			if(base.gameObject.activeSelf) {
				MDHelper.GetUIManager().uiControlBase.UpdateShowGift();
				MDHelper.GetUIManager().uiControlUnlockTipWnd.ShowUnlockActor(ACTOR_TYPE.Tank_Plus);
				Show(false);
			}
		}
	}
	
	/// <summary>
	/// Tank_Gift buys giftTank, iPhone buys gift3 and other platforms buy gift2. The result of Buy
	/// is not used here, because rewards are handled when the shop raises its buy event.
	/// </summary>
	void OnBuy() 
	{
		string productId =  "com.selnolia.metaldefense.gift3";
		if(giftType == GIFT_TYPE.Tank_Gift) {
			productId = "com.selnolia.metaldefense.giftTank";
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			productId = "com.selnolia.metaldefense.gift3";
		}else
			productId = "com.selnolia.metaldefense.gift2";
		if(MDHelper.GetShopManager().Buy(productId, 0)) {
		} else {			
		}
	}
	
	/// <summary>
	/// Picks the product id by the same rules as OnBuy.
	/// </summary>
	void OnBuy2() 
	{
		string productId =  "com.selnolia.metaldefense.gift3";
		if(giftType == GIFT_TYPE.Tank_Gift) {
			productId = "com.selnolia.metaldefense.giftTank";
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			productId = "com.selnolia.metaldefense.gift3";
		}else
			productId = "com.selnolia.metaldefense.gift2";
		if(MDHelper.GetShopManager().Buy(productId, 0)) {
		} else {			
		}
	}
}
