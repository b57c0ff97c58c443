/*
 * Runs a boss whose health is split into left-paw, right-paw and middle pools, moving it through a
 * paw-state machine from an intro, through one or both paws, to a middle-only phase and an exit.
 * UpdateSkill is the per-tick entry: intro and transition states wait for an animation or skill to
 * end and then call SetPawState, while fighting states alternate between a "light" window and a
 * rest window. During a light window UpdateLight charges energy and StartLight exposes the current
 * weak-point collider; StopLight closes the window and turns the normal colliders back on.
 * SetPawState copies per-state settings from pawStateInfos and tunes charge speed and window
 * length. OnDoHit routes damage by which collider was struck and, when a paw's pool reaches zero,
 * stores _nextState and plays that paw's death. CheckTarget and CheckAndSkill only search for
 * targets once energy is full, then walk to an offset spot and fire a skill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MDActorBossPawAI : MDActorBuildAI
{
    /// <summary>
    /// Serializable so Unity shows it as a nested entry in the inspector.
    /// </summary>
    [Serializable]
    public class tagSkillInfo
    {
        public MDSkill skill;
        public float offset;
    }

    [Serializable]
    public enum E_PAW_STATE
    {
        None_Paw,
        Single_Paw,
        Double_Paw,
        Left_Paw,
        Right_Paw,
        NoneEnd_Paw,
        Appear,
        LeftDead_Paw,
        RightDead_Paw,
        LeftStart_Paw,
        RightStart_Paw,
        DoubleStart_Paw,
        MidStart_Paw,
        LeftToDouble_Paw,
        Leave,
        None,
    }

    [Serializable]
    public class tagPawStateInfo
    {
        public E_PAW_STATE pawState;
        public string standAnimation;
        public string readyAnimation;
        public float attackRate;
        public MDSkill skill;
        /// <summary>
        /// Added by CheckTarget to the target's x to pick where the boss walks before attacking.
        /// </summary>
        public float skillOffset;
    }

    public tagPawStateInfo[] pawStateInfos;
    /// <summary>
    /// Weak-point colliders that InitPaw reparents onto rig bones so they follow the animation;
    /// they are active only while a light window exposes them.
    /// </summary>
    public GameObject objCollisionLeft;
    public GameObject objCollisionRight;
    public GameObject objCollisionMid;
    public GameObject objCollisionNormal;
    /// <summary>
    /// Colliders that are on outside light windows; OnDoHit divides damage taken through any of
    /// them by 10.
    /// </summary>
    public GameObject[] noramlCollsion;

    /// <summary>
    /// Played by StartLight for the exposed part and stopped by StopLight.
    /// </summary>
    public string lightLeftAnimation;
    public string lightRightAnimation;
    public string lightMidAnimation;

    public string deadLeftAnimation;
    public string deadRightAnimation;

    /// <summary>
    /// Only x is chosen by CheckTarget; y and z are copied from the actor's position at the time of
    /// the search.
    /// </summary>
    private Vector3 _moveTarget;

    private E_PAW_STATE _pawState;

    /// <summary>
    /// Set by OnDoHit just before a paw's death state, and entered by UpdateSkill when that death
    /// animation ends.
    /// </summary>
    private E_PAW_STATE _nextState;

    /// <summary>
    /// Separate pools per part; the HUD total is their sum, recomputed in OnDoHit.
    /// </summary>
    private float _healthLeft;
    private float _energyLeft;

    private float _healthRight;
    private float _energyRight;

    /// <summary>
    /// Energy of the part that is charging now; CheckTarget does nothing until it reaches
    /// maxEnergy.
    /// </summary>
    private float _currentEnergy;

    private float _healthMid;

    /// <summary>
    /// Game time when the current light window opened, or -1 while no window is open; UpdateLight,
    /// GetAimHeartPosition and IsLighting all test for -1.
    /// </summary>
    private float _startLightTime;
    private float _lightDuration;
    /// <summary>
    /// Time StopLight last ran; UpdateLight opens the next window _stayDuration seconds after it.
    /// </summary>
    private float _skillTime;
    private float _stayDuration;

    /// <summary>
    /// True while the boss is walking toward _moveTarget.
    /// </summary>
    private bool _foundTarget;

    /// <summary>
    /// Energy gained per second of game time during a light window.
    /// </summary>
    private float _energySpeed;

    #region Function derived from parent class MDActorBuildAI
    private void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        buildPosition = MDHelper.GetMyActorSpawner(this._attachActor.actorProperty.faction).spawnPosition;
        InitPaw();
    }

    /// <summary>
    /// Order matters: colliders are reparented and layered first, then health is split, timers set,
    /// and the build state chosen last.
    /// </summary>
    private void InitPaw()
    {
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        _pawState = E_PAW_STATE.None;

        // Each weak point rides on a bone so it tracks the animated arm or body; the paths must
        // exist in the rig.
        this.objCollisionLeft.transform.parent = this._attachActor.boneAnimation.transform.Find("Root/Bounce/Body/Arm R/Arm R2/Arm R3");
        this.objCollisionRight.transform.parent = this._attachActor.boneAnimation.transform.Find("Root/Bounce/Body/Arm L/Arm L2/Arm L3");
        this.objCollisionMid.transform.parent = this._attachActor.boneAnimation.transform.Find("Root/Bounce/Body");
        this.objCollisionNormal.transform.parent = this.objCollisionMid.transform.parent;

        this._attachActor.SetWalkAnimation("Stand");

        // All three weak points take the body-collider layer of the boss's own faction.
        if (this._attachActor.GetFaction() == FACTION.BLACK)
        {
            this.objCollisionLeft.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Black;
            this.objCollisionRight.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Black;
            this.objCollisionMid.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Black;
        }
        else
        {
            this.objCollisionLeft.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Red;
            this.objCollisionRight.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Red;
            this.objCollisionMid.gameObject.layer = (int)OBJECT_LAYER.Collider_Body_Red;
        }

        // Health is split 40/40/20; for example maxHealth 1000 gives 400 left, 400 right and 200
        // middle, summing back to maxHealth.
        _healthLeft = this._attachActor.actorProperty.maxHealth * 0.4f;
        _healthRight = this._attachActor.actorProperty.maxHealth * 0.4f;
        _healthMid = this._attachActor.actorProperty.maxHealth * 0.2f;

        _energyLeft = 0;
        _energyRight = 0;
        _currentEnergy = 0;

        // Both clocks start now, so the first window can open _stayDuration (5) seconds after
        // start.
        _startLightTime = MDGameManager.timeGame;
        _skillTime = MDGameManager.timeGame;
        _lightDuration = 10;
        _stayDuration = 5;
        _energySpeed = 5;

        _foundTarget = false;

        this._attachActor.UpdateHud();

        // Tutorial fixes left-paw health at 200 and writes the new total to the actor directly,
        // because UpdateHud already ran; the window opens at once and stays open, as StopLight
        // returns early in tutorial.
        if (_TutorialMode)
        {
            _healthLeft = 200;
            _attachActor.actorState._healthLeft = _healthLeft + _healthRight + _healthMid;
            StartLight();
            SetBuildState(E_BUILD_STATE.state6);
        }
        else
        {
            SetBuildState(E_BUILD_STATE.state1);
        }
    }

    private void Update()
    {
        base.Update();
    }

    private void UpdateCollistion()
    {
    }

    /// <summary>
    /// Intro and transition states are handled first, and each returns after at most a state
    /// change, so no targeting or skill logic runs during them; fighting states fall through to the
    /// dispatch on the actor's own state below.
    /// </summary>
    protected override bool UpdateSkill()
    {
        bool bDoSkill = false;

        if (_pawState == E_PAW_STATE.None)
        {
            // Rewinds the Appear clip to play forward from its start and places the boss at a
            // fixed x of 8 before playing it.
            SmoothMoves.AnimationStateSM ani = this._attachActor.boneAnimation["Appear"];
            ani.speed = 1f;
            ani.time = 0;
            this._attachActor.gameObject.transform.position = new Vector3(8.0f, 0.0f, 0.0f);

            this._attachActor.boneAnimation.Play("Appear");

            this.SetPawState(E_PAW_STATE.Appear);
            return bDoSkill;
        }
        else if (_pawState == E_PAW_STATE.Appear)
        {
            if (!this._attachActor.boneAnimation.IsPlaying("Appear"))
            {
                this.SetPawState(E_PAW_STATE.LeftStart_Paw);
            }
            return bDoSkill;
        }
        else if (_pawState == E_PAW_STATE.LeftDead_Paw)
        {
            if (!this._attachActor.boneAnimation.IsPlaying(deadLeftAnimation))
            {
                // In tutorial the fight ends when the left paw dies, so the boss leaves instead of
                // going to _nextState.
                if (_TutorialMode)
                {
                    SetPawState(E_PAW_STATE.Leave);
                }
                else
                {
                    this.SetPawState(_nextState);
                }
            }
            return bDoSkill;
        }
        else if (_pawState == E_PAW_STATE.RightDead_Paw)
        {
            if (!this._attachActor.boneAnimation.IsPlaying(deadRightAnimation))
            {
                this.SetPawState(_nextState);
            }
            return bDoSkill;
        }
        else if (_pawState == E_PAW_STATE.LeftStart_Paw)
        {
            // Waits for the skill that SetPawState started for this Start state; while
            // CurrentSkill is null the state keeps waiting.
            if (_attachActor.CurrentSkill != null && !_attachActor.CurrentSkill.IsPlaying())
            {
                this.SetPawState(E_PAW_STATE.Single_Paw);
            }
            return bDoSkill;
        }
        else if (_pawState == E_PAW_STATE.RightStart_Paw)
        {
            if (_attachActor.CurrentSkill != null && !_attachActor.CurrentSkill.IsPlaying())
            {
                this.SetPawState(E_PAW_STATE.Right_Paw);
            }
            return bDoSkill;
        }
        else if (_pawState == E_PAW_STATE.LeftToDouble_Paw)
        {
            if (!this._attachActor.boneAnimation.IsPlaying("LeftToDouble"))
            {
                this.SetPawState(E_PAW_STATE.DoubleStart_Paw);
            }
            return bDoSkill;
        }
        else if (_pawState == E_PAW_STATE.DoubleStart_Paw)
        {
            if (_attachActor.CurrentSkill != null && !_attachActor.CurrentSkill.IsPlaying())
            {
                this.SetPawState(E_PAW_STATE.Double_Paw);
            }
        }
        else if (_pawState == E_PAW_STATE.MidStart_Paw)
        {
            // After TransformMode the boss enters NoneEnd_Paw, the last phase, where only the
            // middle weak point is exposed.
            if (!this._attachActor.boneAnimation.IsPlaying("TransformMode"))
            {
                this.SetPawState(E_PAW_STATE.NoneEnd_Paw);
            }
            return bDoSkill;
        }
        else if (_pawState == E_PAW_STATE.Leave)
        {
            // Leave plays Appear in reverse; the actor leaves once that reverse playback ends.
            if (!this._attachActor.boneAnimation.IsPlaying("Appear"))
            {
                this._attachActor.Leave();
            }
            return bDoSkill;
        }

        // While attacking, stand only after the skill ends; READY_TO_STAND and READY_TO_WALK go
        // straight to stand or move; any other state runs light timing and then targeting and
        // skills.
        if (_attachActor.actorState.State == ACTOR_STATE.ATTACK)
        {
            if (!_attachActor.CurrentSkill.IsPlaying())
            {
                UpdateStand();
            }
        }
        else if (_attachActor.actorState.State == ACTOR_STATE.READY_TO_STAND)
        {
            UpdateStand();
        }
        else if (_attachActor.actorState.State == ACTOR_STATE.READY_TO_WALK)
        {
            UpdateMove();
        }
        else
        {
            UpdateLight();
            bDoSkill = CheckAndSkill();
        }

        return bDoSkill;
    }

    /// <summary>
    /// Linear search over pawStateInfos by the current _pawState; returns null when no entry
    /// matches.
    /// </summary>
    private tagPawStateInfo GetPawStateInfo()
    {
        tagPawStateInfo currentPawStateInfo = null;

        foreach (tagPawStateInfo pawStateInfo in pawStateInfos)
        {
            if (pawStateInfo.pawState == _pawState)
            {
                currentPawStateInfo = pawStateInfo;
                break;
            }
        }

        return currentPawStateInfo;
    }

    /// <summary>
    /// The new state is stored first so GetPawStateInfo looks up its entry; the entry then replaces
    /// attack rate, animations and skill slot 0, and resets the actor state to NONE.
    /// </summary>
    private void SetPawState(E_PAW_STATE state)
    {
        _pawState = state;

        StopLight();

        tagPawStateInfo pawStateInfo = GetPawStateInfo();
        if (pawStateInfo != null)
        {
            this._attachActor.actorProperty.attackRate = pawStateInfo.attackRate;
            this._attachActor.SetStandAnimation(pawStateInfo.standAnimation);
            this.readyToWalkAnimation = pawStateInfo.readyAnimation;

            this._attachActor.skills[0] = pawStateInfo.skill;

            _attachActor.actorState.State = ACTOR_STATE.NONE;

            if (!string.IsNullOrEmpty(pawStateInfo.standAnimation))
            {
                this._attachActor.Stand(true);
            }
        }

        // State-specific actions follow; a death state stops all animation before playing its
        // death clip, with the FX placed at that paw's weak point.
        if (state == E_PAW_STATE.LeftDead_Paw)
        {
            this._attachActor.boneAnimation.Stop();
            this._attachActor.boneAnimation.Play(deadLeftAnimation);

            MDHelper.GetFXManager().ActiveFX(MDFX.FX_TYPE.FX_Boss_Paw_Dead1, objCollisionLeft.transform.position, 1, string.Empty, 0);
        }
        else if (state == E_PAW_STATE.RightDead_Paw)
        {
            this._attachActor.boneAnimation.Stop();
            this._attachActor.boneAnimation.Play(deadRightAnimation);

            MDHelper.GetFXManager().ActiveFX(MDFX.FX_TYPE.FX_Boss_Paw_Dead1, objCollisionRight.transform.position, 1, string.Empty, 0);
        }
        else if (state == E_PAW_STATE.LeftStart_Paw || state == E_PAW_STATE.RightStart_Paw || state == E_PAW_STATE.DoubleStart_Paw)
        {
            // Start states need a pawStateInfos entry, since its skill is passed on here without a
            // null check.
            StartSkill(pawStateInfo.skill);
        }
        else if (state == E_PAW_STATE.LeftToDouble_Paw)
        {
            this._attachActor.boneAnimation.Play("LeftToDouble");
        }
        else if (state == E_PAW_STATE.MidStart_Paw)
        {
            this._attachActor.boneAnimation.Play("TransformMode");
        }
        else if (state == E_PAW_STATE.Double_Paw)
        {
            // Later phases charge faster but open shorter windows: Double 10 per second for 8
            // seconds, single paws 15 for 6, NoneEnd 20 for 3.
            _energySpeed = 10;
            _lightDuration = 8;
        }
        else if (state == E_PAW_STATE.Left_Paw)
        {
            _energySpeed = 15;
            _lightDuration = 6;

            this.SetBuildState(E_BUILD_STATE.state2);
        }
        else if (state == E_PAW_STATE.Right_Paw)
        {
            _energySpeed = 15;
            _lightDuration = 6;
            this.SetBuildState(E_BUILD_STATE.state2);
        }
        else if (state == E_PAW_STATE.NoneEnd_Paw)
        {
            _energySpeed = 20;
            _lightDuration = 3;
            this.SetBuildState(E_BUILD_STATE.state3);
        }
        else if (state == E_PAW_STATE.Leave)
        {
            // Sets Appear to run backward from its end so the intro reverses; UpdateSkill waits
            // for this before calling Leave.
            SmoothMoves.AnimationStateSM ani = this._attachActor.boneAnimation["Appear"];
            ani.speed = -1f;
            ani.time = ani.length;

            this._attachActor.boneAnimation.Play("Appear");

            this._attachActor.NotifyPetDie();
        }

        // Every state change drops the current move target and closes any window; in tutorial
        // StopLight does nothing, and StartLight then reopens the window for the new state.
        _foundTarget = false;
        StopLight();
        if (_TutorialMode)
        {
            StartLight();
        }
    }

    /// <summary>
    /// Clears all targets on every call and reports nothing until energy is full. It works in two
    /// steps: the first search sets _moveTarget and _foundTarget and makes the boss walk there.
    /// Later calls return false until it arrives within 0.01 or the target lies opposite the move
    /// direction. The next search then runs with bNewTarget and sets _targetObject, so
    /// CheckAndSkill can fire.
    /// </summary>
    protected virtual bool CheckTarget()
    {
        bool bFoundTarget = false;
        _targetObject = null;
        _nearestObject = null;
        _nearestTargetObject = null;
        
        if (_currentEnergy < _attachActor.actorProperty.maxEnergy)
        {
            return bFoundTarget;
        }

        bool bNewTarget = false;
        if (_foundTarget)
        {
            float fTargetDirX = _moveTarget.x - this._attachActor.transform.position.x;
            float fMoveDirX = _attachActor.actorState._moveDirection.x;
            if (Vector3.Distance(this._attachActor.transform.position, _moveTarget) < 0.01f || fTargetDirX * fMoveDirX < 0)
            {
                bNewTarget = true;
                _foundTarget = false;
            }
            else
            {
                return bFoundTarget;
            }
        }

        if (!_foundTarget || bNewTarget)
        {
            // Distances are measured on x only, from the boss's own spawn position rather than
            // from the boss.
            List<MDActor> actorList = MDHelper.GetOpponentActorSpawner(this._attachActor.actorProperty.faction).GetActorList();
            Vector3 start = MDHelper.GetMyActorSpawner(this._attachActor.actorProperty.faction).spawnPosition;
            Vector3 end = start;
            start.y = 0;
            start.z = 0;
            float nearTargetDistance = float.MaxValue;
            float nearDistance = float.MaxValue;
            float nearestTargetDistance = float.MaxValue;
            MDSkill.ATTACK_TYPE attackType = GetAttackType();
            GameObject oFrontCalculateObject = null;
            foreach (MDActor actor in actorList)
            {
                // Heroes are never chosen as targets here.
                if (actor.IsHero())
                {
                    continue;
                }

                end = actor.GetCollisionPosition();
                end.y = 0;
                end.z = 0;

                float v = Vector3.Distance(start, end);

                Vector3 diff = end - start;
                diff.Normalize();

                // Only actors on the side the boss faces count; the nearest of them wins, and
                // finding one makes the result true even when it is beyond attackDistance.
                if (this._attachActor.direction.x * diff.x > 0)
                {
                    if (v < nearestTargetDistance)
                    {
                        this._nearestTargetObject = actor.gameObject;
                        nearestTargetDistance = v;
                        bFoundTarget = true;
                    }
                }
            }
            this._nearestObject = this._nearestTargetObject;

            if (this._nearestTargetObject != null && nearestTargetDistance <= _attachActor.actorProperty.attackDistance)
            {
                if (bNewTarget)
                {
                    _targetObject = this._nearestTargetObject;
                    _nearestObject = _nearestTargetObject;
                }
                else
                {
                    tagPawStateInfo pawStateInfo = GetPawStateInfo();
                    if (pawStateInfo != null)
                    {
                        _moveTarget = this._attachActor.transform.position;
                        // For example, a target at x 3 with offset 0 gives 3; in Double_Paw that
                        // is below 5, so it becomes 13, then is clamped to at most
                        // blackSpawnPosition - 10 and at least -2. Other states clamp to between
                        // -12 and blackSpawnPosition.
                        _moveTarget.x = _nearestTargetObject.transform.position.x + pawStateInfo.skillOffset;
                        if (_pawState == E_PAW_STATE.Double_Paw)
                        {
                            if (_moveTarget.x < 5)
                            {
                                _moveTarget.x += 10;
                            }
                            else
                            {
                                _moveTarget.x -= 10;
                            }

                            _moveTarget.x = Mathf.Min(_moveTarget.x, MDGameManager.blackSpawnPosition - 10);
                            _moveTarget.x = Mathf.Max(_moveTarget.x, -2);
                        }
                        else
                        {
                            _moveTarget.x = Mathf.Min(_moveTarget.x, MDGameManager.blackSpawnPosition);
                            _moveTarget.x = Mathf.Max(_moveTarget.x, -12);
                        }

                        // Move direction points from the boss toward _moveTarget; a difference of
                        // exactly 0 counts as left.
                        float fDiffX = _moveTarget.x - this._attachActor.transform.position.x;
                        if (fDiffX > 0)
                        {
                            _attachActor.actorState._moveDirection = MDHelper.g_vecDirRight;
                        }
                        else
                        {
                            _attachActor.actorState._moveDirection = MDHelper.g_vecDirLeft;
                        }

                        _foundTarget = true;
                    }
                }
                bFoundTarget = true;
            }
        }
        return bFoundTarget;

    }

    /// <summary>
    /// When a target is set and the boss walks or stands, a blueTrigger skill fires first if energy
    /// is full, which also clears energy and closes the window. Otherwise the first timeTrigger
    /// skill that fits the target fires, once attackRate has passed since _attackTime and
    /// standToAttackTime since _standTime. Without a target the boss moves or stands instead.
    /// </summary>
    public override bool CheckAndSkill()
    {
        bool bDoSkill = false;

        if (CheckTarget())
        {
            if (_targetObject != null)
            {
                if (_attachActor.actorState.State == ACTOR_STATE.WAlK || _attachActor.actorState.State == ACTOR_STATE.STAND)
                {
                    if (_currentEnergy >= _attachActor.actorProperty.maxEnergy)
                    {
                        foreach (MDSkill skill in _attachActor.skills)
                        {
                            if (skill != null && skill.skillTriggerType == MDSkill.SKILL_TRIGGER.blueTrigger)
                            {
                                StartSkill(skill);
                                ClearEnergy();
                                StopLight();
                                _attachActor.ResetEnergy();

                                bDoSkill = true;
                                break;
                            }
                        }
                    }

                    if (!bDoSkill)
                    {
                        foreach (MDSkill skill in _attachActor.skills)
                        {
                            if (skill != null && skill.skillTriggerType == MDSkill.SKILL_TRIGGER.timeTrigger)
                            {
                                if (MDGameManager.timeGame >= _attachActor.actorProperty.attackRate + _attackTime && MDGameManager.timeGame >= standToAttackTime + _standTime)
                                {
                                    // Whether the target is in the air picks which attack type may
                                    // fire; an All skill fires either way.
                                    bool onAir = GetTargetActor().onAir;
                                    if (skill.attackType == MDSkill.ATTACK_TYPE.Air && onAir ||
                                    skill.attackType == MDSkill.ATTACK_TYPE.Land && !onAir ||
                                    skill.attackType == MDSkill.ATTACK_TYPE.All)
                                    {
                                        StartSkill(skill);
                                        StopLight();

                                        bDoSkill = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (_foundTarget)
            {
                UpdateMove();
            }
            else
            {
                UpdateStand();
            }
        }
        else
        {
            // Energy is not yet full or no target is ahead: keep walking if a move target exists,
            // else stand; this counts as handled and returns true.
            if (_foundTarget)
            {
                UpdateMove();
            }
            else
            {
                UpdateStand();
            }
            bDoSkill = true;
        }

        return bDoSkill;
    }

    /// <summary>
    /// Routes damage to one pool by collider and returns the damage after scaling. Any collider in
    /// noramlCollsion takes a tenth, so a hit of 50 becomes 5. The HUD total is recomputed from the
    /// three pools afterward.
    /// </summary>
    public override float OnDoHit(float v, GameObject collisionObejct)
    {
        float returnDamage = 0f;
        if (IsNormalCollision(collisionObejct))
        {
            v = v / 10f;
        }

        returnDamage = v;

        if (collisionObejct == objCollisionLeft)
        {
            this._healthLeft = this._healthLeft - v;
            if (this._healthLeft < 0)
            {
                this._healthLeft = 0;
            }

            if (this._attachActor.boneAnimation.animation.GetClip("HitLeft") != null)
            {
                this._attachActor.boneAnimation.CrossFade("HitLeft");
            }

            // On the left paw's death, Single or Double go on to Right_Paw and Left_Paw goes on to
            // MidStart_Paw; in any other state _nextState keeps its earlier value.
            if (this._healthLeft == 0)
            {
                if (_pawState == E_PAW_STATE.Single_Paw || _pawState == E_PAW_STATE.Double_Paw)
                {
                    _nextState = E_PAW_STATE.Right_Paw;
                }
                else if (_pawState == E_PAW_STATE.Left_Paw)
                {
                    _nextState = E_PAW_STATE.MidStart_Paw;
                }

                this.SetPawState(E_PAW_STATE.LeftDead_Paw);
            }
            else if (_pawState == E_PAW_STATE.Single_Paw && this._healthLeft < this._attachActor.actorProperty.maxHealth * 0.4f / 2 && !_TutorialMode)
            {
                this.SetPawState(E_PAW_STATE.LeftToDouble_Paw);
            }

            returnDamage = v;
        }
        else if (collisionObejct == objCollisionRight)
        {
            this._healthRight = this._healthRight - v;
            if (this._healthRight < 0)
            {
                this._healthRight = 0;
            }

            if (this._attachActor.boneAnimation.animation.GetClip("HitRight") != null)
            {
                this._attachActor.boneAnimation.CrossFade("HitRight");
            }

            // On the right paw's death, Double goes on to Left_Paw and Right_Paw goes on to
            // MidStart_Paw.
            if (this._healthRight == 0)
            {
                if (_pawState == E_PAW_STATE.Double_Paw)
                {
                    _nextState = E_PAW_STATE.Left_Paw;
                }
                else if (_pawState == E_PAW_STATE.Right_Paw)
                {
                    _nextState = E_PAW_STATE.MidStart_Paw;
                }

                this.SetPawState(E_PAW_STATE.RightDead_Paw);
            }

            returnDamage = v;
        }
        else if (collisionObejct == objCollisionMid)
        {
            // The middle pool only loses health here; no state change follows when it reaches
            // zero.
            if (this._attachActor.boneAnimation.animation.GetClip("HitMid") != null)
            {
                this._attachActor.boneAnimation.CrossFade("HitMid");
            }

            this._healthMid = this._healthMid - v;
            if (this._healthMid < 0)
            {
                this._healthMid = 0;
            }

            returnDamage = v;
        }
        else if (collisionObejct == objCollisionNormal)
        {
            if (this._healthLeft > 0)
            {
                this._healthLeft = this._healthLeft - v;
                if (this._healthLeft < 0)
                {
                    this._healthLeft = 0;
                }
            }
            else if (this._healthRight > 0)
            {
                this._healthRight = this._healthRight - v;
                if (this._healthRight < 0)
                {
                    this._healthRight = 0;
                }
            }
            else if (this._healthMid > 0)
            {
                this._healthMid = this._healthMid - v;
                if (this._healthMid < 0)
                {
                    this._healthMid = 0;
                }
            }
        }

        this._attachActor.actorState._healthLeft = this._healthLeft + this._healthRight + this._healthMid;
        if (this._attachActor.actorState._healthLeft < 0)
        {
            this._attachActor.actorState._healthLeft = 0;
        }
        this._attachActor.UpdateHud();
        return returnDamage;
    }

    /// <summary>
    /// While a window is open, the charging part's energy grows by deltaTimeGame times
    /// _energySpeed, capped at maxEnergy, and is copied to the actor and HUD. With maxEnergy 100,
    /// Left_Paw gains 90 in one 6-second window. Paw energy is kept between windows, so it reaches
    /// 100 early in the next one.
    /// </summary>
    private void UpdateLight()
    {
        if (_startLightTime != -1)
        {
            if (_pawState == E_PAW_STATE.Left_Paw || _pawState == E_PAW_STATE.Single_Paw)
            {
                _energyLeft += MDGameManager.deltaTimeGame * _energySpeed;
                if (_energyLeft > _attachActor.actorProperty.maxEnergy)
                {
                    _energyLeft = _attachActor.actorProperty.maxEnergy;
                }
                _currentEnergy = _energyLeft;
            }
            if (_pawState == E_PAW_STATE.Right_Paw)
            {
                _energyRight += MDGameManager.deltaTimeGame * _energySpeed;
                if (_energyRight > _attachActor.actorProperty.maxEnergy)
                {
                    _energyRight = _attachActor.actorProperty.maxEnergy;
                }
                _currentEnergy = _energyRight;
            }
            else if (_pawState == E_PAW_STATE.Double_Paw)
            {
                _energyLeft += MDGameManager.deltaTimeGame * _energySpeed;
                if (_energyLeft > _attachActor.actorProperty.maxEnergy)
                {
                    _energyLeft = _attachActor.actorProperty.maxEnergy;
                }
                _energyRight = _energyLeft;
                _currentEnergy = _energyLeft;
            }
            else if (_pawState == E_PAW_STATE.NoneEnd_Paw)
            {
                _attachActor.actorState._energy += MDGameManager.deltaTimeGame * _energySpeed;
                if (_attachActor.actorState._energy > _attachActor.actorProperty.maxEnergy)
                {
                    _attachActor.actorState._energy = _attachActor.actorProperty.maxEnergy;
                }
                _currentEnergy = _attachActor.actorState._energy;
            }

            _attachActor.actorState._energy = _currentEnergy;
            _attachActor.UpdateEnergyHud();

            // The window closes after _lightDuration seconds.
            if (MDGameManager.timeGame >= _startLightTime + _lightDuration)
            {
                StopLight();
            }
        }
        else
        {
            // While closed, a new window opens _stayDuration seconds after the last StopLight,
            // except in None_Paw and Appear.
            if (_pawState != E_PAW_STATE.None_Paw &&
                _pawState != E_PAW_STATE.Appear)
            {
                if (MDGameManager.timeGame >= _skillTime + _stayDuration)
                {
                    StartLight();
                }
            }
        }
    }

    /// <summary>
    /// Used after a blueTrigger skill so all parts start charging from zero.
    /// </summary>
    private void ClearEnergy()
    {
        _energyLeft = 0;
        _energyRight = 0;
        _attachActor.actorState._energy = 0;
        _currentEnergy = 0;
        _attachActor.UpdateEnergyHud();
    }

    /// <summary>
    /// Hides every weak point and normal collider, then exposes only the current state's weak
    /// points and plays their light animation; Double exposes both paws. In any other state the
    /// window opens with nothing exposed.
    /// </summary>
    private void StartLight()
    {
        objCollisionLeft.gameObject.SetActive(false);
        objCollisionRight.gameObject.SetActive(false);
        objCollisionMid.gameObject.SetActive(false);
        EnableNormalCollision(false);

        if (_pawState == E_PAW_STATE.Left_Paw || _pawState == E_PAW_STATE.Single_Paw)
        {
            this._attachActor.boneAnimation.Play(lightLeftAnimation);
            objCollisionLeft.gameObject.SetActive(true);
        }
        else if (_pawState == E_PAW_STATE.Right_Paw)
        {
            this._attachActor.boneAnimation.Play(lightRightAnimation);
            objCollisionRight.gameObject.SetActive(true);
        }
        else if (_pawState == E_PAW_STATE.Double_Paw)
        {
            this._attachActor.boneAnimation.Play(lightLeftAnimation);
            this._attachActor.boneAnimation.Play(lightRightAnimation);
            objCollisionLeft.gameObject.SetActive(true);
            objCollisionRight.gameObject.SetActive(true);
        }
        else if (_pawState == E_PAW_STATE.NoneEnd_Paw)
        {
            this._attachActor.boneAnimation.Play(lightMidAnimation);
            objCollisionMid.gameObject.SetActive(true);
        }

        _startLightTime = MDGameManager.timeGame;
    }

    /// <summary>
    /// In tutorial this returns at once, so windows stay open and the rest timer never restarts.
    /// Otherwise it stops the light animations, hides the weak points, turns on the normal
    /// colliders, and starts the rest timer.
    /// </summary>
    private void StopLight()
    {
        if (_TutorialMode)
        {
            return;
        }
        this._attachActor.boneAnimation.Stop(lightLeftAnimation);
        this._attachActor.boneAnimation.Stop(lightRightAnimation);
        this._attachActor.boneAnimation.Stop(lightMidAnimation);

        EnableLightCollision(false);
        EnableNormalCollision(true);
        _skillTime = MDGameManager.timeGame;

        _startLightTime = -1;
    }

    public override void InitActorAI()
    {
        base.InitActorAI();
    }

    private void EnableLightCollision(bool b)
    {
        this.objCollisionLeft.gameObject.SetActive(b);
        this.objCollisionRight.gameObject.SetActive(b);
        this.objCollisionMid.gameObject.SetActive(b);
    }

    /// <summary>
    /// Applies the same active flag to every entry in noramlCollsion.
    /// </summary>
    private void EnableNormalCollision(bool b)
    {
        foreach (GameObject go in noramlCollsion)
        {
            go.SetActive(b);
        }
    }

    /// <summary>
    /// Matches by object reference against noramlCollsion.
    /// </summary>
    public override bool IsNormalCollision(GameObject collisionObejct)
    {
        bool b = false;
        foreach (GameObject go in noramlCollsion)
        {
            if (go == collisionObejct)
            {
                b = true;
                break;
            }
        }
        return b;
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// The normal body collider can be hit by any caster; every other collider only by heroes.
    /// </summary>
    public override bool CanHitActorCollision(MDActor caster, GameObject collisionObject)
    {
        bool bCanHit = false;
        bool bHero = caster.IsHero();
        if (collisionObject == objCollisionNormal)
        {
            bCanHit = true;
        }
        else if (bHero && this.objCollisionNormal != collisionObject)
        {
            bCanHit = true;
        }

        return bCanHit;
    }

    /// <summary>
    /// Reports the normal body collider's position.
    /// </summary>
    public override Vector3 GetHeartPosition()
    {
        Vector3 vecPosition = this._attachActor.transform.position;
        vecPosition = objCollisionNormal.transform.position;
        return vecPosition;
    }

    /// <summary>
    /// Defaults to the actor position raised by coreHeight. During a window it aims at the exposed
    /// weak point (the left one in Double_Paw) and turns on the middle collider in NoneEnd_Paw.
    /// Outside a window it aims at the normal body collider.
    /// </summary>
    public override Vector3 GetAimHeartPosition()
    {
        Vector3 vecPosition = this._attachActor.transform.position;
        vecPosition.y += _attachActor.coreHeight;
        if (_startLightTime != -1)
        {
            if (_pawState == E_PAW_STATE.Left_Paw || _pawState == E_PAW_STATE.Single_Paw)
            {
                vecPosition = objCollisionLeft.transform.position;
            }
            else if (_pawState == E_PAW_STATE.Right_Paw)
            {
                vecPosition = objCollisionRight.transform.position;
            }
            else if (_pawState == E_PAW_STATE.Double_Paw)
            {
                vecPosition = objCollisionLeft.transform.position;
            }
            else if (_pawState == E_PAW_STATE.NoneEnd_Paw)
            {
                vecPosition = objCollisionMid.transform.position;
                objCollisionMid.gameObject.SetActive(true);
            }
        }
        else
        {
            vecPosition = objCollisionNormal.transform.position;
        }
        return vecPosition;
    }

    /// <summary>
    /// True while a light window is open.
    /// </summary>
    public override bool IsLighting()
    {
        return _startLightTime != -1;
    }
    #endregion
}
