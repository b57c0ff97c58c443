/*
 * Applies a skill's damage as a point, ray, or sphere query against actors. Damage may be applied
 * once, or repeated every interval until duration elapses. The owner calls PrepareDamageInfo to
 * set the faction and sets posStart, posEnd, target or radius as the type needs, then calls
 * DoDamage. Each shape collects targets and scales power with GetPower. DoHit then filters by air
 * or land and applies the hit, buff, energy and HitActorEvent. Line and sphere passes sort targets
 * nearest-first, so later targets get more index damping.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDDamage : Photon.MonoBehaviour {
	
	public enum DAMAGE_TYPE
	{
		point,			// only have target
		sphere,			// no target, but create a sphere damage
		line,
		lineOne,		// attack the first target
		sphereOne,		// first actor
		SphereRay,		// sphere and also check if the sphere is under zero, just if bat
	}
	
	public delegate void HitActorDelgate(MDActor actorTarget, Vector3 position);
	public event HitActorDelgate HitActorEvent;					// handle the event before destroying
	
	public MDActorAI.SKILL_CAST_TARGET castTargetType;
	public bool makeDamgeToFriend = false;
	public float radius;
	public bool heroDamage;
	public MDSkill.ATTACK_TYPE attackType = MDSkill.ATTACK_TYPE.All;
	public Vector3 sphereRayDirection;
	public float duration;
	public float interval;
	public float addEnergyValue;
	public bool realDamage;
	public float damagePower;
	public float additionDamagePercent;
	public float dampPercent;					// power damping with damage index
	/// <summary>
	/// Damping begins at this index. At exactly this index the exponent is zero, so the factor is
	/// 1.
	/// </summary>
	public float dampStartIndex;
	/// <summary>
	/// X distance at which the damp curve is read at 1. Larger distances are clamped to it.
	/// </summary>
	public float maxDampRange;
	/// <summary>
	/// Used only when it has more than one key, and never for boss targets.
	/// </summary>
	public AnimationCurve powerDampCurve;
	public DAMAGE_TYPE damageType;
	
	private FACTION _faction;
	/// <summary>
	/// A value of -1 means no repeating tick is active. _makeDamageTime records the last time
	/// damage was applied.
	/// </summary>
	private float _startTime = -1;
	private float _makeDamageTime = -1;

	[System.NonSerialized]
	public int damageID;		// generate by code and will use to compare the Ray hit the same actors
	[System.NonSerialized]
	public MDActor target;
	[System.NonSerialized]
	public Vector3 posStart;
	[System.NonSerialized]
	public Vector3 posEnd;
	[System.NonSerialized]
	public GameObject collisionObject;
	public MDBuffComponent attachBuff;
	
	public bool playHitBlood;
	public bool noHitHero;
	public bool noHitBoss;
	
	private MDActor attachActor;
	
	// calculate from casting actor
	private float _actualPower;
	/// <summary>
	/// Halved after each energy grant, so repeated hits give less energy.
	/// </summary>
	private float _addEnergyPercent;
	/// <summary>
	/// Passed as the damping index by the point, lineOne and sphereOne types. Line and sphere
	/// passes use each target's sorted position instead.
	/// </summary>
	public int _damageIndex;
	
	/// <summary>
	/// A struct, so list entries are copies and must be written back to change them.
	/// </summary>
	private struct tagHitTargetInfo
	{
		public MDActor target;
		public Vector3 postion;
		public float distance;
		public GameObject collisionObject;
	}
	private List<tagHitTargetInfo> lstHitTarget = new List<tagHitTargetInfo>();
	private List<MDActor> _lstHitedObject = new List<MDActor>();

	static int g_damageIDBase = 0;
	// Use this for initialization
	void Start () {
		// The static counter gives each instance started in this run a distinct id, which is
		// passed into every Hit call.
		damageID = g_damageIDBase++;
		attachActor = GetComponent<MDActor>();
		playHitBlood = true;
		
		ResetPower();
	}
	
	/// <summary>
	/// With an attack power of 40 and damagePower of 1.5, the base power is 60 before damping. Call
	/// this again after the actor's attack power changes.
	/// </summary>
	public void ResetPower() {
		_actualPower = attachActor.actorProperty.attackPower*damagePower;
	}
	
	// Update is called once per frame
	void Update () {
		
		// tick damage
		if(_startTime!=-1)
		{
			// Repeats whenever more than interval game-seconds have passed since the last
			// application. It stops once duration has elapsed since DoDamage.
			if(interval<MDGameManager.timeGame-_makeDamageTime)
			{
				UpdateDamage();				
			}
			if(MDGameManager.timeGame-_startTime>duration) 
			{
				_startTime = -1;
			}
		}
	}

	/// <summary>
	/// Dispatches on damageType, using whichever of posStart, posEnd, target and radius that type
	/// reads. Then it stamps the time for the interval check.
	/// </summary>
	void UpdateDamage() {
		if(damageType == DAMAGE_TYPE.line)
		{
			MakeLineDamage(posStart, posEnd);
		}
		else if(damageType == DAMAGE_TYPE.lineOne)
		{
			MakeLineOneDamage(posStart, posEnd);
		}
		else if(damageType == DAMAGE_TYPE.sphere)
		{
			MakeSphereDamage(posEnd, radius);
		}
		else if(damageType == DAMAGE_TYPE.point)
		{
			MakePointDamage(target);
		}
		else if(damageType == DAMAGE_TYPE.sphereOne)
		{
			MakeSphereOneDamage(posEnd, radius);
		}
		else if(damageType == DAMAGE_TYPE.SphereRay)
		{
			MakeSphereRayDamage(posStart, radius);
		}
		_makeDamageTime = MDGameManager.timeGame;
	}
	
	/// <summary>
	/// Must run before DoDamage, because _faction selects the layer masks and the faction checks.
	/// </summary>
	public void PrepareDamageInfo(MDSkill skill) {
		_faction = skill.attachActor.actorProperty.faction;
	}
	
	/// <summary>
	/// A duration of zero means a single application. Otherwise the repeating tick starts now, and
	/// the first application happens immediately.
	/// </summary>
	public void DoDamage() {
		if(duration!=0) 
		{
			_startTime = MDGameManager.timeGame;
		}
		UpdateDamage();
		// Cleared after the first application, so later ticks pass a null collision object to Hit.
		collisionObject = null;
	}
	
	/// <summary>
	/// With a percent of 1 and addEnergyValue of 10, successive calls grant 10, 5, then 2.5.
	/// </summary>
	void AddEnergy() 
	{
		MDActor actor = GetComponent<MDActor>();
		if(actor!=null&&addEnergyValue!=0)
		{
			actor.AddEnergy(addEnergyValue*_addEnergyPercent);
			_addEnergyPercent = _addEnergyPercent*0.5f;
		}
	}
	
	/// <summary>
	/// Damping uses posEnd and _damageIndex. This path skips the air and land filter and
	/// HitActorEvent.
	/// </summary>
	public void MakePointDamage(MDActor actorTarget) 
	{
		if(actorTarget!=null)
		{
			if(noHitHero)
			{
				if(actorTarget.IsHero())
				{
					return;
				}
			}
			if(noHitBoss)
			{
				if(MDHelper.IsBossActorType(actorTarget.actorProperty.actorType))
				{
					return ;
				}
			}
			
			int c = 0;
			
			var power = GetPower(posEnd, _damageIndex, actorTarget);
			
			// Health damage requires an enemy cast, or a friend cast with makeDamgeToFriend. The
			// buff and energy are applied either way.
			if(castTargetType == MDActorAI.SKILL_CAST_TARGET.Enemy || (castTargetType == MDActorAI.SKILL_CAST_TARGET.Friend && makeDamgeToFriend))
			{
				actorTarget.Hit(damageID, power, realDamage, playHitBlood, collisionObject, attachActor);
				c++;
			}
			AddTargetBuff(actorTarget, 0);
			AddEnergy();
			
			// Combo
			if(heroDamage)
			{
				// lstHitTarget is not filled here, so the combo uses whatever the last line or
				// sphere pass left.
				if(lstHitTarget.Count>0)
				{
					MDHelper.GetHero().AddComboCount(lstHitTarget.Count);
				}
			}
		}
	}
	
	/// <summary>
	/// Casts an unbounded ray through every collider on the mask along start to end. It collects
	/// valid actors sorted nearest-first, then hits each one with damping by its sorted index.
	/// </summary>
	public void MakeLineDamage(Vector3 start, Vector3 end) 
	{
		int c;
		lstHitTarget.Clear();
		int layerMask;
		// A Friend cast uses the friend layer. All other cast types use the hit layer.
		if(castTargetType == MDActorAI.SKILL_CAST_TARGET.Friend)
		{
			layerMask = MDHelper.GetActorFriendLayer(_faction);
		}
		else
		{
			layerMask = MDHelper.GetActorHitLayer(_faction);
		}
		var dir = end-start;
		dir.Normalize();
		var hits = Physics.RaycastAll(start, dir, Mathf.Infinity, layerMask);
		if (hits != null)
		{
			c = 0;
			for(int i=0;i<hits.Length;i++)
			{
				RaycastHit hit = hits[i];
				// Only colliders named CollisionObject count as actor hitboxes.
				if(hit.collider.gameObject.name=="CollisionObject")
				{
					MDActor actor = MDHelper.GetCollisionActor(hit.collider.gameObject);
					if(actor!=null && MDHelper.CastSkillRight(castTargetType, _faction, actor.GetFaction()))
					{
						if(noHitHero)
						{
							if(actor.IsHero())
							{
								// This skips only heroes; a boss with noHitBoss set is skipped
								// the same way below.
								continue;
							}
						}
						if(noHitBoss)
						{
							if(MDHelper.IsBossActorType(actor.actorProperty.actorType))
							{
								continue;
							}
						}
						
						tagHitTargetInfo info = new tagHitTargetInfo();
						info.target = actor;
						info.postion = hit.point;
						info.distance = Vector3.Distance(info.postion, start);
						info.collisionObject = hit.collider.gameObject;
						bool Added = false;
						
						// Finds the first stored entry of another actor that lies farther away.
						// The new entry goes in front of it, or at the end if none is farther.
						// This keeps the list ordered by distance from start.
						int ii = -1;
						for(int j=0;j<lstHitTarget.Count;j++)
						{
							if(lstHitTarget[j].target==actor)
							{
								continue;
							}
							if(ii==-1)
							{
								if(info.distance<lstHitTarget[j].distance)
								{
									ii = j;
								}
							}
						}
						
						if(ii!=-1)
						{
							lstHitTarget.Insert(ii, info);
							c++;
							Added = true;
						}
						
						if(!Added||lstHitTarget.Count==0)
						{
							lstHitTarget.Add(info);
						}
					}
				}
			}
					
					// The index k is the damping index, so with dampPercent 0.5 and dampStartIndex
					// 1, the third target (k=2) takes half power.
					for(int k=0;k<lstHitTarget.Count;k++)
					{
						tagHitTargetInfo info = lstHitTarget[k];
						
						bool find = false;
						foreach(var hitedActor in _lstHitedObject)
						{
							if(hitedActor == info.target)
							{
								find = true;
								break;
							}
						}
						if(!find)
						{
							var power = GetPower(info.postion, k, info.target);
							DoHit(info.target, power, realDamage, info.collisionObject, info.postion);
						}
					}
			
			// Combo
			if(heroDamage)
			{
				if(lstHitTarget.Count>0)
				{
					MDHelper.GetHero().AddComboCount(lstHitTarget.Count);
				}
			}
		}
	}
	
	/// <summary>
	/// A single Raycast returns only the nearest collider. If that actor is filtered out, nothing
	/// is hit.
	/// </summary>
	public void MakeLineOneDamage(Vector3 start, Vector3 end) 
	{
		Vector3 dir = (end-start);
		
		RaycastHit hit;
		int layerMask;
		if(castTargetType == MDActorAI.SKILL_CAST_TARGET.Friend)
		{
			layerMask = MDHelper.GetActorFriendLayer(_faction);
		}
		else
		{
			layerMask = MDHelper.GetActorHitLayer(_faction);
		}
		if (Physics.Raycast(start, dir, out hit, Mathf.Infinity, layerMask))
		{
			if(hit.collider.gameObject.name=="CollisionObject")
			{
				MDActor actor = MDHelper.GetCollisionActor(hit.collider.gameObject);
				if(actor!=null&&MDHelper.CastSkillRight(castTargetType, _faction, actor.GetFaction()))
				{
					if(noHitHero)
					{
						if(actor.IsHero())
						{
							return;
						}
					}
					if(noHitBoss)
					{
						if(MDHelper.IsBossActorType(actor.actorProperty.actorType))
						{
							return ;
						}
					}
					
					var power = GetPower(hit.point, _damageIndex, actor);
					DoHit(actor, power, realDamage, hit.collider.gameObject, hit.point);

					// draw fx
					Vector3 pos = hit.point;
					// The spark is pushed to z=-1.
					pos.z = -1;
					MDHelper.GetFXManager().ActiveFX(MDFX.FX_TYPE.Hit_Spark, pos, 0, string.Empty, gameObject.layer);
					
					// Combo
					if(heroDamage)
					{
						// Adds one combo only if lstHitTarget, left by an earlier line or sphere
						// pass, is non-empty.
						if(lstHitTarget.Count>0)
						{
							MDHelper.GetHero().AddComboCount(1);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Gathers colliders in the sphere and sorts actors by distance from the centre. It hits each
	/// with damping by sorted index. Enemy casts use the hit layer and every other type uses the
	/// friend layer.
	/// </summary>
	public void MakeSphereDamage(Vector3 position, float radius) 
	{
		lstHitTarget.Clear();
		int c = 0;
		int layerMask;
		
		if(castTargetType == MDActorAI.SKILL_CAST_TARGET.Enemy) 
		{
			layerMask = MDHelper.GetActorHitLayer(_faction);
		}
		else 
		{
			layerMask = MDHelper.GetActorFriendLayer(_faction);
		}
		
		Collider[] hits = Physics.OverlapSphere(position, radius, layerMask);
		if (hits != null)
		{
			c = 0;
			Vector3 pos = new Vector3(0,0,0);
			for(int i=0;i<hits.Length;i++)
			{
				Collider hit = hits[i];
				if(hit.gameObject.name=="CollisionObject")
				{
					MDActor actor = MDHelper.GetCollisionActor(hit.gameObject);
					if(actor!=null&&MDHelper.CastSkillRight(castTargetType, _faction, actor.GetFaction()))
					{
						if(noHitHero)
						{
							if(actor.IsHero())
							{
								continue;
							}
						}
						if(noHitBoss)
						{
							if(MDHelper.IsBossActorType(actor.actorProperty.actorType))
							{
								continue;
							}
						}
						
						tagHitTargetInfo info = new tagHitTargetInfo();
						info.target = actor;
						// Distance is measured from the collider's transform, not a contact point.
						info.postion = hit.transform.position;
						info.distance = Vector3.Distance(info.postion, position);
						info.collisionObject = hit.gameObject;
						bool Added = false;
						
						int ii = -1;
						for(int j=0;j<lstHitTarget.Count;j++)
						{
							if(lstHitTarget[j].target==actor)
							{
								continue;
							}
							if(ii==-1)
							{
								if(info.distance<lstHitTarget[j].distance)
								{
									ii = j;
								}
							}
						}
						
						if(ii!=-1)
						{
							lstHitTarget.Insert(ii, info);
							c++;
							Added = true;
						}
						if(!Added||lstHitTarget.Count==0)
						{
							lstHitTarget.Add(info);
						}
					}
				}
			}
			
			for(int i=0;i<lstHitTarget.Count;i++)
			{
				tagHitTargetInfo info = lstHitTarget[i];
				
				var power = GetPower(info.postion, i, info.target);
				DoHit(info.target, power, realDamage, info.collisionObject, info.postion);
			}
			
			// Combo
			if(heroDamage)
			{
				if(lstHitTarget.Count>0)
				{
					MDHelper.GetHero().AddComboCount(lstHitTarget.Count);
				}
			}
		}
	}

	/// <summary>
	/// Runs a sphere at y=0. If the radius is under 8, it runs a second one at y=8. Each pass
	/// rebuilds lstHitTarget, and an actor inside both spheres is hit twice.
	/// </summary>
	public void MakeSphereRayDamage(Vector3 start, float radius)
	{
		int layerMask;
		layerMask = MDHelper.GetActorHitLayer(_faction);
		start.y = 0;
		MakeSphereDamage(start, radius);
		if(radius<8)
		{
			start.y = 8;
			MakeSphereDamage(start, radius);
		}
	}
	
	/// <summary>
	/// Picks the actor whose transform is nearest the centre before any faction or hero or boss
	/// check. If that actor fails a check, no other actor is tried.
	/// </summary>
	public void MakeSphereOneDamage(Vector3 position, float radius) 
	{
		int layerMask;
		layerMask = MDHelper.GetActorHitLayer(_faction);
		Collider[] hits = Physics.OverlapSphere(position, radius, layerMask);
		
		GameObject firstObject = null;
		if (hits != null)
		{
			Vector3 pos = new Vector3(0,0,0);
			GameObject firstActor = null;
			float fDistance = float.MaxValue;
			for(int i=0;i<hits.Length;i++)
			{
				Collider hit = hits[i];
				if(hit.gameObject.name=="CollisionObject")
				{
					var actor = MDHelper.GetCollisionActor(hit.gameObject);
					if(actor!=null)
					{
						GameObject ao = actor.gameObject;
						float dis = Vector3.Distance(ao.transform.position, position);
						if(fDistance>dis)
						{
							firstActor = ao;
							fDistance = dis;
							firstObject = hit.gameObject;
						}
					}
				}
			}
			
			if(firstActor!=null)
			{
				MDActor actor = firstActor.GetComponent<MDActor>();
				if(actor!=null&&MDHelper.CastSkillRight(castTargetType, _faction, actor.GetFaction()))
				{
					if(noHitHero)
					{
						if(actor.IsHero())
						{
							return;
						}
					}
					if(noHitBoss)
					{
						if(MDHelper.IsBossActorType(actor.actorProperty.actorType))
						{
							return ;
						}
					}
					
					// pos is the nearest collider's position, used for distance damping and the event.
					pos = firstObject.transform.position;
					var power = GetPower(pos, _damageIndex, actor);
					DoHit(actor, power, realDamage, firstObject, pos);
				}
			}
		}
	}
	
	/// <summary>
	/// Air hits only airborne targets, Land hits only grounded ones, and All hits every target. Any
	/// other attackType does nothing.
	/// </summary>
	void DoHit(MDActor targetActor, float damage, bool realDamage, GameObject collisionObject, Vector3 pos)
	{
		if(attackType == MDSkill.ATTACK_TYPE.Air)
		{
			if(targetActor.onAir)
			{
				if(castTargetType == MDActorAI.SKILL_CAST_TARGET.Enemy || (castTargetType == MDActorAI.SKILL_CAST_TARGET.Friend && makeDamgeToFriend))
				{
					targetActor.Hit(damageID, damage, realDamage, playHitBlood, collisionObject, attachActor);
				}
				AddTargetBuff(targetActor, 0);
				AddEnergy();
				
				// event 
				if(HitActorEvent!=null)
				{
					HitActorEvent(targetActor,pos);
				}
			}
		}
		else if(attackType == MDSkill.ATTACK_TYPE.Land)
		{
			if(!targetActor.onAir)
			{
				if(castTargetType == MDActorAI.SKILL_CAST_TARGET.Enemy || (castTargetType == MDActorAI.SKILL_CAST_TARGET.Friend && makeDamgeToFriend))
				{
					targetActor.Hit(damageID, damage, realDamage, playHitBlood, collisionObject, attachActor);
				}
				AddTargetBuff(targetActor, 0);
				AddEnergy();
				
				if(HitActorEvent!=null)
				{
					HitActorEvent(targetActor,pos);
				}
			}
		}
		else if(attackType == MDSkill.ATTACK_TYPE.All)
		{
			if(castTargetType == MDActorAI.SKILL_CAST_TARGET.Enemy || (castTargetType == MDActorAI.SKILL_CAST_TARGET.Friend && makeDamgeToFriend))
			{
				targetActor.Hit(damageID, damage, realDamage, playHitBlood, collisionObject, attachActor);
			}
			AddTargetBuff(targetActor, 0);
			AddEnergy();
			
			if(HitActorEvent!=null)
			{
				HitActorEvent(targetActor,pos);
			}
		}
	}
	
	/// <summary>
	/// Example: base 60, target 5 units away in x, maxDampRange 10 and a curve value of 0.8 at 0.5
	/// gives 48. Bosses skip the curve but still take index damping and the random bonus.
	/// </summary>
	float GetPower(Vector3 destPos, int dampIndex, MDActor target) 
	{
		float power = _actualPower;
		
		if(target==null||!MDHelper.IsBossActorType(target.actorProperty.actorType))
		{
			if(powerDampCurve.length>1)
			{
				var dis = Mathf.Abs(posStart.x-destPos.x);
				if(dis>maxDampRange)
				{
					dis = maxDampRange;
				}
				power*=powerDampCurve.Evaluate(dis/maxDampRange);
			}
		}
		
		// Index 0 is never damped. With dampPercent 0.5, dampStartIndex 1 and index 3, power is
		// multiplied by 0.5^2=0.25.
		if(dampPercent!=0&&dampIndex!=0&&dampStartIndex<= dampIndex)
		{
			power*=Mathf.Pow(dampPercent, dampIndex-dampStartIndex);
		}
		
		if(additionDamagePercent!=0)
		{
			// Random.value lies in 0..1, so an additionDamagePercent of 0.2 raises power by up to
			// 20%.
			power *= 1+Random.value*additionDamagePercent;
		}
			
		return power;
	}

	/// <summary>
	/// Every caller passes index 0, so the buff applies only when startEffectIndex is 0 or less.
	/// Each target gets its own clone, with the caster and target set.
	/// </summary>
	void AddTargetBuff(MDActor target, int index) 
	{
		if(attachBuff!=null&&attachBuff.buffInfo.startEffectIndex<=index)
		{
			var buff = attachBuff.CloneBuff();
			if(buff.isMultiplyPowerAddValue)
			{
				// Scales the template's addValue by the caster's current attack power.
				buff.addValue = attachActor.actorProperty.attackPower*attachBuff.buffInfo.addValue;
			}
			buff.castActor = attachActor;
			buff.attachActor = target;
			// Boss targets never receive the buff.
			if(!MDHelper.IsBossActorType(target.actorProperty.actorType))
			{
				target.AddBuff(buff);
			}
		}
	}
	
	public void SetAddEnergyPercent(float p) {
		_addEnergyPercent = p;
	}
	
	/// <summary>
	/// Sets the damping index for the single-target types, usually before DoDamage.
	/// </summary>
	public void SetDamageIndex(int n) 
	{
		_damageIndex = n;
	}
	
	/// <summary>
	/// Returns the damping index to zero and empties the hit-object list, ready for reuse.
	/// </summary>
	public void Reset() 
	{
		_damageIndex = 0;
		_lstHitedObject.Clear();
	}
	
	bool IsHitedObject(MDActor actor) 
	{
		bool b = false;
		foreach(var a in _lstHitedObject)
		{
			if(a==actor)
			{
				b = true;
				break;
			}
		}
		return b;
	}
}
