/*
 * Drives a player-controlled ranged hero: it reads touch and mouse input, turns the hand bones and
 * a stretched aim-line mesh toward a chosen point or actor, and fires the equipped MDWeapon's
 * skill once charged energy allows it. Each frame, Update advances the rampage timer, energy
 * charge and freeze state, then either resolves a pending strategy's target tap or handles aiming
 * input, re-aims at the tracked target and returns the actor to standing. Combo hits fill a
 * rampage meter that grants a timed full-power mode. Weapon changes and strategy casts are
 * mirrored to other Photon clients by RPC, and scene references are pulled from the shared
 * MDHeroProp object before Start runs.
 */
using UnityEngine;
using SmoothMoves;
using PreviewLabs;

/// <summary>
/// 远程攻击玩家基类
/// </summary>
public class MDHero : Photon.MonoBehaviour
{
    #region Delegate

    #endregion

    #region Constant

    public enum STATE
    {
        Standing = 0,
        Attacking,
        Dying
    }

    #endregion

    #region Public

    /// <summary>
    /// Skeleton whose "Hand Controller L" and "Hand Controller R" bones are rotated to point the
    /// arms along the aim direction.
    /// </summary>
    public BoneAnimation boneAnimation;

    public AudioSource soundShoot;

    public AudioSource soundHit;

    private GameObject leftJoystick;

    private GameObject rightJoystick;

    public MDActor heroActor;

    /// <summary>
    /// Candidate weapons on this hero; DoChangeWeapon and ChangeWeapon(type) pick the active one
    /// from this array by name or type.
    /// </summary>
    public MDWeapon[] weapons;

    /// <summary>
    /// Active weapon; its energyTime, energyPercentHeavy and skills drive charging and shooting, so
    /// it must be set before the first Update.
    /// </summary>
    public MDWeapon weapon;

    /// <summary>
    /// Rampage length in seconds; InitTown overwrites this inspector value from the Rampage
    /// strategy item during Awake.
    /// </summary>
    public float rampageTime = 5f;

    /// <summary>
    /// Freeze length in seconds; SetWeaponRed replaces it with the duration passed in when a freeze
    /// starts.
    /// </summary>
    public float freezeTime = 2f;

    /// <summary>
    /// Bounds for the random wait between idle animation variations picked in CheckState.
    /// </summary>
    public float idleRateMin;

    public float idleRateMax;

    /// <summary>
    /// Idle animation clip names; when empty, CheckState plays no idle variation.
    /// </summary>
    public string[] idle;

    /// <summary>
    /// When true, UpdateAimTarget fires by itself whenever energy is full and a target is tracked,
    /// and a released tap tries to lock onto an actor.
    /// </summary>
    public bool autoShoot;

    //////////////////////////////////////////////////////////////////////////

    private Vector3 _AttackEulerAngles = new Vector3(0, 60f, 0);

    /// <summary>
    /// Rampage/combo meter; SetControl clears it to null, while UpdateWeaponRampage calls it
    /// without a null check.
    /// </summary>
    private MDUIEnergyProgress energyProgress;

    private UISlider sliderEnergy;

    private UISlider sliderHealth;

    private Camera mainCamera;

    private MDUIItemSlot weaponItemSlot;

    private GameObject aimLine;

    private GameObject aimPrivot;

    private UILabel labelMoney;

    // 玩家Control所在层
    private int _Hero_Control_Layer = 14;

    /// <summary>
    /// True while rampage is active; energy is held at maximum and shots skip the heavy-charge
    /// threshold.
    /// </summary>
    private bool rampageState;

    private float rampagePercent;

    private float timeRampageStart;

    /// <summary>
    /// Shared hit buffer reused by every world raycast here, so its contents only describe the most
    /// recent cast.
    /// </summary>
    private RaycastHit _hit = new RaycastHit();

    private FACTION _faction = FACTION.RED;

    /// <summary>
    /// true once the user has pressed the on-screen shoot button (set by PressShoot or
    /// SetShootBrnPress); UpdateInput2 then aims by second touch or auto-aim instead of by tap.
    /// </summary>
    private bool _energyInc = false;

    private bool btnShootDown = false;

    // 玩家是否可操作
    private bool _heroControl = true;

    /// <summary>
    /// Strategy created by StartStrategy that is still waiting for a target tap; while set with a
    /// target type other than None, Update routes input to UpdateStragegy.
    /// </summary>
    private MDStrategy _strategy = null;

    private int _comboCount = 0;

    /// <summary>
    /// Combo hits counted toward rampage; frozen during rampage and reaching _comboRampageMax
    /// starts it.
    /// </summary>
    private int _comboRampageCount = 0;

    private int _comboRampageMax = 100;

    /// <summary>
    /// Game time of the last combo hit; 0 means no combo is running.
    /// </summary>
    private float _comboTime = 0f;

    /// <summary>
    /// Seconds after the last hit in which a new hit extends the combo; DoChangeWeapon sets it to
    /// 2.8 when a weapon matches.
    /// </summary>
    private float _comboDuration = 0f;

    private bool _showAimLine = false;

    /// <summary>
    /// Highest combo reached; CopyHero carries it over and GetComboMax exposes it.
    /// </summary>
    private int _comboMax = 0;

    private string _victoryAnimation;

    private float _freezeStartTime = 0f;

    private float _idleRate;

    private float _idleTime;

    // storage actor bullet
    private int _bulletCount = -1;

    private float _noBulletTipTime = -1;

    /// <summary>
    /// Actor currently locked on; cleared when OnActorDeadEvent reports it dead.
    /// </summary>
    private MDActor _aimTargetActor = null;

    private Vector3 _aimTargetPosition;

    /// <summary>
    /// Whether _aimTargetPosition is a valid aim point when no actor is locked; SetAimTarget(null)
    /// recomputes it from the opponent list.
    /// </summary>
    private bool _hasTargetPosition = false;

    #endregion

    #region Property

    #endregion

    #region Main

    /// <summary>
    /// Runs before Start, so InitHero and InitTown set HUD bindings, health, armor and rampageTime
    /// before Start uses the aim pivot and weapon.
    /// </summary>
    private void Awake()
    {
        leftJoystick = GameObject.Find("Joystick L");
        rightJoystick = GameObject.Find("Joystick R");

        // Listens for any actor's death so a dead locked target gets released.
        heroActor.DeadEvent += OnHeroActorDeadEvent;
        MDHelper.GetActorInfoManager().DeadEvent += OnActorDeadEvent;

        InitHero();
        InitTown();

        // Schedules the first idle variation a random interval after the current game time.
        _idleRate = Random.Range(idleRateMin, idleRateMax);
        _idleTime = MDGameManager.timeGame;
    }

    /// <summary>
    /// Copies scene object references from the MDHeroProp found at "GameScene/HeroProp", so that
    /// object must exist when this runs.
    /// </summary>
    public void InitHero()
    {
        MDHeroProp prop = GameObject.Find("GameScene/HeroProp").GetComponent<MDHeroProp>();

        aimLine = prop.aimLine;
        aimPrivot = prop.aimPrivot;
        mainCamera = prop.mainCamera;
        weaponItemSlot = prop.weaponItemSlot;
        labelMoney = prop.labelMoney;

        aimLine.SetActive(false);

        // Aim line starts hidden but allowed to show; input and targeting turn it on later.
        _showAimLine = true;
      
        energyProgress = prop.energyProgress;
        sliderEnergy = prop.sliderEnergy;
        // In network games the BLACK-faction hero uses the second health slider, so each side's
        // bar is separate.
        if (MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_game && heroActor.GetFaction() == FACTION.BLACK)
        {
            sliderHealth = prop.sliderHealth2;
        }
        else
        {
            sliderHealth = prop.sliderHealth;
        }
        heroActor.healthyHud = sliderHealth;
        heroActor.energyHud = sliderEnergy;

        // Faction changes rebind HUD sliders and spawner limits through OnFactionEvent.
        heroActor.FactionEvent += OnFactionEvent;

        InitForSolution();
    }

    /// <summary>
    /// Order matters: InitAimLine needs the pivot and bones, and InitWeapon sets stats before the
    /// rampage meter is reset.
    /// </summary>
    private void Start()
    {
        InitScene();
        InitAimLine();
        UpdateMoneyLabel();

        InitWeapon();

        InitAvator();

        SetRampageState(false);

        _idleTime = MDGameManager.timeGame;
    }

    private void InitWeapon()
    {
        // The owning client equips its chosen weapon and broadcasts it; a remote copy reads the
        // type saved under "OtherHeroWeapon" and equips locally without re-broadcasting.
        if (photonView.isMine)
        {
            ChangeWeapon(weapon.weaponName);
        }
        else
        {
            MDWeapon.WEAPON_TYPE type = (MDWeapon.WEAPON_TYPE)PreviewLabs.PlayerPrefs.GetInt("OtherHeroWeapon");
            MDWeapon.tagWeaponInfo info = MDHelper.GetWeaponManager().GetWeaponInfo(type);
            if (info != null)
            {
                DoChangeWeapon(info.weaponName, info.grade);
            }
        }
    }

    /// <summary>
    /// Places the aim pivot on the faction's side of the field, mirrored on x, and aims diagonally
    /// down toward the other side.
    /// </summary>
    private void InitAimLine()
    {
        if (_heroControl)
        {
            if (heroActor.GetFaction() == FACTION.BLACK)
            {
                aimPrivot.transform.position = new Vector3(11.77662f, 6.568743f, 0);
                FaceToDirection(new Vector3(-1f, -1f, 0f));
            }
            else
            {
                aimPrivot.transform.position = new Vector3(-11.77662f, 6.568743f, 0);
                FaceToDirection(new Vector3(1f, -1f, 0f));
            }
        }
    }

    private void InitScene()
    {
        MDHelper.GetSceneControl().UpdateHeroScene(this);
    }

    // Equit Avator 
    private void InitAvator()
    {
        string avatorType;
        if (photonView.isMine)
        {
           avatorType = MDHelper.GetPlayer().GetCurrentAvatorType();
           gameObject.GetComponent<MDActorAvator>().EquitAvator(avatorType);
        }
        else
        {
            avatorType = PreviewLabs.PlayerPrefs.GetString("OtherHeroAvator");
            gameObject.GetComponent<MDActorAvator>().EquitAvator(avatorType);
        }
    }

    /// <summary>
    /// Dead, victorious or reviving heroes and heroes without control skip the whole frame,
    /// including timers.
    /// </summary>
    private void Update()
    {
        if (heroActor.actorState.State == ACTOR_STATE.DIE ||
            heroActor.actorState.State == ACTOR_STATE.VICTORY ||
            heroActor.actorState.State == ACTOR_STATE.REVIVE)
        {
            return;
        }

        if (!_heroControl)
        {
            return;
        }

        UpdateRampage();
        UpdateEnergy();
        UpdateWeaponRed();

        // While frozen only timers advance; aiming and shooting wait until UpdateWeaponRed ends
        // the freeze.
        if (heroActor.actorState.State == ACTOR_STATE.WEAPON_RED)
        {
            return;
        }

        if (_heroControl)
        {
            // A pending strategy with a target type takes over input until a target is tapped.
            if (_strategy != null && _strategy.targetType != MDStrategy.Strategy_TargetType.None)
            {
                UpdateStragegy();
            }
            else
            {
                UpdateInput2();
            }

            UpdateAimTarget();

            UpdateActor();
        }

        CheckState();
    }

    /// <summary>
    /// Returns the hero to standing once no skill is playing, unless it is frozen, dead or
    /// victorious.
    /// </summary>
    private void UpdateActor()
    {
        if (heroActor.actorState.State != ACTOR_STATE.WEAPON_RED &&
            heroActor.actorState.State != ACTOR_STATE.DIE &&
            heroActor.actorState.State != ACTOR_STATE.VICTORY)
        {
            if (heroActor.CurrentSkill == null || heroActor.CurrentSkill.IsPlaying() == false)
            {
                heroActor.Stand(false);
            }
        }
    }

    // 使用战略
    private void UpdateStragegy()
    {
        if (MDHelper.GetGameManager().IsPause())
        {
            return;
        }

        // Skips frames where game time still equals the recorded pause time.
        if (MDGameManager.pauseTime == MDGameManager.timeGame)
        {
            return;
        }

        // A strategy target is chosen on release of the primary button or touch.
        if (Input.GetMouseButtonUp(0))
        {
            int layerMask = 0;
            FACTION faction = heroActor.GetFaction();
            if (_strategy.targetType == MDStrategy.Strategy_TargetType.Actor)
            {
                // Picks which side's bodies can be hit: a RED caster targeting friends or a BLACK
                // caster targeting enemies both need red bodies, the other two cases black bodies.
                if ((faction == FACTION.RED && _strategy.friend) ||
                    (faction == FACTION.BLACK && !_strategy.friend))
                {
                    layerMask = 1 << (int)OBJECT_LAYER.Collider_Body_Red;
                }
                else
                {
                    layerMask = 1 << (int)OBJECT_LAYER.Collider_Body_Black;
                }
            }
            else if (_strategy.targetType == MDStrategy.Strategy_TargetType.Background)
            {
                layerMask = 1 << _Hero_Control_Layer;
            }

            Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
            // If layerMask is still 0 the raycast can hit nothing, so no target is accepted.
            if (Physics.Raycast(ray, out _hit, float.PositiveInfinity, layerMask) && !IsOnUILayer(Input.mousePosition))
            {
                Vector3 pos = _hit.point;
                // Actor strategies need the hit body collider; its MDActor lives two transforms
                // above it.
                if (_strategy.targetType == MDStrategy.Strategy_TargetType.Actor && _hit.collider.name == "CollisionObject")
                {
                    MDActor target = _hit.transform.parent.parent.GetComponent<MDActor>();
                    if (target != null)
                    {
                        PlayStartStrategy(faction, target, pos, heroActor.direction);
                    }
                }
                else
                {
                    // Ground targets are flattened to y = 0 before casting.
                    pos.y = 0f;
                    PlayStartStrategy(faction, null, pos, heroActor.direction);
                }

                // The strategy is consumed even when PlayStartStrategy skips it on a non-owning
                // hero, and the tip is replaced by an empty one.
                _strategy = null;
                MDHelper.GetUIManager().GetSceneUI().ShowTipContent(string.Empty, 1f);
            }
        }
    }

    /// <summary>
    /// Handles aiming on two paths: with the shoot button held, a second touch steers aim or the
    /// primary press auto-aims; otherwise a press aims at the tapped ground point and a release may
    /// lock or fire.
    /// </summary>
    private void UpdateInput2()
    {
        if (MDHelper.GetGameManager().IsPause())
        {
            return;
        }

        if (MDGameManager.pauseTime == MDGameManager.timeGame)
        {
            return;
        }

        if (heroActor.actorState.State == ACTOR_STATE.VICTORY)
        {
            return;
        }

        if (btnShootDown)
        {
            // Touch index 1 is the finger beside the one holding the shoot button; it steers aim
            // while the weapon is off cooldown.
            if (Input.touchCount > 1)
            {
                if (weaponItemSlot.IsCD())
                {
                    return;
                }

                Touch touch = Input.GetTouch(1);
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
                {
                    int layerMask = 1 << _Hero_Control_Layer;
                    
                    Ray ray = mainCamera.ScreenPointToRay(touch.position);
                    if (Physics.Raycast(ray, out _hit, float.PositiveInfinity, layerMask) && !IsOnUILayer(touch.position))
                    {
                        Vector3 hitPoint = _hit.point;

                        Vector3 dir = hitPoint - aimPrivot.transform.position;

                        FaceToDirection(dir);
                    }
                }
            }
            else if (Input.GetMouseButton(0))
            {
                AutoAim();
            }
            else
            {
                // 抬起
                btnShootDown = false;
                aimLine.SetActive(false);
            }
        }

        if (!btnShootDown)
        {
            if (Input.GetMouseButton(0))
            {
                // 按下
                if (weaponItemSlot.IsCD())
                {
                    Debug.Log("weaponItemSlot.IsCD");
                    return;
                }
                int layerMask = 1 << _Hero_Control_Layer;

                Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out _hit, float.PositiveInfinity, layerMask) && !IsOnUILayer(Input.mousePosition))
                {
                    Vector3 hitPoint = _hit.point;
                    // Accepts only points in front of the hero: the x offset from the pivot must
                    // share the sign of direction.x. With direction.x = 1 and pivot x = -11.78, a
                    // hit at x = -5 gives 6.78 > 0 and is accepted; x = -15 is ignored but the aim
                    // line still shows.
                    if ((hitPoint.x - aimPrivot.transform.position.x) * heroActor.direction.x > 0)
                    {
                        FaceToDirection(hitPoint - aimPrivot.transform.position);

                        SetAimTargetPosition(true, hitPoint);
                        SetAimTarget(null);
                    }
 
                    if (_showAimLine)
                    {
                        aimLine.SetActive(true);
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                aimLine.SetActive(false);

                int layerMask = 1 << _Hero_Control_Layer;
                Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out _hit, float.PositiveInfinity, layerMask) && !IsOnUILayer(Input.mousePosition))
                {
                    // With autoShoot, the release first tries to lock onto an actor under the
                    // pointer and otherwise keeps the ground point, using the same facing test.
                    if (autoShoot)
                    {
                        Vector3 hitPoint = _hit.point;

                        if ((hitPoint.x - aimPrivot.transform.position.x) * heroActor.direction.x > 0)
                        {
                            if (!CheckAimTarget(Input.mousePosition))
                            {
                                SetAimTargetPosition(true, _hit.point);
                                SetAimTarget(null);
                            }

                            if (_showAimLine)
                            {
                                aimLine.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        // SetAimTarget(null) then recomputes _hasTargetPosition from the opponent
                        // list, so this false only stands when that list says so.
                        _hasTargetPosition = false;
                        SetAimTarget(null);

                        // because boss setting autoShoot true
                        if (heroActor.actorState._energy >= heroActor.actorProperty.maxEnergy)
                        {
                            aimLine.SetActive(true);
                            Shoot(MDSkill.INPUT_TYPE.Hit_Actor);
                            aimLine.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    private void UpdateEnergy()
    {
        if (!_heroControl)
        {
            return;
        }

        if (rampageState)
        {
            heroActor.actorState._energy = heroActor.actorProperty.maxEnergy;
        }
        else
        {
            // Energy fills from 0 to maxEnergy in weapon.energyTime seconds. For example, with
            // maxEnergy 100 and energyTime 2, it gains 50 per second. It is capped at
            // maxEnergy, and Shoot resets it to 0 only after a successful heavy shot.
            heroActor.actorState._energy += MDGameManager.deltaTimeGame * heroActor.actorProperty.maxEnergy * 1 / weapon.energyTime;
            if (heroActor.actorState._energy > heroActor.actorProperty.maxEnergy)
            {
                heroActor.actorState._energy = heroActor.actorProperty.maxEnergy;
            }
        }
    }

    // 瞄准
    private void RotateAim(float delta)
    {
        Vector3 angle = new Vector3(0, 0, delta);

        aimLine.transform.Rotate(angle, Space.World);

        Transform lHandController = boneAnimation.GetBoneTransform("Hand Controller L");
        if (lHandController != null)
        {
            lHandController.Rotate(angle, Space.World);
        }

        Transform rHandController = boneAnimation.GetBoneTransform("Hand Controller R");
        if (rHandController != null)
        {
            rHandController.Rotate(angle, Space.World);
        }

        // 映射到Z平面，计算瞄准线的长度
        Quaternion q = lHandController.transform.rotation;
        float angle1 = 0f;
        Vector3 n = new Vector3();
        q.ToAngleAxis(out angle1, out n);
        float lineLength = 10000f;
        if (!MDHelper.IsZero(angle1))
        {
            lineLength = aimPrivot.transform.position.y / Mathf.Sin(angle1 * Mathf.Deg2Rad);
        }

        Vector3 vecOffset = new Vector3(lineLength / 2f, 0, 0f);
        vecOffset = q * vecOffset;

        aimLine.transform.localPosition = aimPrivot.transform.position;
        aimLine.transform.localPosition += vecOffset;

        Quaternion offset = Quaternion.AngleAxis(90f, new Vector3(1, 0, 0));

        aimLine.transform.localScale = new Vector3(lineLength * 100f, 1f, 10f);

        aimLine.GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(lineLength / 5f, 1f));
    }

    // 转向
    private void FaceToDirection(Vector3 vecDirection)
    {
        Vector3 vecDest = new Vector3(1f, 0, 0f);
        vecDirection.z = 0f;

        Quaternion q = Quaternion.FromToRotation(vecDest, vecDirection);

        Transform lHand = boneAnimation.GetBoneTransform("Hand Controller L");
        if (lHand != null)
        {
            lHand.localRotation = q;
        }

        Transform rHand = boneAnimation.GetBoneTransform("Hand Controller R");
        if (rHand != null)
        {
            rHand.localRotation = q;
        }

        // 映射到Z平面，计算瞄准线的长度

        float angle = 0f;
        Vector3 n = new Vector3();
        q.ToAngleAxis(out angle, out n);
        float lineLength = 10000f;
        // Length is pivot height divided by the sine of the aim angle. With pivot y = 6.568743 and
        // direction (1, -1), the angle is 45°, so length ≈ 6.568743 / 0.7071 ≈ 9.29; a zero angle
        // (level aim) keeps the 10000 fallback.
        if (!MDHelper.IsZero(angle))
        {
           lineLength = aimPrivot.transform.position.y / Mathf.Sin(angle * Mathf.Deg2Rad);
        }
        lineLength = Mathf.Abs(lineLength);

        // Moving the line half its length along the aim direction from the pivot centres the mesh
        // on the segment it spans.
        Vector3 vecOffset = new Vector3(lineLength / 2f, 0, 0f);
        vecOffset = q * vecOffset;

        aimLine.transform.localPosition = aimPrivot.transform.position;
        aimLine.transform.localPosition += vecOffset;
        aimLine.transform.localRotation = q;

        Quaternion offset = Quaternion.AngleAxis(90f, new Vector3(1, 0, 0));
        // The extra 90° turn about X is composed after q, so it acts in the line's own frame and
        // leaves the aim direction in place.
        aimLine.transform.localRotation = aimLine.transform.localRotation * offset;

        // Width scales with length and the texture repeats once per 5 units, e.g. a 9.29 length
        // tiles about 1.86 times.
        aimLine.transform.localScale = new Vector3(lineLength * 100f, 1f, 10f);

        aimLine.GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(lineLength / 5f, 1f));
    }

    // main skill for weapon
    private void Shoot(MDSkill.INPUT_TYPE inputType)
    {
        if (!weapon.CanPlaySkill())
        {
            return;
        }

        // 子弹不能为0
        if (_bulletCount != -1 && _bulletCount <= 0)
        {
            MDHelper.GetSoundManager().PlaySound("Weapon_Freeze", false, false, false);

            MDHelper.GetUIManager().GetSceneUI().PlayBulletAnimation(true, heroActor.actorProperty.faction);
            return;
        }

        bool bSuccess = false;

        Vector3 vecStartPos = aimPrivot.transform.position;

        // Direction is the aim line's local +X in world space; pos is one unit along it from the
        // pivot.
        Vector3 vecDir = aimLine.transform.TransformDirection(new Vector3(1f, 0));

        Ray ray = new Ray(vecStartPos, vecDir);

        Vector3 pos = vecStartPos + vecDir;

        float fPowerPercent = heroActor.actorState._energy / (float)heroActor.actorProperty.maxEnergy;

        if (rampageState)
        {
            fPowerPercent = 1f;
            bSuccess = weapon.PlaySkill(vecStartPos, pos, fPowerPercent, inputType, rampageState);
        }
        else
        {
           // Example: energyPercentHeavy 0.5, max 100, energy 60 gives 0.6 ≥ 0.5, so the skill
           // plays at power 0.6 and energy drops to 0; energy 40 gives 0.4 and no shot.
           if (heroActor.actorState._energy / (float)heroActor.actorProperty.maxEnergy >= weapon.energyPercentHeavy)
           {
               if (weapon.PlaySkill(vecStartPos, pos, fPowerPercent, inputType, rampageState))
               {
                   if (_bulletCount != -1)
                   {
                       --_bulletCount;
                   }
                   UpdateBulletCount();

                   heroActor.actorState._energy = 0;
                   bSuccess = true;
               }
           }
        }

        // Robot heroes also draw from the player's robot bullet stock on every successful shot.
        if (bSuccess && heroActor.actorProperty.actorType == ACTOR_TYPE.Hero_Robot)
        {
            int ret = MDHelper.GetPlayer().UseRobotBullet(1);
            MDHelper.GetUIManager().GetSceneUI().UpdateBulletCount();
        }
    }

    /// <summary>
    /// Releases the lock when the locked actor dies, which also refreshes _hasTargetPosition.
    /// </summary>
    private void OnActorDeadEvent(MDActor actor, bool byWall)
    {
        if (actor == _aimTargetActor)
        {
            SetAimTarget(null);
        }
    }

    private void OnHeroActorDeadEvent(MDActor actor, bool byWall)
    {
        Debug.Log("Hero Dead!");
    }

    /// <summary>
    /// Deducts the cost from the player's money and always returns true.
    /// </summary>
    private bool OnActorSpawnerEvent(int moneyCost, ACTOR_TYPE type)
    {
        bool b = true;

        MDHelper.GetPlayer().Money = MDHelper.GetPlayer().Money - moneyCost;

        return b;
    }

    /// <summary>
    /// Stores the new total under "money" in Unity's PlayerPrefs, a separate store from the
    /// PreviewLabs.PlayerPrefs used for the remote hero keys.
    /// </summary>
    public void AddMoney(int money)
    {
        MDHelper.GetPlayer().Money += money;
        UnityEngine.PlayerPrefs.SetInt("money", MDHelper.GetPlayer().Money);
        UpdateMoneyLabel();
    }

    public void UpdateMoneyLabel()
    {
    }

    /// <summary>
    /// Entering rampage records the start time, resets the rampage combo count, fills energy and
    /// lights the super UI and meters; leaving only turns those lights off.
    /// </summary>
    public void SetRampageState(bool b)
    {
        rampageState = b;
        if (b)
        {
            MDHelper.GetGameCenterManager().SubmitRampageArchivement();

            timeRampageStart = MDGameManager.timeGame;
            rampagePercent = 0;
            _comboRampageCount = 0;
            heroActor.actorState._energy = heroActor.actorProperty.maxEnergy;
            
            MDHelper.GetUIManager().GetSceneUI().ShowSuper(true);
            if (energyProgress != null)
            {
                energyProgress.SetValue(1f);
                energyProgress.ShowLight(true);
            }

            ((Component)((Component)MDHelper.GetUIManager().GetSceneUI().rampageProgress).transform.FindChild("UISlicedSprite - Light")).gameObject.SetActive(true);
        }
        else
        {
            MDHelper.GetUIManager().GetSceneUI().ShowSuper(false);
            if (energyProgress != null)
            {
                energyProgress.ShowLight(false);
            }

            ((Component)((Component)MDHelper.GetUIManager().GetSceneUI().rampageProgress).transform.FindChild("UISlicedSprite - Light")).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ends rampage on the first frame after rampageTime has passed, e.g. started at 10 with
    /// rampageTime 5, it ends once game time exceeds 15.
    /// </summary>
    private void UpdateRampage()
    {
        if (rampageState)
        {
            UpdateWeaponRampage();

            if (MDGameManager.timeGame > (timeRampageStart + rampageTime))
            {
                SetRampageState(false);
            }
        }
    }

    /// <summary>
    /// Clears rampage and energy, then restores full health; the UpdateEnergy call adds one frame
    /// of charge back after zeroing.
    /// </summary>
    private void OnResetState()
    {
        rampageState = false;
        timeRampageStart = 0f;
        heroActor.actorState._energy = 0;
        UpdateEnergy();

        if (heroActor.actorAI != null)
        {
            heroActor.actorAI.DoStand();
        }
        heroActor.actorState._healthLeft = heroActor.actorProperty.maxHealth;
    }

    /// <summary>
    /// In network games the hero removes itself from the network level's hero list when destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (aimLine != null)
        {
            aimLine.SetActive(false);
        }

        if (MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_game)
        {
            MDHelper.GetNetworkManager().networkLevel.RemoveHero(this);
        }
    }

    public MDActor GetAimTarget()
    {
        return _aimTargetActor;
    }

    /// <summary>
    /// Locks onto the target from GetNearTargetActor and aims at it. With Gun3, grounded non-boss
    /// targets are aimed at their transform position instead of the heart point; UpdateAimTarget
    /// makes the same choice.
    /// </summary>
    public void AutoAim()
    {
        MDActor target = GetNearTargetActor();
        if (target != null)
        {
            Vector3 vecTargetPos = target.GetAimHeartPosition();
            if (weapon.WeaponType == MDWeapon.WEAPON_TYPE.Gun3 && 
                !target.onAir && 
                !MDHelper.IsBossActorType(target.actorProperty.actorType))
            {
                // tap target
                vecTargetPos = ((Component)target).transform.position;
            }

            FaceToDirection(vecTargetPos - aimPrivot.transform.position);
            if (_showAimLine)
            {
                aimLine.SetActive(true);
            }
            SetAimTarget(target);
        }
    }

    /// <summary>
    /// Picks the opponent nearest along x (y and z are zeroed before measuring), but the first
    /// actor found with IsLighting wins at once and stops the search. Returns null for an empty
    /// list.
    /// </summary>
    public MDActor GetNearTargetActor()
    {
        System.Collections.Generic.List<MDActor> list =
            MDHelper.GetOpponentActorSpawner(heroActor.actorProperty.faction).GetActorList();

        Vector3 vecPos = ((Component)heroActor).transform.position;
        Vector3 toPos = vecPos;
        vecPos.y = 0;
        vecPos.z = 0f;

        float dis = float.MaxValue;
        MDActor actor = null;

        foreach (MDActor a in list)
        {
            toPos = a.GetCollisionPosition();
            toPos.y = 0;
            toPos.z = 0f;

            float d = Vector3.Distance(vecPos, toPos);

            (toPos - vecPos).Normalize();

            if (d < dis)
            {
                actor = a;
                dis = d;
            }

            if (a.IsLighting())
            {
                actor = a;
                dis = d;
                break;
            }
        }

        return actor;
    }

    /// <summary>
    /// Sets the held flag directly and tells the shoot button, by an optional message, that it is
    /// not pressed.
    /// </summary>
    public void SetShootBrnPress(bool b)
    {
        btnShootDown = b;
        MDHelper.GetUIManager().GetSceneUI().btnShoot.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Shoots on the release edge only: true followed by false fires once. The flag is stored
    /// before the state check, so a press or release while dead, victorious or frozen is still
    /// tracked but fires nothing.
    /// </summary>
    public void PressShoot(bool bPress)
    {
        bool bLastPress = btnShootDown;
        btnShootDown = bPress;

        if (heroActor.actorState.State == ACTOR_STATE.DIE ||
            heroActor.actorState.State == ACTOR_STATE.VICTORY ||
            heroActor.actorState.State == ACTOR_STATE.WEAPON_RED)
        {
            return;
        }

        if (!btnShootDown && bLastPress)
        {
            Shoot(MDSkill.INPUT_TYPE.Hit_Button);

            UpdateEnergy();

            aimLine.SetActive(false);

            MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Shoot_Soldier, true);
        }
    }

    /// <summary>
    /// Gives or removes player control; without control the energy meter references are cleared and
    /// Update exits early.
    /// </summary>
    public void SetControl(bool b)
    {
        _heroControl = b;

        MDHeroProp prop = GameObject.Find("GameScene/HeroProp").GetComponent<MDHeroProp>();
        if (b)
        {
            energyProgress = prop.energyProgress;
            sliderEnergy = prop.sliderEnergy;
        }
        else
        {
            energyProgress = null;
            sliderEnergy = null;
        }
    }

    /// <summary>
    /// Only the owning client starts the pending strategy; in a Photon room it then sends faction,
    /// strategy type, target view ID (0 when there is no target), position and direction to the
    /// other clients.
    /// </summary>
    public void PlayStartStrategy(FACTION faction, MDActor target, Vector3 pos, Vector3 dir)
    {
        if (heroActor.photonView.isMine && _strategy != null)
        {
            _strategy.StartStrategy(faction, target, pos, dir);

            if (MDHelper.IsInPhotonRoom())
            {
                int targetViewID = 0;
                PhotonView photonView = null;
                if (target != null)
                {
                    photonView = target.photonView;
                    targetViewID = photonView.viewID;
                }

                PhotonNetwork.RPC(heroActor.photonView, "OnNetworkStartStrategy", PhotonTargets.Others,
                    (int)faction,
                    (int)_strategy.strategyType,
                    targetViewID,
                    pos,
                    dir);
            }

            _strategy = null;
        }
    }

    // network fpr start starategy
    public void DoStrategy(FACTION faction, MDStrategy.Strategy_Type type, MDActor target, Vector3 pos, Vector3 dir)
    {
        int grade = GetStrategyGradeForLevel(type);

        MDStrategy s =MDHelper.GetStrategyManager().CreateStrategy(type, faction, pos, dir, grade);
        s.StartStrategy(faction, target, pos, dir);
    }

    // 开始类型为战略
    public void StartStrategy(MDStrategy.Strategy_Type type)
    {
        Vector3 pos = ((Component)heroActor).transform.position;

        int grade = GetStrategyGradeForLevel(type);

        MDStrategy s = MDHelper.GetStrategyManager().CreateStrategy(type, heroActor.GetFaction(), pos, heroActor.direction, grade);

        _strategy = s;
        if (_strategy != null)
        {
            if (_strategy.targetType == MDStrategy.Strategy_TargetType.None) // 没有目标，无需选中
            {
                PlayStartStrategy(heroActor.GetFaction(), null, ((Component)heroActor).transform.position, heroActor.direction);
                _strategy = null;
            }
            else if (_strategy.strategyType == MDStrategy.Strategy_Type.Thunder)
            {
                string tip = MDHelper.LoadString("Strategy_Tip_Thunder");
                MDHelper.GetUIManager().GetSceneUI().ShowTipContent(tip, 0f);
            }
            else if (_strategy.strategyType == MDStrategy.Strategy_Type.Protecter)
            {
                string tip = MDHelper.LoadString("Strategy_Tip_Protecter");
                MDHelper.GetUIManager().GetSceneUI().ShowTipContent(tip, 0f);
            }
        }
    }

    /// <summary>
    /// Equips by name and, for the owner in a Photon room, broadcasts the name and grade so remote
    /// copies call DoChangeWeapon.
    /// </summary>
    public void ChangeWeapon(string name)
    {
        MDWeapon.tagWeaponInfo info = MDHelper.GetWeaponManager().GetWeaponInfo(name);
        DoChangeWeapon(name, info.grade);
        if (heroActor.photonView.isMine && MDHelper.IsInPhotonRoom())
        {
            PhotonNetwork.RPC(heroActor.photonView, "OnNetworkHeroChangeWeapon", PhotonTargets.Others, name, info.grade);
        }
    }

    /// <summary>
    /// Matches by name, resets state and animations, then loads cd, energy and damage values for
    /// the given grade from the weapon manager. With no match nothing changes, _comboDuration
    /// included.
    /// </summary>
    public void DoChangeWeapon(string name, int grade)
    {
        // find target weapon via name
        foreach (MDWeapon w in weapons)
        {
            if (w.weaponName == name)
            {
                // use target weapon
                heroActor.actorState.State = ACTOR_STATE.NONE;

                heroActor.SetStandAnimation(w.standAnimation);
                heroActor.SetReviveAnimation(w.reviveAnimation);
                heroActor.Stand(true);

                weapon = w;

                MDWeapon.tagWeaponInfo info = MDHelper.GetWeaponManager().GetWeaponInfo(weapon.WeaponType);

                if (info != null)
                {
                    // 根据经验曲线修正力量
                    heroActor.actorProperty.attackPower = MDHelper.GetWeaponManager().powerBase;

                    weapon.cd = info.cd;
                    weapon.energyPercentHeavy = info.energyPercentHeavy;
                    weapon.energyTime = info.energyTime;

                    weapon.skillHeavy.damageObject.damagePower = info.EvaluatePowerPercent1(grade);
                    // Rampage damage is 1.2 times heavy damage, e.g. heavy 50 gives rampage 60.
                    weapon.skillRampage.damageObject.damagePower = weapon.skillHeavy.damageObject.damagePower * 1.2f;
                    weapon.skillHeavy.damageObject.dampStartIndex = info.EvaluateDampStart1(grade);
                    weapon.skillRampage.damageObject.dampStartIndex = info.EvaluateDampStart1(grade);

                    weapon.skillHeavy.hitCountMax = info.EvaluateHitCountMax(grade);
                    weapon.skillRampage.hitCountMax = info.EvaluateHitCountMax2(grade);

                    _victoryAnimation = info.victoryAnimation;

                    heroActor.SetDeadAnimation(info.deadAnimation);
                }

                _comboDuration = 2.8f;
                break;
            }
        }
    }

    /// <summary>
    /// Swaps weapon by type and stand animation only; stats, dead/victory animations and network
    /// sync are not updated here.
    /// </summary>
    public void ChangeWeapon(MDWeapon.WEAPON_TYPE type)
    {
        foreach (MDWeapon w in weapons)
        {
            if (w.WeaponType == type)
            {
                heroActor.actorState.State = ACTOR_STATE.NONE;
                heroActor.SetStandAnimation(w.standAnimation);
                heroActor.Stand(false);

                weapon = w;

                break;
            }
        }
    }

    /// <summary>
    /// Adds n hits. Within _comboDuration of the last hit the combo continues, otherwise it
    /// restarts at n; e.g. duration 2.8, last hit at 10, a hit at 12 continues and at 13 restarts.
    /// Then it awards money tiers, updates UI and achievements, and may start rampage.
    /// </summary>
    public void AddComboCount(int n)
    {
        if (_comboTime != 0 && _comboTime + _comboDuration > MDGameManager.timeGame)
        {
            _comboCount += n;
            if (!rampageState)
            {
                _comboRampageCount += n;
            }
        }
        else
        {
            _comboCount = n;
            if (!rampageState)
            {
                _comboRampageCount = n;
            }
        }

        if (_comboCount > _comboMax)
        {
            _comboMax = _comboCount;
        }

        // Bonus per hit rises with the combo: above 10 gives 5, above 50 or 100 gives 10, above
        // 200 gives 15, above 500 gives 20, above 1000 gives 25; e.g. combo 60 with n = 2 gives
        // 20.
        int comboBonus = 0;
        if (_comboCount > 1000)
        {
            comboBonus = n * 25;
        }
        else if (_comboCount > 500)
        {
            comboBonus = n * 20;
        }
        else if (_comboCount > 200)
        {
            comboBonus = n * 15;
        }
        else if (_comboCount > 100)
        {
            comboBonus = n * 10;
        }
        else if (_comboCount > 50)
        {
            comboBonus = n * 10;
        }
        else if (_comboCount > 10)
        {
            comboBonus = n * 5;
        }
        _comboTime = MDGameManager.timeGame;

        MDHelper.GetUIManager().GetSceneUI().SetCombo(_comboCount, comboBonus);

        MDGameCenter center = MDHelper.GetGameCenterManager();
        center.CheckComboArchivement(_comboCount);

        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        if (level != null)
        {
            level.AddComboBonusMoney(comboBonus);
        }

        if (!rampageState)
        {
            // Both operands are int, so the result is 0 until the count reaches the max, e.g.
            // 99/100 = 0 and 100/100 = 1, which starts rampage.
            rampagePercent = _comboRampageCount / _comboRampageMax;
            if (rampagePercent >= 1f)
            {
                SetRampageState(true);
            }
        }

        UpdateWeaponRampage();
    }

    /// <summary>
    /// Resets all combo counters; the meter is redrawn only outside rampage, where it shows time
    /// left instead.
    /// </summary>
    public void ClearCombo()
    {
        _comboCount = 0;
        _comboRampageCount = 0;
        _comboTime = 0f;

        MDHelper.GetUIManager().GetSceneUI().SetCombo(_comboCount, 0);

        if (!rampageState)
        {
            UpdateWeaponRampage();
        }
    }

    /// <summary>
    /// Adds to the rampage count capped at the max; rampage itself starts only on the next
    /// AddComboCount.
    /// </summary>
    public void AddRampageCount(int n)
    {
        _comboRampageCount += n;
        _comboRampageCount = Mathf.Min(_comboRampageCount, _comboRampageMax);
    }

    public int GetComboMax()
    {
        return _comboMax;
    }

    /// <summary>
    /// Disabling hides the line at once; later aim code checks the flag before showing it.
    /// </summary>
    public void SetShowAimLine(bool b)
    {
        _showAimLine = b;
        if (!_showAimLine && aimLine != null)
        {
            aimLine.SetActive(false);
        }
    }

    /// <summary>
    /// Sets armor and health from the Town strategy item and rampageTime from the Rampage item,
    /// overriding inspector values.
    /// </summary>
    public void InitTown()
    {
        MDStrategyItemManager.tagStrategyItemInfo info =
            MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.Town);

        heroActor.actorState.armor = info.GetValue1();
        heroActor.actorState._healthLeft = info.GetValue2();
        heroActor.actorProperty.maxHealth = info.GetValue2();

        rampageTime = MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.Rampage).GetValue1();
    }

    public void DoVictory()
    {
        heroActor.actorState.State = ACTOR_STATE.VICTORY;

        if (heroActor.boneAnimation.animation.GetClip(_victoryAnimation) != null)
        {
            heroActor.boneAnimation.Play(_victoryAnimation);
        }
        else
        {
            heroActor.boneAnimation.Play(_victoryAnimation);
        }
    }

    /// <summary>
    /// During rampage the meter shows time left, e.g. 2 s into 5 s shows 0.6; otherwise combo
    /// progress as a float, e.g. 40/100 shows 0.4.
    /// </summary>
    private void UpdateWeaponRampage()
    {
        if (rampageState)
        {
            float percent = 1f - (MDGameManager.timeGame - timeRampageStart) / rampageTime;
            if (percent < 0f)
            {
                percent = 0f;
            }

            energyProgress.SetValue(percent);
        }
        else
        {
            energyProgress.SetValue((float)_comboRampageCount / (float)_comboRampageMax);
        }
    }

    /// <summary>
    /// Starting a freeze only acts if not already frozen, so repeated calls do not restart its
    /// timer.
    /// </summary>
    private void SetWeaponRed(bool b, float duration)
    {
        if (b)
        {
            if (heroActor.actorState.State != ACTOR_STATE.WEAPON_RED)
            {
                heroActor.actorState.State = ACTOR_STATE.WEAPON_RED;
                heroActor.boneAnimation.Play(weapon.freezeAnimation);
                _freezeStartTime = MDGameManager.timeGame;
                freezeTime = duration;

                MDHelper.GetSoundManager().PlaySound("Weapon_Freeze", false, false, false);

            }
        }
        else
        {
            heroActor.boneAnimation.Stop(weapon.freezeAnimation);
            heroActor.Stand(true);
        }
    }

    /// <summary>
    /// Ends the freeze once freezeTime has passed, otherwise reports progress, e.g. started at 3
    /// with freezeTime 2, at 4 it shows 0.5.
    /// </summary>
    private void UpdateWeaponRed()
    {
        if (heroActor.actorState.State == ACTOR_STATE.WEAPON_RED)
        {
            if (MDGameManager.timeGame >= (_freezeStartTime + freezeTime))
            {
                SetWeaponRed(false, 1f);
                MDHelper.GetUIManager().GetSceneUI().SetFreeze(0f);
            }
            else
            {
                float percentFreeze = (MDGameManager.timeGame - _freezeStartTime) / freezeTime;
                MDHelper.GetUIManager().GetSceneUI().SetFreeze(percentFreeze);
            }
        }
    }

    /// <summary>
    /// Returns true when the screen point lands on a "UIBackground" collider seen by the UI camera,
    /// so taps on UI are not taken as world aim.
    /// </summary>
    private bool IsOnUILayer(Vector3 pos)
    {
        bool b = false;

        // 屏蔽UI按钮
        Camera uiRoot = MDHelper.GetUICamera();
        Ray ray = uiRoot.ScreenPointToRay(pos);
        RaycastHit hit;
        int layerMask = LayerMask.NameToLayer("UIBackground");
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << layerMask))
        {
            b = true;
        }

        return b;
    }

    /// <summary>
    /// Aims at the given actor's heart point and fires with the Storage_Actor input type.
    /// </summary>
    public void ShootActor(MDActor target)
    {
        Vector3 vecTargetPos = target.GetAimHeartPosition();
        FaceToDirection(vecTargetPos - aimPrivot.transform.position);
        if (_showAimLine)
        {
            aimLine.SetActive(true);
        }

        Shoot(MDSkill.INPUT_TYPE.Storage_Actor);
    }

    /// <summary>
    /// Copies combo counters, health and the pending strategy into another hero instance.
    /// </summary>
    public void CopyHero(MDHero hero)
    {
        hero._comboCount = _comboCount;
        hero._comboRampageCount = _comboRampageCount;
        hero._comboRampageMax = _comboRampageMax;
        hero._comboTime = _comboTime;
        hero._comboDuration = _comboDuration;
        hero._comboMax = _comboMax;

        hero.heroActor.actorState._healthLeft = heroActor.actorState._healthLeft;
        hero.heroActor.actorProperty.maxHealth = heroActor.actorProperty.maxHealth;

        hero._strategy = _strategy;
    }

    /// <summary>
    /// After a random idle interval, cross-fades to a random idle clip and picks a new interval.
    /// </summary>
    private void CheckState()
    {
        if (idle.Length > 0)
        {
            if (MDGameManager.timeGame >= _idleRate + _idleTime)
            {
                int index = Random.Range(0, idle.Length);
                heroActor.boneAnimation.CrossFade(idle[index]);
                _idleRate = Random.Range(idleRateMin, idleRateMax);
                _idleTime = MDGameManager.timeGame;
            }
        }
    }

    /// <summary>
    /// Adds n to the stock; from the -1 sentinel, adding 5 gives 4.
    /// </summary>
    public void AddBullet(int n)
    {
        _bulletCount += n;
        UpdateBulletCount();
    }

    public void UpdateBulletCount()
    {
        MDHelper.GetUIManager().GetSceneUI().SetBulletCount(_bulletCount, heroActor.GetFaction());
    }

    // when player city had beaten, the hero target auto change the city
    private void OnFactionEvent(MDActor actor)
    {
        MDHeroProp prop = GameObject.Find("GameScene/HeroProp").GetComponent<MDHeroProp>();

        sliderEnergy = prop.sliderEnergy;
        if (MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_game && heroActor.GetFaction() == FACTION.BLACK)
        {
            sliderHealth = prop.sliderHealth2;
        }
        else
        {
            sliderHealth = prop.sliderHealth;
        }
        heroActor.healthyHud = sliderHealth;


        if (heroActor.GetFaction() == MDHelper.GetMyFaction())
        {
            MDHelper.GetMyActorSpawner(actor.GetFaction()).maxCount = (int)MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.SoldierLimit).GetValue1();
        }
    }

    /// <summary>
    /// Locks onto target or releases it. On release, a ground aim point stays valid while opponents
    /// exist, unless the only one left is dead. The aim marker UI animates only when the lock
    /// actually changes.
    /// </summary>
    public void SetAimTarget(MDActor target)
    {
        if (target == null)
        {
            System.Collections.Generic.List<MDActor> list =
                MDHelper.GetOpponentActorSpawner(heroActor.actorProperty.faction).GetActorList();
            if (list.Count > 0)
            {
                if (list.Count == 1)
                {
                    MDActor city = list[0];
                    if (city.actorState.State == ACTOR_STATE.DIE)
                    {
                        _hasTargetPosition = false;
                    }
                    else
                    {
                        _hasTargetPosition = true;
                    }
                }
                else
                {
                    _hasTargetPosition = true;
                }
            }
            else
            {
                _hasTargetPosition = false;
            }
        }

        if (_aimTargetActor != target)
        {
            _aimTargetActor = target;

            if (_aimTargetActor != null)
            {
                MDHelper.GetUIManager().GetSceneUI().PlayAimTarget(true);
            }
            else
            {
                MDHelper.GetUIManager().GetSceneUI().PlayAimTarget(false);
            }
        }
    }

    private void SetAimTargetPosition(bool b, Vector3 pos)
    {
        _aimTargetPosition = pos;
        _hasTargetPosition = b;
    }

    /// <summary>
    /// Each frame aims at the locked actor's heart point (or Gun3's ground point) or at the stored
    /// ground point, shows the marker, and with autoShoot fires at full energy; with neither, the
    /// marker is hidden.
    /// </summary>
    private void UpdateAimTarget()
    {
        bool bTargetShow = false;
        Vector3 pos = new Vector3();
        if (_aimTargetActor != null)
        {
            pos = _aimTargetActor.GetAimHeartPosition();
            MDHelper.GetUIManager().GetSceneUI().ShowAimTarget(true, MDHelper.Position_Scene2UI(pos));
            // Stores the heart point so aim continues there if the lock is later dropped.
            _aimTargetPosition = pos;
            if (weapon.WeaponType == MDWeapon.WEAPON_TYPE.Gun3 && 
                !_aimTargetActor.onAir &&
                !MDHelper.IsBossActorType(_aimTargetActor.actorProperty.actorType))
            {
                // tap target
                pos = ((Component)_aimTargetActor).transform.position;
            }

            bTargetShow = true;
        }
        else if (_hasTargetPosition)
        {
            pos = _aimTargetPosition;
            MDHelper.GetUIManager().GetSceneUI().ShowAimTarget(true, MDHelper.Position_Scene2UI(pos));

            bTargetShow = true;
        }

        if (bTargetShow)
        {
            FaceToDirection(pos - aimPrivot.transform.position);
            if (_showAimLine)
            {
                aimLine.SetActive(true);
            }

            // because boss setting autoShoot true
            if (autoShoot)
            {
                if (heroActor.actorState._energy >= heroActor.actorProperty.maxEnergy)
                {
                    Shoot(MDSkill.INPUT_TYPE.Hit_Actor);
                }
            }
        }
        else
        {
            MDHelper.GetUIManager().GetSceneUI().ShowAimTarget(false, Vector3.zero);
        }
    }

    // 检查瞄准目标
    private bool CheckAimTarget(Vector3 pos)
    {
        bool isTarget = false;
        int layerMask = MDHelper.GetActorHitLayer(heroActor.GetFaction());

        Ray ray = mainCamera.ScreenPointToRay(pos);
        if (Physics.Raycast(ray, out _hit, float.PositiveInfinity, layerMask))
        {
            if (_hit.collider.gameObject.name == "CollisionObject")
            {
                MDActor target = MDHelper.GetCollisionActor(((Component)_hit.collider).gameObject);
                if (target != null)
                {
                    if (MDHelper.IsBossActorType(target.actorProperty.actorType) && target.actorAI != null)
                    {
                        // boss will auto attack hero, so the hero aim target is null
                    }
                    else
                    {
                        SetAimTarget(target);
                        isTarget = true;
                    }
                }
            }
        }

        return isTarget;
    }

    /// <summary>
    /// Shifts the hero on x by screen aspect. Width scales from the base width, is clamped to [base
    /// width, width_max], and maps to a fraction from 0 at width_max to 1 at base width. Facing
    /// right gives x = -0.94 + fraction * 1.54, so 0.60 at base aspect and -0.94 at widest; facing
    /// left mirrors the signs.
    /// </summary>
    public void InitForSolution()
    {
        float xOffsect = 1.54f;
        float init_x = 0.94f;
        if (heroActor.direction.x>0 )
        {
            init_x = -init_x;
        }
        else
        {
            xOffsect = -xOffsect;
        }

        float _width = Screen.width;
        float _height = Screen.height;
        float _Scale = _width / _height;
        
        float _width_max = ResolutionFix.width_max / ResolutionFix.m_fBaseHeight;
        float _target_Scale = ResolutionFix.m_fBaseWidth / ResolutionFix.m_fBaseHeight;
        Vector3 _pos = new Vector3(init_x, 0, 5f);

        Debug.Log(string.Format("Hero actor pos={0},{1},{2})", _pos.x, _pos.y, _pos.z ));


        _width = Mathf.Min((float)ResolutionFix.width_max, _Scale / _target_Scale * (float)ResolutionFix.m_fBaseWidth);
        _width = Mathf.Max(_width, (float)ResolutionFix.m_fBaseWidth);

        _pos.x = _pos.x + ((_width - (float)ResolutionFix.width_max) / ((float)ResolutionFix.m_fBaseWidth - (float)ResolutionFix.width_max)) * xOffsect;

        heroActor.boneAnimation.transform.localPosition = _pos;

        // Moves collision children back to the hero root so hit detection is not shifted with the
        // visuals.
        for (int i = 0; i < heroActor.boneAnimation.transform.childCount;i++)
        {
            Transform child = heroActor.boneAnimation.transform.GetChild(i);
            if (child.gameObject.name=="CollisionObject")
            {
                child.gameObject.transform.position = this.transform.position;
            }
        }
    }

    public bool IsRampage()
    {
        return rampageState;
    }

    /// <summary>
    /// Grade scales with level: 1 + levelGrade * levelMax / 70 in integer math, capped at levelMax;
    /// e.g. levelGrade 35 and levelMax 5 give 1 + 175/70 = 3. Returns -1 without a level, strategy
    /// info, or a levelMax above 1.
    /// </summary>
    public int GetStrategyGradeForLevel(MDStrategy.Strategy_Type type)
    {
        MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(type);

        int grade = -1;
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        if (level != null && info != null && info.levelMax > 1)
        {
            grade = 1 + level.levelGrade * info.levelMax / 70;
            grade = Mathf.Min(grade, info.levelMax);
        }

        return grade;
    }

    public MDStrategy GetCurrentStrategy()
    {
        return _strategy;
    }
    #endregion
}
