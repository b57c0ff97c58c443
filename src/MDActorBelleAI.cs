using UnityEngine;

public class MDActorBelleAI : MDActorAI
{
	
	// Use this for initialization
	void Start ()
	{
		base.Start ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		base.Update ();
	}

	/// <summary>
	/// Stays idle while any pet is alive and only looks for attacks once it has none; a running
	/// attack still finishes.
	/// </summary>
	protected override bool UpdateSkill ()
	{
		
		bool ret = false;
		
		if (_attachActor.actorState.State == ACTOR_STATE.ATTACK) {
			if (!_attachActor.CurrentSkill.IsPlaying ()) {				
				UpdateStand ();
			}
		} else {			
			if (_attachActor.lstPetActors.Count < 1) {
				ret = CheckAndSkill ();		
			}
		}
		return ret;
	}
	
	
}
