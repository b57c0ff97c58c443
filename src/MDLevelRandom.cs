/*
 * Runs an endless level whose enemies are picked by weighted random rolls that scale with play
 * time. Each frame, Update first refreshes the tune chance, the spawn interval and the difficulty
 * grade from time-keyed tables. Then, once the current interval has passed, DoSpawn rolls an
 * element group, an actor type within it and a spawn strategy, and queues timed tagLevelAI entries
 * in the inherited _lstLevelAI. GameUpdate later turns due entries into actors through
 * CreateActorImpl, which applies the grade and may add a tune. When the hero dies, SetFinishFlag
 * stamps finishTime, and Finish runs two seconds later, offering a reborn screen first if reborns
 * remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDLevelRandom : MDLevel
{
	/// <summary>
	/// Starting spawn interval in seconds; Awake copies it into both the live interval and its
	/// base, and after that intervalInfos may replace the base.
	/// </summary>
	public float randomSpawnInterval;

	/// <summary>
	/// Time-keyed tables read by UpdateInterval, UpdateGrade and UpdateTune; each reader takes the
	/// last entry, in array order, whose time is at or below the seconds elapsed since
	/// _levelStartTime.
	/// </summary>
	public IntervalInfo[] intervalInfos = null;
	
	public gradeInfo[] gradeInfos = null;
	public TuneInfo[] tuneInfos = null;
	/// <summary>
	/// Element groups that DoSpawn rolls between; both a group's weight and each member's weight
	/// depend on _currentGrade.
	/// </summary>
	public tagRandomSpawnElement[] spawnElements;
	public tagRandomSpawnStrategy[] spawnStrategys;
	
	private int _spawnElementsWeights;
	/// <summary>
	/// Difficulty grade, reset every ten seconds by UpdateGrade; it gates weights in DoSpawn and
	/// tune choice in CreateActorImpl, and every new actor receives it.
	/// </summary>
	private int _currentGrade;
	
	private List<tagRandomSpawnElement> _currentSpawnElementList = new List<tagRandomSpawnElement>();
	private float _randomSpawntime;
	private float _gradeUpdateTime;
	/// <summary>
	/// _currentSpawnInterval is the wait before the next roll; after each spawn it is recomputed
	/// from _currentSpawnIntervalBase.
	/// </summary>
	private float _currentSpawnInterval;
	private float _currentSpawnIntervalBase;
	private float _clearDeadActorTime;
	
	/// <summary>
	/// Chance, compared against a 0 to 99 roll, that a non-boss actor gets a tune; it stays 0 until
	/// a tuneInfos entry is reached.
	/// </summary>
	private float _currentTunePercent;
	
	protected override void Awake()
	{
		base.Awake();
		_randomSpawntime = MDGameManager.timeGame;
		_currentSpawnInterval = randomSpawnInterval;
		_currentSpawnIntervalBase = randomSpawnInterval;
	}
	
	protected override void Start()
	{
		base.Start();
		// Rewinds the spawn clock so the first roll happens once timeGame exceeds the starting
		// interval.
		_randomSpawntime = 0;
	}

	public override void Update()
	{
		// UpdateTune and UpdateInterval must run before UpdateGrade: all three test the same
		// _gradeUpdateTime window, and only UpdateGrade moves it forward, so calling it first
		// would stop the other two from ever refreshing.
		UpdateTune();
		
		UpdateInterval();
		
		UpdateGrade();
		if (MDGameManager.timeGame > _randomSpawntime + _currentSpawnInterval)
		{
            int count = DoSpawn();
            _randomSpawntime = MDGameManager.timeGame;
            // Smaller spawns shorten the next wait. With a base of 9 s, a roll yielding one actor
            // or none waits 1.8 s, two or three actors wait 3 s, and four or more wait the full 9
            // s.
            if (count <= 1)
            {
                _currentSpawnInterval = _currentSpawnIntervalBase / 5;
            }
            else if (count <= 3)
            {
                _currentSpawnInterval = _currentSpawnIntervalBase / 3;
            }
            else
            {
                _currentSpawnInterval = _currentSpawnIntervalBase;
            }
		}
		// Once finishTime is set, rolls still queue entries but GameUpdate no longer creates them;
		// Finish is called on every frame from two seconds after the flag, so its early returns
		// while the reborn screen is up simply repeat.
		if ( finishTime != -1 )
		{
			if ( MDGameManager.timeGame >= finishTime + 2 )
			{
				Finish();
				return;
			}
		}
		else
		{
			// When _rebornTime is set, current actors are ended six seconds later, and the time is
			// cleared so this happens once.
			if ( _rebornTime != -1 )
			{
				// 离开复活时间
				if ( MDGameManager.timeGame >= _rebornTime + 6 )
				{
					_rebornTime = -1;
					// 终止当前关卡
					EndActor(false);
				}
			}
			GameUpdate();
		}
		UpdateDeadActor();
	}

	private void UpdateDeadActor()
	{
		// 回收死掉的角色
		float interval = 30;
		// _clearDeadActorTime starts at 0, so the first sweep happens once game time passes 30 s
		// and then every 30 s after that; the same 30 is passed to ClearDeadActor.
		if (MDGameManager.timeGame > _clearDeadActorTime + interval)
		{
        	MDHelper.GetActorInfoManager().ClearDeadActor(interval);
			_clearDeadActorTime = MDGameManager.timeGame;
		}
	}

	public override void Clear()
	{
		base.Clear();
	}
	
	/// <summary>
	/// Returns the actor count of the chosen strategy, or 0 when any roll picks nothing; Update
	/// uses it to set the next interval.
	/// </summary>
	private int DoSpawn()
	{
        int actorCount = 0;
        // 计算当前产生器应该产生的兵种
		int totalWeight = GetTotalElementWeight(_currentGrade);
		int weightValue = Random.Range(0, totalWeight);
		tagRandomSpawnElement currentElement = null;
		foreach (var v in spawnElements)
		{
			int temp = 0;
			// An element's weight comes from the last weight entry, in array order, whose grade is
			// at or below _currentGrade, truncated to int; if none qualifies, the weight is 0. For
			// entries {grade 0, weight 10} and {grade 30, weight 40}, grade 20 gives 10 and grade
			// 35 gives 40.
			for (int i=0; i<v.weight.Length; i++)
			{
				if ( _currentGrade >= v.weight[i].grade )
				{
					temp = (int)v.weight[i].weight;
				}
			}
			weightValue -= temp;
			// Subtracts weights until the roll drops below zero. If no element is reached,
			// currentElement stays null and nothing is queued.
			if (weightValue < 0)
			{
				currentElement = v;
				break;
			}
		}
		if (currentElement != null)
		{
			// The second roll picks an actor type within the chosen group, using the same
			// last-qualifying-entry rule on each member's weights.
			totalWeight = (int)currentElement.GetElementTotalWeight(_currentGrade);
			weightValue = Random.Range(0, totalWeight); // 重置value范围
			ACTOR_TYPE actorType = ACTOR_TYPE.None;
			foreach (var v in currentElement.elements)
			{
				int temp = 0;
				for (int i=0; i<v.weight.Length; i++)
				{
					if ( _currentGrade >= v.weight[i].grade )
					{
						temp = (int)v.weight[i].weight;
					}
				}
				weightValue -= temp;
				if (weightValue < 0)
				{
					actorType = v.actorType;
					break;
				}
			}
			// The strategy roll is skipped if no actor type was picked or the group lists no
			// strategies.
			if ( actorType != ACTOR_TYPE.None && currentElement.spawnStrategys.Length>0 )
			{
				// 选择生产策略 
                tagRandomSpawnStrategy curStrategy = currentElement.GetSpawnStrategy(_currentGrade);
                if (curStrategy != null)
                {
                    float createTime = 0;
                    // Entries are stamped relative to level start and spaced spawnInterval apart.
                    // At timeGame 100, with _levelStartTime 40, spawnCount 3 and spawnInterval
                    // 0.5, the entries fall due at 60, 60.5 and 61.
                    for (int i = 0; i < curStrategy.spawnCount; i++)
                    {
                        // 生产策略， 生产时间
                        MDLevel.tagLevelAI ai = new MDLevel.tagLevelAI();
                        ai.actorType = actorType;
                        ai.time = MDGameManager.timeGame + createTime - _levelStartTime;
                        ai.builded = false;
                        // For a boss type, queueing stops as soon as the black spawner's CheckBoss
                        // returns true, so the rest of this batch is not added.
                        if (MDHelper.IsBossActorType(actorType) && MDHelper.GetBlackActorSpawner().CheckBoss())
                        {
                            break;
                        }
                        _lstLevelAI.Add(ai);
                        createTime += curStrategy.spawnInterval;
                    }
                    // Reports the strategy's float spawnCount truncated to int.
                    actorCount = (int)curStrategy.spawnCount;
                }
			}
		}
        return actorCount;
	}
	
	/// <summary>
	/// Sums every group's weight at the given grade by the rule DoSpawn uses, truncating each
	/// before adding, so the first roll's range matches the amounts DoSpawn subtracts.
	/// </summary>
	private int GetTotalElementWeight(int grade)
	{
		int ret = 0;
		foreach (var v in spawnElements)
		{
			float temp = 0;
			for (int i=0; i<v.weight.Length; i++)
			{
				if ( grade >= v.weight[i].grade ) 
				{
					temp = v.weight[i].weight;
				}
			}
			ret += (int)temp;
		}
		return ret;
	}
	
	
    public override void SetFinishFlag()
    {
		// Acts only on the first call; later calls leave finishTime alone, so Update's two-second
		// delay is measured from the first.
		if ( finishTime == -1 )
		{
			finishTime = MDGameManager.timeGame;
            EndActor(true);
            // A living hero plays the victory sound and animation; otherwise the scene's second
            // ground object is shown and the hero plays its death.
            if (_hero.heroActor.actorState._healthLeft > 0)
            {
                MDHelper.GetSoundManager().PlaySound("Victory", false, true, false);
                _hero.DoVictory();
            }
            else
            {
                MDHelper.GetSceneControl().ShowGround2Object(true);
                _hero.heroActor.DoDead();
            }
		}
    }
    
    
    protected override void Finish()
    {
		// A dead hero with reborns left defers the ending; once _showReborn is set, every call
		// from Update returns here until the flag changes.
		if ( _hero!=null && _hero.heroActor.actorState._healthLeft <= 0 && this._currentRebornCount > 0 )
		{
			//show reborn content
			if ( _showReborn )
			{
				// 已经显示reborn界面， 等待界面返回.
				return;
			}
			else if ( ShowReborn() ) // show reborn , 无法显示， 直接执行结束逻辑
			{
				_showReborn = true;
				return;
			}
		}
		
        // Pauses the game, stops the level and deactivates this object, which also halts its
        // Update; the tip text is cleared, and awards are given only when a hero exists.
        MDHelper.GetGameManager().Pause();
        Stop();
        this.gameObject.SetActive(false);
        MDHelper.GetUIManager().uiControlScene.ShowTipContent(string.Empty,0);
        if ( _hero != null )
        {
        	DoAward();
            MDHelper.GetSoundManager().PlaySound("Victory", false, true, false);
        }
    }
	
	public void GameUpdate()
	{
		if (_started) 
		{
			if ( _hero.heroActor.actorState._healthLeft <= 0 )
			{
				SetFinishFlag();
				return;
			}
			
			if ( !_creatingActor )
			{
				// 检查产生器
				for (int i=_lstLevelAI.Count-1; i>=0; --i)
				{
					MDLevel.tagLevelAI ai = _lstLevelAI[i];
					bool create = false;
					// Entries flagged needAlarm raise the boss alarm once, three seconds before
					// they fall due.
					if ( !ai.alarmed && ai.needAlarm && ai.time <= MDGameManager.timeGame - _levelStartTime + 3 )
					{
						MDHelper.GetUIManager().GetSceneUI().ShowBossAlarm();
						ai.alarmed = true;
					}
					if ( ai.builded == false )
					{
						// 未产
						if ( ai.time <= MDGameManager.timeGame - _levelStartTime )
						{
							ai.builded = true;
							// 产生
							create = true;
						}
						if ( create )
						{
							// _creatingActor is set before CreateActorImpl and cleared at its end;
							// the entry is removed after the actor is created.
							_creatingActor = true;
							CreateActorImpl(ai);
							_lstLevelAI.RemoveAt(i);
						}
					}
				}
			}
		}
	}

	private void UpdateGrade()
	{
		// Every ten seconds, the grade becomes the last reached gradeInfos grade plus a random 0
		// to 19, since the int overload excludes 20. With entries {0 s, 0} and {60 s, 30}, at 90 s
		// elapsed the grade lands in 30 to 49.
		if (MDGameManager.timeGame > _gradeUpdateTime+10)
		{
			int tempGrade = 0;
			for (int i=0; i<gradeInfos.Length; i++)
			{
				if ( MDGameManager.timeGame - _levelStartTime >= gradeInfos[i].time )
				{
					tempGrade = gradeInfos[i].grade;
				}
			}
			int addGrade = Random.Range(0, 20);
			_currentGrade = tempGrade + addGrade;
			_gradeUpdateTime = MDGameManager.timeGame;
		}
	}

	private void UpdateInterval()
	{
		if (MDGameManager.timeGame > _gradeUpdateTime+10)
		{
			// Starts from the current base, so the base is kept when no entry has been reached;
			// the live interval takes up a new base only after the next spawn.
			float tempSpawnInterval = _currentSpawnIntervalBase;
			for (int i=0; i<intervalInfos.Length; i++)
			{
				if ( MDGameManager.timeGame - _levelStartTime >= intervalInfos[i].time )
				{
					tempSpawnInterval = intervalInfos[i].interval;
				}
			}
			_currentSpawnIntervalBase = tempSpawnInterval;
		}
	}

	private void UpdateTune()
	{
		if (MDGameManager.timeGame > _gradeUpdateTime+10)
		{
			// Starts from the current percent, so the percent is kept when no entry has been
			// reached.
			float tempTunePercent = _currentTunePercent;
			for (int i=0; i<tuneInfos.Length; i++)
			{
				if ( MDGameManager.timeGame - _levelStartTime >= tuneInfos[i].time )
				{
					tempTunePercent = tuneInfos[i].percent;
				}
			}
			_currentTunePercent = tempTunePercent;
		}
	}

	protected void CreateActorImpl(MDLevel.tagLevelAI info)
	{
		
		MDActor newActor = null;
		ACTOR_TYPE actorType = info.actorType;
		// None or Count stand for any type: a random int from 2 to 53 (the upper bound is
		// excluded) is cast to ACTOR_TYPE.
		if ( info.actorType == ACTOR_TYPE.None || info.actorType == ACTOR_TYPE.Count )
		{
			actorType = (ACTOR_TYPE) UnityEngine.Random.Range(2, 54);
			newActor = MDHelper.GetActorInfoManager().CreateActor(actorType, this.actorSpawnerBlack.spawnPosition, this.actorSpawnerBlack.spawnDirection, this.actorSpawnerBlack.faction, this.actorSpawnerBlack.godModeSpawn);
		}
		else
		{
			newActor = MDHelper.GetActorInfoManager().CreateActor(actorType, this.actorSpawnerBlack.spawnPosition, this.actorSpawnerBlack.spawnDirection, this.actorSpawnerBlack.faction, this.actorSpawnerBlack.godModeSpawn);
		}
		newActor.SetGrade(_currentGrade);

		// Bosses never get a tune, and if they carry MDActorBuildAI, pet building is turned off.
		if ( MDHelper.IsBossActorType(actorType) )
		{
			newActor.SetTune(TUNE_TYPE.None);
			MDActorBuildAI building = newActor.GetComponent<MDActorBuildAI>();
			if ( building != null )
			{
				building.enableBuidPet = false;
			}
		}
		else
		{
			// Both bounds are ints, so the int overload runs and value is 0 to 99. With
			// _currentTunePercent at 25, values 0 to 25 pass, which is 26 chances in 100.
			float value = Random.Range(0, 100);

			if (value <= _currentTunePercent)
			{
				// get tuneType
				int typeValue = 0;
				// The tune range rises with grade: 80 and up gives 9 to 11, 50 to 79 gives 5 to 7,
				// 30 to 49 gives 1 to 3, and below 30 the value stays 0; upper bounds are excluded
				// by the int overload.
				if ( _currentGrade >= 80 )
				{
					typeValue = Random.Range(9, 12);
				}
				else if ( _currentGrade >= 50 )
				{
					typeValue = Random.Range(5, 8);
				}
				else if ( _currentGrade >= 30 )
				{
					typeValue = Random.Range(1, 4);
				}
				TUNE_TYPE tuneType = (TUNE_TYPE)typeValue;
				newActor.SetTune(tuneType);
			}
		}
		// Counts the creation and clears the flag that GameUpdate set before the call.
		_spawnCount++;
		_creatingActor = false;
	}
	
	
	public override void ReStart()
	{
		base.ReStart();
		// Like Start, rewinds the spawn clock to 0 so rolls resume for the restarted level.
		_randomSpawntime = 0;
	}
	
	
	/// <summary>
	/// One step of a grade-dependent weight; readers take the last step whose grade is at or below
	/// the current grade.
	/// </summary>
	[System.Serializable]
	public class weigthInfo
	{
		public float grade;
		public float weight;
	}

	/// <summary>
	/// time is seconds since level start; grade is the base to which UpdateGrade adds its random 0
	/// to 19.
	/// </summary>
	[System.Serializable]
	public class gradeInfo
	{
		public float time;
		public int grade;
	}

	[System.Serializable]
	public class IntervalInfo
	{
		public float time;
		public float interval;
	}
	
	[System.Serializable]
	public class TuneInfo
	{
		public float time;
		public float percent;
	}

	[System.Serializable]
	public class tagRandomElement
	{
		public ACTOR_TYPE actorType;
		public weigthInfo[] weight;
	}
	
	/// <summary>
	/// spawnCount bounds the queueing loop, spawnInterval spaces entries in seconds, and
	/// GetSpawnStrategy truncates weight before subtracting it.
	/// </summary>
	[System.Serializable]
	public class tagRandomSpawnStrategy
	{
		public float spawnCount; // 产生数量
		public float spawnInterval; // 产生间隔
		public float weight; // 概率
	}
	

    
	[System.Serializable]
	public class tagRandomSpawnElement
	{
		public string name;
		public weigthInfo[] weight;// 兵种组总概率,
		public tagRandomElement[] elements; // 兵种
		public tagRandomSpawnStrategy[] spawnStrategys; // 产生方式

		// 随机选择产生概率选择
		public tagRandomSpawnStrategy GetSpawnStrategy(int grade)
		{
			// Rolls a float from 0 to the summed weights, truncates it, then subtracts truncated
			// weights in order; grade plays no part. If the roll outlasts every strategy, or the
			// list is empty, null is returned and DoSpawn queues nothing.
			tagRandomSpawnStrategy ret = null;
			float totalValue = 0;
			foreach (tagRandomSpawnStrategy elem in spawnStrategys)
			{
				totalValue += elem.weight;
			}
			int randValue = (int)Random.Range(0, totalValue);
			foreach (tagRandomSpawnStrategy elem in spawnStrategys)
			{
				randValue -= (int)elem.weight;
				if ( randValue < 0 )
				{
					ret = elem;
					break;
				}
			}
			return ret;
		}
		
		public float GetElementTotalWeight(int grade)
		{
			float totalValue = 0;
			foreach (tagRandomElement elem in elements)
			{
                float weight = 0;
				for ( int i=0; i< elem.weight.Length; i++)
                {
                    if ( grade >= elem.weight[i].grade )
                    {
                        weight = elem.weight[i].weight;
                    }
                }
				totalValue += weight;
			}
			return totalValue;
		}
	}
	
}
