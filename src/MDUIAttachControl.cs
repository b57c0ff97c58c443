using UnityEngine;

public class MDUIAttachControl : MonoBehaviour {

	public GameObject attachObject;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
		// Hides this object whenever the object it follows is inactive; a null attachObject keeps
		// it visible.
		if (attachObject != null && ! attachObject.activeInHierarchy) {
			this.gameObject.SetActive(false);
		}
	}
}
