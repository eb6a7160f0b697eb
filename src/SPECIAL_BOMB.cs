/// <summary>
/// 爆弾同士を入れ替えた時の組み合わせ
/// </summary>
public enum SPECIAL_BOMB
{
	NONE,
	LINE_LINE,
	LINE_AREA,
	LINE_COLOR,
	AREA_AREA,
	AREA_COLOR,
	COLOR_COLOR
}
