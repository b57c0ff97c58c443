/*
 * Shows a warning banner that slides in and, after 1 s, blinks its light sprite every
 * animationInterval seconds of game time for animationDuration seconds. A sound plays each time
 * the light turns on. When the time runs out, the banner slides out and deactivates itself. A
 * startTime of -1 marks the blinking as idle: ShowLight sets it and Show(false) resets it.
 */
using UnityEngine;
using System.Collections;

public class MDUIAlarm : MonoBehaviour {

	public UISprite spriteLight;
	public float animationInterval;  //闪烁的间隔时间
	public float animationDuration;	 //闪烁的持续时间
	
	private float startTime = -1f;
	private float lastTime = -1f;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (startTime != -1f) {
			// Example: with duration 3 and interval 0.5, the light toggles about six times before
			// Show(false) ends it.
			if (MDGameManager.timeGame > startTime + animationDuration) {
				Show(false);
			} else if (MDGameManager.timeGame > lastTime + animationInterval) {
				spriteLight.gameObject.SetActive(! spriteLight.gameObject.activeSelf);
				
				lastTime = MDGameManager.timeGame;
				// The sound plays only when a toggle turns the light on, so every other toggle is
				// silent.
				if (spriteLight.gameObject.activeSelf) {
					MDHelper.GetSoundManager().PlaySound("Boss_Notify");
				}
			}		
		}
	}
	
	public void Show(bool b)
	{
		if (b) {
			// Stopping coroutines first cancels a pending deactivation from an earlier
			// Show(false), so it cannot hide the banner that is now being shown.
			StopAllCoroutines();
		
			TweenPosition tween = this.GetComponent<TweenPosition>();
			tween.Play(true);
			tween.Reset();
			
			spriteLight.gameObject.SetActive(false);			
			this.gameObject.SetActive(true);
			StartCoroutine(ShowLight());		
			StartCoroutine(PlaySound());
			
		} else {
			spriteLight.gameObject.SetActive(false);
			
			StopAllCoroutines();			
			startTime = -1f;
			lastTime = -1f;
			
			TweenPosition tween = this.GetComponent<TweenPosition>();
			tween.Play(false);
			tween.Reset();
			
			
			// Deactivation waits 1 s so the slide-out can play. It is only scheduled while the
			// object is active, because coroutines cannot start otherwise.
			if (gameObject.activeInHierarchy) {
				StartCoroutine(High());
			}
		}
	}
	
	private IEnumerator PlaySound()
	{
		yield return new WaitForSeconds(1.5f);
	}
	
	private IEnumerator ShowLight()
	{
		yield return new WaitForSeconds(1.0f);
		startTime = MDGameManager.timeGame;
		lastTime = startTime;
	}
	
	private IEnumerator High()
	{
		yield return new WaitForSeconds(1.0f);
		this.gameObject.SetActive(false);
	}
}
