using UnityEngine;

/// <summary>
/// Plain data holder; both values default to zero and are not used here.
/// </summary>
public class MDUIHonorInfo : MonoBehaviour 
{
	public int honorCount = 0;
	public int costDiamond = 0;
	
	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
