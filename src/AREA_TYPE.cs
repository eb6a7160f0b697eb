/// <summary>
/// 範囲爆弾の大きさ
/// </summary>
public enum AREA_TYPE
{
	THREE_THREE,
	FIVE_FIVE
}
