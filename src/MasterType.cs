/// <summary>
/// Master tables, in the order of LocalDataHolder's file and class lists.
/// </summary>
public enum MasterType
{
	GLOBAL_DATA,
	SKILL,
	CHARACTER,
	ENEMY,
	EXP_PLAYER,
	EXP_SKILL,
	EXP_FRONT,
	ITEM,
}
