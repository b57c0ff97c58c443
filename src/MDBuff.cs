/*
 * Holds a buff's configuration plus its runtime timing, driven by repeated UpdateBuff calls that
 * start it on the first call and then run the type's update until it reports completion. StartBuff
 * applies the immediate effect, the Update* methods apply periodic effects or detect expiry,
 * StopBuff only removes the effect object, and EndBuff reverts lasting changes when a buff is
 * ended from outside. Templates are copied with CloneBuff so every attached instance owns its
 * timers and the fields HitBack rewrites.
 */
using UnityEngine;
using System;

[Serializable]
public class MDBuff
{
    public enum BUFF_TYPE{
        Healthy,
        Energy,
        Speed,
        Freeze,
        Opposite,
        Faint,
        AddPower,
        HitBack,
        Shield,
        GodMode,
    }
    public BUFF_TYPE buffType = BUFF_TYPE.Healthy; 
    public float speed = 0.0f;
    public float duration = 0.0f;
    public float addValue = 0.0f;
    public float interval = 0.0f;
    public bool addPercent = false;
    public int startEffectIndex = 0;
    [System.NonSerialized]
    public int buffID = 0;
    public MDFX.FX_TYPE fxType = MDFX.FX_TYPE.None;
    private MDFX _fx = null;
    public bool fxPlayOnce = false;
    [System.NonSerialized]
    public MDActor attachActor = null;
    [System.NonSerialized]
    public MDActor castActor = null;
    [System.NonSerialized]
    public bool forceDestory = false;
    public bool destoryFollowCaster = false;
    public AnimationCurve valueCurve = null;
    public bool windHitBack = false;
    public bool isMultiplyPowerAddValue = false;
    public bool overlap = false;
    public bool overlapRestart = false;
    FACTION orgActorFaction = FACTION.RED;
    /// <summary>
    /// -1 marks a buff not yet started; UpdateBuff calls StartBuff while it is -1.
    /// </summary>
    float _startTime = -1;
    float _updatTime = -1;
    float _windHeight = 1.0f;
    /// <summary>
    /// HitBack's start position with y set to the actor's stand height; the actor returns to this y
    /// when the knockback ends.
    /// </summary>
    Vector3 _startPostion = new Vector3();
    /// <summary>
    /// Copies configuration only; the copy starts unattached, unstarted and without an effect
    /// object, and shares buffID with the source.
    /// </summary>
    public MDBuff CloneBuff()
    {
        MDBuff bf = new MDBuff();
        bf.buffID = this.buffID;
        bf.buffType = this.buffType;
        bf.speed = this.speed;
        bf.duration = this.duration;
        bf.addValue = this.addValue;
        bf.interval = this.interval;
        bf.isMultiplyPowerAddValue = this.isMultiplyPowerAddValue;
        bf.fxType = this.fxType;
        bf.fxPlayOnce = this.fxPlayOnce;
        bf.attachActor = null;
        bf.castActor = null;
        bf.forceDestory = false;
        bf.destoryFollowCaster = this.destoryFollowCaster;
        bf.valueCurve = this.valueCurve;
        bf.overlap = this.overlap;
        bf.overlapRestart = this.overlapRestart;
        bf.addPercent = this.addPercent;
        bf.startEffectIndex = this.startEffectIndex;
        bf.windHitBack = this.windHitBack;
        return bf;
    }
	// Use this for initialization update
    public bool UpdateBuff()
    {
        // Returns true once the buff is finished. A refusal from StartBuff, which only Opposite
        // can give, returns true at once without an update; Speed and Freeze have no branch here,
        // so this method never reports them finished.
        bool ret = false;
        if(_startTime == -1){
            ret = StartBuff();
        }
        if(!ret){
            if(buffType == BUFF_TYPE.Healthy){
                ret = UpdateHealthy();
            }
			else if( buffType == BUFF_TYPE.Energy ){
				ret = this.UpdateEnergy();
			}
			else if( buffType == BUFF_TYPE.Opposite ){
				ret = this.UpdateOpposite();
			}
			else if( buffType == BUFF_TYPE.Faint ){
				ret = this.UpdateFaint();
			}
			else if( buffType == BUFF_TYPE.AddPower ){
				ret = this.UpdateAddPower();
			}
			else if( buffType == BUFF_TYPE.HitBack ){
				ret = this.UpdateHitBack();
			}
			else if( buffType == BUFF_TYPE.Shield ){
				ret = this.UpdateShield();
			}
			else if( buffType == BUFF_TYPE.GodMode ){
				ret = this.UpdateGodMode();
			}
            // Finishing kills the effect object; undoing lasting changes is left to each Update*
            // method or to EndBuff.
            if(ret){
                StopBuff();
            }
        }
        return ret;
    }
    /// <summary>
    /// Stamps the start time and applies each type's immediate effect; returns true only when
    /// Opposite is refused. Healthy heals once here, so heal-over-time gets an extra heal at start;
    /// with addPercent, addValue is a fraction of maxHealth, e.g. 0.1 of 500 gives 50.
    /// </summary>
    public bool StartBuff()
    {
        bool ret = false;
        _startTime = MDGameManager.timeGame;;
        _updatTime = _startTime;
        if(buffType == BUFF_TYPE.Healthy){
            if(addPercent){
                attachActor.AddHealthy(attachActor.actorProperty.maxHealth * addValue);
            }
            else{
                attachActor.AddHealthy(addValue);
            }
        }else if(buffType == BUFF_TYPE.Energy){
        }
        else if(buffType == BUFF_TYPE.Opposite){
            ret = StartOpposite();
        }
        else if(buffType == BUFF_TYPE.Faint){
            attachActor.SetFaint();
        }
        else if(buffType == BUFF_TYPE.HitBack){
            attachActor.SetFaint();
            _startPostion = attachActor.transform.position;
            _startPostion.y = attachActor.GetActorStandY();
            FACTION af = attachActor.GetFaction();
            MDActorSpawner spawner = MDHelper.GetMyActorSpawner(attachActor.GetFaction());
            if(af == FACTION.RED){
                // Knockback distance is capped at the gap to the actor's own spawner x: a RED
                // actor at x = 12 with spawn x = 4 and addValue 10 gets 8.
                float max = attachActor.transform.position.x - spawner.spawnPosition.x;
                if(max < this.addValue){
                    addValue = max;
                }
            }else{
                float max = spawner.spawnPosition.x - attachActor.transform.position.x;
                if(max < this.addValue){
                    addValue = max;
                }
            }
            // Whichever of speed and duration is set derives the other, written back into this
            // buff: distance 8 with speed 0 and duration 0.5 gives speed 16.
            if(speed == 0){
                speed = addValue / duration;
            }
            else{
                duration = addValue / speed;
            }
            if(windHitBack){
                _windHeight = 1 + UnityEngine.Random.Range(0, 1);
            }
        }else if(buffType == BUFF_TYPE.AddPower){
            // Power is recomputed from the grade's base, not the current power, so boosts do not
            // stack: base 40 with addValue 25 gives 40 * 125 / 100 = 50.
            attachActor.SetPower(attachActor.actorProperty.EvaluateAttackPower(attachActor.actorProperty.grade) * (100 + addValue) / 100);
        }else if(buffType == BUFF_TYPE.Shield){
            attachActor.SetInvincible(true);
        }else if(buffType == BUFF_TYPE.GodMode){
            attachActor.SetGodMode(true);
            attachActor.SetAlpha(0.5f);
            attachActor.SetPower(attachActor.actorProperty.EvaluateAttackPower(attachActor.actorProperty.grade) * 2);
        }
        // fxPlayOnce makes one effect for the whole buff here; otherwise UpdateHealthy recreates
        // it on each tick.
        if(!ret && fxType != MDFX.FX_TYPE.None && fxPlayOnce){
            int layer = 0;
            if(attachActor != null){
                layer = attachActor.gameObject.layer;
            }
            MDFX fx = MDHelper.GetFXManager().CreateFX(fxType, attachActor.transform.position, 0, string.Empty, layer, true);
            if(fx != null){
                fx.AttachToActor(attachActor);
                _fx = fx;
            }
            
        }
        return ret;
    }
    /// <summary>
    /// Reverts the lasting changes of Opposite, AddPower and GodMode for a buff ended from outside;
    /// for Opposite the actor rejoins its original spawner before leaving the opponent's.
    /// </summary>
    public void EndBuff()
    {
        StopBuff();
        if(buffType == BUFF_TYPE.Opposite){
            if(orgActorFaction == FACTION.BLACK){
                attachActor.SetFaction(FACTION.BLACK);
            }
            else{
                attachActor.SetFaction(FACTION.RED);
            }
            MDHelper.GetMyActorSpawner(orgActorFaction).AddActor(attachActor);
            MDHelper.GetOpponentActorSpawner(orgActorFaction).RemoveActor(attachActor);
            attachActor.SetOppositeFaction(false);
            if(castActor != null){
                castActor.RemovePetActor(attachActor);
            }
        }
        else if(buffType == BUFF_TYPE.AddPower){
            attachActor.SetPower(attachActor.actorProperty.EvaluateAttackPower(attachActor.actorProperty.grade));
        }else if(buffType == BUFF_TYPE.GodMode){
            attachActor.SetAlpha(1.0f);
            attachActor.SetGodMode(false);
            attachActor.SetPower(attachActor.actorProperty.EvaluateAttackPower(attachActor.actorProperty.grade));
        }
    }
    /// <summary>
    /// Only removes the effect object; clearing _fx makes repeated calls do nothing.
    /// </summary>
    public void StopBuff()
    {
        if(_fx!=null){
            MDHelper.GetFXManager().KillFX(_fx);
            _fx = null;
        }
    }
    /// <summary>
    /// Only a Soldier that is neither female nor in bigMode switches sides; any other actor returns
    /// true, ending the buff at once. On a switch the original faction is saved, the actor moves to
    /// the other spawner, stands and becomes the caster's pet.
    /// </summary>
    private bool StartOpposite()
    {
        bool ret = false;
        // 歩兵(rider)だけ寝返れる
        if(
           (attachActor.actorProperty.itemType == ITEM_TYPE.Soldier) &&
           this.attachActor.actorProperty.isFemale == false &&
           this.attachActor.actorProperty.bigMode == false
           )
        {
            orgActorFaction = attachActor.actorProperty.faction;
            if(orgActorFaction == FACTION.BLACK){
                attachActor.SetFaction(FACTION.RED);
                MDHelper.GetBlackActorSpawner().RemoveActor(attachActor);
                MDHelper.GetRedActorSpawner().AddActor(attachActor, false);
            }
            else{
                attachActor.SetFaction(FACTION.BLACK);
                MDHelper.GetRedActorSpawner().RemoveActor(attachActor);
                MDHelper.GetBlackActorSpawner().AddActor(attachActor, false);
            }
            attachActor.actorAI.DoStand();
            if(castActor != null){
                castActor.AddPetActor(attachActor);
            }
        }else{
            ret = true;
        }
        return ret;
    }
    /// <summary>
    /// Ticks once interval has passed since the last tick and restamps with the current time, so
    /// frame lateness accumulates. Expiry runs from start to the last tick: with interval 1 and
    /// duration 3, ticks at 1, 2 and 3 follow the heal in StartBuff and the tick at 3 finishes it,
    /// four heals in all.
    /// </summary>
    private bool UpdateHealthy()
    {
        if(buffType != BUFF_TYPE.Healthy){
            return false;
        }
        bool ret = false;
        if(_startTime != -1){
            if( _updatTime + interval <= MDGameManager.timeGame){
                if(addPercent){
                    attachActor.AddHealthy(attachActor.actorProperty.maxHealth * addValue);
                }
                else{
                    attachActor.AddHealthy(addValue);
                }
                _updatTime = MDGameManager.timeGame;
                // Without fxPlayOnce the previous effect is killed and a fresh one attached on
                // every tick.
                if(fxType != MDFX.FX_TYPE.None && !fxPlayOnce){
                    StopBuff();
                    int layer = 0;
                    if(attachActor != null){
                        layer = attachActor.gameObject.layer;
                    }
                    MDFX fx = MDHelper.GetFXManager().CreateFX(fxType, attachActor.transform.position, 0, string.Empty, layer, true);
                    if(fx != null){
                        fx.AttachToActor(attachActor);
                        _fx = fx;
                    }
                }
            }
            if(_updatTime - _startTime >= duration){
                ret = true;
            }
        }
        return ret;
    }
    /// <summary>
    /// Same tick rule as UpdateHealthy, but StartBuff adds no energy, so interval 1 and duration 3
    /// give three additions.
    /// </summary>
    private bool UpdateEnergy()
    {
        if(buffType != BUFF_TYPE.Energy){
            return false;
        }
        bool ret = false;
        if(_startTime != -1){
            if( _updatTime + interval <= MDGameManager.timeGame){
                attachActor.AddEnergy(addValue);
                _updatTime = MDGameManager.timeGame;
            }
            if(_updatTime - _startTime >= duration){
                ret = true;
            }
        }
        return ret;
    }
    /// <summary>
    /// On expiry undoes StartOpposite: the actor takes back its saved faction, rejoins that
    /// spawner, leaves the other and stops being the caster's pet.
    /// </summary>
    private bool UpdateOpposite()
    {
        if(buffType != BUFF_TYPE.Opposite){
            return false;
        }
        bool ret = false;
        if(_startTime != -1){
            _updatTime = MDGameManager.timeGame;
            if(_updatTime - _startTime >= duration){
                attachActor.SetFaction(orgActorFaction);
                MDHelper.GetMyActorSpawner(orgActorFaction).AddActor(attachActor);
                MDHelper.GetOpponentActorSpawner(orgActorFaction).RemoveActor(attachActor);
                attachActor.SetOppositeFaction(false);
                if(castActor != null){
                    castActor.RemovePetActor(attachActor);
                }
                ret = true;
            }
        }
        return ret;
    }
    private bool UpdateFaint()
    {
        if(buffType != BUFF_TYPE.Faint){
            return false;
        }
        bool ret = false;
        if(_startTime != -1){
            _updatTime = MDGameManager.timeGame;
            if(_updatTime - _startTime >= duration){
                ret = true;
            }
        }
        return ret;
    }
    /// <summary>
    /// Only reports expiry; the boosted power is restored by EndBuff, not here.
    /// </summary>
    private bool UpdateAddPower()
    {
        if(buffType != BUFF_TYPE.AddPower){
            return false;
        }
        bool ret = false;
        if(_startTime != -1){
            _updatTime = MDGameManager.timeGame;
            if(_updatTime - _startTime >= duration){
                ret = true;
            }
        }
        return ret;
    }
    /// <summary>
    /// With addValue 0 the actor is held at its start position and only lifted by the curve;
    /// otherwise it slides against _moveDirection at speed each frame while the curve, scaled by
    /// addValue, sets its height. Both cases drop it back to the start y when the duration ends.
    /// </summary>
    private bool UpdateHitBack()
    {
        if(buffType != BUFF_TYPE.HitBack){
            return false;
        }
        bool ret = false;
        if(_startTime != -1){
            _updatTime = MDGameManager.timeGame;
            float interval = 0;
            // If speed was set, StartBuff derived duration 0 / speed = 0, so this branch finishes
            // on its first update.
            if(addValue == 0)
            {
                if(_updatTime - _startTime >= duration){
                    ret = true;
                    Vector3 vec = attachActor.transform.position;
                    vec.y = _startPostion.y;
                    attachActor.transform.position = vec;
                }else{
                    interval = MDGameManager.deltaTimeGame;
                    Vector3 vec = _startPostion;
                    if(valueCurve.length > 1){
                        float tmp = valueCurve.Evaluate((_updatTime - _startTime) / duration);
                        vec.y += tmp * _windHeight;
                        attachActor.transform.position = vec;
                    }
                }
                
            }else if(_updatTime - _startTime >= duration){
                ret = true;
                interval = Mathf.Min(0.03f, MDGameManager.deltaTimeGame);
                attachActor.transform.position -= attachActor.actorState._moveDirection * this.speed * MDGameManager.deltaTimeGame;
                Vector3 vec = attachActor.transform.position;
                vec.y = _startPostion.y;
                attachActor.transform.position = vec;
            }else{
                interval = MDGameManager.deltaTimeGame;
                attachActor.transform.position -= attachActor.actorState._moveDirection * this.speed * MDGameManager.deltaTimeGame;
                Vector3 vec = attachActor.transform.position;
                if(this.valueCurve.length > 1){
                    float tmp = valueCurve.Evaluate((_updatTime - _startTime) / duration);
                    // Height is absolute: a curve value of 0.5 with addValue 4 and _windHeight 1
                    // puts y at 2.
                    vec.y = tmp * _windHeight * addValue;
                    attachActor.transform.position = vec;
                }
            }
        }
        return ret;
    }
    private bool UpdateShield()
    {
        if(buffType != BUFF_TYPE.Shield){
            return false;
        }
        bool ret = false;
        if(_startTime != -1){
            _updatTime = MDGameManager.timeGame;
            if(_updatTime - _startTime >= duration){
                attachActor.SetInvincible(false);
                ret = true;
            }
        }
        return ret;
    }
    
    /// <summary>
    /// Alpha climbs linearly from 0.5 toward 0.7 across the duration, e.g. 0.6 halfway; at expiry
    /// alpha returns to 1 and god mode and base power are restored.
    /// </summary>
    private bool UpdateGodMode()
    {
        if(buffType != BUFF_TYPE.GodMode){
            return false;
        }
        bool ret = false;
        if(_startTime != -1){
            _updatTime = MDGameManager.timeGame;
            if(_updatTime - _startTime >= duration){
                attachActor.SetAlpha(1.0f);
                attachActor.SetGodMode(false);
                attachActor.SetPower( attachActor.actorProperty.EvaluateAttackPower(attachActor.actorProperty.grade));
                ret = true;
            }
            else{
                float power = (float)(_updatTime - _startTime) / (float)duration;
                power = 0.5f + power * 0.2f;
                attachActor.SetAlpha(power);
            }
        }
        return ret;
    }
    /// <summary>
    /// Restarts timing for a reapplied buff; with overlapRestart the immediate effect runs again.
    /// StartBuff then sees the fields it rewrote before, so a HitBack whose speed was derived as 16
    /// now derives its duration from that speed.
    /// </summary>
    public void ResetStartTime()
    {
        _startTime = MDGameManager.timeGame;;
        _updatTime = _startTime;
        if(overlapRestart){
            bool ret = StartBuff();
            if(ret){
                StopBuff();
            }
        }
    }
    public FACTION GetOrgFaction()
    {
        return orgActorFaction;
    }
    public void SetOrgFaction(FACTION f)
    {
        orgActorFaction = f;
    }
}
