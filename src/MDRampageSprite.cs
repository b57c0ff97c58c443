/*
 * Shows a rampage sprite that rises from a start point, then runs a position tween, and finally
 * turns on the hero's rampage state and removes itself.
 */
using UnityEngine;

public class MDRampageSprite : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetStartPosition(Vector3 pos)
	{
		transform.position = pos;
		
		Vector3 posUI = transform.localPosition;
		// Lifts the target 20 local units above where the world position landed, so the spring
		// rises to it and the tween later starts from it.
		posUI.y = posUI.y + 20;
		
		 GetComponent<SpringPosition>().target = posUI;
		 GetComponent<TweenPosition>().from = posUI;
		 
		gameObject.SetActive(true);
	}
	
	void OnRaiseFinished() {
		
 		GetComponent<TweenPosition>().enabled = true;
 			
			GetComponent<TweenPosition>().Play(true);
		
		 GetComponent<TweenPosition>().Reset();
	}
	
	void OnRunFinished() {
		
		 // The rampage state is set only if a hero exists, but the sprite is destroyed either way.
		 MDHero	mdHero = MDHelper.GetHero();
		 if(mdHero != null)
		 {
		 	mdHero.SetRampageState(true);	
		 }
		
		Destroy( gameObject);
	}
}
