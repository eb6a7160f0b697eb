/// <summary>
/// Passive time kinds: NONE is explicitly zero and TIME_PIECE_UP follows as two.
/// </summary>
public enum TIME_PASSIVE
{
	NONE = 0,
	TIME_PLUS = 1,
	TIME_PIECE_UP
}
