/// <summary>
/// ゲームの種類. The value is the game id sent with puzzle_start and indexes the four-entry
/// redirect tables of PuzzleManager and ResultHandler (1 is not used).
/// </summary>
public enum GameType
{
	DEFAULT = 0,
	EVENT = 2,
	ADVENT = 3
}
