/// <summary>
/// Gives explicit numbers to the faction body and weapon layers (9 to 12) and to ground (15).
/// </summary>
public enum OBJECT_LAYER
{
	Collider_Body_Red = 9,
	Collider_Body_Black = 10,
	Weapon_red = 11,
	Weapon_Black = 12,
	Ground = 15
}
