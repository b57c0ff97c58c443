/*
 * Plays an actor unlock effect after a delay counted in real time, so it also runs while the
 * game's time scale is paused. StartAnimation hides the actor sprite and arms a start time. Update
 * fires DoAnimation once the delay has passed, which restarts the colour tweens and lock animation
 * and plays the unlock sound.
 */
using UnityEngine;

public class MDUIActorUnlock : IgnoreTimeScale {

	public UISlicedSprite actorSprite;
	public Animation lockAnimation;
	public TweenColor tweenColor1;
	public TweenColor tweenColor2;
	public TweenColor tweenColorLock1;
	public TweenColor tweenColorLock2;
	
	private ACTOR_TYPE _actorType;
	private float _startTime;
	private float _delay;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
		float delta = UpdateRealTimeDelta ();
		// Frames where the real-time clock did not advance are skipped.
		if (delta == 0f) {
			return;
		}
		
		if (_startTime != 0f) {
			if (realTime > _startTime + _delay) {
				DoAnimation();
				// Zeroing the start time makes the effect fire once per StartAnimation call.
				_startTime = 0f;
			}
		}
	}
	
	private void DoAnimation()
	{
		actorSprite.gameObject.SetActive (true);
		lockAnimation.enabled = true;
		
		// Each tween is reset before it plays, so every unlock starts the tweens from their
		// beginning.
		tweenColor1.Reset ();
		tweenColor2.Reset ();
		tweenColorLock1.Reset ();
		tweenColorLock2.Reset ();
		
		ActiveAnimation.Play (lockAnimation, AnimationOrTween.Direction.Forward, 1.0f);
		actorSprite.GetComponent<TweenColor> ().Reset ();
		actorSprite.GetComponent<TweenColor> ().Play (true);
		
		tweenColor1.Play (true);
		tweenColor2.Play (true);
		
		tweenColorLock1.Play (true);
		tweenColorLock2.Play (true);
		
		MDHelper.GetSoundManager ().PlaySound ("Unlock", false, false, false);
	}
	
	public void StartAnimation(float delay)
	{
		actorSprite.gameObject.SetActive (false);
		// Refreshes the base clock so realTime is current when it is stored as the start.
		UpdateRealTimeDelta ();	
		this._startTime = realTime;
		this._delay = delay;
	}
}
