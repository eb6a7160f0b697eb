/// <summary>
/// Three sort choices numbered zero to two, with MASTER_RARE as the default.
/// </summary>
public enum TypeSort
{
	MASTER_RARE,
	LEVEL,
	ID
}
