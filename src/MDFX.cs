/*
 * Drives one pooled visual effect. The State setter switches between playing and idle. Going Alive
 * activates the object and starts a randomly chosen bone-animation clip, the sub particle system
 * and a sound. Going Dead stops all of these, hides the object and drops any attached actor. The
 * manager calls Initialize once after instantiation, then Reset to place and revive the effect,
 * and AttachToActor may follow. While alive, Update keeps the effect on its actor and hands it
 * back to the manager once the sub particle object goes inactive; an animation trigger tagged
 * "Dead" does the same.
 */
using UnityEngine;
using SmoothMoves;
using System;

public class MDFX : MonoBehaviour
{
    /// <summary>
    /// Optional; when set, Alive plays a clip named FX_ plus a two-digit variation index, and
    /// Initialize hooks its user triggers to UserTrigger.
    /// </summary>
    public BoneAnimation boneAnimation;
    /// <summary>
    /// Particle object whose ParticleSystem is restarted on Alive and cleared on Dead. Update kills
    /// the whole effect as soon as this object is inactive, and AttachToActor may swap it for an
    /// entry of subFXObjectForActor.
    /// </summary>
    public GameObject subFXObject;

    /// <summary>
    /// When set, Alive activates only this object rather than all children, so alternatives left
    /// inactive in subFXObjectForActor stay hidden until AttachToActor activates the chosen one.
    /// </summary>
    public bool useForActor = false;
    /// <summary>
    /// Alternatives picked by actor kind in AttachToActor: index 1 for machine items other than
    /// beetle and insect robots, index 0 otherwise. The choice only happens when useForActor is set
    /// and there are at least two entries.
    /// </summary>
    public GameObject[] subFXObjectForActor;

    protected STATE _state;

    /// <summary>
    /// Clip picked on the last Alive, kept so Dead and Initialize can stop that clip; empty until
    /// the first Alive.
    /// </summary>
    protected string _animationClipName = string.Empty;
    /// <summary>
    /// Number of clip variations FX_00, FX_01 and so on; a count of 0 or 1 always yields FX_00.
    /// </summary>
    public int animationVariationCount;

    public string soundName;

    /// <summary>
    /// UpdatePosition follows the actor only for Attach_To_Hud, Attach_To_Actor and
    /// Attach_To_ActorHeard. Attach_To_Ground only zeroes the height in Reset, and the remaining
    /// values keep the position given to Reset.
    /// </summary>
    public enum ATTACH_TYPE
    {
        None = 0,
        Attach_To_Hud,
        Attach_To_Actor,
        Attach_To_Bone,
        Attach_To_Ground,
        Attach_To_ActorHeard,
    }

    public ATTACH_TYPE attachType;

    /// <summary>
    /// With an attached actor, UpdateScale sizes the effect from the actor's body size.
    /// onlyScaleParticale skips the transform scale and only passes the factor to an
    /// MDParticleScalerRuntime component.
    /// </summary>
    public bool scaleToActorSize = false;
    public bool onlyScaleParticale = false;

    /// <summary>
    /// Vertical offset added to the actor anchor in UpdatePosition.
    /// </summary>
    public float attachOffestY = 0f;
    /// <summary>
    /// When set, going Dead asks the manager to remove this instance from its pool and destroy it
    /// instead of keeping it for reuse.
    /// </summary>
    public bool autoDestory = false;

    public enum FX_TYPE
    {
        Hit_Spark=0,
        Tank_Smoke,
        Tank_Blast,
        Score,
        Coin,
        AddHealth,
        Dead_Explode,
        Artillery_Smoke,
        Coin_Air,
        Bullet_Explode,
        Robot_Fist_1,
        Robot_Fist_2,
        Belle_Control,
        Smoke,
        Faint,
        Beetle_Electricity1,
        Beetle_Electricity2,
        Laser,
        Hit_Spark2,
        Robot_Sae_1,
        Robot_Sae_2,
        Fire,
        Rocket_Explode,

        Cheer,

        Assassin_1,
        Assassin_2,
        Shotgun,
        Magic_Enhance1,

        Magic_Hit,
        Smoke_Poision,
        Gun_Fire_Spark,
        Fat_Enhance,
        Inset_Electricity1,

        Thunder,

        Strategy_Shield,
        FX_Dog_Attack1,
        FX_Dog_Trigger1,
        FX_Dog_Trigger2,
        FX_Ice_Freeze,
        FX_Spider_1,
        FX_Spider_2,
        FX_Spider_3,
        FX_Robot_Blade_1,
        FX_Robot_Blade_2,
        FX_Robot_Blade_3,
        FX_Robot_Shooter_Trigger,
        FX_Robot_Dragon_Trigger,
        FX_Tank_Drill_1,
        FX_Tank_Drill_2,
        Magic_Hit2,
        FX_Fire_Big,
        FX_Robot_Shooter_Hit1,
        FX_Fatman_Trigger,
        FX_Strategy_Ice_Hit,
        FX_Strategy_Fire_Hit,
        FX_Bullet_Trail,
        FX_Bullet_Trail2,
        FX_AirCraft_Trigger1_1,
        FX_AirCraft_Trigger1_2,
        FX_AirCraft_Trigger2_1,
        FX_AirCraft_Trigger2_2,
        Hit_Spark_Bullet3,
        FX_Electricity_Tail,
        FX_Hero_Missle3_Trigger1,
        FX_Hero_Missle3_Trigger2,
        FX_Hero_Destory1,
        FX_Hero_Destory2,
        Tank_Blast_Plus,
        FX_Electricity_Tail_Small,
        FX_Hero_Missle2_Trigger3,
        FX_Box_Bomb,
        FX_Box_Destory,
        FX_Box_Healthy,
        FX_Box_Ice,
        FX_Strategy_Ice_Tail,
        FX_Strategy_Fire_Tail,
        FX_Aircraft_Build,
        FX_Boss_Turret_Trigger,
        FX_Boss_Turret_Trigger2,
        FX_Boss_Paw,
        FX_Boss_Paw_Ready,
        FX_Boss_Paw_Mid,
        FX_Boss_Paw_Dead1,
        FX_Boss_Paw_Dead2,
        FX_Boss_EVA_1,
        FX_Boss_EVA_2,
        FX_Boss_EVA_3,
        FX_Boss_EVA_3_2,
        FX_Boss_EVA_3_3,
        FX_Boss_EVA_Ready,
        FX_Money_Catch,
        FX_Bonus_Bomb_Explode,
        FX_Bullet2_Destory,
        FX_Boss_Turret_Explode,
        FX_Boss_EVA_Explode1,
        FX_Boss_EVA_Explode2,
        FX_Revive,
        FX_StarSpark,
        FX_StarSpark2,
        FX_Star_Light,
        FX_Hell_Missle1,
        FX_Hell_Missle2,
        Thunder_Dark,
        FX_Hell_Trigger1,
        FX_Hell_Ready,


        /// <summary>
        /// The manager builds one pool list for each value below Count, so new types must be added
        /// before it. None lies outside that range and is never pooled.
        /// </summary>
        Count,
        None = -1
    };

    /// <summary>
    /// Must equal the type the manager created this instance for, since reuse in CreateFX and
    /// removal in DestoryFX both match on this value.
    /// </summary>
    public FX_TYPE fxType = FX_TYPE.None;

    /// <summary>
    /// Set by Reset before switching to Alive, which reads it; pre-created instances use it to stay
    /// silent.
    /// </summary>
    private bool _playSound = true;

    /// <summary>
    /// The base does nothing; Reset assigns it right after the effect turns Alive, so overrides act
    /// on an active object.
    /// </summary>
    public virtual string Value
    {
        get { return string.Empty; }
        set {}
    }

    public enum STATE
    {
        Dead,
        Alive,
    };

    /// <summary>
    /// Setting the state performs the whole transition even when the value is unchanged, so setting
    /// Alive twice restarts the clip, particles and sound.
    /// </summary>
    public STATE State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            switch (_state)
            {
                case STATE.Alive:
                    {
                        // Dead deactivates every descendant, so the recursive call turns them all
                        // back on. With useForActor only this object is activated and the sub
                        // object stays off until AttachToActor enables the chosen one. That has to
                        // happen before the next Update, or Update kills the effect.
                        if (!useForActor)
                        {
                            gameObject.SetActiveRecursively(true);
                        }
                        else
                        {
                            gameObject.SetActive(true);
                        }
                        // fx
                        if (boneAnimation != null)
                        {
                            // Random.Range with ints excludes the upper bound, so a count of 3
                            // gives FX_00, FX_01 or FX_02.
                            _animationClipName = "FX_" + UnityEngine.Random.Range(0, animationVariationCount).ToString("00");
                            // Stops whatever was playing before the new clip starts, including a
                            // clip left from a previous use.
                            boneAnimation.Stop();
                            if (boneAnimation.AnimationClipExists(_animationClipName))
                            {
                                boneAnimation.Play(_animationClipName, UnityEngine.PlayMode.StopAll);
                            }
                            else
                            {
                                Debug.LogError("FX has no clip: " + _animationClipName);
                            }
                        }

                        // floating
                        if ( subFXObject != null )
                        {
                            ParticleSystem floatingParti = subFXObject.GetComponent<ParticleSystem>();
                            if (floatingParti != null)
                            {
                                // Emission is switched back on because EnableEmitter(false) may
                                // have turned it off during the previous use.
                                EnableEmitter(true);
                                floatingParti.Play();
                            }
                        }
                        
                        // sound
                        if (_playSound && !string.IsNullOrEmpty(soundName) )
                        {
                            // Skipped when no sound name is set or when Reset was told not to play
                            // sound.
                            MDHelper.GetSoundManager().PlaySound(soundName, false, false, false);
                        }
                    }
                    break;
                case STATE.Dead:
                    {
                        // Only stops a clip once Alive has picked one, so an effect that never
                        // played skips the animation call.
                        if (_animationClipName != string.Empty)
                        {
                            boneAnimation.Stop(_animationClipName);
                        }
                        if (subFXObject != null)
                        {
                            ParticleSystem floatingParti = subFXObject.GetComponent<ParticleSystem>();
                            if (floatingParti != null)
                            {
                                // Clear removes live particles at once, so a reused effect shows
                                // no leftovers from its last position.
                                floatingParti.Clear();
                                floatingParti.Stop();
                            }
						}
                       
                        gameObject.SetActiveRecursively(false);
                        // Dropping the actor keeps a pooled instance from following its previous
                        // actor after reuse.
                        _attachActor = null;
                        if (autoDestory)
                        {
                            _fxManager.DestoryFX(this);        
                        }
                    }
                    break;
            }
        }
    }

    private MDFXManager _fxManager;
    private MDActor _attachActor;

    /// <summary>
    /// Called once by the manager right after instantiation. It stores the manager used by
    /// UserTrigger, Update and Dead, hooks animation triggers, and leaves the object inactive until
    /// Reset.
    /// </summary>
    public void Initialize(MDFXManager manager)
    {
        _fxManager = manager;

        if (boneAnimation != null)
        {
            boneAnimation.RegisterUserTriggerDelegate(UserTrigger);
        }

        if (_animationClipName != string.Empty)
        {
            boneAnimation.Stop(_animationClipName);
        }
        gameObject.SetActiveRecursively(false);

        _attachActor = null;
    }

    public void Reset(Vector3 position, int direction, string value, bool playSound = true)
    {
        transform.position = position;

        // Ground effects keep x and z but sit at height 0.
        if (attachType == MDFX.ATTACH_TYPE.Attach_To_Ground)
        {
            Vector3 pos = transform.position;
            pos.y = 0f;
            transform.position = pos;
        }

        // A direction above zero turns the effect 180 degrees around y; zero or negative leaves it
        // unrotated.
        transform.localEulerAngles = new Vector3(0, direction > 0 ? 180 : 0, 0);

        UpdatePosition();
        // Stored before setting State because the Alive branch reads it.
        _playSound = playSound;
        State = STATE.Alive;
        Value = value;
    }

    /// <summary>
    /// Animation clips end an effect by raising a user trigger tagged "Dead", which returns it to
    /// the pool through the manager.
    /// </summary>
    public void UserTrigger(UserTriggerEvent utEvent)
    {
        if (utEvent.tag == "Dead")
        {
            _fxManager.KillFX(this);
        }
    }

    /// <summary>
    /// Snaps the effect to the actor and scales it immediately instead of waiting for the next
    /// Update. With useForActor it then swaps in the particle object that matches the actor's kind.
    /// </summary>
    public void AttachToActor(MDActor actor)
    {
        _attachActor = actor;

        UpdatePosition();
        UpdateScale();

        if (useForActor && subFXObjectForActor.Length > 1)
        {
            if (subFXObject != null)
            {
                subFXObject.SetActive(false);
            }
            if (actor.actorProperty.itemType == ITEM_TYPE.Machine
                && actor.actorProperty.actorType != ACTOR_TYPE.Robot_Beetle
                && actor.actorProperty.actorType != ACTOR_TYPE.Robot_Insect)
            {
                subFXObject = subFXObjectForActor[1];
            }
            else
            {
                subFXObject = subFXObjectForActor[0];
            }
            // The chosen object stays as subFXObject, so later Dead, EnableEmitter and the
            // inactive check in Update act on it.
            subFXObject.gameObject.SetActiveRecursively(true);
            ParticleSystem floatingParti = subFXObject.GetComponent<ParticleSystem>();
            if (floatingParti != null)
            {
                EnableEmitter(true);
                floatingParti.Play();
            }
        }
    }

    public MDActor GetAttachActor()
    {
        return _attachActor;
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Each branch moves the effect to an anchor on the actor, raises it by attachOffestY and
    /// shifts it one unit toward negative z. Without an actor, or for other attach types, the
    /// position is left alone.
    /// </summary>
    void UpdatePosition()
    {
        if (_attachActor != null)
        {
            if (attachType == MDFX.ATTACH_TYPE.Attach_To_Hud )
            {
                transform.position = _attachActor.targetScore.position;
                transform.position += new Vector3(0f, attachOffestY, -1f);
            }
            else if (attachType == MDFX.ATTACH_TYPE.Attach_To_Actor)
            {
                transform.position = _attachActor.GetActorCenterPosition();
                transform.position += new Vector3(0f, attachOffestY, -1f);
            }
            else if (attachType == MDFX.ATTACH_TYPE.Attach_To_ActorHeard)
            {
                transform.position = _attachActor.GetHeartPosition();
                transform.position += new Vector3(0f, attachOffestY, -1f);
            }
        }
    }



    // Update is called once per frame
    void Update()
    {
        // Runs every frame so attached effects follow a moving actor.
        UpdatePosition();
        // floating
        if ( subFXObject != null && subFXObject.activeSelf == false )
        {
            // An inactive particle object marks the effect as finished, so it is returned to the
            // pool.
            _fxManager.KillFX(this);
        }
	}

    void UpdateScale()
    {
        if (scaleToActorSize && _attachActor != null)
        {
            Vector3 s = transform.localScale;
            // Averages the width with half the height, with a floor of 1. A body size of (4, 2)
            // gives (4 + 1) / 2 = 2.5, while (1, 1) gives 0.75 and is raised to 1.
            float v = Mathf.Max(1, (_attachActor.bodySize.x + _attachActor.bodySize.y / 2f) / 2f);

            if(!onlyScaleParticale)
            {
                // Only x and y are scaled and z is kept; a factor of 2.5 gives 0.055.
                s.x = v*0.022f;
                s.y = v*0.022f;
                transform.localScale = s;
            }

            // The particle scaler receives the factor itself, without the 0.022 multiplier.
            MDParticleScalerRuntime scaler = GetComponent<MDParticleScalerRuntime>();
            if ( scaler != null )
            {
                scaler.SetScale(v);
            }
        }
    }

    public void StopSound()
    {
        if (!string.IsNullOrEmpty(soundName))
        {
            MDHelper.GetSoundManager().StopSound(soundName, false);
        }
    }

    /// <summary>
    /// Toggles emission of the sub particle system without stopping particles already alive.
    /// </summary>
    public void EnableEmitter(bool b)
    {
        if (subFXObject != null)
        {
            ParticleSystem floatingParti = subFXObject.GetComponent<ParticleSystem>();
            if (floatingParti != null)
            {
                floatingParti.enableEmission = b;
            }
        }
    }
}
