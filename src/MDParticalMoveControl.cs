/*
 * Moves the object each frame by speed times two curves sampled at game time since Start, scaled
 * by game delta time.
 */
using UnityEngine;

public class MDParticalMoveControl : MonoBehaviour 
{
	public AnimationCurve		speedXCurve 	= null;
	public AnimationCurve		speedYCurve 	= null;
	public float speed;

	private Vector3 _vecSpeed = new Vector3 (0, 0, 0);

	private float _startTime = 0;

	// Use this for initialization
	void Start () 
	{
		_startTime = MDGameManager.timeGame;
	}
	
	// Update is called once per frame
	void Update () 
	{
		float t = MDGameManager.timeGame - _startTime;

		// An axis whose curve has fewer than two keys keeps its last speed, zero at first.
		if (speedXCurve.length > 1)
		{
			_vecSpeed.x = speed * speedXCurve.Evaluate (t);
		}

		if (speedYCurve.length > 1)
		{
			_vecSpeed.y = speed * speedYCurve.Evaluate (t);
		}
		
		transform.position += _vecSpeed * MDGameManager.deltaTimeGame;

	}
}
