/*
 * Runs a timed bonus stage. ReStart spawns the bonus hero, records the start time and activates
 * the object so Update runs. Once totalTime has passed, UpdateTime sets the finish flag and calls
 * the hero's Victory; until then it reports progress to the bonus UI. UpdateFinish waits two more
 * seconds before Finish pays out and Clear tears the stage down. _startTime and _finishTime use -1
 * to mean "not running" and "not finished".
 */
using UnityEngine;

/// <summary>
/// 奖励关卡.(拉霸机启动关卡)
/// </summary>
public class MDLevelBonus : MonoBehaviour {

    /// <summary>
    /// 拉霸机时间
    /// </summary>
    public float totalTime;

    /// <summary>
    /// 赚到的金币
    /// </summary>
    float _earnMoney;

    /// <summary>
    /// 开始计时
    /// </summary>
    float _startTime;

    /// <summary>
    /// 结束计时
    /// </summary>
    float _finishTime;

    /// <summary>
    /// 双倍金币
    /// </summary>
    MDHeroBonus _heroBonus;

	// Use this for initialization
	void Start () {
        _finishTime = -1;
        UpdateTime();
    }
	
	// Update is called once per frame
	void Update () {
        UpdateTime();
        UpdateFinish();
    }

    /// <summary>
    /// 更新时间
    /// </summary>
    void UpdateTime()
    {
        if (_startTime != -1)
        {
            // The _finishTime check makes this branch fire once per run, because SetFinishFlag
            // stamps _finishTime and later frames fall through to the progress update.
            if (Time.time > _startTime + totalTime && _finishTime == -1)
            {
                SetFinishFlag(true);

                _heroBonus.Victory();
            }
            else
            {
                // Progress is a fraction of the run, e.g. 15 seconds into a 30 second totalTime
                // sends 0.5.
                MDHelper.GetUIManager().uiControlSceneBonus.UpdateTime((Time.time - _startTime) / totalTime);
            }
            UpdateFinish();
        }
    }

    /// <summary>
    /// 设置结束标识
    /// </summary>
    public void SetFinishFlag(bool victory)
    {
        _finishTime = Time.time;

        MDHelper.GetSoundManager().StopSound(MDHelper.GetLevelMusic(MDSceneControl.SCENE_TYPE.Bonus), false);
        MDHelper.GetSoundManager().PlaySound("Victory", false, true, false);
    }

    /// <summary>
    /// 更新结束标识
    /// </summary>
    void UpdateFinish()
    {
        // Keeps a two-second gap between the finish flag and the payout, e.g. flagged at 40.0,
        // Finish runs on the first frame after 42.0.
        if (_finishTime != -1 && Time.time > _finishTime + 2)
        {
            Finish();
        }
    }

    /// <summary>
    /// 关卡结束
    /// </summary>
    public void Finish()
    {
        // 游戏暂停
        MDHelper.GetGameManager().Pause();

        // 赚金币
        MDStrategyItemManager.tagStrategyItemInfo info = MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.MoneyEarn);
        float percent = info.GetValue1();
        // Earned money is scaled by the strategy item's first value, e.g. 100 coins with a value
        // of 1.5 adds 150; the result screen below gets the unscaled amount.
        MDHelper.GetPlayer().Money += (int)((float)_heroBonus.GetMoney() * percent);

        MDHelper.GetUIManager().ShowBonusResult(_heroBonus.GetMoney());

        // Clear resets both timers to -1, so IsFinished turns false and UpdateTime stops acting.
        Clear();
    }

    /// <summary>
    /// 关卡开始
    /// </summary>
    public void ReStart()
    {
        // 主角
        MDActor actor = null;

        ACTOR_TYPE bonusHero = ACTOR_TYPE.Hero_Bonus_Male;
        if (MDHelper.GetPlayer().GetHeroType() == "Female")
        {
            bonusHero = ACTOR_TYPE.Hero_Bonus_Female;
        }

        TUNE_TYPE tuneType = TUNE_TYPE.None;
        MDHelper.GetSceneControl().SetSeneType(MDSceneControl.SCENE_TYPE.Bonus);
        actor = MDHelper.GetActorInfoManager().CreateActor(bonusHero, Vector3.zero, MDHelper.g_vecDirRight, FACTION.RED, false);

        // 更换
        _heroBonus = actor.GetComponent<MDHeroBonus>();
        _heroBonus.InitHero();
        MDHelper.GetGameManager().heroBonus = _heroBonus;

        MDHelper.GetPlayer().ClearbonusLevelPoints();
        // Timing starts only after the hero is initialised and the player's bonus points are
        // cleared.
        _startTime = Time.time;

        this.gameObject.SetActive(true);
        MDHelper.GetSoundManager().ClearSound();
        MDHelper.GetSoundManager().PlaySound(MDHelper.GetLevelMusic(MDSceneControl.SCENE_TYPE.Bonus), true, false, false);
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// 关卡结束
    /// </summary>
    public void Clear()
    {
        _startTime = -1;
        _finishTime = -1;

        MDHelper.GetActorInfoManager().ClearActor();
        this._heroBonus = null;

        this.gameObject.SetActive(false);
        // Leaves bonus play at the game's speed scale instead of the 1.0 forced in ReStart.
        Time.timeScale = MDHelper.GetGameSpeedScale();
        MDHelper.GetSceneControl().SetSeneType(MDSceneControl.SCENE_TYPE.None);
    }

    /// <summary>
    /// 是否结束
    /// </summary>
    public bool IsFinished()
    {
        return _finishTime != -1;
    }
}
