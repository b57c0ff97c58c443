/// <summary>
/// Declares the enumerations that describe actors: feature categories, actor states and extra
/// states, concrete actor types, and weapon features. In ACTOR_FREATURE, COUNT is 11, one past the
/// last real value, BOSS.
/// </summary>
public enum ACTOR_FREATURE
{
	NONE = 0,
	WARRIOR = 1,
	SHIELD = 2,
	SHOOTER = 3,
	CONTROL = 4,
	ASSIST = 5,
	AIR = 6,
	ATTACK_AIR = 7,
	ATTACK_BEHIND = 8,
	ATTACK_RANGE = 9,
	BOSS = 10,
	COUNT = 11
}

/// <summary>
/// The values are implicit, running from NONE as 0 up to REVIVE as 10.
/// </summary>
public enum ACTOR_STATE
{
	NONE,
	STAND,
	WAlK,
	READY_TO_STAND,
	READY_TO_WALK,
	ATTACK,
	FAINT,
	DIE,
	WEAPON_RED,
	VICTORY,
	REVIVE
}

public enum ACTOR_STATE_EX
{
	NONE,
	Opponent,
	GodMode
}

public enum ACTOR_TYPE
{
	Hero = 0,
	HeroFemale = 1,
	Knift = 2,
	BroadSword = 3,
	Tank = 4,
	Pistol = 5,
	Shield = 6,
	Vehicle_Assault = 7,
	Doctor = 8,
	Artillery = 9,
	Helicopter = 10,
	Tank_Armor = 11,
	Tommy_Gun = 12,
	Robot_Fist = 13,
	Double_Gun = 14,
	Belle = 15,
	Bomb = 16,
	Smoke = 17,
	Iron = 18,
	Assassin = 19,
	Ninja = 20,
	Laser = 21,
	Robot_Sae = 22,
	Robot_Beetle = 23,
	Cheer = 24,
	Fat = 25,
	Poision = 26,
	Air = 27,
	Fire = 28,
	Tank_Drill = 29,
	Tank_Rocket = 30,
	ShotGun = 31,
	Magic = 32,
	Robot_Insect = 33,
	AirPlane = 34,
	Robot_Dog = 35,
	Robot_Spider = 36,
	Robot_Shooter = 37,
	Robot_Blade = 38,
	Hero_Robot = 39,
	Robot_Dragon = 40,
	Fatman = 41,
	AirCraft = 42,
	Robot_Cannon = 43,
	Tank_Plus = 44,
	Box = 45,
	Boss_Turret = 46,
	Boss_Paw = 47,
	Boss_EVA = 48,
	Hero_Bonus_Male = 49,
	Hero_Bonus_Female = 50,
	Reserved6 = 51,
	Wood = 52,
	Knift_Test = 53,
	Boss_Hell = 54,
	/// <summary>
	/// Count follows Boss_Hell at 54, so it is 55, the number of types from 0 through 54.
	/// </summary>
	Count,
	/// <summary>
	/// At -1, None lies outside the range 0 to Count - 1.
	/// </summary>
	None = -1
}

public enum ACTOR_WFEATURE
{
	None,
	Fire,
	Air,
	Rigid
}
