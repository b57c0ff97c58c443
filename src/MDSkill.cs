/*
 * Runs one actor skill: it plays the skill animation, can first turn an aim bone toward a target,
 * and then answers tagged animation triggers by launching missiles, applying line or point damage,
 * spawning effects and playing sounds. Callers set the target and input type, then call PlaySkill.
 * PlaySkill either starts the animation at once or arms auto-aim, and Update finishes the aim and
 * then starts the animation. Trigger events go to ActorTrigger and collider events go to SwordHit.
 * Missiles are built ahead of time in Awake, taken from the pool by name in CreateMissle, and
 * returned through their DeadEvent.
 */
using System;
using System.Collections.Generic;
using SmoothMoves;
using UnityEngine;

public class MDSkill : MonoBehaviour
{
	/// <summary>
	/// Chooses how the "Missle" trigger aims in auto-direction mode. hitPoint aims at _posEnd and
	/// drop aims straight down to y 0. Every other value uses the actor's move direction, except
	/// that faceDirection in big mode acts like hitPoint.
	/// </summary>
	public enum HIT_DIRECTION
	{
		faceDirection,
		hitPoint,
		drop,
		line
	}
	public enum SKILL_TRIGGER
	{
		timeTrigger,
		blueTrigger
	}
	public enum INPUT_TYPE
	{
		None,
		Hit_Button,
		Storage_Button,
		Hit_Actor,
		Storage_Actor
	}
	public enum ATTACK_TYPE
	{
		None = 0,
		Land = 1,
		Air = 2,
		All = 4
	}
	/// <summary>
	/// One missile slot. The prefab is loaded from Resources under "Prefabs/", and missleCount
	/// copies are pooled in Awake. When damageObject is set, it replaces the skill's own damage
	/// object on missiles spawned from this slot.
	/// </summary>
	[Serializable]
	public class MissleInfo
	{
		public string prefabMissleName;
		public MDFX.FX_TYPE missleFX;
		public MDDamage damageObject;
		public int missleCount;
	}
	/// <summary>
	/// Holds serialized aim settings plus runtime state. The bone is found in Awake, PlaySkill sets
	/// vecTarget and doAutoAim, and UpdateAutoAim reads them.
	/// </summary>
	[Serializable]
	public class AutoAimInfo
	{
		public bool autoAimTarget;
		public float autoAimSpeed;
		public string autoAimBoneName;
		[NonSerialized]
		public Transform bonePrivotTransform;
		[NonSerialized]
		public Vector3 vecTarget;
		[NonSerialized]
		public bool doAutoAim;
		[NonSerialized]
		public Quaternion quaOld;
	}
	public string skillName;
	public float attackDistance;
	public string animationName;
	public MDSkill.MissleInfo[] missleInfo;
	public MDFX.FX_TYPE missleFX;
	public MDFX.FX_TYPE hitFX;
	public MDSkill.HIT_DIRECTION hitDirection;
	public MDSkill.ATTACK_TYPE attackType;
	public int hitCountMax;
	public string triggerSound;
	public string skillSound;
	public MDSkill.AutoAimInfo autoAimInfo;
	/// <summary>
	/// Start and end points from PlaySkill(Vector3, Vector3); SetTarget also writes _posEnd.
	/// </summary>
	private Vector3 _posStart;
	private Vector3 _posEnd;
	public MDDamage damageObject;
	[NonSerialized]
	public MDActor attachActor;
	private List<MDMissle> _misslePool = new List<MDMissle>();
	private List<MDMissle> _misslePlaying = new List<MDMissle>();
	public MDSkill.SKILL_TRIGGER skillTriggerType;
	/// <summary>
	/// Cleared every Update, so SwordHit deals damage at most once per frame.
	/// </summary>
	private bool _swordHitted;
	/// <summary>
	/// True after the parameterless PlaySkill. ActorTrigger then takes the start point from the
	/// trigger bone instead of the stored points.
	/// </summary>
	private bool autoDirection;
	private MDActor _attackTarget;
	private MDSkill.INPUT_TYPE inputType;
	public float playSpeed = 1f;
	/// <summary>
	/// Picks the missleInfo entry for each missile trigger. PlaySkill resets it to 0, each missile
	/// trigger adds one, and once it passes the last entry, entry 0 is used.
	/// </summary>
	private int _missleIndex;
	/// <summary>
	/// The missile from "Missle_Line_Start", kept so that "Missle_Line_End" can turn it off.
	/// </summary>
	private MDMissle _missleLine;
	/// <summary>
	/// A value of -1 turns this off; any other value tilts auto-direction missile paths toward a
	/// point at this height.
	/// </summary>
	public float hitGroundHigh = -1f;
	/// <summary>
	/// Expects an MDActor on the same GameObject. The pool is built here so it exists before any
	/// trigger fires.
	/// </summary>
	private void Awake()
	{
		this.attachActor = base.gameObject.GetComponent<MDActor>();
		this._swordHitted = false;
		this.autoDirection = false;
		this.PrepareMisslePool();
		if (!string.IsNullOrEmpty(this.autoAimInfo.autoAimBoneName))
		{
			this.autoAimInfo.bonePrivotTransform = this.attachActor.boneAnimation.GetBoneTransform(this.autoAimInfo.autoAimBoneName);
		}
	}
	private void Start()
	{
		// Runs in Start, after every Awake, so the damage object can read this fully set-up skill.
		this.damageObject.PrepareDamageInfo(this);
	}
	private void Update()
	{
		this._swordHitted = false;
		this.UpdateAutoAim();
	}
	/// <summary>
	/// Works in the XY plane with z zeroed on both points. It eases the bone's local rotation
	/// toward the turn that maps -X onto the target direction, using Lerp with factor
	/// deltaTimeGame, so a 0.02 step closes 2% of the remaining turn. When the bone's world -X is
	/// within 1 degree of the target direction, aiming ends and DoSkill starts the animation.
	/// </summary>
	private void UpdateAutoAim()
	{
		if (this.autoAimInfo.autoAimTarget && this.autoAimInfo.doAutoAim)
		{
			Vector3 from = this.autoAimInfo.bonePrivotTransform.transform.position;
			from.z = 0f;
			this.autoAimInfo.vecTarget.z = 0f;
			Vector3 normalized = this.autoAimInfo.vecTarget - from;
			normalized.Normalize();
			Vector3 vector = new Vector3(-1f, 0f, 0f);
			Quaternion quaternion = Quaternion.FromToRotation(vector, normalized);
			this.autoAimInfo.bonePrivotTransform.transform.localRotation = Quaternion.Lerp(this.autoAimInfo.bonePrivotTransform.transform.localRotation, quaternion, 1f * MDGameManager.deltaTimeGame);
			Vector3 lhs = this.autoAimInfo.bonePrivotTransform.transform.TransformDirection(vector);
			if (Mathf.Abs(Vector3.Angle(lhs, normalized)) < 1f)
			{
				this.autoAimInfo.doAutoAim = false;
				this.DoSkill();
			}
		}
	}
	/// <summary>
	/// The target is cleared after a "Point" trigger uses it. hitPos is the end point for hitPoint
	/// aiming.
	/// </summary>
	public void SetTarget(MDActor target, Vector3 hitPos)
	{
		this._attackTarget = target;
		this._posEnd = hitPos;
	}
	public void SetInputType(MDSkill.INPUT_TYPE type)
	{
		this.inputType = type;
	}
	public MDSkill.INPUT_TYPE GetInputType()
	{
		return this.inputType;
	}
	/// <summary>
	/// Sets the add-energy percent back to 1 on the skill's damage object and on every slot's own
	/// damage object.
	/// </summary>
	private void ResetDamageObject()
	{
		if (this.damageObject != null)
		{
			this.damageObject.SetAddEnergyPercent(1f);
		}
		for (int i = 0; i < this.missleInfo.Length; i++)
		{
			MDSkill.MissleInfo info = this.missleInfo[i];
			if (info.damageObject != null)
			{
				info.damageObject.SetAddEnergyPercent(1f);
			}
		}
	}
	/// <summary>
	/// Auto-direction mode. With auto-aim and a target, DoSkill is put off until UpdateAutoAim
	/// finishes turning; otherwise the animation starts at once. The index and energy resets still
	/// run in this same call.
	/// </summary>
	public void PlaySkill()
	{
		this._posStart.Set(0f, 0f, 0f);
		this.autoDirection = true;
		if (this.autoAimInfo.autoAimTarget && this._attackTarget != null)
		{
			this.autoAimInfo.vecTarget = this._attackTarget.GetHeartPosition();
			this.autoAimInfo.doAutoAim = true;
		}
		else
		{
			this.DoSkill();
		}
		this._missleIndex = 0;
		this.ResetDamageObject();
	}
	/// <summary>
	/// Explicit-point mode. When auto-aim has no target, it aims at posEnd instead.
	/// </summary>
	public void PlaySkill(Vector3 posStart, Vector3 posEnd)
	{
		this._posStart = posStart;
		this._posEnd = posEnd;
		this.autoDirection = false;
		if (this.autoAimInfo.autoAimTarget)
		{
			if (this._attackTarget != null)
			{
				this.autoAimInfo.vecTarget = this._attackTarget.GetHeartPosition();
			}
			else
			{
				this.autoAimInfo.vecTarget = posEnd;
			}
			this.autoAimInfo.doAutoAim = true;
		}
		else
		{
			this.DoSkill();
		}
		this._missleIndex = 0;
		this.ResetDamageObject();
	}
	public void DoSkill()
	{
		// Speed scales with playSpeed; for example, 0.5 plays the animation at half speed.
		this.attachActor.boneAnimation[this.animationName].speed = 1f * this.playSpeed;
		this.attachActor.boneAnimation.Play(this.animationName);
	}
	/// <summary>
	/// Dispatches on the trigger tag. The missile, line and effect branches return once handled.
	/// "Missle_Sector" is checked last and is reached when no earlier branch returned.
	/// </summary>
	public void ActorTrigger(UserTriggerEvent triggerEvent)
	{
		if (triggerEvent.tag == "Missle" && this.missleInfo.Length > 0)
		{
			Vector3 startPos;
			Vector3 dir;
			Vector3 endPos = this._posEnd;
			// Starts at the trigger bone, flattened to z 0.
			if (this.autoDirection)
			{
				Transform bone = triggerEvent.boneTransform;
				startPos = bone.position;
				startPos.z = 0f;
				// Both inner branches end up with the same direction toward _posEnd, because
				// endPos already starts as _posEnd.
				if (this.hitDirection == MDSkill.HIT_DIRECTION.hitPoint || (this.hitDirection == MDSkill.HIT_DIRECTION.faceDirection && this.attachActor.IsBigMode()))
				{
					if (this._attackTarget == null)
					{
						dir = this._posEnd - startPos;
						dir.Normalize();
						endPos = this._posEnd;
					}
					else
					{
						dir = endPos - startPos;
						dir.Normalize();
					}
				}
				else if (this.hitDirection == MDSkill.HIT_DIRECTION.drop)
				{
					// Drops straight down, so a start of (3,4) gives an end of (3,0) and a
					// direction of (0,-1).
					endPos = startPos;
					endPos.y = 0f;
					dir = endPos - startPos;
					dir.Normalize();
				}
				else
				{
					// Aims along the move direction, with the end point attackDistance ahead.
					dir = this.attachActor.actorState._moveDirection;
					dir.Normalize();
					endPos = startPos + dir * this.attackDistance;
				}
				// Tilts the path toward a point at the set height. With start (0,5), direction
				// (1,0), distance 10 and height 0, the ground point is (10,0), the direction
				// becomes about (0.894,-0.447), and the end point is about (8.94,0.53).
				if (this.hitGroundHigh != -1f)
				{
					Vector3 groundPoint = startPos + dir * this.attackDistance;
					groundPoint.y = this.hitGroundHigh;
					dir = groundPoint - startPos;
					dir.Normalize();
					endPos = startPos + dir * this.attackDistance;
				}
			}
			else
			{
				// Explicit mode uses the stored points as they are and ignores the bone.
				startPos = this._posStart;
				dir = this._posEnd - this._posStart;
				dir.Normalize();
				endPos = this._posEnd;
			}
			if (this.missleInfo != null && this.missleInfo.Length > 0)
			{
				MDSkill.MissleInfo info = null;
				if (this._missleIndex < this.missleInfo.Length)
				{
					info = this.missleInfo[this._missleIndex];
				}
				else
				{
					info = this.missleInfo[0];
				}
				// A missile is spawned only when the slot names a prefab, but the effect and sound
				// below still play.
				if (!string.IsNullOrEmpty(info.prefabMissleName))
				{
					MDMissle missle = this.CreateMissle(info.prefabMissleName, startPos, endPos, this.attachActor.actorProperty.attackPower, 0f, this.attachActor.actorProperty.faction);
					missle.SetInputType(this.inputType);
					missle.distance = this.attackDistance;
					// Passes the target to both damage objects. SetDamageObject here replaces the
					// skill damage object that CreateMissle set on pooled missiles.
					this.damageObject.target = this._attackTarget;
					if (info.damageObject != null)
					{
						info.damageObject.target = this._attackTarget;
						missle.SetDamageObject(info.damageObject);
					}
				}
				if (info.missleFX != MDFX.FX_TYPE.None)
				{
					// fxDirection is 1 when the actor moves right (positive x) and 0 otherwise.
					int fxDirection = 0;
					if (this.attachActor.actorState._moveDirection.x > 0f)
					{
						fxDirection = 1;
					}
					MDHelper.GetFXManager().ActiveFX(info.missleFX, startPos, fxDirection, string.Empty, this.attachActor.gameObject.layer);
				}
				if (!string.IsNullOrEmpty(this.triggerSound))
				{
					MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
				}
			}
			// Moves to the next slot even when no missile was spawned.
			this._missleIndex++;
			return;
		}
		if (triggerEvent.tag == "Missle_Dir" && this.missleInfo.Length > 0)
		{
			Vector3 endPos = this._posEnd;
			// Prefers the bone named "MisslePrivot" and falls back to the trigger bone. It fires
			// along that bone's world -X for attackDistance and ignores _posEnd and autoDirection.
			Transform privot = this.attachActor.boneAnimation.GetBoneTransform("MisslePrivot");
			if (privot == null)
			{
				privot = triggerEvent.boneTransform;
			}
			Vector3 startPos = privot.position;
			startPos.z = 0f;
			Vector3 dir = privot.TransformDirection(new Vector3(-1f, 0f, 0f));
			dir.Normalize();
			endPos = startPos + dir * this.attackDistance;
			if (this.missleInfo != null && this.missleInfo.Length > 0)
			{
				MDSkill.MissleInfo info = null;
				if (this._missleIndex < this.missleInfo.Length)
				{
					info = this.missleInfo[this._missleIndex];
				}
				else
				{
					info = this.missleInfo[0];
				}
				MDMissle missle = this.CreateMissle(info.prefabMissleName, startPos, endPos, this.attachActor.actorProperty.attackPower, 0f, this.attachActor.actorProperty.faction);
				missle.SetInputType(this.inputType);
				missle.distance = this.attackDistance;
				this.damageObject.target = this._attackTarget;
				if (info.damageObject != null)
				{
					info.damageObject.target = this._attackTarget;
					missle.SetDamageObject(info.damageObject);
				}
				if (info.missleFX != MDFX.FX_TYPE.None)
				{
					int fxDirection = 0;
					if (this.attachActor.actorState._moveDirection.x > 0f)
					{
						fxDirection = 1;
					}
					MDHelper.GetFXManager().ActiveFX(info.missleFX, startPos, fxDirection, string.Empty, this.attachActor.gameObject.layer);
				}
				if (!string.IsNullOrEmpty(this.triggerSound))
				{
					MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
				}
			}
			this._missleIndex++;
			return;
		}
		// Like "Missle_Dir" but always from the trigger bone. The missile is parented to that bone
		// so it follows the animation until "Missle_Line_End".
		if (triggerEvent.tag == "Missle_Line_Start")
		{
			if (this.missleInfo.Length > 0)
			{
				Vector3 endPos = this._posEnd;
				Transform bone = triggerEvent.boneTransform;
				Vector3 startPos = bone.position;
				startPos.z = 0f;
				Vector3 dir = bone.TransformDirection(new Vector3(-1f, 0f, 0f));
				dir.Normalize();
				endPos = startPos + dir * this.attackDistance;
				if (this.missleInfo != null && this.missleInfo.Length > 0)
				{
					MDSkill.MissleInfo info = null;
					if (this._missleIndex < this.missleInfo.Length)
					{
						info = this.missleInfo[this._missleIndex];
					}
					else
					{
						info = this.missleInfo[0];
					}
					MDMissle missle = this.CreateMissle(info.prefabMissleName, startPos, endPos, this.attachActor.actorProperty.attackPower, 0f, this.attachActor.actorProperty.faction);
					missle.SetInputType(this.inputType);
					missle.distance = this.attackDistance;
					this.damageObject.target = this._attackTarget;
					if (info.damageObject != null)
					{
						info.damageObject.target = this._attackTarget;
						missle.SetDamageObject(info.damageObject);
					}
					if (info.missleFX != MDFX.FX_TYPE.None)
					{
						int fxDirection = 0;
						if (this.attachActor.actorState._moveDirection.x > 0f)
						{
							fxDirection = 1;
						}
						MDHelper.GetFXManager().ActiveFX(info.missleFX, startPos, fxDirection, string.Empty, this.attachActor.gameObject.layer);
					}
					if (!string.IsNullOrEmpty(this.triggerSound))
					{
						MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
					}
					missle.transform.parent = bone;
					this._missleLine = missle;
				}
				this._missleIndex++;
				return;
			}
		}
		else
		{
			if (triggerEvent.tag == "Missle_Line_End")
			{
				if (this._missleLine != null)
				{
					// Only hides the missile here; it is not put back in the pool.
					this._missleLine.gameObject.SetActive(false);
					this._missleLine = null;
					return;
				}
			}
			else
			{
				// Spawns no missile. It sets the skill damage object's segment and applies damage
				// at once. The direction comes from MDHelper.GetActorDirection, which replaces
				// attachActor.direction.
				if (triggerEvent.tag == "LineOne")
				{
					Vector3 dir = this.attachActor.direction;
					Transform bone = triggerEvent.boneTransform;
					Vector3 startPos = bone.position;
					startPos.z = 0f;
					dir = MDHelper.GetActorDirection(this.attachActor);
					dir.Normalize();
					// In auto mode the segment runs attackDistance from the bone; otherwise it
					// uses the points given to PlaySkill.
					if (this.autoDirection)
					{
						this.damageObject.posStart = startPos;
						this.damageObject.posEnd = startPos + dir * this.attackDistance;
					}
					else
					{
						this.damageObject.posStart = this._posStart;
						this.damageObject.posEnd = this._posEnd;
					}
					if (this.missleFX != MDFX.FX_TYPE.None)
					{
						int fxDirection = 0;
						if (this.attachActor.actorState._moveDirection.x > 0f)
						{
							fxDirection = 1;
						}
						MDHelper.GetFXManager().ActiveFX(this.missleFX, startPos, fxDirection, string.Empty, this.attachActor.gameObject.layer);
					}
					this.damageObject.Reset();
					this.damageObject.DoDamage();
					if (!string.IsNullOrEmpty(this.triggerSound))
					{
						MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
					}
					return;
				}
				if (triggerEvent.tag == "Point")
				{
					// Damages the target where it stands and then clears it, so a later "Point"
					// trigger does nothing until SetTarget is called again.
					if (this._attackTarget != null)
					{
						this.damageObject.posStart = this._attackTarget.transform.position;
						this.damageObject.posEnd = this._attackTarget.transform.position;
						this.damageObject.MakePointDamage(this._attackTarget);
						this._attackTarget = null;
						return;
					}
				}
				else
				{
					if (triggerEvent.tag == "FX")
					{
						if (this.missleFX != MDFX.FX_TYPE.None)
						{
							Transform bone = triggerEvent.boneTransform;
							int fxDirection = 0;
							if (this.attachActor.actorState._moveDirection.x > 0f)
							{
								fxDirection = 1;
							}
							MDHelper.GetFXManager().ActiveFX(this.missleFX, bone.position, fxDirection, string.Empty, this.attachActor.gameObject.layer);
							return;
						}
					}
					else
					{
						if (triggerEvent.tag == "FX_Attach")
						{
							if (this.missleFX != MDFX.FX_TYPE.None)
							{
								Transform bone = triggerEvent.boneTransform;
								int fxDirection = 0;
								// The z offset of -10 or 10 follows facing; fxDirection stays 0
								// for attached effects.
								Vector3 offset = new Vector3(0f, 0f, -10f);
								if (this.attachActor.actorState._moveDirection.x > 0f)
								{
									offset.z = 10f;
								}
								// The effect is created at the origin and then moved under the
								// bone with identity local rotation.
								MDFX fx = MDHelper.GetFXManager().CreateFX(this.missleFX, Vector3.zero, fxDirection, string.Empty, this.attachActor.gameObject.layer, true);
								if (fx != null)
								{
									fx.AttachToActor(this.attachActor);
									fx.attachType = MDFX.ATTACH_TYPE.Attach_To_Bone;
									fx.transform.parent = bone;
									fx.transform.localRotation = Quaternion.identity;
									fx.transform.localPosition = offset;
									return;
								}
							}
						}
						else
						{
							if (triggerEvent.tag == "sound" && !string.IsNullOrEmpty(this.skillSound))
							{
								MDHelper.GetSoundManager().PlaySound(this.skillSound, false, false, false);
								return;
							}
						}
					}
				}
			}
		}
		// Fires seven missiles in a fan at 15-degree steps about z, from -45 to +45 degrees around
		// the pivot's -X. All seven use the same slot, and the index moves on only once.
		if (triggerEvent.tag == "Missle_Sector" && this.missleInfo.Length > 0)
		{
			Vector3 startPos;
			Vector3 dir;
			Vector3 endPos = this._posEnd;
			Transform privot = this.attachActor.boneAnimation.GetBoneTransform("MisslePrivot");
			if (privot == null)
			{
				privot = triggerEvent.boneTransform;
			}
			startPos = privot.position;
			startPos.z = 0f;
			dir = privot.TransformDirection(new Vector3(-1f, 0f, 0f));
			dir.Normalize();
			endPos = startPos + dir * this.attackDistance;
			if (this.missleInfo != null && this.missleInfo.Length > 0)
			{
				for (int i = 0; i < 7; i++)
				{
					dir = privot.TransformDirection(new Vector3(-1f, 0f, 0f));
					Quaternion rotation = Quaternion.Euler(new Vector3(0f, 0f, 15 * (i - 3)));
					dir = rotation * dir;
					dir.Normalize();
					endPos = startPos + dir * this.attackDistance;
					MDSkill.MissleInfo info = null;
					if (this._missleIndex < this.missleInfo.Length)
					{
						info = this.missleInfo[this._missleIndex];
					}
					else
					{
						info = this.missleInfo[0];
					}
					MDMissle missle = this.CreateMissle(info.prefabMissleName, startPos, endPos, this.attachActor.actorProperty.attackPower, 0f, this.attachActor.actorProperty.faction);
					missle.SetInputType(this.inputType);
					missle.distance = this.attackDistance;
					this.damageObject.target = this._attackTarget;
					if (info.damageObject != null)
					{
						info.damageObject.target = this._attackTarget;
						missle.SetDamageObject(info.damageObject);
					}
					if (info.missleFX != MDFX.FX_TYPE.None)
					{
						int fxDirection = 0;
						if (this.attachActor.actorState._moveDirection.x > 0f)
						{
							fxDirection = 1;
						}
						MDHelper.GetFXManager().ActiveFX(info.missleFX, startPos, fxDirection, string.Empty, this.attachActor.gameObject.layer);
					}
					if (!string.IsNullOrEmpty(this.triggerSound))
					{
						MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
					}
				}
			}
			this._missleIndex++;
		}
	}
	/// <summary>
	/// Reacts only to Enter events on an object named "CollisionObject", whose actor is looked up
	/// two parents above the collider. Only actors of another faction take damage, and the flag
	/// then blocks further hits until the next Update.
	/// </summary>
	public void SwordHit(ColliderTriggerEvent triggerEvent)
	{
		if (this._swordHitted)
		{
			return;
		}
		if (triggerEvent.triggerType == ColliderTriggerEvent.TRIGGER_TYPE.Enter)
		{
			if (triggerEvent.otherCollider.transform.gameObject.name == "CollisionObject")
			{
				MDActor target = triggerEvent.otherCollider.transform.parent.parent.GetComponent<MDActor>();
				if (this.attachActor.actorProperty.faction != target.GetFaction())
				{
					Debug.Log("Sword Hit");
					this.damageObject.MakePointDamage(target);
					if (!string.IsNullOrEmpty(this.triggerSound))
					{
						MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
					}
					if (this.hitFX != MDFX.FX_TYPE.None)
					{
						int fxDirection = 0;
						if (this.attachActor.actorState._moveDirection.x > 0f)
						{
							fxDirection = 1;
						}
						MDHelper.GetFXManager().ActiveFX(this.hitFX, triggerEvent.otherColliderClosestPointToBone, fxDirection, string.Empty, this.attachActor.gameObject.layer);
					}
					this._swordHitted = true;
				}
			}
		}
	}
	/// <summary>
	/// Also reports true during the aim phase, before the animation has started.
	/// </summary>
	public bool IsPlaying()
	{
		bool result = false;
		if (this.autoAimInfo.autoAimTarget && this.autoAimInfo.doAutoAim)
		{
			result = true;
		}
		else
		{
			if (this.attachActor.boneAnimation.IsPlaying(this.animationName))
			{
				result = true;
			}
		}
		return result;
	}
	public void Stop()
	{
		this.attachActor.boneAnimation.Stop(this.animationName);
	}
	/// <summary>
	/// For each slot with a prefab name that loads, builds missleCount inactive copies under this
	/// object and subscribes to their DeadEvent. A slot whose prefab fails to load is skipped.
	/// </summary>
	private void PrepareMisslePool()
	{
		for (int i = 0; i < this.missleInfo.Length; i++)
		{
			MDSkill.MissleInfo info = this.missleInfo[i];
			if (!string.IsNullOrEmpty(info.prefabMissleName))
			{
				GameObject prefab = (GameObject)Resources.Load("Prefabs/" + info.prefabMissleName, typeof(GameObject));
				if (prefab != null)
				{
					for (int j = 0; j < info.missleCount; j++)
					{
						GameObject clone = (GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
						MDMissle missle = clone.GetComponent<MDMissle>();
						missle.missleName = info.prefabMissleName;
						missle.DeadEvent += new MDMissle.DeadDelegate(this.OnMissleDestory);
						missle.gameObject.SetActive(false);
						missle.transform.parent = base.transform;
						this._misslePool.Add(missle);
					}
				}
			}
		}
	}
	/// <summary>
	/// Takes the first pooled missile whose name matches and removes it from the pool. If none is
	/// free, it loads the prefab and hands creation to the missile manager, which skips the setup
	/// below. Only the scale step runs on both paths.
	/// </summary>
	public MDMissle CreateMissle(string missleName, Vector3 position, Vector3 posEnd, float damagePower, float speed, FACTION faction)
	{
		MDMissle missle = null;
		for (int i = 0; i < this._misslePool.Count; i++)
		{
			MDMissle pooled = this._misslePool[i];
			if (pooled.missleName == missleName)
			{
				missle = pooled;
				missle.ResetMissle();
				this._misslePool.RemoveAt(i);
				break;
			}
		}
		if (missle == null)
		{
			GameObject original = (GameObject)Resources.Load("Prefabs/" + missleName, typeof(GameObject));
			missle = MDHelper.GetMissleManager().CreateMissle(original, position, posEnd, damagePower, speed, faction, this);
		}
		else
		{
			// Turns the missile so its local -X points at posEnd.
			Vector3 from = new Vector3(-1f, 0f, 0f);
			Vector3 dir = posEnd - position;
			dir.Normalize();
			Quaternion rotation = Quaternion.FromToRotation(from, dir);
			missle.transform.parent = base.gameObject.transform;
			missle.transform.position = position;
			missle.transform.rotation = rotation;
			missle.posEnd = posEnd;
			// A speed of 0 keeps the missile's own speed, and every call in this class passes 0.
			if (speed != 0f)
			{
				missle.speed = speed;
			}
			missle.SetFaction(faction);
			missle.parentSkill = this;
			missle.SetDamageObject(this.damageObject);
			missle.parentActor = this.attachActor;
			missle.gameObject.SetActive(true);
			missle.enabled = true;
			if (this.attachActor.isPreviewMode())
			{
				MDActorWallControl wallControl = missle.GetComponent<MDActorWallControl>();
				if (wallControl != null)
				{
					wallControl.enabled = false;
				}
			}
			// A hitCountMax of 0 keeps the missile's own limit; reboundCount is replaced only when
			// it is already non-zero.
			if (this.hitCountMax != 0)
			{
				missle.hitCountMax = this.hitCountMax;
				if (missle.reboundCount != 0)
				{
					missle.reboundCount = this.hitCountMax;
				}
			}
			missle.PrepareMissle();
		}
		// Big mode draws missiles at 1.5 times size; otherwise the scale goes back to 1, since
		// pooled missiles are reused.
		if (this.attachActor.actorProperty.bigMode)
		{
			missle.SetMissleScale(1.5f);
		}
		else
		{
			missle.SetMissleScale(1f);
		}
		return missle;
	}
	/// <summary>
	/// Hides the missile and returns it to the pool. The membership check keeps a second dead event
	/// from adding it twice.
	/// </summary>
	private void OnMissleDestory(MDMissle missle)
	{
		bool inPool = false;
		for (int i = 0; i < this._misslePool.Count; i++)
		{
			MDMissle pooled = this._misslePool[i];
			if (pooled == missle)
			{
				inPool = true;
				break;
			}
		}
		missle.gameObject.SetActive(false);
		if (!inPool)
		{
			this._misslePool.Add(missle);
		}
	}
}
