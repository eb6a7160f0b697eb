/// <summary>
/// パズルの結果
/// </summary>
public enum GAME_STATUS
{
	BAD,
	GOOD,
	GREAT,
	EXCELLENT
}
