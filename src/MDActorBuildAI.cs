/*
 * Lets a builder actor change build state as its health drops, and spawn pet actors from tables
 * keyed by state and grade. SetBuildState records the state, and UpdateBuildInfo picks the
 * matching tagLevelBuildInfo; it resets each entry's clock and spawns at once for entries flagged
 * stateTriggerBuild. Each Update then checks stateChangeInfos for a health threshold that moves
 * the state on. UpdateBuildPet launches the CreateActor coroutine for the first entry whose
 * interval has elapsed. Pets appear at buildPosition with the builder's grade and with zero cost
 * and reward. Tutorial mode switches to state6 and skips the health-driven changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MDActorBuildAI : MDActorAI 
{
    [System.Serializable]
    public enum E_BUILD_STATE
    {
       state1,
       state2,
       state3,
       state4,
       state5,
       state6,
    }

    /// <summary>
    /// One spawn rule: a random type from ActorTypes every BuildInterval seconds, each one
    /// appearing BuildDelay seconds after its effect. ActorTypes must not be empty, because the
    /// random index would then be out of range.
    /// </summary>
    [System.Serializable]
    public class tagBuildInfo
    {
        public ACTOR_TYPE[] ActorTypes;
        public float BuildInterval;
        public float BuildDelay;
        public bool stateTriggerBuild;
        public bool bigMode;
        /// <summary>
        /// Runtime clock of this rule's last spawn, kept out of serialization.
        /// </summary>
        [System.NonSerialized]
        public float _buildTime;
    }

    [System.Serializable]
    public class tagLevelBuildInfo
    {
        /// <summary>
        /// Minimum builder grade at which this table applies.
        /// </summary>
        public int level;
        public tagBuildInfo[] actorBuildInfos;
    }

    [System.Serializable]
    public class tagLevelStateBuildInfo
    {
        public E_BUILD_STATE buildState;
        public tagLevelBuildInfo[] actorBuildInfos;
    }

    [System.Serializable]
    public class tagStateChangeInfo
    {
        /// <summary>
        /// Fraction of maxHealth at or below which stateFrom moves to stateTo; a value of 0 or less
        /// turns the rule off.
        /// </summary>
        public float healthy;
        public E_BUILD_STATE stateFrom;
        public E_BUILD_STATE stateTo;
    }

    public bool enableBuidPet;
    public MDFX.FX_TYPE buildFX;
    public Vector3 buildPosition;

    public tagLevelStateBuildInfo[] actorLevelBuildInfos;
    public tagStateChangeInfo[] stateChangeInfos;
    public ACTOR_TYPE[] ActorPets1;
    private bool _creatingActor;

    private tagLevelBuildInfo _currentBuildInfo;

    #region 创建Objective[base] 
    private float _buildInterval;
    private float _currentBuildInterval;
    private float _buildTime;	
    #endregion

	

    #region 创建关卡机关
    private float _buildMachineInterval;
    private float _currentBuildMachineInterval;
    private float _buildMachineTime;
    private List<MDLevel.tagActorElement> _actorElements = new List<MDLevel.tagActorElement>();
    private List<MDLevel.tagActorElement> _actorElementsMachine = new List<MDLevel.tagActorElement>();
    #endregion


    #region Level Info
    private MDLevel _currentLevel;
    private float _levelTime;
    #endregion


    #region Script
    protected void Start()
    {
        base.Start();
        // Overwrites any buildPosition set in the inspector with the spawn position of the actor's
        // own faction.
        buildPosition = MDHelper.GetMyActorSpawner(_attachActor.actorProperty.faction).spawnPosition;
        if (_TutorialMode)
        {
            SetBuildState(MDActorBuildAI.E_BUILD_STATE.state6);
        }
        else
        {
            SetBuildState(MDActorBuildAI.E_BUILD_STATE.state1);
        }
    }

    #endregion

    protected E_BUILD_STATE _currentBuildState;

    public virtual void SetBuildState(E_BUILD_STATE s)
    {
        _currentBuildState = s;
        UpdateBuildInfo();
    }


    protected bool _TutorialMode;
    protected void UpdateBuildInfo()
    {

        if (!enableBuidPet)
        {
            return;
        }

        // Every matching entry whose level is at most the grade replaces the previous pick, so
        // array order decides. With levels 1, 30 and 60 in that order and grade 35, the level 30
        // table wins. If nothing matches, the earlier _currentBuildInfo is kept.
        for (int i = 0; i < actorLevelBuildInfos.Length; i++)
        {
            tagLevelStateBuildInfo info = actorLevelBuildInfos[i];
            if (info.buildState == _currentBuildState)
            {
                for (int j = 0; j < info.actorBuildInfos.Length; j++)
                {
                    tagLevelBuildInfo buildInfo = info.actorBuildInfos[j];
                    if (buildInfo.level <= _attachActor.actorProperty.grade)
                    {
                        _currentBuildInfo = buildInfo;
                    }

                }
            }
        }



        if (_currentBuildInfo != null)
        {
            foreach (tagBuildInfo info in _currentBuildInfo.actorBuildInfos)
            {
                // Clocks in the past are pulled up to now, so the next periodic spawn comes a full
                // BuildInterval after the state change; clocks already in the future are left
                // alone.
                if (info._buildTime <= MDGameManager.timeGame)
                {
                    info._buildTime = MDGameManager.timeGame;
                }

                // Spawns one actor immediately on entering the state, regardless of BuildInterval.
                if (info.stateTriggerBuild)
                {
                    int index = Random.Range(0, info.ActorTypes.Length);
                    ACTOR_TYPE actorType = info.ActorTypes[index];
                    _creatingActor = true;
                    if (buildFX != MDFX.FX_TYPE.None)
                    {
                        MDHelper.GetFXManager().ActiveFX(buildFX, buildPosition, 1, string.Empty, 0);
                    }
                    StartCoroutine(CreateActor(actorType, info.bigMode, info.BuildDelay));
                    info._buildTime = MDGameManager.timeGame;
                }


            }
        }

    }

    public override void InitActorAI()
    {

        base.InitActorAI();
        _actorElements.Clear();
        MDLevel chapter = MDHelper.GetGameManager().GetCurrentLevel();
        _currentLevel = chapter;
        // Boss types are left out. Elements that need an alarm go to the machine list and the rest
        // go to the ordinary list.
        foreach (MDLevel.tagActorElement element in chapter.actorElements)
        {
            if (!MDHelper.IsBossActorType(element.actorType))
            {
                if (element.needAlarm)
                {
                    _actorElementsMachine.Add(element);
                }
                else
                {
                    _actorElements.Add(element);
                }

            }

        }
        _levelTime = chapter.GetTime();
        // Spreads the enemies over one and a half times the level time. A 120 s level with 30
        // enemies gives 6 s, and the current interval is drawn between 5 and 7.
        _buildInterval = _levelTime * 1.5f / chapter.GetEnemyCount();
        _currentBuildInterval = Random.Range(_buildInterval - 1f, _buildInterval + 1f);
        _buildTime = -1F;

        if (_actorElementsMachine.Count > 0)
        {
            // Computed only when machine elements exist; otherwise all three values are -1.
            _buildMachineInterval = _levelTime * 1.5f / _actorElementsMachine.Count;
            _currentBuildMachineInterval = Random.Range(_buildMachineInterval - 1f, _buildMachineInterval + 1f);
            _buildMachineTime = _buildTime;
        }
        else
        {
            _buildMachineInterval = -1f;
            _currentBuildMachineInterval = -1F;
            _buildMachineTime = -1F;
        }


    }

    protected void Update()
    {
        base.Update();

        // State changes run before spawning, so UpdateBuildPet in the same frame already works
        // from a newly chosen table.
        UpdateState();
        UpdateBuildPet();
    }


    void UpdateState()
    {

        if (_TutorialMode)
            return;

        foreach (tagStateChangeInfo info in stateChangeInfos)
        {
            // The first rule in array order that matches wins and the loop stops, so only one
            // change happens per frame; a chain from state1 to state2 to state3 advances one step
            // per frame. Example: 400 of 1000 health is 0.4, which passes a rule with healthy set
            // to 0.5.
            if (info.stateFrom == _currentBuildState && _attachActor.actorState._healthLeft / _attachActor.actorProperty.maxHealth <= info.healthy && info.healthy > 0f)
            {
                SetBuildState(info.stateTo);
                break;
            }
        }
    }


    void UpdateBuildPet()
    {

        if (!enableBuidPet)
        {
            return;
        }

        if (_attachActor.actorState.State == ACTOR_STATE.DIE)
        {
            return;
        }
        if (_currentLevel == null)
        {
            return;
        }

        if (_currentBuildInfo == null)
        {
            return;
        }
        // No pets spawn until the level reports that its own building is finished.
        if (!_currentLevel.IsBuildFinished())
            return;

        foreach (tagBuildInfo info in _currentBuildInfo.actorBuildInfos)
        {
            // Example: a last spawn at 10 s with BuildInterval 8 fires at 18 s or later. The break
            // limits spawning to one rule per frame, and earlier rules in the array are served
            // first.
            if (info._buildTime + info.BuildInterval <= MDGameManager.timeGame)
            {
                int index = Random.Range(0, info.ActorTypes.Length);
                ACTOR_TYPE actorType = info.ActorTypes[index];
                _creatingActor = true;
                if (buildFX != MDFX.FX_TYPE.None)
                {
                    MDHelper.GetFXManager().ActiveFX(buildFX, buildPosition, 1, string.Empty, 0);
                }
                StartCoroutine(CreateActor(actorType, info.bigMode, info.BuildDelay));
                info._buildTime = MDGameManager.timeGame;
                break;
            }
        }
    }

    protected IEnumerator CreateActor(ACTOR_TYPE actorType, bool bigMode, float delayTime)
    {
        // The effect at buildPosition plays when the coroutine starts, so the actor appears
        // delayTime seconds after it.
        yield return new WaitForSeconds(delayTime);
        MDActor actor = null;
        MDActorSpawner actorSpawer = MDHelper.GetMyActorSpawner(_attachActor.GetFaction());
        // Pets use the builder's buildPosition but take the spawner's facing and faction.
        actor = MDHelper.GetActorInfoManager().CreateActor(actorType, buildPosition, actorSpawer.spawnDirection,
            actorSpawer.faction, true);

        if (actor != null)
        {

            actor.SetBigMode(bigMode);
            actor.SetGrade(_attachActor.actorProperty.grade);
            actor.actorProperty.moneyBuildCost = 0;
            actor.actorProperty.moneyReward = 0;
            actor.SetPet(true);
            // Grades up to 50 get no tune. Above 50, a tune is drawn from indices 9 to 12, because
            // the integer Random.Range excludes its upper bound.
            if (_attachActor.actorProperty.grade <= 20)
            {
            }
            else if (_attachActor.actorProperty.grade <= 50)
            {
            }
            else if (_attachActor.actorProperty.grade <= 80)
            {
                int tuneIndex = Random.Range(9, 13);
                TUNE_TYPE tunType = (TUNE_TYPE)tuneIndex;

                actor.SetTune(tunType);
            }
            else
            {
                int tuneIndex = Random.Range(9, 13);
                TUNE_TYPE tunType = (TUNE_TYPE)tuneIndex;
                actor.SetTune(tunType);
            }
            _attachActor.AddPetActor(actor);
        }
        _creatingActor = false;
        
    }
    /// <summary>
    /// Turning tutorial mode on forces state6; turning it off only clears the flag and leaves the
    /// current state unchanged.
    /// </summary>
    public virtual void SetTutorialMode(bool b)
    {
        _TutorialMode = b;
        if (b)
        {
            SetBuildState(MDActorBuildAI.E_BUILD_STATE.state6);
        }
    }
}
