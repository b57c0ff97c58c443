/*
 * Makes a supporter actor play its time-triggered skill while any opponent is within
 * attackDistance, and advance otherwise. UpdateSkill sets the cheering flag when it starts the
 * skill and clears it when no opponent is near. Update reads that flag, and every _chearInterval
 * seconds DoCheer gives each own-faction actor within cheerRange its own copy of attachBuff.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDActorCheerAI : MDActorAI
{
    public float cheerRange;
    public MDBuffComponent attachBuff;

    private bool _isCheeringState;
    private float _lastChearTime;
    private float _chearInterval = 5.0f;

    void Start()
    {

    }

    void Update()
    {

        base.Update();

        // _lastChearTime starts at 0, so once game time exceeds 5 s the first cheer comes as soon
        // as cheering begins.
        if (_isCheeringState && _lastChearTime + _chearInterval < MDGameManager.timeGame)
        {
            DoCheer();
            _lastChearTime = MDGameManager.timeGame;
        }
    }

    protected override bool UpdateSkill()
    {
        bool b = false;
        List<MDActor> actorList = MDHelper.GetOpponentActorSpawner(_attachActor.actorProperty.faction).GetActorList();
        Vector3 position = _attachActor.transform.position;
        bool haveHero = false;
        foreach (MDActor actor in actorList)
        {
            float tempDis = MDHelper.GetDistanceNoY(actor.transform.position, position);
            // The distance ignores height and uses the attackDistance field, not
            // actorProperty.attackDistance.
            if (tempDis <= attackDistance)
            {
                haveHero = true;
                break;
            }
        }

        if (_attachActor.actorState.State == ACTOR_STATE.ATTACK)
        {
            if (!haveHero)
            {
                // The skill is cut short only if it is still playing when the last opponent leaves
                // range; either way the movement step below runs.
                if (_attachActor.CurrentSkill.IsPlaying())
                {
                    _attachActor.CurrentSkill.Stop();
                    _attachActor.CurrentSkill = null;
                    _isCheeringState = false;
                    UpdateStand();
                }
            }
        }
        else
        {

            if (haveHero)
            {
                if (_attachActor.CurrentSkill == null || !_attachActor.CurrentSkill.IsPlaying())
                {
                    foreach (MDSkill skill in _attachActor.skills)
                    {
                        // Only the first time-triggered skill in the skills array is used.
                        if (skill != null && skill.skillTriggerType == MDSkill.SKILL_TRIGGER.timeTrigger)
                        {
                            StartSkill(skill);
                            _attackTime = MDGameManager.timeGame;
                            _isCheeringState = true;
                            b = true;
                            break;
                        }

                    }
                }
            }


        }

        if (!haveHero)
        {
            _isCheeringState = false;
            // Example: attackDistance 3 gives min(3, 1) - 0.11 = 0.89, so a right-facing actor
            // halts once its x passes blackSpawnPosition - 0.89.
            float stopMoveDis = Mathf.Min(_attachActor.actorProperty.attackDistance, 1f) - 0.11f;
            if (_attachActor.direction.x > 0 && _attachActor.transform.position.x > MDGameManager.blackSpawnPosition - stopMoveDis
               || _attachActor.direction.x < 0 && _attachActor.transform.position.x < MDGameManager.redSpawnPosition + stopMoveDis)
            {
                UpdateStand();
            }
            else
            {
                UpdateMove();
            }

        }

        return b;
    }


    void DoCheer()
    {
        MDActorSpawner actorSpawner = MDHelper.GetMyActorSpawner(_attachActor.GetFaction());
        List<MDActor> actorList = actorSpawner.GetActorList();
        foreach (MDActor actor in actorList)
        {
            float dis = MDHelper.GetDistanceNoY(actor.transform.position, _attachActor.transform.position);
            if (dis <= cheerRange)
            {
                // Each target gets a fresh clone, with this actor as the caster.
                MDBuff buff = attachBuff.CloneBuff();
                buff.castActor = _attachActor;
                buff.attachActor = actor;
                actor.AddBuff(buff);
            }
        }
    }


}
