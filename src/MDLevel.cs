/*
 * Runs one playable level as a Unity component, from setup through spawning to the result screen.
 * Awake flattens the configured waves into one spawn list, then caches total enemy cost and star
 * score thresholds from it. ReStart resets per-run state, creates the hero and starts music, and
 * sets _started so that Update drives spawning, drop boxes, timed events and edge checks each
 * frame. SetFinishFlag records finishTime; Update then waits and calls Finish, which offers a
 * reborn or ends with DoDefeaded or DoAward. Wave, event and drop box times are all measured from
 * _levelStartTime. In-level money is always base plus award plus combo bonus minus build cost.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Start reads MDLevelBig from the parent transform and DoAward walks that parent's levels array,
/// so the component must sit under an object carrying MDLevelBig.
/// </summary>
public class MDLevel : MonoBehaviour 
{
    // Level Info
    public string levelName;
    public int levelIndex;
    /// <summary>
    /// Read by GetStrategyGradeForLevel to scale the grade of the thunder strategy fired at actors
    /// near the enemy edge.
    /// </summary>
    public int    levelGrade = 0;


    // MDActor Spawner
    public MDActorSpawner actorSpawnerBlack;

    public MDActorSpawner actorSpawnerRed;
    
    /// <summary>
    /// Game time when the current run began; AI spawn times, drop box build times, event times and
    /// bossStartTime are all offsets from this.
    /// </summary>
    protected float _levelStartTime;
    /// <summary>
    /// Counts enemies actually created, including tutorial spawns and the boss; CheckFinish and the
    /// enemy counter compare it with GetEnemyCount.
    /// </summary>
    protected int _spawnCount;
    
    /// <summary>
    /// DoAward clears this flag on the next entry of the parent's levels array when this level is
    /// won.
    /// </summary>
    public bool Locked;
    public MDSceneControl.SCENE_TYPE sceneType;

    /// <summary>
    /// The record fields persist across runs and DoAward only raises them; ResetData zeroes stars,
    /// score and combos.
    /// </summary>
    public int recordStars;
    public int recordScore;
    public int recordCoins;
    public int recordCombos;
    public string exactData;

    /// <summary>
    /// Added to both score and money in DoAward when the hero ends at full health, and folded into
    /// the 2- and 3-star thresholds by GetStarCondition.
    /// </summary>
    public int perfectHouseBonus = 0;

    /// <summary>
    /// Indexed by star count minus one, so entries 0..2 hold the 1-, 2- and 3-star rules;
    /// EvaluateStar scans from the last entry down, so thresholds must rise with the index.
    /// </summary>
    public tagStarCondition[] starConditions;

    /// <summary>
    /// Seconds after level start before the boss phase may begin; GameUpdate only reads it when
    /// bossLevel is set.
    /// </summary>
    public float    bossStartTime = -1;
    public bool     bossLevel;
    public string   bossConversation;
    public float    bossConverationDelayTime;
    public string   finishConversation;
    /// <summary>
    /// Seconds between the finish flag and Finish when the hero survives, scaled by the game
    /// manager's gameTimeScale.
    /// </summary>
    public float    finishDuration = 2;
    /// <summary>
    /// -1 means the run is still in play; any other value is the game time SetFinishFlag fired, and
    /// Update stops running game logic.
    /// </summary>
    protected float finishTime = -1;

    /// <summary>
    /// Soft caps for the coin reward in DoAward; above maxCoins only a third counts, and above
    /// maxCoins2 only a tenth.
    /// </summary>
    public int maxCoins = 0;
    public int maxCoins2 = 0;

    public int lottoFirstPoint;
    public int lottoNormalPoint;

    protected bool _started;
    /// <summary>
    /// Tutorial stage that TeachUpdate is on; taskTime is the game time that stage began.
    /// </summary>
    protected MDTaskManager.TASK_ID currentTask;
    protected float taskTime = 0;

    protected int _buildCost;
    protected int _awardMoney;
    protected int _moneyBase;
    protected int _comboBonusMoney;
    protected int _currentScore;
    protected int _killEnemyScore;

    protected MDLevelBig _LevelBigParent = null;

    protected MDHero _hero = null;

    /// <summary>
    /// Set while a CreateActor coroutine is waiting its frame, so GameUpdate schedules no further
    /// spawns until that actor exists.
    /// </summary>
    protected bool _creatingActor;
    
    /// <summary>
    /// Length of the run in seconds, taken from the latest wave end time at ReStart.
    /// </summary>
    protected float _levelTime = -1;

    /// <summary>
    /// Zero doubles as "not yet computed", so PrepareEnemeyCost fills it on the first call that
    /// sees zero.
    /// </summary>
    protected int _totalEnemyCost = 0;
    protected bool _showRobotTipFinished = false;
    protected bool _showUseSpeed2Finished = false;

    protected MDSceneControl.SCENE_TYPE _currentSceneType = MDSceneControl.SCENE_TYPE.None;

    protected string musicName = string.Empty;


    protected float _bossDelayTime;
    /// <summary>
    /// -1 means the boss phase has not begun, -2 means DoBossDanger is still playing its intro, and
    /// a positive value is the game time the boss phase really started.
    /// </summary>
    protected float _bossRealStartTime = -1;

    /// <summary>
    /// Game time of the last reborn; Update calls EndActor(false) six seconds after it and sets
    /// this back to -1.
    /// </summary>
    protected float _rebornTime = -1;
    /// <summary>
    /// Finish offers the reborn window only while this is above zero; RebornHero decrements it.
    /// </summary>
    protected int _currentRebornCount = -1;
    protected bool _showReborn;

    protected bool _conversationShowed;

    /// <summary>
    /// Edge-check timers for UpdateCheckActorEdge; -1 means no check yet or no actor currently at
    /// the edge.
    /// </summary>
    protected float _checkActorEdgeTime = -1;
    protected float _actorEdgeBeginTime = -1;
    protected List<MDActor> _lstActorEdge = new List<MDActor>();


    protected LEVEL_STATE _levelState = LEVEL_STATE.None;

    /// <summary>
    /// Incremented on every ReStart and zeroed by ExitLevel and DoAward, so it counts consecutive
    /// entries without a win or exit.
    /// </summary>
    protected int _enterCount = 0;

    /// <summary>
    /// doEvent acts on MusicFadout, MusciFadin, BossDanger and Conversation; other values are
    /// marked finished with no effect.
    /// </summary>
    public enum LEVEL_EVENT_TYPE
    {
        None = 0,
        MusicStart,
        MusicEnd,
        MusicFadout,
        MusciFadin,
        BossDanger,
        Conversation,
    }

    public enum LEVEL_STATE
    {
        None = 0,
        Running,
        Reborning,
        Defeated,
        Victory,
    }

    // AI
    [System.Serializable]
    public class tagActorElement
    {
        public ACTOR_TYPE actorType;
        public int grade;
        public TUNE_TYPE tuneType;
        public bool needAlarm;
        public bool showInPreview = true;
        
    }

    /// <summary>
    /// Per actor type lookup giving grade, default tune and alarm flag; GetActorElement returns the
    /// first entry with a matching type.
    /// </summary>
    public List<tagActorElement> actorElements;

    /// <summary>
    /// The builded and alarmed flags are runtime only, cleared in ReStart and set once per run by
    /// GameUpdate.
    /// </summary>
    [System.Serializable]
    public class tagLevelAI
    {
        public float time;
        public ACTOR_TYPE actorType;
        public TUNE_TYPE tuneType;
        public bool needAlarm;
        public bool bigMode;

        [System.NonSerialized]
        public bool builded;

        [System.NonSerialized]
        public bool alarmed;

    }

    /// <summary>
    /// Holds the same tagLevelAI objects as the waves, not copies, so flags set through this list
    /// are visible through levelWaves too.
    /// </summary>
    [System.NonSerialized]    
    public List<tagLevelAI> _lstLevelAI = new List<tagLevelAI>();

    [System.Serializable]
    public class tagWave
    {
        public float startTime;
        public float endTime;
        public tagLevelAI[] levelAI;

    }

    public tagWave[] levelWaves;

    /// <summary>
    /// Spawned once the boss phase has started; builded is cleared in ReStart.
    /// </summary>
    public tagLevelAI bossAI;
    /// <summary>
    /// When set, the boss counts as one extra enemy in GetEnemyCount and CheckFinish waits for it.
    /// </summary>
    public bool spawnBoss;
    public bool tutorialBoss = false;

    [System.Serializable]
    public class tagStarCondition
    {
        public int starCount;
        public int buildCost;
        public int earnMoney;
        public bool perfectHouse;
        public int comboMin;
        public int score;
        public int bonusCoin;
    }

    [System.Serializable]
    public class tagLevelEvent
    {
        public LEVEL_EVENT_TYPE eventType;
        public float time;
        public string param;

        [System.NonSerialized]
        public bool finished;
    }

    /// <summary>
    /// finished flags are cleared only by Clear, so each event fires once per run between Clear
    /// calls.
    /// </summary>
    public tagLevelEvent[] levelEvent;
    
    [System.Serializable]
    public class tagAwardInfo
    {
        public ACTOR_TYPE[] unlockActors;
        public MDLevelBig unlockLevelBig;
        public int awardMoney;
        public int awardExp;
        public int  buildCostBase;
        public MDTaskManager.TASK_ID triggerTask;
    }

    public tagAwardInfo awardInfo;
    
    /// <summary>
    /// timeMin and timeMax bound the random spawn time, and createPercent is the chance from 0 to 1
    /// that the box appears at all.
    /// </summary>
    [System.Serializable]
    public class tagDropBoxInfo
    {
        public float timeMin;
        public float timeMax;
        public float lifeTime;

        public float createPercent;  

        public string DropBoxInfoName; 
        public int grade;

        [System.NonSerialized]
        public float buildTime;

        [System.NonSerialized]
        public bool doBuild;

        [System.NonSerialized]
        public bool builded;



    }

    public tagDropBoxInfo[] dropBoxInfos;

    // Tag end   

    struct tagSpawnInfo
    {
        private float       spawnTime;
        private ACTOR_TYPE  spawnType;
    }

	/// <summary>
	/// PrepareLevel must run first because GetStarCondition derives thresholds from the total enemy
	/// cost it computes; the three calls cache the 1-, 2- and 3-star scores into starConditions.
	/// </summary>
	protected virtual void Awake()
    {
        PrepareLevel();

        GetStarCondition(1);
        GetStarCondition(2);
        GetStarCondition(3);
    }   


    public void PrepareLevel()
    {
        // The list is filled only once, so the repeated calls from GetEnemyCount and
        // GetTotalEnemyCost do not append the waves again.
        if (_lstLevelAI.Count == 0)
        {
            foreach (tagWave wave in levelWaves)
            {
                foreach (tagLevelAI ai in wave.levelAI)
                {
                    tagActorElement element = GetActorElement(ai.actorType);
                    if (element != null)
                    {
                        // An element's alarm flag can only turn an AI's alarm on; it never clears
                        // one set in the wave data.
                        if (element.needAlarm)
                        {
                            ai.needAlarm = true;
                        }
                    }


                    _lstLevelAI.Add(ai);
                }
            }
        }

        // Called on every PrepareLevel, but the cost sum itself is guarded by its zero check.
        PrepareEnemeyCost();
    }

    public tagActorElement GetActorElement(ACTOR_TYPE type)
    {
        tagActorElement element = null;

        foreach (tagActorElement e in actorElements)
        {
            if (e.actorType == type)
            {
                element = e;
                break;
            }
        }

        return element;
    }

	/// <summary>
	/// ReStart sets the start time and spawn count again, so these values matter only before the
	/// first run.
	/// </summary>
	protected virtual void Start () 
    {
        _levelStartTime = MDGameManager.timeGame;
        _spawnCount = 0;

        // Assumes a parent transform exists; DoAward later walks this component's levels array.
        _LevelBigParent = gameObject.transform.parent.GetComponent<MDLevelBig>();

        UpdateEnemyCount();
	}
	
    public virtual void Update()
    {
        // Finish phase: a dead hero waits 2 scaled seconds, a living one waits finishDuration;
        // with finishDuration 2 and gameTimeScale 1.5, Finish fires 3 game seconds after the flag.
        // Finish is called every frame after that until it deactivates the level or shows the
        // reborn window.
        if (finishTime != -1)
        {
            if ((_hero != null) && (_hero.heroActor.actorState._healthLeft <= 0))
            {
                if (MDGameManager.timeGame >= finishTime + 2 * MDGameManager.gameManager.gameTimeScale)
                {
                    Finish();
                }
            }
            else
            {
                if (MDGameManager.timeGame >= finishTime + finishDuration * MDGameManager.gameManager.gameTimeScale)
                {
                    Finish();
                }
            }
        }
        else
        {          
            // Six seconds after a reborn, EndActor(false) is the counterpart to the EndActor(true)
            // issued by SetFinishFlag.
            if (_rebornTime != -1)
            {
                if (MDGameManager.timeGame >= _rebornTime + 6)
                {
                    _rebornTime = -1;
                    EndActor(false);
                }
            }

            // The robot tip only appears on levels 1 to 5, five seconds in; ReStart preloads the
            // flag from player prefs so a player who has seen it skips it.
            if (!_showRobotTipFinished)
            {
                if ((levelIndex >= 1) && (levelIndex <= 5))
                {
                    if (MDGameManager.timeGame >= _levelStartTime + 5)
                    {
                        MDHelper.GetUIManager().GetSceneUI().ShowRobotTip(true);
                        _showRobotTipFinished = true;
                    }
                }
            }

            // Runs every frame while unfinished; GameUpdate and DropBoxUpdate check _started
            // themselves, but UpdateEvent and UpdateCheckActorEdge do not.
            InGameUpdate();
        }
    }

    private void InGameUpdate()
    {
        // GameUpdate may call SetFinishFlag here, which sets finishTime and switches the next
        // Update into the finish branch.
        GameUpdate();
        DropBoxUpdate();
        UpdateEvent();


        UpdateCheckActorEdge();
    }


    // Update for teach
    public void TeachUpdate()
    {
        // Tutorial script, not called from Update here: the task manager's finished flags are
        // tested in a fixed order, and each stage mostly waits until no black actor is alive
        // before acting.
        if (_started == false)
        {
            return;
        }


        // Stage one spawns the first AI entry tagged with the task and shows its tip, again each
        // time the field empties, until the task manager marks the task finished.
        if (MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Shoot_Soldier) == false)
        {
            if (MDHelper.GetBlackActorSpawner().GetActorCount() == 0)
            {
                currentTask = MDTaskManager.TASK_ID.Shoot_Soldier;
                taskTime = MDGameManager.timeGame;


                // Reads entry 0 of the flattened wave list, so the tutorial level needs at least
                // one AI; the later stage also reads entry 1.
                tagLevelAI ai = this._lstLevelAI[0];
                MDActor actor = actorSpawnerBlack.CreateActor(ai.actorType, actorSpawnerBlack.spawnPosition, actorSpawnerBlack.spawnDirection);
                actor.attachTask = currentTask;
                _spawnCount ++;
                UpdateEnemyCount();

                MDHelper.GetTaskManager().ShowTaskTip(currentTask); 
            }
        }
        else if (MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Hard_Shoot_Soldier) == false)
        {
            if (MDHelper.GetBlackActorSpawner().GetActorCount() == 0)
            {
                currentTask = MDTaskManager.TASK_ID.Hard_Shoot_Soldier;
                taskTime = MDGameManager.timeGame;


                tagLevelAI ai = this._lstLevelAI[0];
                MDActor actor = actorSpawnerBlack.CreateActor(ai.actorType, actorSpawnerBlack.spawnPosition, actorSpawnerBlack.spawnDirection);
                actor.attachTask = currentTask;
                _spawnCount ++;
                UpdateEnemyCount();

                MDHelper.GetTaskManager().ShowTaskTip(currentTask); 
            }
        }
        else if (MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Build_soldier) == false)
        {
            // The build stage spawns nothing and only shows its tip once on entry; it advances
            // when the task manager marks the task finished.
            if (currentTask != MDTaskManager.TASK_ID.Build_soldier)
            {
                currentTask = MDTaskManager.TASK_ID.Build_soldier;
                taskTime = MDGameManager.timeGame;

                MDHelper.GetTaskManager().ShowTaskTip(currentTask); 
            }
        }
        else if (MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Shoot_Back_soldier) == false)
        {
            // With the field empty, an untagged actor from entry 0 is spawned. While exactly one
            // actor lives and five seconds have passed since taskTime, entry 1 is spawned, tagged
            // with the task, and its health HUD passed to the tip.
            if (MDHelper.GetBlackActorSpawner().GetActorCount() == 0)
            {
                if (currentTask != MDTaskManager.TASK_ID.Shoot_Back_soldier)
                {
                    currentTask = MDTaskManager.TASK_ID.Shoot_Back_soldier;
                    taskTime = MDGameManager.timeGame;
                }

                tagLevelAI ai = this._lstLevelAI[0];
                actorSpawnerBlack.CreateActor(ai.actorType, actorSpawnerBlack.spawnPosition, actorSpawnerBlack.spawnDirection);
                _spawnCount ++;
                UpdateEnemyCount();
            }
            else if ((MDHelper.GetBlackActorSpawner().GetActorCount() == 1) && (MDGameManager.timeGame >= taskTime + 5))
            {
                if (currentTask != MDTaskManager.TASK_ID.Shoot_Back_soldier)
                {
                    currentTask = MDTaskManager.TASK_ID.Shoot_Back_soldier;
                    taskTime = MDGameManager.timeGame;
                }

                tagLevelAI ai = this._lstLevelAI[1];

                MDActor actor = actorSpawnerBlack.CreateActor(ai.actorType, actorSpawnerBlack.spawnPosition, actorSpawnerBlack.spawnDirection);
                actor.attachTask = currentTask;
                _spawnCount ++;
                UpdateEnemyCount();

                MDHelper.GetTaskManager().ShowTaskTip(currentTask, actor.targetHudHealthy);
            }
        }
        else
        {
            // With every task finished, the tutorial ends once the black spawner is empty.
            if (actorSpawnerBlack.GetActorCount() == 0)
            {
                SetFinishFlag();                
            }
        }
    }


    // Update Logic
    public void GameUpdate()
    {
        // Does nothing between Stop and ReStart, which set and clear _started.
        if (_started == false)
        {
            return;
        }

        // A dead hero raises the finish flag every frame; SetFinishFlag ignores calls after the
        // first.
        if (_hero.heroActor.actorState._healthLeft <= 0)
        {
            SetFinishFlag();
        }
        else
        {
            if (!_creatingActor)
            {
                if (bossLevel)
                {
                    // Boss phase trigger: with bossStartTime 60 and a start at game time 100, from
                    // time 160 on it waits for the field to clear, then marks -2 and plays the
                    // intro. The early return stops wave spawning from then on.
                    if ((_bossRealStartTime == -1) && (MDGameManager.timeGame >= bossStartTime + _levelStartTime))
                    {
                        if (actorSpawnerBlack.GetActorCount() > 0)
                        {
                            return;
                        }

                        _bossRealStartTime = -2;

                        StartCoroutine(DoBossDanger());
                        return;
                    }
                    else if (_bossRealStartTime == -2)
                    {
                        // While DoBossDanger's intro runs nothing spawns; the coroutine sets the
                        // real start time when done.
                        return;
                    }
                }

                // Once the boss phase is live the regular wave list is no longer scanned.
                if (_bossRealStartTime > 0)
                {
                    // The boss conversation is shown once after its delay; the return leaves the
                    // boss spawn for a later frame, after the conversation pauses the game.
                    if ((!_conversationShowed) 
                        && ((bossConverationDelayTime + _bossRealStartTime) <= MDGameManager.timeGame)
                        && (string.IsNullOrEmpty(bossConversation) == false))
                    {
                        StartConversation(bossConversation);
                        _conversationShowed = true;                                                 
                        return;
                    }
                    else if ((bossAI.actorType != ACTOR_TYPE.None) && (bossAI.builded == false))
                    {
                        // Marked built before the coroutine runs so the next frame does not start
                        // a second boss.
                        bossAI.builded = true;
						_creatingActor = true;
                        StartCoroutine(CreateActor(bossAI));

                        // One-time guide tip, remembered in player prefs across runs.
                        bool tipShowed = PreviewLabs.PlayerPrefs.GetBool("Guide_Boss_Red_Point");
                        if (tipShowed == false)
                        {
                            MDHelper.GetUIManager().GetSceneUI().ShowTipContent(MDHelper.LoadString("Boss_Red_Point_Tip"), 20);
                            PreviewLabs.PlayerPrefs.SetBool("Guide_Boss_Red_Point", true);
                        }                     
                    }
                }
                else
                {
                    // Regular wave spawning; _creatingActor is only checked before this loop, so
                    // every entry that falls due in the same frame starts its own coroutine.
                    bool doCreate = false;
                    foreach (tagLevelAI ai in this._lstLevelAI)
                    {
                        doCreate = false;

                        // The alarm fires three seconds before the spawn: an AI due at 30 seconds
                        // alarms once elapsed time reaches 27.
                        if ((!ai.alarmed) && (ai.needAlarm) && (ai.time <= MDGameManager.timeGame - _levelStartTime + 3))
                        {
                            MDHelper.GetUIManager().GetSceneUI().ShowBossAlarm();
                            ai.alarmed = true;
                        }

                        if (!ai.builded)
                        {                        
                            if (ai.time <= MDGameManager.timeGame - _levelStartTime)
                            {
                                // Marked built immediately so the entry is not started again while
                                // its coroutine waits a frame.
                                ai.builded = true;
                                doCreate = true;
                            }
                            
                            if (doCreate)
                            {
								_creatingActor = true;
                                StartCoroutine(CreateActor(ai));
                            }
                        }
                    }
                }
            }

            // Runs even while an actor is being created; the spawn count only rises once the
            // coroutine completes.
            CheckFinish();
        }
    }


    protected IEnumerator CreateActor(tagLevelAI info)
    {
        // Waits one frame before creating the actor; _creatingActor covers this gap.
        yield return null;

        MDActor actor = null;
        ACTOR_TYPE actorType = info.actorType;
        TUNE_TYPE tuneType = info.tuneType;

        Vector3 spawnPosition = actorSpawnerBlack.spawnPosition;
        Vector3 spawnDirection = actorSpawnerBlack.spawnDirection;

        if ((info.actorType == ACTOR_TYPE.None) || (info.actorType == ACTOR_TYPE.Count))
        {
            // None or Count in the data means a random type; the integer Random.Range excludes its
            // upper bound, so values 2 to 53 are possible.
            actorType = (ACTOR_TYPE) Random.Range(2, 54);

            actor = MDHelper.GetActorInfoManager().CreateActor(actorType, spawnPosition, spawnDirection, actorSpawnerBlack.faction, actorSpawnerBlack.godModeSpawn);
        }
        else
        {
            actor = MDHelper.GetActorInfoManager().CreateActor(actorType, spawnPosition, spawnDirection, actorSpawnerBlack.faction, actorSpawnerBlack.godModeSpawn);
        }

        actor.SetBigMode(info.bigMode);

        // An explicit tune on the AI entry is applied; otherwise the actor keeps its own.
        if (info.tuneType != TUNE_TYPE.None)
        {
            actor.SetTune(tuneType);
        }


        // Grade comes from the element of the type actually created, which for a random pick may
        // have no element and only logs an error.
        tagActorElement element = GetActorElement(actorType);
        if (element != null)        
        {                    
            actor.SetGrade(element.grade);

            if (tuneType == TUNE_TYPE.None)
            {
                tuneType = element.tuneType;
            }
        }
        else
        {
            Debug.LogError("Create Actor Error, ActorType=" + actorType.ToString());
        }
                

        // Boss types get pet building enabled, tutorial mode when the level asks for it, and
        // Boss_Hell has its hell effect off on "4-5" and pet building off on "TempLevel".
        if (MDHelper.IsBossActorType(actorType))
        {
            MDActorBuildAI ai = actor.GetComponent<MDActorBuildAI>();
            if (ai != null)
            {
                ai.enableBuidPet = true;
            }

            if (tutorialBoss)
            {
                ai.SetTutorialMode(true);
            }
            
            if (actorType == ACTOR_TYPE.Boss_Hell)
            {
                MDActorBossHellAI hellAI = actor.GetComponent<MDActorBossHellAI>();
                if (levelName == "4-5")
                {
                    hellAI.SetHellEnable(false);
                }
                else
                {
                    hellAI.SetHellEnable(true);
                }

                if (levelName == "TempLevel")
                {
                    hellAI.enableBuidPet = false;
                }
            }
        }


        // Counting and clearing the flag only after creation lets GameUpdate schedule the next
        // spawn and CheckFinish see the new total.
        _spawnCount ++;
		_creatingActor = false;
        UpdateEnemyCount();
    }

    // Drop Box
    public void DropBoxUpdate()
    {
        // Drop boxes spawn only while the run is active and the hero is alive.
        if (_started == false)
        {
            return;
        }

        if (_hero.heroActor.actorState._healthLeft <= 0)
        {
            return;
        }
   
        bool doCreate = false;

        foreach(tagDropBoxInfo info in dropBoxInfos)
        {
            doCreate = false;

            // doBuild and buildTime are rolled per run by ResetDropBoxInfo; builded keeps each box
            // to a single spawn.
            if ((info.doBuild) && (!info.builded))
            {
                if (info.buildTime <= MDGameManager.timeGame - _levelStartTime)
                {
                    info.builded = true;
                    doCreate = true;
                }

                
                if (doCreate)
                {
                    CreateDropBox(info);
                }
            }
        }
    }

    /// <summary>
    /// Creates the box at the black spawner, then moves it to a random x above the field and sends
    /// it falling.
    /// </summary>
    protected void CreateDropBox(tagDropBoxInfo info)
    {
        MDActor actor = null;
        ACTOR_TYPE actorType = ACTOR_TYPE.Box;

        actor = MDHelper.GetActorInfoManager().CreateActor(actorType, actorSpawnerBlack.spawnPosition, actorSpawnerBlack.spawnDirection, actorSpawnerBlack.faction, actorSpawnerBlack.godModeSpawn);
        if (actor != null)
        {
            // 随机X轴出生点
            Vector2 positionRange = new Vector2(-10f, 10f);
            // Bomb and ice boxes fall over the black faction's actors and healthy boxes over the
            // red faction's; other types keep the -10 to 10 default.
            DROPBOX_TYPE dropboxType = MDHelper.GetDropBoxManager().GetDropBoxType(info.DropBoxInfoName);
            
            if ((dropboxType == DROPBOX_TYPE.Bomb) || (dropboxType == DROPBOX_TYPE.Ice))
            {
                positionRange = MDHelper.GetActorPositionRange(FACTION.BLACK);
            }
            else if (dropboxType == DROPBOX_TYPE.Healthy)
            {
                positionRange = MDHelper.GetActorPositionRange(FACTION.RED);
            }

            // The range is clamped to -10..10, widened to at least 5, then shifted left to end at
            // blackSpawnPosition with its width kept. For (8, 9): width 1 gives (8, 13); with
            // blackSpawnPosition 11 it becomes (6, 11).
            positionRange.x = Mathf.Max(-10f, positionRange.x);
            if (positionRange.y > 10)
            {
                positionRange.y = 10;
            }
            
            if ((positionRange.y - positionRange.x) < 5)
            {
                positionRange.y = positionRange.x + 5;
            }

            // 如果出生区域超过战场区域，则调整。
            if (positionRange.y > MDGameManager.blackSpawnPosition)
            {
                float dis = (positionRange.y - positionRange.x);

                positionRange.y = MDGameManager.blackSpawnPosition;
                positionRange.x = positionRange.y - dis;
            }

            
            float spawnPosition = Random.Range(positionRange.x, positionRange.y);
            // Starts at height 12 and moves straight down.
            Vector3 position = new Vector3(spawnPosition, 12, 0);
                       

            actor.SetGrade(info.grade);

            actor.transform.position = position;
            actor.actorState._moveDirection = new Vector3(0, -1, 0);

            // The box prefab must carry MDActorBoxAI; it receives the type and lifetime.
            actor.GetComponent<MDActorBoxAI>().PlayDropBox(dropboxType, info.lifeTime);
        }
    }

    /// <summary>
    /// Shows the local faction's live actor count against the red spawner's limit.
    /// </summary>
    public virtual void UpdateActorCount()
    {
        FACTION faction = MDHelper.GetMyFaction();

        MDActorSpawner spawner = MDHelper.GetMyActorSpawner(faction);
        int count = spawner.GetExistActorCount();
        MDHelper.GetUIManager().GetSceneUI().SetActorCount(count, MDHelper.GetRedActorSpawner().maxCount, faction);
    }



    public void UpdateBuildCost()
    {
        MDHelper.GetUIManager().GetSceneUI().SetBuildCost(_buildCost);
    }

    /// <summary>
    /// Shows remaining and total enemies: with 12 total and 5 spawned, the counter reads 7 of 12.
    /// </summary>
    private void UpdateEnemyCount(bool doAnimation = false)
    {
        int count = GetEnemyCount();
        MDHelper.GetUIManager().GetSceneUI().SetEnemyCount(count - _spawnCount, count);   
    }

    /// <summary>
    /// With 10 wave AIs and a boss, finishing needs the boss built, 11 spawns and an empty field;
    /// without a boss, 10 spawns and an empty field.
    /// </summary>
    protected virtual void CheckFinish()
    {
        if (spawnBoss)
        {

            if (bossAI.builded && (_spawnCount >= _lstLevelAI.Count + 1) && (actorSpawnerBlack.GetActorCount() == 0))
            {
                SetFinishFlag();
            }
        }
        else
        {
            if ((_spawnCount >= _lstLevelAI.Count) && (actorSpawnerBlack.GetActorCount() == 0))
            {
                SetFinishFlag();
            }
        }
    }

    protected void EndActor(bool b)
    {
        MDHelper.GetActorInfoManager().SetAllActorDeadIdle(b);
    }

    /// <summary>
    /// A dead hero with reborns left gets the reborn window once; while it is shown, each call
    /// returns early until RebornHero clears finishTime.
    /// </summary>
    protected virtual void Finish() 
    {	
        if ((_hero != null) && (_hero.heroActor.actorState._healthLeft <= 0) && (_currentRebornCount > 0))
        {
            if (!_showReborn)
            {
                if (ShowReborn())
                {
                    _showReborn = true;
                    return;
                }
            }
            else
            {
                return;
            }
            
        }   

        // Resets time scale, stops music and deactivates the level before showing results;
        // deactivating the object also stops its coroutines.
        Time.timeScale = 1;

        Stop();
        gameObject.SetActive(false);

        MDHelper.GetUIManager().uiControlScene.ShowTipContent(string.Empty);


        // Win or loss is decided by hero health at this moment; with no hero, neither result is
        // shown.
        if (_hero != null)
        {
            if (_hero.heroActor.actorState._healthLeft <= 0)
            {
                // LOSE
                MDHelper.GetGameManager().Pause();

                DoDefeaded();            
            }
            else
            {
                // WIN
                DoAward();
            }
        }
    }

    /// <summary>
    /// Always reports success; it pauses the game and sets the Reborning state for the window's
    /// handlers.
    /// </summary>
    protected bool ShowReborn()
    {
        bool ret = false;

        ret = true;

        MDHelper.GetUIManager().ShowRebornWindow(true);
        MDHelper.GetGameManager().Pause();
        _levelState = LEVEL_STATE.Reborning;

        return ret;
    }

    private void DoDefeaded()
    {
        _levelState = LEVEL_STATE.Defeated;
        MDHelper.GetSoundManager().PlaySound("Defeated", false, true);

        // Progress percent of spawned enemies: 6 of 8 gives 75.
        int percent = (int) ((_spawnCount / (float) GetEnemyCount()) * 100);

        MDHelper.GetUIManager().uiControlDefeatedBoard.ShowResult(recordScore, percent);

        MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_LEVEL_LOST, MDMTAHelper.PARAM_INT, levelIndex.ToString());

        // The first-loss event is sent only once per player, tracked in player prefs.
        if (PreviewLabs.PlayerPrefs.GetBool("MTA_Lost_First") == false)
        {
            MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_LEVEL_LOST_FIRST, MDMTAHelper.PARAM_INT, levelIndex.ToString());
            PreviewLabs.PlayerPrefs.SetBool("MTA_Lost_First", true);
        }

        MDMTAHelper.MTALevelFail(MDHelper.GetLevelMTAName(this));
    }

    /// <summary>
    /// Resets one run. The hero is created before its weapon and scene FX are set.
    /// StopAllCoroutines cancels any pending CreateActor, PlayFinishSound or DoBossDanger from the
    /// last run before the first-strategy coroutine is started.
    /// </summary>
    public virtual void ReStart() 
    {
        _started = true;

        gameObject.SetActive(true);
        finishTime = -1;
        _levelState = LEVEL_STATE.Running;

        _levelStartTime =  MDGameManager.timeGame;
        // The run length is the latest wave end; DoAward turns it into bonus level points.
        _levelTime = GetTime();
        _spawnCount = 0;

        _buildCost = 0;
        _awardMoney = 0;
        _currentScore = 0;
        _killEnemyScore = 0;

        _comboBonusMoney = 0;

        _bossRealStartTime = -1;

        // Both paths leave the reborn count at -1 here.
        _currentRebornCount = -1;
        _enterCount++;

        if (IsLevelRandom())
        {
            _currentRebornCount = -1;
        }

        _conversationShowed = false;
        bossAI.builded = false;

        _showReborn = false;

        // Snapshot of the player's money; in-level spending is tracked relative to it and DoAward
        // writes base plus reward back.
        _moneyBase = MDHelper.GetPlayer().Money;

        actorSpawnerBlack.Clear();
        actorSpawnerRed.Clear();

        _lstActorEdge.Clear();
        // Network spawning is turned off on both spawners and the actor manager, and the network
        // layer is put in offline mode.
        actorSpawnerRed.SetNetworkSpawn(false);
        actorSpawnerBlack.SetNetworkSpawn(false);
        MDHelper.GetActorInfoManager().SetNetworkSpawn(false);

        PhotonNetwork.offlineMode = true;

        Vector3 position = MDHelper.GetHeroSpawnPosition(true);

        // A configured scene type wins; otherwise a type chosen on an earlier run is kept, and
        // only the first unconfigured run picks one at random from 1 to 3 (upper bound excluded).
        if (sceneType != MDSceneControl.SCENE_TYPE.None)
        {
            _currentSceneType = sceneType;
        }
        else if (_currentSceneType == MDSceneControl.SCENE_TYPE.None)
        {
            int tmp = Random.Range(1, 4);
            _currentSceneType = (MDSceneControl.SCENE_TYPE) tmp;
        }   

        MDHelper.GetSceneControl().SetSeneType(_currentSceneType);
        
        ACTOR_TYPE type = ACTOR_TYPE.Hero;
        if (MDHelper.GetPlayer().GetHeroType() == "Female")
        {
            type = ACTOR_TYPE.HeroFemale;
        }


        MDActor actor = MDHelper.GetActorInfoManager().CreateActor(type, position, new Vector3(1, 0, 0), FACTION.RED);
        // The game manager gets the hero here; _hero is assigned below, and the UI refresh calls
        // in between do not read it.
        MDHelper.GetGameManager().SetHero(actor.GetComponent<MDHero>());

        MDStrategyItemManager.tagStrategyItemInfo info = MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.SoldierLimit);
        // The player's army limit comes from the SoldierLimit strategy item value, truncated to
        // int.
        actorSpawnerRed.maxCount = (int)(info.GetValue1());

        MDHelper.GetUIManager().GetSceneUI().Reset();        
        MDHelper.GetUIManager().GetSceneUI().StartLevel();

        MDHelper.GetUIManager().GetSceneUI().shopObject.SetActive(true);


        UpdateEnemyCount();
        UpdateActorCount();
        UpdateBuildCost();
        UpdateScore();

        _hero = actor.GetComponent<MDHero>();
        _hero.ChangeWeapon(MDHelper.GetPlayer().GetWeaponType());



        // These objects are shared with levelWaves, so this re-arms every wave entry for the new
        // run.
        foreach (tagLevelAI ai in _lstLevelAI)
        {
            ai.builded = false;
            ai.alarmed = false;
        }


        // The tutorial level clears its four task flags so TeachUpdate replays from the first
        // stage.
        if (levelIndex == 0)
        {
            MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Shoot_Soldier, false);
            MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Hard_Shoot_Soldier, false);
            MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Build_soldier, false);
            MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Shoot_Back_soldier, false);
        }   


        MDHelper.GetSoundManager().ClearSound();
        musicName = MDHelper.GetLevelMusic(_currentSceneType);
        MDHelper.GetSoundManager().PlaySound(musicName, true);
        _hero.heroActor.fxDead = MDHelper.GetSceneControl().GetHeroDestoryFX();


        // Drop boxes are re-rolled each run, so their times and presence vary between attempts.
        ResetDropBoxInfo();

        StopAllCoroutines();

        // A CreateActor stopped above would never clear this flag, so it is reset by hand.
        _creatingActor = false;

        // Tips already seen by the player are preloaded as finished.
        _showRobotTipFinished = PreviewLabs.PlayerPrefs.GetBool("Hero_Robot_Tip2");
        _showUseSpeed2Finished = PreviewLabs.PlayerPrefs.GetBool("Speed2_Tip");

        MDMTAHelper.MTALevelStart(MDHelper.GetLevelMTAName(this));

        
        MDHelper.GetPlayer().DoMTA();

        // The first-strategy tip is shown once per player, three seconds in, once the Fire
        // strategy is unlocked.
        if ((PreviewLabs.PlayerPrefs.GetBool("First_Strategy_Tip") == false) && (MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire).locked == false))
        {
            StartCoroutine(ShowFirstStrategy());
            PreviewLabs.PlayerPrefs.SetBool("First_Strategy_Tip", true);
        }
    }



    /// <summary>
    /// Stops the track named for the current scene type, then clears _started so the update methods
    /// go idle.
    /// </summary>
    public void Stop()
    {
        musicName = string.Empty;

        MDHelper.GetSoundManager().StopSound(MDHelper.GetLevelMusic(_currentSceneType));
        _started = false;
    }

    /// <summary>
    /// Leaving early is reported as a failure and resets the consecutive entry count.
    /// </summary>
    public virtual void ExitLevel()
    {
        MDMTAHelper.MTALevelFail(MDHelper.GetLevelMTAName(this));
        ResetEnterCount();
    }


    /// <summary>
    /// Tears down actors, spawners, strategies, missiles, FX and UI and stops music.
    /// </summary>
    public virtual void Clear() 
    {
        _levelState = LEVEL_STATE.None;

        MDHelper.GetUIManager().GetSceneUI().Clear();
        MDHelper.GetActorInfoManager().ClearActor();
        actorSpawnerBlack.Clear();
        actorSpawnerRed.Clear();
        MDHelper.GetBoxSpawner().Clear();
        MDHelper.GetStrategyManager().Clear();
        MDHelper.GetMissleManager().ClearMissle();
        MDHelper.GetFXManager().ClearFX();
        
        Stop();

        // Event flags are reset only here, so Clear must run before replaying for timed events to
        // fire again.
        foreach (tagLevelEvent e in levelEvent)
        {
            e.finished = false;
        }

        _lstActorEdge.Clear();

        MDHelper.GetSceneControl().SetSeneType(MDSceneControl.SCENE_TYPE.None);

        _hero = null;
                
        StopAllCoroutines();
    }

    public void ResetData()
    {
        recordStars = 0;        
        recordScore = 0;
        recordCombos = 0;
        Locked = true;
    }

    /// <summary>
    /// Builds the win result: unlocks the next level, computes score, stars, lotto points and
    /// capped coins, raises the records, pays the player and fills the result board.
    /// </summary>
    protected void DoAward()
    {
        int starCount = 0;
        _levelState = LEVEL_STATE.Victory;
        


        MDPlayer player = MDHelper.GetPlayer();
        MDHelper.GetUIManager().uiControlLevel.UpdateLevel();


        MDMTAHelper.MTALevelFinish(MDHelper.GetLevelMTAName(this));
        MDMTAHelper.MTATrackCustomEventWithKeyValue(MDMTAHelper.KEY_LEVEL_WIN, MDMTAHelper.PARAM_INT, levelIndex.ToString());

            
        // Test for task
        if (awardInfo.triggerTask != MDTaskManager.TASK_ID.None)
        {
            MDHelper.GetTaskManager().SettaskStarted(awardInfo.triggerTask, true);
        }

        if (awardInfo.unlockActors.Length > 0)
        {
            MDHelper.GetUIManager().uiControlLevel.SetShowBuySoldierTip(true);
            MDHelper.GetUIManager().uiControlActorList.SetShowBuySoldierTip(true);
        }


        // unlock new level big
        int index = -1;
        // Finds this level's slot in the parent; a following slot is unlocked and the parent
        // passed to the level UI, otherwise null is passed.
        for (int i = 0; i < _LevelBigParent.levels.Length; i ++)
        {
            if (this == _LevelBigParent.levels[i])
            {
                index = i;
            }
        }

        if ((index >= 0) && (index < _LevelBigParent.levels.Length - 1))
        {
            _LevelBigParent.levels[index + 1].Locked = false;

            MDHelper.GetUIManager().uiControlLevel.SetLevelBig(_LevelBigParent);            
        }
        else
        {
            MDHelper.GetUIManager().uiControlLevel.SetLevelBig(null);
        }

        int bonusScore = 0;
        // Full health at the end earns perfectHouseBonus for both score and money.
        if (_hero.heroActor.actorState._healthLeft == _hero.heroActor.actorProperty.maxHealth)
        {
            bonusScore = perfectHouseBonus;
        }

        int scoreEarned = _currentScore;
        // Score nets out spending: 500 earned, 200 build cost and 50 bonus give 350, floored at 0.
        int score = (_currentScore - _buildCost) + bonusScore;
        score = Mathf.Max(0, score);

        // Money reward is not floored: award 300, build 200, combo 40 and bonus 50 give 190, and
        // heavy building can make it negative.
        int awardMoney = (_awardMoney - _buildCost) + _comboBonusMoney + bonusScore;
        bool addLife = false;
        int coinEarned = 0;
        

        tagStarCondition condition = null;
        condition = EvaluateStar( score );


        // The "Infinity" level rates stars on raw score, since build cost would otherwise eat its
        // open-ended income.
        if (IsLevelRandom())
        {
            condition = EvaluateStar(scoreEarned);
        }

        if (condition != null)
        {
            starCount = condition.starCount;
            coinEarned = condition.bonusCoin;
        }

        int lottoAdd = lottoFirstPoint;
        // Earning stars for the first time gives 100 lotto points and a life; any other win gives
        // lottoNormalPoint.
        if ((recordStars == 0) && (starCount > 0))
        {
            lottoAdd = 100;
            addLife = true;
        }
        else
        {
            lottoAdd = lottoNormalPoint;
            addLife = false;
        }

        // No life is granted on level 0 or when the player's Lifes is -1.
        if ((levelIndex == 0) || (player.Lifes == -1))
        {
            addLife = false;
        }


        player.AddLottoPoints(lottoAdd);

        if (starCount > recordStars)
        {            
            recordStars = starCount;
        }

        
        player.CheckAndUpateStar();

        MDStrategyItemManager.tagStrategyItemInfo itemInfo = MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.MoneyEarn);


        int money = 0;
        // With maxCoins 100 and maxCoins2 200, 290 becomes 100 + 100/3 + 90/10 = 142, and 150
        // becomes 100 + 50/3 = 116 (integer division). The result is then scaled by the MoneyEarn
        // item value.
        if (awardMoney > 0)
        {
            money = coinEarned + awardMoney;

            if ((maxCoins2 > 0) && (money > maxCoins2))
            {
                money = maxCoins + (maxCoins2 - maxCoins) / 3 + (money - maxCoins2) / 10;
            }
            else if ((maxCoins > 0) && (money > maxCoins))
            {
                money = maxCoins + (money - maxCoins) / 3;
            }

            money = (int)(money * itemInfo.GetValue1());
        }
        else
        {
            // With no positive reward, only the star coins are scaled and the zero or negative
            // reward is added, so money can fall below the snapshot base.
            money += (int)(coinEarned * itemInfo.GetValue1()) + awardMoney;
        }

        if (money > recordCoins)
        {
            recordCoins = money;
        }


        // The record score uses the same score that rated the stars for this level type.
        if (IsLevelRandom())
        {   
            if (scoreEarned > recordScore)
            {
                recordScore = scoreEarned;
            }
        }
        else
        {
            if (score > recordScore)
            {
                recordScore = score;
            }
        }
        

        // Paid as the start-of-run snapshot plus this reward; money spent during the run is
        // already netted out through awardMoney.
        player.Money = _moneyBase + money;

        MDGameCenter gameCenter = MDHelper.GetGameCenterManager();
        gameCenter.SubmitScore(recordScore);
        gameCenter.CheckLevelAchivement(levelIndex);
        gameCenter.CheckStarAchivement();

        // Update actor level
        MDActorInfoManager manager = MDHelper.GetActorInfoManager();
        foreach (tagActorElement e in actorElements)
        {
            manager.winActor(e.actorType);
        }

        // bonus for level level
        int bonusLevelPoint = Mathf.Min(20, (int) (_levelTime / 10));
        player.AddBonusLevelPoints(bonusLevelPoint);

        
        // Update Record       
        if (recordCombos < _hero.GetComboMax())
        {
            recordCombos = _hero.GetComboMax();
        }

        MDUIControlResultBoard.tagResultInfo info = new MDUIControlResultBoard.tagResultInfo();

        info.starCount = starCount;
        info.bestScore = recordScore;
        info.bestCombo = recordCombos;

        info.combo = _hero.GetComboMax();
        info.score = score;
        info.buildCost = _buildCost;
        info.comboBonus = _comboBonusMoney;
        info.killEnemyBonus = _killEnemyScore;
        info.starBonus = coinEarned;
        info.scoreBonus = awardMoney;
        info.totalBonus = money;
        info.challengeScore = scoreEarned;
        info.challengeLevel = IsLevelRandom();
        info.showLotto = player.CanShowLotto();
        info.addLife = addLife;

        if (_hero.heroActor.actorState._healthLeft == _hero.heroActor.actorProperty.maxHealth)
        {
            info.houseBonus = perfectHouseBonus;
        }        

        MDHelper.GetUIManager().uiControlResultBoard.ShowResult(info);

        ResetEnterCount();
    }

    

    /// <summary>
    /// Only the first call acts, guarded by finishTime. It freezes actors with EndActor(true),
    /// starts the finish sound, and shows the finish conversation if the hero lives.
    /// </summary>
    public virtual void SetFinishFlag()
    {
        if (finishTime == -1)
        {
            _showReborn = false;
            finishTime = MDGameManager.timeGame;
            
            EndActor(true);
            StartCoroutine(PlayFinishSound());

            if ((_hero.heroActor.actorState._healthLeft > 0) && (string.IsNullOrEmpty(finishConversation) == false))
            {
                StartConversation(finishConversation);
            }
        }
    }

    IEnumerator PlayFinishSound()
    {
        // Half a second after the flag, a living hero plays the victory sound and pose; otherwise
        // the death sequence runs.
        yield return new WaitForSeconds(0.5f);

        if (_hero.heroActor.actorState._healthLeft > 0)
        {
            MDHelper.GetSoundManager().PlaySound("Victory", false, true);

            _hero.DoVictory();            
        }
        else
        {
            MDHelper.GetSceneControl().ShowGround2Object(true);

            _hero.heroActor.DoDead();
        }
    }

    void ClearTextHud()
    {
        
    }

    /// <summary>
    /// Spending raises _buildCost, which lowers current money and the final score and reward.
    /// </summary>
    public void AddBuildCost(int cost)
    {
        _buildCost += cost;

        UpdateMoney();
        UpdateBuildCost();
    }

    /// <summary>
    /// Changes the base without refreshing the money display.
    /// </summary>
    public void AddBaseMoney(int d)
    {
        _moneyBase += d;
    }

    public void AddAwardMoney(int d)
    {
        _awardMoney += d;
        UpdateMoney();
    }

    public virtual void UpdateMoney()
    {
        // Example: base 1000, award 120, build 300, combo 30 shows 850; GetCurrentMoney uses the
        // same formula.
        int money = _moneyBase + _awardMoney - _buildCost + _comboBonusMoney;

        MDHelper.GetUIManager().GetSceneUI().SetMoney(money);
    }

    /// <summary>
    /// Combo bonus counts toward both money and score.
    /// </summary>
    public void AddComboBonusMoney(int d)
    {
        _comboBonusMoney += d;
        _currentScore += d;

        UpdateMoney();
        UpdateScore();
    }

    public int GetBuildCost()
    {
        return _buildCost;
    }


    public tagStarCondition EvaluateStar(int score)
    {
        tagStarCondition ret = null;

        // Needs at least three conditions, otherwise null. Scanning from the last entry returns
        // the highest tier met: thresholds 0, 400, 700 and score 500 give the second entry.
        if (starConditions.Length >= 3)
        {
            for (int i = starConditions.Length - 1; i >= 0; i --)
            {
                tagStarCondition condition = starConditions[i];
                if (score >= condition.score)
                {
                    ret = condition;
                    break;
                }
            }
        }

        return ret;
    }

    public int EvaluateComboBonus()
    {
        int reward = 0;       

        

        return reward;
    }

    /// <summary>
    /// Succeeds only when the red army is below its limit and current money covers the type's cost,
    /// which is then booked as build cost.
    /// </summary>
    public virtual bool BuyActor(ACTOR_TYPE type)
    {
        bool ret = false;

        int currentMoney = GetCurrentMoney();
        int existActorCount = actorSpawnerRed.GetExistActorCount();
        if (existActorCount < actorSpawnerRed.maxCount)
        {
            int cost = MDHelper.GetActorInfoManager().GetActorMoneyCost(type);
            if (cost <= currentMoney)
            {
                AddBuildCost(cost);

                UpdateMoney();
                ret = true;
            }
        }

        return ret;
    }


    /// <summary>
    /// Consumes one stored charge of an unlocked strategy without spending money.
    /// </summary>
    public virtual bool BuyStrategy(MDStrategy.Strategy_Type type)
    {
        bool ret = false;

        int currentMoney = GetCurrentMoney();

        MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(type);
        if ((info != null) && (info.locked == false))
        {
            if (info.currentCount > 0)
            {
                info.currentCount --;
                MDHelper.GetUIManager().GetSceneUI().UpdateStrategyUI();

                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// Deducts the diamond price of an unlocked strategy; it does not touch the charge count.
    /// </summary>
    public virtual bool BuyStrategyWithDiamond(MDStrategy.Strategy_Type type)
    {
        bool ret = false;

        MDPlayer player = MDHelper.GetPlayer();

        MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(type);
        if ((info != null) && (info.locked == false))
        {
            if (info.costDiamond <= player.Diamonds)
            {
                player.Diamonds -= info.costDiamond;

                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// Finds the cheapest filled slot; if the player cannot afford it, the game pauses and the
    /// small shop opens. Empty slot lists leave min at int.MaxValue and do nothing.
    /// </summary>
    void CheckEnoughCoins()
    {
        int currentMoney = GetCurrentMoney();
        int min = int.MaxValue;

        var scene = MDHelper.GetUIManager().GetSceneUI();
        for (int i = 0; i < scene.SlotList.Length; i++)
        {
            MDActorUIItemSlot con = scene.SlotList[i];

            if ((con.itemType != ITEM_TYPE.None) && (min > con.buildCostMoney))
            {
                min = con.buildCostMoney;
            }
        }

        if ((currentMoney < min) && (min != int.MaxValue))
        {
            MDHelper.GetGameManager().Pause();

            string content = MDHelper.LoadString("no_coins_tip");
            MDHelper.GetUIManager().ShowSmallShop(true, content);
        }
    }

    public virtual int GetCurrentMoney()
    {
        return _moneyBase + _awardMoney - _buildCost + _comboBonusMoney;
    }

    /// <summary>
    /// Logs each wave AI whose time exceeds the last wave's end, whose type has no actor info, or
    /// whose type has no element.
    /// </summary>
    public void CheckActorElementForDebug()
    {
        MDActorInfoManager manager = MDHelper.GetActorInfoManager();

        if (levelWaves.Length == 0)
        {
            return;
        }

        float waveMaxEnd = levelWaves[levelWaves.Length - 1].endTime;

        for (int k = 0; k < levelWaves.Length; k ++)
        {
            tagWave wave = levelWaves[k];

            for (int i = 0; i < wave.levelAI.Length; i ++)
            {
                tagLevelAI info = wave.levelAI[i];

                if (info.time > waveMaxEnd)
                {
                    Debug.LogError("info.time Error, index=(" + k.ToString() + "," + i.ToString() + ")");                    
                }


                ACTOR_TYPE type = info.actorType;
                MDActorInfoManager.ActorInfo actorInfo = manager.GetActorInfo(type);
                if (actorInfo == null)
                {
                     Debug.LogError("Create Actor Error, index=" + k.ToString() + "," + i.ToString() + ")");
                }
                
                tagActorElement element = GetActorElement(type);
                if (element == null)
                {   
                    Debug.LogError("GetActorElement Error, index=" + k.ToString() + "," + i.ToString() + ")"); 
                }	                
            }
        }
    }


    /// <summary>
    /// Swaps the hero between normal and robot actors in game state only. The new actor keeps the
    /// old health and weapon, copies state from the old hero, is registered with the game manager
    /// and scene, and the old object is destroyed.
    /// </summary>
    public void TransformHeroRobot(bool b)
    {
        if (MDHelper.GetGameManager().GameState != MDGameManager.GAME_STATE.game)
        {
            return;
        }

        
        if (b && (_hero.heroActor.actorProperty.actorType != ACTOR_TYPE.Hero_Robot))
        {
            MDHelper.GetUIManager().GetSceneUI().ShowRobotTip(false);

            if (PreviewLabs.PlayerPrefs.GetBool("Hero_Robot_Tip2") == false)
            {
                MDHelper.GetUIManager().GetSceneUI().ShowTipContent(MDHelper.LoadString("transform_robot_tip2"), 10);
                PreviewLabs.PlayerPrefs.SetBool("Hero_Robot_Tip2", true);
            }

            MDHero oldHero = _hero;
            float health = _hero.heroActor.actorState._healthLeft;

            Vector3 position = MDHelper.GetHeroSpawnPosition(true);
            MDActor actor = MDHelper.GetActorInfoManager().CreateActor(ACTOR_TYPE.Hero_Robot, position, new Vector3(1, 0, 0), FACTION.RED);
            MDHelper.GetGameManager().hero = actor.GetComponent<MDHero>();

            _hero = actor.GetComponent<MDHero>();
            actor.actorState._healthLeft = health;
            _hero.ChangeWeapon(MDHelper.GetPlayer().GetWeaponType());

            oldHero.CopyHero(_hero);

            MDHelper.GetSceneControl().UpateHero();
            MDHelper.GetUIManager().GetSceneUI().ShowBulletCount(true, FACTION.RED);

            MDHelper.GetUIManager().GetSceneUI().SetFreeze(0);
            Destroy(oldHero.gameObject);
        }
        else if ((b == false) && (_hero.heroActor.actorProperty.actorType == ACTOR_TYPE.Hero_Robot))
        {
            MDHero oldHero = _hero;
            float health = _hero.heroActor.actorState._healthLeft;

            Vector3 position = MDHelper.GetHeroSpawnPosition(true);
            // The returning hero is placed at depth 2 instead of the spawn position's own z.
            position.z = 2;

            ACTOR_TYPE type = ACTOR_TYPE.Hero;

            if (MDHelper.GetPlayer().GetHeroType() == "Female")
            {
                type = ACTOR_TYPE.HeroFemale;
            }
            
            MDActor actor = MDHelper.GetActorInfoManager().CreateActor(type, position, new Vector3(1, 0, 0), FACTION.RED);
            
            MDHelper.GetGameManager().hero = actor.GetComponent<MDHero>();

            _hero = actor.GetComponent<MDHero>();
            actor.actorState._healthLeft = health;
            _hero.ChangeWeapon(MDHelper.GetPlayer().GetWeaponType());


            oldHero.CopyHero(_hero);

            MDHelper.GetSceneControl().UpateHero();
            MDHelper.GetUIManager().GetSceneUI().ShowBulletCount(false, FACTION.RED);

            MDHelper.GetUIManager().GetSceneUI().SetFreeze(0);
            Destroy(oldHero.gameObject);
        }
    }

    

    /// <summary>
    /// starCount must be 1 to 3. A zero threshold is computed and cached into the condition. With
    /// total cost 600, comboMin 20, buildCost 300 and bonus 50: 2 stars need 320 + 25 = 345, 3
    /// stars 370, 1 star 0. Negative results clamp to 0.
    /// </summary>
    public int GetStarCondition(int starCount)
    {
        int ret = 0;

        int totalCost = GetTotalEnemyCost();

        int cost = 0;
        int comboMin = 0;

        if (starConditions.Length >= 3)
        {
            tagStarCondition condition = starConditions[starCount - 1];

            cost = condition.buildCost;
            comboMin = condition.comboMin;

            if (condition.score == 0)
            {
                switch(starCount)
                {
                    case 1:
                        ret = 0;
                        break;
                    case 2:
                        ret = (totalCost + comboMin - cost) + perfectHouseBonus / 2;
                        break;
                    case 3:
                        ret = (totalCost + comboMin - cost) + perfectHouseBonus;
                        break;
                }

                ret = Mathf.Max(0, ret);     
                
                condition.score = ret;
            }
            else
            {
                ret = condition.score;
            }
        }

        return ret;
    }

    public int GetEnemyCount()
    {
        // Ensures the flattened list exists so the count is valid even before Awake's work is
        // needed.
        PrepareLevel();

        int ret = _lstLevelAI.Count;
        if (spawnBoss)
        {
            ret ++;
        }

        return ret;
    }

    public float GetTime()
    {
        // Latest wave end time; 0 when there are no waves.
        float ret = 0;

        foreach (tagWave wave in levelWaves)
        {
            if (wave.endTime > ret)
            {
                ret = wave.endTime;
            }
        }

        return ret;
    }

    void ResetDropBoxInfo()
    {
        foreach (tagDropBoxInfo info in dropBoxInfos)
        {
            info.builded = false;
            // Float Random.Range includes both ends; with createPercent 0.3 about three runs in
            // ten get the box.
            info.buildTime = Random.Range(info.timeMin, info.timeMax);

            float random = Random.Range(0f, 1f);
            if (random <= info.createPercent)
            {
                info.doBuild = true;
            }
            else
            {
                info.doBuild = false;
            }
        }
    }

    /// <summary>
    /// Sums each wave AI's build cost from its prefab property with the element's grade and
    /// bigMode. AIs without an element are logged and skipped. The boss is added with its grade
    /// only on boss levels.
    /// </summary>
    void PrepareEnemeyCost()
    {
        if (_totalEnemyCost == 0)
        {
            for (int i = 0; i < _lstLevelAI.Count; i ++)
            {
                MDLevel.tagLevelAI ai = _lstLevelAI[i];

                MDActorInfoManager.ActorInfo info = MDHelper.GetActorInfoManager().GetActorInfo(ai.actorType);

                MDLevel.tagActorElement element = GetActorElement(ai.actorType);
                if (element != null)
                {  
                    MDActorProperty property = info.GetPrefab().GetComponent<MDActorProperty>();
                    int cost = property.EvaluateBuildCost2(element.grade, ai.bigMode);

                    _totalEnemyCost += cost;
                }
                else
                {
                    Debug.Log("UpdateLevelDebugInfo Error:" + i.ToString());
                }
                
            }


            if (bossLevel)
            {
                MDLevel.tagActorElement element = GetActorElement(bossAI.actorType);
                if (element != null)
                {
                    MDActorInfoManager.ActorInfo info = MDHelper.GetActorInfoManager().GetActorInfo(bossAI.actorType);
                    MDActorProperty property = info.GetPrefab().GetComponent<MDActorProperty>();
                    int cost = property.EvaluateBuildCost(element.grade);

                    _totalEnemyCost += cost;
                }
            }
        }
    }

    int GetTotalEnemyCost()
    {
        PrepareLevel();
        return _totalEnemyCost;
    }
    

    /// <summary>
    /// The level named "Infinity" is treated as the open-ended mode in scoring and records.
    /// </summary>
    public bool IsLevelRandom()
    {
        return (levelName == "Infinity");
    }

    /// <summary>
    /// Kill score is tracked apart for the result board and also added to the running score.
    /// </summary>
    public void AddScore(int score)
    {
        _killEnemyScore += score;
        _currentScore += score;

        UpdateScore();
    }

    public void UpdateScore()
    {
        MDHelper.GetUIManager().GetSceneUI().SetScore(_currentScore);
    }


    /// <summary>
    /// True once the boss is built, or for non-boss levels once the level length has passed since
    /// start.
    /// </summary>
    public bool IsBuildFinished()   
    {
        bool ret = false;

        if (spawnBoss)
        {
            if (bossAI.builded)
            {
                ret = true;
            }
        }
        else
        {
            if ((_levelStartTime + _levelTime) < MDGameManager.timeGame)
            {
                ret = true;
            }
        }

        return ret;
    }

    void UpdateEvent()
    {
        foreach(tagLevelEvent e in levelEvent)
        {
            if (!e.finished)
            {
                // Example: an event at time 20 in a run started at 100 fires on the first frame at
                // or after game time 120.
                if ((e.time + _levelStartTime) <=  MDGameManager.timeGame)
                {
                    doEvent(e);
                    e.finished = true;
                }
            }
        }
    }

    void doEvent(tagLevelEvent e)
    {
        if (e.eventType == LEVEL_EVENT_TYPE.MusicFadout)
        {
            MDHelper.GetSoundManager().StopSound(musicName, true);
        }
        else if (e.eventType == LEVEL_EVENT_TYPE.MusciFadin)
        {
            MDHelper.GetSoundManager().PlaySound(e.param, true, true, true);
        }
        else if (e.eventType == LEVEL_EVENT_TYPE.BossDanger)
        {
            MDHelper.GetUIManager().uiControlBossDanger.Show(true);            
        }
        else if (e.eventType == LEVEL_EVENT_TYPE.Conversation)
        {
            StartConversation(e.param);
        }
    }

    /// <summary>
    /// Boss intro: fade the level music, banner after 1.5 seconds, boss music one second later, and
    /// after one more second the boss phase time is set, releasing GameUpdate from its -2 wait.
    /// </summary>
    IEnumerator DoBossDanger()
    {
        MDHelper.GetSoundManager().StopSound(musicName, true);
        yield return new WaitForSeconds(1.5f);
        MDHelper.GetUIManager().uiControlBossDanger.Show(true);
        yield return new WaitForSeconds(1);

        musicName = "Level_Boss";

        MDHelper.GetSoundManager().PlaySound(musicName, true, true, true);

        yield return new WaitForSeconds(1);
        _bossRealStartTime = MDGameManager.timeGame;
    }

    public int GetLevelGrade()
    {
        return levelGrade;
    }

    /// <summary>
    /// Restores the hero and resumes play. Clearing finishTime returns Update to the play branch,
    /// and _rebornTime schedules the unfreeze six seconds later. The Wind strategy starts at once.
    /// </summary>
    public void RebornHero()
    {
        if (_hero != null)
        {
            _levelState = LEVEL_STATE.Running;

            _hero.heroActor.Reborn();
            
            MDHelper.GetFXManager().ActiveFX(MDFX.FX_TYPE.FX_Revive, _hero.heroActor.boneAnimation.transform.position, 0);
            MDHelper.GetGameManager().Resume();
            finishTime = -1;
            _showReborn = false;

            _rebornTime = MDGameManager.timeGame;

            _currentRebornCount --;

            _hero.StartStrategy(MDStrategy.Strategy_Type.Wind);

            MDHelper.GetUIManager().uiControlScene.ShowTipContent(string.Empty);
        }
    } 

    /// <summary>
    /// Direct loss path that skips Finish and its reborn offer.
    /// </summary>
    public void Defeated()
    {
        Time.timeScale = 1;

        Stop();
        gameObject.SetActive(false);

        MDHelper.GetUIManager().uiControlScene.ShowTipContent(string.Empty);

        MDHelper.GetGameManager().Pause();            
        
        DoDefeaded();           
    }   


    /// <summary>
    /// Direct win path; the "Infinity" level also plays the victory sound here.
    /// </summary>
    public void Victory()
    {   
        Time.timeScale = 1;

        Stop();
        gameObject.SetActive(false);

        MDHelper.GetUIManager().uiControlScene.ShowTipContent(string.Empty);

        MDHelper.GetGameManager().Pause();    

        DoAward();

        if (IsLevelRandom())
        {
            MDHelper.GetSoundManager().PlaySound("Victory", false, true);
        }
    }

    IEnumerator ShowFirstStrategy()
    {
        yield return new WaitForSeconds(3);
        MDHelper.GetUIManager().uiControlScene.ShowFirstStrategyTip(true);
    }

    /// <summary>
    /// Play stays paused until the conversation reports back.
    /// </summary>
    void StartConversation(string str)
    {
        MDHelper.GetGameManager().Pause();
        MDHelper.GetConversationManager().ShowConversation(str, OnConversationResult);
    }

    /// <summary>
    /// Play resumes whether the conversation was skipped or finished.
    /// </summary>
    public void OnConversationResult(bool bSkip)
    {
        MDHelper.GetGameManager().Resume();
    }

    public void SetSceneType(MDSceneControl.SCENE_TYPE type)
    {
        _currentSceneType = type;
    }

    public MDSceneControl.SCENE_TYPE GetSceneType()
    {
        // A scene type chosen at run time takes precedence over the configured one.
        MDSceneControl.SCENE_TYPE ret = _currentSceneType;
        if (ret == MDSceneControl.SCENE_TYPE.None)
        {
            ret = sceneType;
        }

        return ret;
    }

    public int GetCurrentRebornCount()
    {
        return _currentRebornCount;
    }

    public int GetSpawnCount()
    {
        return _spawnCount;
    }

    public LEVEL_STATE GetLevelState()
    {
        return _levelState;
    }

    public void ResetEnterCount()
    {
        _enterCount = 0;
    }

    public int GetEnterCount()
    {
        return _enterCount;
    }

    #region Check Actor want to exist
    public void AddEdgeActor(MDActor actor)
    {
        _lstActorEdge.Add(actor);
    }

    public void RemoveEdgeActor(MDActor actor)
    {
        _lstActorEdge.Remove(actor);
    }

    /// <summary>
    /// Runs at most once per second. A grounded red actor within 2.5 units of blackSpawnPosition
    /// (at or past 17.5 when that is 20) starts a timer. Once ten seconds pass with such an actor
    /// found on each check, the enemy thunder fires; any check that finds none resets the timer.
    /// </summary>
    private void UpdateCheckActorEdge()
    {
        if (MDGameManager.timeGame > _checkActorEdgeTime + 1)
        {
            bool doTeleport = false;

            const float distance = 2.5f;

            List<MDActor> list = this.actorSpawnerRed.GetActorList();

            foreach(MDActor actor in list)
            {
                if (!actor.onAir && ((actor.gameObject.transform.position.x) >= (MDGameManager.blackSpawnPosition - distance)))
                {
                    if (_actorEdgeBeginTime == -1)
                    {
                        this._actorEdgeBeginTime = MDGameManager.timeGame;
                    }

                    doTeleport = true;
                    break;
                }
            }

            if (!doTeleport)
            {
                _actorEdgeBeginTime = -1;
            }
            else
            {
                if ((_actorEdgeBeginTime + 10) <= MDGameManager.timeGame)
                {
                    StartEnemyThunder();
                }
            }

            

            _checkActorEdgeTime = MDGameManager.timeGame;
        }
    }

    private void StartEnemyThunder()
    {
        Debug.Log("StartEnemyThunder");

        // Both timers are reset, so the next frame runs a fresh check and another ten seconds must
        // pass before the thunder repeats.
        _actorEdgeBeginTime = -1;
        _checkActorEdgeTime = -1;

        MDStrategy.Strategy_Type type = MDStrategy.Strategy_Type.ThunderDark;
        int grade = GetStrategyGradeForLevel(type);
        FACTION faction = FACTION.BLACK;

        Vector3 direction = new Vector3(-1, 0, 0);
        Vector3 position = new Vector3(MDGameManager.blackSpawnPosition - 1, 0, 0);

        MDStrategy strategy = MDHelper.GetStrategyManager().CreateStrategy(type, faction, position, direction, grade);
        if (strategy != null)
        {
            strategy.StartStrategy(faction, null, position, direction);   
        }

        // The explanatory tip is shown on the first three thunders only, counted in player prefs.
        int tipCount = PreviewLabs.PlayerPrefs.GetInt("Tip_Thunder_Dark_Count");
        if (tipCount < 3)
        {
            string content = MDHelper.LoadString("Tip_Thunder_Dark");
            MDHelper.GetUIManager().GetSceneUI().ShowTipContent(content, 10);

            tipCount ++;
            PreviewLabs.PlayerPrefs.SetInt("Tip_Thunder_Dark_Count", tipCount);
        }


    }

    public int GetStrategyGradeForLevel(MDStrategy.Strategy_Type type)
    {
        MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(type);
        int grade = -1;

        // Uses the game manager's current level, not necessarily this instance; -1 is returned
        // without it, without strategy info, or when levelMax is 1 or less.
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();

        if ((level != null) && (info != null) && (info.levelMax > 1))
        {
            // Integer math: levelGrade 35 and levelMax 10 give 1 + 350/70 + 3 = 9.
            grade = 1 + (level.levelGrade * info.levelMax / 70) + 3;
        }
        
        return grade;
    }
    #endregion
}
