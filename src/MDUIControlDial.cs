/*
 * Runs a spinning prize wheel. When the window opens, Show picks the prize in advance and fills
 * the slot labels. OnStart then launches a coroutine that turns the dial through several slowing
 * laps and stops it on the prize's angle, while the ring lights alternate. After it stops, the
 * prize is granted, lightObject blinks for about two units of game time, and the window closes.
 * _currentTreasure links the roll, the spin target and the reward, and _started stops a second
 * spin from starting while one is running.
 */
using UnityEngine;
using System.Collections;

public class MDUIControlDial : MDUIControl {
	
	/// <summary>
	/// UpdateLightPoint sets each of these sprites to Dial_5 or Dial_6, depending on _lightPoint
	/// and on whether the sprite's index is even or odd.
	/// </summary>
	public UISprite[] spritePoints;
	public UILabel[] ItemLabels;
	/// <summary>
	/// Index 0 is the fallback prize when a rolled strategy item can't be given, and index 3 is the
	/// fixed prize of the very first roll, so at least four entries are required.
	/// </summary>
	public TreasureInfo[] treasureInfos;
	public Transform transformDialMain;

	public GameObject lightObject;
	
	/// <summary>
	/// Set by RollTreasure when the window opens. The spin stops at its euler angle, and
	/// FetchTreasure grants it and then sets it back to null.
	/// </summary>
	TreasureInfo _currentTreasure;

	float _totalWeight;
	float _startTime;
	float _updateTime;
	float _lightUpdateTime;
	float _speed;
	float _currentEular;
	/// <summary>
	/// 0 sets every sprite to Dial_6, 1 and 2 light Dial_5 on even or on odd indices, and 3 sets
	/// every sprite to Dial_5.
	/// </summary>
	int _lightPoint;
	/// <summary>
	/// Set when a spin starts and cleared again by Show(true).
	/// </summary>
	bool _started;
	
	public enum TREASURE_TYPE {
		Coins,
		Coints2,
		Diamonds,
		Diamonds2,
		StrategyFire,
		StrategyIce,
		StrategyThunder,
		StrategyProtector
	}
	
	[System.Serializable]			
	public class TreasureInfo {
		public TREASURE_TYPE type;
		public int count;
		public UILabel label;
		public string name;
		public string descFormat;
		public bool descContainName;
		/// <summary>
		/// Relative weight for the random roll: a slot's chance is its wight divided by the total
		/// summed in Awake.
		/// </summary>
		public float wight;
		/// <summary>
		/// Z rotation in degrees, within 0 to 360, at which the dial stops for this prize.
		/// </summary>
		public float euler;
		public AnimationCurve curve;
	}
	
	
	// Use this for initialization
	void Awake () {
		// The weights are summed only once, so weights changed after Awake do not affect
		// RollTreasure's draw.
		_lightPoint = 0;
		_totalWeight = 0;
		foreach(TreasureInfo info in treasureInfos) {
			_totalWeight += info.wight;
		}
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}

	/// <summary>
	/// The prize is rolled before Prepare and UpdateUI run. Prepare then overwrites the coin counts
	/// that both the labels and FetchTreasure later read.
	/// </summary>
	public override void Show(bool b) {
		base.Show(b);
		if(b)
		{
			_started = false;
			lightObject.SetActive(false);
			UpdateLightPoint();
			MDHelper.GetActivityManager().DoDailyAward();
			RollTreasure ();
			Prepare();
			UpdateUI();
		}
	}
	
	void PlayAniamtion() {
		_started = true;
		StartCoroutine(DoPlayAniamtion());
	}
	
	/// <summary>
	/// Each tick adds speed times elapsed game time to the angle and wraps it into 0 to 360. Each
	/// wrap counts as a lap and cuts the speed by 50, so speeds run 360, 310, 260, 210, 160, 110,
	/// and 60 after the sixth wrap. From then on the dial stops once it reaches the prize angle, or
	/// it snaps there if it wraps a seventh time first.
	/// </summary>
	IEnumerator DoPlayAniamtion()	{
		_currentEular = 0;
		_updateTime = MDGameManager.timeGame;
		_lightUpdateTime = MDGameManager.timeGame;
		_lightPoint = 1;
		_speed = 360;
		bool bFinished = false;
		Vector3 vecEuler = new Vector3(0, 0, 0);
		int roundCount = 0;
		float oldEular = 0;
		bool bFinishLight = false;
		while(!bFinished) {
			oldEular = _currentEular;
			_currentEular += _speed * (MDGameManager.timeGame - _updateTime);
			_currentEular = _currentEular % 360;
			// The angle only gets smaller when the modulo wrapped it. For example, 350 plus 18
			// becomes 8, which counts as one lap.
			if(oldEular > _currentEular) {
				roundCount ++;
				_speed -= 50;
			}
			if(roundCount == 6) {
				if(_currentEular >= _currentTreasure.euler) {
					_currentEular = _currentTreasure.euler;
					bFinished = true;
				}
			}else if(roundCount > 6) {
				_currentEular = _currentTreasure.euler;
				bFinished = true;
			}
			vecEuler.z = _currentEular;
			
			transformDialMain.localRotation = Quaternion.Euler(vecEuler);
			// The pattern swaps between 1 and 2 once more than one unit of game time has passed
			// since the last swap.
			if(MDGameManager.timeGame - _lightUpdateTime > 1)
			{
				if(_lightPoint == 1)
					_lightPoint = 2;
				else
					_lightPoint = 1;
				_lightUpdateTime = MDGameManager.timeGame;
			}
			if(bFinished)
				_lightPoint = 3;
			UpdateLightPoint();
			_updateTime = MDGameManager.timeGame;
			yield return new WaitForSeconds(0.05f);
		}
		FetchTreasure();
		_updateTime = MDGameManager.timeGame;
		while(!bFinishLight) {
			if(lightObject.activeSelf)
				lightObject.SetActive(false);
			else
				lightObject.SetActive(true);
			
			// This is checked after each toggle with a 0.5 second wait between toggles, so the
			// blinking lasts about five or six toggles.
			if(MDGameManager.timeGame - _updateTime > 2) {
				bFinishLight = true;
			}
			yield return new WaitForSeconds(0.5f);
		}
		OnClose();
	}
	
	/// <summary>
	/// The first roll ever always returns slot 3 and saves a persisted flag. Later rolls pick a
	/// weighted random slot. A strategy prize whose strategy is locked or already holds 9 falls
	/// back to slot 0, matching the cap of 9 that FetchTreasure applies.
	/// </summary>
	public TreasureInfo RollTreasure()	{
		bool fRoll = PreviewLabs.PlayerPrefs.GetBool("Dial_First_RollTreasure");
		if(!fRoll)
		{
			_currentTreasure = treasureInfos[3];
			PreviewLabs.PlayerPrefs.SetBool("Dial_First_RollTreasure", true);
		}
		else
		{
			int index = 0;
			// Weights are subtracted in order until the remainder is zero or below. With weights
			// 50, 30, 20 and a draw of 65, the remainder is 15 after slot 0 and -15 after slot 1,
			// so slot 1 is chosen. If no slot gets it to zero, index stays 0.
			float randValue = Random.Range(0f, _totalWeight);
			for(int i = 0; i < treasureInfos.Length; i++) {
				randValue-=treasureInfos[i].wight;
				if(randValue<=0) {
					index=i;
					break;
				}
			}
	
			if(index>=0 && index < treasureInfos.Length) {
				_currentTreasure = treasureInfos[index];
				// Slot 0 is the fallback itself, so it is never checked for availability.
				if(index > 0)
				{
					if(_currentTreasure.type == TREASURE_TYPE.StrategyFire)
					{
						MDStrategyManager.StrategyInfo strategyFire = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire);
						if(strategyFire.locked || strategyFire.currentCount>=9)
						{
							index = 0;
						}
					}
					else if(_currentTreasure.type == TREASURE_TYPE.StrategyIce)
					{
						MDStrategyManager.StrategyInfo strategyItem = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Ice);
						if(strategyItem.locked || strategyItem.currentCount>=9)
						{
							index = 0;
						}
					}
					else if(_currentTreasure.type == TREASURE_TYPE.StrategyProtector)
					{
						MDStrategyManager.StrategyInfo strategyItem = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Protecter);
						if(strategyItem.locked || strategyItem.currentCount>=9)
						{
							index = 0;
						}
					}
					else if(_currentTreasure.type == TREASURE_TYPE.StrategyThunder)
					{
						MDStrategyManager.StrategyInfo strategyItem = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Thunder);
						if(strategyItem.locked || strategyItem.currentCount>=9)
						{
							index = 0;
						}
					}
					if(index == 0)
					{
						_currentTreasure = treasureInfos[index];
					}
				}
				if(_currentTreasure.type == TREASURE_TYPE.Coins)
				{
					float dialValue = UnityEngine.Random.Range(0f, 1.0f);
					int diameter = (int)(5000 * _currentTreasure.curve.Evaluate(dialValue));
					int star = MDHelper.GetPlayer().Stars / 10;
					diameter = diameter * (2 + star)/2;
					diameter = (diameter/1000) * 1000;
				}
				else if(_currentTreasure.type == TREASURE_TYPE.Diamonds)
				{
				}
			}
		}
		return _currentTreasure;
	}
	
	/// <summary>
	/// Sets the count of every Coins slot to 5000 and every Coints2 slot to 50000, replacing the
	/// values set in the inspector.
	/// </summary>
	void Prepare() {
		foreach(TreasureInfo info in treasureInfos) {
			if(info.type == TREASURE_TYPE.Coins)
			{
				int diameter = 5000;
				info.count = diameter;
			}
			else if(info.type == TREASURE_TYPE.Coints2)
			{
				int diameter = 50000;
				info.count = diameter;
			}
		}
	}
	
	/// <summary>
	/// Any _lightPoint value outside 0 to 3 leaves every sprite unchanged.
	/// </summary>
	void UpdateLightPoint() {
		for(int i = 0; i < spritePoints.Length; i ++) {
			UISprite sprite = spritePoints[i];
			if(_lightPoint == 0) {
				sprite.spriteName = "Dial_6";
			}else if(_lightPoint == 1) {
				if(i%2==0)
					sprite.spriteName = "Dial_5";
				else
					sprite.spriteName = "Dial_6";
			}else if(_lightPoint == 2) {
				if(i%2==0)
					sprite.spriteName = "Dial_6";
				else
					sprite.spriteName = "Dial_5";
			} else if(_lightPoint == 3) {
				sprite.spriteName = "Dial_5";
			}
		}
	}
	
	public void UpdateUI()	{
		foreach(TreasureInfo info in treasureInfos) {
			
			// descFormat is a localized format string: {0} receives count, and {1} receives the
			// localized name when descContainName is set. Slots without a label are formatted but
			// not shown.
			string text = MDHelper.LoadString(info.descFormat);
			string name =  MDHelper.LoadString( info.name);
			Debug.Log(text + "__" + name + "__" + info.count.ToString());
			if(info.descContainName)
				text = string.Format(text, info.count, name);
			else
				text = string.Format(text, info.count);
			if(info.label != null)
				info.label.text = text;
		}
		
	}
	
	void OnClose() {
		Show(false);
		MDHelper.GetUIManager().uiControlLevel.UpdateShowGift();
	}
	
	void OnStart() {
		if(!_started)
			PlayAniamtion();
	}
	
	/// <summary>
	/// Adds the count to money, to diamonds, or to the matching strategy stock capped at 9. It then
	/// clears the prize and plays a sound, so a second call grants nothing.
	/// </summary>
	void FetchTreasure() {
		if(_currentTreasure != null) {
			switch(_currentTreasure.type) {
			case TREASURE_TYPE.Coins:
				MDHelper.GetPlayer().Money += _currentTreasure.count;
				break;
			case TREASURE_TYPE.Coints2:
				MDHelper.GetPlayer().Money += _currentTreasure.count;
				break;
			case TREASURE_TYPE.Diamonds:
				MDHelper.GetPlayer().Diamonds += _currentTreasure.count;
				break;
			case TREASURE_TYPE.Diamonds2:
				MDHelper.GetPlayer().Diamonds += _currentTreasure.count;
				break;
			case TREASURE_TYPE.StrategyFire:
				MDStrategyManager.StrategyInfo fire = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Fire);
				fire.currentCount = Mathf.Min(9, fire.currentCount + _currentTreasure.count);
				break;
			case TREASURE_TYPE.StrategyIce:
				MDStrategyManager.StrategyInfo ice = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Ice);
				ice.currentCount = Mathf.Min(9, ice.currentCount + _currentTreasure.count);
				break;
			case TREASURE_TYPE.StrategyThunder:
				MDStrategyManager.StrategyInfo thunder = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Thunder);
				thunder.currentCount = Mathf.Min(9, thunder.currentCount + _currentTreasure.count);
				break;
			case TREASURE_TYPE.StrategyProtector:
				MDStrategyManager.StrategyInfo protect = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Protecter);
				protect.currentCount = Mathf.Min(9, protect.currentCount + _currentTreasure.count);
				break;
				
			}
			_currentTreasure = null;
			MDHelper.GetSoundManager().PlaySound("LevelUp", false, false, false);
		}
	}
}
