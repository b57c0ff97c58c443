/// <summary>
/// TUNE_TYPE lists tiers 1 to 3 of Power, Armor, Speed and AttackRate, grouped by tier, while
/// TUNE_EFFECT_TYPE also includes Health and AttackDistance.
/// </summary>
public enum TUNE_TYPE
{
	None,
	Power1,
	Armor1,
	Speed1,
	AttackRate1,
	Power2,
	Armor2,
	Speed2,
	AttackRate2,
	Power3,
	Armor3,
	Speed3,
	AttackRate3
}

public enum TUNE_EFFECT_TYPE
{
	None,
	Power,
	Armor,
	Health,
	Speed,
	AttackRate,
	AttackDistance
}
