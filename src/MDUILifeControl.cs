/*
 * Displays the player's life count and treats any negative count as infinite lives, showing an
 * infinity icon in place of the number, slider and add button. SetLife stores the count and
 * redraws through UpdateUI. SetPercent drives the refill slider and its countdown, and
 * DoAnimateLife pulses the life sprite.
 */
using UnityEngine;
using System.Collections;

public class MDUILifeControl : MonoBehaviour 
{
	public UISlider lifeSlider;
	public UILabel lifeLabel;
	public UISprite infinitySprite;
	public GameObject addObject;
	public UISprite lifeSprite;
	public UILabel lifeTimeLabel;
	private int _lifes = 0;
	
	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Animates only for a gain from a positive count or a switch from positive to infinite: 2 to 3
	/// animates, 0 to 1 and 3 to 2 do not, and 3 to -1 does.
	/// </summary>
	public void SetLife(int life, bool doAniamtion = true)
	{
		bool b = false;
		if (life > _lifes && _lifes > 0)
		{
			b = true;
		}
		if (_lifes > 0 && life < 0)
		{
			b = true;
		}
		_lifes = life;
		UpdateUI();

		if (b && doAniamtion)
		{
			AnimateLife();
		}
	}

	public void SetPercent(float f, float totalTime)
	{
		if (lifeSlider == null)
		{
			return;
		}
		
		lifeSlider.sliderValue = f;
		// The remaining seconds are the unfilled part of totalTime, truncated: totalTime 600 and f
		// 0.25 give 450, shown as 07:30.
		int time = (int)(totalTime - totalTime*f);
		int min = time / 60;
		int sec = time % 60;
		if (f < 1f)
		{
			lifeTimeLabel.text = min.ToString("00") + ":" + sec.ToString("00");
			lifeTimeLabel.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			lifeTimeLabel.transform.parent.gameObject.SetActive(false);
		}
		UpdateUI();
	}

	public void UpdateUI()
	{
		if (_lifes < 0)
		{
			infinitySprite.gameObject.SetActive(true);
			if (addObject != null)
			{
				addObject.SetActive(false);
			}
			lifeLabel.gameObject.SetActive(false);
			if (lifeSlider != null)
			{
				lifeSlider.sliderValue = 1f;
				lifeSlider.gameObject.SetActive(false);
			}
			lifeSprite.spriteName = "life3";
			lifeSprite.gameObject.SetActive(true);
			
			if (lifeTimeLabel != null)
			{
				lifeTimeLabel.transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{
			infinitySprite.gameObject.SetActive(false);
			if (addObject != null)
			{
				addObject.SetActive(true);
			}
			lifeLabel.gameObject.SetActive(true);
			lifeLabel.text = _lifes.ToString();

			if (lifeSlider != null)
			{
				lifeSlider.gameObject.SetActive(true);
			}
		}
	}

	public void AnimateLife()
	{
        // Unity cannot start a coroutine on an inactive object, so the pulse is skipped while the
        // object is hidden.
        if (gameObject.activeInHierarchy)
		    StartCoroutine(DoAnimateLife());
	}
	
	IEnumerator DoAnimateLife()
	{
		if (_lifes >= 0)
		{
			lifeSprite.spriteName = "life1";
		}
		else
		{
			lifeSprite.spriteName = "life3";
		}
		lifeSprite.gameObject.SetActive(true);
		TweenScale tween = lifeSprite.GetComponent<TweenScale>();
		tween.Reset();
		tween.enabled = true;
		tween.Play(true);
		yield return new WaitForSeconds(1.0f);
		// With infinite lives the sprite stays visible, which matches the infinite branch of
		// UpdateUI.
		if (_lifes >= 0)
		{
			lifeSprite.gameObject.SetActive(false);
		}
	}

	// UICallback
	void OnClickAdd()
	{
		MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.LifeShop, true);
	}
}
