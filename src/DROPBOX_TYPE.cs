/// <summary>
/// Lists drop box kinds, with None as implicit value 0.
/// </summary>
public enum DROPBOX_TYPE
{
	None,
	Healthy,
	Rampage,
	Bomb,
	Ice
}
