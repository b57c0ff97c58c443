using UnityEngine;

public class MDPrefabLoadManager : MonoBehaviour {

	/// <summary>
	/// Serializable so the per-actor-type lists can be edited in the Inspector.
	/// </summary>
	[System.Serializable]
	public class TagPrefabLoadInfo
	{
		public ACTOR_TYPE					actorType;
		public GameObject[]					preLoadPrefab;
		
	}
	
	/// <summary>
	/// Each entry pairs one ACTOR_TYPE with the prefabs listed for it; duplicate types are not
	/// checked.
	/// </summary>
	public TagPrefabLoadInfo[]				actorPreLoadPrefab;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
