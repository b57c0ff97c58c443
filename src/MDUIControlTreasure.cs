/*
 * Treasure chest reward panel: on show it picks a weighted random reward, fills in its icon and
 * text, plays an opening animation and grants the daily award; on close it credits the reward to
 * the player. Awake sums the entry weights, RollTreasure picks an entry and its count into
 * _currentTreasure, UpdateUI displays it, the ShowTreasure coroutine reveals it, and FetchTreasure
 * applies it and clears _currentTreasure so it is credited at most once. Hiding the panel destroys
 * the star effect created by the reveal.
 */
using UnityEngine;
using System.Collections;


public class MDUIControlTreasure : MDUIControl {
	public enum TREASURE_TYPE
	{
		Coins = 0,
		Diamonds = 1,
		Lifes = 2,
		StrategyFire,
		StrategyIce,
		StrategyThunder,
		StrategyProtector,
	}
	
	[System.Serializable]
	public class TreasureInfo
	{
		public TREASURE_TYPE type;
		public int count;
		public UIAtlas atlas;
		public string sprite;
		public Vector2 spriteSize;
		public string name;
		public string descFormat;
		public bool descContainName;
		/// <summary>
		/// Relative chance of this entry in RollTreasure; all weights are summed once in Awake.
		/// </summary>
		public float wight;
		/// <summary>
		/// Maps a random value in 0..1 to the reward amount, which RollTreasure then scales per
		/// type.
		/// </summary>
		public AnimationCurve curve;
	}
	
	public TreasureInfo[] treasureInfos;
	
	public UISprite treasureSprite;
	public UILabel treasureLabel;
	
	public GameObject returnButton;
	
	public TweenAlpha tweenBackground;
	
	public GameObject treasureClose;
	public GameObject treasureOpen;
	public GameObject treasureLight;
	
	public GameObject treasureObject;
	
	
	/// <summary>
	/// Reward picked by the last roll; null before the first roll and after it has been credited.
	/// </summary>
	private TreasureInfo _currentTreasure;
	
	private MDFX _fxStar;
	
	private float _totalWeight;
	
	// Use this for initialization
	void Awake () 
	{
		_totalWeight = 0f;
		foreach(TreasureInfo info in treasureInfos)
		{
			_totalWeight += info.wight;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public override void Show(bool b)
	{
		base.Show(b);
		if(b)
		{
			RollTreasure();
			UpdateUI();
			
			StartCoroutine(ShowTreasure());

			MDHelper.GetActivityManager().DoDailyAward();
			MDHelper.GetUIManager().uiControlBase.UpdateShowTreasure();
		}
		else
		{
			Clear();
		}
	}
	
	void Clear()
	{
		if(_fxStar != null)
		{
			MDHelper.GetFXManager().DestoryFX(_fxStar);
			_fxStar = null;
		}
	}
	
	protected IEnumerator ShowTreasure()
	{
		MDUIControlBase controlBase = MDHelper.GetUIManager().uiControlBase;
		// Start point for the chest's fly-in: the base panel's treasure object position, converted
		// into the base panel's local space.
		Vector3 objGiftInitialPos = controlBase.transform.InverseTransformPoint(controlBase.objTreasure.transform.position);
		
		tweenBackground.Reset();
		tweenBackground.Play(true);
		
		treasureClose.SetActive(true);
		treasureOpen.SetActive(false);
		treasureLight.SetActive(false);
		treasureObject.SetActive(false);
		returnButton.SetActive(false);
		
		TweenPosition posTween = treasureClose.GetComponent<TweenPosition>();
		posTween.from = objGiftInitialPos;
		posTween.Reset();
		posTween.Play(true);
		
		TweenScale scaleTween = treasureClose.GetComponent<TweenScale>();
		scaleTween.Reset();
		scaleTween.Play(true);
		
		// Timeline: fly-in for 1 second, shake for 1.2 seconds, a 0.4 second pause, then the chest
		// opens and the return button appears.
		yield return new WaitForSeconds(1f);
		
		TweenRotation rotTween = treasureClose.GetComponent<TweenRotation>();
		rotTween.enabled = true;
		rotTween.Reset();
		rotTween.Play(true);
		
		MDHelper.GetSoundManager().PlaySound("Treasure_Shake");
		
		yield return new WaitForSeconds(1.2f);
		
		rotTween.enabled = false;
		
		yield return new WaitForSeconds(0.4f);
		
		treasureClose.SetActive(false);
		treasureOpen.SetActive(true);
		treasureLight.SetActive(true);
		
		TweenAlpha tween = treasureLight.GetComponent<TweenAlpha>();
		tween.Reset();
		tween.Play(true);
		
		TweenAlpha tween2 = treasureSprite.GetComponent<TweenAlpha>();
		tween2.Reset();
		tween2.Play(true);
		
		TweenScale scaleObj1 = treasureObject.transform.FindChild("ActorUnlock1").GetComponent<TweenScale>();
		scaleObj1.Reset();
		scaleObj1.Play(true);
		
		TweenPosition posObj1 = treasureObject.transform.FindChild("ActorUnlock1").GetComponent<TweenPosition>();
		posObj1.Reset();
		posObj1.Play(true);
		
		
		int layer = LayerMask.NameToLayer ("UIBackground");
		Vector3 pos = treasureObject.transform.position;
		pos.z -= 10f;
		
		MDFX fx = MDHelper.GetFXManager().CreateFX(MDFX.FX_TYPE.FX_Star_Light,  pos, 1, string.Empty, layer, true);
		
		if (fx != null)
		{
			pos = fx.transform.localPosition;
			pos.z = -100f;
			fx.gameObject.transform.localPosition = pos;
			
			// Kept so Clear can destroy the effect when the panel is hidden.
			_fxStar = fx;
		}
		
		treasureObject.SetActive(true);
		returnButton.SetActive(true);
		
		MDHelper.GetSoundManager().PlaySound("Treasure_Open");
	}
	
	public TreasureInfo RollTreasure()
	{
		int idx = 0;
		// Weighted pick: weights are subtracted in order until the roll reaches zero or below.
		// Example with weights 50, 30, 20 and a roll of 65: 65-50 leaves 15, then 15-30 leaves
		// -15, so entry 1 is chosen. If no entry is reached, entry 0 stays selected.
		float rollValue = Random.Range(0f, _totalWeight);
		for(int i=0; i<treasureInfos.Length; ++i)
		{
			rollValue -= treasureInfos[i].wight;
			if(rollValue <= 0f)
			{
				idx = i;
				break;
			}
		}
		
		if(idx >= 0 && idx < treasureInfos.Length)
		{
			_currentTreasure = treasureInfos[idx];
			// Entry 0 is the fallback: Lifes is replaced by it when the player has fewer than 0 or
			// at least 5 lives, and a strategy when it is locked or already holds 9; entry 0
			// itself is never checked.
			if(idx > 0)
			{
				if(_currentTreasure.type == TREASURE_TYPE.Lifes)
				{
					int value = MDHelper.GetPlayer().Lifes;
					if(value < 0 || value >= 5)
					{
						idx = 0;
					}
				}
				else if(_currentTreasure.type == TREASURE_TYPE.StrategyFire)
				{
					MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire);
					if(info.locked || info.currentCount >= 9)
					{
						idx = 0;
					}
				}
				else if(_currentTreasure.type == TREASURE_TYPE.StrategyIce)
				{
					MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Ice);
					if(info.locked || info.currentCount >= 9)
					{
						idx = 0;
					}
				}
				else if(_currentTreasure.type == TREASURE_TYPE.StrategyProtector)
				{
					MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Protecter);
					if(info.locked || info.currentCount >= 9)
					{
						idx = 0;
					}
				}
				else if(_currentTreasure.type == TREASURE_TYPE.StrategyThunder)
				{
					MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Thunder);
					if(info.locked || info.currentCount >= 9)
					{
						idx = 0;
					}
				}
				
				if(idx == 0)
				{
					_currentTreasure = treasureInfos[idx];
				}
			}
			
			if(_currentTreasure.type == TREASURE_TYPE.Coins)
			{
				float r = Random.Range(0f, 1f);
				// Coins: 5000 times the curve value, multiplied by (2 + stars/10)/2 in integer
				// arithmetic, then rounded down to a multiple of 1000. Example: curve 0.5 gives
				// 2500; with 10 stars the factor is 1, so 2500*3/2 = 3750, rounded down to 3000.
				int val = (int)(5000 * _currentTreasure.curve.Evaluate(r));
				int nFactor = MDHelper.GetPlayer().Stars/10;
				val = val * (2 + nFactor)/2;
				
				val = (val / 1000) * 1000;
				
				// The count is written into the shared entry in treasureInfos, so each roll
				// overwrites the previous amount.
				_currentTreasure.count = val;
			}
			else if(_currentTreasure.type == TREASURE_TYPE.Diamonds)
			{
				float r = Random.Range(0f, 1f);
				// The curve value is truncated before multiplying, so 2.7 gives 20 diamonds.
				_currentTreasure.count = 10 * (int)_currentTreasure.curve.Evaluate(r);
			}
			else
			{
				float r = Random.Range(0f, 1f);
				_currentTreasure.count = (int)_currentTreasure.curve.Evaluate(r);
			}
		}
		
		return _currentTreasure;
	}
	
	public void UpdateUI()
	{
		if(_currentTreasure != null)
		{
			treasureSprite.atlas = _currentTreasure.atlas;
			treasureSprite.spriteName = _currentTreasure.sprite;
			
            string strDesc = MDHelper.LoadString(_currentTreasure.descFormat);
            string name = MDHelper.LoadString(_currentTreasure.name);
			// Formats with the count as the first argument and, when descContainName is set, the
			// localized name as the second.
			if( _currentTreasure.descContainName )
                strDesc = string.Format(strDesc, _currentTreasure.count, name);
            else
                strDesc = string.Format(strDesc, _currentTreasure.count);
			
			// Icon size is applied through the sprite's local scale from spriteSize.
			Vector3 s = treasureSprite.transform.localScale;
			s.x = _currentTreasure.spriteSize.x;
			s.y = _currentTreasure.spriteSize.y;
			treasureSprite.transform.localScale = s;

			treasureLabel.text = strDesc;
		}
	}
	
	public TreasureInfo GetTreasure()
	{
		return _currentTreasure;
	}
	
	void OnClose()
	{
		FetchTreasure();
		
		Show(false);
	}
	
	void FetchTreasure()
	{
		if(_currentTreasure != null)
		{
			if(_currentTreasure.type == TREASURE_TYPE.Coins)
			{
				MDHelper.GetPlayer().Money += _currentTreasure.count;
			}
			else if(_currentTreasure.type == TREASURE_TYPE.Diamonds)
			{
				MDHelper.GetPlayer().Diamonds += _currentTreasure.count;
			}
			else if(_currentTreasure.type == TREASURE_TYPE.Lifes)
			{
				MDHelper.GetPlayer().Lifes += _currentTreasure.count;
			}
			else if(_currentTreasure.type == TREASURE_TYPE.StrategyFire)
			{
				MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire);
				// Strategy rewards are capped at 9 uses, the same limit RollTreasure checks.
				info.currentCount = Mathf.Min(9, info.currentCount + _currentTreasure.count);
			}
			else if(_currentTreasure.type == TREASURE_TYPE.StrategyIce)
			{
				MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Ice);
				info.currentCount = Mathf.Min(9, info.currentCount + _currentTreasure.count);
			}
			else if(_currentTreasure.type == TREASURE_TYPE.StrategyThunder)
			{
				MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Thunder);
				info.currentCount = Mathf.Min(9, info.currentCount + _currentTreasure.count);
			}
			else if(_currentTreasure.type == TREASURE_TYPE.StrategyProtector)
			{
				MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Protecter);
				info.currentCount = Mathf.Min(9, info.currentCount + _currentTreasure.count);
			}


			_currentTreasure = null;
			
			MDHelper.GetSoundManager().PlaySound("LevelUp");
		}
	}
}
