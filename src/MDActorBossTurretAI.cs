/*
 * Runs a boss turret that alternates between a resting phase and a lighting phase, on top of the
 * builder behaviour it inherits. Start and StopLight open a rest by recording _stayTime. Once
 * _stayDuration has passed and energy is below maxEnergy, UpdateLight calls StartLight, which
 * swaps the normal colliders for objCollision and plays lightAnimation. While lighting, energy
 * climbs each frame until it reaches maxEnergy or _lightDuration runs out, and then StopLight
 * restores the colliders. _startLightTime doubles as the phase flag: -1 means resting and any
 * other value means lighting; IsLighting and GetAimHeartPosition both read it.
 */
using UnityEngine;

public class MDActorBossTurretAI : MDActorBuildAI 
{
    public GameObject objCollision;
    public GameObject[] noramlCollsion;

    public string lightAnimation;
    public string lightOffAnimation;

    /// <summary>
    /// Holds -1 while resting; otherwise it is the game time at which the current lighting phase
    /// began.
    /// </summary>
    private float _startLightTime;
    private float _lightDuration;

    private float _stayTime;
    private float _stayDuration;

    private float _energySpeed;

    void Start() 
    {
        base.Start();

        // -1 marks the resting phase, so the first UpdateLight waits out _stayDuration before
        // lighting.
        _startLightTime = -1f;
        _lightDuration = 10f;
        _energySpeed = 4f;

        _stayTime = MDGameManager.timeGame;
        _stayDuration = 10f;

        objCollision.gameObject.SetActive(false);
        
        DoStand();

    }

    /// <summary>
    /// The base is called first so that _currentBuildState holds the new state before the tuning
    /// below is chosen; states other than state1 to state3 keep whatever duration and speed were
    /// set last.
    /// </summary>
    public override void SetBuildState(E_BUILD_STATE s)
    {
        base.SetBuildState(s);
        if (_currentBuildState == E_BUILD_STATE.state1)
        {
            _lightDuration = 10f;
            _energySpeed = 4f;
        }
        else if (_currentBuildState == E_BUILD_STATE.state2)
        {
            // Later states light for a shorter time but charge faster: state1 can add up to 10 × 4
            // = 40 energy per phase, state3 at most 5 × 7 = 35, but it reaches any cap sooner.
            _lightDuration = 7f;
            _energySpeed = 5f;
        }
        else if (_currentBuildState == E_BUILD_STATE.state3)
        {
            _lightDuration = 5f;
            _energySpeed = 7f;
        }
    }

    void Update() 
    {
        // Runs before base.Update so that the base logic in the same frame already sees this
        // frame's phase and energy.
        UpdateLight();
        base.Update();
    }

    void UpdateLight()
    {
        if (_startLightTime != -1f)
        {

            // Example: with _energySpeed 5 and a 0.02 s game frame, energy rises by 0.1 per frame.
            _attachActor.actorState._energy += MDGameManager.deltaTimeGame * _energySpeed;
            if (_attachActor.actorState._energy > _attachActor.actorProperty.maxEnergy)
            {
                _attachActor.actorState._energy = _attachActor.actorProperty.maxEnergy;
                StopLight();
            }

            UpdateHud();

            // Ends the phase on timeout even if energy never reached maxEnergy.
            if (MDGameManager.timeGame >= _startLightTime + _lightDuration)
            {
                StopLight();
            }
        }
        else
        {
           
            // Lighting restarts only while energy is below maxEnergy. Nothing in this class lowers
            // energy, so after a phase that fills it the turret keeps resting until other code
            // drains it.
            if (MDGameManager.timeGame >= _stayTime + _stayDuration && _attachActor.actorState._energy < _attachActor.actorProperty.maxEnergy)
            {
                StartLight();
            }
        }
    }

    void StartLight()
    {
        // objCollision is active only during lighting and the normal colliders only outside it, so
        // a hit lands on one set or the other.
        objCollision.gameObject.SetActive(true);
        EnableNormalCollision(false);
        _attachActor.boneAnimation.Play(lightAnimation);
        _attachActor.boneAnimation.Stop(lightOffAnimation);
        _stayTime = -1f;
        _startLightTime = MDGameManager.timeGame;
    }

    void StopLight()
    {
        _attachActor.boneAnimation.Play(lightOffAnimation);
        _attachActor.boneAnimation.Stop(lightAnimation);
        objCollision.gameObject.SetActive(false);
        EnableNormalCollision(true);
        _stayTime = MDGameManager.timeGame;
        _startLightTime = -1f;
    }

    void UpdateHud()
    {
        _attachActor.ActorHud.sliderHealthy.sliderValue = _attachActor.actorState._healthLeft / _attachActor.actorProperty.maxHealth;
        _attachActor.ActorHud.sliderEnergy.sliderValue = _attachActor.actorState._energy / _attachActor.actorProperty.maxEnergy;
    }

    /// <summary>
    /// Hits on a normal collider are cut to a tenth, so 50 becomes 5. Other hits, such as those on
    /// objCollision, deal full damage and play the "Hit" clip when the animation has one. Health is
    /// floored at 0, and the damage actually applied is returned.
    /// </summary>
    public override float OnDoHit(float v, GameObject collisionObejct)
    {
        if (IsNormalCollision(collisionObejct))
        {
            v = v / 10f;
        }
        else
        {
            if (_attachActor.boneAnimation.animation.GetClip("Hit") != null)
            {
                _attachActor.boneAnimation.CrossFade("Hit");
            }
        }
        _attachActor.actorState._healthLeft -= v;
        if (_attachActor.actorState._healthLeft < 0)
        {
            _attachActor.actorState._healthLeft = 0;
        }

        UpdateHud();
        return v;
    }

    void EnableNormalCollision(bool b)
    {
        foreach(GameObject obj in noramlCollsion)
        {
            obj.SetActive(b);
        }
    }

    /// <summary>
    /// Matches by reference against noramlCollsion, so only those exact objects count.
    /// </summary>
    public override bool IsNormalCollision(GameObject collisionObejct)
    {
        bool result = false;
        foreach (GameObject obj in noramlCollsion)
        {
            if (obj == collisionObejct)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public override void InitActorAI()
    {
        base.InitActorAI();
        // Restores the state1 tuning, the same values that Start sets.
        _lightDuration = 10f;
        _energySpeed = 4f;

    }


    public override Vector3 GetHeartPosition()
    {
        Vector3 result = _attachActor.transform.position;
        result.y += _attachActor.coreHeight;
        return result;
    }

    public override Vector3 GetAimHeartPosition()
    {
        Vector3 result = _attachActor.transform.position;
        result.y += _attachActor.coreHeight;
        // During lighting, aim moves from the core above the actor to objCollision.
        if(_startLightTime != -1f)
        {
            result = objCollision.transform.position;
        }
        return result;
    }

    public override bool IsLighting()
    {
        return _startLightTime != -1f;
    }

}
