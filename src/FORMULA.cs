/// <summary>
/// 駒一つ分のスコア計算式. ScoreProcess runs them in this order, each on the sum of the ones
/// before; the name in PascalCase is the formula's class.
/// </summary>
public enum FORMULA
{
	FORMULA_PIECE,
	FORMULA_CHARACTER,
	FORMULA_PIECE_COMBO,
	FORMULA_CRITICAL,
	FORMULA_SCORE_PIECE,
	FORMULA_SPECIAL_BONUS
}
