using UnityEngine;

public class AutoMove : MonoBehaviour {
	public Vector3 start;
	public Vector3 end;
	public float speed;
	float time;
	// Use this for initialization
	void Start () {
		time = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 dir = end - start;
		dir.Normalize();
		Vector3 target = transform.position + dir * (Time.deltaTime * speed);

		// Within one unit of end, jump back to start, so the object keeps replaying the same path.
		if(Vector3.Distance(target,end) < 1.0f){
	 		target = start;
		}
		transform.position = target;
		
	}
}
