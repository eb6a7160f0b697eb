/// <summary>
/// 月間クエストのクリア条件 (Advent.type). 1 clears the listed pieces, 2 reaches the target score.
/// </summary>
public enum ADVENT_MODE
{
	PIECE = 1,
	SCORE = 2
}
