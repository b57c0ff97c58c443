/*
 * Tracks active buffs in a list and removes them when their owner or caster is destroyed, or when
 * a single buff ends. InitForSolution lengthens the god-mode buff on wider screens. The extra time
 * grows with aspect ratio, up to three seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDBuffManager : MonoBehaviour {
	
	private List<MDBuff> _BuffList = new List<MDBuff>();
	public MDBuffComponent godModeBuff;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Walks backwards so RemoveAt does not shift unvisited entries. Buffs attached to the actor
	/// are dropped. Buffs the actor cast are flagged forceDestory and then dropped, but only if
	/// destoryFollowCaster is set.
	/// </summary>
	public void DestoryActorBuff(MDActor actor) 
	{
		for(var i=_BuffList.Count-1;i>=0;i--)
		{
			var buff = _BuffList[i];
			if(buff.attachActor==actor)
			{
				_BuffList.RemoveAt(i);
			}
			else if(buff.castActor==actor&&buff.destoryFollowCaster) 
			{
				buff.forceDestory = true;
				_BuffList.RemoveAt(i);
			}
		}
	}

	public void DestoryBuff(MDBuff buff) 
	{
		foreach(var b in _BuffList)
		{
			if(b==buff)
			{
				// The break is required because the list is modified inside foreach, which would
				// throw on the next step. Only the first matching reference is removed.
				_BuffList.Remove(buff);
				break;
			}
		}
	}
	
	/// <summary>
	/// The effective width is the screen aspect ratio times the base height, clamped to the range
	/// from base width to width_max. The extra time is that width's fraction of the range times
	/// addDura. A width halfway between base and max adds 1.5 seconds.
	/// </summary>
	void InitForSolution() 
	{
		float addDura = 3f;
		// cal ratio width/height
		var width = (float)Screen.width;
		var height = Screen.height;
		float ratio = width/height;
		
		float max_ratio = ResolutionFix.width_max/ResolutionFix.m_fBaseHeight;
		float base_ratio = ResolutionFix.m_fBaseWidth/ResolutionFix.m_fBaseHeight;
		
		width = Mathf.Min(ResolutionFix.width_max, (ratio/base_ratio) * ResolutionFix.m_fBaseWidth);
		width = Mathf.Max(width, ResolutionFix.m_fBaseWidth);
		// add god time
		godModeBuff.buffInfo.duration = godModeBuff.buffInfo.duration+((width-ResolutionFix.m_fBaseWidth)/(ResolutionFix.width_max-ResolutionFix.m_fBaseWidth))*addDura;
	}
}
