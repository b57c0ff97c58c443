using UnityEngine;

/// <summary>
/// An empty behaviour with no state or logic.
/// </summary>
public class MDActorInfoManager1 : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
