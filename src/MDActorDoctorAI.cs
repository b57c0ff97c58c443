/*
 * Drives a healer that looks for wounded allies ahead of it, stops within range and casts its
 * skills on them. UpdateSkill first calls CheckHurtFriend, which scans allies ahead at any
 * distance. If a wounded one exists, CheckTarget narrows the choice to allies within
 * attackDistance, preferring machines, and the healer casts once attackRate has passed. Without a
 * wounded ally, the healer approaches the target CheckHurtFriend chose, either a healthy ally or
 * an enemy, or advances toward the opposing spawn when there is none. Both checks write the shared
 * _targetObject and _targetHitPosition, so the later call decides the final target. Distances
 * ignore height throughout.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDActorDoctorAI : MDActorAI
{
    /// <summary>
    /// Only CheckTarget sets these three; CheckHurtFriend leaves them untouched.
    /// </summary>
    private GameObject _targetHurtFriend;
    private GameObject _targetHealthyFriend;
    private GameObject _targetEnemy;


    void Start()
    {
         base.Start();
    }

    void Update()
    {
        base.Update();
    }

    protected override bool CheckTarget()
    {
        bool foundFriend = false;
        bool foundMachine = false;
        bool foundMachineGround = false ;
        _targetHurtFriend = null;
        _targetHealthyFriend = null;
        _targetEnemy = null;
        List<MDActor> actorListA = MDHelper.GetMyActorSpawner(_attachActor.actorProperty.faction).GetActorList();
        Vector3 position = _attachActor.transform.position;
        Vector3 targetPosition = position;
        // y is zeroed after the copy into targetPosition, so every distance below is measured on
        // the ground plane.
        position.y = 0;
        float mindis = float.MaxValue;
        float mindisHealthy = float.MaxValue;
        float mindisEnemy = float.MaxValue;
        foreach (MDActor actor in actorListA)
        {
            // Skips itself, heroes and AirCraft; CheckHurtFriend does not skip AirCraft.
            if(actor == _attachActor  || actor.IsHero() || actor.actorProperty.actorType == ACTOR_TYPE.AirCraft)
                continue;

            targetPosition = actor.transform.position;
            targetPosition.y = 0;
            float tempDis = Vector3.Distance(position, targetPosition);
            if (actor.actorState._healthLeft < actor.actorProperty.maxHealth)
            {
                if (tempDis < mindis)
                {
                    if (tempDis <= _attachActor.actorProperty.attackDistance )
                    {
                        Vector3 direc = targetPosition - position;
                        direc.Normalize();
                        // Ahead means the x offset has the same sign as the facing. When facing
                        // +x, an ally at x + 3 qualifies, while one at x - 3 or at the same x does
                        // not.
                        if (_attachActor.direction.x * direc.x > 0f)
                        {
                            bool isMachine = actor.actorProperty.itemType == ITEM_TYPE.Machine;
                            bool onAir = actor.onAir;
                            bool changeTargetHurtFriend = false;
                            // Among nearer wounded allies, machines win. A non-machine can replace
                            // the pick only while no machine has been chosen, and an airborne
                            // machine only while the current machine pick is not on the ground. A
                            // ground machine replaces the pick whenever it is nearer.
                            if (isMachine)
                            {
                                if (!onAir || !foundMachineGround)
                                {
                                    changeTargetHurtFriend = true;
                                }
                            }
                            else
                            {
                                if (!foundMachine)
                                {
                                    changeTargetHurtFriend = true;
                                }
                            }

                            if (changeTargetHurtFriend)
                            {
                                _targetHurtFriend = actor.gameObject;
                                _targetObject = _targetHurtFriend;
                                _targetHitPosition  =actor.transform.position ;
                                mindis = tempDis;
                                if (isMachine)
                                {
                                    foundMachine = true;
                                    foundMachineGround = !actor.onAir;
                                }
                            }
                            // A wounded ally in range and ahead counts as found even if it did not
                            // become the target.
                            foundFriend = true;
                        }
                    }

                }
            }
            else
            {
                // Healthy allies are taken only while no wounded ally has been picked earlier in
                // the list; a wounded ally later in the list still overwrites _targetObject.
                if (_targetHurtFriend == null)
                {
                    if (tempDis < mindisHealthy)
                    {
                        if (tempDis <= _attachActor.actorProperty.attackDistance)
                        {
                            Vector3 direc = targetPosition - position;
                            direc.Normalize();
                            if (_attachActor.direction.x * direc.x > 0f)
                            {

                                _targetHealthyFriend = actor.gameObject;
                                _targetObject = _targetHealthyFriend;
                                _targetHitPosition = actor.transform.position;
                                mindisHealthy = tempDis;
                                foundFriend = true;
                            }
                        }

                    }
                }
            }

        }

        // Enemies are considered only when no ally qualified, and only within 2 units ahead;
        // heroes are not skipped here.
        if (!foundFriend )
        {
            actorListA = MDHelper.GetOpponentActorSpawner(_attachActor.actorProperty.faction).GetActorList();
            mindisEnemy = float.MaxValue;
            foreach (MDActor actor in actorListA)
            {
                targetPosition = actor.transform.position;
                targetPosition.y = 0;
                float tempDis = Vector3.Distance(position, targetPosition);
                if (tempDis < mindisEnemy)
                {
                    if (tempDis < 2f)
                    {
                        Vector3 direc = targetPosition - position;
                        direc.Normalize();
                        if (_attachActor.direction.x * direc.x > 0f)
                        {

                            _targetEnemy = actor.gameObject;
                            _targetObject = _targetEnemy;
                            _targetHitPosition = actor.transform.position;
                            mindisEnemy = tempDis;
                            foundFriend = true;
                        }
                    }
                }

            }
        }


        // True when any ally or enemy target was set.
        return foundFriend;
    }
    /// <summary>
    /// Picks the nearest hurt ally ahead of the healer; without one, it takes a healthy ally ahead.
    /// If no ally is ahead, it falls back to the nearest enemy ahead.
    /// </summary>
    private bool CheckHurtFriend()
    {
        bool result = false;
        List<MDActor> actorList = MDHelper.GetMyActorSpawner(_attachActor.actorProperty.faction).GetActorList();
        // Cleared first, so a null after the scans means nothing lies ahead.
        _targetObject = null;
        Vector3 position = _attachActor.transform.position;
        Vector3 targetPosition = position;
        position.y = 0;
        float mindis = 0f;
        float mindisHurt = float.MaxValue;
        foreach (MDActor actor in actorList)
        {
            if (actor == _attachActor  || actor.IsHero())
                continue;

            targetPosition = actor.transform.position;
            targetPosition.y = 0;
            float tempDis = Vector3.Distance(position, targetPosition);
            Vector3 direc = targetPosition - position;
            direc.Normalize();
            // Hurt allies are compared by nearest distance. While none is found, each chosen
            // healthy ally is farther away than the one before.
            if (_attachActor.direction.x * direc.x > 0f)
            {
                if (actor.actorState._healthLeft < actor.actorProperty.maxHealth)
                {
                    if (tempDis < mindisHurt)
                    {
                        _targetObject = actor.gameObject;
                        _targetHitPosition = actor.transform.position;
                        mindisHurt = tempDis;
                        result = true;
                    }
                }
                else if (!result && mindis < tempDis)
                {
                    _targetObject = actor.gameObject;
                    _targetHitPosition = actor.transform.position;
                    mindis = tempDis;
                }
            }
        }
        if (_targetObject == null)
        {
            // This enemy search has no distance limit, unlike the 2-unit limit in CheckTarget.
            actorList = MDHelper.GetOpponentActorSpawner(_attachActor.actorProperty.faction).GetActorList();
            float mindisEnemy = float.MaxValue;
            foreach (MDActor actor in actorList)
            {
                if (actor == _attachActor  || actor.IsHero())
                    continue;
                targetPosition = actor.transform.position;
                targetPosition.y = 0;
                float tempDis = Vector3.Distance(position, targetPosition);
                Vector3 direc = targetPosition - position;
                direc.Normalize();
                if (_attachActor.direction.x * direc.x > 0f && mindisEnemy > tempDis)
                {
                    _targetObject = actor.gameObject;
                    _targetHitPosition = actor.transform.position;
                    mindisEnemy = tempDis;
                }
            }
        }
        // True only for a wounded ally. A healthy-ally or enemy pick leaves the result false but
        // sets _targetObject, which UpdateSkill then approaches.
        return result;

    }

    protected override bool UpdateSkill()
    {
        bool b = false;
        if (_attachActor.actorState.State == ACTOR_STATE.ATTACK)
        {
            // In ATTACK, CurrentSkill must be set. Once the skill stops, the healer returns to
            // standing and chooses again on the next frame.
            if (!_attachActor.CurrentSkill.IsPlaying())
            {
                UpdateStand();
            }
        }
        else
        {
            if (CheckHurtFriend())
            {
                // CheckTarget runs after CheckHurtFriend and overwrites its target with the
                // range-limited choice.
                if (CheckTarget())
                {
                    if (_targetHurtFriend != null)
                    {
                        if (_attachActor.actorState.State == ACTOR_STATE.STAND)
                        {
                            foreach (MDSkill skill in _attachActor.skills)
                            {
                                // The cooldown test does not depend on the skill, so the first
                                // non-null skill is cast once game time exceeds _attackTime +
                                // attackRate, for example 10 + 2 = 12 s; before then no skill
                                // starts.
                                if (skill != null && MDGameManager.timeGame > _attachActor.actorProperty.attackRate + _attackTime)
                                {
                                    StartSkill(skill);
                                    _attachActor.CurrentSkill = skill; // 标记当前技能
                                    _attackTime = MDGameManager.timeGame;
                                    _attachActor.actorState.State = ACTOR_STATE.ATTACK; // 标记单位状态
                                    b = true;
                                    break;
                                }
                            }
                        }
                        else if (_attachActor.actorState.State == ACTOR_STATE.WAlK)
                        {
                            // A walking healer only stops on this frame and casts on a later frame
                            // once it is standing.
                            UpdateStand();
                        }
                    }
                    else
                    {
                        // CheckTarget found only a healthy ally or an enemy in range, so the
                        // healer keeps walking.
                        UpdateMove();
                    }
                }
                else
                {
                    // Nothing is in range, so the healer keeps walking.
                    UpdateMove();
                }
            }
            else if (_targetObject == null)
            {
                // Example: attackDistance 0.5 gives 0.5 - 0.11 = 0.39, so a left-facing healer
                // halts once its x drops below redSpawnPosition + 0.39.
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
            else
            {
                bool stop = false;
                MDActor tempActor = _targetObject.GetComponent<MDActor>();
                Vector3 tempPosition =   _targetObject.GetComponent<MDActor>().GetCollisionPosition();
                // An ally is measured to its collision position and the healer stops within
                // attackDistance of it; an enemy must be within 1 unit.
                if (tempActor.GetFaction() == _attachActor.GetFaction() && Vector3.Distance(tempPosition, _attachActor.transform.position) <= _attachActor.actorProperty.attackDistance)
                {
                    UpdateStand();
                    stop = true;
                }
                else
                    if (tempActor.GetFaction() != _attachActor.GetFaction())
                    {
                        //直接停下打
                        float tempDis = Vector3.Distance(tempPosition, _attachActor.transform.position);
                        if (tempDis <= 1)
                        {
                            UpdateStand();
                            stop = true;
                        }
                    }
                // A target any farther away keeps the healer walking.
                if (!stop)
                {
                    UpdateMove();
                }

            }
        }

        return b;
    }
}
