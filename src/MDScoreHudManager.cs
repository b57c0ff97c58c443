/*
 * Shows floating score text over actors by keeping one HUD text object per actor, created on first
 * use under the HUD root. AddScoreText gets or makes that actor's HUD and moves it to the actor's
 * score point on screen. It then queues the text. DetachActor removes one actor's HUD and Clear
 * removes all of them, destroying their objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDScoreHudManager : MonoBehaviour {
	
	public Camera gameCamera;
	public Camera uiCamera;
	class tagTextInfo
	{
		public HUDText textHud;
		public MDActor actor;
		public Vector3 position;
		
	}
	
	List<tagTextInfo> lstText = new List<tagTextInfo>();		
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void AddScoreText(object obj, Color c, float stayDuration, bool overlay, MDActor actor,float scale = 1)
	{
		HUDText hudText = GetHud(actor);	
		if(hudText)
		{
			// Converts the score point from a world position to game-camera viewport coordinates,
			// then to a world position under the UI camera, so the text lines up with the actor on
			// screen.
			Vector3 vec = gameCamera.WorldToViewportPoint(actor.targetScore.transform.position);
			vec = uiCamera.ViewportToWorldPoint(vec);		
			 
			hudText.transform.position = vec;
			hudText.transform.localScale = new Vector3(scale, scale, 1);
			
			hudText.Add(obj, c,stayDuration,overlay);		
		}
	
	}
	
	
	HUDText GetHud(MDActor actor)
	{	
		HUDText hudText = null;
		for(int i = 0; i < lstText.Count; ++i)
		{
			tagTextInfo ti = lstText[i];
			if(ti.actor == actor )
			{
				hudText = ti.textHud;
				break;
			}	
		}
		
		if(hudText == null)
		{
			GameObject objTextHud = NGUITools.AddChild(HUDRoot.go,MDActorPrefabProp.go.prefabHudText );
			hudText = objTextHud.GetComponentInChildren<HUDText>();
			tagTextInfo ti = new tagTextInfo();
			ti.textHud = hudText;
			ti.actor = actor;
			lstText.Add(ti);
		}
		
		
		return hudText;
	}
	
	public void Clear()
	{
		for(int i = lstText.Count-1; i >= 0  ; --i)
		{
			tagTextInfo ti = lstText[i];
			if(ti.textHud != null)
				Destroy(ti.textHud.gameObject);
		}
		
		lstText.Clear();
	}
	
	public void DetachActor(MDActor actor)
	{
		// Walks backwards so RemoveAt does not skip entries. It removes each matching entry whose
		// HUD object is still set.
		for(int i = lstText.Count-1; i >= 0  ; --i)
		{
			tagTextInfo ti = lstText[i];			
			if(ti.actor == actor)
			{
				if(ti.textHud != null)
				{
					Destroy(ti.textHud.gameObject);
					ti.textHud = null;
					lstText.RemoveAt(i);	
				}		
			}	
		}
	}
}
