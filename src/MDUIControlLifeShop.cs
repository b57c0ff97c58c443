/*
 * Runs the life shop popup: Android players see a purchase button, other platforms see exchange
 * buttons. Exchanges and recovery go through the player object, and a purchase reported by the
 * shop manager's onBuyEvent for the life-restore product closes the popup with a success message.
 */
using UnityEngine;

public class MDUIControlLifeShop : MDUIControl
{
	public GameObject buyObject;
	public GameObject exchangeObject;

	public UILabel labelBuyBtn;

	void Start()
	{
		MDHelper.GetShopManager().onBuyEvent += OnBuyProduct;

		UpdateUI();
	}

	void Update()
	{
		
	}

	void OnClose()
	{
		Show(false);
	}

	void OnExchange1(GameObject sender)
	{
		if (MDHelper.GetPlayer().BuyLife(1))
		{
			MDHelper.GetSoundManager().PlaySound("LevelUp");
		}
		else
		{

		}
	}

	void OnExchangeInfinity(GameObject sender)
	{
		if (MDHelper.GetPlayer().BuyLife(-1))
		{
			MDHelper.GetSoundManager().PlaySound("LevelUp");

			Show(false);

			MDHelper.GetUIManager().ShowMessageBoxLocalize("Exchange_Life", "Exchange_Life_Succ");
		}
		else
		{

		}
	}

	void OnExchangeRecover()
	{
		if (MDHelper.GetPlayer().RecoverLife())
		{
			MDHelper.GetSoundManager().PlaySound("LevelUp");

			MDHelper.GetUIManager().ShowMessageBoxLocalize("Recover_Life", "Recover_Life_Succ");

			Show(false);
		}
		else
		{

		}
	}

	void OnBuyProduct(string productIdentifier, bool b)
	{
		if (b)
		{
			DoBuyFinish(productIdentifier);
		}
	}

	void DoBuyFinish(string productIdentifier)
	{
		if (productIdentifier == "com.selnolia.metaldefense.LifeRestore")
		{
			MDHelper.GetSoundManager().PlaySound("LevelUp");

			MDHelper.GetUIManager().ShowMessageBoxLocalize("Recover_Life", "Recover_Life_Succ");

			Show(false);
		}
	}

	void UpdateUI()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			buyObject.SetActive(true);
			exchangeObject.SetActive(false);
		}
		else
		{
			buyObject.SetActive(false);
			exchangeObject.SetActive(true);
		}

		string strBuy = MDHelper.LoadString("Buy");
		labelBuyBtn.text = strBuy;
	}
}
