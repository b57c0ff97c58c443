/*
 * Drives a drop box that falls straight down, waits on the ground for its lifetime, and turns into
 * a skill when it takes real damage. PlayDropBox arms it. Update then moves it each frame until it
 * reaches y ≤ 0, and kills it once _lifeTime has passed. A real hit, reported through HitEvent,
 * starts the skill for dropBoxType while the box stands or walks. When that skill stops playing
 * the box dies, and a Rampage box first places a sprite on the UI.
 */
using UnityEngine;


public class MDActorBoxAI : MDActorAI
{
    public float dropSpeed;

    public MDSkill skillBomb;
    public MDSkill skillIce;
    public MDSkill skillHealthy;
    public MDSkill skillRampage;

    public string bombAniamtionName;
    public string iceAniamtionName;
    public string healthyAniamtionName;
    public string rampageAniamtionName;
    public string lightAniamtionName;
    public GameObject rampageSpritePrefab;

   
    /// <summary>
    /// Chooses both the type animation and the skill the box fires.
    /// </summary>
    public DROPBOX_TYPE dropBoxType;
    private bool _onLand;


    private float _lifeTime;
    private float _startTime;
    void Start()
    {
        _attachActor.HitEvent += new MDActor.HitDelegate(OnHitEvent);
    }

    /// <summary>
    /// Must be called to arm the box: it clears the landing flag and starts the lifetime clock now,
    /// so a time of 15 given at game time 100 expires at 115.
    /// </summary>
    public void PlayDropBox(DROPBOX_TYPE type, float time)
    {
        dropBoxType = type;
        _lifeTime = time;
        _startTime = MDGameManager.timeGame;
        _onLand = false;
        _attachActor.actorState._moveDirection = new Vector3(0, -1, 0);
        _attachActor.boneAnimation.Stop();
        UpdateAnimation();

    }

    private void UpdateAnimation()
    {
        // The light animation always plays, and the type animation is cross-faded on top; a type
        // with no match here keeps only the light animation.
        _attachActor.boneAnimation.CrossFade(lightAniamtionName);
        string aniamtionName = string.Empty;
        if (dropBoxType == DROPBOX_TYPE.Bomb)
        {
            aniamtionName = bombAniamtionName;
        }
        else if (dropBoxType == DROPBOX_TYPE.Healthy)
        {
            aniamtionName = healthyAniamtionName;
        }
        else if (dropBoxType == DROPBOX_TYPE.Ice)
        {
            aniamtionName = iceAniamtionName;
        }
        else if (dropBoxType == DROPBOX_TYPE.Rampage)
        {
            aniamtionName = rampageAniamtionName;
        }

        if (!string.IsNullOrEmpty(aniamtionName))
            _attachActor.boneAnimation.CrossFade(aniamtionName);
    }

    void Update()
    {
        if (_attachActor.actorState.State != ACTOR_STATE.DIE)
        {
            if (_attachActor.actorState.State == ACTOR_STATE.ATTACK)
            {
                // A box in ATTACK with no current skill also dies at once.
                if (_attachActor.CurrentSkill == null || !_attachActor.CurrentSkill.IsPlaying())
                {
                    if (dropBoxType == DROPBOX_TYPE.Rampage)
                    {
                        CreateRampageSprite(transform.position);
                    }
                    _attachActor.boneAnimation.Stop();
                    _attachActor.SetDead();
                }
            }
            else
            {
                // The lifetime check is skipped during ATTACK, so expiry cannot cut off a box that
                // is firing its skill.
                if (MDGameManager.timeGame >= _startTime + _lifeTime)
                {
                    _attachActor.SetDead();
                }
            }


            UpdateDrop();
        }
    }

    /// <summary>
    /// Re-applies the box animations after the base walk transition.
    /// </summary>
    public override void DoWalk()
    {
        base.DoWalk();
        UpdateAnimation();
    }

    public override void DoStand()
    {
       
        base.DoStand();
        UpdateAnimation();
    }
    void UpdateDrop()
    {
        // Falling stops for good once the box has landed, and is paused while it is dying or
        // attacking.
        if (!_onLand&&_attachActor.actorState.State != ACTOR_STATE.DIE&& _attachActor.actorState.State != ACTOR_STATE.ATTACK)
        {
            UpdateMove();
            // Landing is judged only by height, so a box placed at or below y 0 lands after its
            // first move.
            if (transform.position.y <= 0)
            {
                UpdateStand();
                _onLand = true;
            }
        }
    }

    void DoSkill()
    {
       
        // Only a standing or walking box reacts, so further hits while the skill plays, or after
        // death, start nothing.
        if (_attachActor.actorState.State != ACTOR_STATE.STAND && _attachActor.actorState.State != ACTOR_STATE.WAlK)
            return;
        MDSkill skill = null;
        switch (dropBoxType)
        {
            case DROPBOX_TYPE.Bomb:
                skill = skillBomb ;
                break;
            case DROPBOX_TYPE.Ice:
                skill = skillIce;
                break;
            case DROPBOX_TYPE.Healthy:
                skill = skillHealthy;
                break;
            case DROPBOX_TYPE.Rampage:
                skill = skillRampage;
                break;
        }

        // If the type has no skill assigned, neither a skill nor the destroy effect happens.
        if (skill != null)
        {
            StartSkill(skill);
            MDHelper.GetFXManager().ActiveFX(MDFX.FX_TYPE.FX_Box_Destory, transform.position, 1, string.Empty, 0);
        }
        

    }

    /// <summary>
    /// Only hits flagged as real damage trigger the skill; the returned value is always false.
    /// </summary>
    bool OnHitEvent(MDActor actor, float damage, bool realDamage)
    {

        bool result = false;
        if (realDamage)
        {
            DoSkill();
        }

     
        return result;
    }

    void CreateRampageSprite(Vector3 pos)
    {
        GameObject go = NGUITools.AddChild(MDHelper.GetSceneUIRoot(), rampageSpritePrefab);
        // Converts the scene position to UI space and zeroes z so the sprite sits on the UI plane.
        pos = MDHelper.Position_Scene2UI(pos);
        pos .z = 0f;
        go.transform.position = pos;
        go.GetComponent<MDRampageSprite>().SetStartPosition(pos);
    }
	
}
