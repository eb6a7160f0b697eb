/// <summary>
/// Title effect IDs with explicit, gapped values: 1, 10, 15 and 20.
/// </summary>
public enum TITLE_VFX
{
	START = 1,
	END = 10,
	CHRISTMAS = 15,
	NEWYEAR = 20
}
