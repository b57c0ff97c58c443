/*
 * Shows the level bonus panel. ShowResult fills in and animates the earned money, and
 * OnReturnToLevel stops the victory sound, hides the panel and sets the game state back to level.
 */
using UnityEngine;

public class MDUILevelBonusResult : MDUIControl
{
	public MDUIMoneyAniamtion moneyAnimation;
	public UILabel moneyPlus;
	private int _money = 0;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	private void UpdateUI()
	{
		moneyAnimation.Money = _money;
	}

	public void ShowResult(int money)
	{
		MDStrategyItemManager.tagStrategyItemInfo item = MDHelper.GetStrategyItemManager().
			GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.MoneyEarn);

		// Value1 of the money-earn strategy item is shown as a multiplier label only when it
		// exceeds 1; for example, 1.5 is shown as "X1.5".
		float moneyPlusPercent = item.GetValue1();
		if (moneyPlusPercent > 1f)
		{
			moneyPlus.text = "X" + moneyPlusPercent.ToString();
			moneyPlus.gameObject.SetActive(true);
		}
		else
		{
			moneyPlus.gameObject.SetActive(false);
		}

		_money = money;
		moneyAnimation.Money = _money;
		moneyAnimation.StartAnimation(0.2f, string.Empty);

		gameObject.SetActive(true);
	}

	void OnClose()
	{
		gameObject.SetActive(false);
	}

	public void OnReturnToLevel()
	{
		MDHelper.GetSoundManager().StopSound("Victory", false);
		gameObject.SetActive(false);
		MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
	}
}
