/*
 * Holds an actor's tuning data and derives its grade-dependent stats and costs. SetGrade
 * recomputes the non-serialized fields (maxHealth, armor, attackPower, moveSpeed, attackRate) and
 * the money values; Awake runs it once with the serialized grade, and SetTune runs it again. Each
 * Evaluate method starts from a curve or a linear base-plus-grade value, or from a grade table
 * that picks a step. Where the method handles them, it then applies big-mode factors and the tune
 * manager's percentage bonus.
 */
using UnityEngine;

public class MDActorProperty : MonoBehaviour {
	
	public bool useCurve;
	public float attackPowerBase;
	public float maxHealthBase;
	public float armorBase;
	public float armorHeroAttack;
	public float attackPowerGradeAdd;
	public float healthyGradeAdd;
	public float armorGradeAdd;
	public float moveSpeedBase;
	public float attackPowerRand;
	public float attackRateBase;
	public float attackDistance;
	

	
	public ITEM_TYPE itemType;
	public ACTOR_WFEATURE wfeatureType;
	public bool isFemale;
	

	
	public ACTOR_TYPE actorType;
	
	public FACTION faction;
	
	public int grade;
	
	public int moneyBuildCost;
	public float moneyRewardPercent;
	public int moneyReward;
	public int moneyUpgrade;
	public int leadership;
	public int shootCountOnce;
	public bool rangeDamage;
	
	/// <summary>
	/// Non-serialized fields are always derived by SetGrade and never edited in the inspector.
	/// </summary>
	[System.NonSerialized]
	public float maxHealth;
	[System.NonSerialized]
	public float attackPower;
	[System.NonSerialized]
	public float armor;
	[System.NonSerialized]
	public float moveSpeed;
	[System.NonSerialized]
	public float attackRate;
	

	
	public TUNE_TYPE tuneType;
	
	
	[System.Serializable]
	public class tagMoneyGradeInfo
	{

		public int grade;
		public int money;
	}
	
	[System.Serializable]
	public class tagRewardPercentInfo
	{
		public int grade;
		public float percent;
	}
	
	public tagMoneyGradeInfo[] buildCostList;
	public tagRewardPercentInfo[] rewardPercentList;
	public tagMoneyGradeInfo[] moneyUpgradeList;
	public tagMoneyGradeInfo[] diamondUpgradeList;
	public tagRewardPercentInfo[] armorHeroAttackList;
	public AnimationCurve healthCurve100;
	public AnimationCurve armorCurve100;
	public AnimationCurve attackPowerCurve10;
	public AnimationCurve attackRateCurve;
	public AnimationCurve moneyBuildCostCurve100;
	public AnimationCurve moneyRewardCurve100;
	public AnimationCurve moneyUpgradeCurve100;
	
	public bool bigMode;
	public float bigModeScale;
	public float bigModeHealthFactor;
	public float bigModePowerFactor;
	
	[System.Serializable]
	public class tagBigModeEffectInfo
	{
		public TUNE_EFFECT_TYPE effectType;
		public float percent;
	}
	public tagBigModeEffectInfo[] bigModeEffect;
	
	public float maxEnergy = 100;

	public ACTOR_STATE actorState { get; set; }
	
	/// <summary>
	/// Caches the inspector attack distance on first use. SetGrade writes the scaled result back
	/// into attackDistance, so without the cache big-mode factors would compound on every regrade.
	/// If the inspector value is 0, the cache stays 0 and the field is read again each time.
	/// </summary>
	private float _attackDistanceBase;
	
	void Awake()
	{
		SetGrade(grade);
	}
	// Use this for initialization
	void Start () 
	{
		
	}
	
	
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	public float EvaluateHealthy(int g)
	{
		float value = 0;
		
		// The curve is used only when useCurve is set and it has keys. Its output is multiplied by
		// 100, so a curve value of 3.5 gives 350 health.
		if(useCurve ==true && healthCurve100!=null && healthCurve100.keys.Length >0)
		{
			value = (healthCurve100.Evaluate(g) )*100;
		}
		else
		{
			value = maxHealthBase + g*healthyGradeAdd;	
		}
		
		if(bigMode==true)
		{
			// Every matching big-mode entry multiplies the value, so two Health entries of 2 give
			// ×4.
			foreach(tagBigModeEffectInfo info in bigModeEffect)
			{
				if(info.effectType == TUNE_EFFECT_TYPE.Health)
				{
					value *= info.percent;
				}
			}
		}
		

		if(tuneType!=TUNE_TYPE.None)
		{
			MDTuneManager.tagTuneInfo info = MDHelper.GetTuneManager().GetTuneInfo(tuneType);
			if(info.tuneEffectType==TUNE_EFFECT_TYPE.Armor)
			{
				// Tune bonuses are percentages: an effect value of 25 turns 200 into 250.
				value +=  value*info.effectValue/100;
			}
		}
		
		return (value);
	}
	
	public float EvaluateAttackPower(int g)
	{	
		float value = 0;
		if(useCurve ==true && attackPowerCurve10!=null && attackPowerCurve10.keys.Length >0)
		{
			// This curve is scaled by 10, not 100: a curve value of 4 gives 40 attack power.
			value = (attackPowerCurve10.Evaluate(g)) *10;
		}
		else
		{
			value = attackPowerBase + g*attackPowerGradeAdd;	
		}
		
		if(bigMode==true)
		{
			foreach(tagBigModeEffectInfo info in bigModeEffect)
			{
				if(info.effectType == TUNE_EFFECT_TYPE.Power)
				{
					value *= info.percent;
				}
			}
		}
		
		if(tuneType!=TUNE_TYPE.None)
		{
			MDTuneManager.tagTuneInfo info = MDHelper.GetTuneManager().GetTuneInfo(tuneType);
			if(info.tuneEffectType==TUNE_EFFECT_TYPE.Power)
			{
				value +=  value*info.effectValue/100;
			}
		}
		return (value);
	}
	
	public int EvaluateBuildCost(int g)
	{
		int cost = 0;
		int costGrade = -1;
		
		if(buildCostList!=null && buildCostList.Length>0)
		{
			// Scans the whole table and keeps the last entry with grade ≤ g, but stops replacing
			// once an entry with grade exactly g is taken. For the ascending table {0:100, 5:200,
			// 10:400}, g = 7 gives 200. With no match the cost stays 0.
			foreach(tagMoneyGradeInfo info in buildCostList)
			{
				if(info.grade<=g && costGrade < g)
				{
					cost = info.money;
					costGrade = info.grade;
				}
			}
		}
		else if(moneyBuildCostCurve100!=null && moneyBuildCostCurve100.keys.Length >0)
		{
			cost = (int)((moneyBuildCostCurve100.Evaluate(g) )*100);
		}
		
		if(bigMode==true)
		{
			if(itemType==ITEM_TYPE.Machine)
			{
				// Big mode multiplies the build cost by 5 for machines and by 10 for everything
				// else, truncated to an int.
				cost = (int)(cost*5);
			}
			else
			{
				cost = (int)(cost*10);
			}
		}
		return (cost);	
	}
	
	public int EvaluateBuildCost2(int g, bool big)
	{
		
		// The big factor applies to EvaluateBuildCost's result, which already includes the bigMode
		// scaling when that flag is set.
		int cost = EvaluateBuildCost(g);
		
		if(big)
		{
			if(itemType==ITEM_TYPE.Machine)
			{
				cost *= 5;
			}
			else
			{
				cost *= 10;
			}
		}
		
		return cost;
	}
	
	
	public float EvaluateRewardPercent(int g)
	{
		// With an empty table or no step at or below g, the reward percent defaults to 0.5.
		float value = 0.5f;
		int valueGrade = -1;
		
		if(rewardPercentList != null && rewardPercentList.Length > 0)
		{
			foreach(tagRewardPercentInfo info in rewardPercentList)
			{
				if(info.grade<=g && valueGrade < g)
				{
					value = info.percent;
					valueGrade = info.grade;
				}
			}
		}
		
		return (value);
	}
	
	public float EvaluateArmorHeroAttack(int g)
	{
		// Falls back to the current field value when no table step matches.
		float value = armorHeroAttack;
		int valueGrade = -1;
		
		if(armorHeroAttackList != null && armorHeroAttackList.Length > 0)
		{
			foreach(tagRewardPercentInfo info in armorHeroAttackList)
			{
				if(info.grade<=g && valueGrade < g)
				{
					value = info.percent;
					valueGrade = info.grade;
				}
			}
		}
		
		return (value);
	}
	
	public int EvaluateUpgradeCost(int g)
	{
		int value = 0;
		int valueGrade = -1;
		
		if(moneyUpgradeList != null && moneyUpgradeList.Length > 0)
		{
			foreach(tagMoneyGradeInfo info in moneyUpgradeList)
			{
				if(info.grade<=g && valueGrade < g)
				{
					value = info.money;
					valueGrade = info.grade;
				}
			}
		}
		else if(moneyUpgradeCurve100!=null && moneyUpgradeCurve100.keys.Length >0)
		{
			value = (int)((moneyUpgradeCurve100.Evaluate(g) )*100);
		}
		
		
		return (value);
	}
	
	public int EvaluateUpgradeDiamondCost(int g)
	{
		int value = 0;
		int valueGrade = -1;
		
		if(diamondUpgradeList != null && diamondUpgradeList.Length > 0)
		{
			foreach(tagMoneyGradeInfo info in diamondUpgradeList)
			{
				if(info.grade<=g && valueGrade < g)
				{
					value = info.money;
					valueGrade = info.grade;
				}
			}
		}
		
		
		return (value);
	}
	
	public float EvaluateArmor(int g)
	{
		float value = 0;
		
		if(useCurve ==true && armorCurve100!=null && armorCurve100.keys.Length >0)
		{
			value = (armorCurve100.Evaluate(g) )*100;
		}
		else
		{
			value = armorBase + g*armorGradeAdd;	
		}
		
		if(bigMode==true)
		{
			foreach(tagBigModeEffectInfo info in bigModeEffect)
			{
				if(info.effectType == TUNE_EFFECT_TYPE.Armor)
				{
					// Armor entries add value × percent instead of multiplying, so a percent of
					// 0.5 raises 40 to 60.
					value += value*info.percent;
				}
			}
		}
		return (value);
	}
	
	
	public void SetGrade(int g)
	{
		grade = g;

		float gf = g;
		
		maxHealth = EvaluateHealthy(grade);
		armor = EvaluateArmor(grade);
		armorHeroAttack = EvaluateArmorHeroAttack(grade);
		attackPower = EvaluateAttackPower(grade);
		attackDistance = EvaluateAttackDistance(grade);
		
		if(attackRateCurve!=null && attackRateCurve.keys.Length >0)
		{
			attackRate = attackRateCurve.Evaluate(gf);
		}
		
		// Reward follows build cost: a cost of 300 at a percent of 0.5 gives moneyReward 150,
		// truncated to an int.
		moneyBuildCost = EvaluateBuildCost(grade);
		moneyRewardPercent = EvaluateRewardPercent(grade);
		moneyReward = (int)(moneyBuildCost*moneyRewardPercent);
		moneyUpgrade = EvaluateUpgradeCost(grade);
		
		
		moveSpeed = EvaluateMoveSpeed(grade);
		// The result of EvaluateAttackRate is the value attackRate keeps.
		attackRate = EvaluateAttackRate(grade);
	}
	
	public void SetTune(TUNE_TYPE type)
	{
		// Changing the tune recomputes every stat at the current grade, because the tune bonuses
		// are applied inside the Evaluate methods.
		tuneType = type;
		
		SetGrade(grade);
	}
	
	public float EvaluateMoveSpeed(int g)
	{
		float value = moveSpeedBase;
		
		if(bigMode==true)
		{
			foreach(tagBigModeEffectInfo info in bigModeEffect)
			{
				if(info.effectType == TUNE_EFFECT_TYPE.Speed)
				{
					value *= info.percent;
				}
			}
		}
		
		if(tuneType!=TUNE_TYPE.None)
		{
			MDTuneManager.tagTuneInfo info = MDHelper.GetTuneManager().GetTuneInfo(tuneType);
			if(info.tuneEffectType==TUNE_EFFECT_TYPE.Speed)
			{
				value +=  value*info.effectValue/100;
			}
		}		
		
		return (value);
	}
	
	public float EvaluateAttackRate(int g)
	{
		float value = attackRateBase;
		
		if(bigMode==true)
		{
			foreach(tagBigModeEffectInfo info in bigModeEffect)
			{
				if(info.effectType == TUNE_EFFECT_TYPE.AttackRate)
				{
					value *= info.percent;
				}
			}
		}
		
		if(tuneType!=TUNE_TYPE.None)
		{
			MDTuneManager.tagTuneInfo info = MDHelper.GetTuneManager().GetTuneInfo(tuneType);
			if(info.tuneEffectType==TUNE_EFFECT_TYPE.AttackRate)
			{
				value +=  value*info.effectValue/100;
			}
		}
		return (value);
	}
	

	public float EvaluateAttackDistance(int g)
	{
		if(_attackDistanceBase == 0)
		{
			_attackDistanceBase = attackDistance;
		}
		
		float value = _attackDistanceBase;
		
		if(bigMode==true)
		{
			foreach(tagBigModeEffectInfo info in bigModeEffect)
			{
				if(info.effectType == TUNE_EFFECT_TYPE.AttackDistance)
				{
					value *= info.percent;
				}
			}
		}
		return (value);
	}
	
	public int GetReward(bool bigMode)
	{
		int value = moneyReward;
		return (value);
	}
}
