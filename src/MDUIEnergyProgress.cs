/*
 * Shows an energy bar whose colour follows its fill level. SetValue writes the slider value, and
 * UpdateState compares it against the three inspector thresholds. SetState stores the resulting
 * state and calls UpdateUI only when the state differs from the stored one; UpdateUI then swaps
 * the fill sprite and the light tint.
 */
using UnityEngine;

public class MDUIEnergyProgress : MonoBehaviour 
{
	public enum ENERGY_STATE
	{
		None,
		Red,
		Yellow,
		Green,
		Green2,
		Error
	}

	public UISlider slider;
	public UISlicedSprite spriteFore;
	public UISlicedSprite spriteSplit1;
	public UISlicedSprite spriteSplit2;
	public UISlicedSprite spriteSplit3;
	public UISlicedSprite spriteLight;
	public string spriteGreenName;
	public string spriteRedName;
	public string spriteYellowName;
	public string splitGreenName;
	public string splitRedName;
	public string splitYellowName;
	public string splitGrayName;
	public float redPercent;
	public float yellowPercent;
	public float greenPercent;
	/// <summary>
	/// Starts at None so that the first SetState with a real state repaints. Once Error is set,
	/// UpdateState stops changing it, and only an explicit SetState call moves it to another state.
	/// </summary>
	private ENERGY_STATE _energyState = ENERGY_STATE.None;
	private Color _clrLightGreen = new Color(134 / 255f, 202 / 255f, 151 / 255f, 255 / 255f);
	private Color _clrLightRed = new Color(236 / 255f, 73 / 255f, 83 / 255f, 255 / 255f);
	private Color _clrLightYellow = new Color(236 / 255f, 232 / 255f, 73 / 255f, 255 / 255f);

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void SetState(ENERGY_STATE state)
	{
		if (_energyState != state)
		{
			_energyState = state;
			UpdateUI();
		}
	}

	/// <summary>
	/// The thresholds are checked in order, so they need redPercent &lt;= yellowPercent &lt;=
	/// greenPercent. With 0.3, 0.6 and 1, a value of 0.45 gives Yellow, and a value above
	/// greenPercent leaves the state as it was.
	/// </summary>
	private void UpdateState()
	{
		if (_energyState != ENERGY_STATE.Error)
		{
			if (slider.sliderValue < redPercent)
			{
				SetState(ENERGY_STATE.Red);
			}
			else if (slider.sliderValue < yellowPercent)
			{
				SetState(ENERGY_STATE.Yellow);
			}
			else if (slider.sliderValue <= greenPercent)
			{
				SetState(ENERGY_STATE.Green);
			}
		}
	}

	private void UpdateUI()
	{
		if (_energyState == ENERGY_STATE.Red)
		{
			spriteFore.spriteName = spriteRedName;
			spriteLight.color = _clrLightRed;
		}
		else if (_energyState == ENERGY_STATE.Yellow)
		{
			spriteFore.spriteName = spriteYellowName;
			spriteLight.color = _clrLightYellow;
		}
		else if (_energyState == ENERGY_STATE.Green)
		{
			spriteFore.spriteName = spriteGreenName;
			spriteLight.color = _clrLightGreen;
		}
	}
	
	public void SetValue(float f)
	{
		slider.sliderValue = f;
		UpdateState();
	}
	
	public float GetValue()
	{
		return slider.sliderValue;
	}

	public void ShowLight(bool b)
	{
		spriteLight.gameObject.SetActive(b);
	}
}
