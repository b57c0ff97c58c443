using UnityEngine;

/// <summary>
/// Adds no behaviour of its own beyond MDMissle.
/// </summary>
public class MDLineMissle : MDMissle {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
