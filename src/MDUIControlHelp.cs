/*
 * Help panel that is shown or hidden simply by setting its own GameObject active or inactive.
 */
using UnityEngine;

public class MDUIControlHelp : MonoBehaviour
{
	#region Game Object Refs
	#endregion
	
	#region MonoBehaviour Functions.
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	#endregion
	
	public void Show(bool b)
	{
		gameObject.SetActive(b);
	}
	
	void OnClose() 
	{
		gameObject.SetActive(false);
	}
}
