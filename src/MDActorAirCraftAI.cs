/*
 * Runs an actor whose health is split between two battery hit zones and whose exposed phase opens
 * and closes on a timer. Init gives each battery half of max health and enters Battery1. On each
 * tick, UpdateSkill runs UpdateLight, which opens a light window after a stay period, fills energy
 * during it and closes it after a set time, and then CheckAndSkill tries an energy skill or a
 * timed skill. OnDoHit drains the battery pools and keeps the actor's health equal to their sum.
 * When battery one reaches zero, SetCraftState plays the transform and then moves to Battery2 with
 * skill2.
 */
using UnityEngine;

public class MDActorAirCraftAI : MDActorBuildAI
{
	public string batteryName;
	public string batteryName2;
	public string stand1Animation;
	public string stand2Animation;
	public string transformAnimation;
	public string light1Animation;
	
	public string light2Animation;
	public MDSkill skill1;
	
	public MDSkill skill2;
	
	private Transform tranBattery;
	private Transform tranBattery2;
	public GameObject objCollisionBattery1;
	
	public GameObject objCollisionBattery2;
	public GameObject[] noramlCollsion;
	
	/// <summary>
	/// Chooses which battery pool takes hits on the normal colliders; SetState2(true) sets it, and
	/// SetCraftState never changes it.
	/// </summary>
	public bool state2;
	private bool _transforming;
	
	/// <summary>
	/// -1 means no light window is open; IsLighting, UpdateLight and GetAimHeartPosition all test
	/// against this value.
	/// </summary>
	private float _startLightTime;
	private float _lightDuration;
	/// <summary>
	/// Time of the last StopLight; the next light window opens _stayDuration seconds after it.
	/// </summary>
	private float _skillTime;
	
	private float _stayDuration;
	/// <summary>
	/// Energy gained per second while lit; at 15, an empty bar of 100 would fill in about 6.7
	/// seconds.
	/// </summary>
	private float _energySpeed;
	
	/// <summary>
	/// Each battery starts with half of maxHealth, and the actor's health is kept as the sum of
	/// both.
	/// </summary>
	private float _healthBattery1;
	
	private float _healthBattery2;
	/// <summary>
	/// Rotating slot for the energy skill; it starts at -1 and is incremented on every
	/// CheckAndSkill pass that has a target while walking or standing.
	/// </summary>
	private int _skillIndex;
	
	private E_CRAFT_STATE _craftState;
	
	public enum E_CRAFT_STATE
	{
		None = 0,
		Battery1 = 1,
		Explode1 = 2,
		Battery2 = 3
	}
	
	void Awake ()
	{
		base.Awake ();
	}
	
	void Start ()
	{
		base.Start ();
		Init ();
	}
	
	void Update ()
	{
		base.Update ();		
	}
	
	void Init ()
	{
		// Both bones are looked up once, and Aim and GetHeartPosition use them without null
		// checks, so both names must exist on the skeleton.
		tranBattery = _attachActor.boneAnimation.GetBoneTransform (batteryName);
		tranBattery2 = _attachActor.boneAnimation.GetBoneTransform (batteryName2);
		
		_attachActor.SetStandAnimation (stand1Animation);
		
		_attachActor.bodyWidth = 2.0f;
	
		// For example, maxHealth 1000 gives 500 per battery, so total health still starts at 1000.
		_healthBattery1 = _attachActor.actorProperty.maxHealth / 2.0f;
		_healthBattery2 = _attachActor.actorProperty.maxHealth / 2.0f;		
		
		_skillIndex = -1;
	
		_lightDuration = 10.0f;
		_stayDuration = 7.0f;
		_energySpeed = 15.0f;
		
		_startLightTime = -1.0f;
		
		// Starting the stay clock here means the first light window opens _stayDuration (7 s)
		// after Start.
		_skillTime = MDGameManager.timeGame;
	
		// The collision objects must already be assigned, because SetCraftState calls StopLight,
		// which toggles them.
		SetCraftState (E_CRAFT_STATE.Battery1);
	}
	
	void SetCraftState (E_CRAFT_STATE state)
	{
		// StopLight closes any open window and restarts the stay clock before the new stage's
		// values are applied.
		_craftState = state;
		StopLight ();
		if (_craftState == E_CRAFT_STATE.Explode1) {
			//explode
			_attachActor.SetStandAnimation (stand2Animation);
			// Explode1 clears the actor state and plays the transform clip; UpdateSkill does
			// nothing else until that clip stops, then it switches to Battery2.
			_attachActor.actorState.State = ACTOR_STATE.NONE;
			_attachActor.Stand (false);
			
			_attachActor.boneAnimation.Play (transformAnimation);
			
		} else if (_craftState == E_CRAFT_STATE.Battery1) {
			// battery1
						
			_attachActor.SetStandAnimation (stand1Animation);
			_attachActor.Stand (false);
			
			// Slot 0 holds the current stage's skill; Battery1 restores skill1 and the 10 s light
			// window.
			_attachActor.skills [0] = skill1;
			_energySpeed = 15.0f;
			_lightDuration = 10.0f;
		} else if (_craftState == E_CRAFT_STATE.Battery2) {
			//battery 2
			_attachActor.SetStandAnimation (stand2Animation);
						
			_attachActor.actorState.State = ACTOR_STATE.NONE;	
			_attachActor.Stand (false);			
			
			// Battery2 swaps in skill2, moves the build AI to state2 and shortens the light window
			// to 5 s.
			_attachActor.skills [0] = skill2;
		
			SetBuildState (E_BUILD_STATE.state2);	
			
			_lightDuration = 5.0f;	
			_energySpeed = 15.0f;
		}
		
		StopLight ();
	}
	
	/// <summary>
	/// Switches straight to the second form. True refills total health, cross-fades the transform
	/// and equips skill2, while false only restores skill1. Neither branch changes _craftState or
	/// the battery pools.
	/// </summary>
	public void SetState2 (bool b)
	{
		if (b) {
			state2 = true;
	
			_attachActor.actorState._healthLeft = _attachActor.actorProperty.maxHealth;				
			_attachActor.SetStandAnimation (stand2Animation);
			_attachActor.boneAnimation.CrossFade (transformAnimation);				
			_attachActor.actorState.State = ACTOR_STATE.STAND;
			_attachActor.bodyWidth = 2.0f;
		
			
			_attachActor.skills [0] = skill2;
			
			_transforming = true;
		} else {
			_attachActor.skills [0] = skill1;			
		}
	}
	
	/// <summary>
	/// Returns whether the AI acted this tick. While attacking, it waits for the current skill to
	/// end before standing; otherwise it advances the light cycle first and then tries a skill.
	/// </summary>
	protected override bool UpdateSkill ()
	{
		
		bool ret = false;
		
		
		if (_craftState == E_CRAFT_STATE.Explode1) {
			if (!_attachActor.boneAnimation.IsPlaying (transformAnimation)) {
				SetCraftState (E_CRAFT_STATE.Battery2);		
			}
			return ret;
		}
		
		if (_attachActor.actorState.State == ACTOR_STATE.ATTACK) {
			if (!_attachActor.CurrentSkill.IsPlaying ()) {				
				UpdateStand ();
			}
		} else {					
			UpdateLight ();			
			ret = CheckAndSkill ();			
		}
		
		return ret;
	}
	
	/// <summary>
	/// The energy skill fires only on a full bar. Time-triggered skills are tried only if it did
	/// not fire, and a missing target with CheckTarget true leads to standing.
	/// </summary>
	public override bool CheckAndSkill ()
	{		
		bool ret = false;
		
		if (CheckTarget ()) {						
			if (_targetObject != null) {
				if (_attachActor.actorState.State == ACTOR_STATE.WAlK || _attachActor.actorState.State == ACTOR_STATE.STAND) {
					
					
					if (_attachActor.actorState._energy >= _attachActor.actorProperty.maxEnergy) {
						//skill
						_skillIndex = _skillIndex % _attachActor.skills.Length;
						if (_skillIndex >= 0 && _skillIndex < _attachActor.skills.Length) {
							MDSkill skill = _attachActor.skills [_skillIndex];
							if (skill.skillTriggerType == MDSkill.SKILL_TRIGGER.blueTrigger) {
								Debug.Log ("Eva skill: " + skill.skillName);
								StartSkill (skill);
								StopLight ();
								// Firing the energy skill closes the light window and empties the
								// bar, so energy can only refill in a later window.
								ClearEnergy ();
								_attachActor.ResetEnergy ();
							
								ret = true;
							}
						}
							
					}
					
									
					if (!ret) {
						foreach (MDSkill skill in _attachActor.skills) {
							if (skill != null && skill.skillTriggerType == MDSkill.SKILL_TRIGGER.timeTrigger) {
								// Needs both the attack-rate cooldown and the stand-to-attack
								// delay to have passed, plus an attack type that matches whether
								// the target is airborne.
								if (MDGameManager.timeGame >= _attachActor.actorProperty.attackRate + _attackTime && MDGameManager.timeGame >= standToAttackTime + _standTime) {						
									bool onAir = GetTargetActor ().onAir;
									if ((skill.attackType == MDSkill.ATTACK_TYPE.Air && onAir) ||
							(skill.attackType == MDSkill.ATTACK_TYPE.Land && !onAir) ||
							(skill.attackType == MDSkill.ATTACK_TYPE.All)) {						
										StartSkill (skill);			
										StopLight ();
										ret = true;
									}
								}
							}
						}						
					}
					
					
					_skillIndex++;
				}
			} else {
				UpdateStand ();
			}
			
		} else {
		
			// No target at all: the actor stands, and the tick is reported as handled.
			UpdateStand ();
			ret = true;
		
		}
		
		return ret;
	}
	
	/// <summary>
	/// Turns the chosen battery bone so its local -X axis points at pos in the XY plane. For
	/// example, a target straight left of the bone gives the identity rotation.
	/// </summary>
	void Aim (Vector3 pos, bool battery1)
	{	
		Transform boneTransform = null;
		if (battery1) {
			boneTransform = tranBattery;
		} else {
			boneTransform = tranBattery2;
		}
		Vector3 np = pos - (boneTransform.transform.position);
		np.z = 0;
		np.Normalize ();
		
		Vector3 from = new Vector3 (-1.0f, 0.0f, 0.0f);
		Quaternion qua = Quaternion.FromToRotation (from, np);		
		boneTransform.localRotation = qua;
	}
	
	
	/// <summary>
	/// Actor position raised by coreHeight, plus the offset of the active battery bone from this
	/// transform, with z flattened to this transform's z. Every state except Battery2 uses battery
	/// one.
	/// </summary>
	public override Vector3 GetHeartPosition ()
	{
		Vector3 ret = _attachActor.transform.position;
		ret.y += _attachActor.coreHeight;
		
		if (_craftState == E_CRAFT_STATE.Battery2) {
			ret += tranBattery2.position - base.transform.position;
			ret.z = base.transform.position.z;
		} else {
			ret += tranBattery.position - base.transform.position;
			ret.z = base.transform.position.z;
		}
		
		return ret;
	}
	
	/// <summary>
	/// While a light window is open, this returns the exposed battery collider's position;
	/// otherwise it returns the actor position raised by coreHeight.
	/// </summary>
	public override Vector3 GetAimHeartPosition ()
	{
		Vector3 ret = _attachActor.transform.position;
		ret.y += _attachActor.coreHeight;
		
		if (_startLightTime != -1.0f) {		
			if (_craftState == E_CRAFT_STATE.Battery2) {
				ret = objCollisionBattery2.transform.position;
			} else {
				ret = objCollisionBattery1.transform.position;
			}
		}
		
		return ret;
	}
	
	public override void InitActorAI ()
	{
		base.InitActorAI ();
	}
	
	/// <summary>
	/// Energy rises only while lit and is clamped at maxEnergy; for example, at 15 per second a 0.1
	/// s frame adds 1.5. However the window ends, StopLight restarts the stay clock.
	/// </summary>
	void UpdateLight ()
	{
		if (_startLightTime != -1.0f) {
			// light on
			if (_attachActor.actorState._energy < _attachActor.actorProperty.maxEnergy) {
				_attachActor.actorState._energy += MDGameManager.deltaTimeGame * _energySpeed;
				if (_attachActor.actorState._energy > _attachActor.actorProperty.maxEnergy) {
					_attachActor.actorState._energy = _attachActor.actorProperty.maxEnergy;
				}
				_attachActor.UpdateEnergyHud ();
			} 
			
			// light duration
			if (MDGameManager.timeGame >= _startLightTime + _lightDuration) {
				StopLight ();				
			}
		} else {								
			// stay duration
			if (MDGameManager.timeGame >= _skillTime + _stayDuration) {						
				StartLight ();
			} 
		}
		
	}
	
	void ClearEnergy ()
	{
		_attachActor.actorState._energy = 0.0f;
		_attachActor.UpdateEnergyHud ();
	}
	
	void EnableNormalCollision (bool b)
	{
		foreach (GameObject obj in noramlCollsion) {
			obj.SetActive (b);
		}
	}
	
	/// <summary>
	/// During the window only the current stage's battery collider is active and the normal
	/// colliders are off, so hits can land only on that battery.
	/// </summary>
	void StartLight ()
	{
		objCollisionBattery1.gameObject.SetActive (false);
		objCollisionBattery2.gameObject.SetActive (false);
		EnableNormalCollision (false);
			
		if (_craftState == E_CRAFT_STATE.Battery2) {
			_attachActor.boneAnimation.Play (light2Animation);
			objCollisionBattery2.gameObject.SetActive (true);
		} else {
			_attachActor.boneAnimation.Play (light1Animation);
			objCollisionBattery1.gameObject.SetActive (true);			
		}
		
		_startLightTime = MDGameManager.timeGame;		
	}
	
	/// <summary>
	/// Restores the normal colliders and hides both battery colliders; resetting _skillTime is what
	/// times the next window.
	/// </summary>
	void StopLight ()
	{
		_attachActor.boneAnimation.Stop (light2Animation);
		_attachActor.boneAnimation.Stop (light1Animation);
		
		objCollisionBattery1.gameObject.SetActive (false);
		objCollisionBattery2.gameObject.SetActive (false);
		EnableNormalCollision (true);
		
		_skillTime = MDGameManager.timeGame;
		_startLightTime = -1.0f;
	}
	
	/// <summary>
	/// Normal colliders can be hit by any caster; any other collider, such as an exposed battery,
	/// can only be hit by a hero.
	/// </summary>
	public override bool CanHitActorCollision (MDActor caster, GameObject collisionObject)
	{
		bool ret = false;
		
		bool bCasterHero = caster.IsHero ();
		
		if (IsNormalCollision (collisionObject)) {
		
			ret = true;
			
		} else if (bCasterHero) {
			
			ret = true;
			
		} 
		
		return ret;
	}
	
	/// <summary>
	/// Hits on normal colliders deal 10% (50 becomes 5), and the scaled value is returned. Each
	/// battery collider drains its own pool. Only battery one reaching zero starts Explode1;
	/// normal-collider hits drain the pool chosen by state2.
	/// </summary>
	public override float OnDoHit (float v, GameObject collisionObejct)
	{
		float ret = 0.0f;
		if (IsNormalCollision (collisionObejct)) {			
			v = v / 100.0f * 10.0f;			
		}
		
		ret = v;
		
		if (collisionObejct == objCollisionBattery1) {
			_healthBattery1 -= v;
			if (_healthBattery1 < 0.0f) {
				_healthBattery1 = 0.0f;
			}
			if (_attachActor.boneAnimation.animation.GetClip ("Hit") != null) {
				_attachActor.boneAnimation.CrossFade ("Hit");
			}
			if (_healthBattery1 == 0.0f) {
				SetCraftState (E_CRAFT_STATE.Explode1);
			
			}
			ret = v;
		} else if (collisionObejct == objCollisionBattery2) {
			_healthBattery2 -= v;
			if (_healthBattery2 < 0.0f) {
				_healthBattery2 = 0.0f;
			}
		
			if (_attachActor.boneAnimation.animation.GetClip ("Hit2") != null) {
				_attachActor.boneAnimation.CrossFade ("Hit2");
			}	
			ret = v;
		} else if (IsNormalCollision (collisionObejct)) {
			
			if (state2) {
				_healthBattery2 -= v;
				if (_healthBattery2 < 0.0f) {
					_healthBattery2 = 0.0f;
				}
			} else {
				_healthBattery1 -= v;
				if (_healthBattery1 < 0.0f) {
					_healthBattery1 = 0.0f;
				}
			}
			
		}
		
		// The HUD health is recomputed from both pools after every hit.
		_attachActor.actorState._healthLeft = _healthBattery1 + _healthBattery2;
		if (_attachActor.actorState._healthLeft < 0.0f) {
			_attachActor.actorState._healthLeft = 0.0f;
		}
		_attachActor.UpdateHud ();
		return ret;
	}
	
	/// <summary>
	/// Linear search of noramlCollsion by reference; an object not listed there counts as a battery
	/// or other collider.
	/// </summary>
	public override bool IsNormalCollision (GameObject collisionObejct)
	{
		bool ret = false;
		foreach (GameObject obj in noramlCollsion) {
			if (obj == collisionObejct) {
				ret = true;
				break;
			}
		}
		return ret;
	}
	
	public override bool IsLighting ()
	{		
		return _startLightTime != -1.0f;		
	}
}
