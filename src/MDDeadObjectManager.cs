/*
 * Keeps a list of dead GameObjects with no duplicates. They stay until a reset state destroys and
 * clears them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDDeadObjectManager : MonoBehaviour {
	
	public List<GameObject> deadObject = new List<GameObject>();
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Adding an object that is already listed does nothing.
	/// </summary>
	public void AddObject(GameObject o) 
	{
		bool b = false;
		foreach(var oo in deadObject)
		{
			if(oo==o)
			{
				b = true;
				break;
			}
		}
		if(!b)
		{
			deadObject.Add(o);
		}
	}
	
	public void RemoveObject(GameObject o) 
	{
		foreach(var oo in deadObject)
		{
			if(oo==o)
			{
				// The break stops the foreach right after Remove, so the changed list is not
				// enumerated again.
				deadObject.Remove(o);
				break;
			}
		}
	}
	
	public bool IsDeadObject(GameObject o) 
	{
		bool b = false;
		foreach(var oo in deadObject)
		{
			if(oo==o)
			{
				b = true;
				break;
			}
		}
		return b;
	}

	void OnResetState() 
	{
		// Runs backwards, removing each entry before destroying it, so the list ends empty.
		for(var i=deadObject.Count-1;i>=0;i--)
		{
			GameObject o = deadObject[i];
			deadObject.RemoveAt(i);
			Destroy(o);
		}
		deadObject.Clear();
	}
}
