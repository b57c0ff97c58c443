using UnityEngine;

/// <summary>
/// Holds which tune type this item shows.
/// </summary>
public class MDTuneItemInfo : MonoBehaviour
{	
	public TUNE_TYPE type;
	
	
	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}
}
