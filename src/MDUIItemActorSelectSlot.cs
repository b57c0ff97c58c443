using UnityEngine;

/// <summary>
/// Item slot that also carries an actor type.
/// </summary>
public class MDUIItemActorSelectSlot : MDUIItemSlot
{
	public ACTOR_TYPE actorType;
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		base.Update();
	}
}
