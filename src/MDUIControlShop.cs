/*
 * Builds and runs the in-app shop window. Showing it fills each product entry from its
 * per-platform info and lays out the gift and tank-gift offers from saved guide flags and the
 * tank's lock state. A completed purchase, reported through the shop manager's buy event, leads to
 * a success message and a rebuild of the window. Once store data is marked loaded, it also leads
 * to a pass that overwrites names and prices with store values and marks owned unlocks as
 * "Purchased". Two tabs swap between the general and rune pages.
 */
using System;
using UnityEngine;
public class MDUIControlShop : MDUIControl
{
	public enum SHOP_TAB_TYPE {
		General,
		Rune
	};
	public UIPanel panelShop;
	public MDAppProduct[] products;
	public TweenColor tweenBtnGeneral;
	public TweenColor tweenBtnGeneralBackground;
	public TweenColor tweenBtnRune;
	public TweenColor tweenBtnRuneBackground;
	public GameObject shopGeneral;
	public GameObject shopRune;
	public GameObject restoreBtn;
	public GameObject giftObject;
	public GameObject giftTankObject;
	public GameObject ppCenterObject;
	
	/// <summary>
	/// _loaded is set only by OnRequestProduct and gates ReadProdectInfo; _inited is set at the end
	/// of InitShop.
	/// </summary>
	bool _loaded = false;
	bool _inited = false;
	SHOP_TAB_TYPE _shopTabType = SHOP_TAB_TYPE.General;
	/// <summary>
	/// Offer slot positions. On non-iPhone players the first visible offer goes to slot 1 and a
	/// second one to slot 2. On iPhone the gift keeps its scene position and the tank gift takes
	/// slot 3, or slot 2 when the gift is hidden.
	/// </summary>
	Vector3 _reserverPosition1 = new Vector3(269.4238f, -25f, 0f);
	Vector3 _reserverPosition2 = new Vector3(-292.8906f, -146.0123f, 0f);
	Vector3 _reserverPosition3 = new Vector3(-12.55127f, -146.0125f, 0f);
	// Use this for initialization
	void Start () {
		// Every purchase reported by the shop manager from here on runs OnBuyProduct.
		MDHelper.GetShopManager().onBuyEvent += OnBuyProduct;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public override void Show(bool b)
	{
		if(b){
			InitShop();	
			gameObject.GetComponent<TweenScale>().Reset();
			gameObject.GetComponent<TweenScale>().Play(true);
			// The rune tab is offered only when the tune manager reports a tune; otherwise SetMode
			// also hides the rune page.
			bool bShowRune = MDHelper.GetTuneManager().HasTune();
			SetMode(bShowRune);
			
			// The shop_update flag is consumed here. It is cleared before the player info refresh,
			// so each time it is set causes one refresh.
			bool bUpdate = PreviewLabs.PlayerPrefs.GetBool("shop_update");
			if(bUpdate){
				PreviewLabs.PlayerPrefs.SetBool("shop_update", false);
				MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
			}
		}else{
		}
		base.Show(b);

	}

	public void SetMode(bool bShowRune)
	{
		if(bShowRune){
			gameObject.transform.Find("Window/Anchor - Left/Tab").gameObject.SetActive(true);
		}else{
			gameObject.transform.Find("Window/Anchor - Left/Tab").gameObject.SetActive(false);
			shopRune.SetActive(false);
		}
	}

	void OnClose()
	{
		NGUITools.SetActive(panelShop.gameObject, false);
	}
	public void InitShop()
	{
		string strFormat = MDHelper.LoadString("Price_Format");
		for(int i=0; i<products.Length; ++i){
			MDAppProduct product = products[i];
			MDAppProduct.tagProductInfo info = null;
			// Every runtime other than the iPhone player reads the Android entry. A product with
			// no entry for that platform is hidden.
			if(Application.platform==RuntimePlatform.IPhonePlayer){
				info = product.GetProductInfo(MDAppProduct.PlatformType.IPhone);
			}else{
				info = product.GetProductInfo(MDAppProduct.PlatformType.Android);
			}
			if(info != null){
				product.productIdentifier = info.productIdentifier;
				product.productName = MDHelper.LoadString(info.productName);
				// Identifiers containing "Rune" show the raw price value; all others are wrapped
				// in the localized Price_Format string.
				if(!product.productIdentifier.Contains("Rune"))
					product.productPriceString = string.Format(strFormat, info.productPrice);
				else
					product.productPriceString = info.productPrice.ToString();
				product.UpdateProduct();
				product.gameObject.SetActive(true);
			}else{
				product.gameObject.SetActive(false);	
			}
		}
		
		
		MDActorInfoManager.ActorInfo info1 = MDHelper.GetActorInfoManager().GetActorInfo(ACTOR_TYPE.Tank);
		// A missing tank entry counts as locked, so the tank gift stays hidden.
		bool bTankLock = true;
		if(info1!=null){
			bTankLock = info1.locked;
		}
		
		Vector3 newPos = _reserverPosition1;
		// When guide_buy_gift is saved true, the gift offer is hidden. The tank gift can still
		// show, but only if guide_buy_giftTank is false and the tank is unlocked.
		if(PreviewLabs.PlayerPrefs.GetBool("guide_buy_gift"))
		{
			giftObject.gameObject.SetActive(false);
			if(PreviewLabs.PlayerPrefs.GetBool("guide_buy_giftTank") || bTankLock){
				giftTankObject.gameObject.SetActive(false);
			}else{
				//adjust position
				if(Application.platform!=RuntimePlatform.IPhonePlayer){
					//android
					
					giftTankObject.gameObject.SetActive(true);
					giftTankObject.transform.localPosition = _reserverPosition1;
					newPos = _reserverPosition2;
				}else{
					//iphone
					

					giftTankObject.gameObject.SetActive(true);
					giftTankObject.transform.localPosition = _reserverPosition2;
					newPos = _reserverPosition3;
				}	
			}
		}
		else
		{
			if(Application.platform!=RuntimePlatform.IPhonePlayer){
				//android
				giftObject.gameObject.SetActive(true);
				giftObject.transform.localPosition = _reserverPosition1;
				newPos = _reserverPosition2;
			}else{
				//iphone
				giftObject.gameObject.SetActive(true);
				newPos = _reserverPosition3;
			}
			
			// Same tank-gift rule as above, placed in the slot after the gift.
			if(PreviewLabs.PlayerPrefs.GetBool("guide_buy_giftTank") || bTankLock){
				giftTankObject.gameObject.SetActive(false);
			}else{
				giftTankObject.gameObject.SetActive(true);
				giftTankObject.transform.localPosition = newPos;
			}
		}
		
		if(MDHelper.IsPhonePlatform()){
			restoreBtn.gameObject.SetActive(false);
		}
		else{
			restoreBtn.gameObject.SetActive(false);
		}


		ppCenterObject.SetActive(false);
		
		
		
		_inited = true;
	}
	
	void OnRequestProduct(string strError)
	{
		// Only the string "0" marks the product list as loaded. Any other value leaves _loaded as
		// it was, so store names and prices are not applied.
		if(strError == "0"){
			_loaded = true;
			ReadProdectInfo();
		}
	}
	
	//received callback after buying product successfully
	void OnBuyProduct(string strIdentifier, bool b)
	{
		// Requires both a non-empty identifier and a true flag. InitShop runs before
		// ReadProdectInfo because it resets names and prices from local info, which the store pass
		// then overwrites.
		if(!string.IsNullOrEmpty(strIdentifier) && b){
			DoBuyFinish(strIdentifier);
			InitShop();
			ReadProdectInfo();
		}
	}
	
	void ReadProdectInfo()
	{
		if(!_loaded){
			return;	
		}
		
		MDActorInfoManager am = MDHelper.GetActorInfoManager();
		
		// Store values come from the native iPhone calls only on phone platforms; elsewhere the
		// local values set by InitShop remain.
		if(MDHelper.IsPhonePlatform()){
 			string strFormat = MDHelper.LoadString("Price_Format");
			int n = IphoneNative.getProdectCount();
			for(int i=0; i<n; ++i){
				string strName = IphoneNative.getProductName(i);
				string strPriceString = IphoneNative.getProductPriceString(i);
				string strIdentifier = IphoneNative.getProductIdentifier(i);
				
				// Each store entry is compared with every product, so all products sharing an
				// identifier get the same values. Store entries with no matching product are
				// ignored.
				for(int j=0; j<products.Length; ++j){
					MDAppProduct product = products[j];
					if(product.productIdentifier == strIdentifier){
						product.productName = strName;
						product.productPriceString = string.Format(strFormat, strPriceString);
						
						// Owned unlocks replace the formatted price with "Purchased". The
						// tank-plus product counts as owned when its actor entry exists and is
						// unlocked.
						if(strIdentifier == "com.selnolia.metaldefense.UnlockSoldiers"){
							if(am.unlockAllSoldiers){
								product.productPriceString = "Purchased";	
							}
						}else if(strIdentifier == "com.selnolia.metaldefense.UnlockMachine"){
							if(am.unlockAllMachines){
								product.productPriceString = "Purchased";	
							}
						}else if(strIdentifier == "com.selnolia.metaldefense.TankPlus"){
							MDActorInfoManager.ActorInfo info = am.GetActorInfo(ACTOR_TYPE.Tank_Plus);
							if(info!=null && !info.locked){
								product.productPriceString = "Purchased";	
							}
						}
						
						product.UpdateProduct();
						product.gameObject.SetActive(true);
					}
				}
			}
		}

	}

	void OnClickBuyProduct(GameObject sender){
		MDAppProduct p = sender.GetComponent<MDAppProduct>();
		if (MDHelper.GetShopManager().Buy(p.productIdentifier, p.productPrice)) {
			
		} else {
			
		}
	}

	void OnTabGeneral(){
		if(_shopTabType!=SHOP_TAB_TYPE.General){
	
			// The tab being selected plays its tweens in reverse and the other tab plays forward.
			// The guard skips all of this when that tab is already selected.
			tweenBtnGeneral.Play(false);
			tweenBtnGeneral.Reset();
			tweenBtnGeneralBackground.Play(false);
			tweenBtnGeneralBackground.Reset();

			tweenBtnRune.Play(true);
			tweenBtnRune.Reset();
			tweenBtnRuneBackground.Play(true);
			tweenBtnRuneBackground.Reset();

			_shopTabType = SHOP_TAB_TYPE.General;
			shopGeneral.SetActive(true);
			shopRune.SetActive(false);
		}
	}

	void OnTabRune(){
		if(_shopTabType!=SHOP_TAB_TYPE.Rune){
			tweenBtnRune.Play(false);
			tweenBtnRune.Reset();
			tweenBtnRuneBackground.Play(false);
			tweenBtnRuneBackground.Reset();

			tweenBtnGeneral.Play(true);
			tweenBtnGeneral.Reset();
			tweenBtnGeneralBackground.Play(true);
			tweenBtnGeneralBackground.Reset();

			_shopTabType = SHOP_TAB_TYPE.Rune;
			shopGeneral.SetActive(false);
			shopRune.SetActive(true);
		}
	}

	void OnNextRune(){

	}

	void OnPreviewRune(){

	}

	MDAppProduct GetProduct(string strIdentifier){
		MDAppProduct product = null;
		// Returns the first product with a matching identifier, or null when none matches.
		foreach(MDAppProduct p in products){
			if(p.productIdentifier == strIdentifier){
				product = p;
				break;
			}
		}
		return product;
	}

	void DoBuyFinish(string strIdentifier){
		// if it is in game, don't tip because the shop will no be canceled.
		if(MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.game)
			return;

		if (strIdentifier == "com.selnolia.metaldefense.TankPlus" || strIdentifier == "com.selnolia.metaldefense.gift3"
			|| strIdentifier == "com.selnolia.metaldefense.gift2" || strIdentifier == "com.selnolia.metaldefense.gift4"
			|| strIdentifier == "com.selnolia.metaldefense.giftTank" || strIdentifier == "com.selnolia.metaldefense.LifeRestore")
			return;
		
		if(MDHelper.IsPhonePlatform()){
			// Falls back to the key "product" when no entry matches. The chosen name is passed
			// through LoadString again before it fills the Purchase_succ format.
			string strProduct = "product";
			MDAppProduct p = GetProduct(strIdentifier);
			if(p!=null){
				strProduct = p.productName;
			}
			string strTitle = MDHelper.LoadString("Purchase_title");
			string strMessage = string.Format(MDHelper.LoadString("Purchase_succ"), MDHelper.LoadString(strProduct));
			// Phone platforms use the native message box; others use the UI manager's box with the
			// same title and text.
			IphoneNative.showMessageBox(strTitle, strMessage);
		}else{
			string strProduct = "product";
			MDAppProduct p = GetProduct(strIdentifier);
			if(p!=null){
				strProduct = p.productName;
			}
			string strTitle = MDHelper.LoadString("Purchase_title");
			string strMessage = string.Format(MDHelper.LoadString("Purchase_succ"), MDHelper.LoadString(strProduct));
			MDHelper.GetUIManager().ShowMessageBox(strTitle, strMessage);
		}
		
	}

	void OnRestore(){
		MDHelper.GetShopManager().Restore();
	}

	void OnClickGift(){
		MDHelper.GetUIManager().ShowGiftWindow(true, false, false);
	}
	void OnClickGiftTank(){
		MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.GiftTank, true);
	}
	void OnPPCenter(){
	}
}
