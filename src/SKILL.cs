/// <summary>
/// アクティブスキルの系統 (SkillMaster.type) ごとの種類 (SkillMaster.category). SkillFactory lists
/// them by type: 0 SKILL (none), 1 RANDOM_BURST, 2 COLOR_CHANGE, 3 PIECE_CHANGE, 4 ADDITIVE,
/// 5 FEVER, 6 COLOR_PIECE_CHANGE, 7 COLOR_CHANGE_MULTIPLE. A kind's name in PascalCase is its class.
/// </summary>
public enum SKILL
{
	NONE = 0
}

public enum COLOR_CHANGE
{
	NONE = 0,
	ATTRIBUTION_COLOR = 1,
	COLOR_BOMB = 2
}

public enum PIECE_CHANGE
{
	NONE = 0,
	LINE_PIECE = 1,
	HLINE_PIECE = 2,
	VLINE_PIECE = 3,
	AREA_PIECE = 4,
	COIN_PIECE = 5,
	EXP_PIECE = 6
}

public enum ADDITIVE
{
	NONE = 0,
	TIME_ADDITION = 1
}

public enum FEVER
{
	NONE = 0,
	NORMAL_RULE = 1
}

public enum COLOR_PIECE_CHANGE
{
	NONE = 0,
	ALL_LINE_PIECE = 1,
	ALL_HLINE_PIECE = 2,
	ALL_VLINE_PIECE = 3,
	ALL_AREA_PIECE = 4
}

public enum COLOR_CHANGE_MULTIPLE
{
	NONE = 0,
	RED_CYAN = 1,
	RED_YELLOW = 2,
	RED_BLUE = 3,
	RED_GREEN = 4,
	RED_PURPLE = 5,
	CYAN_YELLOW = 6,
	CYAN_BLUE = 7,
	CYAN_GREEN = 8,
	CYAN_PURPLE = 9,
	YELLOW_BLUE = 10,
	YELLOW_GREEN = 11,
	YELLOW_PURPLE = 12,
	BLUE_GREEN = 13,
	BLUE_PURPLE = 14,
	GREEN_PURPLE = 15
}
