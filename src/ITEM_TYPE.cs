/// <summary>
/// Lists item categories with implicit values, from None as 0 to Life as 11.
/// </summary>
public enum ITEM_TYPE
{
	None,
	Soldier,
	Machine,
	Hero,
	Waepon,
	Strategy,
	Misc,
	Robot_Bullet,
	Tune,
	Diamond,
	Honor,
	Life
}
