/// <summary>
/// A pooled projectile that is prepared, flown each frame and then retired through DeadEvent.
/// PrepareMissle sets the start point, direction and flight time toward posEnd. Update then moves
/// the missle along speedCurve and flyCurve or in a straight line, raycasting each step so that
/// HitActor can deal damage through the shared MDDamage object. Hits, range limits and timeouts
/// only call SetDestory; a later Update runs DestroyMissle, which waits out any delay, deals final
/// damage, spawns effects and a sub-missle, and raises DeadEvent. ResetMissle clears per-flight
/// state so the instance can fly again.
/// </summary>
public class MDMissle : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Signature of DeadEvent, which is invoked at the end of DestroyMissle with the missle that
    /// finished.
    /// </summary>
    public delegate void DeadDelegate(MDMissle missle);

    /// <summary>
    /// The manager subscribes its pooling handler when it instantiates a missle, and DestroyMissle
    /// invokes this event directly.
    /// </summary>
    public event DeadDelegate DeadEvent;

    [System.NonSerialized]
    public FACTION faction;

    [System.NonSerialized]
    public float distance = 0.0f;

    /// <summary>
    /// Body collider layer of the opposing faction, chosen in SetFaction.
    /// </summary>
    private OBJECT_LAYER _hitLayer;

    [System.NonSerialized]
    public UnityEngine.Vector3 posEnd;

    public string missleName;
    public float speed;
    public SmoothMoves.BoneAnimation boneAnimation = null;
    public string fireSound;
    public string hitSound;
    public MDFX.FX_TYPE hitFX;
    public MDFX.FX_TYPE triggerFX;

    public MDFX.FX_TYPE triggerFXAir = MDFX.FX_TYPE.None;
    public MDFX.FX_TYPE attachFX = MDFX.FX_TYPE.None;
    public bool attachFXAutoDestory = false;

    public UnityEngine.ParticleSystem subParticleSystem = null;
    public bool onLand = false;
    public bool hitBody;

    /// <summary>
    /// When speedCurve has two or more keys, the curved branch of UpdateMove is used. speedCurve
    /// scales speed over normalized flight time, and flyCurve lifts the path along the plane normal
    /// by its value times the flight width.
    /// </summary>
    public UnityEngine.AnimationCurve flyCurve = null;
    public UnityEngine.AnimationCurve speedCurve = null;

    /// <summary>
    /// A missle that passes through bodies damages each actor once and keeps flying, unless it is
    /// stopped by an air actor with noThroughAirBody, a boss, hitCountMax or running out of
    /// rebounds.
    /// </summary>
    public bool throughBody = false;
    public bool noThroughAirBody = false;
    public int hitCountMax = 0;
    public bool destroyMakeDamage;
    public bool attachToBody = false;
    public string triggerAnimation;
    /// <summary>
    /// Seconds that DestroyMissle waits after SetDestory; OnActorDestory can cancel this wait.
    /// </summary>
    public float destoryDelayTime = 0.0f;
    public int reboundCount = 0;
    public float reboundDistance = 0.0f;
    /// <summary>
    /// -1 disables the lifetime check; any other value destroys the missle that many seconds after
    /// _startTime.
    /// </summary>
    public float destoryTime = -1.0f;

    /// <summary>
    /// When greater than 0, UpdateIntervalDamage deals damage every interval, up to
    /// intervalDamageTimes times.
    /// </summary>
    public float makeDemageInterval = 0.0f;
    public int intervalDamageTimes;
    public UnityEngine.GameObject subMissle = null;
    public string subMissleName;

    public float scaleTime = 0.0f;
    public UnityEngine.Vector3 vecScaleStart = UnityEngine.Vector3.zero;
    public UnityEngine.Vector3 vecScaleEnd = UnityEngine.Vector3.zero;

    [System.NonSerialized]
    public MDActor parentActor = null;

    [System.NonSerialized]
    public MDSkill parentSkill = null;

    /// <summary>
    /// Actors already damaged during this flight. The list prevents repeat hits, excludes those
    /// actors as rebound targets, sets the damage index and gives the combo count.
    /// </summary>
    private System.Collections.Generic.List<MDActor> _lstHitActor = new System.Collections.Generic.List<MDActor>();

    private UnityEngine.Transform _thisTranform;
    protected MDDamage _damageObject;
    private UnityEngine.Vector3 _posStart;
    private float _totalTime = 0.0f;
    private float _startTime = 0.0f;
    private float _flyDistance = 0.0f;
    private UnityEngine.Vector3 _direction;
    private bool _dead = false;
    private MDSkill.INPUT_TYPE inputType;
    /// <summary>
    /// A pending destruction requested by SetDestory, with its damage flag, time and position.
    /// </summary>
    private bool _toDestoryDamage = false;
    private bool _toDestory = false;
    private float _destoryTime = 0f;
    /// <summary>
    /// Set only by OnActorDestory, so that DestroyMissle skips destoryDelayTime.
    /// </summary>
    private bool _ignoreDestoryDelay = false;

    private UnityEngine.Vector3 _destoryPosition = UnityEngine.Vector3.zero;
    private MDActor _attachToTargetActor = null;
    private UnityEngine.Vector3 _attachOffect = UnityEngine.Vector3.zero;
    private float _timeDamage = 0.0f;
    private int _madeDamageTimes = 0;
    private MDFX _attachFX = null;

    private int _currentReboundIndex = 0;

    private UnityEngine.RaycastHit[] _hits;
    /// <summary>
    /// Set by FindNextActor. DetectMoveDestory reads it to decide whether to cancel a destroy after
    /// a rebound.
    /// </summary>
    private bool _foundNewTarget = false;

    private bool _scaleMissle = false;
    private UnityEngine.Vector3 _currentScale = UnityEngine.Vector3.zero;
    /// <summary>
    /// Zero means the original scale has not been captured yet.
    /// </summary>
    private UnityEngine.Vector3 _scaleOriginal = UnityEngine.Vector3.zero;
    /// <summary>
    /// The scale is captured here, before any SetMissleScale call, so later multipliers apply to
    /// the prefab's own scale.
    /// </summary>
    void Awake() {
        UpdateOriginalScale();
    }

    // Use this for initialization
    void Start() {
        _thisTranform = transform;
        if (boneAnimation != null) {
            // Routes bone-collider trigger events into MissleTriggerHit and from there to
            // HitActor.
            boneAnimation.RegisterColliderTriggerDelegate(MissleTriggerHit);
        }
    }

    public void SetInputType(MDSkill.INPUT_TYPE type) {
        inputType = type;
    }

    // Update is called once per frame
    virtual protected void Update() {
        // While the game is paused, everything is frozen: no following, no destroy, no movement
        // and no interval damage.
        if (MDGameManager.gameManager.gamePause) {
            return;
        }

        // Keeps an attached missle at the offset that SetDestory recorded against the target.
        if (_attachToTargetActor != null) {
            transform.position = _attachToTargetActor.transform.position + _attachOffect;
        }

        // Runs the destroy that was requested earlier. DestroyMissle returns early while the delay
        // is running, so this is retried every frame until it completes.
        if (_toDestory) {
            DestroyMissle(_destoryPosition, _toDestoryDamage);
        }
        UpdateScale();

        // Movement stops once a destroy is pending.
        if (!_dead && !_toDestory) {
            UpdateMove();
        }

        UpdateIntervalDamage();

    }

    /// <summary>
    /// Deals damage at the current position every makeDemageInterval of game time. ResetMissle sets
    /// _timeDamage to 0, so the first tick fires as soon as timeGame ≥ makeDemageInterval, which is
    /// usually on the first update. Later ticks are spaced by the interval, and the final tick
    /// destroys the missle without extra damage.
    /// </summary>
    protected void UpdateIntervalDamage() {
        if (makeDemageInterval > 0.0f && _madeDamageTimes<intervalDamageTimes && _timeDamage + makeDemageInterval <= MDGameManager.timeGame) {
            _damageObject.posStart = transform.position;
            _damageObject.posEnd = transform.position;
            _damageObject.DoDamage();
            _madeDamageTimes++;
            _timeDamage = MDGameManager.timeGame;
            if (hitFX != MDFX.FX_TYPE.None) {
                MDHelper.GetFXManager().ActiveFX(hitFX, transform.position, 0, string.Empty, gameObject.layer);
            }
            if (string.IsNullOrEmpty(hitSound) == false) {
                MDHelper.GetSoundManager().PlaySound(hitSound, false, false, false);
            }
            if (_madeDamageTimes >= intervalDamageTimes) {
                DestroyMissle(transform.position, false);
            }
        }
    }

    void UpdateMove() {
        // Lifetime timeout. Example: destoryTime 3 with _startTime 10 requests a destroy once
        // timeGame passes 13.
        if (destoryTime != -1f) {
            if (MDGameManager.timeGame > _startTime + destoryTime) {
                SetDestory(_thisTranform.position, destroyMakeDamage, null);
                return;
            }
        }

        // The curved path needs at least two speedCurve keys and a nonzero _totalTime. _totalTime
        // is zero after ResetMissle and whenever posEnd matches the start horizontally.
        if (speedCurve.length > 1 && _totalTime != 0.0f) {
            UnityEngine.Vector3 p3 = _posStart;
            // p3 sits one unit off the start in z, on the side that depends on travel direction,
            // so the plane normal points +y both ways. Example: start (0,0,0) and end (10,0,0)
            // give p3 (0,0,-1) and normal (0,1,0). End (-10,0,0) gives p3 (0,0,1) and the same
            // normal.
            if (_direction.x > 0.0f) {
                p3.z--;
            } else {
                p3.z++;
            }

            float flyWidth = MDHelper.GetDistanceNoY(_posStart, posEnd);

            UnityEngine.Plane p = new UnityEngine.Plane(_posStart, posEnd, p3);
            UnityEngine.Vector3 normal = p.normal;
            normal.Normalize();

            // Normalized flight time. It is 1 at the planned arrival and keeps growing afterwards.
            float time = (MDGameManager.timeGame - _startTime) / _totalTime;
            float flyS = speedCurve.Evaluate(time) * speed;

            UnityEngine.Vector3 newPos = _posStart;

            // Distance flown accumulates, and its ratio to flyWidth places the missle on the line.
            // Example: flyWidth 10 and _flyDistance 5 put it halfway; if flyCurve(0.5) is 0.2, it
            // is lifted 2 units along the normal.
            _flyDistance += flyS * MDGameManager.deltaTimeGame;

            newPos = _posStart + (posEnd - _posStart) * (_flyDistance / flyWidth);
            if (flyCurve.length > 1) {
                float F = flyCurve.Evaluate(_flyDistance / flyWidth);
                newPos = _posStart + (posEnd - _posStart) * (_flyDistance / flyWidth);
                newPos += normal * F * flyWidth;
            }

            // The heading from the current position to the next one is used both for the raycast
            // and for the rotation.
            UnityEngine.Vector3 newDir = newPos - _thisTranform.position;
            newDir.Normalize();

            bool toDestory = false;
            float flyDelta = UnityEngine.Vector3.Distance(_thisTranform.position, newPos);
            // Steps of 0.1 or shorter skip hit detection entirely.
            if (flyDelta > 0.1f) {
                DetectMoveDestory(newDir, flyDelta, ref newPos);
                toDestory = _toDestory;
            }

            if (toDestory) {
                // A hit during this step snaps the missle to the recorded destroy position instead
                // of newPos.
                _thisTranform.position = _destoryPosition;
            } else {
                // The local -x axis serves as the missle's forward; FromToRotation turns it toward
                // the heading.
                UnityEngine.Vector3 dirBase = new UnityEngine.Vector3(-1f, 0f, 0f);
                UnityEngine.Quaternion a = UnityEngine.Quaternion.FromToRotation(dirBase, newDir);
                _thisTranform.rotation = a;
                _thisTranform.position = newPos;
            }
        } else {

            // A zero _direction, for example when posEnd equals the start, leaves the missle in
            // place.
            if (_direction.magnitude > 0.0f) {
                UnityEngine.Vector3 newPos = _thisTranform.position;
                UnityEngine.Vector3 flyDis = _direction * speed * MDGameManager.deltaTimeGame;
                newPos += flyDis;

                bool toDestory = false;
                if (flyDis.magnitude > 0.1f) {
                    DetectMoveDestory(_direction, flyDis.magnitude, ref newPos);
                    toDestory = _toDestory;
                }

                if (toDestory) {
                    _thisTranform.position = _destoryPosition;
                } else {
                    _thisTranform.position = newPos;
                    UnityEngine.Vector3 v0 = _posStart;
                    UnityEngine.Vector3 v1 = _thisTranform.position;
                    v0.y = 0f;
                    v1.y = 0f;
                    // The range check uses the start and the current position with y zeroed on
                    // both.
                    if (MDHelper.GetDistanceNoZ(v0, v1) >= distance) {
                        SetDestory(_thisTranform.position, destroyMakeDamage, null);
                    }
                }

            }
        }
    }
    /// <summary>
    /// Raycasts the step against the opposing actors' hit layers plus one fixed extra layer bit,
    /// and passes each hit to HitActor in array order. Returns true if any hit damaged an actor;
    /// wall contacts return false from HitActor. For a rebounding missle that passes through
    /// bodies, the first effective hit ends the scan and moves newPos to the hit point.
    /// </summary>
    bool DetectMoveDestory(UnityEngine.Vector3 dir, float delta, ref UnityEngine.Vector3 newPos) {
        bool hitSomething = false;

        int wallLayer = MDHelper.GetActorHitLayer(faction);
        wallLayer |= 32768;

        _hits = UnityEngine.Physics.RaycastAll(_thisTranform.position, dir, delta, wallLayer);
        if (_hits != null) {
            for (int i = 0; i < _hits.Length; i++) {
                UnityEngine.RaycastHit hit = _hits[i];
                if (HitActor(hit.collider, hit.point)) {
                    hitSomething = true;
                    if (reboundCount > 0 && throughBody) {
                        newPos = hit.point;

                        // If FindNextActor just chose a new target and fewer actors have been hit
                        // than reboundCount, the destroy that HitActor requested is cancelled so
                        // the missle flies on.
                        if (_lstHitActor.Count < reboundCount && _foundNewTarget) {
                            _toDestory = false;
                            _destoryTime = -1f;
                        }
                        break;
                    }
                }
            }
        }

        return hitSomething;
    }
    /// <summary>
    /// Finishes the missle: it waits out the delay, then deals optional final damage, spawns the
    /// trigger effects and a sub-missle, adds combo, releases the effects and raises DeadEvent.
    /// Example: destoryDelayTime 0.3 with SetDestory at 5.0 returns early until timeGame reaches
    /// 5.3.
    /// </summary>
    void DestroyMissle(UnityEngine.Vector3 pos, bool makeDamage) {

        if (destoryDelayTime != 0.0f && !_ignoreDestoryDelay) {
            if (MDGameManager.timeGame < _destoryTime + destoryDelayTime) {
                return;
            }
        }
        bool onAir = false;
        // A height of 4 or more selects triggerFXAir and keeps onLand from snapping the position
        // to y = 0.
        if (pos.y >= 4f) {
            onAir = true;
        }
        if (!onAir && onLand) {
            pos.y = 0f;
        }

        // Final damage spans from the launch point to the destroy position.
        if (makeDamage) {
            _damageObject.posStart = _posStart;
            _damageObject.posEnd = pos;
            _damageObject.DoDamage();

        }

        pos.z = -1f;

        _dead = true;

        // Disabling the component stops further Update calls, although the current Update still
        // runs to its end.
        enabled = false;
        if (onAir && triggerFXAir != MDFX.FX_TYPE.None) {
            MDHelper.GetFXManager().ActiveFX(triggerFXAir, pos, 0, string.Empty, gameObject.layer);
        } else {
            if (triggerFX != MDFX.FX_TYPE.None) {
                MDHelper.GetFXManager().ActiveFX(triggerFX, pos, 0, string.Empty, gameObject.layer);
            }
        }

        if (subMissle != null) {
            // The sub-missle is aimed 100 units along the parent's direction and gets the parent's
            // range and damage object. SetDamageObject resets that damage object.
            MDMissle missle = parentSkill.CreateMissle(subMissleName, pos, pos + _direction * 100f, 0f, 0f, faction);
            missle.distance = distance;
            missle.SetDamageObject(_damageObject);
        }

        // Charged inputs add one combo for each actor hit during this flight.
        if (inputType == MDSkill.INPUT_TYPE.Storage_Actor || inputType == MDSkill.INPUT_TYPE.Storage_Button) {
            if (_lstHitActor.Count > 0) {
                MDHelper.GetHero().AddComboCount(_lstHitActor.Count);
            }
        }
        if (_attachFX != null) {
            // The attached effect is either killed, or has its emitter stopped and is moved under
            // the FX manager so it no longer follows this pooled object.
            if (attachFXAutoDestory == false) {
                MDHelper.GetFXManager().KillFX(_attachFX);
            } else {
                _attachFX.EnableEmitter(false);
                _attachFX.transform.parent = MDHelper.GetFXManager().transform;
            }
            _attachFX = null;
        }
        if (subParticleSystem != null) {
            subParticleSystem.Clear();
            subParticleSystem.Stop();
            subParticleSystem.gameObject.SetActive(false);
        }

        DeadEvent(this);
    }

    void OnDestroy() {
    }

    /// <summary>
    /// Decides what a contact means and returns true only when damage was dealt to an actor. On a
    /// non-actor layer, anything that is neither a weapon layer nor named "Missle_Body" plays hit
    /// effects and requests a destroy. Actors of the same faction, and actors whose
    /// CanHitActorCollision refuses the contact, are ignored.
    /// </summary>
    bool HitActor(UnityEngine.Collider otherCollider, UnityEngine.Vector3 pos) {

        bool hitActor = false;
        bool hitEffective = false;
        bool hitSomeThing = false;
        //hit wall
        if (MDHelper.IsActorLayer(otherCollider.gameObject.layer) == false) {
            if (!MDHelper.IsWeaponLayer(otherCollider.gameObject.layer) && otherCollider.gameObject.name != "Missle_Body") {
                if (this.hitFX != MDFX.FX_TYPE.None) {
                    MDHelper.GetFXManager().ActiveFX(this.hitFX, pos, 0, string.Empty, gameObject.layer);
                }
                if (string.IsNullOrEmpty(this.hitSound) == false) {
                    MDHelper.GetSoundManager().PlaySound(this.hitSound, false, false, false);
                }
                SetDestory(pos, this.destroyMakeDamage, null);
                hitSomeThing = true;
            }
            return hitEffective;
        }
        MDActor actor = MDHelper.GetCollisionActor(otherCollider.gameObject);
        if (actor == null) {
            return hitEffective;
        }
        if (actor.GetFaction() != this.faction) {
            if (actor.CanHitActorCollision(parentActor, otherCollider.gameObject)) {
                hitActor = true;
            } else {
                return hitEffective;
            }
        } else {
            return hitEffective;
        }
        // True here means the missle may pass through. That holds only for throughBody, and not
        // for air actors when noThroughAirBody is set, or for boss actors.
        bool toDestory = throughBody;
        if (actor.onAir && noThroughAirBody) {
            toDestory = false;
        }
        if (toDestory && actor != null) {
            if (MDHelper.IsBossActorType(actor.actorProperty.actorType)) {
                toDestory = false;
            }
        }

        // Without hitBody, no direct damage is dealt. The missle stops at any actor it cannot
        // pass, and destroyMakeDamage decides whether area damage follows.
        if (!hitBody) {
            if (!toDestory) {
                SetDestory(pos, this.destroyMakeDamage, actor);
                hitSomeThing = true;
            }
            return hitEffective;
        }
        if (hitActor) {

            if (throughBody) {

                if (!HasHitActor(actor)) {
                    _damageObject.target = actor;
                    _damageObject.posStart = _posStart;
                    _damageObject.posEnd = pos;
                    _damageObject.collisionObject = otherCollider.gameObject;
                    // The damage index is the number of actors hit before this one: 0 for the
                    // first hit, 1 for the second, and so on.
                    _damageObject.SetDamageIndex(_lstHitActor.Count);

                    _damageObject.DoDamage();
                    hitEffective = true;
                    _lstHitActor.Add(actor);
                    CheckTask(actor);

                    if (this.hitFX != MDFX.FX_TYPE.None) {
                        MDHelper.GetFXManager().ActiveFX(this.hitFX, pos, 0, string.Empty, gameObject.layer);
                    }
                    if (string.IsNullOrEmpty(this.hitSound) == false) {
                        MDHelper.GetSoundManager().PlaySound(this.hitSound, false, false, false);
                    }

                    // Example with reboundCount 2: the first two hits retarget through
                    // FindNextActor and raise the index to 2, and the third hit destroys the
                    // missle. Finding no target within reboundDistance also destroys it.
                    if (reboundCount > 0) {
                        if (_currentReboundIndex >= reboundCount) {
                            SetDestory(pos, false, null);
                            hitSomeThing = true;
                        } else {
                            if (!FindNextActor(pos)) {
                                SetDestory(pos, false, null);
                                hitSomeThing = true;
                            }
                        }
                    }

                    // hitCountMax caps how many actors one missle can damage; 0 means no cap.
                    if (!hitSomeThing && hitCountMax > 0 && _lstHitActor.Count >= hitCountMax) {
                        SetDestory(pos, false, null);
                        hitSomeThing = true;
                    }

                    if (!toDestory) {
                        SetDestory(pos, destroyMakeDamage, actor);
                        hitSomeThing = true;
                    }
                }
            } else {
                // A missle that does not pass through bodies damages only its first actor, then
                // stops without extra area damage.
                if (_lstHitActor.Count <= 0) {
                    _damageObject.target = actor;
                    _damageObject.posStart = _posStart;
                    _damageObject.posEnd = pos;
                    _damageObject.collisionObject = otherCollider.gameObject;
                    _damageObject.SetDamageIndex(_lstHitActor.Count);

                    _damageObject.DoDamage();
                    hitEffective = true;
                    _lstHitActor.Add(actor);
                    CheckTask(actor);
                    if (this.hitFX != MDFX.FX_TYPE.None) {
                        MDHelper.GetFXManager().ActiveFX(this.hitFX, pos, 0, string.Empty, gameObject.layer);
                    }
                    if (string.IsNullOrEmpty(this.hitSound) == false) {
                        MDHelper.GetSoundManager().PlaySound(this.hitSound, false, false, false);
                    }
                    SetDestory(pos, false, actor);
                    hitSomeThing = true;
                }
            }
        }

        return hitEffective;

    }
    /// <summary>
    /// Only records the request; Update performs it through DestroyMissle. A later call overwrites
    /// the position, the damage flag and the delay start.
    /// </summary>
    void SetDestory(UnityEngine.Vector3 pos, bool toDamage, MDActor target) {
        _toDestory = true;
        _destoryPosition = pos;
        _toDestoryDamage = toDamage;
        _destoryTime = MDGameManager.timeGame;
        if (string.IsNullOrEmpty(triggerAnimation) == false) {
            boneAnimation.CrossFade(triggerAnimation);
        }

        // attachToBody sticks the missle to the hit actor at the contact offset until it is
        // destroyed.
        if (attachToBody && target != null) {
            _attachToTargetActor = target;
            _attachOffect = pos - _attachToTargetActor.transform.position;
        }
    }

    public void MissleTriggerHit(SmoothMoves.ColliderTriggerEvent MissleTriggerHit) {
        if (_dead) {
            return;
        }
        // Only OnStay trigger events count as hits.
        if (MissleTriggerHit.triggerType == SmoothMoves.ColliderTriggerEvent.TRIGGER_TYPE.OnStay) {
            HitActor(MissleTriggerHit.otherCollider, MissleTriggerHit.otherColliderClosestPointToBone);
        }
    }

    /// <summary>
    /// BLACK missles hit red bodies and move to the black weapon layer, and RED missles the
    /// reverse. Other factions leave the layers unchanged.
    /// </summary>
    public void SetFaction(FACTION f) {
        faction = f;
        if (faction == FACTION.BLACK) {
            _hitLayer = OBJECT_LAYER.Collider_Body_Red;
            MDHelper.ChangeLayersRecursively(gameObject.transform, (int)OBJECT_LAYER.Weapon_Black);
        }
        if (faction == FACTION.RED) {
            _hitLayer = OBJECT_LAYER.Collider_Body_Black;
            MDHelper.ChangeLayersRecursively(gameObject.transform, (int)OBJECT_LAYER.Weapon_red);
        }
    }

    /// <summary>
    /// The damage object comes from the skill and is reset each time a missle takes it.
    /// </summary>
    public void SetDamageObject(MDDamage damage) {
        _damageObject = damage;
        _damageObject.Reset();
    }

    void DestoryByWall() {
        DestroyMissle(_thisTranform.position, false);
    }

    bool HasHitActor(MDActor actor) {
        bool rs = false;
        foreach (MDActor i in _lstHitActor) {
            if (i == actor) {
                rs = true;
                break;
            }
        }
        return rs;
    }

    /// <summary>
    /// Marks a task on the hit actor finished when the input type matches: Hit_Button for
    /// Shoot_Soldier, Storage_Button for Hard_Shoot_Soldier, and either actor input for
    /// Shoot_Back_soldier.
    /// </summary>
    void CheckTask(MDActor target) {

        if (target.attachTask == MDTaskManager.TASK_ID.Shoot_Soldier &&
            inputType == MDSkill.INPUT_TYPE.Hit_Button) {

            MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Shoot_Soldier, true);

        } else if (target.attachTask == MDTaskManager.TASK_ID.Hard_Shoot_Soldier &&
            inputType == MDSkill.INPUT_TYPE.Storage_Button) {
            MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Hard_Shoot_Soldier, true);

        } else if (target.attachTask == MDTaskManager.TASK_ID.Shoot_Back_soldier) {
            if (inputType == MDSkill.INPUT_TYPE.Hit_Actor || inputType == MDSkill.INPUT_TYPE.Storage_Actor) {
                MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Shoot_Back_soldier, true);
            }

        }
    }

    /// <summary>
    /// Called for each active missle when an actor is removed. It stops following that actor and
    /// skips the destroy delay, so a pending destroy completes on the next Update.
    /// </summary>
    public void OnActorDestory(MDActor actor) {
        if (_attachToTargetActor == actor) {
            _attachToTargetActor = null;
            _ignoreDestoryDelay = true;
        }
    }

    /// <summary>
    /// Picks the nearest un-hit target within reboundDistance of fromPos and counts one rebound.
    /// Standing box actors are preferred, and opponents are searched only when no box qualifies.
    /// Example: reboundDistance 8 with a box at 6 and a monster at 3 picks the box.
    /// </summary>
    public bool FindNextActor(UnityEngine.Vector3 fromPos) {
        bool rs = false;
        _foundNewTarget = false;
        if (reboundCount > 0 && _currentReboundIndex < reboundCount) {
            MDActorSpawner boxSpawner = MDHelper.GetBoxSpawner();
            MDActorSpawner opponentSpawner = MDHelper.GetOpponentActorSpawner(faction);

            MDActor targetActor = null;
            UnityEngine.Vector3 targetPos = UnityEngine.Vector3.zero;
            float targetDis = float.MaxValue;
            if (boxSpawner.GetActorCount() > 0) {
                System.Collections.Generic.List<MDActor> boxList = boxSpawner.GetActorList();
                foreach (MDActor item in boxList) {
                    if (!HasHitActor(item) && item.actorState.State == ACTOR_STATE.STAND) {
                        UnityEngine.Vector3 actorPos = item.GetHeartPosition();
                        float dis = UnityEngine.Vector3.Distance(fromPos, actorPos);
                        if (dis < targetDis) {
                            if (dis <= reboundDistance) {
                                targetPos = actorPos;
                                targetActor = item;
                                targetDis = dis;
                            }
                        }
                    }
                }
            }

            if (targetActor == null) {
                System.Collections.Generic.List<MDActor> monsterList = opponentSpawner.GetActorList();
                foreach (MDActor item in monsterList) {
                    if (!HasHitActor(item)) {
                        UnityEngine.Vector3 actorPos = item.GetHeartPosition();
                        float dis = UnityEngine.Vector3.Distance(fromPos, actorPos);
                        if (dis < targetDis) {
                            if (dis <= reboundDistance) {
                                targetPos = actorPos;
                                targetActor = item;
                                targetDis = dis;
                            }
                        }
                    }
                }
            }

            if (targetActor != null) {
                // Retargets the end point, the damage target, the direction and the rotation
                // toward the new actor's heart position.
                posEnd = targetPos;
                _damageObject.target = targetActor;
                _direction = posEnd - fromPos;
                _direction.Normalize();
                UnityEngine.Vector3 dirBase = new UnityEngine.Vector3(-1f, 0f, 0f);
                UnityEngine.Quaternion a = UnityEngine.Quaternion.FromToRotation(dirBase, _direction);
                transform.rotation = a;

                _currentReboundIndex++;
                _foundNewTarget = true;
                rs = true;
            }

        }

        return rs;
    }

    /// <summary>
    /// Clears per-flight state for reuse from the pool, leaving configured fields, faction and
    /// scale untouched. PrepareMissle must follow to set the start, direction and timing.
    /// </summary>
    public void ResetMissle() {

        _dead = false;
        _totalTime = 0.0f;
        _startTime = 0.0f;
        _flyDistance = 0.0f;
        _direction = UnityEngine.Vector3.zero;
        inputType = MDSkill.INPUT_TYPE.None;

        _destoryPosition = UnityEngine.Vector3.zero;
        _toDestoryDamage = false;
        _toDestory = false;
        _destoryTime = 0f;
        _ignoreDestoryDelay = false;
        _attachToTargetActor = null;
        _timeDamage = 0.0f;
        _madeDamageTimes = 0;

        _attachFX = null;

        _currentReboundIndex = 0;

        _lstHitActor.Clear();

        if (_damageObject != null) {
            _damageObject.Reset();
        }


    }

    public void PrepareMissle() {

        _thisTranform = transform;

        if (string.IsNullOrEmpty(fireSound) == false) {
            MDHelper.GetSoundManager().PlaySound(fireSound, false, false, false);
        }
        // The start is flattened to z = 0. Flight time is the horizontal distance divided by
        // speed; for example, 20 units at speed 10 gives 2 seconds.
        _posStart = _thisTranform.position;
        _posStart.z = 0.0f;
        _totalTime = MDHelper.GetDistanceNoY(posEnd, _posStart) / speed;
        _startTime = MDGameManager.timeGame;
        _flyDistance = 0.0f;
        _direction = posEnd - _posStart;
        _direction.Normalize();
        _dead = false;
        // With scaleTime greater than 0, UpdateScale grows the missle from vecScaleStart to
        // vecScaleEnd from launch onward.
        if (scaleTime > 0f) {
            _scaleMissle = true;
        } else {
            _scaleMissle = false;
        }
        UpdateScale();

        if (attachFX != MDFX.FX_TYPE.None) {
            // The attached effect is parented at the missle's origin with identity rotation, so it
            // moves with the missle.
            MDFX fx = MDHelper.GetFXManager().CreateFX(attachFX, transform.position, -1, string.Empty, gameObject.layer, true);
            if (fx != null) {
                fx.attachType = MDFX.ATTACH_TYPE.Attach_To_Bone;
                fx.transform.parent = transform;
                fx.transform.localRotation = UnityEngine.Quaternion.identity;
                fx.transform.localPosition = UnityEngine.Vector3.zero;
                _attachFX = fx;
            }
        }
        if (subParticleSystem != null) {
            subParticleSystem.gameObject.SetActive(true);
            subParticleSystem.Play();
        }
    }

    /// <summary>
    /// Interpolates the scale linearly over scaleTime from _startTime. Example: scaleTime 0.5 with
    /// 0.25 seconds elapsed gives the midpoint; once the time is up, the scale is set to
    /// vecScaleEnd and scaling stops.
    /// </summary>
    private void UpdateScale() {

        if (_scaleMissle && scaleTime > 0f) {
            if (MDGameManager.timeGame >= (_startTime + scaleTime)) {
                _currentScale = vecScaleEnd;
                transform.localScale = _currentScale;
                _scaleMissle = false;
            } else {
                float delta = (MDGameManager.timeGame - _startTime) / scaleTime;
                _currentScale = vecScaleStart * (1f - delta) + vecScaleEnd * (delta);
                transform.localScale = _currentScale;
            }
        }
    }
    private void UpdateOriginalScale() {
        // Only the first nonzero capture is kept, so pooled reuse does not compound earlier
        // multipliers.
        if (_scaleOriginal == UnityEngine.Vector3.zero) {
            _scaleOriginal = transform.localScale;
        }
    }
    /// <summary>
    /// Scales from the captured original and forces z to 1. Example: an original of (2,2,1) with f
    /// 1.5 gives (3,3,1).
    /// </summary>
    public void SetMissleScale(float f) {
        UpdateOriginalScale();
        UnityEngine.Vector3 vec = _scaleOriginal * f;
        vec.z = 1f;
        transform.localScale = vec;
    }

}
