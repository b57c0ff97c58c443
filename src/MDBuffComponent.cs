/*
 * Holds an inspector-configured buff template and hands out independent copies of it.
 */
using UnityEngine;

public class MDBuffComponent : MonoBehaviour 
{
    /// <summary>
    /// Shared by all components; each Start takes the next value, so IDs follow Start order from 0
    /// and every copy of a template inherits its ID.
    /// </summary>
    static int g_buffIDBase = 0;
    public MDBuff buffInfo = null;
	// Use this for initialization
	void Start () 
    {
        buffInfo.buffID = g_buffIDBase++;
        MonoBehaviour.print(buffInfo);
    }
	// Update is called once per frame
	void Update () 
    {
    }
    /// <summary>
    /// Copies configuration only, like MDBuff.CloneBuff, leaving the copy unattached and unstarted.
    /// </summary>
    public MDBuff CloneBuff()
    {
        MDBuff bf = new MDBuff();
        bf.buffID = buffInfo.buffID;
        bf.buffType = buffInfo.buffType;
        bf.speed = buffInfo.speed;
        bf.duration = buffInfo.duration;
        bf.addValue = buffInfo.addValue;
        bf.interval = buffInfo.interval;
        bf.fxType = buffInfo.fxType;
        bf.attachActor = null;
        bf.fxPlayOnce = buffInfo.fxPlayOnce;
        bf.castActor = null;
        bf.forceDestory = false;
        bf.destoryFollowCaster = buffInfo.destoryFollowCaster;
        bf.valueCurve = buffInfo.valueCurve;
        bf.isMultiplyPowerAddValue = buffInfo.isMultiplyPowerAddValue;
        bf.overlap = buffInfo.overlap;
        bf.overlapRestart = buffInfo.overlapRestart;
        bf.addPercent = buffInfo.addPercent;
        bf.startEffectIndex = buffInfo.startEffectIndex;
        bf.windHitBack = buffInfo.windHitBack;
        return bf;
    }
}
