using System;
using System.Collections.Generic;
using SmoothMoves;
using UnityEngine;

public class MDSkill : MonoBehaviour
{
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
	[Serializable]
	public class MissleInfo
	{
		public string prefabMissleName;
		public MDFX.FX_TYPE missleFX;
		public MDDamage damageObject;
		public int missleCount;
	}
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
	private Vector3 _posStart;
	private Vector3 _posEnd;
	public MDDamage damageObject;
	[NonSerialized]
	public MDActor attachActor;
	private List<MDMissle> _misslePool = new List<MDMissle>();
	private List<MDMissle> _misslePlaying = new List<MDMissle>();
	public MDSkill.SKILL_TRIGGER skillTriggerType;
	private bool _swordHitted;
	private bool autoDirection;
	private MDActor _attackTarget;
	private MDSkill.INPUT_TYPE inputType;
	public float playSpeed = 1f;
	private int _missleIndex;
	private MDMissle _missleLine;
	public float hitGroundHigh = -1f;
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
		this.damageObject.PrepareDamageInfo(this);
	}
	private void Update()
	{
		// The flag is cleared every frame, so a sword can hit at most one actor per frame, but it
		// can hit again on later frames.
		this._swordHitted = false;
		this.UpdateAutoAim();
	}
	private void UpdateAutoAim()
	{
		if (this.autoAimInfo.autoAimTarget && this.autoAimInfo.doAutoAim)
		{
			Vector3 from = this.autoAimInfo.bonePrivotTransform.transform.position;
			from.z = 0f;
			this.autoAimInfo.vecTarget.z = 0f;
			Vector3 normalized = this.autoAimInfo.vecTarget - from;
			normalized.Normalize();
			// Bones and missiles point along local -X, so the rotation maps -X onto the aim
			// direction. Every shooting path here uses the same axis.
			Vector3 vector = new Vector3(-1f, 0f, 0f);
			Quaternion quaternion = Quaternion.FromToRotation(vector, normalized);
			// Because the blend factor is deltaTimeGame, the bone closes about that fraction of
			// the remaining angle each frame, so it approaches the aim rather than snapping to it.
			this.autoAimInfo.bonePrivotTransform.transform.localRotation = Quaternion.Lerp(this.autoAimInfo.bonePrivotTransform.transform.localRotation, quaternion, 1f * MDGameManager.deltaTimeGame);
			Vector3 lhs = this.autoAimInfo.bonePrivotTransform.transform.TransformDirection(vector);
			// Once the bone is within 1 degree of the aim, aiming stops and the animation starts.
			// Until then IsPlaying stays true and DoSkill is not called.
			if (Mathf.Abs(Vector3.Angle(lhs, normalized)) < 1f)
			{
				this.autoAimInfo.doAutoAim = false;
				this.DoSkill();
			}
		}
	}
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
	/// Restores the energy percent to 1 on the skill's damage object and on each MissleInfo damage
	/// object at the start of every use.
	/// </summary>
	private void ResetDamageObject()
	{
		if (this.damageObject != null)
		{
			this.damageObject.SetAddEnergyPercent(1f);
		}
		MDSkill.MissleInfo[] array = this.missleInfo;
		for (int i = 0; i < array.Length; i++)
		{
			MDSkill.MissleInfo missleInfo = array[i];
			if (missleInfo.damageObject != null)
			{
				missleInfo.damageObject.SetAddEnergyPercent(1f);
			}
		}
	}
	public void PlaySkill()
	{
		this._posStart.Set(0f, 0f, 0f);
		this.autoDirection = true;
		// When the skill auto-aims, the animation is held back until UpdateAutoAim lines up the
		// bone. With no target it fires at once without aiming.
		if (this.autoAimInfo.autoAimTarget && this._attackTarget != null)
		{
			this.autoAimInfo.vecTarget = this._attackTarget.GetHeartPosition();
			this.autoAimInfo.doAutoAim = true;
		}
		else
		{
			this.DoSkill();
		}
		// These run after DoSkill, which only starts the animation. They still run before any
		// animation event can fire a missile.
		this._missleIndex = 0;
		this.ResetDamageObject();
	}
	/// <summary>
	/// Fires along a fixed path from posStart to posEnd, not from the bone, when the events read
	/// _posStart.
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
				// With no target, the aim falls back to the given end point.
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
		// The speed is set on the clip before each play, so a changed playSpeed takes effect on
		// the next use.
		this.attachActor.boneAnimation[this.animationName].speed = 1f * this.playSpeed;
		this.attachActor.boneAnimation.Play(this.animationName);
	}
	public void ActorTrigger(UserTriggerEvent triggerEvent)
	{
		if (triggerEvent.tag == "Missle" && this.missleInfo.Length > 0)
		{
			Vector3 vector;
			Vector3 normalized;
			Vector3 vector2 = this._posEnd;
			if (this.autoDirection)
			{
				Transform boneTransform = triggerEvent.boneTransform;
				vector = boneTransform.position;
				vector.z = 0f;
				// In big mode the face direction is treated like hitPoint and aims at _posEnd.
				// With no target, _posEnd is whatever the last SetTarget or PlaySkill left there.
				if (this.hitDirection == MDSkill.HIT_DIRECTION.hitPoint || (this.hitDirection == MDSkill.HIT_DIRECTION.faceDirection && this.attachActor.IsBigMode()))
				{
					if (this._attackTarget == null)
					{
						normalized = this._posEnd - vector;
						normalized.Normalize();
						vector2 = this._posEnd;
					}
					else
					{
						normalized = vector2 - vector;
						normalized.Normalize();
					}
				}
				else if (this.hitDirection == MDSkill.HIT_DIRECTION.drop)
				{
					// A drop aims straight down to y = 0. If the bone is already at y = 0 the
					// direction is a zero vector, and Normalize leaves it at zero.
					vector2 = vector;
					vector2.y = 0f;
					normalized = vector2 - vector;
					normalized.Normalize();
				}
				else
				{
					normalized = this.attachActor.actorState._moveDirection;
					normalized.Normalize();
					vector2 = vector + normalized * this.attackDistance;
				}
				// A value of -1 turns this off. Otherwise the aim is bent so that the point
				// attackDistance ahead lands at height hitGroundHigh, and the end point is moved
				// back onto that bent ray at full attackDistance.
				if (this.hitGroundHigh != -1f)
				{
					Vector3 vector3 = vector + normalized * this.attackDistance;
					vector3.y = this.hitGroundHigh;
					normalized = vector3 - vector;
					normalized.Normalize();
					vector2 = vector + normalized * this.attackDistance;
				}
			}
			else
			{
				vector = this._posStart;
				normalized = this._posEnd - this._posStart;
				normalized.Normalize();
				vector2 = this._posEnd;
			}
			if (this.missleInfo != null && this.missleInfo.Length > 0)
			{
				MDSkill.MissleInfo missleInfo = null;
				// Once every entry has been used, further events fall back to entry 0 instead of
				// wrapping round or stopping; PlaySkill resets the index to 0.
				if (this._missleIndex < this.missleInfo.Length)
				{
					missleInfo = this.missleInfo[this._missleIndex];
				}
				else
				{
					missleInfo = this.missleInfo[0];
				}
				if (!string.IsNullOrEmpty(missleInfo.prefabMissleName))
				{
					MDMissle mDMissle = this.CreateMissle(missleInfo.prefabMissleName, vector, vector2, this.attachActor.actorProperty.attackPower, 0f, this.attachActor.actorProperty.faction);
					mDMissle.SetInputType(this.inputType);
					mDMissle.distance = this.attackDistance;
					this.damageObject.target = this._attackTarget;
					if (missleInfo.damageObject != null)
					{
						missleInfo.damageObject.target = this._attackTarget;
						mDMissle.SetDamageObject(missleInfo.damageObject);
					}
				}
				if (missleInfo.missleFX != MDFX.FX_TYPE.None)
				{
					int direction = 0;
					if (this.attachActor.actorState._moveDirection.x > 0f)
					{
						direction = 1;
					}
					MDHelper.GetFXManager().ActiveFX(missleInfo.missleFX, vector, direction, string.Empty, this.attachActor.gameObject.layer);
				}
				if (!string.IsNullOrEmpty(this.triggerSound))
				{
					MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
				}
			}
			this._missleIndex++;
			return;
		}
		if (triggerEvent.tag == "Missle_Dir" && this.missleInfo.Length > 0)
		{
			Vector3 vector4 = this._posEnd;
			Transform transform = this.attachActor.boneAnimation.GetBoneTransform("MisslePrivot");
			if (transform == null)
			{
				transform = triggerEvent.boneTransform;
			}
			Vector3 position = transform.position;
			position.z = 0f;
			Vector3 vector5 = transform.TransformDirection(new Vector3(-1f, 0f, 0f));
			vector5.Normalize();
			vector4 = position + vector5 * this.attackDistance;
			if (this.missleInfo != null && this.missleInfo.Length > 0)
			{
				MDSkill.MissleInfo missleInfo2 = null;
				if (this._missleIndex < this.missleInfo.Length)
				{
					missleInfo2 = this.missleInfo[this._missleIndex];
				}
				else
				{
					missleInfo2 = this.missleInfo[0];
				}
				MDMissle mDMissle2 = this.CreateMissle(missleInfo2.prefabMissleName, position, vector4, this.attachActor.actorProperty.attackPower, 0f, this.attachActor.actorProperty.faction);
				mDMissle2.SetInputType(this.inputType);
				mDMissle2.distance = this.attackDistance;
				this.damageObject.target = this._attackTarget;
				if (missleInfo2.damageObject != null)
				{
					missleInfo2.damageObject.target = this._attackTarget;
					mDMissle2.SetDamageObject(missleInfo2.damageObject);
				}
				if (missleInfo2.missleFX != MDFX.FX_TYPE.None)
				{
					int direction2 = 0;
					if (this.attachActor.actorState._moveDirection.x > 0f)
					{
						direction2 = 1;
					}
					MDHelper.GetFXManager().ActiveFX(missleInfo2.missleFX, position, direction2, string.Empty, this.attachActor.gameObject.layer);
				}
				if (!string.IsNullOrEmpty(this.triggerSound))
				{
					MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
				}
			}
			this._missleIndex++;
			return;
		}
		if (triggerEvent.tag == "Missle_Line_Start")
		{
			if (this.missleInfo.Length > 0)
			{
				Vector3 vector6 = this._posEnd;
				Transform boneTransform2 = triggerEvent.boneTransform;
				Vector3 position2 = boneTransform2.position;
				position2.z = 0f;
				Vector3 vector7 = boneTransform2.TransformDirection(new Vector3(-1f, 0f, 0f));
				vector7.Normalize();
				vector6 = position2 + vector7 * this.attackDistance;
				if (this.missleInfo != null && this.missleInfo.Length > 0)
				{
					MDSkill.MissleInfo missleInfo3 = null;
					if (this._missleIndex < this.missleInfo.Length)
					{
						missleInfo3 = this.missleInfo[this._missleIndex];
					}
					else
					{
						missleInfo3 = this.missleInfo[0];
					}
					MDMissle mDMissle3 = this.CreateMissle(missleInfo3.prefabMissleName, position2, vector6, this.attachActor.actorProperty.attackPower, 0f, this.attachActor.actorProperty.faction);
					mDMissle3.SetInputType(this.inputType);
					mDMissle3.distance = this.attackDistance;
					this.damageObject.target = this._attackTarget;
					if (missleInfo3.damageObject != null)
					{
						missleInfo3.damageObject.target = this._attackTarget;
						mDMissle3.SetDamageObject(missleInfo3.damageObject);
					}
					if (missleInfo3.missleFX != MDFX.FX_TYPE.None)
					{
						int direction3 = 0;
						if (this.attachActor.actorState._moveDirection.x > 0f)
						{
							direction3 = 1;
						}
						MDHelper.GetFXManager().ActiveFX(missleInfo3.missleFX, position2, direction3, string.Empty, this.attachActor.gameObject.layer);
					}
					if (!string.IsNullOrEmpty(this.triggerSound))
					{
						MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
					}
					// The beam is parented to the bone so it follows the animation until
					// Missle_Line_End hides it. Only the last beam started is tracked.
					mDMissle3.transform.parent = boneTransform2;
					this._missleLine = mDMissle3;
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
					// The beam is hidden directly and not passed through OnMissleDestory, so it is
					// not put back in the pool here.
					this._missleLine.gameObject.SetActive(false);
					this._missleLine = null;
					return;
				}
			}
			else
			{
				if (triggerEvent.tag == "LineOne")
				{
					Vector3 direction4 = this.attachActor.direction;
					Transform boneTransform3 = triggerEvent.boneTransform;
					Vector3 position3 = boneTransform3.position;
					position3.z = 0f;
					direction4 = MDHelper.GetActorDirection(this.attachActor);
					direction4.Normalize();
					if (this.autoDirection)
					{
						this.damageObject.posStart = position3;
						this.damageObject.posEnd = position3 + direction4 * this.attackDistance;
					}
					else
					{
						this.damageObject.posStart = this._posStart;
						this.damageObject.posEnd = this._posEnd;
					}
					if (this.missleFX != MDFX.FX_TYPE.None)
					{
						int direction5 = 0;
						if (this.attachActor.actorState._moveDirection.x > 0f)
						{
							direction5 = 1;
						}
						MDHelper.GetFXManager().ActiveFX(this.missleFX, position3, direction5, string.Empty, this.attachActor.gameObject.layer);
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
					if (this._attackTarget != null)
					{
						this.damageObject.posStart = this._attackTarget.transform.position;
						this.damageObject.posEnd = this._attackTarget.transform.position;
						this.damageObject.MakePointDamage(this._attackTarget);
						// The target is cleared after one point hit, so a second Point event in
						// the same animation does nothing until SetTarget is called again.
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
							Transform boneTransform5 = triggerEvent.boneTransform;
							int direction6 = 0;
							if (this.attachActor.actorState._moveDirection.x > 0f)
							{
								direction6 = 1;
							}
							MDHelper.GetFXManager().ActiveFX(this.missleFX, boneTransform5.position, direction6, string.Empty, this.attachActor.gameObject.layer);
							return;
						}
					}
					else
					{
						if (triggerEvent.tag == "FX_Attach")
						{
							if (this.missleFX != MDFX.FX_TYPE.None)
							{
								Transform boneTransform6 = triggerEvent.boneTransform;
								int direction7 = 0;
								// The z offset places the attached effect in front of or behind
								// the bone depending on facing. The direction argument stays 0
								// here.
								Vector3 vector8 = new Vector3(0f, 0f, -10f);
								if (this.attachActor.actorState._moveDirection.x > 0f)
								{
									vector8.z = 10f;
								}
								MDFX mDFX = MDHelper.GetFXManager().CreateFX(this.missleFX, Vector3.zero, direction7, string.Empty, this.attachActor.gameObject.layer, true);
								if (mDFX != null)
								{
									mDFX.AttachToActor(this.attachActor);
									mDFX.attachType = MDFX.ATTACH_TYPE.Attach_To_Bone;
									mDFX.transform.parent = boneTransform6;
									mDFX.transform.localRotation = Quaternion.identity;
									mDFX.transform.localPosition = vector8;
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
		// This is reached only when no branch above returned. Tags that matched above but whose
		// condition failed also fall through to here.
		if (triggerEvent.tag == "Missle_Sector" && this.missleInfo.Length > 0)
		{
			Vector3 vector9;
			Vector3 vector10;
			Vector3 vector11 = this._posEnd;
			Transform transform2 = this.attachActor.boneAnimation.GetBoneTransform("MisslePrivot");
			if (transform2 == null)
			{
				transform2 = triggerEvent.boneTransform;
			}
			vector9 = transform2.position;
			vector9.z = 0f;
			vector10 = transform2.TransformDirection(new Vector3(-1f, 0f, 0f));
			vector10.Normalize();
			vector11 = vector9 + vector10 * this.attackDistance;
			if (this.missleInfo != null && this.missleInfo.Length > 0)
			{
				for (int i = 0; i < 7; i++)
				{
					vector10 = transform2.TransformDirection(new Vector3(-1f, 0f, 0f));
					// The fan is seven shots at -45, -30, -15, 0, 15, 30 and 45 degrees around the
					// bone's -X axis; for example i = 0 gives 15 * (0 - 3) = -45.
					Quaternion rotation = Quaternion.Euler(new Vector3(0f, 0f, (float)(15 * (i - 3))));
					vector10 = rotation * vector10;
					vector10.Normalize();
					vector11 = vector9 + vector10 * this.attackDistance;
					MDSkill.MissleInfo missleInfo4 = null;
					if (this._missleIndex < this.missleInfo.Length)
					{
						missleInfo4 = this.missleInfo[this._missleIndex];
					}
					else
					{
						missleInfo4 = this.missleInfo[0];
					}
					MDMissle mDMissle4 = this.CreateMissle(missleInfo4.prefabMissleName, vector9, vector11, this.attachActor.actorProperty.attackPower, 0f, this.attachActor.actorProperty.faction);
					mDMissle4.SetInputType(this.inputType);
					mDMissle4.distance = this.attackDistance;
					this.damageObject.target = this._attackTarget;
					if (missleInfo4.damageObject != null)
					{
						missleInfo4.damageObject.target = this._attackTarget;
						mDMissle4.SetDamageObject(missleInfo4.damageObject);
					}
					if (missleInfo4.missleFX != MDFX.FX_TYPE.None)
					{
						int direction8 = 0;
						if (this.attachActor.actorState._moveDirection.x > 0f)
						{
							direction8 = 1;
						}
						MDHelper.GetFXManager().ActiveFX(missleInfo4.missleFX, vector9, direction8, string.Empty, this.attachActor.gameObject.layer);
					}
					if (!string.IsNullOrEmpty(this.triggerSound))
					{
						MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
					}
				}
			}
			// The index advances once per fan event, not once per shot, so all seven shots of one
			// fan use the same MissleInfo entry.
			this._missleIndex++;
		}
	}
	public void SwordHit(ColliderTriggerEvent triggerEvent)
	{
		if (this._swordHitted)
		{
			return;
		}
		// Only Enter events count. The hit collider must be named CollisionObject and sit two
		// levels below the MDActor.
		if (triggerEvent.triggerType == ColliderTriggerEvent.TRIGGER_TYPE.Enter)
		{
			if (triggerEvent.otherCollider.transform.gameObject.name == "CollisionObject")
			{
				MDActor component = triggerEvent.otherCollider.transform.parent.parent.GetComponent<MDActor>();
				// Actors of the same faction are ignored and do not use up this frame's hit.
				if (this.attachActor.actorProperty.faction != component.GetFaction())
				{
					Debug.Log("Sword Hit");
					this.damageObject.MakePointDamage(component);
					if (!string.IsNullOrEmpty(this.triggerSound))
					{
						MDHelper.GetSoundManager().PlaySound(this.triggerSound, false, false, false);
					}
					if (this.hitFX != MDFX.FX_TYPE.None)
					{
						int direction = 0;
						if (this.attachActor.actorState._moveDirection.x > 0f)
						{
							direction = 1;
						}
						MDHelper.GetFXManager().ActiveFX(this.hitFX, triggerEvent.otherColliderClosestPointToBone, direction, string.Empty, this.attachActor.gameObject.layer);
					}
					this._swordHitted = true;
				}
			}
		}
	}
	public bool IsPlaying()
	{
		bool result = false;
		// An auto-aim that is still turning counts as playing, even though the animation has not
		// started yet.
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
	private void PrepareMisslePool()
	{
		MDSkill.MissleInfo[] array = this.missleInfo;
		for (int i = 0; i < array.Length; i++)
		{
			MDSkill.MissleInfo missleInfo = array[i];
			if (!string.IsNullOrEmpty(missleInfo.prefabMissleName))
			{
				// Pre-instantiates missleCount inactive copies per prefab under this skill. A
				// prefab that is not found is skipped silently.
				GameObject gameObject = (GameObject)Resources.Load("Prefabs/" + missleInfo.prefabMissleName, typeof(GameObject));
				if (gameObject != null)
				{
					for (int j = 0; j < missleInfo.missleCount; j++)
					{
						GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(gameObject, Vector3.zero, Quaternion.identity);
						MDMissle component = gameObject2.GetComponent<MDMissle>();
						component.missleName = missleInfo.prefabMissleName;
						// Each pooled missile calls back here when it dies, so that it is
						// deactivated and returned to the pool.
						component.DeadEvent += new MDMissle.DeadDelegate(this.OnMissleDestory);
						component.gameObject.SetActive(false);
						component.transform.parent = base.transform;
						this._misslePool.Add(component);
					}
				}
			}
		}
	}
	/// <summary>
	/// Takes the first idle pooled missile with a matching name. When none is left, the missile
	/// manager builds a new one from the prefab instead, and the pooled setup below is skipped for
	/// it.
	/// </summary>
	public MDMissle CreateMissle(string missleName, Vector3 position, Vector3 posEnd, float damagePower, float speed, FACTION faction)
	{
		MDMissle mDMissle = null;
		for (int i = 0; i < this._misslePool.Count; i++)
		{
			MDMissle mDMissle2 = this._misslePool[i];
			if (mDMissle2.missleName == missleName)
			{
				mDMissle = mDMissle2;
				// Removing it from the pool marks it as in use until OnMissleDestory adds it back.
				mDMissle.ResetMissle();
				this._misslePool.RemoveAt(i);
				break;
			}
		}
		if (mDMissle == null)
		{
			GameObject original = (GameObject)Resources.Load("Prefabs/" + missleName, typeof(GameObject));
			mDMissle = MDHelper.GetMissleManager().CreateMissle(original, position, posEnd, damagePower, speed, faction, this);
		}
		else
		{
			Vector3 from = new Vector3(-1f, 0f, 0f);
			Vector3 normalized = posEnd - position;
			normalized.Normalize();
			Quaternion rotation = Quaternion.FromToRotation(from, normalized);
			mDMissle.transform.parent = base.gameObject.transform;
			mDMissle.transform.position = position;
			mDMissle.transform.rotation = rotation;
			mDMissle.posEnd = posEnd;
			// A speed of 0 keeps the prefab's own speed; every caller in this class passes 0.
			if (speed != 0f)
			{
				mDMissle.speed = speed;
			}
			mDMissle.SetFaction(faction);
			mDMissle.parentSkill = this;
			// This sets the skill's damage object by default. Callers replace it with the
			// MissleInfo damage object when one is set.
			mDMissle.SetDamageObject(this.damageObject);
			mDMissle.parentActor = this.attachActor;
			mDMissle.gameObject.SetActive(true);
			mDMissle.enabled = true;
			if (this.attachActor.isPreviewMode())
			{
				MDActorWallControl component = mDMissle.GetComponent<MDActorWallControl>();
				if (component != null)
				{
					component.enabled = false;
				}
			}
			// A hitCountMax of 0 leaves the prefab's values. The rebound count is overridden only
			// for missiles that rebound at all.
			if (this.hitCountMax != 0)
			{
				mDMissle.hitCountMax = this.hitCountMax;
				if (mDMissle.reboundCount != 0)
				{
					mDMissle.reboundCount = this.hitCountMax;
				}
			}
			mDMissle.PrepareMissle();
		}
		// The scale is set on every path, including reused and newly built missiles, so a big-mode
		// scale does not carry over to the next use.
		if (this.attachActor.actorProperty.bigMode)
		{
			mDMissle.SetMissleScale(1.5f);
		}
		else
		{
			mDMissle.SetMissleScale(1f);
		}
		return mDMissle;
	}
	private void OnMissleDestory(MDMissle missle)
	{
		// The check prevents duplicates, so a missile that reports its death twice is still only
		// in the pool once.
		bool flag = false;
		for (int i = 0; i < this._misslePool.Count; i++)
		{
			MDMissle mDMissle = this._misslePool[i];
			if (mDMissle == missle)
			{
				flag = true;
				break;
			}
		}
		missle.gameObject.SetActive(false);
		if (!flag)
		{
			this._misslePool.Add(missle);
		}
	}
}
