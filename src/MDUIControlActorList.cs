/*
 * Runs the unit-purchase panel. It shows one of three button lists (soldiers, machines or skills),
 * fills the money and star labels from the player, and tells every selection button to redraw
 * itself. Opening the panel hides the level control. Closing it refreshes the base's item
 * selection and brings the level control back. While an outside flag is set, each frame shows the
 * next unfinished soldier-buying tutorial tip until both steps are done.
 */
using UnityEngine;

public class MDUIControlActorList : MonoBehaviour
{
    public GameObject SoldierList;
    public GameObject MachineList;
    public GameObject SkillList;
    public UILabel labelMoney;
    public UILabel labelStars;
    public MDUIButtonActorSelect[] soldierActors;
    public MDUIButtonActorSelect[] machineActors;
    public MDUIButtonActorSelect[] skillActors;


    /// <summary>
    /// Set from outside through SetShowBuySoldierTip, and cleared by Update once both
    /// Buy_Soldier_Step2 and Buy_Soldier_Step3 are finished.
    /// </summary>
    bool _showBuySoldierTip = false;

	void Start ()
    {
	}
	
	void Update ()
    {
        if (_showBuySoldierTip)
        {
            // Step2 is checked before Step3, so the tips come in order, and the unfinished tip is
            // asked for again every frame while the flag is on.
            if (MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Buy_Soldier_Step2) == false)
            {

                MDHelper.GetTaskManager().ShowTaskTip(MDTaskManager.TASK_ID.Buy_Soldier_Step2, null);
            }
            else if (MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Buy_Soldier_Step3) == false)
            {
                MDHelper.GetTaskManager().ShowTaskTip(MDTaskManager.TASK_ID.Buy_Soldier_Step3, null);
            }
            else
            {
                _showBuySoldierTip = false;
            }

        }
	}

    public void SetShowBuySoldierTip(bool b)
    {
        _showBuySoldierTip = b;
    }

    /// <summary>
    /// Showing refreshes the labels and buttons before hiding the level control; hiding updates the
    /// base item selection before the level control comes back.
    /// </summary>
    public void Show(bool b)
    {
        this.gameObject.SetActive(b);

        if (b)
        {
            UpdateUI();
            MDHelper.GetUIManager().uiControlLevel.Show(false);
        }
        else
        {
            
            MDHelper.GetUIManager().uiControlBase.UpdateItemSelect();
            MDHelper.GetUIManager().uiControlLevel.Show(true);
        }
    }

    public enum LIST_TYPE
    {
        soldier,
        machine,
        skill,
        hero
    }

    public void ShowActorList(LIST_TYPE type)
    {
        // All three lists are hidden first, so at most one ends up active; LIST_TYPE.hero matches
        // no branch, which leaves all lists hidden but still refreshes the labels.
        SoldierList.SetActive(false);
        MachineList.SetActive(false);
        SkillList.SetActive(false);

        if (type == LIST_TYPE.soldier)
        {
            SoldierList.SetActive(true);
            // Clears the unlock-update flag for the list's item type, then redraws the base's
            // player info.
            MDHelper.GetPlayer().SetUnlockUpdateFlag(ITEM_TYPE.Soldier, false);
            MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
        }
        else if(type == LIST_TYPE.machine)
        {
            MachineList.SetActive(true);
            MDHelper.GetPlayer().SetUnlockUpdateFlag(ITEM_TYPE.Machine, false);
            MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
        }
        if (type == LIST_TYPE.skill)
        {
            SkillList.SetActive(true);
            // The skill list clears the flag for ITEM_TYPE.Waepon.
            MDHelper.GetPlayer().SetUnlockUpdateFlag(ITEM_TYPE.Waepon, false);
            MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
        }

        UpdateUI();
    }

    void ShowActorInfo(ACTOR_TYPE type)
    {
        MDActorInfoManager.ActorInfo info = MDHelper.GetActorInfoManager().GetActorInfo(type);

        MDHelper.GetUIManager().ShowActorTrain(type);
    }

    void ShowWeaponInfo(MDWeapon.WEAPON_TYPE type)
    {

        MDHelper.GetUIManager().ClearWindow();
        MDHelper.GetUIManager().uiControlSkillTrain.ShowWeaponInfo(type);
    }

    void ShowStrategyInfo(MDStrategy.Strategy_Type type)
    {
        MDHelper.GetUIManager().ClearWindow();
        MDHelper.GetUIManager().uiControlSkillTrain.ShowStrategyInfo(type);
    }

    void OnSelectActor(MDUIButtonActorSelect actorSelect)
    {
        // Picks the info view from the button's itemType: Soldier and Machine open actor training,
        // while Waepon, Strategy, Misc and Robot_Bullet clear the window first and then open the
        // matching view in the skill-train control; any other type does nothing.
        if (actorSelect.itemType == ITEM_TYPE.Machine || actorSelect.itemType == ITEM_TYPE.Soldier)
        {
            ShowActorInfo(actorSelect.actorType);
        }
        else if(actorSelect.itemType == ITEM_TYPE.Waepon)
        {
            ShowWeaponInfo(actorSelect.waeponType);
        }
        else if(actorSelect.itemType == ITEM_TYPE.Strategy)
        {
            ShowStrategyInfo(actorSelect.strategyType);
        }
        else if (actorSelect.itemType == ITEM_TYPE.Misc)
        {
            MDHelper.GetUIManager().ClearWindow();
            MDHelper.GetUIManager().uiControlSkillTrain.ShowStrategyItemInfo(actorSelect.strategyItemType);
        }
        else if (actorSelect.itemType == ITEM_TYPE.Robot_Bullet)
        {
            MDHelper.GetUIManager().ClearWindow();
            MDHelper.GetUIManager().uiControlSkillTrain.ShowRobotBulletInfo();
        }
    }

    public void OnClickSoldier()
    {      
        ShowActorList(LIST_TYPE.soldier);
    }

    public void OnClickMachine()
    {
        ShowActorList(LIST_TYPE.machine);
    }

    public void OnClickSkill()
    {
        ShowActorList(LIST_TYPE.skill);
    }

    public void UpdateUI()
    {
        // Every button in all three arrays is redrawn, whichever list is visible.
        labelMoney.text = MDHelper.GetPlayer().Money.ToString();
        labelStars.text = MDHelper.GetPlayer().stars.ToString();

        foreach (MDUIButtonActorSelect btnActor in soldierActors)
        {
            UpdateActorButton(btnActor);
        }

        foreach (MDUIButtonActorSelect btnActor in machineActors)
        {
            // A Tank or Tank_Plus button is given the current tank type before it redraws. The new
            // type stays on the button, so later calls start from that value.
            if (btnActor.actorType == ACTOR_TYPE.Tank || btnActor.actorType == ACTOR_TYPE.Tank_Plus)
                btnActor.actorType = MDHelper.GetActorInfoManager().GetTankType();
            UpdateActorButton(btnActor);
        }

        foreach (MDUIButtonActorSelect btnActor in skillActors)
        {
            UpdateActorButton(btnActor);
        }

    }

    void UpdateActorButton(MDUIButtonActorSelect btnActor)
    {        
        btnActor.UpdateUI();
    }

    /// <summary>
    /// Hides the panel through Show(false), so closing also restores the level control.
    /// </summary>
    void OnClose()
    {
        Show(false);
    }
}
