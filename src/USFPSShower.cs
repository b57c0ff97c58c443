/*
 * Counts frames in each span of just over one second of level time and draws the last count in red
 * near the top-left corner.
 */
using UnityEngine;

public class USFPSShower : MonoBehaviour {
	private float timeA =0;
	public int fps = 0;
	public int lastFPS = 0;
	public GUIStyle textStyle;
	// Use this for initialization
	void Start () {
		timeA = Time.timeSinceLevelLoad;
		textStyle.normal.textColor = Color.red;
	}
	
	// Update is called once per frame
	void Update () {
			if (Time.timeSinceLevelLoad -timeA > 1f) {
			// The extra 1 counts the frame that closes the span, which skips fps++.
			lastFPS = fps +1;
			timeA = Time.timeSinceLevelLoad;
			fps =0;
		}else{
			fps++;
		}
	}
	void OnGUI(){
		GUI.Label(new Rect(20,5,30,30), "" + lastFPS, textStyle);
	}
}
