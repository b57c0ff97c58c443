using UnityEngine;

public class MDCloud : MonoBehaviour {
	
	public float speed;
	public float LeftEdge;
	public float RightEdge;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		var pos = transform.position;
		pos.x += speed*MDGameManager.deltaTimeGame;
		// Wraps back to LeftEdge once past RightEdge; only movement to the right is wrapped.
		if(pos.x>RightEdge)
		{
			pos.x = LeftEdge;
		}
		transform.position = pos;
	}
	
}
