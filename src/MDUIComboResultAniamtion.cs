/*
 * Extends the money count-up animation with a slider. Once the delay has passed in real time, it
 * shows the slider and fills it over 0.2 s, then shows the money label with an optional sound. It
 * counts the label up until duration has elapsed, then shows the final amount and stops.
 */
using UnityEngine;

public class MDUIComboResultAniamtion : MDUIMoneyAniamtion {
	
	public UISlider slider;
	public TweenScale tweenScale;
		
	// Use this for initialization
	void Start () {	
		base.Start ();
	}
	
	// Update is called once per frame
	void Update () {
		
		float delta = UpdateRealTimeDelta ();
		if (delta == 0f) {
			return;
		}
		
		// Nothing is updated until the delay has passed.
		if (realTime < _startTime + _delay) {
			return;
		}

		
		if (_startTime != 0f) {
			if (! slider.gameObject.activeSelf) {
				slider.gameObject.SetActive(true);
			}
																				
			float startTime = _startTime + _delay;
			if (realTime >= startTime + 0.2f) {
				slider.sliderValue = 1f;
			} else  {
				// The fill is linear: 0.1 s after the delayed start, the slider is at 0.5.
				slider.sliderValue = Mathf.Min(1f, (realTime - startTime) / 0.2f);
			}
			
			
			// The sound plays once, when the label is first activated; later frames find it
			// already active.
			if ( ! labelMoney.gameObject.activeSelf) {
				labelMoney.gameObject.SetActive(true);
				
				if (! string.IsNullOrEmpty(_sound)) {
					MDHelper.GetSoundManager().PlaySound(_sound, false, false, false);
				}
			} 
			
			if (realTime >= startTime + duration) {
				labelMoney.text = _money.ToString();
				// Zeroing the start time stops further updates once the final value is shown.
				_startTime = 0f;
			} else if (realTime > _lastTime + 0.05f) {
				// The count rises with elapsed time toward _money minus _currentMoney: a
				// difference of 100 with duration 2 shows 50 after 1 s. Updates are throttled to
				// one per 0.05 s.
				int money = (int)((_money - _currentMoney) * (realTime - startTime) / duration);
				labelMoney.text = money.ToString();
				_lastTime = realTime;
			}
		}
	}

	/// <summary>
	/// Hides the slider after the base setup so Update can reveal it when the delay ends. Because
	/// new hides the base method, a call through a base-typed reference runs only the base version.
	/// </summary>
	public new void StartAnimation(float delay, string sound)
	{
		base.StartAnimation(delay, sound);
		slider.gameObject.SetActive (false);
	}
}
