using UnityEngine;

public class MDGarbageCollectManager : MonoBehaviour {

	public int frameFreq = 30;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		// frameFreq must be non-zero. With the default of 30, a full collection runs every 30th
		// frame.
		if (Time.frameCount % this.frameFreq == 0)
		{
			System.GC.Collect();
		}

	}
}
