/// <summary>
/// パーティの枠. Starts at 1: a zero-based slot index plus one gives the type.
/// </summary>
public enum CharacterType
{
	FRONT = 1,
	SUB = 2,
	HELPER1 = 3,
	HELPER2 = 4
}
