using UnityEngine;

/// <summary>
/// Plays a one-shot life icon effect: a position tween followed by delayed scale and alpha tweens.
/// Update hides the object 1.5 seconds after the start time stored in _animationTime, where -1
/// means idle.
/// </summary>
public class MDUILifeAnimation : MonoBehaviour 
{
	public TweenPosition tweenPosition;
	public TweenScale tweenScale;
	public TweenAlpha tweenApla;
	private float _animationTime = -1f;

	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (_animationTime != -1f)
		{
			if (Time.time > _animationTime + 1.5f)
			{
				_animationTime = -1f;
				this.gameObject.SetActive(false);
			}
		}
	}

	public void StartAnimation(Vector3 start, Vector3 end)
	{
		gameObject.SetActive(true);

		tweenPosition.from = start;
		tweenPosition.to = end;
		tweenPosition.duration = 1.0f;
		tweenPosition.Reset();
		tweenPosition.Play(true);
		// The one-second delay makes the scale and fade begin as the move ends.
		tweenScale.delay = 1.0f;
		tweenScale.Reset();
		tweenScale.Play(true);
		tweenScale.Reset();
		tweenApla.delay = 1.0f;
		tweenApla.Reset();
		tweenApla.Play(true);
		tweenApla.Reset();

		_animationTime = Time.time;
	}

	/// <summary>
	/// Variant without travel: the icon stays at start and the scale and fade begin after 0.1
	/// seconds, yet hiding still waits the full 1.5 seconds.
	/// </summary>
	public void StartAnimation(Vector3 start)
	{
		gameObject.SetActive(true);

		tweenPosition.from = start;
		tweenPosition.to = start;
		tweenPosition.Reset();
		tweenPosition.duration = 0.1f;
		tweenPosition.Play(true);
		tweenScale.delay = 0.1f;
		tweenScale.Reset();
		tweenScale.Play(true);
		tweenScale.Reset();
		tweenApla.delay = 0.1f;
		tweenApla.Reset();
		tweenApla.Play(true);
		tweenApla.Reset();
		
		_animationTime = Time.time;
	}

	void OnPositionFinished()
	{
        MDHelper.GetSoundManager().PlaySound("Life_Use", false, false, false);
	}
}
