/*
 * Runs one game character that can be synchronised over Photon: its health, energy, facing,
 * faction, HUD bars, hit handling and the death and revive cycle. Public calls such as SetGrade,
 * InitActor, SetTune and ResetActor apply the change locally through their Do* counterpart, then
 * send an RPC to other clients when in a room and owned locally. Hit only queues damage; Update
 * drains the queue through UpdateHit into DoHit, which applies armor, AI overrides and the HUD.
 * DoDead or Leave marks the actor DIE and records _deadTime, and Update later calls DoDeadFinish
 * once deadDuration has elapsed. That call deactivates the object and raises DeadFinishEvent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 角色脚本
/// </summary>
public class MDActor: Photon.MonoBehaviour
{
	/// <summary>
	/// In the shown code, DeadEvent is raised with byWall false from both DoDead and Leave.
	/// </summary>
	public delegate void DeadDelegate(MDActor actor, bool byWall);
	public delegate void DeadFinishDelegate(MDActor actor);
	public delegate void FactionDelegate(MDActor actor);
	/// <summary>
	/// Hit uses the return value as a veto: false drops the hit before it is queued. With several
	/// subscribers, only the last handler's result counts, as with any multicast delegate.
	/// </summary>
	public delegate bool HitDelegate(MDActor actor, float damage, bool realDamage);
	
	public event DeadDelegate DeadEvent;
	public event DeadFinishDelegate DeadFinishEvent;
	public event FactionDelegate FactionEvent;
	public event HitDelegate HitEvent;
	
	public Vector2 bodySize;//身体尺寸
	/// <summary>
	/// GetCollisionPosition adds this to x, or subtracts it, depending on which way the actor
	/// faces.
	/// </summary>
	public float bodyWidth; //世界坐标系中角色前后边缘的宽度
	public float coreHeight;//心脏距离脚的高度
	/// <summary>
	/// Used by GetHeartPosition and GetAimHeartPosition only when there is no actorAI.
	/// </summary>
	public Vector2 corePosition;//core的偏移坐标

	public SmoothMoves.BoneAnimation boneAnimation;//骨骼动画系统
	public MDActorState actorState;//角色状态结构
	public MDActorProperty actorProperty;//角色属性
	public MDActorAI actorAI;//角色AI脚本
	/// <summary>
	/// UpdateHudDirection rotates its original local position with the facing; heroes are skipped.
	/// </summary>
	public Transform targetScore;
	/// <summary>
	/// HUD creation in DoResetActor requires this, and the created HUD follows it; its local offset
	/// rotates with the facing.
	/// </summary>
	public Transform targetHudHealthy;
	public MDSkill[] skills;
	/// <summary>
	/// When set, DoInitActor and GetActorStandY raise the actor by g_airHeight, except for Boss_Paw
	/// and Boss_EVA. DoDead uses it to pick the air coin effect.
	/// </summary>
	public bool onAir = false;
	public float actorShowDepth = 0.0f;
	/// <summary>
	/// Spawned by ActorTrigger when the animation fires a "Born" user trigger; None disables this.
	/// </summary>
	public ACTOR_TYPE bornActorType = ACTOR_TYPE.None;
	public MDTaskManager.TASK_ID attachTask = MDTaskManager.TASK_ID.None;
	
	[System.NonSerialized]
	public Vector3 direction;//当前朝向

    /// <summary>
    /// Receives forwarded collider and user triggers; it is stopped by Stand, SetFaint, DoDead and
    /// Leave.
    /// </summary>
    private MDSkill _currentSkill;
	
	[System.NonSerialized]
	public UISlider healthyHud;
	[System.NonSerialized]
	public UISlider energyHud;
	
	[System.NonSerialized]
	public MDActorHud ActorHud;
	
	

	/// <summary>
	/// When true, DoHit returns before any damage, animation or blood number. This is stricter than
	/// GodMode, which still plays the hit feedback.
	/// </summary>
	private bool invincible = false;
	/// <summary>
	/// Captured once by UpdateActorScale, then rotated by SetDirection to place the animation
	/// object.
	/// </summary>
	private Vector3 _actorOffset;
	private Vector3 _hudOffset;
	private Vector3 _scoreOffect;
	/// <summary>
	/// Remembers the mask tint so that SetAlpha keeps it.
	/// </summary>
	private bool _isPet;	
	private bool _isHero;
	private float _walkDistance;
    private bool _bigMode = false;

	/// <summary>
	/// DoResetActor swaps the plain and Tune variants to match whether a tune is set, e.g. One
	/// becomes OneTune and back. None and TwoBigBoss are never changed.
	/// </summary>
	public enum ACTOR_HUD_TYPE
	{
		None = 0,
		One = 1,
		OneBig = 2,
		OneTune = 3,
		OneTuneBig = 4,
		Two = 5,
		TwoBig = 6,
		TwoTune = 7,
		TwoTuneBig = 8,
		TwoBigBoss = 9,
	}
	
	public ACTOR_HUD_TYPE actorHudType = ACTOR_HUD_TYPE.None;
	[System.NonSerialized]
	public int hitLayer = 0;
	
	//死亡特效
	public MDFX.FX_TYPE fxDead = MDFX.FX_TYPE.None;
	/// <summary>
	/// Seconds of game time between _deadTime and DoDeadFinish.
	/// </summary>
	public float deadDuration = 2.0f;
	private string _standAnimation = "Stand";
	private string _deadAnimation = "Dead";
	private string _walkAnimation = "Walk";
	private string _reviveAnimation = "Revive";
	private MDFX _fxDeadObject = null;
	/// <summary>
	/// -1 means no death is pending; Update compares it with exact equality, so only the exact
	/// sentinel disables the timer.
	/// </summary>
	private float _deadTime = -1.0f;
	
	/// <summary>
	/// Static, so the height is shared by every actor.
	/// </summary>
	public static float g_airHeight = 8.0f;

	/// <summary>
	/// Zero means the original scale and offsets have not been captured yet.
	/// </summary>
	private Vector3 _scaleOriginal = Vector3.zero;

	public MDSkill CurrentSkill
	{
		get
		{
			return _currentSkill;
		}
		set
		{
			_currentSkill = value;
		}
	}
	//受击记录
	[System.NonSerialized]
	public List<MDActor> lstPetActors = new List<MDActor>();
	[System.NonSerialized]
	public MDActor petActorParent = null;
	
	/// <summary>
	/// One queued hit. The bonus percent is taken from the caster when queued, not when applied.
	/// </summary>
	private struct HitRecordInfo
	{
		public int damageID;
		public float damage;
		public float hitAddPercent;
		public bool realDamage;
		public bool playHitblood;
		public GameObject collisionObject;
	};
	
	/// <summary>
	/// Hits waiting for the next UpdateHit; it is cleared there every frame.
	/// </summary>
	private List<HitRecordInfo> _hitRecordInfos = new List<HitRecordInfo>();

	//设定梯度
	public void SetGrade(int grade)
	{
		// Applies locally first, then forwards the grade to other clients only when owned in a
		// room.
		DoSetGrade(grade);
		if( MDHelper.IsInPhotonRoom() && photonView.isMine )
		{
			PhotonNetwork.RPC(photonView, "OnNetworkSetGrade", PhotonTargets.Others, new object[]{grade});
		}
	}
	
	public void DoSetGrade(int grade)
	{
		// Re-grading refills health to the new maximum and empties energy. armorHeroAttack is not
		// refreshed here, unlike in Awake.
		actorProperty.SetGrade(grade);

		actorState._healthLeft	= actorProperty.maxHealth;
		actorState._moveSpeed = actorProperty.moveSpeed;
		actorState.armor		= actorProperty.armor;
		actorState._energy		= 0;

		UpdateHud();
	}

	void Awake()
	{
		// If the shared HUD or prefab roots are missing, nothing below runs, including the trigger
		// registration.
		if( HUDRoot.go == null || MDActorPrefabProp.go == null )
		{
			Debug.Log("Actor Start Error!");
			return;
		}

		//设置actor缩放
		UpdateActorScale();

		actorState._healthLeft	= actorProperty.maxHealth;
		actorState._moveSpeed	= actorProperty.moveSpeed;
		actorState.armor		= actorProperty.armor;
		actorState.armorHeroAttack		= actorProperty.armorHeroAttack;
		actorState._energy		= 0;
		
		//注册Trigger回调
		boneAnimation.RegisterColliderTriggerDelegate(this.SwordHit);
		// Routes the skeleton's collider and user triggers to this actor, which forwards them to
		// the current skill.
		boneAnimation.RegisterUserTriggerDelegate(this.ActorTrigger);

		actorState.State = ACTOR_STATE.STAND;
		// Cached once; IsHero never rechecks the component.
		_isHero = (GetComponent<MDHero>() != null);

	}

	void Start()
	{
		// ResetActor also sends OnNetworkResetActor when owned in a room.
		ResetActor();
	}

	public void InitActor(Vector3 pos, FACTION faction, bool godMode)
	{
		DoInitActor(pos, faction, godMode);
		if( MDHelper.IsInPhotonRoom() && photonView.isMine )
		{
			PhotonNetwork.RPC(photonView, "OnNetworkInitActor", PhotonTargets.Others, new object[]{pos, (int)faction, godMode});
		}
	}

	public void DoInitActor(Vector3 position, FACTION faction, bool godMode)
	{
		_walkDistance = 0.0f;
		base.transform.position  = position;
		// SetFaction returns early when the faction already matches, so the direction and layers
		// then keep whatever they held.
		SetFaction(faction);

		if( onAir == true && 
		   actorProperty.actorType != ACTOR_TYPE.Boss_Paw && 
		   actorProperty.actorType != ACTOR_TYPE.Boss_EVA )
		{
			// The lift is added after positioning, so the given position is the ground point.
			base.transform.position  += new Vector3(0, g_airHeight, 0);
		}

		if( actorAI != null )
		{
			actorAI.InitActorAI();
			//添加无敌buff
			if( godMode == true )
			{
				MDBuff buff = MDHelper.GetBuffManager().godModeBuff.CloneBuff();
				actorAI.AddBuff(buff);
			}
		}
		
		MDHero hero = GetComponent<MDHero>();
		if( hero != null )
		{
			hero.InitHero();
		}

		MDHelper.GetActorInfoManager().AddActor(this);

		// In a room, actors not on the local player's side get the mask tint. For example, player
		// 1 sees RED plain and BLACK tinted, and the other client sees the reverse.
		if( MDHelper.IsInPhotonRoom() )
		{
			//网络模式下显示不同颜色
			if( (faction == FACTION.RED && MDHelper.GetNetworkManager().IsPlayer1()) ||
			   (faction == FACTION.BLACK && !MDHelper.GetNetworkManager().IsPlayer1()) )
			{
				SetPet(false);
			}
			else
			{
				SetPet(true);
			}
		}
		else
		{
			SetPet(false);
		}
	}

	void OnDestroy()
	{
		// Unregisters from every manager that may hold a reference, so none keeps pointing at a
		// destroyed actor.
		MDHelper.GetScoreHudManager()	.DetachActor(this);
		MDHelper.GetFXManager()			.DetachActor(this);
		MDHelper.GetMissleManager()		.RemoveActorMissle(this);
		MDHelper.GetTalkManager()		.ClearActor(this);
		MDHelper.GetActorInfoManager()	.RemoveActor(this);
		MDHelper.GetDeadObjectManager()	.RemoveObject(this.gameObject);

		// The HUD is destroyed only when a health anchor exists, matching the condition under
		// which DoResetActor creates it.
		if( targetHudHealthy != null )
		{
			if( ActorHud != null )
			{
				GameObject.Destroy(ActorHud.gameObject);
				healthyHud = null;
				energyHud = null;
				ActorHud = null;
			}
		}
	}

	void Update()
	{
		// Queued hits are applied before the death timer is checked in the same frame.
		UpdateHit();
		if( _deadTime != -1.0f && actorState.State == ACTOR_STATE.DIE )
		{
			// Example: _deadTime 10 and deadDuration 2 finish on the first frame where timeGame is
			// at least 12.
			if( _deadTime + deadDuration <= MDGameManager.timeGame )
			{
				DoDeadFinish();
			}
		}
		else if( actorState.State == ACTOR_STATE.REVIVE )
		{
			// Revive ends when its animation stops playing, which returns the actor to STAND.
			if( !boneAnimation.IsPlaying(_reviveAnimation) )
			{
				Stand();
			}
		}
	}
	
	//设定朝向
	public void SetDirection(Vector3 dir)
	{
		direction = dir;
		actorState._moveDirection = dir;
		// The art faces -x, so the rotation maps -x onto the requested direction. The offset is
		// rotated with it, but its z is restored so depth layering is unchanged.
		Vector3 from = new Vector3(-1, 0, 0);
		Quaternion q = Quaternion.FromToRotation(from, direction);
		Vector3 pos = _actorOffset;
		float z = pos.z;
		pos = q * pos;
		pos.z = z;
		boneAnimation.gameObject.transform.rotation = q;
		boneAnimation.gameObject.transform.localPosition = pos;

		UpdateHudDirection();
	}

	private void UpdateHudDirection()
	{
		Vector3 from = new Vector3(-1, 0, 0);
		Quaternion q = Quaternion.FromToRotation(from, direction);

		// Heroes keep their HUD and score anchors unrotated.
		if( !IsHero() )
		{
			float scale = GetActorBigBossScale();

			if( targetHudHealthy != null )
			{
				// Offsets grow by 1.5 in big mode to stay clear of the enlarged body.
				targetHudHealthy.localPosition = q * _hudOffset * scale;
			}
			if( targetScore != null )
			{
				targetScore.transform.localPosition = q * _scoreOffect * scale;
			}
		}

	}
	
	//站立
	public void Stand(bool bStopAll = false)
	{
		// Does nothing when already standing, so repeated calls do not restart the animation or
		// stop a skill.
		if( actorState.State != ACTOR_STATE.STAND )
		{
			if( bStopAll )
			{
				// StopAll cuts every clip at once instead of blending from the current one.
				boneAnimation.Play(_standAnimation, PlayMode.StopAll);
			}
			else
			{
				boneAnimation.CrossFade(_standAnimation);
			}
			actorState.State = ACTOR_STATE.STAND;


			if( CurrentSkill != null )
			{
				CurrentSkill.Stop();
				CurrentSkill = null;
			}
		}
	}
	
	//行走
	public void Walk()
	{
		if( actorState.State != ACTOR_STATE.WAlK )
		{
			boneAnimation.Stop();
			// Walk speed follows the global game time scale and is set before the crossfade
			// starts.
			boneAnimation[_walkAnimation].speed = 1.0f * MDGameManager.gameManager.gameTimeScale;
			boneAnimation.CrossFade(_walkAnimation);
			actorState.State = ACTOR_STATE.WAlK;
		}
	}
	
	//发呆
	public void SetFaint()
	{
		if( actorState.State != ACTOR_STATE.FAINT )
		{
			// Faint reuses the stand clip but keeps a separate state, so a later Stand call still
			// runs.
			boneAnimation.CrossFade(_standAnimation);
			actorState.State = ACTOR_STATE.FAINT;

			if( CurrentSkill != null )
			{
				CurrentSkill.Stop();
				CurrentSkill = null;
			}
		}
	}
	
	//被击
	public void Hit(int damageID, float damage, bool realDamage, bool playHitblood, GameObject collisionObject, MDActor caster)
	{
		bool hit = true;
		if (HitEvent != null)
		{
			hit = HitEvent(this, damage, realDamage);
		}
		if (hit == false)
		{
			return;
		}
		// Ignores a second hit with the same damageID within the same frame only. The queue is
		// cleared every Update, so the same ID in a later frame applies again.
		foreach( HitRecordInfo hitRecord in _hitRecordInfos )
		{
			if( hitRecord.damageID == damageID )
			{
				return;
			}
		}
	
		HitRecordInfo newHitRecordInfo;
		newHitRecordInfo = new HitRecordInfo();
		newHitRecordInfo.damageID		= damageID;
		newHitRecordInfo.damage			= damage;
		newHitRecordInfo.hitAddPercent	= MDHelper.GetActorHitAdd(this, caster);
		newHitRecordInfo.realDamage		= realDamage;
		newHitRecordInfo.playHitblood	= playHitblood;
		newHitRecordInfo.collisionObject= collisionObject;
		_hitRecordInfos.Add(newHitRecordInfo);
	}

	//离开
	public void Leave()
	{
		actorState.State = ACTOR_STATE.DIE;
		
		MDHelper.GetBuffManager().DestoryActorBuff(this);
		if( actorAI != null )
		{
			actorAI.DoEndAI();
		}
		EnableCollision(false);
		if( ActorHud != null )
		{
			ActorHud.gameObject.SetActive(false);
		}
		if( _currentSkill != null )
		{
			_currentSkill.Stop();
		}

		_deadTime = MDGameManager.timeGame;

		MDHelper.GetDeadObjectManager().AddObject(this.gameObject);
		if (DeadEvent != null)
		{
			DeadEvent(this, false);
		}
		NotifyPetDie();
	}
	
	//死亡
	public void DoDead()
	{
		actorState.State = ACTOR_STATE.DIE;

		// Falls back to the stand clip when no death clip exists.
		if( boneAnimation.animation.GetClip(_deadAnimation) != null )
		{
			boneAnimation.CrossFade(_deadAnimation);
		}
		else
		{
			boneAnimation.CrossFade(_standAnimation);
		}
		
		MDHelper.GetBuffManager().DestoryActorBuff(this);
		if( actorAI != null )
		{
			actorAI.DoEndAI();
		}
		
		EnableCollision(false);
		if( ActorHud != null )
		{
			ActorHud.gameObject.SetActive(false);
		}
		if( _currentSkill != null )
		{
			_currentSkill.Stop();
		}

		Vector3 pos = base.transform.position;
		// Effects are placed at z -2, and the death effect is raised by 0.5.
		pos.z = -2.0f;
		if( fxDead != MDFX.FX_TYPE.None )
		{
			pos.y += 0.5f;
			_fxDeadObject = MDHelper.GetFXManager().CreateFX(fxDead, pos, 0, string.Empty, this.gameObject.layer, true);
		}

		// Coins drop at ground height, and only for BLACK actors that are not boxes.
		pos.y = 0.0f;
		if( actorProperty.faction == FACTION.BLACK && actorProperty.actorType != ACTOR_TYPE.Box )
		{
			if( onAir )
			{
				MDHelper.GetFXManager().ActiveFX(MDFX.FX_TYPE.Coin_Air, pos, 0, string.Empty, this.gameObject.layer);
			}
			else
			{
				MDHelper.GetFXManager().ActiveFX(MDFX.FX_TYPE.Coin, pos, 0, string.Empty, this.gameObject.layer);
			}
		}

		// Starts the timer that Update checks against deadDuration.
		_deadTime = MDGameManager.timeGame;
		MDHelper.GetDeadObjectManager().AddObject(this.gameObject);
		if (DeadEvent != null)
		{
			DeadEvent(this, false);
		}
		NotifyPetDie();
		Debug.Log("OnDeadStart: " + _deadTime.ToString());
	}

	public void NotifyPetDie()
	{
		// SetHealthy only sets each pet's health to zero and does not remove it from this list, so
		// iterating is fine; the list is emptied afterwards.
		for( int i=lstPetActors.Count-1; i>=0; i-- )
		{
			MDActor actor = lstPetActors[i];
			actor.SetHealthy(0.0f);
		}
		lstPetActors.Clear();
		if( petActorParent != null )
		{
			// The owner removes this actor from its own pet list.
			petActorParent.OnPetDie(this);
		}
	}
	
	/// <summary>
	/// Called from the "Dead" user trigger; it only logs.
	/// </summary>
	public void OnDeadFinish()
	{
		Debug.Log("OnDeadFinish: " + MDHelper.GetGameTime().ToString());
	}
	
	public void DoDeadFinish()
	{
		if( _fxDeadObject != null )
		{
			MDHelper.GetFXManager().KillFX(_fxDeadObject);
			_fxDeadObject = null;
		}
		MDHelper.GetDeadObjectManager().RemoveObject(this.gameObject);
		// The object is deactivated, not destroyed; DeadFinishEvent listeners decide what happens
		// next.
		gameObject.SetActive(false);

		if (DeadFinishEvent != null)
		{
			DeadFinishEvent(this);
		}
		else
		{
			Debug.LogWarning("DeadFinishEvent == null");
		}
	}

	public void SetDead()
	{
		// Only the owner kills the actor and forwards the death. Heroes ignore this, so KillWall
		// and wall hits never kill a hero through this path.
		if( photonView.isMine && !IsHero() )
		{
			DoDead();
			PhotonNetwork.RPC(photonView, "OnNetworkDead", PhotonTargets.Others, new object[]{0});
		}
	}
	
	//重置能量
	public void ResetEnergy()
	{
		actorState._energy = 0;
		UpdateEnergyHud();
	}

	//更新血条
	public void UpdateHud()
	{
		if( healthyHud == null )
		{
			return;
		}
		
		// Example: 50/200 gives 0.25, 0/200 gives 0.001 and 250/200 clamps to 1. Negative values
		// are not clamped.
		float f1 = actorState._healthLeft / actorProperty.maxHealth;
		if( f1 == 0.0f)
		{
			f1 = 0.001f;
		}
		else if (f1 > 1.0f)
		{
			f1 = 1.0f;
		}
		healthyHud.sliderValue = f1;
	}
	
	//更新能量
	public void UpdateEnergyHud()
	{
		if( energyHud != null )
		{
			// Same clamping as the health bar, using energy over maxEnergy.
			float f1 = actorState._energy / actorProperty.maxEnergy;
			if( f1 == 0.0f)
			{
				f1 = 0.001f;
			}
			else if (f1 > 1.0f)
			{
				f1 = 1.0f;
			}
			energyHud.sliderValue = f1;
		}
	}
	
	//剑击
	public void SwordHit(SmoothMoves.ColliderTriggerEvent triggerEvent)
	{
		if( _currentSkill != null )
		{
			_currentSkill.SwordHit(triggerEvent);
		}
	}
	
	//获得阵营信息
	public FACTION GetFaction()
	{
		return actorProperty.faction;
	}
	
	//设置阵营
	public void SetFaction(FACTION faction)
	{
		// Re-setting the same faction is a no-op and raises no FactionEvent.
		if( actorProperty.faction == faction )
		{
			return;
		}
		
		//卸载碰撞体
		Transform actorTransform = base.gameObject.transform.FindChild("Actor");
		// Moves any CollisionObject sitting directly under the root into "Actor", so the loops
		// below find every collider. Iterating backwards keeps indices valid while children leave.
		for( int i=base.transform.childCount-1; i>=0; i-- )
		{
			Transform theChild = base.transform.GetChild(i);
			if( theChild.gameObject.name == "CollisionObject" )
			{
				theChild.parent = actorTransform;
			}
		}
		
		actorProperty.faction = faction;
		if( faction == FACTION.BLACK )
		{
			// BLACK faces -x, puts its colliders on the black body layer with z flattened to 0,
			// and targets the red layer.
			SetDirection( new Vector3(-1.0f, 0, 0) );
			for( int i=0; i<actorTransform.childCount; i++ )
			{
				Transform theChild = actorTransform.GetChild(i);
				if( theChild.gameObject.name == "CollisionObject" )
				{
					theChild.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Black;
					theChild.gameObject.transform.position = new Vector3(theChild.gameObject.transform.position.x,
					                                                    theChild.gameObject.transform.position.y,
					                                                    0.0f);
				}
			}
			actorTransform.gameObject.layer = 12;
			this.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Black;
			hitLayer = (int)OBJECT_LAYER.Collider_Body_Red;
		}
		else
		{
			// Every non-BLACK faction faces +x and mirrors the BLACK setup.
			SetDirection( new Vector3(1.0f, 0, 0) );
			for( int i=0; i<actorTransform.childCount; i++ )
			{
				Transform theChild = actorTransform.GetChild(i);
				if( theChild.gameObject.name == "CollisionObject" )
				{
					theChild.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Red;
					theChild.gameObject.transform.position = new Vector3(theChild.gameObject.transform.position.x,
					                                                     theChild.gameObject.transform.position.y,
					                                                     0.0f);
				}
			}
			actorTransform.gameObject.layer = 12;
			this.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Red;
			hitLayer = (int)OBJECT_LAYER.Collider_Body_Black;
		}

		if (FactionEvent != null)
		{
			FactionEvent(this);
		}
	}

	public void ActorTrigger(SmoothMoves.UserTriggerEvent triggerEvent)
	{
		if( _currentSkill != null )
		{
			_currentSkill.ActorTrigger(triggerEvent);
		}
		// The spawned actor takes this actor's position, movement direction and faction.
		if( triggerEvent.tag == "Born" )
		{
			if( bornActorType != ACTOR_TYPE.None )
			{
				MDHelper.GetActorInfoManager().CreateActor(bornActorType, base.transform.position, actorState._moveDirection, GetFaction(), false);
			}
		}
		else if( triggerEvent.tag == "Dead" )
		{
			OnDeadFinish();
		}
	}
	
	//开关碰撞
	public void EnableCollision(bool b)
	{
		Transform actorTransform = base.gameObject.transform.FindChild("Actor");
		// Only children of "Actor" named CollisionObject are toggled.
		for( int i=0; i<actorTransform.childCount; i++ )
		{
			Transform theChild = actorTransform.GetChild(i);
			if( theChild.gameObject.name == "CollisionObject" )
			{
				theChild.gameObject.SetActive(b);
			}
		}
	}
	
	//执行被击
	protected void DoHit(float damage, bool realDamage, bool playHitBlood, GameObject collisionObject)
	{
		// Dead actors, actors in the NONE state (e.g. during reset) and invincible actors take
		// nothing.
		if( MDHelper.GetDeadObjectManager().IsDeadObject(this.gameObject) )
		{
			return;
		}

		if( actorState.State == ACTOR_STATE.NONE )
		{
			return;
		}
		
		if( invincible )
		{
			return;
		}
	
		int nDamage = 0;
		if (!realDamage)
		{
			// Armor divides damage: 100 damage against armor 25 gives 100/1.25 = 80. Real damage
			// uses armorHeroAttack instead.
			nDamage = Mathf.RoundToInt(damage / (1 + actorState.armor/ 100.0f));
	    }
	    else
	    {
			nDamage = Mathf.RoundToInt(damage / (1 + actorState.armorHeroAttack/ 100.0f));
		}
		// Results that round to zero, e.g. 0.4, are dropped entirely.
		if( nDamage == 0 )
		{
			return;
		}
		
		//骨头伤害检查
		bool bushitbyboneattack = false;
		if( actorAI != null )		
		{
			// A nonzero AI result replaces the damage and skips the health loss and hit animation
			// below; the blood number then shows the AI's value.
			int result = (int)actorAI.OnDoHit(nDamage, collisionObject);
			if (result != 0)
			{
				nDamage = result;
				bushitbyboneattack = true;
			}
		}
		if( !bushitbyboneattack )
		{
			// GodMode blocks the health loss but still plays the hit animation and shows the
			// number.
			if( actorState.StateEX != ACTOR_STATE_EX.GodMode )
			{
				actorState._healthLeft -= nDamage;
				if( actorState._healthLeft < 0 )
				{
					actorState._healthLeft = 0;
				}
			}

			if( boneAnimation.animation.GetClip("Hit") != null )
			{
				boneAnimation.CrossFade("Hit");
			}
			UpdateHud();
		}
		if( IsHero() && MDHelper.IsMobilePlatform() )
		{
			// Vibration runs only for heroes on mobile and only when the stored preference is on.
			bool vibrate = PreviewLabs.PlayerPrefs.GetBool("vibrate");
			if(vibrate)

			{
				Debug.Log("vibrate");
				Handheld.Vibrate();
			}
		}

		if( playHitBlood )
		{
			// Only the owning side, or an actor without a photonView, shows the number. It is
			// forwarded only in a room. This keeps each hit from being shown twice in a networked match.
			if( photonView == null || photonView.isMine )
			{
				DoPlayBlood(nDamage);
				if( photonView != null && MDHelper.IsInPhotonRoom() )
				{
					PhotonNetwork.RPC(photonView, "OnNetworkPlayBlood", PhotonTargets.Others, new object[]{nDamage});
				}
			}
		}

		return;
	}
	
	public void DoPlayBlood(int v)
	{
		// Damage shows red on BLACK actors and pale yellow on RED ones, as a negative value.
		Color c = new Color(1.0f, 0.0f, 0.0f, 0.8f);
		if( actorProperty.faction == FACTION.RED )
		{
			c = new Color(1.0f, 1.0f, 0.5f, 0.8f);
		}
		MDHelper.GetScoreHudManager().AddScoreText(0-v, c, 0.0f, false, this, 1.0f);
	}
	
	public void UpdateHit()
	{
		if( _hitRecordInfos.Count > 0 )
		{
			foreach( HitRecordInfo hitRecord in _hitRecordInfos )
			{
				// Example: 100 damage with a 0.2 bonus becomes 120 before armor.
				float damage = hitRecord.damage * (1.0f + hitRecord.hitAddPercent);
				DoHit(damage, hitRecord.realDamage, hitRecord.playHitblood, hitRecord.collisionObject);
			}
			_hitRecordInfos.Clear();
		}
	}

	//加血
	public void AddHealthy(float h)
	{
		// Only the owner, or an actor without a photonView, changes health; others wait for synced
		// state.
		if( photonView != null && photonView.isMine == false )
		{
			return;
		}
		
		// Example: 12.6 rounds to +13, and health 95 of 100 then clamps to 100. The text still
		// shows the requested +13.
		int nChange = Mathf.RoundToInt(h);
		if( nChange == 0 )
		{
			return;
		}
		actorState._healthLeft += nChange;
		if( actorState._healthLeft < 0 )
		{
			actorState._healthLeft = 0;
		}
		if( actorState._healthLeft > actorProperty.maxHealth )
		{
			actorState._healthLeft = actorProperty.maxHealth;
		}

		string str;
		Color c = new Color(1.0f, 0.0f, 0.0f, 0.8f);
		if( nChange > 0 )
		{
			c = new Color(0.0f, 1.0f, 0.5f, 0.8f);
			str = "+" + nChange.ToString();
		}
		else
		{
			c = new Color(1.0f, 0.0f, 0.5f, 0.8f);
			str = nChange.ToString();
		}
		
		MDHelper.GetScoreHudManager().AddScoreText(str, c, 0.0f, false, this, 1.0f);
		UpdateHud();
	}

	public void AddEnergy(float h)
	{
		// Unlike AddHealthy, this requires a photonView.
		if( !photonView.isMine )
		{
			return;
		}

		int nChange = Mathf.RoundToInt(h);
		if( nChange == 0 )
		{
			return;
		}
		
		actorState._energy += nChange;
		if( actorState._energy < 0 )
		{
			actorState._energy = 0;
		}
		if( actorState._energy > actorProperty.maxEnergy )
		{
			actorState._energy = actorProperty.maxEnergy;
		}

		UpdateEnergyHud();
	}

	//添加Buff
	public void AddBuff(MDBuff buff)
	{
		if( actorAI != null )
		{
			actorAI.AddBuff(buff);
		}
	}

	//碰触KillWall死亡
	void OnTriggerEnter(Collider other)
	{
		if( other.gameObject.name == "KillWall" )
		{
			SetDead();
		}
	}
	
	//撞墙死亡
	void DestoryByWall()
	{
		SetDead();
	}

	//初始化渲染Z坐标
	void InitDepth()
	{
		//抬高的Z坐标
		Vector3 offsetZ = new Vector3(0.0f, 0.0f, this.actorShowDepth);
		Transform actorTransform = base.gameObject.transform.FindChild("Actor");
		actorTransform.transform.position += offsetZ;
		for( int i=0; i<actorTransform.childCount; i++ )
		{
			Transform theChild = actorTransform.GetChild(i);
			if( theChild.gameObject.name == "CollisionObject" )
			{
				//碰撞体保持原始Z坐标
				theChild.gameObject.transform.position -= offsetZ;
			}
		}
	}
	
	//得到碰撞位置
	public Vector3 GetCollisionPosition()
	{
		Vector3 pos = this.transform.position;
		// Returns the front edge: the position offset by bodyWidth toward the facing.
		if( this.direction.x > 0 )
		{
			pos.x += this.bodyWidth;
		}
		else
		{
			pos.x -= this.bodyWidth;
		}
		
		return pos;
	}

	public void SetOppositeFaction(bool b)
	{
	}

	//添加宠物
	public void AddPetActor(MDActor	actor)
	{
		// Duplicates are not checked, so adding the same pet twice lists it twice.
		lstPetActors.Add(actor);
		actor.petActorParent = this;
	}

	//删除宠物
	public void RemovePetActor(MDActor actor)
	{
		// The break right after Remove prevents the enumeration from continuing over a modified
		// list. Only the first match is removed.
		foreach( MDActor petActor in lstPetActors )
		{
			if( petActor == actor )
			{
				actor.petActorParent = null;
				lstPetActors.Remove(petActor);
				break;
			}
		}
	}

	//是主角吗
	public bool IsHero()
	{
		return _isHero;
	}

	public MDSkill GetSkill(string skillName)
	{
		MDSkill ret = null;
		// Returns the first skill with the exact name, or null.
		foreach( MDSkill theSkill in skills )
		{
			if( theSkill.skillName == skillName )
			{
				ret = theSkill;
				break;
			}
		}
		return ret;
	}

	public void SetHealthy(float f)
	{
		// Skips near-equal values so the HUD is not refreshed needlessly; the value is not
		// clamped.
		if( Mathf.Approximately(actorState._healthLeft, f) == false )
		{
			actorState._healthLeft = f;
			UpdateHud();
		}
	}

	public void SetEnergy(float f)
	{
		if( Mathf.Approximately(actorState._energy, f) == false )
		{
			actorState._energy = f;
			UpdateEnergyHud();
		}
	}

	public void SetPower(float power)
	{
		// Damage objects recompute from the new attack power. Missile damage objects are visited
		// only for skills that have their own damage object.
		actorProperty.attackPower = power;
		
		//skills
		foreach( MDSkill skillObj in this.skills )
		{
			if( skillObj != null && skillObj.damageObject != null )
			{
				skillObj.damageObject.ResetPower();
				
				if( skillObj.missleInfo != null && skillObj.missleInfo.Length > 0 )
				{
					foreach( MDSkill.MissleInfo mi in skillObj.missleInfo )
					{
						if( mi.damageObject != null )
						{
							mi.damageObject.ResetPower();
						}
					}
				}
			}
		}
	}

	public void SetStandAnimation(string str)
	{
		_standAnimation = str;
	}

	public void SetDeadAnimation(string str)
	{
		_deadAnimation = str;
	}

	public void SetWalkAnimation(string str)
	{
		_walkAnimation = str;
	}

	public void SetInvincible(bool b)
	{
		invincible = b;
	}

	public Vector3 GetActorCenterPosition()
	{
		return boneAnimation.transform.position;
	}

	public void SetTune(TUNE_TYPE type)
	{
		DoSetTune(type);
		if( MDHelper.IsInPhotonRoom() && photonView.isMine )
		{
			PhotonNetwork.RPC(photonView, "OnNetworkSetTune", PhotonTargets.Others, new object[]{(int)type});
		}
	}

	public void DoSetTune(TUNE_TYPE type)
	{
		actorProperty.SetTune(type);
		// Any real tune re-applies the grade, which refills health and empties energy, before the
		// reset.
		if( type != TUNE_TYPE.None )
		{
			if( targetHudHealthy != null )
			{
				MDTuneManager.tagTuneInfo tuneInfo = MDHelper.GetTuneManager().GetTuneInfo(type);
			}

			DoSetGrade(actorProperty.grade);
		}
		// ResetActor also sends its own RPC when owned in a room, in addition to the tune RPC.
		ResetActor();
	}

	public bool isPreviewMode()
	{
		bool bRet = false;
		MDActorPreviewControl previewControl = GetComponent<MDActorPreviewControl>();
		if( previewControl != null && previewControl.enabled == true )
		{
			bRet = true;
		}
		
		return bRet;
	}

	//GodMode
	public void SetGodMode(bool b)
	{
		// Turning GodMode off clears only GodMode and leaves any other extended state alone.
		if( b == true )
		{
			actorState.StateEX = ACTOR_STATE_EX.GodMode;
		}
		else
		{
			if( actorState.StateEX == ACTOR_STATE_EX.GodMode )
			{
				actorState.StateEX = ACTOR_STATE_EX.NONE;
			}
		}
	}

	public void SetAlpha(float a)
	{
		Color c = Color.white;
		if( _isPet )
		{
			c = MDHelper.g_clrActorMask;
		}

		c.a = a;
		boneAnimation.SetMeshColor(c);
	}
	
	public void ShowHud(bool b)
	{
		// Setting the type to None also stops the next DoResetActor from recreating or
		// reactivating the HUD.
		actorHudType = ACTOR_HUD_TYPE.None;
		if( ActorHud != null )
		{
			ActorHud.gameObject.SetActive(b);
		}
	}

	public Vector3 GetHeartPosition()
	{
		// The AI's heart position takes precedence, otherwise corePosition offsets the root; z is
		// always zeroed.
		Vector3 heart = this.gameObject.transform.position;
		if( actorAI != null )
		{
			heart = actorAI.GetHeartPosition();
		}
		else
		{
			heart.y += corePosition.y;
			heart.x += corePosition.x;
		}
		heart.z = 0.0f;

		return heart;
	}
	
	public Vector3 GetAimHeartPosition()
	{
		Vector3 heart = this.gameObject.transform.position;
		if( actorAI != null )
		{
			heart = actorAI.GetAimHeartPosition();
		}
		else
		{
			heart.y += corePosition.y;
			heart.x += corePosition.x;
		}
		heart.z = 0.0f;

		return heart;
	}

	//重置Actor
	public void ResetActor()
	{
		DoResetActor();
		if( photonView != null && photonView.isMine && MDHelper.IsInPhotonRoom() )
		{
			PhotonNetwork.RPC(photonView, "OnNetworkResetActor", PhotonTargets.Others, new object[]{0});
		}
	}

	public void DoResetActor()
	{
		//不同的hud
		if( actorProperty.tuneType != TUNE_TYPE.None )
		{
			if( actorHudType == ACTOR_HUD_TYPE.One )
			{
				 actorHudType = ACTOR_HUD_TYPE.OneTune;
			}
			if( actorHudType == ACTOR_HUD_TYPE.Two )
			{
				 actorHudType = ACTOR_HUD_TYPE.TwoTune;
			}
			if( actorHudType == ACTOR_HUD_TYPE.TwoBig )
			{
				 actorHudType = ACTOR_HUD_TYPE.TwoTuneBig;
			}
			if( actorHudType == ACTOR_HUD_TYPE.OneBig )
			{
				 actorHudType = ACTOR_HUD_TYPE.OneTuneBig;
			}
		}
		else
		{
			if( actorHudType == ACTOR_HUD_TYPE.OneTune )
			{
				 actorHudType = ACTOR_HUD_TYPE.One;
			}
			if( actorHudType == ACTOR_HUD_TYPE.TwoTune )
			{
				 actorHudType = ACTOR_HUD_TYPE.Two;
			}
			if( actorHudType == ACTOR_HUD_TYPE.TwoTuneBig )
			{
				 actorHudType = ACTOR_HUD_TYPE.TwoBig;
			}
			if( actorHudType == ACTOR_HUD_TYPE.OneTuneBig )
			{
				 actorHudType = ACTOR_HUD_TYPE.OneBig;
			}
		}

		if( targetHudHealthy != null && actorHudType != ACTOR_HUD_TYPE.None )
		{
			// A HUD of the wrong type is destroyed and rebuilt from the prefab, attached so it
			// follows targetHudHealthy.
			if( ActorHud != null && ActorHud.hudType != actorHudType )
			{
				GameObject.DestroyObject(ActorHud.gameObject);
				ActorHud = null;
			}
			
			if( ActorHud == null )
			{
				GameObject hud = MDActorPrefabProp.go.CreateActorHud(actorHudType);
				if( hud != null )
				{
					ActorHud = hud.GetComponent<MDActorHud>();
					UIFollowTarget follower = hud.AddComponent<UIFollowTarget>();
					follower.target = targetHudHealthy;
				}
			}
			
			if( ActorHud != null )
			{
				if( ActorHud.sliderHealthy != null )
				{
					healthyHud = ActorHud.sliderHealthy;
				}
				if( ActorHud.sliderEnergy != null )
				{
					energyHud = ActorHud.sliderEnergy;
				}

				ActorHud.gameObject.SetActive(true);
			}
		}

		if( ActorHud != null && actorProperty.tuneType != TUNE_TYPE.None )
		{
			MDTuneManager.tagTuneInfo tuneInfo = MDHelper.GetTuneManager().GetTuneInfo(actorProperty.tuneType);
			if( tuneInfo != null )
			{
				// Shows the tune icon when tune info exists for the actor's tune.
				ActorHud.spriteTune.spriteName			= tuneInfo.icon;
				ActorHud.spriteTune.gameObject.SetActive(true);
			}
		}

		UpdateHud();
		UpdateEnergyHud();
		// Removes any death effect left from a previous death.
		if( this._fxDeadObject != null )
		{
			MDHelper.GetFXManager().KillFX(this._fxDeadObject);
			this._fxDeadObject = null;
		}

		_deadTime = -1.0f;
		_walkDistance = 0.0f;

		// Forcing NONE first makes Stand's state check pass, so the stand animation and skill stop
		// always run during a reset.
		actorState.State = ACTOR_STATE.NONE;
		Stand();
		EnableCollision(true);
	}

	public bool IsDead()
	{
		return (actorState.State == ACTOR_STATE.DIE);
	}

	public float GetDeadTime()
	{
		return _deadTime;
	}

	public void SetPet(bool b)
	{
		Color c = Color.white;
		if( b )
		{
			c= MDHelper.g_clrActorMask;
		}
		_isPet = b;
		boneAnimation.SetMeshColor(c);
	}

	public void OnPetDie(MDActor actor)
	{
		RemovePetActor(actor);
	}

	public bool CanHitActorCollision(MDActor caster, GameObject collisionObject)
	{
		bool ret = true;
		if( actorAI != null )
		{
			ret = actorAI.CanHitActorCollision(caster, collisionObject);
		}
		return ret;
	}

	public bool IsLighting()
	{
		bool ret = false;
		if( actorAI != null )
		{
			ret = actorAI.IsLighting();
		}
		return ret;
	}

	public bool IsNormalCollision(GameObject collisionObject)
	{
		bool ret = true;
		if( actorAI != null )
		{
			ret = actorAI.IsNormalCollision(collisionObject);
		}
		return ret;
	}

	public float GetWalkDistance()
	{
		return _walkDistance;
	}
	public void AddWalkDistance(float d)
	{
		_walkDistance += d;
	}

	public void SetReviveAnimation(string str)
	{
		_reviveAnimation = str;
	}

	public void Reborn()
	{
		// Leaves the dead list and re-registers before the reset, so DoHit no longer treats the
		// actor as dead.
		MDHelper.GetDeadObjectManager().RemoveObject(this.gameObject);
		MDHelper.GetActorInfoManager().RebornActor(this);
		boneAnimation.Stop(_deadAnimation);
		ResetActor();
		if( actorAI != null )
		{
			// Reborn actors with AI get a fresh copy of the god-mode buff.
			MDBuff buff = MDHelper.GetBuffManager().godModeBuff.CloneBuff();
			actorAI.AddBuff(buff);
		}

		// DoResetActor does not restore health, so it is refilled here.
		actorState._healthLeft = actorProperty.maxHealth;
		actorState._energy = 0;

		boneAnimation.Stop();
		boneAnimation[_reviveAnimation].speed = 1.0f * MDGameManager.gameManager.gameTimeScale;
		boneAnimation.Play(_reviveAnimation);
		// Update returns the actor to STAND once this revive clip stops playing.
		actorState.State = ACTOR_STATE.REVIVE;

		UpdateHud();
		UpdateEnergyHud();
	}

	private void UpdateActorScale()
	{
		// Runs once; later calls keep the first captured scale and offsets, so big mode always
		// scales from the original size.
		if( _scaleOriginal == Vector3.zero )
		{
			_scaleOriginal = boneAnimation.transform.localScale;
			_actorOffset = boneAnimation.transform.localPosition;
			if( targetHudHealthy != null )
			{
				_hudOffset =  targetHudHealthy.localPosition;
			}
			
			if( targetScore != null )
			{
				_scoreOffect = targetScore.localPosition;
			}
		}
	}

	public void SetBigMode(bool b)
	{
        // Example: original scale (2,2,1) with no bigModeScale becomes (3,3,1). z is forced to 1,
        // and turning big mode off restores the original scale.
        if (actorProperty.bigMode != b)
        {
	        actorProperty.bigMode = b;
			UpdateActorScale();
	
			Vector3 newScale = _scaleOriginal;
			if( b == true )
			{
				if( actorProperty.bigModeScale != 0 )
				{
					newScale = _scaleOriginal * actorProperty.bigModeScale;
				}
				else
				{
					newScale = _scaleOriginal * 1.5f;
				}
				newScale.z = 1.0f;
			}
	        boneAnimation.transform.localScale = newScale;
			UpdateHudDirection();
        }
	}

	public float GetActorBigBossScale()
	{
		// Returns 1.5 in big mode, whatever bigModeScale holds, and 1 otherwise.
		float scale = 1.0f;
		if( actorProperty.bigMode == true )
		{
			scale = 1.5f;
		}

		return scale;
	}

	public bool IsBigMode()
	{
		return actorProperty.bigMode;
	}

	public float GetActorStandY()
	{
		// Ground actors stand at 0 and air actors at g_airHeight, with the same boss exceptions as
		// DoInitActor.
		float ret = 0;
		//AIR
		if( onAir &&
		    actorProperty.actorType != ACTOR_TYPE.Boss_Paw && 
		    actorProperty.actorType != ACTOR_TYPE.Boss_EVA)
		{
			ret += g_airHeight;
		}

		return ret;
	}
}
