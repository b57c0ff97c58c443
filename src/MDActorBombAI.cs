/*
 * Bomb actor AI that picks a near or a far skill. CheckTarget scans opponents ahead on the x axis
 * and records four candidates: the nearest attackable one within attackDistance, one inside the
 * far band, the nearest attackable one at any range, and a close blocker it cannot attack.
 * CheckAndSkill then attacks, stands or moves based on which of these were found.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDActorBombAI : MDActorAI
{
	public MDSkill farSkill;
	public MDSkill nearSkill;
	
	public float farAttackDistanceMin;
	public float farAttackDistanceMax;
	
	/// <summary>
	/// Set only when an attackable opponent lies between farAttackDistanceMin and
	/// farAttackDistanceMax; with several, the last one in list order wins.
	/// </summary>
	private GameObject _farTargetObject;
	
	
	// Use this for initialization
	void Awake ()
	{
		base.Awake ();
	}
	
	// Use this for initialization
	void Start ()
	{
		base.Start ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		base.Update ();
	}
	
	
	protected override bool CheckTarget ()
	{
		bool ret = false;			
		_targetObject = null;
		_nearestObject = null;
		_nearestTargetObject = null;
		_farTargetObject = null;
		
		List<MDActor> lstActor = MDHelper.GetOpponentActorSpawner (_attachActor.actorProperty.faction).GetActorList ();
		
		Vector3 pos = _attachActor.transform.position;
		Vector3 targetPos = pos;
		// Zeroing y and z makes every distance purely horizontal.
		pos.y = 0;
		pos.z = 0;
		
		float d = float.MaxValue;
		float d1 = float.MaxValue;
		float d2 = float.MaxValue;
		
		MDSkill.ATTACK_TYPE atkType = GetAttackType ();
		
		foreach (MDActor actor in lstActor) {
		
			bool at = false;
			
			bool onAir = actor.onAir;
			// ATTACK_TYPE is tested as bit flags against whether each opponent is airborne.
			if (onAir && (atkType & MDSkill.ATTACK_TYPE.Air) != 0) {
				at = true;
			} else if (!onAir && (atkType & MDSkill.ATTACK_TYPE.Land) != 0) {
				at = true;
			}
		
			targetPos = actor.GetCollisionPosition ();			
			targetPos.y = 0;
			targetPos.z = 0;
			
			float td = Vector3.Distance (pos, targetPos);
			
			Vector3 dir = targetPos - pos;
			dir.Normalize ();
			
			
			// Keeps only opponents on the side the actor faces; one at exactly the same x gives 0
			// and is skipped.
			if (_attachActor.direction.x * dir.x > 0.0f) {
				if (at) {
					if (td < d1 && td <= _attachActor.actorProperty.attackDistance) {
						_targetObject = ((Component)actor).gameObject;
						_targetHitPosition = actor.GetHeartPosition ();
				
						d1 = td;
						
						ret = true;
					}
				
					if (td >= farAttackDistanceMin && td <= farAttackDistanceMax) {
						_farTargetObject = ((Component)actor).gameObject;
					}
				
					if (td < d2) {
						_nearestTargetObject = ((Component)actor).gameObject;
						d2 = td;	
						ret = true;
					}
				} else if (td < d && td < 2.0f && onAir == _attachActor.onAir) {
					_nearestObject = ((Component)actor).gameObject;
					d = td;	
					ret = true;
				}
				
			
			}		
		}
		
		return ret;
	}
	
	public override bool CheckAndSkill ()
	{		
		bool ret = false;
		if (CheckTarget ()) {						
			if (_targetObject != null) {
				if (_attachActor.actorState.State == ACTOR_STATE.STAND && MDHelper.CastSkillRight (castTargetType, _attachActor.GetFaction (), GetTargetActor ().GetFaction ())) {
					MDSkill skill = null;				
					// The far skill wins whenever any far-band target exists, even though the
					// attack condition is checked against the nearest target.
					if (_farTargetObject == null) {
						skill = nearSkill;
					} else {
						skill = farSkill;
					}
				
					if (MDGameManager.timeGame >= _attachActor.actorProperty.attackRate + _attackTime && MDGameManager.timeGame >= standToAttackTime + _standTime) {						
						bool onAir = GetTargetActor ().onAir;
						if ((skill.attackType == MDSkill.ATTACK_TYPE.Air && onAir) ||
							(skill.attackType == MDSkill.ATTACK_TYPE.Land && !onAir) ||
							(skill.attackType == MDSkill.ATTACK_TYPE.All)) {						
						
							StartSkill (skill);
							ret = true;
						}
					}
				} else if (_attachActor.actorState.State == ACTOR_STATE.WAlK) {
					UpdateStand ();		
				}
			} else if (_nearestObject != null) {
				UpdateStand ();
			} else if (_nearestTargetObject != null) {
				UpdateMove ();
			}
		} else {
			
		
			// Without targets, it walks toward the enemy spawn and stops near it. For example,
			// attackDistance 3 gives d = 0.89, so a land actor moving right stops once x passes
			// blackSpawnPosition - 0.89.
			float d = Mathf.Min (_attachActor.actorProperty.attackDistance, 1.0f) - 0.11f;
			if (!_attachActor.onAir && ((_attachActor.direction.x > 0.0f && (_attachActor.transform.position.x > MDGameManager.blackSpawnPosition - d)) ||
				(_attachActor.direction.x < 0.0f && (_attachActor.transform.position.x < MDGameManager.redSpawnPosition + d)))) {
				UpdateStand ();
			} else 
				UpdateMove ();
			ret = true;
		}
		return ret;
	}

}
