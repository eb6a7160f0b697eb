/// <summary>
/// ピースの状態
/// </summary>
public enum PIECE_STATUS
{
	IDLE,
	MOVING,
	DROPING,
	UNMATCHABLE,
	DESTROYED
}
