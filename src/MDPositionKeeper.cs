/*
 * On start, replaces each flagged axis of this object's world position with the same axis of
 * position and keeps unflagged axes as placed in the scene; nothing runs after that.
 */
using UnityEngine;

public class MDPositionKeeper : MonoBehaviour {
	public bool x = false;
	public bool y = false;
	public bool z = false;
	public Vector3 position;
	// Use this for initialization
	void Start () {
		Vector3 pos = new Vector3 ();
		pos = transform.position;

		if (x == true) {
			pos.x = position.x;
			transform.position = pos;		
		}

		if (y == true) {
			pos.y = position.y;
			transform.position = pos;		
		}

		if (z == true) {
			pos.z = position.z;
			transform.position = pos;		

		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
