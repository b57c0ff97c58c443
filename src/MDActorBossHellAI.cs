/*
 * Drives a two-form boss that walks in and fights as a tank through two health stages. Only when
 * SetHellEnable(true) was called does it transform into a second form with two more stages.
 * SetHellState applies each stage's skill, attack distance, stand animation, energy speed and body
 * colliders from HellStateInfos. UpdateSkill advances the scripted states and, in fighting stages,
 * alternates rests with light periods that expose a light collider and refill energy. Skills fire
 * from CheckAndSkill only on a full bar, and OnDoHit drains the current stage's pool and advances
 * the stage when it empties.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDActorBossHellAI : MDActorBuildAI {

    [System.Serializable]
    public enum E_HELL_STATE{
        None_Hell = 0,
        Appear,
        Tank,
		TankPlus,
		TankDie,
        Tank2Hell,
		Hell,
		HellPlus,

        None,
    };

    [System.Serializable]
    public class tagHellStateInfo{
        public E_HELL_STATE state;
        public string standAnimation;
        public float attackRate;
        public MDSkill[] skills;
        public GameObject[] normalCollision;
        public GameObject lightCollision;
		public float attackDistance;
		public float energySpeed;
    };
    public tagHellStateInfo[] HellStateInfos;

    public GameObject objCollisionLight1;
    public GameObject objCollisionLight2;
    /// <summary>
    /// All body colliders of both forms. SetHellState hides them all before showing the current
    /// stage's set, and IsNormalCollision checks against this full array.
    /// </summary>
    public GameObject[] noramlCollsion;
    public string light1Animation;
    public string light2Animation;
    public string dead1Animation;
    public string dead2Animation;

    private E_HELL_STATE _hellState;
    private Transform _transformLight1;
    private Transform _transformLight2;
    /// <summary>
    /// One pool per stage. OnDoHit drains only the current stage's pool and writes the sum of all
    /// four to _healthLeft.
    /// </summary>
    private float _healthTank;
	private float _healthTankPlus;
    private float _healthHell;
	private float _healthHellPlus;


    /// <summary>
    /// InitHell reads this, so SetHellEnable must be called before Start to change the health
    /// split. It is checked again when TankPlus empties.
    /// </summary>
    private bool _hellEnable;
    /// <summary>
    /// -1 marks that no light is running; otherwise this is the game time the light began.
    /// </summary>
    private float _startLightTime = 0;
	
	private float _lightDuration;
	private float _skillTime;
	private float _stayDuration;
	private int  _skillIndex;
	private float _energySpeed;
	
	/// <summary>
	/// First normal collider of the latest stage that listed any. While null, heart and aim
	/// positions fall back to the actor.
	/// </summary>
	GameObject _collisionNormalHeart;
	/// <summary>
	/// The colliders owned by the current stage. EnableNormalCollision toggles these rather than
	/// the full noramlCollsion array.
	/// </summary>
	private List<GameObject> _collisionList = new List<GameObject>();

    void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        InitHell();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }



    void InitHell()
    {
        _hellState = E_HELL_STATE.None;
        _transformLight1 = _attachActor.boneAnimation.transform.Find("Root/Bounce/Arm 1/Arm 2");
        _transformLight2 = _attachActor.boneAnimation.transform.Find("Root/Bounce/Body");


        _attachActor.SetWalkAnimation("Stand");
        if (_attachActor.GetFaction() == FACTION.BLACK)
        {
            objCollisionLight1.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Black;
            objCollisionLight2.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Black;
        }
        else
        {
            objCollisionLight1.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Red;
            objCollisionLight2.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Red;
        }

        // With the second form, each of the four stages gets a quarter of maxHealth. Without it,
        // Tank gets 70% and TankPlus 30% (700 and 300 for maxHealth 1000), and the Hell pools stay
        // 0.
        if (_hellEnable)
        {
			_healthTank = _attachActor.actorProperty.maxHealth * 0.25f;
			_healthTankPlus = _attachActor.actorProperty.maxHealth * 0.25f; 
            _healthHell = _attachActor.actorProperty.maxHealth * 0.25f;
            _healthHellPlus = _attachActor.actorProperty.maxHealth * 0.25f;
        }
        else
        {
            _healthTank = _attachActor.actorProperty.maxHealth * 0.7f;
			_healthTankPlus = _attachActor.actorProperty.maxHealth * 0.3f;
            _healthHell = 0; 
            _healthHellPlus = 0;

            // Without the second form the whole bar belongs to the tank, so the inherited health
            // thresholds are compressed. A threshold of 0.8 becomes 0.4, and anything below 0.5,
            // such as 0.3, becomes 0.
            for (int i = stateChangeInfos.Length - 1; i >= 0; i--)
            {
                MDActorBuildAI.tagStateChangeInfo info = stateChangeInfos[i];
                if (info.healthy >= 0.5f)
                {
                    info.healthy = info.healthy / 2;
                }
                else
                {
                    info.healthy = 0;
                }
            }
        }

        // The tank dead animation applies until Tank2Hell swaps in dead2Animation.
        _attachActor.SetDeadAnimation(dead1Animation);
        _collisionNormalHeart = null;
		_startLightTime = -1;
        _skillTime = MDGameManager.timeGame;
		_lightDuration = 10.0f;
        _stayDuration = 10.0f;
		
		SetHellState(E_HELL_STATE.None_Hell);

        _attachActor.UpdateHud();
        _attachActor.UpdateEnergyHud();
    }


    /// <summary>
    /// StopLight runs before the collider reset, so any collider it re-enables from the previous
    /// stage is hidden again if it belongs to noramlCollsion. The new stage's colliders are then
    /// shown and become _collisionList. _collisionNormalHeart keeps its previous value when the new
    /// stage lists no colliders.
    /// </summary>
    void SetHellState(E_HELL_STATE state)
    {
        _hellState = state;
		StopLight();
		
		foreach( GameObject obj in noramlCollsion)
		{
			obj.SetActive(false);
		}
		_collisionList.Clear();
		
        tagHellStateInfo info = GetHellStateInfo();
        if (info != null)
        {			
			_attachActor.skills[0] = info.skills[0];
			_attachActor.actorProperty.attackDistance = info.attackDistance;
            _attachActor.SetStandAnimation(info.standAnimation);
            _energySpeed = info.energySpeed;
            if (!string.IsNullOrEmpty(info.standAnimation))
            {
                _attachActor.actorState.State = ACTOR_STATE.NONE;
                _attachActor.Stand(true);
            }
			
			foreach(GameObject obj in info.normalCollision)
			{
				obj.SetActive(true);
				_collisionList.Add(obj);
			}
			if(info.normalCollision.Length > 0)
			{
				_collisionNormalHeart = info.normalCollision[0];
			}
        }
		
		// Plays the Transform clip that UpdateSkill waits on, moves the health HUD onto the child
		// HudHealthy2, and sets the second form's dead animation.
		if (_hellState == E_HELL_STATE.Tank2Hell)
        {
            _attachActor.boneAnimation.Play("Transform");
            _attachActor.ActorHud.GetComponent<UIFollowTarget>().target = transform.Find("HudHealthy2");
            _attachActor.SetDeadAnimation(dead2Animation);
        }
    }

    /// <summary>
    /// None_Hell goes straight to Appear. Appear walks with UpdateMove until x is at most 7 left of
    /// the black spawner's spawn x, so with a spawn x of 20 it stops at 13 or less and enters Tank.
    /// Tank2Hell waits for the Transform clip, then enters Hell. In other stages a running attack
    /// blocks until its skill ends; otherwise the light cycle advances and CheckAndSkill runs.
    /// </summary>
    protected override bool UpdateSkill()
    {
        bool ret = false;

        if (_hellState == E_HELL_STATE.None_Hell)
        {
            SetHellState(E_HELL_STATE.Appear);
            return ret;
        }

        if (_hellState == E_HELL_STATE.Appear)
        {
            if (gameObject.transform.position.x > MDHelper.GetBlackActorSpawner().spawnPosition.x - 7f)
            {
                UpdateMove();
            }
            else
            {
                SetHellState(E_HELL_STATE.Tank);
            }
            return ret;
        }

        if (_hellState == E_HELL_STATE.Tank2Hell)
        {
            if (!_attachActor.boneAnimation.IsPlaying("Transform"))
            {
                SetHellState(E_HELL_STATE.Hell);
            }
            return ret;
        }

        if (_attachActor.actorState.State == ACTOR_STATE.ATTACK)
        {
            if (!_attachActor.CurrentSkill.IsPlaying())
            {

                UpdateStand();
            }
            return ret;
        }
        
		UpdateLight();		
		
        if (ret == false)
        {
            ret = CheckAndSkill();
        }
        return ret;
    }

    /// <summary>
    /// Makes all targeting wait for a full energy bar, so below maxEnergy CheckAndSkill only
    /// stands.
    /// </summary>
    protected override bool CheckTarget()
    {
        if (_attachActor.actorState._energy < _attachActor.actorProperty.maxEnergy)
        {
            return false;
        }

        return base.CheckTarget();
    }
	
	/// <summary>
	/// With full energy, the skill at the rotating _skillIndex fires if it is a blue trigger, which
	/// empties energy and ends the light. Otherwise, each time-triggered skill matching the
	/// target's air or ground state starts once the attack and stand delays have passed. With
	/// energy below max, the actor stands and true is returned.
	/// </summary>
	public override bool CheckAndSkill()
    {
        bool ret = false;
        if (CheckTarget())
        {
            if (_targetObject != null)
            {
                if (_attachActor.actorState.State == ACTOR_STATE.WAlK || _attachActor.actorState.State == ACTOR_STATE.STAND)
                {
                    if (_attachActor.actorState._energy >= _attachActor.actorProperty.maxEnergy)
                    {
                        // The index wraps by the skill count, so 5 with two skills gives 1. It
                        // advances once per call while walking or standing.
                        _skillIndex = _skillIndex % (_attachActor.skills.Length);

                        if (_skillIndex >= 0 && _skillIndex < _attachActor.skills.Length)
                        {
                            MDSkill skill = _attachActor.skills[_skillIndex];
							if(skill.skillTriggerType == MDSkill.SKILL_TRIGGER.blueTrigger)
							{
							   Debug.Log("Hell skill: " + skill.skillName);
                               StartSkill(skill);
							   StopLight();
                               ClearEnergy();
                               _attachActor.ResetEnergy();
                               ret = true;
							}
                        }
                        
                    }
					
					if(!ret)
                    {
                        foreach(MDSkill skill in _attachActor.skills)
                        {
                            if (skill.skillTriggerType == MDSkill.SKILL_TRIGGER.timeTrigger &&  MDGameManager.timeGame >= _attachActor.actorProperty.attackRate + _attackTime && MDGameManager.timeGame >= standToAttackTime + _standTime)
                            {
                                bool onAir = GetTargetActor().onAir;                              
                                if ((skill.attackType == MDSkill.ATTACK_TYPE.Air && onAir == true) || (skill.attackType == MDSkill.ATTACK_TYPE.Land && onAir == false) || skill.attackType == MDSkill.ATTACK_TYPE.All)
                                {
                                     StartSkill(skill);
									 StopLight();
                                    
                                    ret = true;
                                }
                            }
                        }
                    }
					
                    _skillIndex++;
                }
                
                
            }
            else
            {
                UpdateStand();
            }
        }
        else
        {
            UpdateStand();
            ret = true;
        }
        return ret;
    }

	
	/// <summary>
	/// Energy rises during a light by energySpeed times attackRate per second: energySpeed 2 with
	/// attackRate 1.5 adds 3 per second, clamped at maxEnergy. A light lasts _lightDuration, and in
	/// the four fighting stages a new one starts _stayDuration after the last StopLight, both 10 s
	/// here.
	/// </summary>
	private void UpdateLight()
	{
		if(_startLightTime != -1)
		{
			_attachActor.actorState._energy +=  _energySpeed * MDGameManager.deltaTimeGame * _attachActor.actorProperty.attackRate;
			if (_attachActor.actorState._energy > _attachActor.actorProperty.maxEnergy)
            {
				_attachActor.actorState._energy = _attachActor.actorProperty.maxEnergy;
            }
            _attachActor.UpdateEnergyHud();
			if(MDGameManager.timeGame >= _startLightTime +  _lightDuration)
			{
				StopLight();
			}
		}
		else
		{
			if(_hellState == E_HELL_STATE.Tank 
				|| _hellState == E_HELL_STATE.Hell
				|| _hellState == E_HELL_STATE.TankPlus
				|| _hellState == E_HELL_STATE.HellPlus)
			{
				if(MDGameManager.timeGame >= _skillTime + _stayDuration)
				{
					StartLight();
				}
			}
		}
	}

    void ClearEnergy()
    {
        _attachActor.actorState._energy = 0f;
        _attachActor.UpdateEnergyHud();
    }
	
	/// <summary>
	/// Hides both light colliders and the current stage's normal colliders. It then shows light
	/// collider 1 in the tank stages or light collider 2 in the hell stages. The animation plays
	/// only if its name is set, but the collider is shown regardless.
	/// </summary>
	private void StartLight()
	{
		objCollisionLight1.gameObject.SetActive(false);
        objCollisionLight2.gameObject.SetActive(false);
		EnableNormalCollision(false);

		if(  _hellState == E_HELL_STATE.Tank || _hellState == E_HELL_STATE.TankPlus)
		{
			if(!string.IsNullOrEmpty(light1Animation))
			 _attachActor.boneAnimation.Play(light1Animation);
			 objCollisionLight1.gameObject.SetActive(true);
		}
		else if(_hellState == E_HELL_STATE.Hell || _hellState == E_HELL_STATE.HellPlus)
		{
            if(!string.IsNullOrEmpty(light2Animation))
			 _attachActor.boneAnimation.Play(light2Animation);
             objCollisionLight2.gameObject.SetActive(true);
		}
		
		 _startLightTime = MDGameManager.timeGame;
		
	}

    public override bool IsNormalCollision(GameObject collisionObejct)
    {
        bool bNomalfCollsion = false;
        foreach (GameObject obj in noramlCollsion)
        {
            if (obj == collisionObejct)
            {
                bNomalfCollsion = true;
                break;

            }
        }
        return bNomalfCollsion;
    }
		
	/// <summary>
	/// Restarts the rest timer and re-enables only _collisionList. It runs on every stage change
	/// and every skill start, lit or not.
	/// </summary>
	private void StopLight()
	{
		_attachActor.boneAnimation.Stop(light1Animation);
        _attachActor.boneAnimation.Stop(light2Animation);
		
		objCollisionLight1.gameObject.SetActive(false);
        objCollisionLight2.gameObject.SetActive(false);
        EnableNormalCollision(true);
		
		_skillTime = MDGameManager.timeGame;
		_startLightTime = -1;
	}
	
	/// <summary>
	/// Damage goes to the current stage's pool whatever collider was hit, and hits on any collider
	/// in noramlCollsion count a tenth. bIsNormalCollision is true only for colliders outside that
	/// array, and only then does the hit animation play. Appear and Tank2Hell drain no pool.
	/// </summary>
	public override float OnDoHit(float v, GameObject collisionObejct)
    {
		float ret = 0;
		bool bIsNormalCollision = false;
		if (IsNormalCollision(collisionObejct))
        {
            v = v / 10;
        }
        else
        {
			bIsNormalCollision = true;
        }
		
		ret = v;
		
        if (_hellState == E_HELL_STATE.Tank)
        {
            _healthTank -= v;
			if(_healthTank < 0)
			{
				_healthTank = 0;
			}
			
			if (bIsNormalCollision && _attachActor.boneAnimation.animation.GetClip("Hit") != null)
                _attachActor.boneAnimation.CrossFade("Hit");

            _attachActor.UpdateHud();
			
            // Emptying Tank always moves to TankPlus.
            if (_healthTank == 0)
            {
                SetHellState(E_HELL_STATE.TankPlus);	
            }
            ret = v;
        }
        else if (_hellState == E_HELL_STATE.TankPlus)
        {
            _healthTankPlus -= v;
			if(_healthTankPlus < 0)
			{
				_healthTankPlus = 0;
			}
			
			if (bIsNormalCollision && _attachActor.boneAnimation.animation.GetClip("Hit") != null)
                _attachActor.boneAnimation.CrossFade("Hit");

            _attachActor.UpdateHud();
			
            // Without the second form, an empty TankPlus stays in TankPlus with its pool at 0.
            if (_healthTankPlus == 0 && _hellEnable)
            {
				 SetHellState(E_HELL_STATE.Tank2Hell);	
            }
            ret = v;
        }
        else if (_hellState == E_HELL_STATE.Hell)
        {
            _healthHell -= v;
			if(_healthHell < 0)
			{
				_healthHell = 0;
			}
			
			if (bIsNormalCollision && _attachActor.boneAnimation.animation.GetClip("Hit 2") != null)
                _attachActor.boneAnimation.CrossFade("Hit 2");
			
			// HellPlus has no following stage; its empty pool brings _healthLeft to 0.
			if(_healthHell == 0)
            {
                SetHellState(E_HELL_STATE.HellPlus);
            }
            ret = v;
        }
        else if (_hellState == E_HELL_STATE.HellPlus)
        {
            _healthHellPlus -= v;
			if(_healthHellPlus < 0)
			{
				_healthHellPlus = 0;
			}
			
			if (bIsNormalCollision && _attachActor.boneAnimation.animation.GetClip("Hit 2") != null)
                _attachActor.boneAnimation.CrossFade("Hit 2");
			
			ret = v;
        }
		
		// Example with the second form and maxHealth 1000, in Hell with 100 left: 0 + 0 + 100 +
		// 250 = 350.
		_attachActor.actorState._healthLeft = _healthTank + _healthTankPlus +_healthHell + _healthHellPlus;
		if(_attachActor.actorState._healthLeft < 0)
		{
			_attachActor.actorState._healthLeft = 0;
		}

        _attachActor.UpdateHud();
         
		return ret;
    }
	
    public override bool IsLighting()
    {
        return _startLightTime != -1;
    }
	
	private void EnableNormalCollision(bool b)
    {
        foreach (GameObject go in _collisionList)
        {
            go.SetActive(b);
        }
    }
	
    /// <summary>
    /// Returns the first row whose state matches. With null, the previous skill and stand animation
    /// stay, and no normal collider is shown.
    /// </summary>
    tagHellStateInfo GetHellStateInfo()
    {
        tagHellStateInfo ret = null;
        foreach (tagHellStateInfo info in HellStateInfos)
        {
            if (info.state == _hellState)
            {
                ret = info;
                break;
            }
        }
        return ret;
    }



    /// <summary>
    /// Maps the screen aspect to a width clamped between the base width and width_max. The position
    /// within that range scales a 2-unit sideways offset, negated when the actor does not face
    /// right, and z is 5.
    /// </summary>
    void InitForSolution()
    {
        float offsetX = 2f;
        float offsetY = 0;
        if (_attachActor.direction.x > 0)
        {
            offsetY = -offsetY;
        }
        else
        {
            offsetX = -offsetX;
        }

        float width = Screen.width;
        float height = Screen.height;

        float curRadio = (float)width / (float)height;
        float width_max_radio = ResolutionFix.width_max / ResolutionFix.m_fBaseHeight;

        float baseRadio = ResolutionFix.m_fBaseWidth / ResolutionFix.m_fBaseHeight;


        Vector3 v = new Vector3(offsetY, 0, 0);
        v.z = 5;

        width = Mathf.Min(ResolutionFix.width_max, (curRadio / baseRadio) * ResolutionFix.m_fBaseWidth);
        width = Mathf.Max(width, ResolutionFix.m_fBaseWidth);

        v.x += (width - ResolutionFix.m_fBaseWidth) / (ResolutionFix.width_max - ResolutionFix.m_fBaseWidth) * offsetX;
        _attachActor.boneAnimation.transform.localPosition = v;
    }

    /// <summary>
    /// Uses the current heart collider when one has been set, otherwise the actor's position.
    /// </summary>
    public override Vector3 GetHeartPosition()
    {
        Vector3 ret = _attachActor.transform.position;
        if (_collisionNormalHeart != null)
        {
            ret = _collisionNormalHeart.transform.position;
        }
        return ret;
    }

    /// <summary>
    /// While lit, aims at the exposed light collider of the current form; otherwise at the heart
    /// collider. It falls back to the actor position raised by coreHeight.
    /// </summary>
    public override Vector3 GetAimHeartPosition()
    {
        Vector3 ret = _attachActor.transform.position;
        ret.y += _attachActor.coreHeight;
		
		if(_startLightTime != -1)
		{
			if (_hellState == E_HELL_STATE.Tank 
			    || _hellState == E_HELL_STATE.TankPlus)
			{
				ret = objCollisionLight1.transform.position;
			}
			else if(_hellState == E_HELL_STATE.Hell 
			    || _hellState == E_HELL_STATE.HellPlus)
			{
				ret = objCollisionLight2.transform.position;
			}
		}
		else if (_collisionNormalHeart != null)
        {
            ret = _collisionNormalHeart.transform.position;
        }
		
        return ret;
    }

    /// <summary>
    /// Affects the health split only if called before Start; later calls still decide whether an
    /// empty TankPlus transforms.
    /// </summary>
    public void SetHellEnable(bool b)
    {
        _hellEnable = b;
    }
   
}
