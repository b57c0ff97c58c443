using UnityEngine;

/// <summary>
/// Has no fields, and both Unity callbacks are empty.
/// </summary>
public class MDUIFollowObject : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
