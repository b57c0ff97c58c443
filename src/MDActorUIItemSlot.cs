/*
 * Drives a build-bar slot that buys a soldier, machine or strategy on click and then waits out a
 * cooldown. OnClick spends money through the current level, queues the actor on the player's
 * spawner and starts the cooldown. When the base slot reports completion, OnCompleted runs
 * CreateActor one frame later. CreateActor either asks the network manager to build the actor, on
 * a network game client that is not master, or creates it locally at the spawner. It then dequeues
 * the actor and refreshes every slot's enabled state.
 */
using UnityEngine;
using System.Collections;

public class MDActorUIItemSlot : MDUIItemSlot
{
    public ITEM_TYPE itemType;
    public ACTOR_TYPE actorType;
    public MDStrategy.Strategy_Type strategyType;
	public int grade;
	public int buildCostMoney;

    private bool _enable;
	public MDActorUIItemSlot():base()
	{
	}
	// Use this for initialization
	void Start () 
    {
        base.Start();
	}

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }
    /// <summary>
    /// Setting Enable toggles a child named Mask, which is shown while the slot is disabled; a slot
    /// without that child only stores the flag.
    /// </summary>
    public virtual bool Enable
    {
        get { return _enable; }
        set 
        {
            _enable = value;
            
            Transform mask = transform.Find("Mask");
            if (mask != null)
            {
                mask.gameObject.SetActive(!_enable);
            }
        } 
    }
    public virtual void Clear()
    {
		base.Clear ();
        itemType = ITEM_TYPE.None;
        actorType = ACTOR_TYPE.None;
        Enable = true;
    }
    public void OnClick()
    {   
        // Clicks are ignored while the cooldown runs or the slot is disabled.
        if (IsCD()) return;
        if (!_enable) return;
        if (itemType == ITEM_TYPE.Soldier || itemType == ITEM_TYPE.Machine)
        {
            if (MDHelper.GetGameManager().GetCurrentLevel().BuyActor(actorType))
            {
                //生成出兵台
                MDActorSpawner spawner = MDHelper.GetMyActorSpawner();
                spawner.AddBuildingActor(actorType);
                StartCD();
                
                MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_BUILD_ACTOR, MDMTAHelper.PARAM_TYPE, actorType.ToString());
                MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Build_soldier, true);
                MDHelper.GetGameManager().GetCurrentLevel().UpdateActorCount();

                MDHelper.GetUIManager().GetSceneUI().UpdateActorSlotEnable();
            }
            else if( MDHelper.GetGameManager().GetCurrentLevel().GetCurrentMoney() < buildCostMoney)
            {
                // Reached when the purchase fails and money is below buildCostMoney: the game
                // pauses and the small money shop opens. A failure with enough money does nothing.
                MDHelper.GetGameManager().Pause();
                string noCoinTip = MDHelper.LoadString("no_coins_tip");
                MDHelper.GetUIManager().ShowSmallMoneyShop(true,noCoinTip);
            }
        }
        else if (itemType == ITEM_TYPE.Strategy)
        {
            // A strategy purchase starts the hero's strategy at once and reuses the actor build
            // event key for tracking; nothing is queued on the spawner.
            if (MDHelper.GetGameManager().GetCurrentLevel().BuyStrategy(strategyType))
            {
                //激活战术技能
                MDHero hero = MDHelper.GetHero();
                hero.StartStrategy(strategyType);
                StartCD();

                Debug.Log("StartStrategy");

                MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_BUILD_ACTOR, MDMTAHelper.PARAM_TYPE, strategyType.ToString());
            }
        }
    }
    public override void OnCompleted()
    {
        StartCoroutine(CreateActor());
    }
	private void OnResetState()
	{
		// Resets the cooldown: build time becomes -1, and the slider is emptied and hidden.
		_buildTime = -1;
        sliderCD.sliderValue = 0;
        sliderCD.gameObject.SetActive(false);
	}
	private IEnumerator CreateActor()
    {
        yield return null;
        MDNetworkManager networkManager = MDHelper.GetNetworkManager();
        if (MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_game &&
            networkManager.IsMasterClient() == false)
        {
            if (itemType == ITEM_TYPE.Soldier || itemType == ITEM_TYPE.Machine)
            {
                MDActorSpawner spawner = MDHelper.GetMyActorSpawner();
                TUNE_TYPE tuneType = MDHelper.GetActorInfoManager().GetActorInfo(actorType).tuneType;
                // The slot's grade and the actor type's tune travel with the request, together
                // with this player's faction.
                networkManager.BuildActor(actorType, networkManager.GetMyFaction(), grade, tuneType);
                spawner.RemoveBuildingActor(actorType);
                MDHelper.GetGameManager().GetCurrentLevel().UpdateActorCount();
            }
            //等级已经相应发送了，很快就接收信息生成。
            sliderCD.gameObject.SetActive(false);
            MDHelper.GetUIManager().GetSceneUI().UpdateActorSlotEnable();
        }
        else
        {
            if (itemType == ITEM_TYPE.Soldier || itemType == ITEM_TYPE.Machine)
            {
                //生成出兵台
                MDActorSpawner spawner = MDHelper.GetMyActorSpawner();
                MDActor actor = MDHelper.GetActorInfoManager().CreateActor(actorType, spawner.spawnPosition, spawner.spawnDirection, spawner.faction, true);
                // When CreateActor returns null, the spawner keeps its queued entry and the actor
                // count is not updated.
                if (actor != null)
                {
                    // The new actor gets normal size, its type's tune and this slot's grade before
                    // it is dequeued.
                    actor.SetBigMode(false);
                    TUNE_TYPE tuneType = MDHelper.GetActorInfoManager().GetActorInfo(actorType).tuneType;
                    actor.SetTune(tuneType);
					actor.SetGrade(grade);
                    spawner.RemoveBuildingActor(actorType);
                    MDHelper.GetGameManager().GetCurrentLevel().UpdateActorCount();
                }
            }
            
            sliderCD.gameObject.SetActive(false);
            MDHelper.GetUIManager().GetSceneUI().UpdateActorSlotEnable();
        }
    }

}
