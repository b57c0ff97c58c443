/*
 * Drives a boss through a fixed phase sequence: an appear animation, an opening skill, then two
 * hand phases and an eye phase. SetEvaState applies each phase's skill, attack distance and stand
 * animation from the EVAStateInfos table. Once a fighting phase is reached, UpdateSkill alternates
 * five-second rest periods with ten-second light periods. During a light, the hand or eye collider
 * is exposed and energy refills, and CheckAndSkill fires skills only once energy is full. OnDoHit
 * keeps health as a hand pool and a head pool, and draining the hand pool pushes the boss into
 * later phases.
 */
using UnityEngine;

public class MDActorBossEVAAI : MDActorBuildAI 
{
    /// <summary>
    /// The phases run None_EVA, Appear, S1_EVA_Ready, S1_EVA, S2_EVA, S2TO3_Paw, S3_EVA, which is
    /// not declaration order. None is only the placeholder InitEVA assigns before
    /// SetEvaState(None_EVA).
    /// </summary>
    [System.Serializable]
    public enum E_EVA_STATE{
   		None_EVA = 0,  
		Appear,
		S1_EVA_Ready,
		S1_EVA,
		S2_EVA,
		S3_EVA,
		S2TO3_Paw,
		None, 
    };
	
	/// <summary>
	/// One row per phase, found by state in GetEVAStateInfo. skill replaces slot 0 of the actor's
	/// skills, and a non-empty standAnimation also puts the actor back into a standing pose.
	/// </summary>
	[System.Serializable]
	public class tagEVAStateInfo{
		public E_EVA_STATE state;
		public string standAnimation;
		public float attackRate;
		public MDSkill skill;
		public float attackDistance;
	};
    /// <summary>
    /// GetEVAStateInfo searches these rows in order and takes the first whose state matches. A
    /// phase with no row leaves the actor's skills and animations as they were.
    /// </summary>
    public tagEVAStateInfo[] EVAStateInfos;
	
    public MDSkill[] state1_Skills;
    public MDSkill[] state2_Skills;
    public MDSkill[] state3_Skills;
    public GameObject objCollisionHand;
    public GameObject objCollisionEye;
    /// <summary>
    /// Body colliders that are active outside light periods. Hits on them deal a tenth of the
    /// damage, and element 0 serves as the aim and heart point.
    /// </summary>
    public GameObject[] noramlCollsion;
    
    public string lightHandAnimation;
    public string lightEyeAnimation;
    
    public string deadHandAnimation;
   
    private Transform _transformHand;
    private Transform _transformEye;
	
	private E_EVA_STATE _evaState;
	

	/// <summary>
	/// Health is kept as two pools whose sum OnDoHit writes to _healthLeft. InitEVA gives the hand
	/// 80% and the head 20% of maxHealth.
	/// </summary>
	private float _healthHand;  
	private float _healthHead;
   
	/// <summary>
	/// -1 means no light period is running; any other value is the game time the current light
	/// began. IsLighting and GetAimHeartPosition test the same sentinel.
	/// </summary>
	private float _startLightTime = 0;
	
	private float _lightDuration;
	/// <summary>
	/// StopLight sets this to the current game time, and the next light can begin _stayDuration
	/// seconds later.
	/// </summary>
	private float _skillTime;
	private float _stayDuration;
	/// <summary>
	/// Rotates through the actor's skills in CheckAndSkill. It is wrapped by modulo before each
	/// use.
	/// </summary>
	private int  _skillIndex;
	private float _energySpeed;
	
	GameObject _collisionNormal1;
    
    
    
    void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        InitEVA();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }



    /// <summary>
    /// Reads the bone hierarchy of _attachActor, so it runs from Start after base.Start. It
    /// reparents the hand and eye colliders onto named bones so they follow the animation, and puts
    /// both on the faction's body layer. It ends by entering None_EVA so that UpdateSkill begins
    /// the appear sequence.
    /// </summary>
    void InitEVA()
    {
		_evaState = E_EVA_STATE.None;
        _transformHand = _attachActor.boneAnimation.transform.Find("Root/Bounce/Arm 1/Arm 2");
        _transformEye = _attachActor.boneAnimation.transform.Find("Root/Bounce/Body");

        objCollisionHand.transform.parent = _transformHand;
        objCollisionEye.transform.parent = _transformEye;

		
        _attachActor.SetWalkAnimation("Stand");
        if (_attachActor.GetFaction() == FACTION.BLACK)
        {
            objCollisionHand.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Black;
            objCollisionEye.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Black;
            
        }
        else
        {
            objCollisionHand.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Red;
            objCollisionEye.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Red;
            
        }
		
        // With maxHealth 1000, the hand pool is 800 and the head pool 200, so their sum starts at
        // maxHealth.
        _healthHand = _attachActor.actorProperty.maxHealth * 0.8f;  
		_healthHead = _attachActor.actorProperty.maxHealth * 0.2f;
        
        _skillIndex = 0;
        // Element 0 must exist: it is the aim point outside lights and the heart position.
        _collisionNormal1 = noramlCollsion[0];
		
		_startLightTime = -1;
        _skillTime = MDGameManager.timeGame;
		_lightDuration = 10.0f;
        _stayDuration = 5.0f;
		
		_energySpeed = 5;
		SetEvaState(E_EVA_STATE.None_EVA);
		_attachActor.UpdateHud();
        _attachActor.UpdateEnergyHud();
        
      
        InitForSolution();
    }



    /// <summary>
    /// Every phase change first ends any light period. Because StopLight also restarts the rest
    /// timer, the next light waits a full _stayDuration after the change. S1_EVA_Ready starts that
    /// phase's skill at once, and S2TO3_Paw plays "Dead 1" with an explosion at the hand;
    /// UpdateSkill waits for each to finish.
    /// </summary>
    void SetEvaState(E_EVA_STATE state)
    {
        _evaState = state;
        StopLight();
		
		tagEVAStateInfo info = GetEVAStateInfo();
        if (info != null)
        {			
			_attachActor.skills[0] = info.skill;
			_attachActor.actorProperty.attackDistance = info.attackDistance;
            _attachActor.SetStandAnimation(info.standAnimation);
            if (!string.IsNullOrEmpty(info.standAnimation))
            {
                _attachActor.actorState.State = ACTOR_STATE.NONE;
                _attachActor.Stand(true);
            }
        }
		
		if (_evaState == E_EVA_STATE.S1_EVA_Ready)
        {          
            StartSkill(info.skill);
        }
        else if(_evaState == E_EVA_STATE.S2TO3_Paw)
        {
            _attachActor.boneAnimation.Play("Dead 1");
            MDHelper.GetFXManager().ActiveFX(MDFX.FX_TYPE.FX_Boss_EVA_Explode1, objCollisionHand.transform.position, 1, string.Empty, 0);
        }
		
		
    }
	
	 /// <summary>
	 /// Scripted states are checked first, and each returns false without attacking. None_EVA plays
	 /// Appear, Appear waits for that clip to end, S1_EVA_Ready waits for the opening skill, and
	 /// S2TO3_Paw waits for "Dead 1". In the fighting phases, a running attack is left alone until
	 /// its skill stops, after which the actor stands. Otherwise the light cycle advances and
	 /// CheckAndSkill decides whether to attack.
	 /// </summary>
	 protected override bool UpdateSkill()
    {
        bool ret = false;
        if (_evaState == E_EVA_STATE.None_EVA)
        {
            _attachActor.boneAnimation.Play("Appear");
			SetEvaState(E_EVA_STATE.Appear);
			
            return ret;
        }
		
		if (_evaState == E_EVA_STATE.Appear)
		{
			if (!_attachActor.boneAnimation.IsPlaying("Appear"))
            {
                SetEvaState(E_EVA_STATE.S1_EVA_Ready);
            }
			return ret;
		}
		
		if (_evaState == E_EVA_STATE.S1_EVA_Ready)
		{
			// Stays in S1_EVA_Ready while CurrentSkill is null.
			if(_attachActor.CurrentSkill != null && !_attachActor.CurrentSkill.IsPlaying())
			{
			  SetEvaState(E_EVA_STATE.S1_EVA);
			}
			return ret;
		}
		
		if (_evaState == E_EVA_STATE.S2TO3_Paw)
		{
			if (!_attachActor.boneAnimation.IsPlaying("Dead 1"))
            {
                SetEvaState(E_EVA_STATE.S3_EVA);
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
	/// Makes all targeting wait for a full energy bar. Below maxEnergy no target check is made, and
	/// CheckAndSkill then only stands.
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
    /// Returns true when a skill starts or when energy is not full, in which case the actor just
    /// stands. With full energy, the skill at _skillIndex is used if it is a blue trigger, which
    /// also ends the light and empties energy. Otherwise, each time-triggered skill whose attack
    /// type fits the target's air or ground state is started in turn.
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
                        // With three skills, an index of 4 wraps to 1. The index advances once per
                        // call while walking or standing, whether or not a skill fired.
                        _skillIndex = _skillIndex % (_attachActor.skills.Length);

                        if (_skillIndex >= 0 && _skillIndex < _attachActor.skills.Length)
                        {
                            MDSkill skill = _attachActor.skills[_skillIndex];
							if(skill.skillTriggerType == MDSkill.SKILL_TRIGGER.blueTrigger)
							{
							   Debug.Log("Eva skill: " + skill.skillName);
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
                            // Both the attack-rate cooldown since _attackTime and the
                            // stand-to-attack delay since _standTime must have passed.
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
	/// While lit, energy rises by 10 per second of game time, clamped to maxEnergy, and the light
	/// ends after _lightDuration. While unlit, a fighting phase starts a new light once
	/// _stayDuration has passed since _skillTime. Example: a light that starts at t=20 ends at t=30
	/// unless a skill or phase change ends it sooner, and the next can start at t=35.
	/// </summary>
	private void UpdateLight()
	{
		if(_startLightTime != -1)
		{
			_attachActor.actorState._energy += MDGameManager.deltaTimeGame * 10;
			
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
			if(_evaState == E_EVA_STATE.S1_EVA 
				|| _evaState == E_EVA_STATE.S2_EVA 
				|| _evaState == E_EVA_STATE.S3_EVA)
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
	/// Hides every collider first, including the normal body colliders. It then exposes only the
	/// one that can be hit in this phase, with its light animation: the hand in S1 and S2, or the
	/// eye in S3.
	/// </summary>
	private void StartLight()
	{
		objCollisionHand.gameObject.SetActive(false);
        objCollisionEye.gameObject.SetActive(false);
        EnableNormalCollision(false);

        if (_evaState == E_EVA_STATE.S1_EVA || _evaState == E_EVA_STATE.S2_EVA)
		{
			  _attachActor.boneAnimation.Play(lightHandAnimation);
              objCollisionHand.gameObject.SetActive(true);
		}
        else if (_evaState == E_EVA_STATE.S3_EVA)
        {
            _attachActor.boneAnimation.Play(lightEyeAnimation);
            objCollisionEye.gameObject.SetActive(true);
        }
        
		 _startLightTime = MDGameManager.timeGame;
		
	}

    /// <summary>
    /// Compares by reference against the normal collider array; OnDoHit uses the result to scale
    /// damage.
    /// </summary>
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
	/// Undoes StartLight: it stops both light animations, hides the hand and eye colliders,
	/// restores the normal ones and restarts the rest timer. It also runs on every phase change and
	/// whenever a skill starts, including when no light is active.
	/// </summary>
	private void StopLight()
	{
		_attachActor.boneAnimation.Stop(lightHandAnimation);
        _attachActor.boneAnimation.Stop(lightEyeAnimation);
		
		objCollisionHand.gameObject.SetActive(false);
        objCollisionEye.gameObject.SetActive(false);
        EnableNormalCollision(true);
        
		_skillTime = MDGameManager.timeGame;
		_startLightTime = -1;
	}
	
	/// <summary>
	/// Returns the damage actually applied. Hits on a normal collider are cut to a tenth, and
	/// because they match neither hand nor eye they reduce no pool. Hand hits drain _healthHand and
	/// can advance the phase, and eye hits drain _healthHead.
	/// </summary>
	public override float OnDoHit(float v, GameObject collisionObejct)
    {
		float ret = 0;
		if (IsNormalCollision(collisionObejct))
        {
            v = v / 10;
        }
		
		ret = v;
		
        if (collisionObejct == objCollisionHand)
        {
            _healthHand -= v;
			if(_healthHand < 0)
			{
				_healthHand = 0;
			}
			
			if (_attachActor.boneAnimation.animation.GetClip("HitHand") != null)
                _attachActor.boneAnimation.CrossFade("HitHand");
			
			_attachActor.UpdateHud();

            // With maxHealth 1000 the hand starts at 800, so S2 begins once the hand is at 500 or
            // below, after 300 damage.
            if ( _evaState == E_EVA_STATE.S1_EVA && _healthHand <= (_attachActor.actorProperty.maxHealth * 0.5f) )
            {
                SetEvaState(E_EVA_STATE.S2_EVA);
            }
			
			// Both checks run on the same hit. A single hit that empties the hand in S1 therefore
			// moves to S2 and then straight to S2TO3_Paw.
			if(_healthHand == 0)
			{
				if (_evaState == E_EVA_STATE.S1_EVA || _evaState == E_EVA_STATE.S2_EVA)
				{
					SetEvaState(E_EVA_STATE.S2TO3_Paw);
				}	
			}		
            
            ret = v;
        }
        else if (collisionObejct == objCollisionEye)
        {
            _healthHead -= v;
			if(_healthHead < 0)
			{
				_healthHead = 0;
			}
			
			if (_attachActor.boneAnimation.animation.GetClip("HitEye") != null)
                _attachActor.boneAnimation.CrossFade("HitEye");
			
			ret = v;
        }
		
		_attachActor.actorState._healthLeft = _healthHand + _healthHead;
		if(_attachActor.actorState._healthLeft < 0)
		{
			_attachActor.actorState._healthLeft = 0;
		}

		_attachActor.UpdateHud();	
		return ret;
    }
	
    /// <summary>
    /// True between StartLight and StopLight.
    /// </summary>
    public override bool IsLighting()
    {
        return _startLightTime != -1;
    }
	
	private void EnableNormalCollision(bool b)
    {
        foreach (GameObject go in noramlCollsion)
        {
            go.SetActive(b);
        }
    }
	
	tagEVAStateInfo GetEVAStateInfo()
    {
        tagEVAStateInfo ret = null;
        foreach (tagEVAStateInfo info in EVAStateInfos)
        {
            if (info.state == _evaState)
            {
                ret = info;
                break;
            }
        }
        return ret;
    }

    

    /// <summary>
    /// Shifts the bone animation sideways on wider screens. The aspect ratio is mapped to an
    /// equivalent width, clamped between the base width and width_max, and the position within that
    /// range scales an offset of 2 units, negated when the actor does not face right. Example: at
    /// the base aspect the shift is 0; halfway to width_max and facing right it is 1, with z fixed
    /// at 5.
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
    /// Reports the first normal collider's position.
    /// </summary>
    public override Vector3 GetHeartPosition()
    {
        Vector3 ret = _attachActor.transform.position;
		ret = _collisionNormal1.transform.position;
        return ret;
    }

    /// <summary>
    /// During a light, aims at the exposed hand or eye collider; otherwise aims at the first normal
    /// collider. The actor position raised by coreHeight is kept only when lit in a phase with no
    /// exposed collider.
    /// </summary>
    public override Vector3 GetAimHeartPosition()
    {
        Vector3 ret = _attachActor.transform.position;
        ret.y += _attachActor.coreHeight;
		
		
		if(_startLightTime != -1)
		{
			if (_evaState == E_EVA_STATE.S1_EVA 
			    || _evaState == E_EVA_STATE.S2_EVA)
			{
				ret = objCollisionHand.transform.position;
			}
            else if (_evaState == E_EVA_STATE.S3_EVA)
            {
                ret = objCollisionEye.transform.position;
            }
		}
		else
		{
			ret = _collisionNormal1.transform.position;
		}
		
        return ret;
    }

   
}
