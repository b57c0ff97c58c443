/*
 * Runs a cooldown on a slot. StartCD stamps the game time, Update drains sliderCD from 1 toward 0
 * and calls OnCompleted once cdTime has elapsed, and -1 in _buildTime means no cooldown.
 */
using UnityEngine;

public class MDUIItemSlot : MonoBehaviour
{
	public float cdTime;
	public UISlider sliderCD;

	protected float _buildTime;

	protected void Awake()
	{
		_buildTime = -1f;
	}

	protected void Start()
	{

	}

	// Update is called once per frame
	protected void Update()
	{
		if (_buildTime != -1f)
		{
			bool b = false;
			float deltaTime = MDGameManager.timeGame -  _buildTime;
			// Elapsed time over cdTime gives the progress: with cdTime 10 and 4 seconds elapsed,
			// the slider shows 0.6. A progress of exactly 0 is nudged up so the bar shows just
			// under full.
			float current = deltaTime / cdTime;
			if (current == 0f)
			{
				current = 0.001f;
			}
			else if (current >= 1f)
			{
				current = 1f;
				_buildTime = -1f;
				b = true;
			}
			sliderCD.sliderValue = 1f - current;

			if (b)
			{
				OnCompleted();
			}
		}
	}

	public bool IsCD()
	{
		return (_buildTime != -1f);
	}

	public virtual void StartCD()
	{
		_buildTime = MDGameManager.timeGame;
		sliderCD.gameObject.SetActive(true);
	}

	public virtual void OnCompleted()
	{

	}

	private void OnResetState()
	{
		_buildTime = -1f;
		sliderCD.sliderValue = 0f;
		sliderCD.gameObject.SetActive(false);
	}
	
	public virtual void Clear()
	{
		_buildTime = -1f;
		OnResetState();
	}
}
