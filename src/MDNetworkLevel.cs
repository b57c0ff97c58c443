/*
 * A networked two-player versus level built on MDLevel: each frame it adds build money and bullets
 * on the player-1 side, which forwards those amounts through the network manager, then checks
 * whether the match has ended. ReStart must run first; it resets the counters and timers, switches
 * the spawners to network spawning, picks the scene and creates only the local faction's hero,
 * while the opposing hero arrives through SetHero. The first of ShowResult or DoEscape to run
 * records finishTime and _winFaction, plays the result sound and changes Honors. Two game-time
 * units later Finish reports the result, clears the level and deactivates it. The money shown is
 * _moneyBase minus _buildCost, raised by AddBuildMoney and lowered by BuyActor.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Network  level.
/// </summary>
public class MDNetworkLevel : MDLevel
{
    /// <summary>
    /// Build money added per interval while no moneyAddInfo entry's time has passed yet.
    /// </summary>
    public int moneyAddOnce;
    /// <summary>
    /// Minimum gap in MDGameManager.timeGame between two money top-ups.
    /// </summary>
    public float moneyAddInterval;
    /// <summary>
    /// Bullets added per top-up, every bulletAddInterval of game time.
    /// </summary>
    public int bulletAddOnce;
    public float bulletAddInterval;

    /// <summary>
    /// Serializable so the moneyAddInfo array can be edited in the Unity inspector; each entry
    /// pairs a time since level start with the amount used once that time has passed.
    /// </summary>
    [System.Serializable]
    public class tagMoneyAddInfo
    {
        public float time;
        public int moneyAdd;
    }

    public tagMoneyAddInfo[] moneyAddInfo;

    /// <summary>
    /// ReStart creates only the local faction's hero, so the other one is filled in by SetHero; the
    /// game-over check runs only while both are set.
    /// </summary>
    private MDHero heroRed;
    private MDHero heroBlack;
    private int moneyCostRed = 0;
    private int moneyCostBlack = 0;
    /// <summary>
    /// Copied from the player's Money in ReStart; here it only feeds the local total computed in
    /// UpdateMoney.
    /// </summary>
    private int _playMoney; //玩家当前的钱
    /// <summary>
    /// Both timestamps are set to the restart time, so the first top-ups come one full interval
    /// after ReStart.
    /// </summary>
    private float _lastAddMoneyTime;
    private float _lastAddBulletTime;

    /// <summary>
    /// Set by DoEscape or ShowResult and read by Finish to decide which result screen the local
    /// player sees.
    /// </summary>
    private FACTION _winFaction;


    #region mono
    // Use this for initialization
    void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// The faction passed in loses and the other faction wins, e.g. RED escapes, so BLACK wins. The
    /// finishTime == -1 guard lets only the first end event count, and any later DoEscape or
    /// ShowResult does nothing.
    /// </summary>
    public void DoEscape(FACTION faction)
    {
        if(finishTime == -1)
        {
            finishTime = MDGameManager.timeGame;
            if(faction == FACTION.RED)
            {
                _winFaction = FACTION.BLACK;
            }
            else
            {
                _winFaction = FACTION.RED;
            }

            //play sound victory or defeated
            if(_winFaction == MDHelper.GetMyFaction())
            {
                MDHelper.GetSoundManager().PlaySound("Victory", false, true);
            }
            else
            {
                MDHelper.GetSoundManager().PlaySound("Defeated", false, true);
            }

            //VSState
            bool isMaxWon = (MDHelper.GetNetworkManager().GetMyFaction() == _winFaction);
            // A win gives +8 Honors and a loss gives -10, so one win plus one loss nets -2.
            if (isMaxWon == true)
            {
                MDHelper.GetPlayer().Honors += 8;
            }
            else
            {
                MDHelper.GetPlayer().Honors -= 10;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        // This override does not call base.Update, so only these three steps run each frame:
        // money, then bullets, then the end check.
        UpdateAddMoney();
        UpdateAddBullet();
        UpdateNeworkLevel();
    }

    /// <summary>
    /// Only the master client decides the winner. It applies the result locally and also sends it
    /// through the network manager. Red's health is checked first, so if both heroes reach zero in
    /// the same frame, BLACK wins.
    /// </summary>
    private void UpdateNeworkLevel()
    {
        //chect game over 
        if (finishTime == -1)
        {
            //主世界测控制是否胜利
            if (true == MDHelper.GetNetworkManager().IsMasterClient() && null != heroRed && null != heroBlack)
            {
                bool bIsFinished = false;
                FACTION faction = FACTION.BLACK;
                if (heroRed.heroActor.actorState._healthLeft <= 0)
                {
                    faction = FACTION.BLACK;
                    bIsFinished = true;
                }
                else if (heroBlack.heroActor.actorState._healthLeft <= 0)
                {
                    faction = FACTION.RED;
                    bIsFinished = true;
                }
                if (bIsFinished)
                {
                    ShowResult(faction);
                    MDHelper.GetNetworkManager().ShowResult(faction);
                }
            }
        }
        else if (finishTime != -1 && MDGameManager.timeGame >= finishTime + 2)
        {
            Finish();
        }
    }

    private void UpdateAddMoney()
    {
        // Only player 1 generates money; AddBuildMoney then forwards each amount to the other
        // player.
        if (!MDHelper.GetNetworkManager().IsPlayer1())
        {
            return;
        }
        // With interval 5, last add at 10 and timeGame 15.2, money is added and the timestamp
        // becomes 15.2 rather than 15, so frame overshoot delays the next top-up.
        if ((MDGameManager.timeGame - _lastAddMoneyTime) >= moneyAddInterval)
        {
            // Every entry whose time has passed overwrites the amount, so the last passed entry
            // in array order wins; entries must be sorted by ascending time for the amount to step
            // up over the match. If none has passed, moneyAddOnce is used.
            int moneyAdd = moneyAddOnce;
            foreach (tagMoneyAddInfo info in moneyAddInfo)
            {
                // The comparison is strictly greater: an entry with time 30 applies only after
                // more than 30 units since _levelStartTime.
                if ((MDGameManager.timeGame - _levelStartTime) > info.time)
                {
                    // Only the local amount changes; the serialized field keeps its value.
                    moneyAdd = info.moneyAdd;
                }
            }
            AddBuildMoney(moneyAdd);
            _lastAddMoneyTime = MDGameManager.timeGame;
        }
    }

    private void UpdateAddBullet()
    {
        if(!MDHelper.GetNetworkManager().IsPlayer1())
        {
            return;
        }
        // Same timing scheme as money, but with a fixed amount and no schedule.
        if ((MDGameManager.timeGame - _lastAddBulletTime) >= bulletAddInterval)
        {
            AddBullet(bulletAddOnce);
            _lastAddBulletTime = MDGameManager.timeGame;
        }
    }

    /// <summary>
    /// The bullets are sent through the network manager on player 1 and always added to the local
    /// hero returned by MDHelper.GetHero.
    /// </summary>
    private void AddBullet(int n)
    {
        if(MDHelper.GetNetworkManager().IsPlayer1())
        {
            MDHelper.GetNetworkManager().AddBullet(n);
        }
        MDHelper.GetHero().AddBullet(n);
    }
    #endregion


    #region actor control

    /// <summary>
    /// Both factions' counts go to the scene UI, even though ReStart shows the count only for the
    /// local faction.
    /// </summary>
    public override void UpdateActorCount()
    {
        int iCount = MDHelper.GetRedActorSpawner().GetExistActorCount();
        int iMax = MDHelper.GetRedActorSpawner().maxCount;
        MDHelper.GetUIManager().GetSceneUI().SetActorCount(iCount, iMax, FACTION.RED);
        iCount = MDHelper.GetBlackActorSpawner().GetExistActorCount();
        iMax = MDHelper.GetBlackActorSpawner().maxCount;
        MDHelper.GetUIManager().GetSceneUI().SetActorCount(iCount, iMax, FACTION.BLACK);
    }

    #endregion

    #region level control
    public override void ReStart()
    {
        Debug.Log("NetworkLevel Restart");
        _started = true;
        gameObject.SetActive(true);
        finishTime = -1.0f;
        _levelStartTime = MDGameManager.timeGame;
        _lastAddBulletTime = MDGameManager.timeGame;
        _lastAddMoneyTime = MDGameManager.timeGame;
        _spawnCount = 0;
        _buildCost = 0;
        _awardMoney = 0;
        _currentScore = 0;
        _comboBonusMoney = 0;
        // The starting build budget is 5000, and with _buildCost at 0 the UI shows 5000 until
        // money is added or spent.
        _moneyBase = 5000;

        //update player
        _playMoney = MDHelper.GetPlayer().Money;

        //clear actor spawner
        actorSpawnerBlack.Clear();
        actorSpawnerRed.Clear();
        actorSpawnerRed.SetNetworkSpawn(true);
        actorSpawnerBlack.SetNetworkSpawn(true);
        MDHelper.GetActorInfoManager().SetNetworkSpawn(true);

        UpdateActorCount();

        //show ui
        MDUIControlScene ui = MDHelper.GetUIManager().GetSceneUI();

        _currentSceneType = sceneType;
        if (_currentSceneType == MDSceneControl.SCENE_TYPE.None)
        {
            // Random.Range with int arguments excludes the upper bound, so this picks scene type
            // 1, 2 or 3.
            int iType = Random.Range(1, 4);
            _currentSceneType = (MDSceneControl.SCENE_TYPE)iType;
        }
        MDHelper.GetSceneControl().SetSeneType(_currentSceneType);

        //create hero
        if (MDHelper.GetNetworkManager().GetMyFaction() == FACTION.RED)
        {
            ACTOR_TYPE heroType = ACTOR_TYPE.Hero;
            if(MDHelper.GetPlayer().GetHeroType() == "Female")
            {
                heroType = ACTOR_TYPE.HeroFemale;
            }
            Vector3 position = MDHelper.GetHeroSpawnPosition(true);
            MDActor hero = MDHelper.GetActorInfoManager().CreateActor(heroType, position, new Vector3(1.0f, 0.0f, 0.0f), FACTION.RED, false);
            heroRed = hero.GetComponent<MDHero>();
            heroRed.ChangeWeapon(MDHelper.GetPlayer().GetWeaponType());
            heroRed.autoShoot = false;
            MDHelper.GetGameManager().SetHero(heroRed);
            heroRed.heroActor.fxDead = MDHelper.GetSceneControl().GetHeroDestoryFX();

            ui.ShowBulletCount(true, FACTION.RED);
            ui.ShowBulletCount(false, FACTION.BLACK);
            ui.ShowActorCount(true, FACTION.RED);
            ui.ShowActorCount(false, FACTION.BLACK);
            
            //give the hero one vs chance
            heroRed.AddBullet(1);
        }
        else
        {
            ACTOR_TYPE heroType = ACTOR_TYPE.Hero;
            if (MDHelper.GetPlayer().GetHeroType() == "Female")
            {
                heroType = ACTOR_TYPE.HeroFemale;
            }
            Vector3 position = MDHelper.GetHeroSpawnPosition(false);
            MDActor hero = MDHelper.GetActorInfoManager().CreateActor(heroType, position, new Vector3(-1.0f, 0.0f, 0.0f), FACTION.BLACK, false);
            heroBlack = hero.GetComponent<MDHero>();
            heroBlack.ChangeWeapon(MDHelper.GetPlayer().GetWeaponType());
            heroBlack.autoShoot = false;
            MDHelper.GetGameManager().SetHero(heroBlack);
            heroBlack.heroActor.fxDead = MDHelper.GetSceneControl().GetHeroDestoryFX();

            ui.ShowBulletCount(true, FACTION.BLACK);
            ui.ShowBulletCount(false, FACTION.RED);
            ui.ShowActorCount(true, FACTION.BLACK);
            ui.ShowActorCount(false, FACTION.RED);

            //give the hero one vs chance
            heroBlack.AddBullet(1);
        }

        ui.shopObject.SetActive(false);

        MDHelper.GetSoundManager().ClearSound();
        MDHelper.GetSoundManager().PlaySound(MDHelper.GetLevelMusic(_currentSceneType), true);

        UpdateActorCount();

        MDHelper.GetNetworkManager().ShowVSPlayFirstTip();
    }

    /// <summary>
    /// Clear empties FX, both spawners and all actors, resets the scene type to None and then stops
    /// the level.
    /// </summary>
    public override void Clear()
    {
        MDHelper.GetFXManager().ClearFX();
        actorSpawnerBlack.Clear();
        actorSpawnerRed.Clear();
        MDHelper.GetActorInfoManager().ClearActor();
        MDHelper.GetSceneControl().SetSeneType(MDSceneControl.SCENE_TYPE.None);
        Stop();
    }

    /// <summary>
    /// Reached only from UpdateNeworkLevel once the two-unit delay has passed. The result shown
    /// compares the network manager's faction with _winFaction.
    /// </summary>
    protected virtual void Finish()
    {
        //for vs state
        bool isMaxWon = (MDHelper.GetNetworkManager().GetMyFaction() == _winFaction);
        MDHelper.GetNetworkManager().FinishLevel();
        MDHelper.GetUIManager().ShowVSResult(isMaxWon, true);
        MDHelper.GetActorInfoManager().ClearActor();
        Clear();
        Stop();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Coroutine that only waits two seconds of scaled time and then ends; it does not read
    /// faction.
    /// </summary>
    protected IEnumerator DoShowResult(FACTION faction)
    {
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// The winner plays its victory and the loser's actor dies. Null checks cover a hero that was
    /// never registered or was removed through RemoveHero.
    /// </summary>
    public void ShowResult(FACTION faction)
    {
        if (finishTime == -1)
        {
            finishTime = MDGameManager.timeGame;
            _winFaction = faction;

            //actor
            if (faction == FACTION.RED)
            {
                if (heroRed != null)
                {
                    heroRed.DoVictory();
                }
                if (heroBlack != null)
                {
                    heroBlack.heroActor.DoDead();
                }
            }
            else
            {
                if (heroBlack != null)
                {
                    heroBlack.DoVictory();
                }
                if (heroRed != null)
                {
                    heroRed.heroActor.DoDead();
                }
            }

            //play sound victory or defeated
            if(faction == MDHelper.GetMyFaction())
            {
                MDHelper.GetSoundManager().PlaySound("Victory", false, true);
            }
            else
            {
                MDHelper.GetSoundManager().PlaySound("Defeated", false, true);
            }

            //VSState
            bool isMaxWon = (MDHelper.GetNetworkManager().GetMyFaction() == _winFaction);
            if (isMaxWon == true)
            {
                MDHelper.GetPlayer().Honors += 8;
            }
            else
            {
                MDHelper.GetPlayer().Honors -= 10;
            }
        }
    }

    /// <summary>
    /// Any faction other than RED is stored as heroBlack, and a second call for the same faction
    /// replaces the earlier hero.
    /// </summary>
    public void SetHero(MDHero hero)
    {
        if (hero.heroActor.GetFaction() == FACTION.RED)
        {
            heroRed = hero;
        }
        else
        {
            heroBlack = hero;
        }
    }

    /// <summary>
    /// Matches by reference; a hero that is neither stored one leaves both fields unchanged.
    /// </summary>
    public void RemoveHero(MDHero hero)
    {
        if (heroRed == hero)
        {
            heroRed = null;
        }
        else if (heroBlack == hero)
        {
            heroBlack = null;
        }
    }

    #region  money

    //网络
    public void AddBuildMoney(int n)
    {
        // The amount is applied locally first; only player 1 also sends it out, so other sides
        // apply it without sending anything.
        DoAddBuildMoney(n);

        //send cmd to other player
        if(MDHelper.GetNetworkManager().IsPlayer1())
        {
            MDHelper.GetNetworkManager().AddBuildMoney(n);
        }
    }

    /// <summary>
    /// Adds to the budget and refreshes the UI without sending anything, so a negative n lowers the
    /// budget.
    /// </summary>
    public void DoAddBuildMoney(int n)
    {
        _moneyBase += n;
        UpdateMoney();
    }
    /// <summary>
    /// With _moneyBase 5000 and _buildCost 1200 this returns 3800.
    /// </summary>
    public virtual int GetCurrentMoney()
    {
        return _moneyBase - _buildCost;
    }

    public virtual void UpdateMoney()
    {
        int buildLeftMoney = _moneyBase -_buildCost;

        int _totalMoney = _playMoney + _awardMoney - _buildCost + _comboBonusMoney;

        // The UI gets only the build budget left (_moneyBase minus _buildCost); the second
        // argument is fixed at 0.
        MDHelper.GetUIManager().GetSceneUI().SetMoney(buildLeftMoney, 0);
    }

    #endregion
    #endregion


    #region VS level

    /// <summary>
    /// A purchase needs room in the local spawner and a cost no higher than the money left. With
    /// 200 left, an actor costing 300 fails and nothing is charged, while one costing exactly 200
    /// succeeds and leaves 0. This only charges the cost and returns the result; it creates no
    /// actor.
    /// </summary>
    public override bool BuyActor(ACTOR_TYPE type)
    {
        bool blBuySuccess = false;
        int moneyleft = _moneyBase - _buildCost;
        MDActorSpawner actorSpawner = MDHelper.GetMyActorSpawner();
        int iCount = actorSpawner.GetExistActorCount();
        if (iCount < actorSpawner.maxCount)
        {
            int iMoneyCost = MDHelper.GetActorInfoManager().GetActorMoneyCost(type);
            if (iMoneyCost <= moneyleft)
            {
                AddBuildCost(iMoneyCost);
                UpdateMoney();
                blBuySuccess = true;
            }
        }

        return blBuySuccess;
    }

    #endregion


    #region  VS tip
    private void ShowVSTipContent()
    {
    }
    #endregion
}
