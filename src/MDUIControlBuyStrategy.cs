/*
 * Offers one strategy skill for purchase. ShowStrategy stores the type, fills the sprite and
 * localized texts from the strategy manager, then shows the panel. Buy maps the type to a store
 * product ID and passes it to the shop manager. Both buy and close hide the panel and resume the
 * game.
 */
using UnityEngine;

public class MDUIControlBuyStrategy : MDUIControl
{
	public UISprite spriteStrategy;
	public UILabel labelTitle;
	public UILabel labelContent;
    public UILabel labelName;
    public UILabel labelBuyBtn;

	MDStrategy.Strategy_Type _strategyType;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

	public void ShowStrategy(MDStrategy.Strategy_Type type)
	{
		_strategyType = type;
		UpdateUI();
		Show(true);
	}

	void UpdateUI()
	{
		string nameName = string.Empty;
		MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(_strategyType);
		// With no info for the type, the previous sprite and texts stay; only the button label is
		// refreshed.
		if (info != null)
		{
			spriteStrategy.spriteName = info.spriteName;
			labelTitle.text = MDHelper.LoadString(info.strategyName);
			labelName.text = MDHelper.LoadString(info.strategyName);
			labelContent.text = MDHelper.LoadString(info.description);
		}

		string  str = MDHelper.LoadString("Buy");
        labelBuyBtn.text = str;
	}

	void OnClose()
	{
		Show(false);

		MDHelper.GetGameManager().Resume();
	}

	void OnBuy()
	{
		string productID = string.Empty;
		if (_strategyType == MDStrategy.Strategy_Type.Fire)
		{
			productID = "com.selnolia.metaldefense.SkillFire";
		}
		else if (_strategyType == MDStrategy.Strategy_Type.Ice)
		{
			productID = "com.selnolia.metaldefense.SkillIce";
		}
		else if (_strategyType == MDStrategy.Strategy_Type.Thunder)
		{
			productID = "com.selnolia.metaldefense.SkillThunder";
		}
		else if (_strategyType == MDStrategy.Strategy_Type.Protecter)
		{
			productID = "com.selnolia.metaldefense.SkillShield";
		}

		// Types without a mapping reach the shop manager with an empty product ID.
		MDHelper.GetShopManager().Buy(productID, 0.0f);

		OnClose();
	}
}
