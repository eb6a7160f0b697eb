/// <summary>
/// パッシブスキルの系統 (SkillMaster.type) ごとの種類 (SkillMaster.category). SkillFactory lists
/// them by type: 0 PASSIVE_SKILL (none), 1 TIME_PASSIVE, 2 SCORE_PASSIVE, 3 COIN_PASSIVE,
/// 4 EXP_PASSIVE, 5 INCIDENCE_PASSIVE. A kind's name in PascalCase is its class.
/// </summary>
public enum PASSIVE_SKILL
{
	NONE = 0
}

public enum SCORE_PASSIVE
{
	NONE = 0,
	SCORE_PERCENT_UP = 1,
	SCORE_PIECE_UP = 2,
	TARGET_SCORE_DOWN = 3
}

public enum COIN_PASSIVE
{
	NONE = 0,
	COIN_PERCENT_UP = 1,
	COIN_PIECE_UP = 2
}

public enum EXP_PASSIVE
{
	NONE = 0,
	EXP_PERCENT_UP = 1,
	EXP_PIECE_UP = 2
}

public enum INCIDENCE_PASSIVE
{
	NONE = 0,
	RED_INCIDENCE = 1,
	WHITE_INCIDENCE = 2,
	YELLOW_INCIDENCE = 3,
	BLUE_INCIDENCE = 4,
	GREEN_INCIDENCE = 5,
	PURPLE_INCIDENCE = 6,
	LINE_BOMB_APPEAR = 7,
	AREA_BOMB_APPEAR = 8,
	COLOR_BOMB_APPEAR = 9
}
