/*
 * Applies an avatar's colours to a UI hero built from sprite bones. Both EquitAvator overloads and
 * ChangeAvator set the actor type and avatar name, then DoAvator looks up the avatar info and
 * tints each named child sprite with its bone colour.
 */
using UnityEngine;

public class MDUIAvatorControl : MonoBehaviour 
{	
	public ACTOR_TYPE actorType;
	public string avatorName;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{		
	}
	
	public void EquitAvator(ACTOR_TYPE hero, string avator)
	{
		actorType = hero;
		avatorName = avator;
		DoAvator();
	}
	
	public void EquitAvator(string hero, string avator)
	{
		actorType = MDHelper.GetHeroTypeName (hero);
		avatorName = avator;
		DoAvator();
	}
	
	private void DoAvator()
	{
		string heroType = MDHelper.GetHeroTypeName(actorType);
		MDActorAvator.tagAvatorInfo info = MDHelper.GetHeroAvatorInfo (heroType, avatorName);
		// An unknown avatar leaves the sprites as they were.
		if (info == null) {
			return;
		}
		
		foreach (MDActorAvator.tagAvatorBoneInfo bone in info.avatorBoneInfo) {
			// Bones with no matching child are skipped; a matching child is expected to carry a
			// UISprite.
			Transform trans = transform.Find(bone.boneName);
			if (trans != null) {
				trans.GetComponent<UISprite>().color = bone.color;
			}
		}
	}
	
	public void ChangeAvator(string avator)
	{
		avatorName = avator;
		DoAvator ();
	}
}
