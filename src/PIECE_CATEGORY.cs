/// <summary>
/// ピースのカテゴリ. 1 to 3 are the bombs. 8 to 11 are the pieces that appear by incidence
/// (PuzzleDataManager maps incidence index i to category i + 8); BLOCK names the first of them.
/// </summary>
public enum PIECE_CATEGORY
{
	NORMAL = 0,
	// 縦ライン爆弾
	VLINE = 1,
	VERTICAL = VLINE,
	LINE_COL = VLINE,
	// 横ライン爆弾
	HLINE = 2,
	HORIZONTAL = HLINE,
	LINE_ROW = HLINE,
	AREA = 3,
	NEXT_AREA = 4,
	SPECIAL_AREA = 5,
	BREAKABLE_ONE_LIFE = 6,
	BREAKABLE_TWO_LIFE = 7,
	TIME = 8,
	BLOCK = TIME,
	COIN = 9,
	EXP = 10,
	SCORE = 11,
	// スキル専用: 斜め十字
	DIAGONAL = 12
}
