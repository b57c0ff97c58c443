using UnityEngine;

public class MDUIControl : MonoBehaviour {

	// Use this for initialization
	void Start () {	
	
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	/// <summary>
	/// Activates before broadcasting, since inactive children would not get the message. Receivers
	/// are optional.
	/// </summary>
	public virtual void Show(bool b)
	{
		this.gameObject.SetActive(b);
		
		if (b) {
			// send MDLocalizae message to children
			this.gameObject.BroadcastMessage ("OnMDLocalize", MDUILocalization.instance, SendMessageOptions.DontRequireReceiver);
		}
	}
	
}
