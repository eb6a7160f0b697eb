/// <summary>
/// BGM。数値がクリップ名 "BGM_00" の番号になる (AudioConstants.BGM)
/// </summary>
public enum BGM
{
	MAIN = 1,
	GACHA,
	PUZZLE,
	FEVER,
	TIMEOUT,
	REUSLT,
}
