/*
 * Drives one combat actor's per-frame AI: it picks opponents, chooses and casts skills, walks,
 * stands, plays idle animations, runs timed buffs and triggers talk lines. Update ticks buffs on
 * every client, but only the Photon owner runs the decision path: UpdateSkill either continues a
 * running attack or stand/walk transition, or calls CheckAndSkill, which calls CheckTarget and
 * then StartSkill, UpdateStand or UpdateMove. Stand, walk and skill changes go to other clients by
 * RPC, and DoSkill(string, MDActor, Vector3) replays a skill on the receiving side. Timers such as
 * _standTime, _idleTime, _attackTime and _talkTime are all compared against
 * MDGameManager.timeGame, so they advance only with game time.
 */
using UnityEngine;
using System.Collections.Generic;
using SmoothMoves;

public class MDActorAI : Photon.MonoBehaviour
{
	protected static float g_checkTargetHight = 0.3f;	//高度小於這個值才算有檢查到目標
	
	public float attackDistance;
	public float idleRateMin;									//　撥放idle間隔最小時間
	public float idleRateMax;									//　撥放idle間隔最大時間
	public string[] idle;									//　待機動畫
	public float standToMoveTime;							//　站著到撥放走動的時間
	public float standToAttackTime;							//　站著到撥放攻擊的時間
	public string readyToWalkAnimation;						//　準備行走撥放動畫
	public SKILL_CAST_TARGET castTargetType;				//　attack to target type	
	public float talkRate;									//	talk 觸發率
	public float talkIntervel;								//	talk 間隔時間
	public List<tagTalkInfo> talkInfomations;				//	Talk 資訊

	public AnimationCurve walkSpeedCurve;	//actor的走路速度
	
	protected RaycastHit _hit;
	protected GameObject _targetObject;							//	要攻擊之目標
	protected GameObject _nearestObject;						//	最近的敵人物件
	protected GameObject _nearestTargetObject;					//	攻擊範例內最近的敵人物件
	
	/// <summary>
	/// _idleTime, _standTime and _attackTime hold game-time stamps, and _idleRate holds a random
	/// interval between idle animations.
	/// </summary>
	protected float _stateTime;
	protected float _idleTime;
	protected float _attackTime;
	protected float _idleRate;
	/// <summary>
	/// DoStand sets this. UpdateMove waits standToMoveTime past it, and time-triggered skills wait
	/// standToAttackTime past it.
	/// </summary>
	protected float _standTime;
	protected MDActor _attachActor;
	protected float _talkTime;
	
	protected float _walkLength;			//　走路動畫的長度
	/// <summary>
	/// Position within one walk cycle, kept in [0, _walkLength) by UpdateMove. It picks the point
	/// on walkSpeedCurve, and it is reset to zero each time walking starts.
	/// </summary>
	protected float _walkTimeDelta;	//　走路動畫時間
	protected float _checkSkillTime;	//	checkskill間隔時間
	protected Vector3 _targetHitPosition = new Vector3(0,0,0); //　欲攻擊的位置
	protected float _detectHigh = 1f;		//　可偵測高度
	
	protected List<MDBuff> _lstBuff = new List<MDBuff>();
	
	/// <summary>
	/// While true and the actor is not attacking or dead, Update only drives the actor toward
	/// standing and skips targeting, skills and talk.
	/// </summary>
	protected bool _EndIdle;
	
	/// <summary>
	/// When set, CheckAndSkill makes the actor stand in every case where it would otherwise walk.
	/// </summary>
	public bool disableMove;	//　不移動
	
	private Vector3 posTest = new Vector3(0,0,0);
	
	protected void Awake()
	{
		// Randomizes the first idle interval, so actors spawned together do not start idling in
		// step.
		_idleRate = Random.Range(idleRateMin, idleRateMax);
		if(null == _attachActor)
		{
			_attachActor = gameObject.GetComponent<MDActor>();
		}
	}
	
	// Use this for initialization
	protected void Start ()
	{
		// Without a "Walk" clip, _walkLength stays 0, and UpdateMove then ignores walkSpeedCurve
		// and moves at the flat moveSpeed.
		if(_attachActor.boneAnimation.animation.GetClip("Walk") != null)
		{
			_walkLength = _attachActor.boneAnimation["Walk"].length;
		}
	}
	
	// Update is called once per frame
	protected void Update ()
	{
		if (MDGameManager.gameManager.gamePause)
		{
			return;
		}
		
		if(null == _attachActor)
		{
			return;
		}
		
		//有buff的話, 计算每个buff的效果,
		UpdateBuff();
		
		// Everything below is owner-only decision making; other clients follow through the RPC
		// handlers.
		if(!photonView.isMine)
		{
			return;
		}
		
		//如果設定結束Idle, 則跑在這裡
		if(_EndIdle
		   &&  _attachActor.actorState.State != ACTOR_STATE.ATTACK
		   &&  _attachActor.actorState.State != ACTOR_STATE.DIE)
		{
			UpdateStand();
			return;
		}
	
		//死亡或昏倒時不處理技能與狀態
		if (_attachActor.actorState.State != ACTOR_STATE.DIE
			&& _attachActor.actorState.State != ACTOR_STATE.FAINT)
		{
			//有技能, 有smooth版本 , 無技能 , 無smooth版本
			if (_attachActor.skills.Length > 0)
			{
				// CheckAndSkill returns true when it starts a skill or takes a movement step.
				// CheckState, with its idle animation, runs only when neither happened.
				if (UpdateSkill() == false)
				{
					//沒有攻擊到任何人回到站立
					CheckState();
				}
			}
			else
			{
				CheckState();
			}
		}
		
		//Talk
		UpdateTalk ();
	}
	
	///<summary>
	/// 結束AI時要呼叫的函式
	///</summary>
	public virtual void DoEndAI ()
	{
		// Ends buffs from newest to oldest, then empties the list so none of them are ticked
		// again.
		for(int i=_lstBuff.Count-1;i>=0;--i)
		{
			MDBuff buff = _lstBuff[i];
			buff.EndBuff();
		}
		_lstBuff.Clear();
	}
	
	/// <summary>
	/// 檢查是否有要攻擊的目標, 遠程|被打的人
	/// </summary>
	protected virtual bool CheckTargetNew ()
	{
		// Picks the front opponent suited to this actor's attack type. Facing it leads to the same
		// target and nearest-target fields as CheckTarget, and facing away falls back to a full
		// CheckTarget scan. With no suitable front actor, it only looks for a blocker within 2
		// units on the same air or ground layer.
		bool isFoundTarget = false;
		_targetObject = null;
		_nearestObject = null;
		_nearestTargetObject = null;
		
		MDActorSpawner opAS = MDHelper.GetOpponentActorSpawner(_attachActor.actorProperty.faction);
		MDSkill.ATTACK_TYPE aType = GetAttackType();
		
		MDActor attachActor = null;
		if (aType == MDSkill.ATTACK_TYPE.All) 
		{
			attachActor = opAS.GetFrontActor();
		} 
		else if (aType == MDSkill.ATTACK_TYPE.Air) 
		{
			attachActor = opAS.GetFrontAirActor();
		} 
		else if (aType == MDSkill.ATTACK_TYPE.Land)
		{
			attachActor = opAS.GetFrontLandActor();
		}
		
		if(null != attachActor)
		{
			Vector3 selfPos = _attachActor.transform.position;
			Vector3 targetPos = attachActor.transform.position;
			// Only horizontal separation counts here, so height differences between air and ground
			// actors do not affect range.
			float dist = Mathf.Abs(targetPos.x - selfPos.x);
			
			//檢查是否朝著目標
			Vector3 dir = targetPos - selfPos;
			dir.Normalize();
			
			//目標在攻擊者的右邊 且 角度也在右邊
			if(_attachActor.direction.x * dir.x > 0)
			{
				if (dist < _attachActor.actorProperty.attackDistance)
				{
					_targetObject = attachActor.gameObject;
					_targetHitPosition = attachActor.GetHeartPosition();
					isFoundTarget = true;
				}
				
				_nearestTargetObject = attachActor.gameObject;
				isFoundTarget = true;
			}
			else
			{
				isFoundTarget = this.CheckTarget();
			}
		}
		else
		{
			attachActor = opAS.GetFrontActor();
			if(null != attachActor)
			{
				Vector3 selfPos = _attachActor.transform.position;
				Vector3 targetPos = attachActor.transform.position;
				float dist = Mathf.Abs(targetPos.x - selfPos.x);
				
				if (dist < 2.0f && attachActor.onAir == _attachActor.onAir)
				{
					_nearestObject = attachActor.gameObject;
					isFoundTarget = true;
				}
			}
		}
		
		
		return isFoundTarget;
	}
	
	/// <summary>
	/// 檢查是否有要攻擊的目標, 遠程|被打的人
	/// </summary>
	protected virtual bool CheckTarget ()
	{
		// Scans every opponent and fills three results. _targetObject is the nearest attackable
		// one within attackDistance. _nearestTargetObject is the nearest attackable one at any
		// range. _nearestObject is the nearest non-attackable one within 2 units on the same
		// layer. Only opponents on the side the actor faces are considered.
		bool isFoundTarget = false;
		_targetObject = null;
		_nearestObject = null;
		_nearestTargetObject = null;
		
		List<MDActor> lstActor = MDHelper.GetOpponentActorSpawner(
				_attachActor.actorProperty.faction).GetActorList ();

		Vector3 selfPos = _attachActor.transform.position;
		Vector3 targetPos = selfPos;
		
		// Zeroing y and z makes every distance and direction below purely horizontal.
		selfPos.y = 0;
		selfPos.z = 0;
		
		float minDist = float.MaxValue;
		float targetMinDist = float.MaxValue;
		float minDist2 = float.MaxValue;
		
		MDSkill.ATTACK_TYPE aType = GetAttackType();
		
		foreach (MDActor act in lstActor)
		{
			//技能類型為不分地空, 或是 地面 或是 空中
			bool flag = false;
			bool isTargetOnAir = act.onAir;
			// aType is tested as a bit mask built by GetAttackType. For example, an actor with
			// only Land skills never marks an airborne opponent as attackable, though that
			// opponent can still count as a blocker.
			if(isTargetOnAir && (aType & MDSkill.ATTACK_TYPE.Air) != 0)
			{
				flag = true;
			}
			else if(!isTargetOnAir && (aType & MDSkill.ATTACK_TYPE.Land) != 0)
			{
				flag = true;
			}
				
			//遇到比格戰機機器人沒法打般若大象
			if(_attachActor.actorProperty.actorType == ACTOR_TYPE.Robot_Insect && act.actorProperty.actorType == ACTOR_TYPE.Boss_Paw)
			{
				continue;
			}
								
			targetPos = act.GetCollisionPosition();
			
			targetPos.y = 0;
			targetPos.z = 0;
			
			float dist = Vector3.Distance(selfPos, targetPos);
			
			//檢查是否朝著目標
			Vector3 dir = targetPos - selfPos;
			dir.Normalize();

			// An opponent at exactly the same x gives a zero direction, so the product is 0 and
			// that opponent is ignored.
			if (_attachActor.direction.x * dir.x > 0)
			{
				if(flag)
				{
					if (dist < targetMinDist && dist <= _attachActor.actorProperty.attackDistance)
					{
						_targetObject = act.gameObject;
						_targetHitPosition = act.GetHeartPosition();
						targetMinDist = dist;
						isFoundTarget = true;
					}
				
					if (dist < minDist)
					{
						_nearestTargetObject = act.gameObject;
						minDist = dist;
						isFoundTarget = true;
					}
				}
				else if (dist < minDist2 && dist < 2.0f && isTargetOnAir == _attachActor.onAir)
				{
					_nearestObject = act.gameObject;
					minDist2 = dist;
					isFoundTarget = true;
				}
			}
		}
		
		return isFoundTarget;
	}
	
	/// <summary>
	/// 檢查攻擊結束, 或是站立
	/// </summary>
	void CheckState ()
	{
		//撥放到一半的時候
		if((_attachActor.actorState.State == ACTOR_STATE.ATTACK) 
			&& (null != _attachActor.CurrentSkill) && !_attachActor.CurrentSkill.IsPlaying())
		{
			UpdateStand ();
		}
		
		//在非攻擊的情況下 , 如果有待機撥放的話 , 判斷時間是否要撥放
		if (idle.Length > 0 && MDGameManager.timeGame >= _idleRate + _idleTime)
		{
			int index = Random.Range(0, idle.Length);
			_attachActor.boneAnimation.CrossFade(idle[index]);
			_idleRate = Random.Range(idleRateMin, idleRateMax);
			_idleTime = MDGameManager.timeGame;
		}
	}
	
	/// <summary>
	/// 撥放站立
	/// </summary>
	public virtual void DoStand ()
	{
		// Stamps both idle and stand timers only when the state actually changes, so calling this
		// every frame while standing does not keep resetting the cooldowns.
		if (_attachActor.actorState.State != ACTOR_STATE.STAND)
		{
			_attachActor.Stand (false);
			_idleTime = MDGameManager.timeGame;
			_standTime = _idleTime;
			_attachActor.actorState.State = ACTOR_STATE.STAND;
		}
	}
	
	public void SetFaint()
	{
		_attachActor.SetFaint();
	}
	
	/// <summary>
	/// 取得AI可以攻擊的類型
	/// </summary>
	/// <returns></returns>
	public MDSkill.ATTACK_TYPE GetAttackType ()
	{
		// Merges all non-null skills into a mask, with bit 1 for Land and bit 2 for Air, where All
		// sets both. The cast back to the enum lines up with the bitwise tests in CheckTarget.
		// With no usable skills, the result is 0.
		MDSkill.ATTACK_TYPE att = MDSkill.ATTACK_TYPE.All;
		int result = 0;
		foreach (MDSkill skill in _attachActor.skills) 
		{
			if (null == skill)
			{
				continue;
			}
			if (skill.attackType == MDSkill.ATTACK_TYPE.Land)
			{
				result = result | 1;
			} 
			else if (skill.attackType == MDSkill.ATTACK_TYPE.Air)
			{
				result = result | 2;
			} 
			else if (skill.attackType == MDSkill.ATTACK_TYPE.All) 
			{
				result = result | 1;
				result = result | 2;
			}
		}
		att = (MDSkill.ATTACK_TYPE)result;
		return att;
	}
	
	/// <summary>
	/// 撥放走路
	/// </summary>
	protected void UpdateMove ()
	{
		//先撥放準備走路
		bool isPrepare = false;
		// Walking starts only after standToMoveTime has passed since the actor last stood. If
		// readyToWalkAnimation is set, it is played first at the game time scale.
		if (_attachActor.actorState.State != ACTOR_STATE.WAlK 
			&& _standTime + standToMoveTime <= MDGameManager.timeGame)
		{
			if (!string.IsNullOrEmpty(readyToWalkAnimation))
			{
				AnimationStateSM state = _attachActor.boneAnimation[readyToWalkAnimation];
				if (_attachActor.actorState.State != ACTOR_STATE.READY_TO_WALK)
				{
					state.speed = MDHelper.GetGameManager().gameTimeScale;
					_attachActor.boneAnimation.Stop();
					_attachActor.boneAnimation.CrossFade(readyToWalkAnimation);
					_attachActor.actorState.State = ACTOR_STATE.READY_TO_WALK;
				} 
				else if (!_attachActor.boneAnimation.IsPlaying(readyToWalkAnimation) || state.time > state.length - 0.2f)
				{
					isPrepare = true;
				}
			}
			else
			{
				isPrepare = true;
			}
		}
		
		if (isPrepare)
		{
			DoWalk ();
			_walkTimeDelta	=	0.0f;
			if(MDHelper.IsInPhotonRoom())
			{
				// The argument 0 is a placeholder, so other clients only learn that walking began.
				PhotonNetwork.RPC(photonView, "OnNetworkWalk", PhotonTargets.Others, new object[]{0});
			}
			
		}
		
		//走路
		if (_attachActor.actorState.State == ACTOR_STATE.WAlK && _attachActor.actorState._moveDirection.magnitude > 0)
		{
			//計算走路速率
			float moveSpeed	=	_attachActor.actorProperty.moveSpeed;
			
			// Example: with _walkLength 1.0, _walkTimeDelta 0.9 and a frame delta of 0.3, the
			// phase becomes 0.2. If the curve gives 0.5 there and moveSpeed is 2, the actor moves
			// 2 × 0.5 × 0.3 = 0.3 units that frame.
			if(walkSpeedCurve != null && walkSpeedCurve.length > 1 && _walkLength != 0.0f)
			{
				_walkTimeDelta	+=	MDGameManager.deltaTimeGame % _walkLength;
				_walkTimeDelta	=	_walkTimeDelta % _walkLength;
			
				//在0f ~ 1f
				float rate		=	walkSpeedCurve.Evaluate(_walkTimeDelta / _walkLength);

				moveSpeed *= rate;
			}
			
			float moveDist	=	moveSpeed * MDGameManager.deltaTimeGame;
			
			_attachActor.transform.position += _attachActor.actorState._moveDirection * moveDist;

			// Adds the distance actually travelled, after the curve's scaling.
			_attachActor.AddWalkDistance(moveDist);
		}
	}
	
	public virtual void DoWalk ()
	{
		_attachActor.Walk();
	}
	
	/// <summary>
	/// 撥放站立的動畫
	/// </summary>
	public void UpdateStand ()
	{
		//如果走路 , 先撥放走路停止
		bool isReadyStand = false;
		if (_attachActor.actorState.State != ACTOR_STATE.STAND)
		{
			// A walking actor with a ready-to-walk clip plays that clip backwards from its end as
			// a stop animation. The actor becomes STAND only after that clip stops playing.
			if (!string.IsNullOrEmpty(readyToWalkAnimation) && _attachActor.actorState.State == ACTOR_STATE.WAlK)
			{
				if (_attachActor.actorState.State != ACTOR_STATE.READY_TO_STAND)
				{
					AnimationStateSM state = _attachActor.boneAnimation[readyToWalkAnimation];
					// A negative speed together with time set to the clip length makes the clip
					// play in reverse from its last frame.
					state.speed = -1;
					_attachActor.boneAnimation.Stop();
					_attachActor.boneAnimation.animation[readyToWalkAnimation].time = // 倒帶
					_attachActor.boneAnimation.animation[readyToWalkAnimation].length;
					_attachActor.boneAnimation.CrossFade(readyToWalkAnimation);
					_attachActor.actorState.State = ACTOR_STATE.READY_TO_STAND;
				} 
				else if (!_attachActor.boneAnimation.IsPlaying(readyToWalkAnimation))
				{
					isReadyStand = true;
				}
			} 
			else if (_attachActor.actorState.State == ACTOR_STATE.READY_TO_STAND)
			{
				if (!_attachActor.boneAnimation.IsPlaying(readyToWalkAnimation))
				{
					isReadyStand = true;
				}
			} 
			else
			{
				isReadyStand = true;
			}
		}
		
		if (isReadyStand)
		{
			DoStand();
			
			// Standing is broadcast only when DoStand is reached, not during the reverse stop
			// animation.
			if(MDHelper.IsInPhotonRoom())
			{
				PhotonNetwork.RPC(photonView, "OnNetworkStand", PhotonTargets.Others, new object[]{0});
			}
		}
	}
	
	/// <summary>
	/// 	有技能狀態, 重複攻擊狀態 , 可搜尋範圍 , 沒有範圍走路時間 , 
	/// </summary>
	protected virtual bool UpdateSkill ()
	{
		// Returns true only when CheckAndSkill started a skill or took a movement step. Attack,
		// READY_TO_STAND and READY_TO_WALK only continue their transition and return false.
		bool skillIsUsed = false;
		
		if (_attachActor.actorState.State == ACTOR_STATE.ATTACK )
		{
			if( !_attachActor.CurrentSkill.IsPlaying())
			{
				UpdateStand ();
			}
		} 
		else if (_attachActor.actorState.State == ACTOR_STATE.READY_TO_STAND)
		{
			UpdateStand ();
		} 
		else if (_attachActor.actorState.State == ACTOR_STATE.READY_TO_WALK)
		{
			UpdateMove ();
		} 
		else
		{
			skillIsUsed = CheckAndSkill ();
		}
		
		return skillIsUsed;
	}
	
	///<summary>
	/// AI 如果遇到對手時的檢查判斷
	///</summary>
	public virtual bool CheckAndSkill ()
	{
		bool isSkillIsUsed	=	false;
		bool		isMove			=	false;
		
		// Decision order: an in-range target is attacked if the actor is standing, or the actor
		// stops first if it is walking. A blocker makes the actor stand. An out-of-range target,
		// or no target at all, makes it advance.
		if (CheckTarget())
		{
			if (_targetObject != null)
			{
				if (_attachActor.actorState.State == ACTOR_STATE.STAND 
					&& MDHelper.CastSkillRight(
						castTargetType, _attachActor.GetFaction(), GetTargetActor().GetFaction()))
				{
					// With full energy, the first blue-trigger skill takes priority, and casting
					// it empties the energy.
					if (_attachActor.actorState._energy >= _attachActor.actorProperty.maxEnergy)
					{
						foreach (MDSkill skill in _attachActor.skills) 
						{
							if (skill != null && skill.skillTriggerType == MDSkill.SKILL_TRIGGER.blueTrigger)
							{
								StartSkill(skill);
								_attachActor.ResetEnergy();
								isSkillIsUsed = true;
								break;
							}
						}
					}
					
					if (!isSkillIsUsed)
					{
						foreach (MDSkill skill in _attachActor.skills) 
						{
							// Time-triggered skills need both the attackRate cooldown since the
							// last cast and standToAttackTime since the actor stood. The first
							// skill whose air or ground type fits the target is cast.
							if (skill != null && skill.skillTriggerType == MDSkill.SKILL_TRIGGER.timeTrigger
								&& (MDGameManager.timeGame >= _attachActor.actorProperty.attackRate + _attackTime 
								&& MDGameManager.timeGame >= standToAttackTime + _standTime))
							{
								bool isTargetOnAir = GetTargetActor().onAir;
								if ((skill.attackType == MDSkill.ATTACK_TYPE.Air && isTargetOnAir)
									|| (skill.attackType == MDSkill.ATTACK_TYPE.Land && !isTargetOnAir)
									|| skill.attackType == MDSkill.ATTACK_TYPE.All)
								{
									StartSkill(skill);
									isSkillIsUsed = true;
									break;
								}
							}
						}
					}
				}
				else if (_attachActor.actorState.State == ACTOR_STATE.WAlK)
				{
					// A walking actor with a target in range first stops; the attack can only
					// begin once its state is STAND.
					UpdateStand ();
				}
			}
			else if (_nearestObject != null)
			{
				UpdateStand ();
			}
			else if (_nearestTargetObject != null)
			{
				isMove		=	true;
			}
		} 
		else
		{
			isMove		=	true;
		}
		
		if (isMove == true)
		{
			if(disableMove)
			{
				UpdateStand();
			}
			else
			{
				//如果走過了邊緣
				float stopDestoryer	=	Mathf.Min (_attachActor.actorProperty.attackDistance, 1.0f) - 0.11f;  //　停止走路的邊緣
				
				if(!_attachActor.onAir)
				{
					if(_attachActor.direction.x  >  0	&& _attachActor.transform.position.x	>	MDGameManager.blackSpawnPosition - stopDestoryer)
					{
						UpdateStand();
					}
					else if(_attachActor.direction.x  <  0		&& _attachActor.transform.position.x	<	MDGameManager.redSpawnPosition + stopDestoryer)
					{
						UpdateStand();
					}
					else
					{
						UpdateMove ();
					}
				}
				else
				{
					UpdateMove ();
				}
			}
			// Any movement decision, including standing because of disableMove or the edge check,
			// counts as used, so Update skips CheckState that frame.
			isSkillIsUsed	=	true;
		}
		
		return isSkillIsUsed;
	}
	
	
	/// <summary>
	///  加Buff效果
	/// </summary>
	/// <param name="buff">Buff.</param>
	public void AddBuff (MDBuff buff)
	{
		// Dead actors take no new buffs.
		if (_attachActor.actorState.State == ACTOR_STATE.DIE)
		{
			return;
		}
		
		bool isInvincibleBuff		= false;	//是否有無敵狀態
		bool isReStandBySpecialBuff	= false;	//有些buff是可以直接reStand
		
		// Scans from newest to oldest, so removing an item by index order keeps the loop safe.
		for (int i = _lstBuff.Count - 1;i >= 0; --i) 
		{
			MDBuff itemBuff = _lstBuff[i];
			//有特殊的Buff
			if(itemBuff.buffType == MDBuff.BUFF_TYPE.GodMode
				||	itemBuff.buffType == MDBuff.BUFF_TYPE.Shield)
			{
				isInvincibleBuff	=	true;
			}
			
			//不同陣營施放的反向Buff, 結束原本的Buff
			if(itemBuff.buffType == MDBuff.BUFF_TYPE.Opposite && buff.buffType == MDBuff.BUFF_TYPE.Opposite
				&& itemBuff.GetOrgFaction() != _attachActor.GetFaction())
			{
				itemBuff.EndBuff();
				_lstBuff.Remove(itemBuff);
				return ;
			}
			
			//將原本的Buff結束
			if(itemBuff.buffType == MDBuff.BUFF_TYPE.HitBack && buff.buffType == MDBuff.BUFF_TYPE.HitBack)
			{
				itemBuff.EndBuff();
				_lstBuff.Remove(itemBuff);
				continue;
			}
			
			//overlap buff , 效果其時間
			if(itemBuff.buffID == buff.buffID)
			{
				if(itemBuff.overlap)
				{
					itemBuff.ResetStartTime();			
					isReStandBySpecialBuff = true;
					break;
				}
				else
				{
					return ;
				}
			}
		}
		
		//有無敵狀態, 加一般的Buff
		if(isInvincibleBuff && buff.buffType == MDBuff.BUFF_TYPE.Healthy && buff.addValue < 0.0f)
		{
			return;
		}
		
		buff.attachActor	=	_attachActor;
		
		if(!isReStandBySpecialBuff)
		{
			if(buff.buffType == MDBuff.BUFF_TYPE.Opposite)
			{
				buff.SetOrgFaction(_attachActor.GetFaction());
			}
			
			_lstBuff.Add (buff);
		}
	}
	
	/// <summary>
	/// 檢查是否可以站立, 只有麻痺, 凍結, hitBack 會站不起來喔
	/// </summary>
	public bool CheckStandAble ()
	{
		bool canStand	= true;
		
		foreach (MDBuff buff in _lstBuff) 
		{
			// Any one Freeze, Faint or HitBack buff keeps the actor down.
			if (buff.buffType == MDBuff.BUFF_TYPE.Freeze
				|| buff.buffType == MDBuff.BUFF_TYPE.Faint
				|| buff.buffType == MDBuff.BUFF_TYPE.HitBack)
			{
				canStand	=	false;
				break;
			}
		}
		
		return canStand;
	}
	
	/// <summary>
	/// 檢查Buff狀態
	/// </summary>
	void UpdateBuff ()
	{
		if (_attachActor.actorState.State == ACTOR_STATE.DIE)
		{
			_lstBuff.Clear ();
		} 
		else
		{
			bool isReStand	=	false;
			// At most one expired or force-destroyed buff is removed per frame. The break is
			// needed because changing the list inside foreach would invalidate the enumerator.
			foreach (MDBuff buff in _lstBuff) 
			{
				//先force強制結束, 捨棄Buff效果
				if(buff.forceDestory || buff.UpdateBuff())
				{
					if(buff.buffType == MDBuff.BUFF_TYPE.Freeze
					   || buff.buffType == MDBuff.BUFF_TYPE.Faint
					   || buff.buffType == MDBuff.BUFF_TYPE.HitBack)
					{
						isReStand	=	true;
					}
					
					MDHelper.GetBuffManager().DestoryBuff(buff);
					_lstBuff.Remove (buff);
					break;
				}
			}
			
			// Death is checked after buff effects, so a damaging buff can kill the actor here.
			if(_attachActor.actorState._healthLeft <= 0)
			{
				_attachActor.SetDead();
			}
			else if (isReStand && CheckStandAble ())
			{
				_attachActor.Stand (false);
			}
		}
	}
	
	/// <summary>
	/// 取得被攻擊的對象MDActor
	/// </summary>
	/// <returns></returns>
	public MDActor GetTargetActor ()
	{
		// Returns null when there is no current target, which includes skills cast without one.
		MDActor tmpActor = null;
		
		if (_targetObject != null)
		{
			tmpActor = _targetObject.GetComponent <MDActor> ();
		}
		return tmpActor;
	}
	
	/// <summary>
	/// 攻擊目標
	/// </summary>
	public void DoSkill (MDSkill skill)
	{
		if (null == skill)
		{
			return;
		}
		// Target and hit point are set before playback. _attackTime then starts the attackRate
		// cooldown used by CheckAndSkill.
		skill.SetTarget(GetTargetActor(), _targetHitPosition);
		skill.PlaySkill();
		_attachActor.CurrentSkill = skill;
		_attackTime = MDHelper.GetGameTime();
		_attachActor.actorState.State = ACTOR_STATE.ATTACK;
	}
	
	/// <summary>
	/// 攻擊目標 + 同步程式
	/// </summary>
	public void StartSkill(MDSkill skill)
	{
		DoSkill (skill);
		if(photonView.isMine)
		{
			// The order of skill name, target view id and hit position matches the arguments of
			// the network overload of DoSkill.
			object[] param = new object[]{skill.skillName , 0 , _targetHitPosition};
			
			if(null != _targetObject)
			{
				// The target goes over the network as its view id, with 0 when there is no
				// target; the receiver resolves the id back to an actor.
				param[1]	=	GetTargetActor().photonView.viewID;
			}
			
			if(MDHelper.IsInPhotonRoom())
			{
				PhotonNetwork.RPC(photonView, "OnNetworkSkill", PhotonTargets.Others, param);
			}
		}
	}
	
	/// <summary>
	/// 同步專用
	/// </summary>
	public void DoSkill (string skillName, MDActor target, Vector3 pos)
	{
		// Runs on the receiving client with the target resolved from the view id. A missing target
		// clears _targetObject, and the skill is looked up by name.
		if(target)
		{
			_targetObject	=	target.gameObject;
		}	
		else
		{
			_targetObject	=	null;
		}
		
		_targetHitPosition = pos;
		
		DoSkill(_attachActor.GetSkill(skillName));
	}
	
	protected void UpdateTalk ()
	{
		// Talk is considered once per talkIntervel, and the timer restarts even when the talkRate
		// roll fails.
		if (talkInfomations.Count > 0 && _talkTime + talkIntervel <= MDGameManager.timeGame) 
		{
			if (Random.value <= talkRate) 
			{
				// rateRand falls in [0, 10]. Example: 3.4 triggers every entry for the current
				// state whose showRateMin ≤ 3.4 < showRateMax, so several lines can fire at once.
				float rateRand	=	Random.value*10;
				foreach (tagTalkInfo pInfo in talkInfomations)
				{
					if(pInfo.triggerState == _attachActor.actorState.State &&
						pInfo.showRateMin <= rateRand && pInfo.showRateMax > rateRand)
					{
						DoTalk(pInfo);
					}
				}
			}
			_talkTime = MDGameManager.timeGame;
		}
	}
	
	/// <summary>
	/// One candidate talk line, chosen in UpdateTalk by actor state and by whether the random roll
	/// falls within its range.
	/// </summary>
	[System.Serializable]
	public class tagTalkInfo
	{
		public string		content;	//	talk內容
		public float		showRateMin;	//	最低顯示機率 : 0.0f ~ 1.0f
		public float		showRateMax;	//	最高顯示機率 : 0.0f ~ 1.0f
		public ACTOR_STATE	triggerState;	//	出現talk的狀態
	}
	
	/// <summary>
	/// Passed to MDHelper.CastSkillRight with both factions to decide whether the in-range target
	/// may receive this actor's skills.
	/// </summary>
	public enum SKILL_CAST_TARGET
	{
		Enemy = 0,
		Friend = 1,
	}
	
	protected void DoTalk (tagTalkInfo info)
	{
		MDHelper.GetTalkManager().DoTalk(_attachActor, info.content);
	}
	
	public virtual Vector3 GetHeartPosition ()
	{
		
		// The core offset is mirrored by facing. Example: at x 5 with corePosition.x 0.5, an actor
		// facing right gets x 4.5, and one facing left gets x 5.5.
		Vector3 heartPos = _attachActor.transform.position;
		heartPos.y += _attachActor.corePosition.y;
		
		if (_attachActor.direction.x > 0) 
		{
			heartPos.x -= _attachActor.corePosition.x;
		} 
		else 
		{
			heartPos.x += _attachActor.corePosition.x;
		}
		return heartPos;
	}
	
	/// <summary>
	/// 取得命中時的物件座標
	/// </summary>
	/// <returns>The aim heart position.</returns>
	public virtual Vector3 GetAimHeartPosition ()
	{
		// By default the aim point is the heart position, and subclasses may override it.
		return GetHeartPosition();
	}
	
	/// <summary>
	/// Sets the end idle.
	/// </summary>
	/// <param name="b">If set to <c>true</c> b.</param>
	public void SetEndIdle (bool b)
	{
		_EndIdle = b;
	}
		
	/// <summary>
	/// 第206號文件追加項目 (1)判斷特定的Actor種類。
	/// </summary>
	public virtual float OnDoHit(float v, GameObject collisionObejct)
	{	
		return 0.0f;
	}
	
	/// <summary>
	/// Inits the actor AI.
	/// </summary>
	public virtual void InitActorAI ()
	{
		// Repeats Awake's lookup, and leaves an already assigned actor unchanged.
		if(null == _attachActor)
		{
			_attachActor	=	gameObject.GetComponent<MDActor>();
		}
	}
	
	/// <summary>
	/// 是否可以碰撞Actor
	/// </summary>
	public virtual bool CanHitActorCollision (MDActor caster, GameObject collisionObject)
	{
		// Collision filters that subclasses can override. By default any actor collision and
		// normal collision is allowed, and the actor reports false for IsLighting.
		return true;
	}
	
	public virtual bool IsLighting()
	{
		return false;
	}
	
	/// <summary>
	/// 可以碰撞Normal
	/// </summary>
	public virtual bool IsNormalCollision (GameObject collisionObject)
	{
		return true;
	}
}
