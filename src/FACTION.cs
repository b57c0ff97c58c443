/// <summary>
/// Lists the two factions, RED and BLACK, with None as 0.
/// </summary>
public enum FACTION
{
	None,
	RED,
	BLACK
}
