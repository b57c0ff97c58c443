/*
 * Shows the current combo count with a slider that drains over duration seconds of game time.
 * SetCombo restarts the countdown or hides the panel, and Update shrinks the slider each frame
 * until it empties, then hides the panel and clears the hero's combo. A _startTime of 0 means no
 * countdown is running.
 */
using UnityEngine;

public class MDComboControl : MonoBehaviour {

	public UISlider sliderCombo;
	public UILabel labelComboCount;
	public UILabel labelCoinBonus;
	public float duration;
	public Animation labelAnimation;
	public Animation CoinBonusAnimation;

	private float _startTime;
	private float _lastTime;
	private int comboCount;
		
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateSlider ();
	}
		
	public void SetCombo(int combo)
	{
		comboCount = combo;
		if (comboCount > 0) {
			labelComboCount.text = comboCount.ToString();
			_startTime = MDGameManager.timeGame;
			_lastTime = MDGameManager.timeGame;	
			sliderCombo.sliderValue = 1f;
			this.gameObject.SetActive(true);
			ActiveAnimation.Play(labelAnimation, AnimationOrTween.Direction.Forward, 1.0f);
			
		} else {
			this.gameObject.SetActive(false);
			_startTime = 0f;
		}
	}
	
	public void SetCoinBonus(int money)
	{
		if (money > 0) {
			CoinBonusAnimation.Play();
			labelCoinBonus.text = "+" + money.ToString();						
			CoinBonusAnimation.GetComponent<MDAutoControl>().Reset();
		} else {
			CoinBonusAnimation.gameObject.SetActive(false);
		}
	}
	
	private void UpdateSlider()
	{
		if (_startTime != 0f) {
			if (MDGameManager.timeGame < _startTime + duration) {
				// Slider writes are throttled to roughly one per 0.03 s of game time.
				if (MDGameManager.timeGame > _lastTime + 0.03f) {				
					// Linear drain: with duration 2 and 0.5 s elapsed, the value is 1 - 0.5 / 2 =
					// 0.75.
					sliderCombo.sliderValue = 1f - (MDGameManager.timeGame - _startTime) / duration; 
					_lastTime = MDGameManager.timeGame;
				}
			} else {
				sliderCombo.sliderValue = 0f;
				_startTime = 0f;							
				_lastTime = 0f;	
				this.gameObject.SetActive(false);
				// Running out of time ends the combo on the hero as well, not just on screen.
				MDHelper.GetHero().ClearCombo();
			}
		}
	}	
}
