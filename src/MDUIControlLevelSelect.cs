/*
 * Runs the level-select screen, which switches between a scrolling list of level groups ("big"
 * levels) and the levels inside the chosen group. Start subscribes to the group scroll panel,
 * refreshes the groups and scrolls to a remembered or just-unlocked group, and Show(true) goes
 * through ShowNext to refresh the same way. The selected group in levelBigSelected decides which
 * half is visible and whether the back button shows. PreviewLabs.PlayerPrefs keys remember which
 * guide hands were already seen and the last group scrolled to. Update keeps pushing tutorial task
 * tips until their tasks are finished.
 */
using UnityEngine;
using SmoothMoves;

using PreviewLabs;

public class MDUIControlLevelSelect : MonoBehaviour
{
	public MDLevelSelect levelRandomObject;
	public MDLevelSelect[] levelSelectObjects;
	public MDLevelBigSelect[] levelBigSelectObjects;

	public GameObject LevelBig;
	public GameObject LevelSmall;
	/// <summary>
	/// Null while the group list is shown; set by SetLevelBig to open that group's levels.
	/// </summary>
	MDLevelBig levelBigSelected;
	public MDUIScrollPanelControl levelBigScrollPanel;

	public UILabel labelMoney;
	public UILabel labelStars;
	public MDUIControlLevelInfo uiControlLevelInfo;

	public GameObject levelObject;

	public GameObject levelRandomLeaderboard;

	public GameObject objBackButton;

	/// <summary>
	/// Set from outside through SetShowBuySoldierTip; Update clears it once the Buy_Soldier task is
	/// done.
	/// </summary>
	bool _showBuySoldierTip = false;
	/// <summary>
	/// Keeps UpdateShowGift from opening the first gift window more than once for this instance.
	/// </summary>
	bool _showGift = false;
	/// <summary>
	/// Starts true so the level-select tutorial tips run from the first frame.
	/// </summary>
	bool _showTechTip = true;

	void Start()
	{
		levelBigScrollPanel.ScrollChangeEvent += OnLevelBigScrollChange;

		UpdateLevelBig();

		DetectLevel(true);
	}

	public void SetShowBuySoldierTip(bool b)
	{
		_showBuySoldierTip = b;
	}

	void Update()
	{
		if (_showTechTip)
		{
			if (!MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Select_Level_Big))
			{
				MDHelper.GetTaskManager().ShowTaskTip(MDTaskManager.TASK_ID.Select_Level_Big, null);
			}
			else if (!MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Select_Level))
			{
				MDHelper.GetTaskManager().ShowTaskTip(MDTaskManager.TASK_ID.Select_Level, null);
			}
			else
			{
				_showTechTip = false;
			}
		}

		if (_showBuySoldierTip)
		{
			if (!MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Buy_Soldier))
			{
				MDHelper.GetTaskManager().ShowTaskTip(MDTaskManager.TASK_ID.Buy_Soldier, null);
			}
			else
			{
				_showBuySoldierTip = false;
			}
		}
	}

	void OnCammand(MDUIMenuControl.COMMAND id)
	{
		if (id == MDUIMenuControl.COMMAND.LevelSmall)
		{
		}
	}

	public void Show(bool b)
	{
		gameObject.SetActive(b);

		if (b)
		{
			MDHelper.GetPlayer().ShowUnlockItem();

			ShowNext();

			MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();

			UpdateShowGift();
		}
	}

	public void SetLevelBig(MDLevelBig level)
	{
		levelBigSelected = level;

		UpdateLevel();

		if (!PreviewLabs.PlayerPrefs.GetBool("guide_levelbig"))
		{
			PreviewLabs.PlayerPrefs.SetBool("guide_levelbig", true);
		}
	}

	void UpdateLevelBig()
	{
		foreach (MDLevelBigSelect levelBigSelect in levelBigSelectObjects)
		{
			levelBigSelect.UpdateLevelBig();
		}

		DetectLevel();

		var tip = LevelBig.gameObject.transform.FindChild("Tip_Hand");
		if (tip != null)
		{
			if (!PreviewLabs.PlayerPrefs.GetBool("guide_levelbig"))
			{
				tip.gameObject.SetActive(true);
			}
			else
			{
				tip.gameObject.SetActive(false);
			}
		}

		UpdateUI();
	}

	public void UpdateLevel()
	{
		if (levelBigSelected != null)
		{
			LevelBig.SetActive(false);
			LevelSmall.SetActive(true);

			if (levelBigSelected.levelName == "Infinity Challenge")
			{
				for (int i=0; i<levelSelectObjects.Length; i++)
				{
					levelSelectObjects[i].gameObject.SetActive(false);
				}

				levelRandomLeaderboard.gameObject.SetActive(false);

				levelRandomObject.gameObject.SetActive(true);

				levelRandomObject.SetLevel(levelBigSelected.levels[0]);
			}
			else
			{
				levelRandomLeaderboard.gameObject.SetActive(false);

				levelRandomObject.gameObject.SetActive(false);

				for (int i=0; i<levelSelectObjects.Length; i++)
				{
					if (i < levelBigSelected.levels.Length)
					{
						var level = levelBigSelected.levels[i];

						levelSelectObjects[i].SetLevel(level);

						levelSelectObjects[i].gameObject.SetActive(true);
					}
					else
					{
						levelSelectObjects[i].gameObject.SetActive(false);
					}


				}

				// The guide hand hangs under the first slot and stays visible until a level is
				// clicked once ("guide_level").
				var tip = levelSelectObjects[0].transform.FindChild("Tip_Hand");
				if (tip != null)
				{
					if (!PreviewLabs.PlayerPrefs.GetBool("guide_level"))
					{
						tip.gameObject.SetActive(true);
					}
					else
					{
						tip.gameObject.SetActive(false);
					}
				}
			}





		}
		else
		{
			LevelBig.SetActive(true);
			LevelSmall.SetActive(false);
		}

		UpdateUI();
	}

	public void OnBack()
	{
		uiControlLevelInfo.Show(false);

		if (levelBigSelected == null)
		{
			MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
		}
		else
		{
			SetLevelBig(null);
		}

		MDHelper.GetUIManager().ClearWindow();

		MDHelper.GetUIManager().uiControlActorList.Show(false);
	}

	void UpdateUI()
	{
		labelMoney.text = MDHelper.GetPlayer().Money.ToString();
		labelStars.text = MDHelper.GetPlayer().stars.ToString();

		bool b = levelBigSelected != null;

		objBackButton.SetActive(b);
	}

	void OnClickLevel(GameObject sender)
	{
		MDLevelSelect levelSelect = sender.GetComponent<MDLevelSelect>();

		if (levelSelect != null && levelSelect.level != null && !levelSelect.level.Locked)
		{
			uiControlLevelInfo.SetLevel(levelSelect.level);

			uiControlLevelInfo.Show(true);

			if (!PreviewLabs.PlayerPrefs.GetBool("guide_level"))
			{
				PreviewLabs.PlayerPrefs.SetBool("guide_level", true);

				UpdateLevel();
			}
		}
	}

	void ShowNext()
	{
		levelObject.SetActive(true);	

		UpdateLevelBig();

		UpdateUI();
	}

	void OnCloseUnlockItem()
	{
		ShowNext();
	}

	public void DetectLevel(bool recenterAll = false)
	{
		bool bAnimate = false;
		bool bCenter = false;

		string nameUnlockLevelbig = PreviewLabs.PlayerPrefs.GetString("levelbig_unlock_index");
		string nameLastLevelbig = PreviewLabs.PlayerPrefs.GetString("levelbig_last_index");

		bool bOpenLevel = false;
		int indexLevelbig = -1;
		if (!string.IsNullOrEmpty(nameUnlockLevelbig))
		{
			for (int i=0; i<levelBigSelectObjects.Length; i++)
			{
				if (levelBigSelectObjects[i].levelBig.levelName == nameUnlockLevelbig)
				{
					bOpenLevel = true;

					bAnimate = false;

					indexLevelbig = i;

					bCenter = true;
					break;
				}
			}
		}

		if (indexLevelbig == -1 && !string.IsNullOrEmpty(nameLastLevelbig))
		{
			for (int i=0; i<levelBigSelectObjects.Length; i++)
			{
				if (levelBigSelectObjects[i].levelBig.levelName == nameLastLevelbig)
				{
					indexLevelbig = i;
					break;
				}
			}
		}

		if (indexLevelbig > 0)
		{
			levelBigScrollPanel.SetScrollIndex(indexLevelbig, bAnimate);
			if (bCenter || recenterAll)
			{
				// Recenter runs with spring strength 500, then 8 is put back for later centering.
				levelBigScrollPanel.ScrollCenterOnChild.springStrength = 500f;
				levelBigScrollPanel.ScrollCenterOnChild.Recenter();
				levelBigScrollPanel.ScrollCenterOnChild.springStrength = 8f;
			}

			if (bOpenLevel)
			{
				SetLevelBig(null);
			}
		}
	}

	void OnLevelBigScrollChange(int index)
	{
		if (index >= 0 && index < levelBigSelectObjects.Length)
		{
			if (levelBigSelectObjects[index].levelBig != null)
			{
				PreviewLabs.PlayerPrefs.SetString("levelbig_last_index", levelBigSelectObjects[index].levelBig.levelName);
			}
		}
	}

	void OnClickChallengeLeaderboard()
	{
		MDHelper.GetGameCenterManager().ShowChallengeLeaderboard();
	}

	public void UpdateShowGift()
	{
		bool b = MDHelper.GetActivityManager().CanDoDailyAward();
		if (b)
		{
			MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Dial, true);
		}
		else if (!PreviewLabs.PlayerPrefs.GetBool("guide_buy_gift") && !_showGift)
		{
			_showGift = true;
			MDHelper.GetUIManager().ShowGiftWindow(true, false, true);
			return;
		}

		if (MDHelper.GetPlayer().Stars >= 15)
		{
			if (!PreviewLabs.PlayerPrefs.GetBool("guide_buy_gift"))
			{
				if (!PreviewLabs.PlayerPrefs.GetBool("guide_show_gift") || !_showGift)
				{
					_showGift = true;

					if (MDHelper.GetActivityManager().CanShowGift())
					{
						MDHelper.GetUIManager().ShowGiftWindow(true, false, false);
						MDHelper.GetActivityManager().ResetShowGiftTime();
					}
				}
			}
			else if (MDHelper.GetPlayer().Stars >= 40 && !PreviewLabs.PlayerPrefs.GetBool("guide_buy_giftTank"))
			{
				if (!PreviewLabs.PlayerPrefs.GetBool("guide_show_giftTank") || !_showGift)
				{
					_showGift = true;

					if (MDHelper.GetActivityManager().CanShowGift())
					{
						MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.GiftTank, true);
						MDHelper.GetActivityManager().ResetShowGiftTime();
					}
				}
			}
		}
	}
}
