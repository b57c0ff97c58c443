/*
 * Shows or hides an aiming marker. Turning it on plays the aim sound, restarts the position tweens
 * and any alpha tweens on the same objects, then starts the scale tweens 0.15 s later through a
 * coroutine. Turning it off stops that coroutine, disables the scale tweens, resets the scale and
 * hides the tween object.
 */
using UnityEngine;
using System.Collections;

public class MDUIAimTargetControl : MonoBehaviour {

	public GameObject tweenObject;
	public TweenPosition[] tweens;
	public TweenScale[] tweenScale;

	private bool _playing;

	// Use this for initialization
	void Start () 
	{		
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void PlayAimAnimation(bool b)
	{		
		if (b) {			
			_playing = true;
			
			tweenObject.SetActive(true);
			MDHelper.GetSoundManager().PlaySound("AimTarget");

			foreach (TweenPosition t in tweens) {
				t.Reset();
				t.Play(true);
				
				TweenAlpha alpha = t.GetComponent<TweenAlpha>();
				if (alpha != null) {
					alpha.Reset();
					alpha.Play(true);
				}
			}
			
			// Coroutines cannot start on an inactive object, so the delayed scale step is skipped
			// in that case.
			if (gameObject.activeInHierarchy) {
				StartCoroutine(PlayScale());
			}
		} else {
			_playing = false;
			
			if (gameObject.activeInHierarchy) {
				StopAllCoroutines();
			}
			
			foreach (TweenScale s in tweenScale) {
				s.enabled = false;
			}
			
			// Disabled scale tweens keep whatever scale they reached, so the scale is set back to
			// 1.
			this.transform.localScale = new Vector3(1f, 1f, 1f);
			tweenObject.SetActive(false);
		}		
	}
	
	private IEnumerator HideTweenObject()
	{
		yield return new WaitForSeconds(0.4f);
		tweenObject.SetActive(false);
	}
	
	private IEnumerator PlayScale()
	{
		yield return new WaitForSeconds(0.15f);
		foreach (TweenScale s in tweenScale) {
			s.Reset();
			s.Play(true);
		}
		
		// If _playing was cleared while the coroutine waited, the scale is set back to 1 after the
		// tweens restart.
		if ( ! _playing) {
			this.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}
}
